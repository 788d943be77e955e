/*
 * Shows a hero's skill description in a tip with a sliced background sized to the text; data set
 * while the tip is visible is drawn at once, otherwise on the next show.
 */
using UnityEngine;

public class SkillTips : DockedTips
{
    public TextMesh SkillDesc;
    public tk2dSlicedSprite Back;

    SkillTipData _data;

    protected override void _SetData(ITipData value)
    {
        _data = value as SkillTipData;
        if (_data == null)
            return;

        _dataDirty = true;
        if (IsShow)
            _SetShow();
    }

    bool _dataDirty;

    protected override void _SetShow()
    {
        base._SetShow();
        if (_dataDirty)
        {
            _dataDirty = true;
            SkillDesc.text = GameUtility.GetSkillDesc(_data.hero, _data.skill_config);
            // The background is the text's bounds plus 30 on each axis, e.g. text 200 by 40 gives
            // a background of 230 by 70.
            Back.dimensions = new Vector2(SkillDesc.renderer.bounds.size.x + 30f, SkillDesc.renderer.bounds.size.y + 30f);
        }
    }
}

public class SkillTipData : ITipData
{
    public HeroInfo hero;
    public SkillLvConfigInfo skill_config;
}
