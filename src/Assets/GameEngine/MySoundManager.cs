/*
 * Downloads sound bundles by name, keeps them in a cache, and tracks which background music is
 * current and which effect sound played last. AssetBundleDownload either handles a cached name at
 * once or joins or starts a WWW download, and connects OnUpdate to the system update signal while
 * downloads are pending. OnUpdate caches each result, storing null on failure, and then runs every
 * waiting request's play and callback. Play records the name and does not drive an audio source.
 * MuteSound affects only effect sounds, and ClearCache keeps the current music's bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音种类：战斗音效、背景音乐、界面音效
/// </summary>
public enum SoundType
{
    Fight,
    Bgm,
    Se,
}

/// <summary>
/// 声音管理器：声音资源包（sounds/名字.unity3d）下载后缓存，背景音乐循环播放（同时只有一首），
/// 音效播放一次；静音时不播放。
/// </summary>
public class MySoundManager : mySingleton<MySoundManager>
{
    private class Loading
    {
        public string Name;
        public WWW Request;
        /// <summary>
        /// Each waiting request's callback with its own play flag.
        /// </summary>
        public readonly List<KeyValuePair<Action<string>, bool>> Plays = new List<KeyValuePair<Action<string>, bool>>();
        /// <summary>
        /// The first request's type, used for all requests that join it.
        /// </summary>
        public SoundType Type;
    }

    /// <summary>
    /// Name to bundle; a failed download is stored as null, so it is not retried until ClearCache
    /// removes it.
    /// </summary>
    private readonly Dictionary<string, AssetBundle> _cache = new Dictionary<string, AssetBundle>();
    private readonly Dictionary<string, Loading> _loading = new Dictionary<string, Loading>();
    private bool _listening;

    /// <summary>
    /// 正在播放的背景音乐（没有时为null）
    /// </summary>
    public string CurrentMusic { get; private set; }

    /// <summary>
    /// 最近播放的音效
    /// </summary>
    public string LastSound { get; private set; }

    public bool Muted { get; private set; }

    public static string GetBundleKey(string name)
    {
        return "sounds/" + name + ".unity3d";
    }

    /// <summary>
    /// 下载声音（已缓存的直接用），play为true时下载后播放
    /// </summary>
    public void AssetBundleDownload(string name, Action<string> callback = null, SoundType type = SoundType.Bgm, bool play = true)
    {
        // An empty name is ignored and its callback is never called.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        if (_cache.ContainsKey(name))
        {
            // A cached name, even a failed one, is handled at once with this call's type.
            Loaded(name, type, play, callback);
            return;
        }
        Loading loading;
        if (!_loading.TryGetValue(name, out loading))
        {
            string key = GetBundleKey(name);
            loading = new Loading { Name = name, Type = type, Request = new WWW(NativePath.GetRealResPath(key) + key) };
            _loading[name] = loading;
        }
        loading.Plays.Add(new KeyValuePair<Action<string>, bool>(callback, play));
        if (!_listening)
        {
            _listening = true;
            MySystemManager.Instance.UpdateSignal.Connect(OnUpdate);
        }
    }

    private void OnUpdate(params object[] args)
    {
        // Iterates over a copy so entries can be removed, and downloads started by callbacks wait
        // for the next update.
        foreach (Loading loading in new List<Loading>(_loading.Values))
        {
            if (!loading.Request.isDone)
            {
                continue;
            }
            _loading.Remove(loading.Name);
            if (string.IsNullOrEmpty(loading.Request.error))
            {
                _cache[loading.Name] = loading.Request.assetBundle;
            }
            else
            {
                myDebug.Log("MySoundManager: no sound " + loading.Name);
                _cache[loading.Name] = null;
            }
            loading.Request.Dispose();
            foreach (KeyValuePair<Action<string>, bool> play in loading.Plays)
            {
                // Each waiter uses its own play flag but the shared type: if Bgm was requested
                // first, a later Se request for the same name is also played as Bgm.
                Loaded(loading.Name, loading.Type, play.Value, play.Key);
            }
        }
        if (_loading.Count == 0 && _listening)
        {
            _listening = false;
            MySystemManager.Instance.UpdateSignal.Disconnect(OnUpdate);
        }
    }

    private void Loaded(string name, SoundType type, bool play, Action<string> callback)
    {
        if (play)
        {
            Play(name, type);
        }
        if (callback != null)
        {
            callback(name);
        }
    }

    private void Play(string name, SoundType type)
    {
        // Music replaces CurrentMusic even while muted; other sounds are recorded only when not
        // muted.
        if (type == SoundType.Bgm)
        {
            CurrentMusic = name;
        }
        else if (!Muted)
        {
            LastSound = name;
        }
    }

    public void StopMusic()
    {
        // Clearing it lets ClearCache unload that music's bundle.
        CurrentMusic = null;
    }

    public void MuteSound(bool mute)
    {
        Muted = mute;
    }

    /// <summary>
    /// 释放缓存的声音（正在播放的背景音乐除外）
    /// </summary>
    public void ClearCache()
    {
        // Iterates over a copy of the keys so entries can be removed; null entries from failed
        // downloads are dropped too, so those names can be downloaded again.
        foreach (string name in new List<string>(_cache.Keys))
        {
            if (name == CurrentMusic)
            {
                continue;
            }
            AssetBundle bundle = _cache[name];
            if (bundle != null)
            {
                // Unload(true) also unloads assets already loaded from the bundle.
                bundle.Unload(true);
            }
            _cache.Remove(name);
        }
    }
}
