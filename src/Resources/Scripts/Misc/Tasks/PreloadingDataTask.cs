/*
 * A loading-queue task that sets up managers and sends every player data request in one Run. It
 * counts as done once the network manager reports its buffer empty, and its progress shows half
 * until then and full after.
 */
using Misc.Core.Tasks;

/// <summary>
/// 配置读完后：初始化各管理器，取玩家的英雄、阵容、物品、关卡、关卡宝箱、抽奖宝箱、邮件、体力、签到、任务和每日活动，收到回复后完成
/// </summary>
public class PreloadingDataTask : TaskBase
{
    private bool _sent;

    public PreloadingDataTask()
    {
        SetDescription(GameUtility.GetNormalLoadingDesc());
    }

    public override void Run()
    {
        GameStart.InitManagers();
        MyNetManager net = mySingleton<MyNetManager>.Instance;
        net.heroController.GetHeroList();
        net.heroController.GetFormation();
        net.goodsController.GetGoodsList(GoodsLocation.Backpack);
        net.dungeonController.GetDungeonState();
        net.dungeonController.GetChestState();
        net.goodsController.GetChestInfo();
        net.mailController.GetMailList();
        net.playerController.GetEnergyInfo();
        net.playerController.GetSignInfo();
        net.taskController.GetTaskList();
        net.todolistController.GetList();
        _sent = true;
    }

    public override bool IsDone
    {
        // _sent keeps IsDone false before Run, when the buffer may already be empty.
        get { return _sent && mySingleton<MyNetManager>.Instance.BufferIsEmpty; }
    }

    public override void Tick()
    {
        Token.Progress = IsDone ? 1f : 0.5f;
    }
}
