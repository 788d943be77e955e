/*
 * Displays one hero skill slot in a grid. A learned skill shows icon, name, level and the next
 * level's coin cost; an empty slot shows the player and hero levels needed to unlock it. A tooltip
 * is created lazily, registered on Awake and refreshed on each DoSetData. Button clicks go to the
 * grid's OnClick handler. Setting the same skill again at a higher level plays an upgrade effect
 * on the icon.
 */
using UnityEngine;

public class UIHeroSkillItem : UIGridItem
{
	public tk2dSprite Icon;
	public TextMesh Name;
	public TextMesh Level;
	public TextMesh Cost;
	public TextMesh EmptyDesc;
	public tk2dUIItem Button;
	public GameObject ButtonMask;
	public GameObject CostIcon;
	public GameObject Skilled;
	public GameObject Unskilled;
	
	public tk2dUIItem UIItem;
	
	UISkillItem _info;
	SkillTips _tip;
	UIEffect _effect;
	
	
	void Awake()
	{
		Button.OnClick += OnButtonClick;
		GetTips().Register(UIItem);
	}
	
	SkillTips GetTips ()
	{
		// The tooltip is created once, parented to this item and placed 80 units to its right.
		if(_tip == null)
		{
			_tip = UIFactory.Instance.CreateTipInstance<SkillTips>(TipsType.tip_Skills);
			_tip.transform.parent = transform;
			_tip.transform.localPosition = new Vector3(80f, 0f);
		}
		
		return _tip;
	}
	
	void OnButtonClick ()
	{
		if(OnClick != null)
		{
			OnClick(this);
		}
	}
	
	protected override void DoSetData(IGridDataHolder data)
	{
		var previous = _info;
		
		_info = data as UISkillItem;
		if(_info == null)
			return;

		Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetSkillAtlas(), "s" + _info.skill_config.config.icon);
		Name.text = _info.skill_config.config.name;
		Level.text = "Lv." + _info.skill_config.lv;
		
		GetTips().SetData(new SkillTipData() {
			skill_config = _info.skill_config,
			hero = _info.heroInfo,
		});
		
		// Reset here because the max-level and empty-slot paths never set the colour.
		Cost.color = Color.white;
		
		if(_info.skill_data != null)
		{
			var nextConfig = mySingleton<MySkillManager>.Instance.GetSkillConfig(_info.skill_config.next_id);
			// With no next-level config the skill is at max: the button is masked and the cost
			// text is replaced.
			if(nextConfig == null)
			{
				ButtonMask.SetActive(true);
				CostIcon.SetActive(false);
				
				Cost.text = mySingleton<MyLanguageManager>.Instance.GetSysText("hero_skill_max_tint");
			}
			else
			{
				// If the hero is below the next level's required level, the button is masked but
				// the cost still shows, red when coins fall short.
				if(nextConfig.player_lv > _info.heroInfo.heroData.level)
				{
					ButtonMask.SetActive(true);
					CostIcon.SetActive(true);
					
					if(nextConfig.coin > mySingleton<PlayerInfo>.Instance.coin)
						Cost.color = Color.red;
					else
						Cost.color = Color.white;
					
					Cost.text = nextConfig.coin.ToString();
				}
				else
				{
					ButtonMask.SetActive(false);
					CostIcon.SetActive(true);
					
					if(nextConfig.coin > mySingleton<PlayerInfo>.Instance.coin)
						Cost.color = Color.red;
					else
						Cost.color = Color.white;
					
					Cost.text = nextConfig.coin.ToString();
				}
			}
			
			Skilled.SetActive(true);
			Unskilled.SetActive(false);
		}
		else
		{
			int requirePlayerLevel;
			int requireHeroLevel;
			
			// Unlock requirements are looked up by 1-based slot number, so grid index 0 asks for
			// slot 1.
			mySingleton<MySkillManager>.Instance.GetSkillUnlockConfig(Index + 1, out requirePlayerLevel, out requireHeroLevel);
			
			EmptyDesc.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("herodetail_unskilled"), requirePlayerLevel, requireHeroLevel);
			
			Skilled.SetActive(false);
			Unskilled.SetActive(true);
		}
		
		// Below player level 15 the button is masked, whatever the branches above decided.
		if(mySingleton<PlayerInfo>.Instance.level < 15)
		{
			ButtonMask.SetActive(true);
		}
		
		// An older effect is destroyed before the new one starts, so one upgrade effect plays at a
		// time.
		if(previous != null && previous.skill_config.config.id == _info.skill_config.config.id && previous.skill_config.lv < _info.skill_config.lv)
		{
			if(_effect != null)
			{
				_effect.Destroy();
				_effect = null;
			}
			
			_effect = UIFactory.Instance.CreateUIEffect(UIEffectType.skill_upgrade);
			_effect.Play(Icon.transform, new Vector3(0f, 0f, 0f));
		}
	}
	
	
	public UISkillItem SkillItem {
		get {
			return _info;
		}
	}
}
