/*
 * Drives the transition scene by reading LoadingInfo.current in Awake and then advancing one phase
 * per Update. A handed-over task queue is started once, and its current progress and description
 * are shown until all of its tasks finish. After that, if a jump queue exists, the script waits
 * for base config, then hides itself and passes a queue holding the first battle task to the
 * loading UI, doing this only once. Otherwise it starts an async load of the target scene, mirrors
 * its progress and clears LoadingInfo.current when the load is done.
 */
using UnityEngine;
using Misc.Core;
using Misc.Core.Loading;
using Misc.Core.Tasks;

//-------------------------------------------------
//	"Loading" Script
//-------------------------------------------------

public class LoadingScript : MonoBehaviour {
	
	MySystemManager _systemManager;

	LoadingInfo _loadingInfo;
	AsyncOperation _asyncOperation;
	
	public TextMesh LabelText;
	
	tk2dUIProgressBar _progressBar;
	
	#region override_template_section
	
	TaskQueue _taskQueue;
    TaskQueue _jumpQueue;
    bool _TaskStarted;

    bool _LevelLoadStarted;
	
    /// <summary>
    /// Guards the hand-off to the loading UI so it happens only once.
    /// </summary>
    bool _jumping = false;

	void Awake()
	{
		_systemManager = MySystemManager.Instance;
		
		_loadingInfo = LoadingInfo.current;
		_progressBar = gameObject.GetComponent< tk2dUIProgressBar >();

		if(null != _loadingInfo)
		{
			_taskQueue = _loadingInfo.Tasks;
            _jumpQueue = _loadingInfo.JumpTasks;
		}


		_LevelLoadStarted = false;
	}
	
	// Use this for initialization
	void Start () {
	}

    void SetLabel(string text)
    {
        // Skips assigning the same text again on each frame.
        if (LabelText.text != text)
        {
            LabelText.text = text;
        }
    }
	
	// Update is called once per frame
	void Update () {


		if( null != _taskQueue)
		{
			if(!_TaskStarted)
			{
				_taskQueue.Run();
				_TaskStarted = true;
				// Returning here means progress polling begins on the next frame.
				return;
			}
			if(!_taskQueue.AllFinished)
			{
				if(null != _taskQueue.Current)
				{
					_progressBar.Value = _taskQueue.CurrentProgress.Progress;
                    SetLabel(_taskQueue.Current.Description);

				}
				// Later phases wait until every task has finished.
				return;
			}
		}

        if (_jumpQueue != null)
        {
            if (!_jumping)
            {

                if(MyConfigManager.Instance.BaseConfigCompleted)
                {
                    // Deactivating the object stops further Update calls for this script.
                    gameObject.SetActive(false);

                    TaskQueue queue = new TaskQueue();

                    queue.Add(MyBattleManager.Instance.GetFirstBattleTask());


                    _jumping = true;

                    (MyUIManager.Instance.UI_Control.ShowUI(UIConfig.ui_Loading) as UILoading).LoadScene(_loadingInfo.SceneID, queue);
                }


            }
        }
		else
		{
			if(false == _LevelLoadStarted)
			{
				_LevelLoadStarted = true;
				// The async operation is polled on later frames through the else branch below.
				_asyncOperation = Application.LoadLevelAsync(_loadingInfo.SceneID);
			    SetLabel(GameUtility.GetNormalLoadingDesc());
			}
			else
			{
				if(null != _asyncOperation)
				{
					if(_asyncOperation.isDone)
					{
						// Clearing the hand-off stops a later transition from reusing stale info.
						LoadingInfo.current = null;
						_asyncOperation = null;
					}
					else
					{
						_progressBar.Value = _asyncOperation.progress;
					}
				}
				else
				{
					// Once the operation reference is dropped, the bar is reset to 0.
					_progressBar.Value = 0;
				}
			}
		}
	}
	
	#endregion
	
	#region override_functions
	
	void OnDestroy()
	{
		// Also clears the hand-off if the object is destroyed while the operation is still held.
		if(null != _asyncOperation)
		{
			LoadingInfo.current = null;
			_asyncOperation = null;
		}


	}
	#endregion
}
