/*
 * Moves the game from login into the city scene. EnterCity either stops at a forced-update prompt
 * or builds a queue of loading tasks and asks the framework to load the target scene through the
 * loading scene. Before the load it connects OnLevelLoaded, which waits for the city scene,
 * disconnects itself, refreshes the main UI and starts the server notice check. InitManagers
 * initializes the game managers first and only then creates their red-dot track detectors.
 */
using Misc.Core;
using Misc.Core.Tasks;

/// <summary>
/// 场景编号和进入主城的流程
/// </summary>
public static class GameStart
{
    public const int LoginScene = 0;
    public const int LoadingScene = 1;
    public const int CityScene = 2;
    public const int BattleScene = 3;

    /// <summary>
    /// 登录后：经过加载场景（更新资源、读配置和图集、取玩家数据）进入主城，新玩家先进第一场战斗；需要更新客户端时只提示更新
    /// </summary>
    public static void EnterCity()
    {
        if (GameInfo.UpType == UpDateType.AppForceUpdate)
        {
            mySingleton<MyUIManager>.Instance.UI_FatalMessage.Message(
                mySingleton<MyLanguageManager>.Instance.GetSysText("update_app_force"),
                mySingleton<MyLanguageManager>.Instance.GetSysText("system_ok"),
                () => UnityEngine.Application.OpenURL(URL.GetResource()));
            // No loading tasks are queued and no level loads, so the player stays on this prompt.
            // Its button only opens the URL from URL.GetResource.
            return;
        }
        TaskQueue tasks = new TaskQueue();
        if (GameInfo.UpType == UpDateType.UpdateList)
        {
            tasks.Add(new PreloadingUpdateTask());
        }
        tasks.Add(new PreloadingConfigCollectionTask());
        tasks.Add(new PreloadingAtlasTask());
        tasks.Add(new PreloadingDataTask());
        // Connects before the load starts so the signal cannot be missed. The handler stays
        // connected through any other scene until the city scene loads.
        MySystemManager.Instance.LevelLoadedSignal.Connect(OnLevelLoaded);
        if (IsNewPlayer)
        {
            // New players first load the battle scene. OnLevelLoaded ignores that load and stays
            // connected until they later reach the city.
            Framework.LoadLevelAsync(BattleScene, LoadingScene, tasks, new TaskQueue());
        }
        else
        {
            Framework.LoadLevelAsync(CityScene, LoadingScene, tasks);
        }
    }

    /// <summary>
    /// 新玩家（1级、没有经验）先打第一场战斗，再进主城
    /// </summary>
    public static bool IsNewPlayer
    {
        // For example, level 1 with exp 0 counts as new, while level 1 with exp 5 or any level of
        // 2 or more does not.
        get { return mySingleton<PlayerInfo>.Instance.level <= 1 && mySingleton<PlayerInfo>.Instance.exp == 0; }
    }

    /// <summary>
    /// 配置读完后初始化各管理器和红点检测
    /// </summary>
    public static void InitManagers()
    {
        // Every manager's Initialize runs before any track detector is set up, so each detector
        // starts from an initialized manager.
        mySingleton<MyResourceManager>.Instance.Initialize();
        mySingleton<MyHeroManager>.Instance.Initialize();
        mySingleton<MyGoodsManager>.Instance.Initialize();
        mySingleton<MyFeatureManager>.Instance.Initialize();
        mySingleton<MyFeatureManager>.Instance.InitFeatures();
        mySingleton<MyChestManager>.Instance.Initialize();
        mySingleton<MyTaskManager>.Instance.Initialize();
        mySingleton<MyTodolistManager>.Instance.Initialize();
        mySingleton<MySignManager>.Instance.Initialize();
        mySingleton<MyShopManager>.Instance.Initialize();
        mySingleton<MyMidasManager>.Instance.Initialize();
        mySingleton<MyTutorialManager>.Instance.Initialize();

        mySingleton<MyHeroManager>.Instance.InitTrackDetector();
        mySingleton<MyGoodsManager>.Instance.InitTrackDetector();
        mySingleton<MyMailManager>.Instance.InitTrackDetector();
        mySingleton<MySignManager>.Instance.InitTrackDetector();
        mySingleton<MyTaskManager>.Instance.InitTrackDetector();
        mySingleton<MyTodolistManager>.Instance.InitTrackDetector();
        mySingleton<MyChargeManager>.Instance.InitTrackDetector();
        mySingleton<MyChestManager>.Instance.InitTrackDetectors();
    }

    /// <summary>
    /// 第一次进入主城：主界面按当前界面层显示，老玩家看每天的公告（信号里的编号是目标场景，这里看实际载入的场景）
    /// </summary>
    private static void OnLevelLoaded(int level)
    {
        // The signal's argument is ignored and the scene actually loaded is checked instead. A
        // battle-scene load for a new player returns here with the handler still connected.
        if (UnityEngine.Application.loadedLevel != CityScene)
        {
            return;
        }
        // Disconnecting makes the UI refresh and the notice check run once per EnterCity, not on
        // every later return to the city.
        MySystemManager.Instance.LevelLoadedSignal.Disconnect(OnLevelLoaded);
        mySingleton<MyUIManager>.Instance.UI_Control.UpdateCurrents();

        // Creates a new GameObject each time this point is reached.
        ServerNoticeDetector notice = new UnityEngine.GameObject("ServerNoticeDetector").AddComponent<ServerNoticeDetector>();
        // PlayerInfo keeps the name non-null, so a name missing from the server also counts as a
        // newcomer.
        notice.IsNewComer = string.IsNullOrEmpty(mySingleton<PlayerInfo>.Instance.playerName);
        notice.Detect();
    }
}
