using System.Collections.Generic;

public class TodolistJsonData
{
    /// <summary>
    /// The field name matches the JSON key, so keep its spelling.
    /// </summary>
    public List<TodolistConfig> activitys;
}
