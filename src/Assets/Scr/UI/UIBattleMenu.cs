/*
 * Runs the pause menu popup. Showing it slides it down from y 600 with an ease-out-back over 0.3
 * seconds and hides the main menu. Closing slides it back up in 0.1 seconds. Quit records a level
 * failure and loads the city scene. Resume and a click on the mask both invoke ResumeHandler and
 * then close the menu. The sound toggle mutes sound when it is off.
 */
using UnityEngine;

public class UIBattleMenu : UIPopBase
{
    public tk2dUIItem ButtonQuit;
    public tk2dUIItem ButtonResume;
    public Animator[] Animators;
    public tk2dUIToggleButton ButtonSound;

    public System.Action ResumeHandler;

    void Awake()
    {
        ButtonQuit.OnClick += OnButtonQuitClick;
        ButtonResume.OnClick += OnButtonResumeClick;
        ButtonSound.OnToggle += OnButtonSoundClick;
    }

    protected override void _SetShow()
    {
        // Any running position tween is killed first, so opening during a close animation does not
        // fight it.
        Holoville.HOTween.HOTween.Kill(transform);

        this.gameObject.SetActive(true);

        transform.localPosition = new Vector3(0, 600, transform.localPosition.z);
        Holoville.HOTween.HOTween.To(transform, 0.3f, new Holoville.HOTween.TweenParms()
            .Prop("localPosition", new Vector3(0, 0, transform.localPosition.z))
            .Ease(Holoville.HOTween.EaseType.EaseOutBack)
            .OnComplete(_SetShowComplete));
        if (mySingleton<MyUIManager>.Instance.UI_MainMenu != null)
            mySingleton<MyUIManager>.Instance.UI_MainMenu.Show = false;
    }

    protected override void _SetClose()
    {
        Holoville.HOTween.HOTween.Kill(transform);
        Holoville.HOTween.TweenParms para = new Holoville.HOTween.TweenParms();
        para.OnComplete(OnTweenComplete);
        para.Prop("localPosition", new Vector3(0, 600, transform.localPosition.z));
        para.Ease(Holoville.HOTween.EaseType.EaseInBack);
        Holoville.HOTween.HOTween.To(transform, 0.1f, para);
    }
    void OnButtonQuitClick()
    {
        // The level key is the dungeon name with its id in brackets, such as "Name(5)", and the
        // reason is "exit".
        DCLevels.fail(mySingleton<MyBattleManager>.Instance.GetCurrentDungeon().name + "(" + mySingleton<MyBattleManager>.Instance.GetCurrentDungeon().id + ")", "exit");
        (mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Loading) as UILoading).LoadScene(GameStart.CityScene, null);
    }
    void OnButtonResumeClick()
    {
        if (ResumeHandler != null)
        {
            ResumeHandler.Invoke();
        }
        this.Close();
    }
    void OnButtonSoundClick(tk2dUIToggleButton button)
    {
        // Sound is muted when the toggle is off and unmuted when it is on.
        MySoundManager.Instance.MuteSound(!button.IsOn);
    }
    protected override void _OnMaskClick()
    {
        if (ResumeHandler != null)
        {
            ResumeHandler.Invoke();
        }
        this.Close();
    }
}
