using System;
using System.Collections.Generic;
using UnityEngine;
using Misc.Core.Managers;
using Misc.Core.Signals;

namespace Misc.Networking.Rpc
{
    public enum ConcurencyMode
    {
        /// <summary>
        /// Requests wait in a queue; at most MaxConcurrentRequests run at once.
        /// </summary>
        FifoQueued,
        /// <summary>
        /// Every request starts at once.
        /// </summary>
        Parallel,
    }

    public class AsyncRequest
    {
        public string Url;
    }

    /// <summary>
    /// One request: its url, the response (a WWW) once it arrived, and its progress.
    /// </summary>
    public class AsyncToken
    {
        /// <summary>
        /// Set by Send; it is called with the token itself once the response arrives without an
        /// error.
        /// </summary>
        internal Action<object> Callback;
        /// <summary>
        /// Unscaled seconds the request has been running, compared each frame with the connector's
        /// Timeout.
        /// </summary>
        internal float Elapsed;
        /// <summary>
        /// Set by Cancel, so a token still held in OnUpdate's snapshot is skipped.
        /// </summary>
        internal bool Cancelled;

        public AsyncToken(string url)
        {
            Request = new AsyncRequest { Url = url };
        }

        public AsyncRequest Request { get; private set; }
        public WWW Response { get; internal set; }

        public float Progress
        {
            // Stays 0 until the request has been started.
            get { return Response == null ? 0f : Response.progress; }
        }
    }

    /// <summary>
    /// Runs http and file requests with WWW, queued or in parallel, checked every frame;
    /// a request that fails calls FaultHandler, one that takes longer than Timeout raises OnTimeout.
    /// </summary>
    public class HttpConnector : IDisposable
    {
        public static readonly Action<object> DefaultFaultHandler = fault => Debug.LogError("http fault: " + fault);

        private readonly List<AsyncToken> _waiting = new List<AsyncToken>();
        private readonly List<AsyncToken> _running = new List<AsyncToken>();
        private bool _listening;

        public HttpConnector()
        {
            // Defaults to parallel mode, so the limit of 4 matters only after switching to
            // FifoQueued. Requests time out after 30 seconds and faults are logged as errors.
            MaxConcurrentRequests = 4;
            ConcurencyMode = ConcurencyMode.Parallel;
            Timeout = 30f;
            OnTimeout = new ParamSignal();
            FaultHandler = DefaultFaultHandler;
        }

        public int MaxConcurrentRequests { get; set; }
        public ConcurencyMode ConcurencyMode { get; set; }
        public float Timeout { get; set; }
        public ParamSignal OnTimeout { get; private set; }
        public Action<object> FaultHandler { get; set; }

        public AsyncToken Send(string url, Action<object> callback)
        {
            AsyncToken token = new AsyncToken(url) { Callback = callback };
            _waiting.Add(token);
            // The request starts at once if the mode allows. _listening ensures the update signal
            // is connected only once while requests are pending.
            StartWaiting();
            if (!_listening)
            {
                _listening = true;
                SystemManager.Instance.UpdateSignal.Connect(OnUpdate);
            }
            return token;
        }

        /// <summary>
        /// Removes the token from both lists; its WWW is not disposed here, and its callback will
        /// no longer fire.
        /// </summary>
        public void Cancel(AsyncToken token)
        {
            if (token == null)
                return;
            token.Cancelled = true;
            _waiting.Remove(token);
            _running.Remove(token);
        }

        /// <summary>
        /// Only the lists are cleared, leaving their WWW objects as they are, and the update signal
        /// is disconnected; a later Send connects it again.
        /// </summary>
        public void Dispose()
        {
            _waiting.Clear();
            _running.Clear();
            if (_listening)
            {
                _listening = false;
                SystemManager.Instance.UpdateSignal.Disconnect(OnUpdate);
            }
        }

        private void StartWaiting()
        {
            // In Parallel mode every waiting token starts. In FifoQueued mode tokens start in
            // arrival order until MaxConcurrentRequests are running; for example, with 4 running
            // and 2 waiting, none start until one finishes.
            while (_waiting.Count > 0 && (ConcurencyMode == ConcurencyMode.Parallel || _running.Count < MaxConcurrentRequests))
            {
                AsyncToken token = _waiting[0];
                _waiting.RemoveAt(0);
                token.Response = new WWW(token.Request.Url);
                _running.Add(token);
            }
        }

