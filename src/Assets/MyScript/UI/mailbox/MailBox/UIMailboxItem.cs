/*
 * Grid row for one mail. When the grid sets its data, the row shows read or unread markers, an
 * icon and frame for the first attachment, and localized title, sender and date text. Clicking the
 * row opens the mail content popup and hands it this row's mail.
 */
using UnityEngine;
using proto;

public class UIMailboxItem : UIGridItem
{
    public GameObject Read;
    public GameObject Unread;
    public tk2dUIItem UIItem;
    public TextMesh Title;
    public TextMesh Sender;
    public TextMesh SendDate;
    
    public tk2dSprite Icon;
    public tk2dSprite Color;
    
    private MailItem _data;

    private void Awake()
    {
        UIItem.OnClick += OnUIClick;
    }

    protected override void DoSetData(IGridDataHolder data)
    {
        // Data that is not a MailItem leaves the visible row as it was, but _data becomes null and
        // a later click passes that null on.
        _data = data as MailItem;
        if (_data == null) return;
        if (_data.HasRead())
        {
            Read.SetActive(true);
            Unread.SetActive(false);
        }
        else
        {
            Read.SetActive(false);
            Unread.SetActive(true);
        }
        
        // The icon is shown only if all three checks pass: the mail has attachments, there is at
        // least one goods entry, and the first entry's goods_tid is 100 or more. Otherwise the
        // frame falls back to equip_frame_1 and the icon is hidden.
        if(_data.HasAttachments() && _data.content.mail_goods.Count > 0 && _data.content.mail_goods[0].goods_tid >= 100)
        {
            Icon.gameObject.SetActive(true);
            var goodsConfig = MyGoodsManager.Instance.GetGoodsConfig(_data.content.mail_goods[0].goods_tid);
			Icon.SetSprite(MyResourceManager.Instance.GetGoodsAtlas(),"Item" + goodsConfig.icon);
			Color.SetSprite("equip_frame_" + (int)goodsConfig.color);
        }
        else
        {
            Color.SetSprite("equip_frame_" + 1);
            Icon.gameObject.SetActive(false);
        }

        Title.text = _data.content.title;
        Sender.text = string.Format(MyLanguageManager.Instance.GetSysText("mail_sender"),_data.content.from);
        // The localized format receives month, day and year as arguments 0, 1 and 2, so the
        // language string decides their order.
        SendDate.text = string.Format(MyLanguageManager.Instance.GetSysText("mail_datetime"),_data.SendDateTime.Month,_data.SendDateTime.Day,_data.SendDateTime.Year);
    }

    private void OnUIClick()
    {
        UIMailboxContent view = MyUIManager.Instance.UI_Control.ShowUI(UIConfig.ui_MailboxContent) as UIMailboxContent;
        if (view != null)
        {
            view.SetMailContent(_data);
        }
    }
}
