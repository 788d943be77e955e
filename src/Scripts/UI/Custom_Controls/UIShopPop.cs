/*
 * A detail popup for one shop good, filled by SetDetail. The buy button sends a purchase request
 * for the stored good when one is set, and it closes the popup in every case. UpdateInfo writes
 * the price, name, description, owned count and a property block, then sizes the property
 * background to the number of lines it produced.
 */
using Holoville.HOTween;
using System.Linq;
using UnityEngine;
using System.Text.RegularExpressions;
public class UIShopPop : UIPopBase
{
    public TextMesh GoodsName;
    public UIGoodsItem GoodsIcon;
    public TextMesh GoodsCount;
    public TextMesh GoodsProperty;
    public tk2dSlicedSprite PropertyBg;
    public TextMesh GoodsDesc;
    public tk2dSprite PriceTypeIcon;
    public TextMesh GoodsPrice;
    public TextMesh GoodsNumber;
    public tk2dUIItem ButtonSingle;
    public TextMesh ButtonText;

    private ShopGoods _Info;

    protected override void _Awake()
    {
        base._Awake();
        ButtonSingle.OnClickUIItem += OnButtonClick;
        ButtonText.text = mySingleton<MyLanguageManager>.Instance.GetSysText("shop_button_buy");
    }

    public void SetDetail(ShopGoods info)
    {
        _Info = info;

        UpdateInfo();
    }

    private void OnButtonClick(tk2dUIItem item)
    {
        if (_Info != null)
        {
            mySingleton<MyNetManager>.Instance.goodsController.Shop_BuyGoods((int)_Info.Shop, _Info.Data.shop_goods_id, _Info.Data.goods_tid);
        }

        Close();
    }

    private void UpdateInfo()
    {
        if (_Info == null)
        {
            return;
        }

        GoodsNumber.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("shop_buy_number"), _Info.Data.num.ToString());
        PriceTypeIcon.SetSprite("money_icon_" + _Info.Data.price_type);
        GoodsPrice.text = _Info.Data.price.ToString();
        GoodsName.text = _Info.Node.Config.name.WarpWord(9 * 2);

        GoodsDesc.text = Regex.Unescape(_Info.Node.Config.desc).WarpWord(16 * 2);
        // A negative owned count is shown as 0.
        GoodsCount.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("backpack_count"), 
            Mathf.Max(0, mySingleton<MyGoodsManager>.Instance.GetCountByTypeID(_Info.Node.TypeId)));

        string propertiesText = string.Empty;
        int lines = 0;
        switch (_Info.Node.Config.type)
        {
            case GoodsType.Equip:

                // Each equipment attribute with a positive type id adds one line: the strengthened
                // bonus plus the base value at the same index, described in the "{0}+{1}" format.
                // Only those lines are counted.
                int lengthAttrType = _Info.Node.Config.attr_type.Count;
                int[] lvupAttrs = _Info.Node.StrengthenedAttrs.attr_value;
                string format = "{0}+{1}";
                for (int i = 0; i < lengthAttrType; i++)
                {
                    int typeid = _Info.Node.Config.attr_type[i];
                    if (typeid > 0)
                    {
                        lines++;
                        propertiesText += mySingleton<MyAttributesManager>.Instance.DescribeAttribute(
                                typeid,
                                lvupAttrs[i] + _Info.Node.Config.attr_value[i],
                                format);

                        if (i < lengthAttrType - 1)
                        {
                            propertiesText += "\n";
                        }
                    }
                }
                break;
            case GoodsType.Fragments:
                // For all other types, attr_desc is unescaped and split every 30 characters with
                // newlines. Seperate reports the resulting line count.
                propertiesText = Regex.Unescape(_Info.Node.Config.attr_desc).Seperate(30, "\n", out lines);
                break;
            default:
                propertiesText = Regex.Unescape(_Info.Node.Config.attr_desc).Seperate(30, "\n", out lines);
                break;
        }

        GoodsProperty.text = propertiesText;

        // Example: with the property text at y -40 and 3 lines, the height is 80 + 91.5 = 171.5.
        PropertyBg.dimensions = new Vector2(PropertyBg.dimensions.x,
            -GoodsProperty.transform.localPosition.y * 2 + lines * 30.5f);
        GoodsIcon.SetData(_Info.Node);
    }
}
