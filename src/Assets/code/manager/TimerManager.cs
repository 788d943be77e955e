/*
 * Runs millisecond-delay callbacks from MySystemManager's update signal, which it subscribes to on
 * the first AddDelay. Each timer is a TimerNode object that also serves as its removal key. Times
 * are measured with Time.realtimeSinceStartup, so they are unaffected by changes to the time
 * scale.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 定时器：延迟若干毫秒后回调，可重复 times 次（0 为一直重复）；由系统的每帧更新驱动
/// </summary>
public class TimerManager : mySingleton<TimerManager>
{
    public delegate void TimerNodeCallback(object key, object param);

    /// <summary>
    /// 回调方式：OncePerFrame 每帧最多回调一次（错过的间隔不补）
    /// </summary>
    public enum UpdateType
    {
        OncePerFrame,
    }

    private class TimerNode
    {
        public int Delay;
        public float NextTime;
        public TimerNodeCallback Callback;
        public object Param;
        public int Times;
        public UpdateType Type;
        public bool Removed;
    }

    private readonly List<TimerNode> _nodes = new List<TimerNode>();
    private bool _connected;

    /// <summary>
    /// 添加定时器，返回用来移除它的键
    /// </summary>
    public object AddDelay(int delay, TimerNodeCallback callback, object param, int times, UpdateType type)
    {
        if (!_connected)
        {
            _connected = true;
            MySystemManager.Instance.UpdateSignal.Connect(OnUpdate);
        }
        TimerNode node = new TimerNode
        {
            Delay = Mathf.Max(0, delay),
            NextTime = Time.realtimeSinceStartup + Mathf.Max(0, delay) / 1000f,
            Callback = callback,
            Param = param,
            Times = times,
            Type = type,
        };
        _nodes.Add(node);
        return node;
    }

    public void Remove(object key)
    {
        TimerNode node = key as TimerNode;
        if (node != null)
        {
            node.Removed = true;
            _nodes.Remove(node);
        }
    }

    private void OnUpdate(params object[] parameters)
    {
        float now = Time.realtimeSinceStartup;
        // Iterates over a copy so that callbacks can add or remove timers; the Removed flag skips
        // nodes that were removed earlier in the same pass.
        foreach (TimerNode node in _nodes.ToArray())
        {
            if (node.Removed || now < node.NextTime)
            {
                continue;
            }
            // Times of 0 or below never count down, so the timer repeats forever. With times 2,
            // the timer fires twice, and the node is removed on the second firing.
            if (node.Times > 0 && --node.Times == 0)
            {
                Remove(node);
            }
            else
            {
                node.NextTime = now + node.Delay / 1000f;
            }
            // The callback is called after removal or rescheduling, so a callback that removes its
            // own key stops any further calls.
            node.Callback(node, node.Param);
        }
    }
}
