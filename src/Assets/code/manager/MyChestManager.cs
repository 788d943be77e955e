/*
 * Keeps two dictionaries keyed by box id: chest rules, loaded once from the "game" config
 * collection, and the player's per-box state, rebuilt from server data. Each server record is
 * stored with its rule attached, so Initialize must run before InitChestInfo or SetChestInfo, or
 * the attached Config is null. After each server update the chest track point is queued, and
 * InitChestInfo also checks whether box 1 is free to start the wheel tutorial. FreeAvailable is
 * registered as the chest track detector.
 */
using System.Collections.Generic;
using proto;

/// <summary>
/// 宝箱管理器，和转盘有关的箱子的信息都在此类完成。
/// </summary>
public class MyChestManager : mySingleton<MyChestManager>
{
    /// <summary>
    /// 宝箱初始化标志
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// 逻辑层 - 宝箱使用信息
    /// </summary>
    private readonly Dictionary<int, ChestInfo> _chestInfos = new Dictionary<int, ChestInfo>();
    /// <summary>
    /// 逻辑层 - 宝箱规则信息
    /// </summary>
    private readonly Dictionary<int, ChestConfig> _chestConfigPool = new Dictionary<int, ChestConfig>();

    /// <summary>
    /// 宝箱免费标志
    /// </summary>
    /// <param name="id"> 宝箱ID </param>
    /// <returns></returns>
    public bool ChestFree(int id)
    {
        ChestInfo info;
        // A box counts as free only when the server reports times == 0 for it; an id with no
        // stored info gives false.
        return _chestInfos.TryGetValue(id, out info) && info.ChestData.times == 0;
    }

    /// <summary>
    /// 宝箱管理初始化
    /// </summary>
    public void Initialize()
    {
        // The guard makes repeat calls no-ops, so the rule pool is filled from config only once.
        if (_initialized == false)
        {
            GameConfigCollection gameConfigCollection = mySingleton<MyConfigManager>.Instance.GetCollection<GameConfigCollection>("game");
            List<ChestConfig> listRules = gameConfigCollection.ChestConfigList;
            foreach (var chestConfig in listRules)
            {
                // Indexer assignment means a duplicate id keeps the last rule in the list instead
                // of throwing.
                _chestConfigPool[chestConfig.id] = chestConfig;
            }
            _initialized = true;
        }
    }

    /// <summary>
    /// 返回宝箱规则
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ChestConfig GetChestConfig(int id)
    {
        ChestConfig retval = null;
        // Returns null for an id missing from the pool, including any id before Initialize has
        // run.
        _chestConfigPool.TryGetValue(id, out retval);
        return retval;
    }

    /// <summary>
    /// 服务器反馈该玩家的宝箱数据，数据刷新
    /// </summary>
    /// <param name="list"></param>
    public void InitChestInfo(List<proto.t_goods_treasurebox_info> list)
    {
        // A full refresh: boxes absent from the new server list are dropped, not kept from earlier
        // data.
        _chestInfos.Clear();
		foreach(proto.t_goods_treasurebox_info item in list)
		{
            _chestInfos[item.box_id] = new ChestInfo
            {
                ChestData = item,
                Config = GetChestConfig(item.box_id)
            };
		}

        // Runs after the dictionary is rebuilt, so the free check sees the new data.
        CheckChestFree();

        // 添加宝箱的跟踪点
        mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.Chest);
    }

    /// <summary>
    /// 检查宝箱免费
    /// </summary>
    public void CheckChestFree()
    {
        // Only box id 1 is checked, and the tutorial event is sent only when no UI layer is on
        // top.
        if (ChestFree(1))
        {
            // ui_control.current_layer无预案，此处防空指针。
            if(mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop() == null)
            {
                // 添加转盘引导开始
                mySingleton<MyTutorialManager>.Instance.SendEvent(TutorialEventType.FirstChestAvail, 0);
            }
        }
    }

    /// <summary>
    /// 服务器开出宝箱是反馈的宝箱信息
    /// </summary>
    /// <param name="info"></param>
    public void SetChestInfo(proto.t_goods_treasurebox_info info)
    {
        // Replaces the whole entry for this box, re-fetching its rule, rather than patching the
        // old object.
        _chestInfos[info.box_id] =  new ChestInfo
        {
            ChestData = info,
            Config = GetChestConfig(info.box_id)
        };

        // 追踪点事件 ：宝箱
        mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.Chest);
    }

    /// <summary>
    /// 获取宝箱使用信息
    /// </summary>
    /// <param name="chestId"></param>
    /// <returns></returns>
    public ChestInfo GetChestInfo(int chestId)
    {
        ChestInfo retVal = null;
        _chestInfos.TryGetValue(chestId, out retVal);
        return retVal;
    }

    /// <summary>
    /// 是否免费
    /// </summary>
    /// <returns></returns>
    public bool FreeAvailable(int chestId = 0)
    {
        bool retVal = false;
        // Stops at the first stored box that reports free availability; with no boxes stored the
        // result is false.
        foreach (var item in _chestInfos.Values)
        {
            if (item.FreeAvailable())
            {
                retVal = true;
                break;
            }
        }
        return retVal;
    }

    #region 追踪点
    /// <summary>
    /// 初始化追踪点检测
    /// </summary>
    public void InitTrackDetectors()
    {
        mySingleton<MyTrackPointManager>.Instance.RegisterDetector(TrackPointType.Chest, FreeAvailable);
    }
    #endregion 追踪点
}
