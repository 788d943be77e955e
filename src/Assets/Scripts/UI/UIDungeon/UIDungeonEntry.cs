/*
 * Shows one dungeon's details and handles entering, sweeping and buying more attempts for it.
 * SetDungeon stores the state, and UpdateDungeonModule draws the panel from it, either when the
 * panel activates or when called from outside. UpdateDungeonModule also computes the scroll count
 * and the sweep count, which the sweep click handlers read later, so those handlers act on the
 * values from the last render. Entering goes through the embattle screen, whose callback sends the
 * enter request. While active, the panel is registered with the tutorial manager so a tutorial can
 * point at the enter button.
 */
using UnityEngine;
using System.Collections.Generic;
using Misc;
using Misc.Core.Signals;

public class UIDungeonEntry : UIPanelBase, ITutorialActivator, IDungeonModule
{
	public tk2dBaseSprite	BackNormal;
	public tk2dBaseSprite	BackElite;
	public TextMesh Text_Title;
	public TextMeshSize Text_Desc;
	public TextMesh Text_Energy;
	public GridLayout MonsterList;
	public UIDungeonMonsterItem BossMonster;
	public GridLayout DropList;
	public tk2dUIItem EnterButton;
	public UIStars AchievedStars;
	public GameObject TimesContainer;
	public GameObject FarmContainer;
	public TextMesh Times;
	public tk2dUIItem BuyTimes;
	public TextMesh FarmScrolls;
	public tk2dSprite FarmScrollIcon;
	public tk2dUIItem ButtonTimes1;
	public tk2dUIItem ButtonTimesN;
	public TextMesh ButtonTextNText;
	public TextMesh ButtonText1Text;
	
	private DungeonState _dungeonState;
	/// <summary>
	/// The consumable counted as a sweep scroll; it is set once in _Awake.
	/// </summary>
	private GoodsConfig _scrollGoodsConfig;
	private int _scrollNumber;
	/// <summary>
	/// Number of attempts the multi-sweep button would spend: the smaller of the attempts left and
	/// the scrolls owned, as of the last UpdateDungeonModule.
	/// </summary>
	private int _farmTimes;
	
	
	protected override void _Awake ()
	{
		base._Awake ();
		EnterButton.OnClick += OnEnterClick;
		// Takes the first config returned for this consumable type id as the scroll, so that
		// lookup must return at least one entry.
		_scrollGoodsConfig = mySingleton<MyGoodsManager>.Instance.GetGoodsConfigs(GoodsType.Consumable, 15)[0];
		BuyTimes.OnClick += BuyTimesClickHandler;
		ButtonTimes1.OnClick += OnFarmTimes1Click;
		ButtonTimesN.OnClick += OnFarmTimesNClick;
	}
	
	protected override void _OnMaskClick ()
	{
		base._OnMaskClick ();
		Close();
	}
	
