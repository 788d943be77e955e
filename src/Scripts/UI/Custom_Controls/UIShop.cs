/*
 * The panel for one shop, picked by ID. On activation, and when UpdateShopModule is called through
 * IShopModule, it lays the goods out in two rows, shows the next refresh hour and the matching
 * arena or tower coin balance. Refresh asks for confirmation before sending a refresh request.
 * Clicking a good that is in stock opens UIShopPop with its details, and the masks close the
 * panel.
 */
using Holoville.HOTween;
using System;
using UnityEngine;

public class UIShop : UIPanelBase, IShopModule
{
    /// <summary>
    /// The explicit interface member exposes the serialized ID field to shop code that only knows
    /// IShopModule.
    /// </summary>
    ShopID IShopModule.ShopID { get { return this.ID; } }

    public ShopID ID;
    public tk2dUIItem ButtonRefresh;
    public GridLayout Content;
    public TextMesh RefreshTime;
    public TextMesh TextMoney;
    public tk2dUIItem[] Masks;

    private ShopInfo _shopInfo;

    protected override void _Awake()
    {
        Content.OnItemClick += OnContentItemClick;
        ButtonRefresh.OnClick += OnRefreshClick;
        foreach (var item in Masks)
        {
            item.OnClick += Close;
        }
    }

    protected override void _OnActived()
    {
        UpdateShopModule();
    }

    protected override void _OnMaskClick()
    {
        base._OnMaskClick();

        Close();
    }

    public void UpdateShopModule()
    {
        _shopInfo = mySingleton<MyShopManager>.Instance.GetShopInfo(this.ID);
        if (_shopInfo != null)
        {
            var goodslist = _shopInfo.GetGoodsList();
            // Setting columns to half the count, rounded up, keeps two rows. Example: 7 goods give
            // 4 columns.
            Content.Column = Mathf.CeilToInt(goodslist.Count / (float)2);
            Content.SetData(goodslist);
            DateTime current = GameUtility.GetDateTime(ServerTime.Time);
            DateTime next = GameUtility.GetDateTime(_shopInfo.ShopData.refresh_time);
            // Comparing day of month picks the today or tomorrow text. Example: now on the 5th at
            // 22:00 with the refresh on the 6th at 6:00 shows hour 6 and the tomorrow text.
            RefreshTime.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("shop_next_refresh"), next.Hour, 
                current.Day != next.Day ? mySingleton<MyLanguageManager>.Instance.GetSysText("shop_tomorrow") : mySingleton<MyLanguageManager>.Instance.GetSysText("shop_today"));
        }

        // TextMoney is optional. Shop IDs other than Arena and Tower leave its text unchanged.
        if (TextMoney != null)
        {
            switch (this.ID)
            {
                case ShopID.Arena:
                    TextMoney.text = mySingleton<PlayerInfo>.Instance.coin_arena.ToString();
                    break;
                case ShopID.Tower:
                    TextMoney.text = mySingleton<PlayerInfo>.Instance.coin_tower.ToString();
                    break;
                default:
                    break;
            }
        }
    }

    private void OnRefreshClick()
    {
        if (_shopInfo != null)
        {
            // The prompt is filled with the refresh cost, the money type text and the refresh
            // count, in that order. The request is sent only on OK.
            mySingleton<MyUIManager>.Instance.ShowMessageBox(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("shop_refresh_tint"), _shopInfo.ShopData.refresh_cost, GameUtility.GetMoneyTypeDesc(_shopInfo.Config.refresh_cost_type), _shopInfo.ShopData.refresh_times),  
                                                             UIMessageBoxType.OkCancel,
                (UIMessageBoxConfirmType type) =>
                {
                    if (type == UIMessageBoxConfirmType.OK)
                    {
                        mySingleton<MyNetManager>.Instance.goodsController.Shop_Refresh((int)_shopInfo.Id);
                    }
                });
        }
    }

    private void OnContentItemClick(UIGridItem obj)
    {
        UIShopItem target = obj as UIShopItem;
        // Sold-out goods, with num 0, open nothing.
        if (target.Data.Data.num > 0)
        {
            UIShopPop shopPop = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_ShopPop) as UIShopPop;
            shopPop.SetDetail(target.Data);
        }
        else
        {
            
        }
    }
}
