/*
 * Turns a scene object into a clickable entry: while enabled it handles the assigned button's
 * clicks, opening the bound UI or, when none is bound, showing a locked-feature message box.
 */
using UnityEngine;

public class SceneBuilding : MonoBehaviour
{
    public UIConfig BindingUI = UIConfig.ui_None;

    public tk2dUIItem Button = null;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps one handler attached per enable cycle;
    /// a null Button means clicks are never handled.
    /// </summary>
    private void OnEnable()
    {
        if (Button != null)
        {
            Button.OnClick += OnButtonClick;
        }
    }

    private void OnDisable()
    {
        if (Button != null)
        {
            Button.OnClick -= OnButtonClick;
        }
    }

    private void OnButtonClick()
    {    
        if (BindingUI != UIConfig.ui_None)
        {
            // The click is dropped when no camera control exists or it reports Moved.
            if (MainCameraControl.Instance != null && !MainCameraControl.Instance.Moved)
            {
                mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(BindingUI);
            }
        }
        else
        {
            mySingleton<MyUIManager>.Instance.ShowMessageBox(
                mySingleton<MyLanguageManager>.Instance.GetSysText("feature_locked"),
                UIMessageBoxType.SingleOK);
        }
    }
}
