/*
 * Carries the target scene, transition scene and optional task queues from
 * Framework.LoadLevelAsync to the loading script.
 */
using UnityEngine;
using Misc.Core.Tasks;

namespace Misc.Core.Loading
{
	public class LoadingInfo
	{
		/// <summary>
		/// Cleared by LoadingScript once the async load finishes or the script is destroyed.
		/// </summary>
		public static LoadingInfo current;
		
		public LoadingInfo(int sceneID)
		{
			this.SceneID = sceneID;
		}
		
		public LoadingInfo(int sceneID, int transitionSceneID)
		{
			this.SceneID = sceneID;
			this.TransitionScene = transitionSceneID;
		}

		public int SceneID { get; set; }

		public int TransitionScene { get; set; }

        public TaskQueue Tasks { get; set; }

        public TaskQueue JumpTasks { get; set; }
	}
}
