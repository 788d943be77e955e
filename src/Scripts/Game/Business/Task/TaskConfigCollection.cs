using System.Collections.Generic;

/// <summary>
/// tasks 配置组：主线任务和每日活动（待办）
/// </summary>
public class TaskConfigCollection
{
    public List<TaskConfig> TaskConfigList;
    public List<TodolistConfig> TodolistConfigList;
}

/// <summary>
/// 任务类型
/// </summary>
public enum TaskType
{
    MainLine = 1,
    Branch = 2,
}

/// <summary>
/// 任务界面（任务列表变化时刷新）
/// </summary>
public interface ITaskModule
{
    void UpdateTaskModule();
}
