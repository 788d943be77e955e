/*
 * Shows a popup that lists a reward bundle as a vertical column of icon-and-count rows, then
 * resizes its backgrounds and moves its OK button to fit. SetAwards first folds currency goods
 * into the matching AwardData fields. It then creates one row for each positive amount, in a fixed
 * order, and stacks each row under the previous one through AddAwards. SetPanelSize grows the
 * backgrounds from the sizes captured in _Awake, or closes the panel when no row was added. The
 * rows are held in _awardItems and handed back to the factory on the next SetAwards or on Dispose.
 */
using System.Collections.Generic;

using UnityEngine;

public class UIAwardPanel : UIPopBase
{
    public tk2dSlicedSprite Back;
    public tk2dSlicedSprite Back2;
    public TextMesh Title;
    public tk2dUIItem Button;
    public UISortingLayerSetup AwardSortingSetup;
    public TextMesh ButtonText;

    private Vector2 BackOriginSize;
    private Vector2 BackOriginSize2;
    private float ButtonOffset;
    /// <summary>
    /// Row height used for vertical spacing. It is taken once, from the first row that gets a
    /// successor, and nothing resets it afterwards.
    /// </summary>
    private float _firstSize = 0;

    private readonly List<UIAwardItems> _awardItems = new List<UIAwardItems>();

    protected override void _Awake()
    {
        base._Awake();

        BackOriginSize = Back.dimensions;
        BackOriginSize2 = Back2.dimensions;
        // The button's offset from the bottom of the background before any resizing; SetPanelSize
        // adds it to the new bottom edge.
        ButtonOffset = Button.transform.localPosition.y + BackOriginSize.y;
        Button.OnClick += OnButtonClick;
        ButtonText.text = mySingleton<MyLanguageManager>.Instance.GetSysText("system_ok");
    }

    void OnButtonClick()
    {
        Close();
    }

    public void SetTitle(string title)
    {
        Title.text = title;
    }

    public void SetAwards(AwardData config)
    {
        ClearAwards();

        UIAwardItems lastItem = null;

        // This changes only this copy of the struct, but goods_tid is an array, so its zeroed
        // entries are also seen by the caller.
        config.ConvertGoodsToMoney();

        if (config.exp > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_exp);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_exp.ToString());
            lastItem.Count.text = "x" + config.exp;
            lastItem.Layout();
            
            // After Layout, the row is shifted left by half its width, so rows of different widths
            // share the same center.
            var pos = lastItem.transform.localPosition;
            pos.x = -lastItem.Size.x / 2;
            lastItem.transform.localPosition = pos;

