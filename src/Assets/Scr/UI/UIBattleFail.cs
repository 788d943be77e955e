/*
 * Shows the defeat panel. Its continue button opens the loading UI and loads the city scene.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;

public class UIBattleFail : UIPanelBase
{

    public tk2dUIItem ButtonContinue;

    protected override void _Awake()
    {
        base._Awake();
        ButtonContinue.OnClick += OnButtonClick;
    }
    void OnButtonClick()
    {
        (mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Loading) as UILoading).LoadScene(GameStart.CityScene, null);
    }
}
