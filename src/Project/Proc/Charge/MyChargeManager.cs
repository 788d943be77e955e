/*
 * Holds charge configuration, loaded once from the "game" config collection on first use, along
 * with the charge data the server sends: buy counts per shop item, the charge state and the
 * first-charge state. Each getter calls Initialize itself, so callers need no set-up order. If the
 * collection is not there yet, the getters return empty results and retry on the next call. Shop
 * counts and state are requested from the server only on the first read, and later data comes in
 * through SetShopBuyTimes and SetChargeState.
 */
using System.Collections.Generic;
using System.Reflection;
using proto;

/// <summary>
/// 充值管理器：充值项、充值状态（累计、连续、VIP礼包）、首充礼包和VIP配置
/// </summary>
public class MyChargeManager : mySingleton<MyChargeManager>
{
    /// <summary>
    /// 充值奖励的状态（与服务器的值一致）
    /// </summary>
    public enum ChargeItemState
    {
        unavail = 0,
        avail = 1,
        awarded = 2,
    }

    /// <summary>
    /// 首充礼包的状态（与服务器的值一致）
    /// </summary>
    public enum FirstChargeStateDef
    {
        unavail = 0,
        avail = 1,
        awarded = 2,
    }

    /// <summary>
    /// Filled once by Initialize in config order; the shop and reward lists built below follow that
    /// order.
    /// </summary>
    private readonly List<ChargeShopConfig> _shopConfigs = new List<ChargeShopConfig>();
    private readonly List<ChargeAccConfig> _accConfigs = new List<ChargeAccConfig>();
    private readonly List<ChargeContConfig> _contConfigs = new List<ChargeContConfig>();
    /// <summary>
    /// Keyed by level; if a level appears twice, the last row wins.
    /// </summary>
    private readonly Dictionary<int, VipConfig> _vipConfigs = new Dictionary<int, VipConfig>();
    private readonly Dictionary<int, VipDescConfig> _vipDescs = new Dictionary<int, VipDescConfig>();
    private readonly Dictionary<int, GiftConfig> _giftConfigs = new Dictionary<int, GiftConfig>();
    /// <summary>
    /// An item with no entry here gets null data in the shop list.
    /// </summary>
    private readonly Dictionary<int, t_charge_shop_buy_times> _buyTimes = new Dictionary<int, t_charge_shop_buy_times>();
    private t_charge_state _state;
    /// <summary>
    /// Start true so the first read asks the server. They are cleared when the request goes out and
    /// never set again here, so later data must arrive through the setters.
    /// </summary>
    private bool _shopDirty = true;
    private bool _stateDirty = true;
    private bool _initialized;
    /// <summary>
    /// Highest level among the VIP rows; 0 when there are no rows or the config is not loaded.
    /// </summary>
    private int _maxVipLevel;

    public FirstChargeStateDef FirstChargeState { get; set; }

    /// <summary>
    /// 本次登录是否打开过首充界面（首充红点）
    /// </summary>
    public bool FirstChargeClicked { get; set; }

    public int MaxVipLevel
    {
        get
        {
            Initialize();
            return _maxVipLevel;
        }
    }

    public void Initialize()
    {
        if (_initialized)
        {
            return;
        }
        GameConfigCollection collection = mySingleton<MyConfigManager>.Instance.GetCollection<GameConfigCollection>("game");
        // When the collection is missing, _initialized stays false so the next call tries again;
        // once loading succeeds, nothing reloads.
        if (collection == null)
        {
            return;
        }
        _initialized = true;
        if (collection.ChargeShopConfigList != null)
        {
            _shopConfigs.AddRange(collection.ChargeShopConfigList);
        }
        if (collection.ChargeAccConfigList != null)
        {
            _accConfigs.AddRange(collection.ChargeAccConfigList);
        }
        if (collection.ChargeContConfigList != null)
        {
            _contConfigs.AddRange(collection.ChargeContConfigList);
        }
        if (collection.VipConfigList != null)
        {
            foreach (VipConfig config in collection.VipConfigList)
            {
                _vipConfigs[config.level] = config;
                if (config.level > _maxVipLevel)
                {
                    // Example: rows at levels 0, 1 and 12 give 12.
                    _maxVipLevel = config.level;
                }
            }
        }
        if (collection.VipDescConfigList != null)
        {
            foreach (VipDescConfig config in collection.VipDescConfigList)
            {
                _vipDescs[config.level] = config;
            }
        }
        if (collection.GiftConfigList != null)
        {
            foreach (GiftConfig config in collection.GiftConfigList)
            {
                _giftConfigs[config.id] = config;
            }
        }
    }

    public void InitTrackDetector()
    {
        // Both track points share one check, so the first-charge entry and its button show or
        // clear their red dot together.
        mySingleton<MyTrackPointManager>.Instance.RegisterDetector(TrackPointType.FirstCharge, DetectFirstCharge);
        mySingleton<MyTrackPointManager>.Instance.RegisterDetector(TrackPointType.FirstChargeButton, DetectFirstCharge);
    }

    /// <summary>
    /// 首充红点：还没看过首充界面，或首充礼包可以领
    /// </summary>
    public bool DetectFirstCharge(int param = 0)
    {
        // Example: avail after the screen was opened gives true, unavail after it was opened gives
        // false, and awarded always gives false.
        return FirstChargeState != FirstChargeStateDef.awarded
            && (!FirstChargeClicked || FirstChargeState == FirstChargeStateDef.avail);
    }

