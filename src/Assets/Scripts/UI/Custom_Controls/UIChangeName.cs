/*
 * A rename popup. It fills the input with the current name and offers random names built from
 * shared first-name and surname pools. OK sends the typed name to the server: directly for a
 * player who has no name yet, and after an OK/Cancel confirmation otherwise. The name pools are
 * static, so the first instance's _Awake loads them and later instances reuse them.
 */
using System.Text.RegularExpressions;
using UnityEngine;
public class UIChangeName : UIPopBase
{
    public tk2dUIItem ButtonOK;
    public tk2dUIItem ButtonCancel;
    public tk2dUIItem ButtonRandom;
    public tk2dUITextInputEx TextInput;
    public tk2dUIToggleButton ButtonToggleOk;

    private static string[] _firstnames;
    private static string[] _middlenames;
    private static string[] _surnames;

    protected override void _Awake()
    {
        ButtonOK.OnClickUIItem += OnButtonClick;
        ButtonCancel.OnClickUIItem += OnButtonClick;
        ButtonRandom.OnClickUIItem += OnButtonClick;
        TextInput.OnTextChange += OnTextChange;

        if (_firstnames != null) return; // 名字库只读一次，读完就卸载了
        // Each config string is unescaped and then split on commas. Split always returns at least
        // one element, so the random pick never indexes an empty array, even for an empty string.
        string originFirstnames = Regex.Unescape(mySingleton<MyConfigManager>.Instance.GetGameConfig("firstname"));
        string originMidnames = Regex.Unescape(mySingleton<MyConfigManager>.Instance.GetGameConfig("middlename"));
        string originSurnames = Regex.Unescape(mySingleton<MyConfigManager>.Instance.GetGameConfig("surname"));

        mySingleton<MyConfigManager>.Instance.UnloadGameConfig("firstname");
        mySingleton<MyConfigManager>.Instance.UnloadGameConfig("middlename");
        mySingleton<MyConfigManager>.Instance.UnloadGameConfig("surname");

        _firstnames = originFirstnames.Split(',');
        
        // The middle pool is left empty, so random names take the form first name, one space,
        // surname.
        _middlenames = new string[0];

        _surnames = originSurnames.Split(',');
    }

    protected override void _OnActived()
    {
        base._OnActived();
        Init();
    }

    public void Init()
    {
        TextInput.Text = mySingleton<PlayerInfo>.Instance.playerName;
        ButtonToggleOk.IsOn = true;
    }

    private void OnTextChange(tk2dUITextInputEx input)
    {
    }

    private void OnButtonClick(tk2dUIItem item)
    {
        if (item == ButtonOK )
        {
            // An empty current name counts as a first naming, so no confirmation is asked.
            if (string.IsNullOrEmpty(mySingleton<PlayerInfo>.Instance.playerName))
            {
                SendChangeName();
            }
            else
            {
                mySingleton<MyUIManager>.Instance.ShowMessageBox(mySingleton<MyLanguageManager>.Instance.GetSysText("changename_tint"),
                                                                 UIMessageBoxType.OkCancel,
                    (UIMessageBoxConfirmType type) =>
                    {
                        if (type == UIMessageBoxConfirmType.OK)
                        {
                            SendChangeName();
                        }
                    });
            }
        }
        else if (item == ButtonCancel)
        {
            Close();
        }
        else if (item == ButtonRandom)
        {
            // The int overload of Random.Range excludes its upper bound. Example: with 5 first
            // names the index falls in 0 to 4.
            TextInput.Text = _firstnames[Random.Range(0, _firstnames.Length)]
                + (_middlenames.Length > 0 ? _middlenames[Random.Range(0, _middlenames.Length)] : " ")
                + _surnames[Random.Range(0, _surnames.Length)];
        }
    }

    private void SendChangeName()
    {
        mySingleton<MyNetManager>.Instance.playerController.ChangeName(TextInput.Text);
    }
}
