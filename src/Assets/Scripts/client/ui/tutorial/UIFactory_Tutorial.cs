/*
 * Creates a tutorial display from the prefab named after its type, tags it with that type and
 * keeps it across scene loads.
 */
using UnityEngine;

/// <summary>
/// 引导的显示部件：cn/tutorial/显示名（常驻，切换场景时不销毁）
/// </summary>
public partial class UIFactory
{
	public TutorialDisplayBase CreateTutorialDisplay(TutorialDisplayType type)
	{
		// The enum name is appended to the path, for example ui_Bubble; null is returned if
		// nothing loads.
		GameObject go = Create(NativePath.Pkg_TutorialPath + type);
		if (go == null)
		{
			return null;
		}
		TutorialDisplayBase display = go.GetComponent<TutorialDisplayBase>();
		if (display == null)
		{
			myDebug.LogError("UIFactory: no TutorialDisplayBase on " + type);
			// Destroying the created object leaves no stray instance behind.
			Object.Destroy(go);
			return null;
		}
		display.DisplayType = type;
		Object.DontDestroyOnLoad(go);
		return display;
	}
}