    #region configs
    public VipConfig GetVipConfig(int level)
    {
        Initialize();
        VipConfig config;
        _vipConfigs.TryGetValue(level, out config);
        return config;
    }

    /// <summary>
    /// 某项特权（VipConfig的字段）等于value的最低VIP等级的配置，没有则为null
    /// </summary>
    public VipConfig GetVipConfigForFunc(string func, int value)
    {
        Initialize();
        // GetField finds only public fields by exact name, so func must match a VipConfig field
        // such as can_sweep. Fields that are not int are rejected because the value is cast to
        // int.
        FieldInfo field = typeof(VipConfig).GetField(func);
        if (field == null || field.FieldType != typeof(int))
        {
            myDebug.LogError("MyChargeManager: no vip function " + func);
            return null;
        }
        VipConfig result = null;
        foreach (VipConfig config in _vipConfigs.Values)
        {
            // Dictionary order is not level order, so the lowest level is kept explicitly.
            // Example: can_sweep 1 at levels 3, 5 and 8 returns the level 3 row.
            if ((int)field.GetValue(config) == value && (result == null || config.level < result.level))
            {
                result = config;
            }
        }
        return result;
    }

    public VipDescConfig GetVipDesc(int level)
    {
        Initialize();
        VipDescConfig config;
        _vipDescs.TryGetValue(level, out config);
        return config;
    }

    public GiftConfig GetGiftConfig(int id)
    {
        Initialize();
        GiftConfig config;
        _giftConfigs.TryGetValue(id, out config);
        return config;
    }
    #endregion

    #region charge shop
    public void SetShopBuyTimes(List<t_charge_shop_buy_times> list)
    {
        _buyTimes.Clear();
        foreach (t_charge_shop_buy_times item in list)
        {
            _buyTimes[item.id] = item;
        }
        _shopDirty = false;
    }

    /// <summary>
    /// 充值项列表（还没有购买次数时向服务器要）
    /// </summary>
    public List<IGridDataHolder> GetChargeShopList()
    {
        Initialize();
        // The list below is built from whatever counts are stored now, so the first call gives
        // items with null data until SetShopBuyTimes runs.
        if (_shopDirty)
        {
            _shopDirty = false;
            mySingleton<MyNetManager>.Instance.playerController.GetChargeShopInfo();
        }
        List<IGridDataHolder> list = new List<IGridDataHolder>();
        foreach (ChargeShopConfig config in _shopConfigs)
        {
            t_charge_shop_buy_times times;
            _buyTimes.TryGetValue(config.id, out times);
            list.Add(new ChargeShopData { config = config, data = times });
        }
        return list;
    }
    #endregion

    #region charge state
    public void SetChargeState(t_charge_state state)
    {
        // A null state leaves both the stored state and the dirty flag unchanged.
        if (state != null)
        {
            _state = state;
            _stateDirty = false;
        }
    }

    /// <summary>
    /// 充值状态（还没有时向服务器要，先返回空状态）
    /// </summary>
    public t_charge_state GetChargeState()
    {
        if (_stateDirty)
        {
            _stateDirty = false;
            mySingleton<MyNetManager>.Instance.playerController.GetChargeState();
        }
        // Until a state is stored, this returns an empty placeholder in which every award reads as
        // unavailable. SetChargeState replaces the object later, so a reference held from here
        // goes stale.
        if (_state == null)
        {
            _state = new t_charge_state();
        }
        return _state;
    }

    private static ChargeItemState GetAwardState(List<t_charge_award_state> list, int id)
    {
        // Linear search: the first entry with the id wins, and a missing id counts as unavailable.
        foreach (t_charge_award_state item in list)
        {
            if (item.id == id)
            {
                return (ChargeItemState)item.state;
            }
        }
        return ChargeItemState.unavail;
    }

    public void GetChargeAccList(List<IGridDataHolder> list)
    {
        Initialize();
        t_charge_state state = GetChargeState();
        // The caller's list is cleared and refilled with one entry per cumulative reward, in
        // config order.
        list.Clear();
        foreach (ChargeAccConfig config in _accConfigs)
        {
            list.Add(new ChargeAccItemData { config = config, state = GetAwardState(state.acc_awards, config.id) });
        }
    }

    public void GetChargeContList(List<IGridDataHolder> list)
    {
        Initialize();
        t_charge_state state = GetChargeState();
        // Same as the cumulative list, but each state comes from cont_awards.
        list.Clear();
        foreach (ChargeContConfig config in _contConfigs)
        {
            list.Add(new ChargeContItemData { config = config, state = GetAwardState(state.cont_awards, config.id) });
        }
    }

    /// <summary>
    /// 今天的VIP礼包可以领
    /// </summary>
    public bool DetectVipGift()
    {
        // At VIP level 0 this is always false, whatever vip_gift holds.
        return mySingleton<PlayerInfo>.Instance.vip_level > 0
            && (ChargeItemState)GetChargeState().vip_gift == ChargeItemState.avail;
    }

    public bool DetectAccAvail()
    {
        // Reads through GetChargeState, so the first call may send the state request and check
        // only the empty placeholder.
        foreach (t_charge_award_state item in GetChargeState().acc_awards)
        {
            if ((ChargeItemState)item.state == ChargeItemState.avail)
            {
                return true;
            }
        }
        return false;
    }

    public bool DetectContAvail()
    {
        foreach (t_charge_award_state item in GetChargeState().cont_awards)
        {
            if ((ChargeItemState)item.state == ChargeItemState.avail)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
}
