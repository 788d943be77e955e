/*
 * Links scene objects to TrackPoint instances and shows a group indicator while any of them is
 * activated. TrackPointBase creates its TrackPoint lazily, so groups can ask for it before the
 * base's Awake runs. TrackPointGroup subscribes to each point's OnChange and recomputes visibility
 * when a point changes or the group is enabled.
 */
using System;
using UnityEngine;

public class TrackPointBase : MonoBehaviour
{
	public TrackPointType Type;
	private TrackPoint _point;
	
	void Awake()
	{
		// With no display set yet, this object becomes its own display and starts hidden.
		if (GetTrackPoint().Display == null)
		{
			GetTrackPoint().Display = gameObject;
			GetTrackPoint().Display.SetActive (false);	
            _point.Detect();
		}
	}

	public TrackPoint GetTrackPoint()
	{
		if (_point == null)
		{
			_point = new TrackPoint(Type, gameObject);
            _point.Detect();
		}
		return _point;
	}

	void OnDestroy()
	{
		// _point is always set by this time, because Awake calls GetTrackPoint.
		_point.Dispose ();
		_point = null;
	}
}

public class TrackPointGroup : MonoBehaviour
{
	public TrackPointBase[] Items;
	public GameObject Display;

	private TrackPoint[] _points;

	void Start () {
		Display.SetActive (false);
		_points = new TrackPoint[Items.Length];
		int i = 0;
		foreach (var item in Items)
		{
			_points[i++] = item.GetTrackPoint();
			item.GetTrackPoint().OnChange += Refresh;
		}
		Refresh (null);
	}

	void OnEnable()
	{
		Refresh(null);
	}

	/// <summary>
	/// A changed point that is activated decides visibility at once. Otherwise every item is
	/// checked, so the display stays on while any point is still active.
	/// </summary>
	private void Refresh(TrackPoint item = null)
	{
        bool display = false;
        if (item != null && item.Activated)
        {
            display = true;
		}
        if (!display)
        {
            foreach (TrackPointBase i in Items)
            {
                if (i.GetTrackPoint().Activated)
                {
                    display = true;
                }
            }
        }

		Display.SetActive (display);
	}

	/// <summary>
	/// Unsubscribes from the points, which outlive this handler. _points is null if Start never
	/// ran.
	/// </summary>
	void OnDestroy()
	{
		if (_points != null)
		{
			foreach (var i in _points)
			{
				i.OnChange -= Refresh;
			}
		}
	}
}
