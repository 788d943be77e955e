/*
 * Holds daily to-do activities: configs from the tasks collection keyed by id, and server activity
 * states keyed by activity_id. Initialize must run before InitTodolist, which pairs each state
 * with its config and sets the complete sign when any state-1 activity is within the player's
 * level. The complete sign drives the tutorial event and the to-do track point.
 */
using App.Native;
using proto;
using System.Collections.Generic;

public class MyTodolistManager : mySingleton<MyTodolistManager>
{
    private readonly Dictionary<int, TodolistConfig> _configPool = new Dictionary<int, TodolistConfig>();
    private readonly Dictionary<int, TodolistItem> _todolistPool = new Dictionary<int, TodolistItem>();
    private bool _needUpdate = true;
    private bool _completeSign;
    private bool _initialized;

    public void InitTrackDetector ()
    {
        mySingleton<MyTrackPointManager>.Instance.RegisterDetector (TrackPointType.Todolist, TrackPointVisible);
    }

    public void Initialize()
    {
        if (!_initialized)
        {
            TaskConfigCollection config = mySingleton<MyConfigManager>.Instance.GetCollection<TaskConfigCollection>("tasks");
            foreach (TodolistConfig item in config.TodolistConfigList)
            {
                _configPool[item.id] = item;
            }
            _initialized = true;
        }
    }

    public TodolistConfig GetTodolistConfig(int id)
    {
        TodolistConfig config = null;
        _configPool.TryGetValue(id, out config);
        return config;
    }

    public TodolistItem GetTodolistItem(int id)
    {
        TodolistItem item = null;
        _todolistPool.TryGetValue(id, out item);
        return item;
    }

    public void InitTodolist(List<t_daily_activity> list)
    {
        _todolistPool.Clear();
        bool completeSign = false;
        foreach (t_daily_activity item in list)
        {
            TodolistItem todolist = new TodolistItem();
            todolist.data = item;
            todolist.config = GetTodolistConfig(item.activity_id);
            _todolistPool[item.activity_id] = todolist;
            if (item.state == 1
                && todolist.config.lv <= mySingleton<PlayerInfo>.Instance.level)
			{
                completeSign = true;
			}
        }
        SetCompleteSign(completeSign);
        // Clearing the dirty flag stops further refresh requests until SetDirty is called.
        _needUpdate = false;
    }
    
    public List<TodolistItem> GetList()
    {
        if (_needUpdate)
        {
            // The refresh is only requested here; the list below is built from whatever the pool
            // holds when this call returns.
            mySingleton<MyNetManager>.Instance.todolistController.GetList();
        }
        List<TodolistItem> list = new List<TodolistItem>();
        foreach (TodolistItem item in _todolistPool.Values)
        {
            int index = item.data.activity_id;
            // The result is indexed by activity_id and padded with nulls; e.g. ids 2 and 5 give
            // six entries, filled at 2 and 5 and null elsewhere.
            while (list.Count <= index)
                list.Add(null);
            list[index] = item;
        }
        return list;
    }
    
    public List<IGridDataHolder> GetListHolders(List<IGridDataHolder> list)
    {
        if (_needUpdate)
        {
            mySingleton<MyNetManager>.Instance.todolistController.GetList();
        }
        list.Clear();
        System.DateTime date = GameUtility.GetDateTime(ServerTime.Time);
        foreach (TodolistItem item in _todolistPool.Values)
        {
            // 消失
            if (item.config.disappear != 0)
            {
                // With disappear set, entries above the player's level and entries already in
                // state 2 are hidden.
                if (item.config.lv > mySingleton<PlayerInfo>.Instance.level)
                    continue;
                if (item.data != null
                    && item.data.state == 2)
                    continue;
            }
            // 特殊活动
            switch (item.config.id)
            {
            // Config ids 8 and 9 are hidden once the server-time hour passes 14 or 20; e.g. id 8
            // stays at 14:59 and is dropped at 15:00.
            case 8:
                if (date.Hour > 14)
                    continue;
                break;
            case 9:
                if (date.Hour > 20)
                    continue;
                break;
            }
            int param = item.config.module_args;
            // Entries with a module other than ui_None appear only when that feature is enabled
            // for module_args.
            if (item.config.module == UIConfig.ui_None
                || mySingleton<MyFeatureManager>.Instance.CheckFeatureEnabled(item.config.module, param))
                list.Add(item);
        }
        // State 2 entries sort last, the rest by state descending, ties by activity_id ascending;
        // e.g. states 0, 1, 2 sort as 1, 0, 2.
        list.Sort(delegate(IGridDataHolder x, IGridDataHolder y) 
        {
            TodolistItem a = x as TodolistItem;
            TodolistItem b = y as TodolistItem;
            if (b.data.state != a.data.state)
            {
                if (a.data.state == 2)
                    return 1;
                if (b.data.state == 2)
                    return -1;
                return b.data.state - a.data.state;
            }
            return a.data.activity_id - b.data.activity_id;
        });
        return list;        
    }

    public void SetCompleteSign(bool value)
    {
        // The tutorial event fires only on a false-to-true change; the track point is queued on
        // any change.
        if (value && !_completeSign)
            mySingleton<MyTutorialManager>.Instance.SendEvent (TutorialEventType.TodolistComplete);
        if (value != _completeSign)
            mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.Todolist);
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
        return _completeSign
            && mySingleton<MyFeatureManager>.Instance.CheckFeatureEnabled (UIConfig.ui_ToDoList, 0);
    }
}