        private void OnUpdate(params object[] args)
        {
            // Iterates over a copy because finished and timed-out tokens are removed from _running
            // inside the loop.
            foreach (AsyncToken token in _running.ToArray())
            {
                if (token.Cancelled)
                    continue;
                if (token.Response.isDone)
                {
                    _running.Remove(token);
                    // An empty error string means success and the callback gets the token. On
                    // failure, FaultHandler gets the url and the error instead, and the callback
                    // is never called.
                    if (string.IsNullOrEmpty(token.Response.error))
                        token.Callback(token);
                    else
                        FaultHandler(token.Request.Url + ": " + token.Response.error);
                }
                else
                {
                    // Unscaled time keeps timeouts counting whatever the game's time scale is.
                    token.Elapsed += Time.unscaledDeltaTime;
                    if (token.Elapsed > Timeout)
                    {
                        _running.Remove(token);
                        // Timeout listeners receive the token before its WWW is disposed.
                        OnTimeout.Emit(token);
                        token.Response.Dispose();
                    }
                }
            }
            // Slots freed this frame are refilled before the idle check, so the connector stops
            // listening only when both lists are empty.
            StartWaiting();
            if (_running.Count == 0 && _waiting.Count == 0)
                Dispose();
        }
    }
}

namespace Misc.Networking.Rpc.Multiplicators
{
    /// <summary>
    /// Loads urls through a connector and keeps what each response gave (ResponseExtractor) by url.
    /// A url starting with '~' is always loaded anew.
    /// </summary>
    public class TokenMultiplicator<T> where T : class
    {
        private readonly Dictionary<string, T> _loaded = new Dictionary<string, T>();
        private readonly Dictionary<string, AsyncToken> _tokens = new Dictionary<string, AsyncToken>();

        public HttpConnector Connector { get; set; }
        public Func<WWW, T> ResponseExtractor { get; set; }

        public AsyncToken Load(string url, Action<object> callback)
        {
            // The '~' prefix forces a reload. The prefix is stripped, any kept asset bundle for
            // the url is unloaded while keeping its loaded objects, and the old result is removed,
            // so the request below always goes out.
            if (url.StartsWith("~"))
            {
                url = url.Substring(1);
                AssetBundle bundle = Get(url) as AssetBundle;
                if (bundle != null)
                    bundle.Unload(false);
                _loaded.Remove(url);
            }
            else if (_loaded.ContainsKey(url))
            {
                // A kept url calls back at once, synchronously, with the earlier token and sends
                // no request.
                callback(_tokens[url]);
                return _tokens[url];
            }
            return Connector.Send(url, result =>
            {
                AsyncToken token = (AsyncToken)result;
                // Results are stored under the stripped url, so a later plain load of that url is
                // answered from this entry.
                _loaded[url] = ResponseExtractor(token.Response);
                _tokens[url] = token;
                callback(token);
            });
        }

        public bool HasLoaded(string url)
        {
            return _loaded.ContainsKey(url);
        }

        public T Get(string url)
        {
            T value;
            _loaded.TryGetValue(url, out value);
            return value;
        }

        protected IEnumerable<string> Urls
        {
            // Returns a copy, so callers can Forget urls while iterating over it.
            get { return new List<string>(_loaded.Keys); }
        }

        protected void Forget(string url)
        {
            _loaded.Remove(url);
            _tokens.Remove(url);
        }

        /// <summary>
        /// Drops references only; the bundles stay loaded, unlike BundleLoaderBase's
        /// UnloadAll(bool).
        /// </summary>
        public void UnloadAll()
        {
            _loaded.Clear();
            _tokens.Clear();
        }
    }

    /// <summary>
    /// Loads asset bundles and keeps them until they are unloaded.
    /// </summary>
    public class BundleLoaderBase : TokenMultiplicator<AssetBundle>
    {
        public BundleLoaderBase()
        {
            ResponseExtractor = response => response.assetBundle;
        }

        public void Unload(string url, bool unloadAllLoadedObjects)
        {
            AssetBundle bundle = Get(url);
            if (bundle != null)
                bundle.Unload(unloadAllLoadedObjects);
            // The url is forgotten even when no bundle was kept, so the next Load requests it
            // again.
            Forget(url);
        }

        public void UnloadAll(bool unloadAllLoadedObjects)
        {
            foreach (string url in Urls)
                Unload(url, unloadAllLoadedObjects);
        }
    }
}

namespace Misc.Networking.Http
{
}
