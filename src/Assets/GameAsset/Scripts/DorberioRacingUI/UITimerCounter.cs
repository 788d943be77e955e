/*
 * Shows a running time on a text mesh, counting down or up between two whole-second values, driven
 * by a Stopwatch and refreshed each frame while enabled. A Start method sets the start time and
 * span, enables the component and shows the first value. Update caps elapsed time at the span and
 * formats it. Once the span has passed, it stops, drops the stopwatch and invokes the callback
 * with its parameter. Before that point, Stop pauses the count and Resume continues it.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public class UITimerCounter : MonoBehaviour {
	private enum TimerCounterType{
		CountDown,
		CountUp
	}
	
	public tk2dTextMesh		ToolkitTextMesh;
	public TextMesh			NativeTextMesh;
	public string			Format = "{0:D2}:{1:D2}:{2:D2}";

	public delegate string TimerFormater(TimeSpan timeSpan, string format);

	public TimerFormater	Formater {get; set;}

	private Stopwatch		_stopWatch;

	private TimeSpan		_spanTime;
	private TimeSpan		_startTime;

	private bool			_running;

	private TimerCounterType	_counterType;

	private Action<object>		_callback;
	private object				_callbackParam;

	// Use this for initialization
	void Awake () {
		if(!_running){
			// Keeps Update from running until a Start method enables the component.
			this.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!_running){
			return;
		}

		TimeSpan span = _stopWatch.Elapsed;
		// Capping keeps the display from passing the end value on the final frame.
		if(span > _spanTime){
			span = _spanTime;
		}

		if(_counterType == TimerCounterType.CountDown){
			TimeSpan left = _startTime.Subtract(span);
			SetCounterDesc(FormatTime(left, Format));
		}else if(_counterType == TimerCounterType.CountUp){
			TimeSpan left = _startTime.Add(span);
			SetCounterDesc(FormatTime(left, Format));
		}

		if(_spanTime <= _stopWatch.Elapsed){
			Stop();
			_stopWatch.Stop();
			_stopWatch = null;

			if(_callback != null){
				_callback(_callbackParam);
			}
		}
	}

	private void SetCounterDesc(string desc){
		if(NativeTextMesh != null){
			NativeTextMesh.text = desc;
		}else if(ToolkitTextMesh != null){
			ToolkitTextMesh.text = desc;
		}
	}

	private string FormatTime(TimeSpan timeSpan, string format){
		if(Formater == null){
			// The default formatter is installed on first use if none was assigned.
			Formater = DefaultFormater;
		}

		return Formater(timeSpan, format);
	}

	public void StartCountDown(int start, int end, Action<object> callback, object param = null){
		if(start <= end) return;

		// Start 10 and end 0 become an 11 s span counting from 11. Since TimeSpan.Seconds
		// truncates, the label reads 10 through the first second and 0 through the last, and the
		// callback fires after 11 s.
		start += 1;

		_counterType = TimerCounterType.CountDown;
		_running = true;
		_stopWatch = Stopwatch.StartNew();
		_stopWatch.Start();
		
		_startTime = TimeSpan.FromSeconds(start);
		_spanTime = TimeSpan.FromSeconds(start-end);
		
		this.enabled = true;
		
		SetCounterDesc(FormatTime(_startTime, Format));
		
		_callback = callback;
		_callbackParam = param;
	}

	public void StartCountDown(int start, int end){
		StartCountDown(start, end, null, null);
	}

	public void StartCountUp(int start, int end, Action<object> callback, object param = null){
		if(start >= end) return;

		_counterType = TimerCounterType.CountUp;
		_running = true;
		_stopWatch = Stopwatch.StartNew();
		_stopWatch.Start();

		_startTime = TimeSpan.FromSeconds(start);
		_spanTime = TimeSpan.FromSeconds(end-start);
		
		this.enabled = true;
		
		SetCounterDesc(FormatTime(_startTime, Format));

		_callback = callback;
		_callbackParam = param;
	}

	public void StartCountUp(int start, int end){
		StartCountUp(start, end, null, null);
	}

	public void Resume(){
		if(_stopWatch != null){
			_running = true;
			_stopWatch.Start();
			this.enabled = true;
		}
	}

	public void Stop(){
		if(_stopWatch != null){
			_running = false;
			_stopWatch.Stop();
			this.enabled = false;
		}
	}

	public void Reset(){
		if(_stopWatch != null){
			_running = false;
			// Zeroes elapsed time but keeps the start time and span, so Resume runs the whole span
			// again.
			_stopWatch.Reset();
			this.enabled = false;
		}
	}

	private string DefaultFormater(TimeSpan timeSpan, string format){
		// Days fold into the hour field, so 1 day 2 h passes 26 as the first format argument.
		int hours = timeSpan.Days * 24 + timeSpan.Hours;
		return string.Format(format, hours, timeSpan.Minutes, timeSpan.Seconds);
	}
}
