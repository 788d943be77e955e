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
    /// 登录后：经过加载场景（更新资源、读配置和图集）进入主城
    /// </summary>
    public static void EnterCity()
    {
        TaskQueue tasks = new TaskQueue();
        if (GameInfo.UpType == UpDateType.UpdateList)
        {
            tasks.Add(new PreloadingUpdateTask());
        }
        tasks.Add(new PreloadingConfigCollectionTask());
        tasks.Add(new PreloadingAtlasTask());
        Framework.LoadLevelAsync(CityScene, LoadingScene, tasks);
    }
}
