/*
 * Runs tasks strictly in the order they were added. Run connects the queue to SystemManager's
 * UpdateSignal and starts the first task. Each frame the current task is ticked, and the queue
 * moves on when that task reports IsDone or calls Exclude itself. Once the queue is empty it
 * disconnects from the signal. Each task's TaskToken carries the progress it sets, so the current
 * progress can be shown.
 */
using System.Collections.Generic;
using Misc.Core.Managers;

namespace Misc.Core.Tasks
{
    /// <summary>
    /// How far a task has come, from 0 to 1.
    /// </summary>
    public class TaskToken
    {
        public float Progress;
    }

    public abstract class TaskBase
    {
        private readonly TaskToken _token = new TaskToken();
        private string _description = string.Empty;
        /// <summary>
        /// Set by TaskQueue.Add; while it is null, as for a task never added, Exclude does nothing.
        /// </summary>
        internal TaskQueue Queue;

        public TaskToken Token { get { return _token; } }

        public string Description { get { return _description; } }

        protected void SetDescription(string description)
        {
            _description = description;
        }

        public virtual void Run()
        {
        }

        public abstract bool IsDone { get; }

        public abstract void Tick();

        /// <summary>
        /// The task is finished: its queue goes on with the next one.
        /// </summary>
        protected void Exclude()
        {
            if (Queue != null)
                Queue.Exclude(this);
        }
    }

    /// <summary>
    /// Runs its tasks one after another, ticking the current one each frame.
    /// </summary>
    public class TaskQueue
    {
        private readonly Queue<TaskBase> _tasks = new Queue<TaskBase>();
        private TaskBase _current;
        private bool _running;

        public TaskBase Current { get { return _current; } }

        public TaskToken CurrentProgress { get { return _current == null ? null : _current.Token; } }

        /// <summary>
        /// True only after Run has been called and both the current task and the queue are empty.
        /// </summary>
        public bool AllFinished { get { return _running && _current == null && _tasks.Count == 0; } }

        public void Add(TaskBase task)
        {
            task.Queue = this;
            _tasks.Enqueue(task);
        }

        public void Run()
        {
            if (_running)
                return;
            _running = true;
            // Connected before Next so that Next can disconnect it at once when the queue is
            // empty; in the other order the handler would stay connected.
            SystemManager.Instance.UpdateSignal.Connect(OnUpdate);
            Next();
        }

        internal void Exclude(TaskBase task)
        {
            // A call from a task that is not current is ignored, so a repeated Exclude from a
            // finished task cannot skip the task after it.
            if (task == _current)
                Next();
        }

        private void Next()
        {
            // When nothing is left, _current becomes null, which both stops OnUpdate and lets
            // AllFinished turn true.
            _current = _tasks.Count > 0 ? _tasks.Dequeue() : null;
            if (_current != null)
                _current.Run();
            else
                SystemManager.Instance.UpdateSignal.Disconnect(OnUpdate);
        }

        private void OnUpdate(params object[] args)
        {
            if (_current == null)
                return;
            _current.Tick();
            // Tick may call Exclude and advance the queue, so _current is read again here; the
            // next task's IsDone may then be tested in this same frame, and _current may already
            // be null.
            if (_current != null && _current.IsDone)
                Exclude(_current);
        }
    }
}
