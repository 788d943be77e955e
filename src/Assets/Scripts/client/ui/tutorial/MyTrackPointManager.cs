/*
 * Red-dot notices. Each TrackPoint registers with the manager when constructed and shows its
 * Display while the detector registered for its type returns true. Work is batched:
 * RegisterDetector, AddPoint and EnqueueType queue the type and connect OnUpdate to the system
 * update signal. The next update then re-detects every point of each queued type and disconnects
 * once no types are left. A point leaves the manager's lists only through Dispose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 红点的种类
/// </summary>
public enum TrackPointType
{
	None = 0,
	Mailbox = 1,
	Tasks = 2,
	Todolist = 3,
	Sign = 4,
	Chest = 5,
	Heroes = 6,
	Equips = 7,
	FirstCharge = 8,
	FirstChargeButton = 9,
}

/// <summary>
/// 红点检测：是否有需要提醒的东西
/// </summary>
public delegate bool TrackPointDetector(int param = 0);

/// <summary>
/// 一个红点：检测为真时显示Display
/// </summary>
public class TrackPoint
{
	private readonly TrackPointType _type;
	/// <summary>
	/// The last detected result. OnChange fires only when a detection flips it.
	/// </summary>
	private bool _activated;
	private bool _disposed;

	public GameObject Display { get; set; }

	public event Action<TrackPoint> OnChange;

	public TrackPoint(TrackPointType type, GameObject display)
	{
		_type = type;
		Display = display;
		// Building a point registers it and queues its type, so its dot is set on the next update.
		mySingleton<MyTrackPointManager>.Instance.AddPoint(this);
	}

	public TrackPointType Type
	{
		get { return _type; }
	}

	public bool Activated
	{
		get { return _activated; }
	}

	/// <summary>
	/// 重新检测并显示/隐藏
	/// </summary>
	public void Detect()
	{
		if (_disposed)
		{
			return;
		}
		bool activated = mySingleton<MyTrackPointManager>.Instance.Detect(_type);
		if (Display != null)
		{
			// Display is set on every detection, even when the result has not changed.
			Display.SetActive(activated);
		}
		if (activated != _activated)
		{
			_activated = activated;
			if (OnChange != null)
			{
				OnChange(this);
			}
		}
	}

	public void Dispose()
	{
		if (_disposed)
		{
			return;
		}
		// After this, Detect returns at once and further disposals do nothing.
		_disposed = true;
		mySingleton<MyTrackPointManager>.Instance.RemovePoint(this);
		OnChange = null;
		Display = null;
	}
}

/// <summary>
/// 红点管理器：各功能注册检测方法，数据变化时EnqueueType，下一帧重新检测该种类的所有红点
/// </summary>
public class MyTrackPointManager : mySingleton<MyTrackPointManager>
{
	private readonly Dictionary<TrackPointType, TrackPointDetector> _detectors = new Dictionary<TrackPointType, TrackPointDetector>();
	private readonly Dictionary<TrackPointType, List<TrackPoint>> _points = new Dictionary<TrackPointType, List<TrackPoint>>();
	private readonly List<TrackPointType> _queue = new List<TrackPointType>();
	private bool _connected;

	public void RegisterDetector(TrackPointType type, TrackPointDetector detector)
	{
		// A later registration for the same type replaces the earlier detector.
		_detectors[type] = detector;
		EnqueueType(type);
	}

	/// <summary>
	/// 该种类的数据变了：下一帧重新检测
	/// </summary>
	public void EnqueueType(TrackPointType type)
	{
		// Each type is queued at most once, so many changes in one frame cost a single detection
		// pass.
		if (!_queue.Contains(type))
		{
			_queue.Add(type);
		}
		if (!_connected)
		{
			_connected = true;
			// _connected stops OnUpdate from being connected twice.
			MySystemManager.Instance.UpdateSignal.Connect(OnUpdate);
		}
	}

	/// <summary>
	/// 该种类现在是否有红点（没有检测方法时没有）
	/// </summary>
	public bool Detect(TrackPointType type, int param = 0)
	{
		TrackPointDetector detector;
		// A missing or null detector reads as no dot.
		if (!_detectors.TryGetValue(type, out detector) || detector == null)
		{
			return false;
		}
		// A detector exception reaches the caller; OnUpdate catches it for each point.
		return detector(param);
	}

	public void AddPoint(TrackPoint point)
	{
		List<TrackPoint> list;
		if (!_points.TryGetValue(point.Type, out list))
		{
			list = new List<TrackPoint>();
			_points[point.Type] = list;
		}
		if (!list.Contains(point))
		{
			list.Add(point);
		}
		EnqueueType(point.Type);
	}

	public void RemovePoint(TrackPoint point)
	{
		List<TrackPoint> list;
		if (_points.TryGetValue(point.Type, out list))
		{
			list.Remove(point);
		}
	}

	private void OnUpdate(object[] args)
	{
		// Snapshot, then clear: types queued by detectors during this pass run on the next update
		// rather than changing this loop.
		TrackPointType[] types = _queue.ToArray();
		_queue.Clear();
		foreach (TrackPointType type in types)
		{
			List<TrackPoint> list;
			if (!_points.TryGetValue(type, out list))
			{
				continue;
			}
			// Iterates a copy, so a detection that adds or disposes points does not break the
			// loop.
			foreach (TrackPoint point in list.ToArray())
			{
				try
				{
					point.Detect();
				}
				catch (Exception e)
				{
					Debug.LogError("MyTrackPointManager: detect " + type + " failed: " + e);
				}
			}
		}
		// Stays connected if detection queued more types; otherwise it disconnects until the next
		// EnqueueType.
		if (_queue.Count == 0)
		{
			_connected = false;
			MySystemManager.Instance.UpdateSignal.Disconnect(OnUpdate);
		}
	}
}
