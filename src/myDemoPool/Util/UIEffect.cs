/*
 * Plays a pooled UI effect made of particle systems and an optional bone animation, staying hidden
 * from Awake until Play parents and shows it. When Duration is positive, OnGUI compares real time
 * with the end time, fires the callback and stops. Stop, or disabling unless DestroyManual is set,
 * calls Destroy. Destroy marks the effect and subscribes it to the update signal, so the next
 * update hands it back to UIFactory.
 */
using UnityEngine;
using System;
using Misc.Core.Signals;

public class UIEffect : MonoBehaviour {
	public UIEffectType		Type;
	public float			Duration;

	public ParticleSystem[]	Effects_ParticleSystem;
	public BoneAnimationUnit Effects_BoneAnimation;

	public bool DestroyManual;

	private Action<UIEffect> _callback;


	private float			_startTime;
	private float			_endTime;

	private bool			_isPlaying;
	private bool			_destroyed;

	private bool			_returnedToPool;

	// Use this for initialization
	void Awake () {
		this.gameObject.SetActive(false);
	}

	void OnDisable(){
		if(!DestroyManual){
			Destroy();
		}
	}

	void OnEnable(){
		
	}

	public void Play(Transform parent, Vector3 localPosition){
		int length = Effects_ParticleSystem.Length;
		for(int i=0; i < length; ++i){
			ParticleSystem ps = Effects_ParticleSystem[i];

			ps.Stop(true);
			ps.Play(true);
		}

		_startTime = Time.realtimeSinceStartup;
		// Uses unscaled real time plus 0.1 s, so Duration 1 started at 10 s ends at 11.1 s.
		_endTime = _startTime + Duration + 0.1f;

		this.gameObject.SetActive(true);

		this.transform.parent = parent;
		this.transform.localPosition = localPosition;
		
		_isPlaying = true;
		_destroyed = false;

		_returnedToPool = false;
	}


	public void Play(Transform parent, Vector3 localPosition, int index, Action<UIEffect> callback = null){
		_callback = callback;
		
		if(Effects_BoneAnimation != null){
			Effects_BoneAnimation.Play(index, OnAnimationComplete);
		}

		// A repeat call while playing only restarts the bone animation with the new index and
		// callback, leaving position and particles unchanged.
		if(_isPlaying){
			return;
		}

		Play(parent, localPosition);
	}

	private void OnAnimationComplete(float time){
		if(_callback != null){
			_callback(this);
		}
	}

	public void Stop(){
		if(!_isPlaying) return;
		
		int length = Effects_ParticleSystem.Length;
		for(int i=0; i < length; ++i){
			ParticleSystem ps = Effects_ParticleSystem[i];
			
			ps.Stop(true);
		}
		
		_isPlaying = false;

		if(Effects_BoneAnimation != null){
			Effects_BoneAnimation.Stop();
		}

		Destroy();
	}

	void OnGUI(){
		if(_destroyed) return;

		if(Duration > 0){
			if(Time.realtimeSinceStartup >= _endTime){
				if(_callback != null){
					_callback(this);
				}

				Stop();
			}
		}
	}

	public void Destroy(){
		if(_destroyed) return;
		_destroyed = true;

		_returnedToPool = false;

		if(Effects_BoneAnimation != null){
			Effects_BoneAnimation.Stop();
		}

		// The pool return waits for the next update signal, whose handler disconnects itself so it
		// runs once.
		MySystemManager.Instance.UpdateSignal.Connect(OnUpdateSignal);
	}

	public bool Destroyed{
		get{ return _destroyed; }
	}

	public void DestroyEffectImmediate(){
		_destroyed = true;

		MySystemManager.Instance.UpdateSignal.Disconnect(OnUpdateSignal);
		UnityEngine.Object.Destroy(this.gameObject);
	}

	private void OnUpdateSignal(params object[] parameters){
		MySystemManager.Instance.UpdateSignal.Disconnect(OnUpdateSignal);
		
		if(_destroyed){
			// This flag keeps DestroyUIEffect from running twice for one Destroy; Play and Destroy
			// clear it.
			if(!_returnedToPool){
				_returnedToPool = true;
				UIFactory.Instance.DestroyUIEffect(this);
			}
		}
	}
}
