/*
 * Shows a hero's description and attribute list in a scrolling panel. UpdateInfo stacks the intro
 * text, the extra intro text and the property block downward by measuring renderer bounds. It then
 * sets the scroll content length to the total height. It runs from SetHero and again on every
 * show, and does nothing while hidden or with no hero, so layout happens only on a visible panel.
 */
using UnityEngine;

public class UIHeroDetails_Property : HeroDetailSubUI
{
    public GameObject Intro;
    public GameObject Property;
    public GameObject Others;

    public Renderer Intro_Title;
    public TextMesh Intro_Content;
    public TextMesh Intro_ContentExtra;
    public TextMeshSize Intro_Content_Sizer;
    public TextMeshSize Intro_ContentExtra_Sizer;

    public Renderer Property_Title;
    public TextMesh Property_Content;

    public Renderer Others_Title;
    public TextMesh Others_Content;

    public tk2dUIScrollableArea Scrollarea;

    void Awake()
    {
        ShowPosition = transform.localPosition;
        // The panel starts inactive and parked 115 units to the right, which is its hidden
        // position.
        HidePosition = new Vector3(115, 0, transform.localPosition.z);
        gameObject.SetActive(false);
        transform.localPosition = HidePosition;
        Others.SetActive(false);
    }

    public override void SetHero(HeroInfo info)
    {
        // The scroll goes back to the top only when a different hero is set; refreshing the same
        // hero keeps the scroll position.
        if (_hero != info)
        {
            Scrollarea.Value = 0;
        }
        _hero = info;
        UpdateInfo();
    }

    public override void Reset()
    {
        transform.localPosition = HidePosition;
        gameObject.SetActive(false);
        _isShow = false;
        this._hero = null;
    }

    HeroInfo _hero = null;
    public void UpdateInfo()
    {
        if (_hero == null)
        {
            return;
        }

        // Hidden panels skip the layout, because SetShow runs it again when the panel appears.
        if (!IsShow)
        {
            return;
        }

        float contentheight = 0;
        var pos = Intro_Content_Sizer.transform.localPosition;
        // Y grows downward as negative values: the intro text starts 10 units below the title's
        // rendered height.
        pos.y = -Intro_Title.renderer.bounds.size.y - 10;
        Intro_Content_Sizer.transform.localPosition = pos;
        Intro_Content_Sizer.textMesh.text = StringUtil.WarpWord(_hero.heroConfig.desc, 30);

        pos = Intro_ContentExtra_Sizer.transform.localPosition;
        // The extra text starts where the intro text's rendered bounds end.
        pos.y = Intro_Content_Sizer.transform.localPosition.y - Intro_Content_Sizer.renderer.bounds.size.y;
        Intro_ContentExtra_Sizer.transform.localPosition = pos;
        Intro_ContentExtra_Sizer.textMesh.text = StringUtil.WarpWord(_hero.heroConfig.desc2, 30);

        // The property block's top is the extra text's bottom plus a 20-unit gap. For example,
        // with the extra text at y = -80 and height 40, the block goes to y = -140.
        contentheight = -Intro_ContentExtra_Sizer.transform.localPosition.y + Intro_ContentExtra_Sizer.renderer.bounds.size.y + 20;

        pos = Property.transform.localPosition;
        pos.y = -contentheight;
        Property.transform.localPosition = pos;

        int len = _hero.FinalAttrs.attr_type.Length;
        string baseText = mySingleton<MyLanguageManager>.Instance.GetSysText("herodetail_attr_basic");
        string extText = mySingleton<MyLanguageManager>.Instance.GetSysText("herodetail_attr_append");
        string propertyvalue = null;
        for (int i = 0; i < len; i++)
        {
            int type = _hero.FinalAttrs.attr_type[i];
            // Entries of type 0 are empty and are skipped.
            if (type == 0)
            {
                continue;
            }
            int baseval = _hero.EquipAttrs.attr_value[i];
            int finval = _hero.FinalAttrs.attr_value[i];
            // comval is the part of the final value that does not come from EquipAttrs; a zero or
            // negative value is shown as "0".
            int comval = finval - baseval;

            string describe;
			string comvalstr = comval > 0 ? comval.ToString() : "0";
			
            // An equipment share plus an extra share uses the append wording. An equipment share
            // alone uses the basic wording with only that value. No equipment share uses the basic
            // wording with both values.
            if (baseval > 0)
            {
                if (comval > 0)
				{
					describe = mySingleton<MyAttributesManager>.Instance.DescribeAttribute(type, comvalstr, baseval, extText);
				}
				else
				{
					describe = mySingleton<MyAttributesManager>.Instance.DescribeAttribute(type, baseval, baseText);
				}
			}
			else
			{
				describe = mySingleton<MyAttributesManager>.Instance.DescribeAttribute(type, comvalstr, baseval, baseText);
            }

			if (string.IsNullOrEmpty(propertyvalue))
			{
				propertyvalue = describe;
			}
			else
			{
				// Joins the lines with newlines and no trailing separator.
				propertyvalue += '\n' + describe;
			}
        }

        Property_Content.text = propertyvalue;

        // Subtracting the negative local y and adding the text height gives the full scroll
        // length.
        contentheight -= Property_Content.transform.localPosition.y;
        contentheight += Property_Content.renderer.bounds.size.y;

        Scrollarea.ContentLength = contentheight;
    }

    protected override void SetShow()
    {
        base.SetShow();
        UpdateInfo();
    }

    protected override void SetHide()
    {
        base.SetHide();
    }
}
