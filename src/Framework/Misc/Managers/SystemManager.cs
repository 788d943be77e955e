/*
 * A lazily created singleton turns per-frame and lifecycle calls into emissions on its signals.
 * Initialize builds every signal and then makes sure a SystemManagerInvoker component exists on
 * the framework object. The manager also tracks the current level id, which is -1 after disposal,
 * and measures frame time in real time.
 */
using System;
using UnityEngine;
using Misc.Core.Signals;
using Misc.Core.Mono;

namespace Misc.Core.Managers
{
	public class SystemManager
	{
		public static bool DebugMode;

		protected static SystemManager _instance;

		public static Nullable<int> OnGuiDepth;

		private static bool _gameStarted;

		/// <summary>
		/// Static, so the level id is shared by every instance; -1 means no level is active.
		/// </summary>
		private static int _levelId = -1;
		public int LevelID {get{ return _levelId;}}

		public float DeltaTime { get; set; }

		public float StartRealTime { get; set; }
		
		public ParamSignal FixedUpdateSignal { get; private set; }
		public ParamSignal UpdateSignal { get; private set; }
		public ParamSignal LateUpdateSignal { get; private set; }
		public ParamSignal DisposingSignal { get; private set; }
		public Signal<int> LevelLoadedSignal { get; private set; }

		public ParamSignal GizmoSignal { get; private set; }


		

		protected SystemManager()
		{
		}

		public static SystemManager Instance
		{
			get
			{
				// Initialize runs once, right after construction, so the signals exist before any
				// Process method is reached through Instance.
				if(null == _instance)
				{
					_instance = new SystemManager();
					_instance.Initialize();
				}
				return _instance;
			}
		}
		
		protected virtual void Initialize()
		{
			FixedUpdateSignal = new ParamSignal();
			UpdateSignal = new ParamSignal();
			LateUpdateSignal = new ParamSignal();
			DisposingSignal = new ParamSignal();
			LevelLoadedSignal = new Signal< int >();
			GizmoSignal	= new ParamSignal();
			
			// CreateComponent reuses an invoker that is already present, so repeated
			// initialization adds no second one.
			SystemManagerInvoker _invoker = Framework.CreateComponent< SystemManagerInvoker >(true);
		}
		


		public virtual void ProcessAwake()
		{
			_levelId = Application.loadedLevel;
			// Seeds the timer so the first DeltaTime is measured from awake.
			StartRealTime = Time.realtimeSinceStartup;
		}
		
		public virtual void ProcessUpdate()
		{
			// Real time ignores Time.timeScale: if the previous stamp was 10.48 and now is 10.50,
			// DeltaTime is 0.02.
			DeltaTime = Time.realtimeSinceStartup - StartRealTime;
			StartRealTime = Time.realtimeSinceStartup;
			
			
			UpdateSignal.Emit();
			
			
			
		}

		public virtual void ProcessFixedUpdate()
		{
			FixedUpdateSignal.Emit();
		}
		
		public virtual void ProcessLateUpdate()
		{
			LateUpdateSignal.Emit();
		}
		
		public virtual void ProcessLevelLoaded(int level_id)
		{
			// The id comes from Framework.LoadingLevel, not from the argument.
			_levelId = Framework.LoadingLevel;
			// Emits only when a listener is connected.
			if(LevelLoadedSignal.Connected)
			{
				LevelLoadedSignal.Emit(_levelId);
			}
			
		}

		public virtual void ProcessOnDrawGizmos()
		{
			if(GizmoSignal.Connected)
				GizmoSignal.Emit();
		}

		
		public virtual void ProcessDispose()
		{
			
			DisposingSignal.Emit();
			
			// Marks that no level is active between disposal and the next load.
			_levelId = -1;
			
		}

		public virtual void ProcessOnPause(bool pause)
		{
			if(pause)
			{
				// Resuming sets -1, which Unity treats as the platform default frame rate.
				Application.targetFrameRate = 0;
			}
			else
			{
				Application.targetFrameRate = -1;
			}
		}

        public virtual void ProcessOnClick(Vector3 screen_position)
        {
            
        }
	}
}
