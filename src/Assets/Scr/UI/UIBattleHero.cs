/*
 * Shows one hero's battle portrait. SetData fills the stars, level, icon and frame, sets the HP
 * and MP bars, and stores the skill callback. SetHp and setMp tween the bars, and SetHp flashes a
 * red overlay when HP is low. setUse enables the click only when MP is exactly full.
 * largeSkillHandler then runs the callback and resets the skill state.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIBattleHero : UIPanelBase {
	public tk2dUIItem UIItem;
	public tk2dSprite Icon;
	public tk2dSprite Color;
	public TextMesh Level;
	public tk2dUIProgressBar HpprogressBar;
	public tk2dUIProgressBar MpProgressBar;
	public BarTween HpBarTween;
	public BarTween MpBarTween;
	public UIStars Stars;
	public EffectUnit glowUnit;
	public EffectUnit xingUnit;
	public tk2dSprite redHp;
	public tk2dSprite redMp;
	
	public int id;
	public int typeId;
	private int hpMax;
	private int mpMax;
	private int currentMp;
	private System.Action<UIBattleHero> largeSkill;
	private bool isBig;
	private Sequence mySequence;
	
	public void SetData(Hero hero, System.Action<UIBattleHero> clickHandler) {
		Stars.MaxValue = hero.heroFightInfo.heroData.star;
		Stars.SetValueWithoutAnimation(hero.heroFightInfo.heroData.star);
		Level.text = hero.heroFightInfo.heroData.level.ToString();
		largeSkill = clickHandler;
		UIItem.OnClick += largeSkillHandler;
		UIItem.enabled = false;
		this.id = hero.id;
		this.typeId = hero.heroFightInfo.heroData.hero_tid;
		hpMax = hero.heroFightInfo.hpMax;
		// MP is full at 1000, and setUse and largeSkillHandler both check for exactly this value.
		mpMax = 1000;
		Icon.SetSprite(MyResourceManager.Instance.GetHeroHeadAtlas(), string.Empty+hero.heroFightInfo.icon.ToString());
		Color.SetSprite("hero_icon_frame_" + (ushort)hero.heroFightInfo.heroData.color);
		HpprogressBar.Value = hero.Hp * 1.0f / hpMax;
		HpBarTween.SetW(hero.Hp * 1.0f / hpMax);
		currentMp = hero.Mp;
		float mping = currentMp * 1.0f / mpMax;
		MpProgressBar.Value = mping;
		MpBarTween.SetW(mping);
		redHp.gameObject.SetActive(false);
		isBig = false;
	}
	
	public void SetHp(int hp) {
		float t = hp * 1.0f / hpMax;
		// The overlay flashes only for a fraction in (0, 0.05]: with hpMax 2000, an HP of 80 gives
		// 0.04 and flashes. An HP of 0 does not flash, and the icon turns grey instead.
		if (t <= 0.05f && t > 0f) {
			//开始闪
			redHp.gameObject.SetActive(true);
			if (mySequence != null) {
				mySequence.Play();
			}
			else {
				// The sequence loops forever (loops -1), fading the overlay's alpha from 1 to 0.
				// Later low-HP calls reuse it through Play, and a recovery kills it.
				mySequence = new Sequence();
				mySequence.loops = -1;
				mySequence.Append(HOTween.To(redHp, 0.1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f))));
				mySequence.Append(HOTween.To(redHp, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))));
				mySequence.Play();
			}
		}
		else {
			//取消闪
			if (mySequence != null) {
				mySequence.Kill();
				mySequence = null;
			} 
			redHp.gameObject.SetActive(false);
		}
		// Any running bar tween is killed first so that two tweens don't drive Value at the same
		// time.
		HOTween.Kill(HpprogressBar);
		HOTween.To(HpprogressBar, 0.3f, "Value", t);
		HpBarTween.SetTween(t);
		if (hp <= 0) {
			setDisable();
		}
	}
	
	public void setMp(int mp) {
		currentMp = mp;
		float t = mp * 1.0f / mpMax;
		HOTween.Kill(MpProgressBar);
		HOTween.To(MpProgressBar, 0.3f, "Value", t);
		MpBarTween.SetTween(t);
		// The star effect plays once when MP reaches full. isBig blocks a replay until
		// largeSkillHandler clears it.
		if (t >= 1.0f && isBig == false) {
			xingUnit.Play();
			isBig = true;
		}
		else {
			glowUnit.Stop();
		}
	}
	
	// 服务器通知是否可以使用技能
	public void  setUse(bool isUse) {
		// The tutorial event fires only when the item is still disabled. Arena challenges light
		// the glow but never enable the click.
		if (isUse && currentMp == 1000) {
			glowUnit.Play();
			if (!this.UIItem.enabled)
				MyTutorialManager.Instance.SendEvent(TutorialEventType.BattleHeroSkill, this.typeId);
			if (mySingleton<MyBattleManager>.Instance.battleType != BattleType.ArenaChallenge)
			{
				UIItem.enabled = true;
			}
		}
		else {
			glowUnit.Stop();
			UIItem.enabled = false;
		}
	}
	
	public void largeSkillHandler() {
		if (currentMp == 1000) {
			this.largeSkill(this);
			this.UIItem.enabled = false;
			glowUnit.Stop();
			xingUnit.Play();
			isBig = false;
		}
	}
	
	private void setDisable() {
		Icon.color = new Color(0.6f, 0.6f, 0.6f);
	}
}