            _awardItems.Add(lastItem);
        }
        if (config.coin > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_coin);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_coin.ToString());
            lastItem.Count.text = "x" + config.coin;
            lastItem.Layout();

            var pos = lastItem.transform.localPosition;
            pos.x = -lastItem.Size.x / 2;
            lastItem.transform.localPosition = pos;

            _awardItems.Add(lastItem);
        }
        if (config.gold > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_gold);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_gold.ToString());
            lastItem.Count.text = "x" + config.gold;
            lastItem.Layout();

            var pos = lastItem.transform.localPosition;
            pos.x = -lastItem.Size.x / 2;
            lastItem.transform.localPosition = pos;

            _awardItems.Add(lastItem);
        }
        if (config.power > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_energy);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_energy.ToString());
            lastItem.Count.text = "x" + config.power;
            lastItem.Layout();

            var pos = lastItem.transform.localPosition;
            pos.x = -lastItem.Size.x / 2;
            lastItem.transform.localPosition = pos;

            _awardItems.Add(lastItem);
        }

        if (config.tower_coin > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_towercoin);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_towercoin.ToString());
            lastItem.Count.text = "x" + config.tower_coin;
            lastItem.Layout();

            var pos = lastItem.transform.localPosition;
            pos.x = -lastItem.Size.x / 2;
            lastItem.transform.localPosition = pos;

            _awardItems.Add(lastItem);

        }
        if (config.arena_coin > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_arenacoin);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_arenacoin.ToString());
            lastItem.Count.text = "x" + config.arena_coin;
            lastItem.Layout();

            var pos = lastItem.transform.localPosition;
            pos.x = -lastItem.Size.x / 2;
            lastItem.transform.localPosition = pos;

            _awardItems.Add(lastItem);
        }

        if (config.goods_tid != null && config.goods_tid.Length > 0)
        {
            int len = config.goods_tid.Length;
            for (int i = 0; i < len; ++i)
            {
                int tid = config.goods_tid[i];
                // Ids of 50 or below are skipped, and that includes entries already folded into
                // currency fields, which ConvertGoodsToMoney set to 0.
                if (tid > 50)
                {
                    // goods_num must be at least as long as goods_tid.
                    int num = config.goods_num[i];
                    lastItem = AddAwards(lastItem, AwardItemType.awardsmall_goods);
                    lastItem.Count.text = "x" + num;
                    lastItem.GoodsIcon.SetData(new GoodsNode().Init(1, tid, num, 0, 1, 0, mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(tid)));
                    lastItem.Layout();

                    var pos = lastItem.transform.localPosition;
                    pos.x = -lastItem.Size.x / 2;
                    lastItem.transform.localPosition = pos;

                    _awardItems.Add(lastItem);
                }
            }
        }

        SetPanelSize();

        AwardSortingSetup.UpdateLayers();
    }

    /// <summary>
    /// The first row is placed at the origin and each later row _firstSize + 15 below the one
    /// before it. With rows 40 high, the second row sits at y = -55 and the third at y = -110. The
    /// caller sets x afterwards.
    /// </summary>
    private UIAwardItems AddAwards(UIAwardItems lastItem, AwardItemType type)
    {
        UIAwardItems item = UIFactory.Instance.CreateAwardItem(type);
        item.transform.parent = AwardSortingSetup.transform;
        if (lastItem != null)
        {
            Vector3 pos = lastItem.transform.localPosition;

            if (_firstSize <= 0)
                _firstSize = lastItem.Size.y;
            pos.y -= _firstSize + 15;
            item.transform.localPosition = pos;
        }
        else
        {
            item.transform.localPosition = Vector3.zero;
        }
        item.transform.localScale = Vector3.one;
        return item;
    }

    private void SetPanelSize()
    {
        if (_awardItems.Count > 0)
        {
            // Extra height beyond a single-row layout. For example, 3 rows that are 40 high give
            // (40 + 15) * 2 = 110, and a single row gives 0.
            float sizey = (_awardItems[0].Size.y + 15) * (_awardItems.Count - 1);

            Back.dimensions = new Vector2(Back.dimensions.x, BackOriginSize.y + sizey);
            // Back2 grows by the same amount as Back, so it keeps its original difference in
            // height.
            Back2.dimensions = new Vector2(Back2.dimensions.x, Back.dimensions.y - BackOriginSize.y + BackOriginSize2.y);
            Vector3 pos = Back.transform.localPosition;
            pos.y = Back.dimensions.y / 2;
            Back.transform.localPosition = pos;

            pos = Button.transform.localPosition;
            // With one row, this puts the button back at its original y; each extra row moves it
            // down by as much as the background grew.
            pos.y = -Back.dimensions.y + ButtonOffset;
            Button.transform.localPosition = pos;
        }
        else
        {
            // When no amount was positive and no goods id was above 50, there is nothing to show,
            // so the popup closes itself.
            Close();
        }
    }

    /// <summary>
    /// Clearing here keeps repeated SetAwards calls from stacking new rows on top of old ones.
    /// </summary>
    private void ClearAwards()
    {
        foreach(var item in _awardItems)
        {
            UIFactory.Instance.DestroyAwardItem(item);
        }
        _awardItems.Clear();
    }

    public override void Dispose()
    {
        base.Dispose();
        ClearAwards();
    }
}

/// <summary>
/// goods_tid and goods_num are parallel arrays: index i holds one goods id and its count.
/// </summary>
public struct AwardData
{
    public int exp;
    public int coin;
    public int gold;
    public int power;
    public int arena_coin;
    public int tower_coin;
    public int[] goods_tid;
    public int[] goods_num;

    /// <summary>
    /// Maps goods ids 1, 2, 3, 4 and 5 onto coin, gold, tower_coin, arena_coin and power. Each
    /// match replaces the field's value instead of adding to it. Because the loop runs back to
    /// front, the earliest duplicate wins. For example, goods_tid {1, 7, 1} with goods_num {10, 3,
    /// 20} leaves coin = 10 and goods_tid {0, 7, 0}.
    /// </summary>
    public void ConvertGoodsToMoney()
    {
        if (goods_tid != null && goods_tid.Length > 0)
        {
            int len = goods_tid.Length;
            for (int i = len - 1; i >= 0; --i)
            {
                int tid = goods_tid[i];
                int num = goods_num[i];
                switch (tid)
                {
                    case 4:
                        arena_coin = num;
                        break;

                    case 1:
                        coin = num;
                        break;

                    case 2:
                        gold = num;
                        break;

                    case 3:
                        tower_coin = num;
                        break;

                    case 5:
                        power = num;
                        break;

                    default:
                        // Any other id stays in the array, because continue skips the zeroing
                        // below.
                        continue;
                }
                goods_tid[i] = 0;
            }
        }
    }
}
