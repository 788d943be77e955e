/*
 * Builds an item tooltip from a GoodsConfig. _SetData wraps the config in a GoodsNode for the icon
 * and fills in the name, description, price and level. It builds attribute text according to the
 * goods type, sizes both backgrounds from that text, and moves the tip's y by the height it
 * gained.
 */
using UnityEngine;
using System;
using Config;
using System.Text.RegularExpressions;

public class GoodsTips : DockedTips
{
    public TextMesh TextName;
    public TextMesh TextLevel;
    public TextMesh TextPrice;
    public UIGoodsItem GoodsIcon;
    public TextMesh TextDesc;
    public tk2dSlicedSprite DescBg;
    public tk2dSlicedSprite Back;

    GoodsConfig _data;
    GoodsNode _Info;
    float _backHeight;
    Vector3 _originPos;

    protected override void _SetData(ITipData value)
    {
        // These are read on every call, before the early return, so the later shift is relative to
        // the previous layout.
        _originPos = transform.localPosition;
        _backHeight = Back.dimensions.y;

        _data = value as GoodsConfig;
        if (_data == null)
            return;

        _Info = new GoodsNode().Init(1, _data.id, 1, 0, 1, 0, _data, -1);
        GoodsIcon.SetData(_Info);
        TextName.text = StringUtil.WarpWord(_Info.Config.name, 18);
        TextDesc.text = StringUtil.Seperate(Regex.Unescape(_Info.Config.desc), 12, "\n");
        // The price shows only when it is positive, and the level text only above level 1.
        TextPrice.text = _Info.Config.price > 0 ? _Info.Config.price.ToString() : string.Empty;
        TextPrice.gameObject.SetActive(_Info.Config.price > 0);
        TextLevel.text = _Info.Config.lv > 1 ? string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("tips_goods_level"), _Info.Config.lv) : string.Empty;
        string text = string.Empty;
        int line = 0;
        switch (_Info.Config.type)
        {
            case GoodsType.Equip:
                int count = _Info.Config.attr_type.Count;
                int[] equipAttrValues = _Info.StrengthenedAttrs.attr_value;
                string format = "{0}+{1}";
                // Only positive attribute types add a line, with the value being the strengthened
                // value plus the base value at the same index.
                for (int i = 0; i < count; i++)
                {
                    int equipAttrType = _Info.Config.attr_type[i];
                    if (equipAttrType > 0)
                    {
                        line++;
                        text += mySingleton<MyAttributesManager>.Instance.DescribeAttribute(equipAttrType, equipAttrValues[i] + _Info.Config.attr_value[i], format);
                        if (i < count - 1)
                            text += "\n";
                    }
                }
                // Drops the trailing newline that is left when the last entries have no attribute
                // type.
                text = text.TrimEnd('\n');
                break;
            case GoodsType.Fragments:
                text = StringUtil.Seperate(Regex.Unescape(_Info.Config.attr_desc), 30, "\n", out line);
                break;
            case GoodsType.Consumable:
                if (_Info.Config.subtype == 10 || _Info.Config.subtype == 11)
                {
                    text = StringUtil.Seperate(Regex.Unescape(_Info.Config.attr_desc), 30, "\n", out line);
                }
                else
                    goto default;
                break;
            default:
                text = StringUtil.Seperate(Regex.Unescape(_Info.Config.attr_desc), 30, "\n", out line);
                break;
        }
        TextDesc.text = text;

        // Height comes from the newline-separated lines. With 3 lines and the background at local
        // y 10, the height is 10*2+66 = 86.
        int lines = text.Split('\n').Length;
        DescBg.dimensions = new Vector2(DescBg.dimensions.x, DescBg.transform.localPosition.y * 2f + lines*22);
        // The outer background is 88 + the description background + 12, which gives 186 for a
        // description background of 86.
        Back.dimensions = new Vector2(Back.dimensions.x, 88f + DescBg.dimensions.y + 12f);

        GoodsIcon.SetData(_Info);

        _originPos.y += Back.dimensions.y - _backHeight;
        transform.localPosition = _originPos;
    }
}
