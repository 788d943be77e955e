/*
 * Loading panel that works in three phases, one step per frame in Update. First it runs an
 * optional task queue and shows the current task's progress and description. Then it starts the
 * asynchronous scene load once, and finally it shows that load's progress and closes when it is
 * done. LoadScene must be called first to set the scene, the queue and the flags.
 */
using Misc.Core.Tasks;
using UnityEngine;

/// <summary>
/// 加载界面：先执行任务队列，再异步加载场景，显示进度；加载完成后关闭
/// </summary>
public class UILoading : UIPanelBase
{
    public tk2dUIProgressBar Progress;
    public TextMesh Label;

    private TaskQueue _queue;
    private int _sceneId;
    private AsyncOperation _operation;
    private bool _loading;

    public void LoadScene(int sceneId, TaskQueue queue)
    {
        _sceneId = sceneId;
        _queue = queue;
        // Reset so a reused panel starts the scene load again; with a null queue, the next Update
        // goes straight to the load.
        _loading = false;
        Progress.Value = 0;
        if (_queue != null)
        {
            _queue.Run();
        }
    }

    private void Update()
    {
        if (_queue != null && !_queue.AllFinished)
        {
            if (_queue.Current != null)
            {
                Progress.Value = _queue.CurrentProgress.Progress;
                Label.text = _queue.Current.Description;
            }
            return;
        }
        // Runs once per LoadScene: the UI is told about the scene change and systems are disposed
        // before LoadLevelAsync starts.
        if (!_loading)
        {
            _loading = true;
            Label.text = GameUtility.GetNormalLoadingDesc();
            mySingleton<MyUIManager>.Instance.UI_Control.OnSceneLoading();
            MySystemManager.Instance.ProcessDispose();
            _operation = Application.LoadLevelAsync(_sceneId);
            return;
        }
        if (_operation != null)
        {
            // AsyncOperation.progress runs from 0 to 1.
            Progress.Value = _operation.progress;
            if (_operation.isDone)
            {
                _operation = null;
                Close();
            }
        }
    }
}
