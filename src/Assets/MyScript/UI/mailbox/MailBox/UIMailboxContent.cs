/*
 * A popup that shows one mail's title, its wrapped body text and a list of attachment award rows.
 * Its button asks the mail controller to claim the attachments when the mail has any, and then
 * closes the popup. SetMailContent stores the mail, picks the button label, hides the old content
 * and marks unread mail as read. The text, award rows and scroll length are only filled in once
 * the show completes in _SetShowComplete. Award rows are stacked downward under AwardSortingSetup
 * at a spacing cached in _firstSize, and all rows are destroyed and rebuilt on each SetAwards
 * call.
 */
using UnityEngine;
using proto;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UIMailboxContent : UIPopBase
{

    public TextMesh Title;
    public TextMesh Content;
    public tk2dUIScrollableArea ScrollableArea;
    
    public UISortingLayerSetup AwardSortingSetup;
    
    public GameObject Attachments;
    public tk2dSlicedSprite AttachmentBg;
    public TextMesh Attachments_Label;

    public TextMesh ButtonLabel;
    public GameObject MailContent;
    public tk2dUIItem Button;
    
    private MailItem _data;
    
    /// <summary>
    /// Row spacing is the first measured row height plus 15. It is kept for the popup's lifetime,
    /// and zero or less means not yet measured.
    /// </summary>
    private float _firstSize;

    private void Awake()
    {
        Button.OnClick += OnButtonClick;
        Attachments_Label.text = MyLanguageManager.Instance.GetSysText("mail_attachments");
    }

    private void OnButtonClick()
    {
        // Close runs in both cases; the claim request is only sent when the mail has attachments.
        if (_data != null && _data.HasAttachments())
        {
            MyNetManager.Instance.mailController.GetAttachments(_data.content.id);
        }
        Close();
    }

    public void SetMailContent(MailItem data)
    {
        _data = data;
        if (_data != null)
        {
            if (_data.HasAttachments())
            {
                ButtonLabel.text = MyLanguageManager.Instance.GetSysText("mail_receive");
            }
            else
            {
                ButtonLabel.text = MyLanguageManager.Instance.GetSysText("system_close");
            }

            // Hides the body and resets the scroll so the previous mail is not visible until
            // _SetShowComplete fills in the new one.
            ClearContent();
            if (!_data.HasRead())
            {
                MyNetManager.Instance.mailController.ReadMail(_data.content.id);
            }
        }
    }

    protected override void _SetShowComplete()
    {      
        if (_data != null)
        {
            MailContent.SetActive(true);
            // Regex.Unescape turns escape sequences in the stored text into real characters, so
            // escaped newlines become real line breaks for the Split.
            Content.text = StringUtil.WarpWord(Regex.Unescape(_data.content.content).Split('\n'), 41);
            Title.text = _data.content.title;

            if (_data.HasAttachments())
            {
                Attachments.SetActive(true);
                SetAwards(_data.content);
                // Puts the attachment block 10 units below the rendered bottom of the body text,
                // which grows downward from its local y.
                Attachments.transform.localPosition = new Vector3(Attachments.transform.localPosition.x, Content.transform.localPosition.y - Content.renderer.bounds.size.y - 10, 0);

                // With a single row, AddAwards never gets a previous row to measure, so the
                // spacing is measured here instead.
                if (_firstSize <= 0 && _awardItems.Count > 0)
                {
                    _firstSize = _awardItems[0].Size.y + 15;
                }
                // Background height is the row count times the spacing, minus the container's
                // local y, plus 10. For example, 3 rows at spacing 60 with the container at y =
                // -20 gives 180 + 20 + 10 = 210.
                AttachmentBg.dimensions = new Vector2(AttachmentBg.dimensions.x, _firstSize * _awardItems.Count - AwardSortingSetup.transform.localPosition.y + 10);
                // Scroll length is the depth of the attachment block plus its background height
                // plus a margin. A block at y = -300 with a background of 210 gives 300 + 210 + 10
                // = 520.
                ScrollableArea.ContentLength = -Attachments.transform.localPosition.y + AttachmentBg.dimensions.y + 10;
            }
            else
            {
                Attachments.SetActive(false);
                ScrollableArea.ContentLength = -Content.transform.localPosition.y + Content.renderer.bounds.size.y + 10;
            }
        }
        else
        {
            ClearContent();
        }
    }

    private void ClearContent()
    {
        MailContent.SetActive(false);
        ScrollableArea.Value = 0;
    }

    private readonly List<UIAwardItems> _awardItems = new List<UIAwardItems>();

    public void SetAwards(t_mail_one mailItem)
    {
        ClearAwards();

        UIAwardItems item = null;

        int m = mailItem.mail_goods.Count;
        // Coin and gold are copied from the mail, and the goods arrays are sized to the mail's
        // goods count.
        AwardData award = new AwardData
        {
            coin = mailItem.coin,
            gold = mailItem.gold,
            goods_tid = new int[m],
            goods_num = new int[m]
        };

        if (m > 0)
        {
            for (int i = 0; i < m; ++i)
            {
                var item0 = mailItem.mail_goods[i];
                int goodsTid = item0.goods_tid;
                int goodsNum = item0.goods_num;
                award.goods_tid[i] = goodsTid;
                award.goods_num[i] = goodsNum;
            }
        }
        // This runs before any row is built, so every check below reads the award after
        // conversion.
        award.ConvertGoodsToMoney();

        // Rows are added in a fixed order: coin, gold, arena coin, tower coin, energy, then goods.
        // Each call passes the previous row so the new one stacks below it.
        if (award.coin > 0)
        {
            item = AddAwards(item, AwardItemType.awardsmall_coin);
            item.Icon.SetSprite(AwardItemType.awardsmall_coin.ToString());
            item.Count.text = "x" + award.coin;
            item.Layout();
            _awardItems.Add(item);
        }

        if (award.gold > 0)
        {
            item = AddAwards(item, AwardItemType.awardsmall_gold);
            item.Icon.SetSprite(AwardItemType.awardsmall_gold.ToString());
            item.Count.text = "x" + award.gold;
            item.Layout();
            _awardItems.Add(item);
        }

        if (award.arena_coin > 0)
        {
            item = AddAwards(item, AwardItemType.awardsmall_arenacoin);
            item.Icon.SetSprite(AwardItemType.awardsmall_arenacoin.ToString());
            item.Count.text = "x" + award.arena_coin;
            item.Layout();
            _awardItems.Add(item);
        }

        if (award.tower_coin > 0)
        {
            item = AddAwards(item, AwardItemType.awardsmall_towercoin);
            item.Icon.SetSprite(AwardItemType.awardsmall_towercoin.ToString());
            item.Count.text = "x" + award.tower_coin;
            item.Layout();
            _awardItems.Add(item);
        }

        if (award.power > 0)
        {
            item = AddAwards(item, AwardItemType.awardsmall_energy);
            item.Icon.SetSprite(AwardItemType.awardsmall_energy.ToString());
            item.Count.text = "x" + award.power;
            item.Layout();
            _awardItems.Add(item);
        }

        for (int i = 0; i < m; ++i)
        {
            int goodsTid = award.goods_tid[i];
            int goodsNum = award.goods_num[i];
            // Goods with a non-positive id or count get no row.
            if (goodsTid <= 0 || goodsNum <= 0)
                continue;

            item = AddAwards(item, AwardItemType.awardsmall_goods);
            item.Count.text = "x" + goodsNum;
            item.GoodsIcon.SetData(new GoodsNode().Init(GoodsNodeType.Default, goodsTid, goodsNum, 0, (int) CountType.Cost, 0, MyGoodsManager.Instance.GetGoodsConfig(goodsTid),-1));
            item.Layout();
            _awardItems.Add(item);
        }

        // Runs after every row is parented under the container.
        AwardSortingSetup.UpdateLayers();
    }

    /// <summary>
    /// The first row sits at the container origin, and each later row goes one spacing below the
    /// previous row. At spacing 60, rows land at y = 0, -60 and -120. Scale is reset to one after
    /// reparenting.
    /// </summary>
    private UIAwardItems AddAwards(UIAwardItems lastItem, AwardItemType type)
    {
        UIAwardItems item = UIFactory.Instance.CreateAwardItem(type);
        item.transform.parent = AwardSortingSetup.transform;
        if (lastItem != null)
        {
            Vector3 pos = lastItem.transform.localPosition;
            if (_firstSize <= 0)
            {
                _firstSize = lastItem.Size.y + 15;
            }
            pos.y -= _firstSize;
            item.transform.localPosition = pos;
        }
        else
        {
            item.transform.localPosition = Vector3.zero;
        }
        item.transform.localScale = Vector3.one;
        return item;
    }

    /// <summary>
    /// Destroys the rows through the factory and then empties the list, so the list only ever holds
    /// rows that are currently shown.
    /// </summary>
    private void ClearAwards()
    {
        foreach (var item in _awardItems)
        {
            UIFactory.Instance.DestroyAwardItem(item);
        }
        _awardItems.Clear();
    }

}
