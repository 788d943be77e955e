/*
 * Popup that lists the player's mail. Each activation rebuilds a grid data list from the mail
 * manager's items and passes it to the grid. Each deactivation passes the grid an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;

public class UIMailbox : UIPopBase
{
    public GridLayout Content;
    public tk2dUIItem ButtonClose;
    public TextMesh  Title;

    /// <summary>
    /// Reused buffer that is cleared before every refill, so the grid never receives stale entries.
    /// </summary>
    private readonly List<IGridDataHolder> _listData = new List<IGridDataHolder>(); 
    protected override void _Awake ()
    {
        base._Awake ();
        
        ButtonClose.OnClick += Close;

        Title.text = MyLanguageManager.Instance.GetSysText ("mail_title");
    }

    protected override void _OnActived()
    {
        base._OnActived();
        UpdateMailbox();
    }

    protected override void _OnDeactived()
    {
        base._OnDeactived();
        _listData.Clear();
        Content.SetData(_listData);
    }

    public void UpdateMailbox()
    {
        _listData.Clear();

        List<MailItem> mail = MyMailManager.Instance.GetMailList();
        foreach (var item in mail)
        {
            _listData.Add(item);
        }

        Content.SetData(_listData);
    }
}
