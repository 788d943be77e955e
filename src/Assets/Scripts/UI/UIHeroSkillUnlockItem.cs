/*
 * Fills one row of a skill-unlock list with the hero's frame, head icon and stars, its old and new
 * levels, and the name, description and icon of the first unlocked skill.
 */
using UnityEngine;

public class UIHeroSkillUnlockItem : UIGridItem
{
	public tk2dSprite HeroFrame;
	public tk2dSprite HeroIcon;
	public tk2dSprite SkillIcon;
	public TextMesh HeroLevel_Old;
	public TextMesh HeroLevel_New;
	public TextMesh SkillName;
	public TextMesh SkillDesc;
	
	public UIStars Stars;
	
	HeroSkillUnlockData _data;
	
	protected override void DoSetData(IGridDataHolder data)
	{
		_data = data as HeroSkillUnlockData;
		
		if(_data == null)
		{
			return;
		}
		
		// The frame sprite name ends in the colour's integer value, so colour 3 gives
		// "hero_icon_frame_3".
		HeroFrame.SetSprite("hero_icon_frame_" + (int)_data.heroInfo.heroConfig.color);
		HeroIcon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), "" + _data.heroInfo.heroConfig.icon);
		
		HeroLevel_Old.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("skill_unlock_herolevel"), _data.old_hero.level);
		HeroLevel_New.text = string.Format("<color=#fef5b7ff>{0}</color>", _data.heroInfo.heroData.level);
		
		Stars.SetValueWithoutAnimation(_data.heroInfo.heroData.star);
		
		// Only the first unlocked skill is shown, so the list must be non-empty; with no config
		// found, the skill fields keep their earlier values.
		SkillLvConfigInfo newSkill = mySingleton<MySkillManager>.Instance.GetSkillConfig(_data.unlockedSkills[0]);
		if(newSkill != null)
		{
			SkillName.text = newSkill.config.name;
			SkillDesc.text = GameUtility.GetSkillDesc(_data.heroInfo, newSkill);
			
			SkillIcon.SetSprite(mySingleton<MyResourceManager>.Instance.GetSkillAtlas(), "s" + newSkill.config.icon);
		}
	}
}