	private void OnFarmTimes1Click()
	{
		// Sweeping needs an active panel, attempts left and at least three stars.
		// CheckDungeonAvailable shows its own tint when attempts are used up and handles a null
		// state by itself.
		if (IsActived && CheckDungeonAvailable() && _dungeonState != null && _dungeonState.dungeonState != null && _dungeonState.dungeonState.star >= 3)
		{
			// _farmTimes is zero when either attempts or scrolls run out. If scrolls remain, the
			// missing resource must be attempts, which selects the message below.
			if (_farmTimes > 0)
			{
				VipConfig currentVip = mySingleton<MyChargeManager>.Instance.GetVipConfig(mySingleton<PlayerInfo>.Instance.vip_level);
				VipConfig openVip = mySingleton<MyChargeManager>.Instance.GetVipConfigForFunc("can_sweep", 1);
				// The sweep is blocked only when the player's VIP config forbids it and some VIP
				// level allows it. In that case the player is offered the charge screen. If either
				// config is missing, the request goes through.
				if (currentVip != null && currentVip.can_sweep == 0 && openVip != null)
				{
					mySingleton<MyUIManager>.Instance.ShowMessageBox(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("charge_vip_tint"), mySingleton<MyLanguageManager>.Instance.GetSysText("vip_tint_sweep"), openVip.level), UIMessageBoxType.OkCancel,
						delegate(UIMessageBoxConfirmType type)
						{
							if (type == UIMessageBoxConfirmType.OK)
							{
								mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Charge);
							}
						});
					return;
				}
				
				mySingleton<MyNetManager>.Instance.dungeonController.FarmDungeon(_dungeonState.dungeonState.dungeon_id, 1);
			}
			else if (_scrollNumber > 0)
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonfarm_notimes"));
			}
			else
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonfarm_noscrolls"));
			}
		}
	}
	
	private void OnFarmTimesNClick()
	{
		if (IsActived && CheckDungeonAvailable() && _dungeonState != null && _dungeonState.dungeonState != null && _dungeonState.dungeonState.star >= 3)
		{
			if (_farmTimes > 0)
			{
				VipConfig currentVip = mySingleton<MyChargeManager>.Instance.GetVipConfig(mySingleton<PlayerInfo>.Instance.vip_level);
				VipConfig openVip = mySingleton<MyChargeManager>.Instance.GetVipConfigForFunc("can_sweep_multi", 1);
				// Same VIP gate as the single sweep, but checking the multi-sweep flag.
				if (currentVip != null && currentVip.can_sweep_multi == 0 && openVip != null)
				{
					mySingleton<MyUIManager>.Instance.ShowMessageBox(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("charge_vip_tint"), mySingleton<MyLanguageManager>.Instance.GetSysText("vip_tint_sweepmulti"), openVip.level), UIMessageBoxType.OkCancel,
						delegate(UIMessageBoxConfirmType type)
						{
							if (type == UIMessageBoxConfirmType.OK)
							{
								mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Charge);
							}
						});
					return;
				}
				// Sends the cached count. For example, with 10 attempts a day, 4 used and 3
				// scrolls, this is min(6, 3) = 3 sweeps.
				mySingleton<MyNetManager>.Instance.dungeonController.FarmDungeon(_dungeonState.dungeonState.dungeon_id, _farmTimes);
			}
			else if (_scrollNumber > 0)
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonfarm_notimes"));
			}
			else
			{
				mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonfarm_noscrolls"));
			}
		}
	}
	
	private void BuyTimesClickHandler()
	{
		if (_dungeonState != null && _dungeonState.dungeonState != null)
		{
			// A reset is only offered once every attempt in the current allotment has been used.
			if (GetTimesCurrent(_dungeonState) >= _dungeonState.dungeonConfig.times)
			{
				int cost = 0;
				// The price is indexed by the number of resets already bought and stays at the
				// last entry after that. With reset_cost {10, 20, 50} and reset = 5, the cost is
				// 50. This needs at least one entry in reset_cost.
				if (_dungeonState.dungeonState.reset < _dungeonState.dungeonConfig.reset_cost.Length)
				{
					cost = _dungeonState.dungeonConfig.reset_cost[_dungeonState.dungeonState.reset];
				}
				else
				{
					cost = _dungeonState.dungeonConfig.reset_cost[_dungeonState.dungeonConfig.reset_cost.Length - 1];
				}
				VipConfig currentVip = mySingleton<MyChargeManager>.Instance.GetVipConfig(mySingleton<PlayerInfo>.Instance.vip_level);
		        VipConfig openVip = mySingleton<MyChargeManager>.Instance.GetVipConfigForFunc("reset_dungeon_times", 1);
		        if (currentVip != null && currentVip.reset_dungeon_times == 0 && openVip != null)
		        {
		         	mySingleton<MyUIManager>.Instance.ShowMessageBox(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("charge_vip_tint"), mySingleton<MyLanguageManager>.Instance.GetSysText("vip_tint_resetelite"), openVip.level), UIMessageBoxType.OkCancel,
		        		delegate(UIMessageBoxConfirmType type)
						{
							if (type == UIMessageBoxConfirmType.OK)
							{
								mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Charge);
							}
						});
					return;
				}
				
				// The confirmation shows the cost and the reset count. Only OK sends the reset
				// request.
				mySingleton<MyUIManager>.Instance.ShowMessageBox(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeon_times_reset_tint"), 
					cost, _dungeonState.dungeonState.reset), UIMessageBoxType.OkCancel, delegate(UIMessageBoxConfirmType type) {
					if (type == UIMessageBoxConfirmType.OK)
					{
						mySingleton<MyNetManager>.Instance.dungeonController.ResetTimes(_dungeonState.dungeonState.dungeon_id);
					}
				});
			}
			else
			{
				// With attempts still left, pressing the button only writes a log line.
				myDebug.Log(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeon_times_no_usedup"));	
			}
		}
	}
	
	protected override void _SetShow ()
	{
		base._SetShow ();
		// The panel starts hidden. UpdateDungeonModule makes it visible again.
		gameObject.SetActive(false);
	}
	
	protected override void _OnActived ()
	{
		// Without a dungeon set, the panel stays hidden until UpdateDungeonModule is called from
		// outside.
		if (_dungeonState != null)
		{
			UpdateDungeonModule();
		}
		mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
	}
	
	protected override void _OnDeactived ()
	{
		base._OnDeactived ();
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
	}
	
	public override void Dispose ()
	{
		base.Dispose ();
		// Clearing the state makes later activations skip the redraw.
		_dungeonState = null;
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
	}
	
	private void OnEnterClick()
	{
		// open embattle
		if (CheckDungeonAvailable())
		{
			// OnEnterBattle receives the hero ids picked on the embattle screen.
			UIEmbattle embattle = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Embattle) as UIEmbattle;
			if (embattle != null)
			{
				embattle.SetEmbattle(BattleType.Normal, OnEnterBattle);
			}
		}
	}
	
	private bool CheckDungeonAvailable()
	{
		// A limit of zero or less means unlimited attempts, so this check only blocks when there
		// is a positive limit and all of it is used. A null state passes.
		if (_dungeonState != null && _dungeonState.dungeonState != null && _dungeonState.dungeonConfig.times > 0 && GetTimesCurrent(_dungeonState) >= _dungeonState.dungeonConfig.times)
		{
			mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeon_notimes"));
			return false;
		}
		return true;
	}
	
	private void OnEnterBattle(int[] heroes)
	{
		if (_dungeonState != null)
		{
			mySingleton<MyNetManager>.Instance.dungeonController.EnterDungeonRequest(_dungeonState.dungeonConfig.id, BattleType.Normal, heroes);
		}
	}
	
	public void SetDungeon(DungeonState state)
	{
		_dungeonState = state;
	}
	
	private int GetTimesCurrent(DungeonState dungeonState)
	{
		// Attempts used in the current allotment: total plays minus resets times the limit. With a
		// limit of 3, 7 plays and 2 resets, the result is 1. It reads the _dungeonState field,
		// which is the argument every caller passes.
		return _dungeonState.dungeonState != null ? _dungeonState.dungeonState.times - _dungeonState.dungeonState.reset * _dungeonState.dungeonConfig.times : 0;
	}
	
	public void UpdateDungeonModule()
	{
		gameObject.SetActive(true);
		if (_dungeonState != null)
		{
			_scrollNumber = mySingleton<MyGoodsManager>.Instance.GetCountByTypeID(_scrollGoodsConfig.id);
			// Unlimited dungeons allow up to 10 sweeps. Either way the count is capped by the
			// scrolls owned. With a limit of 5, 2 used and 8 scrolls, the result is 3.
			_farmTimes = Mathf.Min(_dungeonState.dungeonConfig.times > 0 ? (_dungeonState.dungeonConfig.times - (_dungeonState.dungeonState != null ? GetTimesCurrent(_dungeonState) : 0)) : 10, _scrollNumber);
			FarmScrolls.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonentry_scrolls"), _scrollNumber);;
			if (_farmTimes > 0)
			{
				ButtonTextNText.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonentry_timesn"), _farmTimes);
			}
			else
			{
				ButtonTextNText.text = mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonentry_farmunavail");
			}
			if(_dungeonState.dungeonConfig.type == DungeonType.Normal)
			{
				BackElite.gameObject.SetActive(false);
				BackNormal.gameObject.SetActive(true);
			}
			else
			{
				BackElite.gameObject.SetActive(true);
				BackNormal.gameObject.SetActive(false);
			}
			
			Text_Title.text = _dungeonState.dungeonConfig.name;
			Text_Energy.text = _dungeonState.dungeonConfig.power.ToString();
			// The TextMeshSize component is turned off, and the wrapped text, 70 characters per
			// line, is written straight to its TextMesh.
			Text_Desc.enabled = false;
			Text_Desc.textMesh.text = StringUtil.WarpWord(_dungeonState.dungeonConfig.desc, 70);
			AchievedStars.SetValueWithoutAnimation(_dungeonState.dungeonState == null ? 0 : _dungeonState.dungeonState.star);
			
			int stageCount = _dungeonState.dungeonConfig.stages.Length;
			List<int> monsterIds = new List<int>();
			List<IGridDataHolder> monsters = new List<IGridDataHolder>();;
			MonsterConfig bossmonster = null;
			// The loop starts at the last index, so only the final stage's monsters are listed.
			for (int i = stageCount - 1; i < stageCount; ++i)
			{
				BattleStage stage = mySingleton<MyDungeonManager>.Instance.GetBattleStage(_dungeonState.dungeonConfig.stages[i]);
				// mon_list is a comma-separated list of ids. Zeros and repeats are skipped, and so
				// are ids that have no MonsterConfig.
				string[] mon_list = stage.mon_list.Split(",".ToCharArray());
				foreach (string txt in mon_list)
				{
					int monid = int.Parse(txt);
					if (monid == 0 || monsterIds.Contains(monid))
					{
						continue;
					}
					
					if (mySingleton<MyHeroManager>.Instance.MonsterConfigMap.ContainsKey(monid))
					{
						MonsterConfig m = mySingleton<MyHeroManager>.Instance.MonsterConfigMap[monid];
						// The last boss_type 1 monster found becomes the single boss. Bosses are
						// not added to monsterIds, so they never appear in the grid.
						if (m.boss_type == 1)
						{
							bossmonster = m;
						}
						else
						{
							monsterIds.Add(monid);
							monsters.Add(m);
						}
					}
				}
			}
			List<int> goodsids = new List<int>();
			List<IGridDataHolder> goodslist = new List<IGridDataHolder>();
			// stageCount is reused here as the number of drop entries. Ids of zero or less and
			// duplicates are skipped, so the grid keeps the first occurrence order.
			stageCount = _dungeonState.dungeonConfig.drops.Length;
			for (int i = 0; i < stageCount; ++i)
			{
				int gid = _dungeonState.dungeonConfig.drops[i];
				if (gid <= 0 || goodsids.Contains(gid))
				{
					continue;
				}
				goodsids.Add(gid);
				goodslist.Add(mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(gid));
			}
			
			MonsterList.SetData(monsters);
			// The grid is updated before the boss is placed, because the placement reads its
			// AreaSize.
			MonsterList.ManualUpdate();
			if (bossmonster == null)
			{
				BossMonster.gameObject.SetActive(false);
			}
			else
			{
				BossMonster.SetData(bossmonster);
				BossMonster.gameObject.SetActive(true);
				// Puts the boss just past the monster grid, offset by half an item width, at a
				// fixed height.
				BossMonster.transform.localPosition = new Vector3(MonsterList.AreaSize.x + MonsterList.ItemSize.x / 2f, 9.5f);
			}
			
			DropList.SetData(goodslist);
			DropList.ManualUpdate();
			// Attempt info appears only for limited dungeons. Sweeping appears from three stars.
			// The buy button appears once the allotment is used up.
			TimesContainer.SetActive(_dungeonState.dungeonConfig.times > 0);
			FarmContainer.SetActive(_dungeonState.dungeonState == null ? false : _dungeonState.dungeonState.star >= 3);
			Times.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonentry_timesleft"), _dungeonState.dungeonConfig.times - (_dungeonState.dungeonState == null ? 0 : GetTimesCurrent(_dungeonState)), _dungeonState.dungeonConfig.times);
			BuyTimes.gameObject.SetActive(_dungeonState.dungeonState == null ? false : GetTimesCurrent(_dungeonState) >= _dungeonState.dungeonConfig.times);
		}
	}
	
	#region Tutorial
	
	public TutorialActivatorID ActivatorID
	{
		get
		{
			return TutorialActivatorID.DungeonEntry;
		}
	}
	
	public bool ActiveTutorialUI (TutorialConfig config, TutorialEvent e)
	{
		// A UI trigger on the enter button is created only if the config's first tutorial item is
		// not finished. The method reports success either way.
		if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[0]))
		{
			TutorialTrigger_UI trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
			trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
			trigger.UIItem = EnterButton;
			mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
		}
		return true;
	}
	
	/// <summary>
	/// Nothing needs undoing here, because the trigger is registered with the tutorial manager
	/// rather than kept by the panel.
	/// </summary>
	public void DeactiveTutorialUI ()
	{
		
	}
	#endregion
}
