/*
 * Holds main-line task configs keyed by id and the server's task states keyed by task_id.
 * InitTaskList replaces the pool and sets the complete sign when any task is in state 1. It
 * records state-0 tasks as accepted and reports newly accepted ones to DCTask as begun. The list
 * getters request a refresh while dirty and build from the current pool. The complete sign drives
 * the tutorial event and the tasks track point.
 */
using System.Collections.Generic;
using UnityEngine;
using proto;

public class MyTaskManager : mySingleton<MyTaskManager>
{
    private readonly Dictionary<int, TaskConfig> _taskConfigPool = new Dictionary<int, TaskConfig>();
    private readonly Dictionary<int, TaskItem> _taskPool = new Dictionary<int, TaskItem>();
    private bool _needUpdate = true;
    private readonly HashSet<int> AcceptedTasks = new HashSet<int>();
    private bool _completeSign;
    private bool _initialized;
    public bool IsNewPlayer;

    public void InitTrackDetector ()
    {
        mySingleton<MyTrackPointManager>.Instance.RegisterDetector (TrackPointType.Tasks, TrackPointVisible);
    }

    public void Initialize()
    {
        if (!_initialized)
        {
            TaskConfigCollection config = mySingleton<MyConfigManager>.Instance.GetCollection<TaskConfigCollection>("tasks");
            InitTaskConfig(config);
            _initialized = true;
        }
    }

    private void InitTaskConfig(TaskConfigCollection collection)
    {
        foreach (TaskConfig item in collection.TaskConfigList)
        {
            _taskConfigPool[item.id] = item;
        }
    }

    public TaskConfig GetTaskConfig(int id)
    {
        TaskConfig config = null;
        _taskConfigPool.TryGetValue(id, out config);
        return config;
    }

    public void InitTaskList(List<t_task> list)
    {
        _taskPool.Clear();
        // notFirst is false only on a load where IsNewPlayer is unset and nothing has been
        // accepted yet, so tasks already open at that point are not reported. IsNewPlayer is
        // cleared so it affects one load only.
        bool notFirst = IsNewPlayer || this.AcceptedTasks.Count > 0;
        IsNewPlayer = false;
        bool completeSign = false;
        foreach (t_task item in list)
        {
            TaskItem task = new TaskItem();
            task.taskConfig = GetTaskConfig(item.task_id);
            task.taskData = item;
            _taskPool[item.task_id] = task;
            if (task.taskData.state == 1)
			{
                completeSign = true;
			}
            else if (item.state == 0 && AcceptedTasks.Add(item.task_id) && notFirst)
			{
				DCTask.begin(task.taskConfig.name, DCTaskType.MainLine);
			}
        }
        SetCompleteSign(completeSign);
        _needUpdate = false;
    }

    /// <summary>
    /// 获取任务列表 编辑使用
    /// 为了方便编辑时item与task一一对应
    /// </summary>
    /// <returns></returns>
    public List<TaskItem> GetTaskList()
    {
        if (_needUpdate)
        {
            mySingleton<MyNetManager>.Instance.taskController.GetTaskList();
        }
        List<TaskItem> list = new List<TaskItem>();
        foreach (TaskItem item in _taskPool.Values)
        {
            // Indexed by task_id with null padding, so list position equals id; e.g. ids 1 and 3
            // give [null, t1, null, t3].
            int index = item.taskData.task_id;
            while (list.Count <= index)
                list.Add(null);
            list[index] = item;
        }
        return list;
    }
    
    public List<IGridDataHolder> GetTaskListHolders(List<IGridDataHolder> list)
    {
        if (_needUpdate)
        {
            mySingleton<MyNetManager>.Instance.taskController.GetTaskList();
        }
        list.Clear();
        foreach (TaskItem item in _taskPool.Values)
        {
            list.Add(item);
        }
        // Higher state first, then task_id ascending; e.g. states 0, 1, 2 sort as 2, 1, 0.
        list.Sort(delegate(IGridDataHolder x, IGridDataHolder y) 
        {
            TaskItem a = x as TaskItem;
            TaskItem b = y as TaskItem;
            if (b.taskData.state != a.taskData.state)
                return b.taskData.state - a.taskData.state;
            return a.taskData.task_id - b.taskData.task_id;
        });
        return list;
    }

    public void SetCompleteSign(bool value)
    {
        // The tutorial event fires only on a false-to-true change; the track point is queued on
        // any change.
        if (value && !_completeSign)
            mySingleton<MyTutorialManager>.Instance.SendEvent (TutorialEventType.TaskComplete);
        if (value != _completeSign)
            mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.Tasks);
        _completeSign = value;
    }

    public void SetDirty()
    {
        _needUpdate = true;
    }

    public bool GetCompleteSign()
    {
        return _completeSign;
    }

    public bool TrackPointVisible(int param = 0)
    {
        return _completeSign;
    }
}


public class TaskItem : IGridDataHolder
{
    public t_task taskData;
    public TaskConfig taskConfig;
}

public class TaskJsonList
{
    public List<TaskConfig> tasks;
}

[System.Serializable]
public class TaskConfig
{
    public int id;                      // 任务id
    public string name;                 // 名字
    public TaskType type;               // 类型
    public int icon;
    public string desc;                 // 描述
    public int lv_max;
    public int lv;                      // 等级
    public int prev;                    // 前置任务
    public int coin;                    // 金币
    public int exp;                     // 经验
    public int gold;                    // 元宝
    public int power;                   // 体力
    public List<int> goods_tid;     // 物品id列表
    public List<int> goods_num;     // 物品数量列表
}
