/*
 * Keeps one root GameObject that hosts framework-wide components, finding it by name among scene
 * roots or creating it with a behaviour, audio source and store listener, then caching it. The
 * component helpers look up or add components on that object. Both level-load paths first emit the
 * system manager's disposal, then record the destination in LoadingLevel, which SystemManager
 * reads when a level finishes loading. The async path also stores a LoadingInfo for the transition
 * scene to pick up.
 */
using UnityEngine;

namespace Misc.Core
{
	public sealed class Framework
	{
		public static bool DebugMode;
		public static string FrameworkObjectName = "MyFramework";
		public static GameObject FrameworkObjectParent;

		private static GameObject _frameworkObject;

		internal static GameObject FrameworkObject
		{
			get{
				// Unity's overloaded null check treats a destroyed object as null, so a destroyed
				// root is looked up or created again.
				if(null != _frameworkObject)
				{
					return _frameworkObject;
				}
                // The leading slash limits the search to root-level objects.
                GameObject frameworkObject = GameObject.Find("/" + FrameworkObjectName);
                if (null == frameworkObject)
                {
                    frameworkObject = new GameObject();
                    frameworkObject.AddComponent(typeof(FrameworkMonoBehaviour));
                    frameworkObject.AddComponent(typeof(AudioSource));
                    frameworkObject.AddComponent(typeof(StoreKitEventListener));
                    frameworkObject.name = FrameworkObjectName;
                    // The parent is applied only to a newly created object, not to one found by
                    // name.
                    if (null != FrameworkObjectParent)
                    {
                        frameworkObject.transform.parent = FrameworkObjectParent.transform;
                    }
                }
                _frameworkObject = frameworkObject;
                return frameworkObject;
			}
		}

        public static void AttachGameObject(GameObject gameObject)
        {
            gameObject.transform.parent = FrameworkObject.transform;
        }

		/// <summary>
		/// With instantiateIfNotFound false this returns null when the component is absent.
		/// </summary>
		public static T GetComponent<T>(bool instantiateIfNotFound) where T : Component
		{
			T component = FrameworkObject.GetComponent(typeof(T)) as T;
			if(null == component && instantiateIfNotFound)
			{
				component = CreateComponent<T>(true);
			}
			return component;
		}

		/// <summary>
		/// An existing component of type T is returned as is, so repeated calls never add
		/// duplicates.
		/// </summary>
		public static T CreateComponent<T>(bool exclusive) where T : Component
		{
			T component = FrameworkObject.GetComponent<T>();
			if(null == component)
			{
				component = FrameworkObject.AddComponent(typeof(T)) as T;
			}
			return component;
		}

		public static void LoadLevel(int id)
		{
			// Disposal is emitted before the load so listeners release per-level state first.
			Misc.Core.Managers.SystemManager.Instance.ProcessDispose();
			Application.LoadLevel(id);
			_LoadingLevel = id;
		}

        public static void LoadLevelAsync(int sceneID, int transitionSceneID)
        {
            LoadLevelAsync(sceneID, transitionSceneID, null);
        }

        public static void LoadLevelAsync(int sceneID, int transitionSceneID, Tasks.TaskQueue taskQueue, Tasks.TaskQueue jumpQueue = null)
		{
			Managers.SystemManager.Instance.ProcessDispose();
			
            // This static slot is the hand-off read in the transition scene's Awake.
            Loading.LoadingInfo.current       = new Loading.LoadingInfo(sceneID, transitionSceneID);
            Loading.LoadingInfo.current.Tasks = taskQueue;
            Loading.LoadingInfo.current.JumpTasks = jumpQueue;

			// The final destination is recorded, not the transition scene.
			_LoadingLevel = sceneID;

			Application.LoadLevel(transitionSceneID);
			
		}

		/// <summary>
		/// Stays 0 until a load is requested.
		/// </summary>
		private static int _LoadingLevel = 0;
		public static int LoadingLevel { get { return _LoadingLevel; } }
	}
}
