/*
 * One-time startup: unless already launched, it configures frame rate, folders, language,
 * tweening, sleep timeout and UI.
 */
using Holoville.HOTween;
using UnityEngine;

public class MyLauncher : MonoBehaviour
{
	private void Awake()
	{
		if (MySystemManager.Instance.Launched)
			return;
		GameUtil.LastVersion();
        Application.targetFrameRate = 60;
        GameUtil.InitPersistentFolder();
        MySystemManager.Instance.LogGameStart();
        NativePath.Language = "cn";
        HOTween.defUpdateType = UpdateType.TimeScaleIndependentUpdate;
		mySingleton<MyLanguageManager>.Instance.InitSysText();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        mySingleton<MyUIManager>.Instance.Init();
		// Removes the launcher object once setup has run.
		Destroy(gameObject);
	}
}
