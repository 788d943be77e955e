/*
 * UISkillItem is one grid row: a hero's learned skill data (null for a skill not yet learned), its
 * level config, and the hero. UIHeroDetails_Skill builds these rows from the hero's learned
 * skills, then pads them from the hero's configured skill list. It shows the skill-point count
 * with a countdown to the next point. Clicking a learned skill spends a point through a network
 * upgrade request; with no points, it offers to buy more.
 */
using UnityEngine;
using System.Collections.Generic;

////////////////////////////////////////////////
/// Skill list item data
////////////////////////////////////////////////
public class UISkillItem : IGridDataHolder
{
    public proto.p_hero_skill skill_data = null;
    public SkillLvConfigInfo skill_config = null;
    public HeroInfo heroInfo = null;
}


////////////////////////////////////////////////
/// Skill List UI
////////////////////////////////////////////////
public class UIHeroDetails_Skill : HeroDetailSubUI
{
    public GridLayout Content;
    public UITimerCounter TimerCounter;

    void Awake()
    {
        ShowPosition = transform.localPosition;
        HidePosition = new Vector3(115, 0, transform.localPosition.z);
        gameObject.SetActive(false);
        transform.localPosition = HidePosition;

        Content.OnItemClick += OnSkillItemClick;
        // The timer text goes through TimerFormater, so the countdown is shown inside the
        // localized skill-point sentence.
        TimerCounter.Formater = TimerFormater;
    }

    protected override void SetShow()
    {
        base.SetShow();
        // Refreshes the grid each time the panel appears.
        Content.Refresh();
    }

    void OnSkillItemClick(UIGridItem obj)
    {
        if (mySingleton<PlayerInfo>.Instance.skill_point > 0)
        {
            UIHeroSkillItem it = obj as UIHeroSkillItem;

            // Only rows with skill data, meaning learned skills, send an upgrade request.
            if (it.SkillItem != null && it.SkillItem.skill_data != null)
            {
                mySingleton<MyNetManager>.Instance.skillController.UpgradeHeroSkill(_info.id, it.SkillItem.skill_data.skill_id);
            }
        }
        else
        {
            // The buy prompt's format string receives 10 for both of its arguments.
            mySingleton<MyUIManager>.Instance.ShowMessageBox(
                string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("skill_buypoint"), 10, 10), 
                UIMessageBoxType.OkCancel, (type) =>
                {
                    if (type == UIMessageBoxConfirmType.Ok)
                    {
                        mySingleton<MyNetManager>.Instance.skillController.BuyHeroSkillPoint();
                    }
                }, 
                0);
        }
    }

    HeroInfo _info = null;
    public override void SetHero(HeroInfo info)
    {
        _info = info;
        UpdateSkill();
    }

    public void UpdateSkill()
    {
        if (_info == null)
        {
            return;
        }
        List<IGridDataHolder> list = new List<IGridDataHolder>();
        foreach (var skillinfo in _info.heroData.skills)
        {
            // Learned skills with id 0 are left out.
            if (skillinfo.skill_id > 0)
            {
                list.Add(new UISkillItem() { skill_data = skillinfo, skill_config = mySingleton<MySkillManager>.Instance.GetSkillConfig(skillinfo.skill_id), heroInfo = _info });
            }
        }
        // Pads with configured skills, using the current row count as the index. For example, with
        // 2 learned skills and 4 configured, it adds skills[2] and then skills[3]. A missing
        // config logs an error and stops padding.
        while (list.Count < _info.heroConfig.skills.Length)
        {
            var skillconfig = mySingleton<MySkillManager>.Instance.GetSkillConfig(_info.heroConfig.skills[list.Count]);
            if (skillconfig != null)
            {
                list.Add(new UISkillItem() { skill_config = skillconfig, heroInfo = _info });
            }
            else
            {
                Debug.LogError("skill not found:" + _info.heroConfig.skills[list.Count]);
                break;
            }
        }
        // remove released skill
        if ((list[0] as UISkillItem).skill_config.config.id == mySingleton<MySkillManager>.Instance.GetSkillConfig(_info.heroConfig.skills[0]).config.id)
        {
            // The first row is dropped when its config id matches the hero's first configured
            // skill.
            list.RemoveAt(0);
        }

        // Recalculates points and arms the countdown before the grid data is set.
        UpdateSkillPoint();
        Content.SetData(list);
        Content.ManualUpdate();
    }

    string TimerFormater(System.TimeSpan timeSpan, string format)
    {
        // The format gets hours, minutes and seconds, and the result goes into the localized text
        // next to the current point count.
        string t = string.Format(format, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        return string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("hero_skillpoint_left"), mySingleton<PlayerInfo>.Instance.skill_point, t);
    }

    void UpdateSkillPoint(object obj = null)
    {
        mySingleton<MySkillManager>.Instance.UpdateSkillPoint();

        // Remaining time is last grant time plus interval minus now. For example, 1000 + 600 -
        // 1300 leaves 300. The countdown runs only while time remains and points are below the
        // maximum.
        if (mySingleton<PlayerInfo>.Instance.skill_point_last_time + mySingleton<MySkillManager>.Instance.SKILL_POINT_INTERVAL - ServerTime.Time > 0 &&
            mySingleton<PlayerInfo>.Instance.skill_point < mySingleton<MySkillManager>.Instance.MAX_SKILL_POINT)
        {
            // Passing UpdateSkillPoint as the finish callback re-arms the countdown for the next
            // point.
            TimerCounter.StartCountDown(mySingleton<PlayerInfo>.Instance.skill_point_last_time + mySingleton<MySkillManager>.Instance.SKILL_POINT_INTERVAL - ServerTime.Time, 0, UpdateSkillPoint);
        }
        else
        {
            TimerCounter.Reset();

            // With no countdown, the sentence shows the point count with an empty time part.
            TimerCounter.NativeTextMesh.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("hero_skillpoint_left"), mySingleton<PlayerInfo>.Instance.skill_point, string.Empty);
        }
    }

    public override void Reset()
    {
        transform.localPosition = HidePosition;
        gameObject.SetActive(false);
        _isShow = false;
        TimerCounter.Reset();
    }
}
