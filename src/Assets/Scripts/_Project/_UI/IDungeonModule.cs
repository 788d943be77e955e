/*
 * Serves dungeon-related screens: a refresh hook for when dungeon state changes, and a class
 * attribute naming the screen's dungeon module.
 */
using System;

/// <summary>
/// 副本相关的界面：副本状态变化时刷新
/// </summary>
public interface IDungeonModule
{
    void UpdateDungeonModule();
}

public enum DungeonId
{
    Chapter,
    Entry,
}

/// <summary>
/// 标明界面是哪一个副本模块
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class DungeonModuleAttribute : Attribute
{
    public DungeonModuleAttribute(DungeonId id)
    {
        Id = id;
    }

    public DungeonId Id { get; private set; }
}
