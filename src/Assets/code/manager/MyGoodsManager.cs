/*
 * Keeps the client's inventory of goods and the goods and compose configs behind it. Configs are
 * loaded once in Initialize. Each owned item is a pooled GoodsNode that sits in two places: a
 * per-type linked list in _typeMap, used for counts and lookup by type, and _baseMap, keyed by
 * item id and pointing at the list node so removal needs no search. Init syncs the whole inventory
 * from a server list and drops ids the server no longer sent. The rest of the methods add, update,
 * remove and query single items. A tracking section remembers which equipment ids have been seen
 * in PlayerPrefs and flags unseen plain equipment as new for the red-dot and tutorial systems.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using model;
using Misc.Core.Signals;
using Misc.Core.Util;

public class MyGoodsManager : mySingleton<MyGoodsManager>
{
    /// <summary>
    /// 堆叠上限（默认为九百九十九）
    /// </summary>
    protected const int MAX_OVERLAP = 999;	
	/// <summary>
	/// 对象池容量（默认为一千）
	/// </summary>
    protected const int POOL_CAPACITY = 1000;

    #region 类型集合
	/// <summary>
	/// 类型集合
	/// </summary>
    public class TypeCollection
    {
		/// <summary>
		/// 物品链表
		/// </summary>
        public LinkedList<GoodsNode> List;
		/// <summary>
		/// 类型配置
		/// </summary>
        public GoodsConfig Config;
		/// <summary>
		/// 合成配置
		/// </summary>
        public ComposeConfig ComposeConfig;

		/// <summary>
		/// 数量
		/// </summary>
		public int Count
        {
            get
            {
                if (List.Count > 0)
                {
                    // The sum covers the Number of every node of this type, since one type can
                    // have several item instances.
                    return List.Sum(node => node.Number);
                }
                return 0;
            }
        }
        public LinkedListNode<GoodsNode> Add(GoodsNode node)
        {
            // The returned list node is what _baseMap stores for later O(1) removal.
            return List.AddLast(node);
        }
        public void Remove(LinkedListNode<GoodsNode> linkedListNode)
        {
            List.Remove(linkedListNode);
        }
    }
    #endregion 类型集合

	/// <summary>
	/// 类型映射表
	/// </summary>
    protected Dictionary<int, TypeCollection> _typeMap; 
	/// <summary>
	/// 基础映射表
	/// </summary>
    protected readonly Dictionary<int, LinkedListNode<GoodsNode>> _baseMap = new Dictionary<int, LinkedListNode<GoodsNode>>();

	/// <summary>
	/// 排异列表
	/// </summary>
   	protected readonly HashSet<int> _excludeSet = new HashSet<int>();
	/// <summary>
	/// 物品节点池
	/// </summary>
    protected readonly ObjectPool<GoodsNode> _nodePool = new ObjectPool<GoodsNode>(POOL_CAPACITY);

    private bool _Initialized = false;
    public bool Initialized { get { return _Initialized; } }

	/// <summary>
	/// 存在的装备子类型列表
	/// </summary>
    protected readonly HashSet<int> _equipSubTypeExists = new HashSet<int>();
	/// <summary>
	/// 物品类型配置字典
	/// </summary>
	private Dictionary<int, GoodsConfig> _GoodsConfigPool;
	/// <summary>
	/// 合成类型配置字典
	/// </summary>
    private Dictionary<int, ComposeConfig> _ComposeConfigPool;
	/// <summary>
	/// 当前装备列表
	/// </summary>
	private HashSet<int> _equipNowList;
	/// <summary>
	/// 暂存装备列表
	/// </summary>
	private readonly HashSet<int> _equipNewList = new HashSet<int>();
	/// <summary>
	/// 剩余更新次数
	/// </summary>
	private int _updateTimes = 0;
    /// <summary>
    /// 初始化
    /// </summary>
    public void Initialize()
    {
        if (_Initialized == false)
        {
			var goodsCollection = mySingleton<MyConfigManager>.Instance.GetCollection<GoodsConfigCollection>("goods");
			// Goods configs must load first, because InitComposeConfig indexes _typeMap by goods
			// and material type ids.
			InitGoodsConfig(goodsCollection);
			InitComposeConfig(goodsCollection);
            _Initialized = true;
        }
    }

	private void InitComposeConfig(GoodsConfigCollection collection)
	{
		_ComposeConfigPool = new Dictionary<int, ComposeConfig>(collection.ComposeConfigList.Count);
		List<TypeCollection> materialList = new List<TypeCollection>();
		foreach (var config in collection.ComposeConfigList)
		{
			_ComposeConfigPool[config.compose_id] = config;
			// The indexer throws if a compose entry names a goods type that has no goods config.
			TypeCollection tc = _typeMap[config.goods_tid];
			tc.ComposeConfig = config;

			materialList.Clear();
			foreach (var item in config.material_id)
			{
				// A zero id ends the material list; later entries are ignored.
				if (item == 0) break;
				materialList.Add(_typeMap[item]);
			}
			// ToArray gives each config its own array, so reusing materialList on the next pass
			// does not affect it.
			config.collections = materialList.ToArray();
		}
	}

	private void InitGoodsConfig(GoodsConfigCollection collection)
	{
		_GoodsConfigPool = new Dictionary<int, GoodsConfig>(collection.GoodsConfigList.Count);
		_typeMap = new Dictionary<int, TypeCollection>(collection.GoodsConfigList.Count);                   
		foreach (var config in collection.GoodsConfigList)
		{
			_GoodsConfigPool[config.id] = config;
			// Add throws on a duplicate goods id in the config list.
			_typeMap.Add(config.id, new TypeCollection { List = new LinkedList<GoodsNode>(), Config = config });
		}
	}

	/// <summary>
	/// 获取物品类型配置
	/// </summary>
	/// <param name="typeId"></param>
	/// <returns></returns>
	public GoodsConfig GetGoodsConfig(int typeId)
	{
		GoodsConfig config = null;
		if (_GoodsConfigPool.ContainsKey(typeId))
		{
			config = _GoodsConfigPool[typeId];
		}
		return config;
	}

	/// <summary>
	/// 根据物品类型和子类型获取配置列表
	/// </summary>
	/// <param name="type"></param>
	/// <param name="sub_type"></param>
	/// <returns></returns>
	public List<GoodsConfig> GetGoodsConfigs(GoodsType type, int sub_type)
	{
		List<GoodsConfig> goods_config_list = new List<GoodsConfig>();
		foreach (var config in _GoodsConfigPool.Values)
		{
			if (config.type == type && config.subtype == sub_type)
				goods_config_list.Add(config);
		}
		return goods_config_list;
	}

	/// <summary>
	/// 获取对应英雄的碎片配置
	/// </summary>
	/// <param name="hero_tid"></param>
	/// <returns></returns>
	public GoodsConfig GetGoodsConfigForHero(int hero_tid)
	{
		GoodsConfig goods_config = null;
		// Linear scan that returns the first hero card whose other_data equals the hero id, or
		// null if none matches.
		foreach (var config in _GoodsConfigPool.Values)
		{
			if (config.type == GoodsType.HeroCard && config.other_data == hero_tid)
			{
				goods_config = config;
				break;
			}
		}
		return goods_config;
	}

	/// <summary>
	/// 获取合成配置
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public ComposeConfig GetComposeConfig(int id)
	{
		ComposeConfig retVal = null;
		_ComposeConfigPool.TryGetValue(id, out retVal);
		return retVal;
	}

	/// <summary>
	/// 由合成id获取合成配置
	/// </summary>
	/// <param name="goods_tid"></param>
	/// <returns></returns>
    public ComposeConfig GetComposeConfigByTypeID(int goods_tid)
    {
        TypeCollection retVal = null;
        if (_typeMap.TryGetValue(goods_tid, out retVal))
        {
            return retVal.ComposeConfig;
        }
        return null;
    }

    /// <summary>
    /// 由材料id获取合成配置
    /// </summary>
    /// <param name="goods_tid"></param>
    /// <returns></returns>
    public ComposeConfig GetComposeConfigByMaterialId(int goods_tid)
    {
        ComposeConfig retval = null;

        // Returns the first compose config, in dictionary enumeration order, whose materials
        // include the id.
        foreach (var item in _ComposeConfigPool.Values)
        {
            if (Array.IndexOf(item.material_id, goods_tid) >= 0)
            {
                retval = item;
                break;
            }
        }
        return retval;
    }
	
	/// <summary>
	/// 初始化物品
	/// </summary>
	/// <param name="list"></param>
    public void Init(List<proto.p_goods_goods_info> list)
    {
        _excludeSet.Clear(); 

		foreach (var info in list)
		{
            GoodsNode node = null;
            _excludeSet.Add(info.goods_id);
            // Existing ids are updated in place and new ids get a pooled node, so the server list
            // is authoritative for every id it contains.
            node = Add(info);
            switch (node.Config.type)
            {
                case GoodsType.HeroCard:
                    // 玩家接收到英雄卡片
                    mySingleton<MyModelManager>.Instance.AddModel(new HeroCardShowModel { HeroCardGoods = node }, false);
                    break;
                case GoodsType.Equip:
                    AddNowEquip(node);
                    break;
                case GoodsType.SoulStones:
                    // 初始英雄灵魂石
                    mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.Heroes);
                    break;
                case GoodsType.Fragments:
                    // 初始装备碎片
                    mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.Equips);
                    break;
            }  
		}
        // Every received id is now in _baseMap, so the symmetric difference leaves only the ids
        // held locally but absent from the server list. For example, received {1,2} and held
        // {1,2,3} leaves {3}.
        _excludeSet.SymmetricExceptWith(_baseMap.Keys);
        foreach (var id in _excludeSet)
        {
            LinkedListNode<GoodsNode> node = GetNode(id);
            _baseMap.Remove(id);
            RemoveFromTypeCollection(node);
            // The removed node goes back to the pool for reuse by later adds.
            _nodePool.Put(node.Value);
        }
    }

	/// <summary>
	/// 包含了物品
	/// </summary>
	/// <param name="goods_id"></param>
	/// <returns></returns>
    public bool Contains(int goods_id)
    {
        return _baseMap.ContainsKey(goods_id);
    }

    public GoodsNode Add(proto.p_goods_goods_info info)
    {
        GoodsNode retVal = null;
        if (Contains(info.goods_id))
        {
            retVal = GetNode(info.goods_id).Value;
            // The cached config is passed back in, so the update skips a config lookup.
            retVal.Init(info.goods_id, info.goods_tid, info.num, info.stren, info.star, info.exp, retVal.Config, info.hero_id);
        }
        else
        {
            retVal = _nodePool.Get().Init(info.goods_id, info.goods_tid, info.num, info.stren, info.star, info.exp, mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(info.goods_tid), info.hero_id);
            // Registering in the type list first gives the list node that _baseMap stores.
            _baseMap.Add(retVal.Id, AddToTypeCollection(retVal));
        }
        return retVal;
    }

    public void Add(GoodsNode goods_node)
    {
        if (Contains(goods_node.Id))
        {
            var node = GetNode(goods_node.Id);
            // An existing entry keeps its own node object and copies fields from the argument. A
            // new id stores the passed node itself, so the caller must not reuse it.
            node.Value.Init(goods_node.Id, goods_node.TypeId, goods_node.Number, goods_node.Strengthen, goods_node.Star, goods_node.Exp, node.Value.Config);
        }
        else
        {
            _baseMap.Add(goods_node.Id, AddToTypeCollection(goods_node));
        }
    }

    public void Remove(int goods_id)
    {       
        if (Contains(goods_id))
        {
            LinkedListNode<GoodsNode> node = GetNode(goods_id);
            _baseMap.Remove(goods_id);
            RemoveFromTypeCollection(node);
            _nodePool.Put(node.Value);
        }
    }

    /// <summary>
    /// Overload for callers that already hold the list node; it skips the id lookup in _baseMap.
    /// </summary>
    private void Remove(LinkedListNode<GoodsNode> node)
    {
        if (Contains(node.Value.Id))
        {
            _baseMap.Remove(node.Value.Id);
            RemoveFromTypeCollection(node);
            _nodePool.Put(node.Value);
        }
    }

    public GoodsNode Get(int goods_id)
    {
        GoodsNode retVal = null;
        if (_baseMap.ContainsKey(goods_id))
        {
            retVal = _baseMap[goods_id].Value;
        }
        return retVal;
    }

    /// <summary>
    /// Throws if the id is absent; callers check Contains first.
    /// </summary>
    private LinkedListNode<GoodsNode> GetNode(int goods_id)
    {
        return _baseMap[goods_id];
    }

    private LinkedListNode<GoodsNode> AddToTypeCollection(GoodsNode node)
    {
        TypeCollection tc = null;
        if (!_typeMap.TryGetValue(node.TypeId, out tc))
        {
            // Types missing from the config still get a collection, with a null Config.
            tc = new TypeCollection { List = new LinkedList<GoodsNode>(), Config = mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(node.TypeId) };
            _typeMap.Add(node.TypeId, tc);
        }
        return tc.Add(node);
    }

    private void RemoveFromTypeCollection(LinkedListNode<GoodsNode> linkedListNode)
    {
        // The node's own List is used, so no type lookup is needed even if TypeId changed.
        linkedListNode.List.Remove(linkedListNode);
    }

	public int GetCountByTypeID(int type_id)
	{
        TypeCollection tc = null;
        int count = 0;
        if (_typeMap.TryGetValue(type_id, out tc))
        {
            count = tc.Count;
        }
        return count;
	}

	public void ChangeGoodsNumber(int id, int number)
	{
		// Ids of zero or less and unknown ids are ignored.
		if(id > 0 && Contains(id))
		{
			LinkedListNode<GoodsNode> node = GetNode(id);
			node.Value.Number = number;
			if(node.Value.Config.type == GoodsType.SoulStones)
			{
				// 灵魂石变了：英雄的红点重新检测
				mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.Heroes);
			}
			// Only exactly zero removes the item and returns its node to the pool.
			if(number == 0)
			{
				Remove(node);
			}
		}
	}
	
	public void ForEach(Action<GoodsNode> action)
	{
		foreach(LinkedListNode<GoodsNode> node in _baseMap.Values)
		{
			action(node.Value);
		}
	}

	/// <summary>
	/// 根据条件查找对应的物品节点
	/// </summary>
	/// <param name="predicate">判断条件</param>
	/// <returns></returns>
	public List<GoodsNode> FindAll(Predicate<GoodsNode> predicate)
	{
		List<GoodsNode> items = new List<GoodsNode>();
		foreach (var item in _baseMap.Values)
		{
			if (predicate(item.Value))
			{
				items.Add(item.Value);
			}
		}
		return items;
	}

    public TypeCollection GetCollection(int type_id)
    {
        TypeCollection retVal = null;
        _typeMap.TryGetValue(type_id, out retVal);
        return retVal;
    }

    /// <summary>
    /// 检查是否存在装备子类型
    /// </summary>
    public void CheckEquipSubtypes()
    {
        // Rebuilds the cache that EquipSubtypeFreeExists reads, so call it after inventory changes
        // and before querying.
        _equipSubTypeExists.Clear();
        ForEach(node => 
        {
            if (node.Config.type == GoodsType.Equip)
                if (node.HeroID == 0)
                    _equipSubTypeExists.Add(node.Config.subtype);
        });
    }

    /// <summary>
    /// 是否拥有子类型的空闲装备
    /// </summary>
    public bool EquipSubtypeFreeExists(int subtype)
    {
        return _equipSubTypeExists.Contains(subtype);
    }

    #region 物品追踪点

    private void SaveNowEquip(params object[] parameters)
    {
        // Each UpdateSignal dispatch decrements the counter; the save runs only once it is used
        // up, so a burst of changes leads to one write.
        if (_updateTimes-- > 0)
            return;
        MySystemManager.Instance.UpdateSignal.Disconnect(SaveNowEquip);
        string equips = string.Empty;
        // Ids still flagged new are left out, so on the next load they are not in the seen set and
        // are flagged new again.
        foreach (var item in _equipNowList)
        {
            if (!_equipNewList.Contains(item))
                equips += item + ",";
        }
        // If every id is still new, nothing is written and the previously saved value stays.
        if(!string.IsNullOrEmpty(equips))
        {
            PlayerPrefs.SetString(GameUtility.GetPlayerIdentifier("nowequip"), equips);
            PlayerPrefs.Save();
        }
    }

    public void InitTrackDetector()
    {
		mySingleton<MyTrackPointManager>.Instance.RegisterDetector(TrackPointType.Equips, TrackEquips);
    }

    private bool TrackEquips(int param)
    {
        return TrackNewEquip() || TrackFragments();
    }

    private bool TrackFragments()
    {
		bool retVal = false;
		foreach (var item in _ComposeConfigPool.Values)
		{
            // True if any non-hero-card compose config has max_count above zero.
            if (item.type != GoodsType.HeroCard && item.max_count > 0)
            {
                retVal = true;
                break;
            }
		}
        return retVal;
    }

    private bool TrackNewEquip()
    {
        return _equipNewList.Count > 0;
    }

    private void AddNowEquip(GoodsNode node)
    {
        // The seen set loads lazily on first use from a comma-separated PlayerPrefs value. A
        // trailing comma leaves an empty piece that TryParse skips.
        if (_equipNowList == null)
        {
            _equipNowList = new HashSet<int>();
            string ids = PlayerPrefs.GetString(GameUtility.GetPlayerIdentifier("nowequip"));
            if (!string.IsNullOrEmpty(ids))
            {
                string[] idArray = ids.Split(',');
                int id = 0;
                foreach (var item in idArray)
                {
                    if (int.TryParse(item, out id))
                    {
                        _equipNowList.Add(id);
                    }
                }
            }
        }
        // Only ids not seen before trigger a save and may be flagged as new.
        if (_equipNowList.Add(node.Id))
        {
            // POOL_CAPACITY is reused here as the countdown of update dispatches before saving.
            _updateTimes = POOL_CAPACITY;
            MySystemManager.Instance.UpdateSignal.Connect(SaveNowEquip);
            // Only untouched, unworn equipment counts as new: star 1 or lower, no exp, no
            // strengthen, HeroID 0.
            if (node.Star <= 1 && node.Exp == 0 && node.Strengthen == 0 && node.HeroID == 0)
                AddNewEquip(node.Id);
        }
    }

    public void AddNewEquip(int goods_id)
    {
        int count = _equipNewList.Count;
        // The tutorial event fires only when the new set goes from empty to non-empty, not for
        // each added id.
        if(_equipNewList.Add(goods_id) && count == 0)
        {
            mySingleton<MyTutorialManager>.Instance.SendEvent(TutorialEventType.NewEquip, 0);
        }
        mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.Equips);
    }

    public void RemoveNewEquip(int goods_id)
    {
        _equipNewList.Remove(goods_id);
        _updateTimes = POOL_CAPACITY;
        MySystemManager.Instance.UpdateSignal.Connect(SaveNowEquip);
        mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.Equips);
    }

    public bool IsNewEquip(int goods_id)
    {
        return _equipNewList.Contains(goods_id);
    }

    #endregion 物品追踪点
}
