/*
 * Shows a detail panel for one backpack item, turning its config into name, description, price,
 * count and attribute text, and picks one or two action buttons by item type. SetDetail stores the
 * item, slides the panel in and calls UpdateInfo. UpdateInfo fills the texts, resizes the
 * attribute background and records in ButtonFuncs which action each visible button performs. A
 * click looks the button up in that map and either opens the sell or hero-list popup with the
 * stored item or sends a use or compose request. Show, Hide and Reset drive the slide through the
 * shared Moving component, whose state IsShow reports.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UIGoodsDetail : MonoBehaviour 
{
    /// <summary>
    /// Each member name is also the localized text key for the button label in SetButtonFunc, so
    /// renaming one changes which text is looked up.
    /// </summary>
    public enum ButtonFunc
    {
        backpack_sell = 0,
        backpack_use_consumable = 1,
        backpack_equip = 2,
        backpack_compose = 3,
    }

    public TextMesh Name;
    public UIGoodsItem GoodsIcon;
    public TextMesh Count;
    public TextMesh Property;
    public tk2dSlicedSprite PropertyBg;
    public TextMesh Desc;
    public TextMesh Price;
    public tk2dUIItem ButtonSingle;
    public tk2dUIItem ButtonLeft;
    public tk2dUIItem ButotnRight;
    public UIMoving Moving;

    GoodsNode _Info;
    bool _IsShow = false;

    /// <summary>
    /// Filled by SetButtonFunc on every UpdateInfo. A hidden button keeps its last mapping, and a
    /// click on a button that was never mapped does nothing.
    /// </summary>
    readonly Dictionary<tk2dUIItem, ButtonFunc> ButtonFuncs = new Dictionary<tk2dUIItem, ButtonFunc>();

    /// <summary>
    /// All three buttons share one handler, so the action comes from ButtonFuncs rather than from
    /// which field was clicked.
    /// </summary>
    void Awake()
    {
        ButtonSingle.OnClickUIItem += OnButtonClick;
        ButtonLeft.OnClickUIItem += OnButtonClick;
        ButotnRight.OnClickUIItem += OnButtonClick;
    }

    /// <summary>
    /// Show runs before UpdateInfo, and UpdateInfo may hide the panel again when info is null or
    /// has a positive HeroID.
    /// </summary>
    public void SetDetail(GoodsNode info)
    {
        _Info = info;
        if (!_IsShow)
        {
            Show();
        }
        UpdateInfo();
    }

    public void SetSingleButton()
    {
        ButtonSingle.gameObject.SetActive(true);
        ButtonLeft.gameObject.SetActive(false);
        ButotnRight.gameObject.SetActive(false);
    }

    public void SetDoubleButton()
    {
        ButtonSingle.gameObject.SetActive(false);
        ButtonLeft.gameObject.SetActive(true);
        ButotnRight.gameObject.SetActive(true);
    }

    void OnButtonClick(tk2dUIItem item)
    {
        ButtonFunc func;
        if (ButtonFuncs.TryGetValue(item, out func))
        {
            switch (func)
            {
                // Equipping opens the hero list popup and hands it the current item so a target
                // can be chosen there.
                case ButtonFunc.backpack_equip:
                    (mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_ConsumableHeroList) as UIConsumableHerolist).SetGoodsInfo(_Info);
                    break;

                case ButtonFunc.backpack_sell:
                    (mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_GoodsSell) as UIGoodsSell).SetGoodsInfo(_Info);
                    break;

                // Subtype 11 also goes through the hero list. Any other usable consumable is sent
                // to the server at once with a quantity of 1.
                case ButtonFunc.backpack_use_consumable:
                    if (_Info.Config.subtype == 11)
                    {
                        (mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_ConsumableHeroList) as UIConsumableHerolist).SetGoodsInfo(_Info);
                    }
                    else
                    {
                        mySingleton<MyNetManager>.Instance.goodsController.UseGoodsConsumables(_Info.Id, 1);
                    }
                    break;

                // Looks up the recipe that uses this item as material. With no recipe the click
                // does nothing, and a max_count of 0 shows a tip instead of sending a request.
                case ButtonFunc.backpack_compose:
                    ComposeConfig conf = mySingleton<MyGoodsManager>.Instance.GetComposeConfigByMaterialId(_Info.TypeId);
                    if (conf != null)
                    {
                        if (conf.max_count > 0)
                        {
                            mySingleton<MyNetManager>.Instance.goodsController.GoodsCompose(conf, 1);
                        }
                        else
                        {
                            mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("compose_material_notenough"));
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Relabels the button with localized text for the action and records the action for
    /// OnButtonClick; the button needs a TextMesh child.
    /// </summary>
    void SetButtonFunc(tk2dUIItem button, ButtonFunc func)
    {
        TextMesh text = button.GetComponentInChildren<TextMesh>();
        text.text = mySingleton<MyLanguageManager>.Instance.GetSysText(func.ToString());
        ButtonFuncs[button] = func;
    }

    /// <summary>
    /// Rebuilds all texts and the button layout from _Info. Every type branch sets both the
    /// property text and which buttons are active.
    /// </summary>
    void UpdateInfo()
    {
        if (_Info == null || _Info.HeroID > 0)
        {
            Hide();
            return;
        }

        // The name wraps at 18 and the description at 31. Escape sequences in the description are
        // unescaped first, so a stored \n becomes a real line break.
        Name.text = StringUtil.WarpWord(_Info.Config.name, 18);
        Desc.text = StringUtil.WarpWord(Regex.Unescape(_Info.Config.desc), 31);

        Price.text = _Info.Config.price.ToString();
        // The count line appears only for stackable items, those with max_overlap above 1.
        Count.text = _Info.Config.max_overlap > 1 ? string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("backpack_count"), _Info.Number) : string.Empty;
       

        string property = string.Empty;
        int lines = 0;
        switch (_Info.Config.type)
        {
            case GoodsType.Equip:
                int length = _Info.Config.attr_type.Count;
                // Each shown value adds the strengthened bonus at index i to the base config
                // value; for example, base 50 plus bonus 10 gives 60. lines counts only attribute
                // types above 0.
                int[] values = _Info.StrengthenedAttrs.attr_value;
                string format = "{0}+{1}";
                for (int i = 0; i < length; i++)
                {
                    int attrType = _Info.Config.attr_type[i];
                    if (attrType > 0)
                    {
                        lines++;
                        property += mySingleton<MyAttributesManager>.Instance.DescribeAttribute(attrType, values[i] + _Info.Config.attr_value[i], format);
                        if (i < length - 1)
                        {
                            property += "\n";
                        }
                    }
                }
                SetDoubleButton();
                SetButtonFunc(ButtonLeft, ButtonFunc.backpack_sell);
                SetButtonFunc(ButotnRight, ButtonFunc.backpack_equip);
                // Viewing an equip clears its new marker in the goods manager.
                mySingleton<MyGoodsManager>.Instance.RemoveNewEquip(_Info.Id);
                break;
            case GoodsType.Fragments:
                // Seperate breaks the text at 30 and reports the line count used later to size the
                // background.
                property = StringUtil.Seperate(Regex.Unescape(_Info.Config.attr_desc), 30, "\n", out lines);
                SetDoubleButton();
                SetButtonFunc(ButtonLeft, ButtonFunc.backpack_sell);
                SetButtonFunc(ButotnRight, ButtonFunc.backpack_compose);
                break;
            case GoodsType.Consumable:
                // Only subtypes 10 and 11 get a use button. Other consumables fall through to the
                // default sell-only layout.
                if (_Info.Config.subtype == 10 || _Info.Config.subtype == 11)
                {
                    property = StringUtil.Seperate(Regex.Unescape(_Info.Config.attr_desc), 30, "\n", out lines);
                    SetDoubleButton();
                    SetButtonFunc(ButtonLeft, ButtonFunc.backpack_sell);
                    SetButtonFunc(ButotnRight, ButtonFunc.backpack_use_consumable);
                    break;
                }
                goto default;
            default:
                property = StringUtil.Seperate(Regex.Unescape(_Info.Config.attr_desc), 30, "\n", out lines);
                SetSingleButton();
                SetButtonFunc(ButtonSingle, ButtonFunc.backpack_sell);
                break;
        }
        Property.text = property;
        // Background height is twice the text's downward offset plus 26 per line, with the width
        // kept. For example, y at -20 with 3 lines gives 40 + 78 = 118.
        PropertyBg.dimensions = new Vector2(PropertyBg.dimensions.x, -Property.transform.localPosition.y * 2 + lines * 26);
        GoodsIcon.SetData(_Info);
    }

    public GoodsNode Info
    {
        get {
            return _Info;
        }
    }

    /// <summary>
    /// Does nothing when already shown, so repeated SetDetail calls do not restart the slide.
    /// </summary>
    public void Show()
    {
        if (!Moving.IsShow)
        {
            Moving.Show();
            Moving.MoveTo(Moving.OriginPosition);
        }
    }

    /// <summary>
    /// Slides to an absolute x of -1000 and hides only when the move finishes, through the
    /// callback.
    /// </summary>
    public void Hide()
    {
        if (Moving.IsShow)
        {
            Vector3 pos = Moving.OriginPosition;
            pos.x = -1000;
            Moving.MoveTo(pos, Moving.Hide);
        }
    }

    /// <summary>
    /// Unlike Hide, this offsets x by 1000 from the origin and hides at once without waiting for
    /// the move.
    /// </summary>
    public void Reset()
    {
        Vector3 pos = Moving.OriginPosition;
        pos.x -= 1000;
        Moving.MoveTo(pos);
        Moving.Hide();
    }

    public bool IsShow
    {
        get {
            return Moving.IsShow;
        }
    }
}
