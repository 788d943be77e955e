/*
 * Shows the battle victory panel. SetDropCount writes the level, experience and coin text.
 * SetDrops merges the drop entries by goods type id, sorts them and fills the Drops grid, then
 * asks the goods controller for the backpack list. All SetHeroes overloads convert their input
 * into BattleSuccHeroData and pass it to the list overload, which fills the Heroes grid. The
 * continue button opens the loading UI and loads the city scene.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using proto;

public class UIBattleSucc : UIPanelBase
{
    public tk2dUIItem ButtonContinue;
    public GridLayout Drops;
    public GridLayout Heroes;
    public TextMesh TextLevel;
    public TextMesh TextExp;
    public TextMesh TextCoin;

    /// <summary>
    /// These fields keep the values last passed to SetDropCount and are only read there.
    /// </summary>
    private int _player_level;
    private int _player_exp;
    private int _player_coin;

    protected override void _Awake()
    {
        base._Awake();
        ButtonContinue.OnClick += OnButtonBackClick;
    }

    void OnButtonBackClick()
    {
        (mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Loading) as UILoading).LoadScene(GameStart.CityScene, null);
    }
	
    public void SetDropCount(int player_level,int player_exp, int player_coin)
    {
        _player_level = player_level;
        _player_exp = player_exp;
        _player_coin = player_coin;
        // For example, level 12 and experience 50 produce "Lv.12" and "+50".
        TextLevel.text = string.Format("Lv.{0}", _player_level.ToString());
        TextExp.text = "+" + _player_exp.ToString();
        TextCoin.text = _player_coin.ToString();
    }
    public void SetDrops(List<p_dungeon_drops> list)
    {
        // A null drop list is treated as empty, so the grid receives an empty list.
        if (list == null)
        {
            list = new List<p_dungeon_drops>();
        }
		List<p_dungeon_drops>.Enumerator enumerator = list.GetEnumerator();
		// Entries that share a goods_tid collapse into one node whose Number is the sum, so tid
		// 101 with num 2 plus tid 101 with num 3 gives one node of 5. Each new node takes its
		// config from the goods manager.
		Dictionary<int, GoodsNode> goodsByTid = new Dictionary<int, GoodsNode>();
		while (enumerator.MoveNext()){
			GoodsNode goodsNode = null;
			if (goodsByTid.TryGetValue(enumerator.Current.goods_tid, out goodsNode)) {
				goodsNode.Number += enumerator.Current.num;
			}else {
				goodsByTid.Add(enumerator.Current.goods_tid, new GoodsNode().Init(1, enumerator.Current.goods_tid, enumerator.Current.num, 0, 1, 0, mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(enumerator.Current.goods_tid), -1));
			}
		}
		enumerator.Dispose();
		List<IGridDataHolder> drops = new List<IGridDataHolder>();
		Dictionary<int, GoodsNode>.ValueCollection.Enumerator goodsEnumerator = goodsByTid.Values.GetEnumerator();
		while (goodsEnumerator.MoveNext()){
			drops.Add(goodsEnumerator.Current);
		}
		goodsEnumerator.Dispose();
		// The comparer computes gy minus gx, which orders cells by descending TypeId, for example
		// 300, 200, 100.
		drops.Sort((IGridDataHolder gx, IGridDataHolder gy) => (gy as GoodsNode).TypeId - (gx as GoodsNode).TypeId);
		this.Drops.SetData(drops);
		mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
    }
    /// <summary>
    /// Looks up each hero's stored info by id and also keeps the received p_hero as new_heroData.
    /// The Hero and HeroInfo overloads leave that field unset.
    /// </summary>
    public void SetHeroes(List<p_hero> list)
    {
        List<BattleSuccHeroData> newList = new List<BattleSuccHeroData>();
        foreach (p_hero _new_heroData in list)
        {
            var _info = mySingleton<MyHeroManager>.Instance.getHeroInfo(_new_heroData.id);
            BattleSuccHeroData _hero_Info = new BattleSuccHeroData()
            {
                heroConfig = _info.heroConfig,
                heroData = _info.heroData,
                new_heroData = _new_heroData,
            };
            newList.Add(_hero_Info);
        }
        SetHeroes(newList);
    }
    public void SetHeroes(List<Hero> heroes)
    {
        List<BattleSuccHeroData> newList = new List<BattleSuccHeroData>();
        foreach (Hero _hero in heroes)
        {
            var _info = mySingleton<MyHeroManager>.Instance.getHeroInfo(_hero.id);
            BattleSuccHeroData _hero_Info = new BattleSuccHeroData()
            {
                heroConfig = _info.heroConfig,
                heroData = _info.heroData,
            };
            newList.Add(_hero_Info);
        }
        SetHeroes(newList);
    }

    public void SetHeroes(List<HeroInfo> heroes)
    {
        List<BattleSuccHeroData> newList = new List<BattleSuccHeroData>();
        foreach (HeroInfo _hero in heroes)
        {
            BattleSuccHeroData _hero_Info = new BattleSuccHeroData()
            {
                heroConfig = _hero.heroConfig,
                heroData = _hero.heroData
            };
            newList.Add(_hero_Info);
        }
        SetHeroes(newList);
    }

    /// <summary>
    /// Copies the items into an IGridDataHolder list because that is the type the grid takes, then
    /// calls ManualUpdate after SetData.
    /// </summary>
    public void SetHeroes(List<BattleSuccHeroData> list)
    {
        List<IGridDataHolder> datas = new List<IGridDataHolder>();
        list.ForEach(delegate(BattleSuccHeroData data)
        {
            datas.Add(data);
        });
        Heroes.SetData(datas);
        Heroes.ManualUpdate();
    }

    /// <summary>
    /// Ids for which the hero manager returns no info are skipped, so those heroes get no cell.
    /// </summary>
    public void SetHeroes(int[] heroIds)
    {
        List<BattleSuccHeroData> list = new List<BattleSuccHeroData>();
        foreach (int heroid in heroIds)
        {
            HeroInfo info = mySingleton<MyHeroManager>.Instance.getHeroInfo(heroid);
            if(info != null)
            {
                BattleSuccHeroData _hero_Info = new BattleSuccHeroData()
                {
                    heroConfig = info.heroConfig,
                    heroData = info.heroData
                };
                list.Add(_hero_Info);
            }
        }
        SetHeroes(list);
    }
}
