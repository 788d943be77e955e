/*
 * Shows a monster tooltip from a MonsterTipData: a frame sprite chosen by color, a head icon from
 * the hero head atlas, the name, the level, a wrapped description and a boss marker. _OnEnable
 * resizes everything from the rendered description, so the layout follows the text set before
 * activation.
 */
using UnityEngine;

public class MonsterTips : DockedTips
{
    public tk2dSlicedSprite Back;
    public tk2dSlicedSprite Back2;
    public GameObject Container;

    //Top
    public tk2dSprite Outline;
    public tk2dSprite Icon;
    public TextMesh TextName;
    public TextMesh TextLevel;

    //Content
    public TextMesh TextDesc;
    public TextMesh TextBoss;

    MonsterTipData _data;

    protected override void _SetData(ITipData value)
    {
        _data = value as MonsterTipData;
        if (_data == null)
            return;

        Outline.SetSprite("hero_icon_frame_" + (int)_data.color);
        Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), string.Empty + _data.icon);
        TextName.text = _data.name;
        TextLevel.text = "Lv." + _data.level;
        TextDesc.text = StringUtil.Seperate(_data.desc, 32, "\n");
        TextBoss.gameObject.SetActive(_data.boss);
    }

    protected override void _OnEnable()
    {
        base._OnEnable();

        // The inner background covers the text height plus twice the text's offset plus 7. The
        // outer background adds the inner background's offset, and the container's y is then set
        // to that height.
        Back2.dimensions = new Vector2(Back2.dimensions.x, TextDesc.renderer.bounds.size.y + Mathf.Abs(TextDesc.transform.localPosition.y * 2) + 7f);
        Back.dimensions = new Vector2(Back.dimensions.x, Back2.dimensions.y + Mathf.Abs(Back2.transform.localPosition.y));
        Container.transform.localPosition = new Vector3(Container.transform.localPosition.x, Back.dimensions.y, Container.transform.localPosition.z);
    }
}

public class MonsterTipData : ITipData
{
    public HeroColor color;
    public int icon;
    public string name;
    public int level;
    public string desc;
    public bool boss;
}
