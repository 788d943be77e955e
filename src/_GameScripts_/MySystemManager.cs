/*
 * Extends the framework's SystemManager with a lazily created singleton. On each update it first
 * runs the base update, then advances the network manager by the frame's delta time and updates
 * the model manager.
 */
using UnityEngine;
using Misc.Core.Managers;

/// <summary>
/// 游戏的系统管理器：每帧驱动网络和消息队列
/// </summary>
public class MySystemManager : SystemManager
{
    /// <summary>
    /// new hides the base Instance. The object is stored in _instance before Initialize runs, so
    /// any code reached from Initialize that reads Instance gets this same object and does not
    /// create another.
    /// </summary>
    public static new MySystemManager Instance
    {
        get
        {
            if (_instance == null)
            {
                MySystemManager manager = new MySystemManager();
                _instance = manager;
                manager.Initialize();
            }
            return (MySystemManager)_instance;
        }
    }

    /// <summary>
    /// 游戏是否已经启动过（启动场景再次进入时不再初始化）
    /// </summary>
    public bool Launched { get; private set; }

    public void LogGameStart()
    {
        // Only this method sets Launched, so it stays false until LogGameStart is called.
        Launched = true;
        Debug.Log("Game start, version " + GameInfo.Version);
    }

    public override void ProcessUpdate()
    {
        base.ProcessUpdate();
        mySingleton<MyNetManager>.Instance.Update(DeltaTime);
        mySingleton<MyModelManager>.Instance.Update();
    }
}
