/*
 * Hero roster panel with two grids side by side. DoRefresh splits the hero manager's heroes into
 * collected and uncollected lists and sorts both. UpdateList passes them through the selected
 * tab's filter into the grids, and tab changes and goods updates only re-run that filter. Update
 * repositions the uncollected title and grid whenever the collected grid's ManualUpdate returns
 * true. While active, the panel is registered with the tutorial manager and points tutorial
 * triggers at items in the collected grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHeroes : UIPanelBase, ITutorialActivator, IGoodsModule
{
	public GridLayout Collected;
	public GameObject UncollectedTitle;
	public GridLayout Uncollected;
	public tk2dUIToggleButtonGroup TabGroup;
	public tk2dUIItem[] Masks;
	
	List<IGridDataHolder> _CollectedHeroInfos;
	List<IGridDataHolder> _UncollectedHeroInfos;
	
	
	protected override void _Awake ()
	{
		base._Awake ();
		
		_CollectedHeroInfos = new List<IGridDataHolder>();
		_UncollectedHeroInfos = new List<IGridDataHolder>();
		
		TabGroup.OnChange += OnTabGroupChange;
		
		foreach(tk2dUIItem item in Masks)
		{
			item.OnClick += Close;
		}
	}
	
	void OnTabGroupChange (tk2dUIToggleButtonGroup group)
	{
		UpdateList();
	}

	protected override void _OnActived ()
	{
		base._OnActived ();
		
		Refresh();
		
		mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
	}

	protected override void _OnDeactived ()
	{
		base._OnDeactived ();
		
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
	}

	protected override void _OnDisable ()
	{
		base._OnDisable ();
	}
	
	public override void Dispose ()
	{
		base.Dispose ();
		
		_CollectedHeroInfos.Clear();
		_UncollectedHeroInfos.Clear();
		
		// With both lists cleared, UpdateList leaves both grids empty; scroll position and tab are
		// then reset to their starting values.
		UpdateList();
		
		Uncollected.ScrollableArea.Value = 0f;
		TabGroup.SelectedIndex = 0;
	}
	
	void Update()
	{
		if(Collected.ManualUpdate())
		{
			Vector2 size = Collected.AreaSize;
			Vector3 pos = UncollectedTitle.transform.localPosition;
			
			// An empty collected grid (height near zero) places the title at x 20 and the grid at
			// 20 + 30 + 59.5 = 109.5.
			if(Mathf.Approximately(size.y, 0f))
			{
				pos.x = 20f;
				UncollectedTitle.transform.localPosition = pos;
				Uncollected.Offset.x = pos.x + 30f + 59.5f;
			}
			else if(_UncollectedHeroInfos.Count > 0)
			{
				UncollectedTitle.gameObject.SetActive(true);
				pos.x = size.x + 40f;
				UncollectedTitle.transform.localPosition = pos;
				Uncollected.Offset.x = pos.x + 30f + 59.5f;
			}
			else
			{
				// With no uncollected heroes the title is hidden, and the grid takes the title's
				// position without the extra 89.5 gap.
				UncollectedTitle.gameObject.SetActive(false);
				pos.x = size.x + 40f;
				UncollectedTitle.transform.localPosition = pos;
				Uncollected.Offset.x = pos.x;
			}
			
			Uncollected.ManualUpdate();
		}
	}
	
	public void Refresh ()
	{
		DoRefresh();
	}
	
	public void DoRefresh ()
	{
		mySingleton<MyGoodsManager>.Instance.CheckEquipSubtypes();
		
		_CollectedHeroInfos.Clear();
		_UncollectedHeroInfos.Clear();
		
		Dictionary<int, HeroInfo> heros = mySingleton<MyHeroManager>.Instance.GetHeroList();
		
		var iter = heros.GetEnumerator();
		while(iter.MoveNext())
		{
			HeroInfo info = iter.Current.Value;
			if(info.heroData == null)
			{
				// Heroes without heroData that DetectHeroSummon accepts go into the collected
				// list, so summonable heroes are listed with owned ones.
				if(!mySingleton<MyHeroManager>.Instance.DetectHeroSummon(iter.Current.Value))
				{
					_UncollectedHeroInfos.Add(info);
					continue;
				}
			}

			_CollectedHeroInfos.Add(info);
		}
		iter.Dispose();
		
		_UncollectedHeroInfos.Sort(CompararHeroes);
		_CollectedHeroInfos.Sort(CompararHeroes);
		
		UpdateList();
	}
	
	/// <summary>
	/// Two owned heroes sort by level descending, then by config id ascending. Two unowned heroes
	/// sort by MaterialCurrent descending, then by id. A hero without heroData sorts before one
	/// with it, so summonable heroes lead the collected list. For levels 30 and 25 the result is 25
	/// - 30 = -5, which puts level 30 first.
	/// </summary>
	int CompararHeroes(IGridDataHolder hx, IGridDataHolder hy)
	{
		HeroInfo nx = hx as HeroInfo;
		HeroInfo ny = hy as HeroInfo;
		
		int ret = -1;
		if(nx.heroData != null && ny.heroData != null)
		{
			ret = ny.heroData.level - nx.heroData.level;
			if(ret == 0)
				ret = nx.heroConfig.id - ny.heroConfig.id;
		}
		else if(ny.heroData == null && nx.heroData == null)
		{
			ret = ny.MaterialCurrent - nx.MaterialCurrent;
			if(ret == 0)
				ret = nx.heroConfig.id - ny.heroConfig.id;
		}
		else if(ny.heroData == null)
		{
			ret = 1;
		}
		
		return ret;
	}
	
	public void UpdateList ()
	{
		Collected.SetData(_CollectedHeroInfos.FindAll(DataFilter));
		Uncollected.SetData(_UncollectedHeroInfos.FindAll(DataFilter));
	}
	
	bool DataFilter(IGridDataHolder data)
	{
		HeroInfo info = data as HeroInfo;
		// Tab 0 shows every hero; any other tab index keeps only heroes whose config row equals
		// that index.
		return TabGroup.SelectedIndex == 0 || info.heroConfig.row == TabGroup.SelectedIndex;
	}
	
	#region IGoodsModule implementation
	public void UpdateGoodsModule ()
	{
		UpdateList();
	}
	#endregion
	
	#region ITutorialActivator implementation
	public TutorialActivatorID ActivatorID {
		get {
			return TutorialActivatorID.Heroes;
		}
	}
	
	public bool ActiveTutorialUI (TutorialConfig config, TutorialEvent e)
	{
		TutorialTrigger_UI trigger;
		
		switch(e.Type)
		{
		// The summon hint targets the first collected item, which the sort makes a summonable hero
		// when one exists, and scrolls back to the start.
		case TutorialEventType.HeroCanSummon:
			trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
			trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
			trigger.UIItem = ((UIHeroListItem)Collected.Items[0]).UIItem;
			mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
			
			Collected.ScrollableArea.Value = 0f;
			break;
		case TutorialEventType.HeroCanStarUP:
			UIHeroListItem item = null;
			for(int i=0; i<Collected.Items.Count; i++)
			{
				if(((UIHeroListItem)Collected.Items[i]).HeroInfo.heroConfig.id == e.Params)
				{
					item = (UIHeroListItem)Collected.Items[i];
					break;
				}
			}
			
			// If no collected item matches the hero id in e.Params, the tutorial is ended and
			// false is returned.
			if(item == null)
			{
				mySingleton<MyTutorialManager>.Instance.FinishTutorial();
				return false;
			}
			
			// The scroll value is the item's x position divided by the content length: 300 / 1200
			// gives 0.25.
			float value = item.transform.localPosition.x / Collected.ScrollableArea.ContentLength;
			
			Collected.ScrollableArea.Value = value;
			
			trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
			trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
			trigger.UIItem = item.UIItem;
			mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
			break;
		default:
			trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
			trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
			trigger.UIItem = ((UIHeroListItem)Collected.Items[0]).UIItem;
			mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
			
			Collected.ScrollableArea.Value = 0f;
			break;
		}
		
		return true;
	}
	
	public void DeactiveTutorialUI ()
	{
	}
	#endregion
}
