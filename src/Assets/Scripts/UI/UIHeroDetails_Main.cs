/*
 * Runs the main hero-detail panel. It fills in the hero's name, level, battle force, experience,
 * star stones and stars, and one slot per equipped item. The tab group picks which sub-panel from
 * SubUIList is visible through SetCurrent, and choosing no tab hides this panel as well. When
 * SetHero gets the same hero again, it compares the new data with the data it saved last time, so
 * it can play an equip-on effect or a battle-force-gain text. The buttons open the stone drop
 * query or the equip list popup, or ask for confirmation and then send a star-upgrade request;
 * LoadAvatar then SetAvatar builds the animated model.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIHeroDetails_Main : HeroDetailSubUI
{
    public tk2dUIToggleButtonGroup TabButton;
    public tk2dUIItem Btn_Close;
    public tk2dUIItem Btn_Evolve;
    public tk2dUIItem Btn_AddStones;

    public tk2dSprite HeroNameFrame;

    public tk2dUIProgressBar StoneProgress;

    public TextMesh Text_HeroName;
    public TextMesh Text_Level;
    public TextMesh Text_Score;
    public TextMesh Text_Exp;
    public TextMesh Text_Stones;

    public UIStars Stars;

    public UIHeroDetails_GoodsItem[] HeroEquips;
    public HeroDetailSubUI[] SubUIList;

    public GameObject AvatarContainer;
    public tk2dUIItem AvatarUIItem;
    public GameObject SkillMask;

    public tk2dSprite HeroType;

    public UITextEffect Prefab_Effect;

    /// <summary>
    /// Keyed by each slot's EquipSubType. SetHero and SetEquips look slots up as equip list index
    /// plus 10, so the slot subtypes must run from 10 upward in equip-list order, or the lookup
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<int, UIHeroDetails_GoodsItem> _HeroEquipsPool = new Dictionary<int, UIHeroDetails_GoodsItem>();

    /// <summary>
    /// Stays false until the first SetHero after Reset, so the first star display of each opening
    /// has no animation and later updates do.
    /// </summary>
    bool _staranimation = false;

    HeroDetailSubUI _current = null;

    HeroInfo _HeroInfo = null;
    /// <summary>
    /// Holds the heroData of the last hero shown. SetHero compares it with the incoming data before
    /// it is overwritten.
    /// </summary>
    proto.p_hero _HeroData = null;

	/// <summary>
	/// The handler passed to every equip slot in Awake, so every slot click goes to
	/// OnHeroEquipClick.
	/// </summary>
	private event Action<UIHeroDetails_GoodsItem> OnEquipClick;
	
    void Awake()
    {
        OnEquipClick += OnHeroEquipClick;

        Btn_Evolve.OnClick += OnEvolveClick;

        Btn_AddStones.OnClick += OnAddStoneClick;

        for (int i = HeroEquips.Length, j = 0; j < i; j++)
        {
            UIHeroDetails_GoodsItem item = HeroEquips[j];
            // Registers the slot under its subtype key and wires its click to the shared event.
            _HeroEquipsPool[item.EquipSubType] = item;
            item.OnClick = OnEquipClick;
        }

        ShowPosition = this.transform.localPosition;
        // The hidden position keeps the current depth (z) and moves to the parent origin.
        HidePosition = new Vector3(0, 0, this.transform.localPosition.z);

        TabButton.OnChange += OnTabChange;

        AvatarUIItem.OnClick += OnAvatarClick;
    }

    void OnAddStoneClick()
    {
        if (_HeroInfo != null)
        {
            int num;
            // materials[star] is the stone count needed for the next star. For example, at star 2
            // with five entries, the value is materials[2]. Past the end of the array the hero is
            // capped, and the query is opened with 0.
            if (_HeroInfo.heroData.star < _HeroInfo.heroConfig.materials.Length)
            {
                num = _HeroInfo.heroConfig.materials[_HeroInfo.heroData.star];
            }
            else
            {
                num = 0;
            }
            var dropquery = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_DropQuery) as UIDropQuery;
            dropquery.SetData(_HeroInfo.heroConfig.star_goods, num);
        }
    }

    void Start()
    {
        // Shows the sub-panel of whichever tab starts selected; -1 means no tab is selected, so
        // nothing is shown.
        SetCurrent(TabButton.SelectedIndex > -1 ? SubUIList[TabButton.SelectedIndex] : null);
    }

    public override void Reset()
    {
        this.transform.localPosition = ShowPosition;
        gameObject.SetActive(true);
        _isShow = true;
        TabButton.SelectedIndex = 1;
        _staranimation = false;
        // Clearing _HeroInfo means the next SetHero treats the hero as new for the power-gain
        // check.
        _HeroInfo = null;
    }

    private void OnTabChange(tk2dUIToggleButtonGroup group)
    {
        switch(group.SelectedIndex)
        {
            // Deselecting every tab hides this panel as well as the active sub-panel.
            case -1:
                Hide(false);
                SetCurrent(null);
                break;
            default :
                Show();
                SetCurrent(SubUIList[group.SelectedIndex]);
                break;
        }
    }
    
    void OnAvatarClick()
    {
        if (_heroAvatar != null)
        {
            // The integer Random.Range excludes its upper bound, so animation indices 1 to 8 are
            // picked.
            _heroAvatar.PlayByIndex(UnityEngine.Random.Range(1, 9));
        }
    }

    void SetCurrent(HeroDetailSubUI subui)
    {
        // Reselecting the same sub-panel returns early, so its show transition does not replay.
        if (_current == subui)
        {
            return;
        }
        
        if (_current != null)
        {
            _current.Hide(true);
            _current = null;
        }

        _current = subui;
        if (_current != null)
        {
            // The incoming sub-panel hides toward this panel's current x/y but keeps its own
            // depth.
            _current.HidePosition = new Vector3(transform.localPosition.x, transform.localPosition.y, _current.HidePosition.z);
            _current.Show();
        }
    }

    void OnEvolveClick()
    {
        MyGoodsManager.TypeCollection starcol = mySingleton<MyGoodsManager>.Instance.GetCollection(_HeroInfo.heroConfig.star_goods);

        if (_HeroInfo.heroData.star < _HeroInfo.heroConfig.materials.Length)
        {
			int starNumNeed = _HeroInfo.heroConfig.materials[_HeroInfo.heroData.star];
            // starcol.Count is compared with the per-star requirement from materials; too few
            // stones shows a tint message instead of a dialog.
            if (starcol.Count >= starNumNeed)
            {
                var starconfig = mySingleton<MyHeroManager>.Instance.GetUpgradeConfig(_HeroInfo.heroData.star);
				string text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("hero_starup_tint"), starNumNeed, _HeroInfo.heroConfig.name);
                // The confirm callback captures starNumNeed and starcol, so it uses the values
                // from the moment of the click, not from when OK is pressed.
                mySingleton<MyUIManager>.Instance.ShowMessageBox(text, UIMessageBoxType.OkCancel, (type) =>
                {
                    if (type == UIMessageBoxConfirmType.Ok)
                    {
                        var p = new proto.m_hero_upgrade_star_tos();
                        p.hero_id = _HeroInfo.id;
						// With a requirement above zero, the request names only the id of the
						// first node in the stone collection, carrying the full required count.
						if (starNumNeed > 0) p.goods_list.Add(new proto.p_goods_list(){goods_id = starcol.List.First.Value.Id, num = starNumNeed});		
                        mySingleton<MyNetManager>.Instance.heroController.UpgradeStar(p); }
                }, 0);
            }
            else 
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("hero_starup_material_tint"));
            } 
        }
        else 
        {
            mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("hero_star_max_tint"));
        }
    }

    void OnHeroEquipClick(UIHeroDetails_GoodsItem item)
    {
        UIHeroEquipList hel = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_HeroEquipList) as UIHeroEquipList;
        
        hel.Hero = _HeroInfo;
        if (item.GoodsInfo == null)
        {
            hel.SwitchToEquipSubType((ushort)item.EquipSubType);
            hel.ShowList();
        }
        else 
        {
            hel.SwitchToEquipSubType((ushort)item.EquipSubType);
            hel.SetDetail(item.GoodsInfo);
        }
    }

    public override void SetHero(HeroInfo info)
    {
        SkillMask.SetActive(false);
		
		// The equip and power comparisons run only when the incoming hero has the same id as the
		// last one shown.
		if (info != null && _HeroData != null && _HeroData.id == info.heroData.id)
		{
			//check equip on...
			for (int i = _HeroData.equips.Count, j = 0; j < i; j++)
			{
				// Goes slot by slot. The first slot whose id changed to a nonzero id gets the
				// equip-on effect, and the break means at most one effect plays per call.
				if (_HeroData.equips[j].id != info.heroData.equips[j].id && info.heroData.equips[j].id > 0)
				{
					UIHeroDetails_GoodsItem inst = _HeroEquipsPool[j + 10];
					if (inst != null)
					{
						UIEffect effect = UIFactory.Instance.CreateUIEffect(UIEffectType.hero_equipon);
						effect.Play(inst.transform, new Vector3(0f, 0f, 0f));
					}
					break;
				}
			}
			
			// _HeroInfo still holds the previous info here, because it is reassigned below. Its
			// current heroData is compared with the reference saved last time; for example, 1200
			// against 1000 shows a gain of 200.
			if (_HeroInfo != null && _HeroInfo.heroData.battle_force > _HeroData.battle_force)
			{
				if (_HeroData.id == _HeroInfo.heroData.id)
				{
					int power = _HeroInfo.heroData.battle_force - _HeroData.battle_force;
					var textEffect = UnityEngine.Object.Instantiate(Prefab_Effect) as UITextEffect;
					textEffect.transform.parent = this.AvatarContainer.transform;
					// The gain text is created under the avatar container at a fixed offset of
					// (50, 100).
					textEffect.transform.localPosition = new Vector3(50, 100, 0);
					textEffect.Show(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("herodetail_powerup"), power));
				}
			}
		}
		
		_HeroInfo = info;
		_HeroData = _HeroInfo.heroData;		
		
		SetEquips(_HeroInfo.heroData.equips);

		SetTexts(_HeroInfo);

        // The display is capped at five stars, matching the Evolve button, which is hidden from
        // star 5 on.
        Stars.MaxValue = 5;
		if (_staranimation)
		{
			Stars.SetValue(_HeroInfo.heroData.star);
		}
		else
		{
			_staranimation = true;
            Stars.SetValueWithoutAnimation(_HeroInfo.heroData.star);
		}

        Btn_Evolve.gameObject.SetActive(_HeroInfo.heroData.star < 5);
		if (_HeroInfo != null)
		{
            // Sprite names are built from the enum's integer value; for example, cicon 2 gives
            // "hero_type_2".
            HeroType.SetSprite("hero_type_" + (int)_HeroInfo.heroConfig.cicon);
		}

        HeroNameFrame.SetSprite("herodetail_name_frame_" + (int)info.heroConfig.color);
    }

    #region avatar
    int _avatarID = 0;
    Hero _heroAvatar = null;

    public void LoadAvatar()
    {
        // Loads only while the hero-details window is active and a hero is set.
        if (UIHeroDetails.Instance != null && UIHeroDetails.Instance.IsActived && _HeroInfo != null)
        {
            // The cache is checked by icon, but the download is requested by config id, with
            // SetAvatar as the completion callback.
            if (UnitFactory.Instance.IsCache(_HeroInfo.heroConfig.icon))
            {
                SetAvatar();
            }
            else
            {
                UnitFactory.Instance.AssetBundleDownload(_HeroInfo.heroConfig.id, GameUtility.AssetBundleType.Unit, SetAvatar);
            }
        }
    }

    public void ClearAvatar()
    {
        if (_heroAvatar != null)
        {
            UnitFactory.Instance.DestroyUnitAnim(_heroAvatar.gameObject, _avatarID);
            _heroAvatar = null;
        }
	}

    /// <summary>
    /// The resource argument is ignored; its default lets the cached path call SetAvatar directly.
    /// </summary>
    void SetAvatar(UnitResource resource = null)
    {
        UIHeroDetails.Instance.Container.SetActive(true);

        // Destroys any previous model first, so only one avatar exists at a time. If this object
        // is inactive, the old avatar is removed and no new one is made.
        ClearAvatar();

		if (gameObject.activeInHierarchy)
		{
	        var go = UnitFactory.Instance.CreateUnitAnim(_HeroInfo.heroConfig.id);
	        // Records the icon id that ClearAvatar later passes to DestroyUnitAnim.
	        _avatarID = _HeroInfo.heroConfig.icon;
	        Hero hero = go.GetComponent<Hero>();
	        hero.transform.parent = this.AvatarContainer.transform;
	        hero.transform.localPosition = Vector3.zero;
	        hero.transform.localScale = new Vector3(2f, 2f, 1f);
            var anim = hero.GetComponentInChildren<SmoothMoves.BoneAnimation>();
            var animgo = anim.gameObject;

	        // Puts the hero and its bone-animation child on layer 8, with sorting layer and order
	        // 3.
	        hero.gameObject.layer = 8;
            animgo.layer = 8;
            animgo.renderer.sortingLayerID = 3;
            animgo.renderer.sortingOrder = 3;
        
	        hero.PlayByName("idle");

	        _heroAvatar = hero;
		}
    }
    #endregion
	
    void SetEquips(List<proto.p_hero_equip> equips)
    {
        // Equip i fills the slot keyed i + 10; for example, equips[0] goes to subtype 10.
        for (int i = 0, l = equips.Count; i < l; i++)
        {
            UIHeroDetails_GoodsItem curslot = _HeroEquipsPool[i + 10];
            proto.p_hero_equip equipdata = equips[i];
            curslot.SetData(equipdata);
        }
    }

    void SetTexts(HeroInfo info)
    {
        Text_HeroName.text = info.heroConfig.name;
        Text_Exp.text = info.heroData.exp + "/" + info.heroData.exp_max;
        Text_Level.text = info.heroData.level.ToString();
        Text_Score.text = info.heroData.battle_force.ToString();
        if (info.heroData.star < info.heroConfig.materials.Length)
        {
            int starnummax = info.heroConfig.materials[info.heroData.star];
            int starnum = mySingleton<MyGoodsManager>.Instance.GetCountByTypeID(info.heroConfig.star_goods);
            Text_Stones.text = starnum + "/" + starnummax;
            // Fill ratio of stones held to stones needed; for example, 3 of 10 gives 0.3. A
            // requirement of 0 counts as full. The ratio is not clamped, so 15 of 10 gives 1.5.
            StoneProgress.Value = starnummax == 0 ? 1 : (float)starnum / (float)starnummax;
        }
        else
        {
            Text_Stones.text = "MAX";
            StoneProgress.Value = 1;
        }
    }

    public void SetHeroUpgrade(HeroInfo info, proto.p_hero lastData, proto.p_hero currentData)
    {
        // The arguments are not read. The method only plays the upgrade effect 100 units above the
        // avatar container.
        UIEffect effect = UIFactory.Instance.CreateUIEffect(UIEffectType.hero_upgrade);
        effect.Play(AvatarContainer.transform, new Vector3(0, 100, 0));
    }

}
