/*
 * Login popup that hides itself on Awake until its gateway reports initialization, then shows
 * itself and hides the gateway. Logging in requires a non-empty user field, stores it as the
 * account id, closes the popup and shows the gateway again.
 */
using UnityEngine;
using proto;

public class UILogin : UIPopBase
{
    public UIGateway Gateway;

    public tk2dUIItem ButtonLogin;
    public tk2dUITextInputEx InputUser;
    public tk2dUITextInputEx InputPass;

    protected override void _Awake()
    {
        Gateway.OnGatewayInit += OnGatewayInit;
        ButtonLogin.OnClick += OnLoginClick;
        RemoveFromView();
    }

    /// <summary>
    /// The mask, when one exists, is shown and hidden together with the popup.
    /// </summary>
    protected override void _SetShow()
    {
        base._SetShow();
        if (GetMask() != null)
        {
            GetMask().gameObject.SetActive(true);
        }
    }

    protected override void _SetClose()
    {
        base._SetClose();
        if (GetMask() != null)
        {
            GetMask().gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Overridden with an empty body, so a mask click does nothing in this popup.
    /// </summary>
    protected override void _OnMaskClick()
    {
    }

    private void OnLoginClick()
    {
        if (string.IsNullOrEmpty(InputUser.Text))
            return;

        UserInfo.Instance.accid = InputUser.Text;

        Close();
        Gateway.gameObject.SetActive(true);
    }

    private void OnGatewayInit()
    {
        Show();
        Gateway.gameObject.SetActive(false);
    }
}
