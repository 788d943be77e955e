/*
 * Runs named animation clips on its own timeline. Play picks a clip from the configured Clips list
 * or from a cached default. Update advances the clip's time by frame time multiplied by the play
 * speed and sends a UserTriggerEvent to every attached receiver when a trigger time is crossed. At
 * the end of a non-looping clip it calls the stored callback and returns to idle, except for
 * death, which stays finished. Each Play creates a new ClipState, and every step checks that its
 * state is still current, so a receiver or callback can start another clip partway through an
 * update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;

/// <summary>
/// 接收骨骼动画的用户触发事件（攻击命中点"hit"、音效点"sound"）
/// </summary>
public interface IAnimationReceiver
{
    void ReceiveMessage(UserTriggerEvent trigger);
}

/// <summary>
/// 动画片段中的一个用户触发点
/// </summary>
[Serializable]
public class BoneAnimationTrigger
{
    public float time;
    public string tag;
}

/// <summary>
/// 一个动画片段：名字、长度（秒）、是否循环和触发点
/// </summary>
[Serializable]
public class BoneAnimationClip
{
    public string name;
    public float length = 1f;
    public bool loop;
    public List<BoneAnimationTrigger> triggers = new List<BoneAnimationTrigger>();
}

/// <summary>
/// 骨骼动画单位：在SmoothMoves.BoneAnimation上按名字播放片段，片段结束时回调，
/// 经过触发点时通知接收者。片段表由预制体的Clips给出，没有给出的片段按名字使用默认：
/// idle/run循环，hit、death、victory播放一次，skill*和bigattack在开头有"sound"、中间有"hit"。
/// </summary>
public class BoneAnimationUnit : MonoBehaviour
{
    public const string IdleClip = "idle";
    public const string DeathClip = "death";

    /// <summary>
    /// 按序号播放时的默认片段顺序
    /// </summary>
    public static readonly string[] DefaultClipNames = { "idle", "skill1", "skill2", "bigattack", "victory", "hit", "run", "skill3" };

    public List<BoneAnimationClip> Clips = new List<BoneAnimationClip>();

    [HideInInspector]
    public float currentSpeed = 1f;

    public class ClipState
    {
        public string name;
        public BoneAnimationClip clip;
        public float time;
        public bool finished;
    }

    private readonly List<IAnimationReceiver> _receivers = new List<IAnimationReceiver>();
    private readonly Dictionary<string, BoneAnimationClip> _defaults = new Dictionary<string, BoneAnimationClip>();
    private BoneAnimation _boneAnim;
    private ClipState _current;
    private Action<float> _callback;
    private float _callbackValue;
    private float _playSpeed = 1f;
    private bool _paused;

    public BoneAnimation boneAnim
    {
        // Gets the BoneAnimation on this object, adding one if it is missing, and caches it.
        get
        {
            if (_boneAnim == null)
            {
                _boneAnim = GetComponent<BoneAnimation>();
                if (_boneAnim == null)
                {
                    _boneAnim = gameObject.AddComponent<BoneAnimation>();
                }
            }
            return _boneAnim;
        }
    }

    public ClipState CurrentState
    {
        get { return _current; }
    }

    void Awake()
    {
        // Adds a MeshRenderer when the object has no renderer of any kind.
        if (GetComponent<Renderer>() == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }
        _boneAnim = boneAnim;
    }

    public void AttachReceiver(IAnimationReceiver receiver)
    {
        // Null and duplicate receivers are ignored, so each receiver gets each trigger once.
        if (receiver != null && !_receivers.Contains(receiver))
        {
            _receivers.Add(receiver);
        }
    }

    #region 播放
    /// <summary>
    /// 播放片段；null为待机
    /// </summary>
    public void Play(string clipName)
    {
        Play(clipName, null, 0f);
    }

    public void Play(string clipName, Action<float> callback)
    {
        Play(clipName, callback, 0f);
    }

    /// <summary>
    /// 播放片段，结束时以callbackValue调用callback
    /// </summary>
    public void Play(string clipName, Action<float> callback, float callbackValue)
    {
        if (string.IsNullOrEmpty(clipName))
        {
            clipName = IdleClip;
        }
        _current = new ClipState { name = clipName, clip = GetClip(clipName), time = 0f };
        // Any earlier callback is dropped without being called, and the play speed resets to
        // currentSpeed.
        _callback = callback;
        _callbackValue = callbackValue;
        _paused = false;
        _playSpeed = currentSpeed;
    }

    /// <summary>
    /// 按序号播放片段，返回片段名
    /// </summary>
    public string Play(int index, Action<float> callback)
    {
        string clipName;
        if (Clips != null && Clips.Count > 0)
        {
            // The absolute index wraps around the list; with the eight default names, index 9
            // plays skill1.
            clipName = Clips[Mathf.Abs(index) % Clips.Count].name;
        }
        else
        {
            clipName = DefaultClipNames[Mathf.Abs(index) % DefaultClipNames.Length];
        }
        Play(clipName, callback, 0f);
        return clipName;
    }

    public void Pause()
    {
        _paused = true;
    }

    /// <summary>
    /// 继续播放（按currentSpeed的速度）
    /// </summary>
    public void GoOn()
    {
        _paused = false;
        _playSpeed = currentSpeed;
    }

    public void Stop()
    {
        // Clears the clip and the callback without calling it, so Update does nothing until the
        // next Play.
        _current = null;
        _callback = null;
        _paused = false;
    }

    public void PlaySpeed(float speed)
    {
        // The new speed lasts only until the next Play or GoOn, since both reset it to
        // currentSpeed.
        _playSpeed = speed;
    }

    public bool IsPlaying(string clipName)
    {
        return _current != null && !_current.finished && _current.name == clipName;
    }
    #endregion

    void Update()
    {
        if (_current == null || _current.finished || _paused)
        {
            return;
        }
        ClipState state = _current;
        BoneAnimationClip clip = state.clip;
        // The length is floored at 0.01 s so that a zero-length clip cannot spin forever in the
        // while loop below.
        float length = Mathf.Max(0.01f, clip.length);
        float previous = state.time;
        float now = previous + Time.deltaTime * _playSpeed;
        // A zero or negative speed, or a zero frame time, leaves the clip where it is.
        if (now <= previous)
        {
            return;
        }

        if (clip.loop)
        {
            // One frame can cross the end of the clip more than once. For example, with length 1,
            // time 0.9 and a step of 0.3, the triggers in (0.9, 1] fire, the time wraps to 0.2,
            // and then the triggers from 0 to 0.2 fire, including one at exactly 0.
            while (now >= length)
            {
                FireTriggers(state, previous, length);
                if (_current != state)
                {
                    return;
                }
                now -= length;
                previous = 0f;
            }
            FireTriggers(state, previous, now);
            if (_current == state)
            {
                state.time = now;
            }
            return;
        }

        // The time is clamped to the clip end, so triggers beyond it never fire and the clip ends
        // on its last frame.
        float end = Mathf.Min(now, length);
        FireTriggers(state, previous, end);
        if (_current != state)
        {
            return;
        }
        state.time = end;
        if (now >= length)
        {
            Finish(state);
        }
    }

    private void FireTriggers(ClipState state, float from, float to)
    {
        if (state.clip.triggers == null)
        {
            return;
        }
        // Both lists are copied with ToArray so that receivers can be attached, or triggers
        // changed, while events are being sent.
        foreach (BoneAnimationTrigger trigger in state.clip.triggers.ToArray())
        {
            // The window is (from, to], and a trigger at time 0 is also included whenever the
            // window starts at 0, so it fires at the start of a play and on every loop.
            bool inside = trigger.time > from && trigger.time <= to || from == 0f && trigger.time == 0f;
            if (!inside)
            {
                continue;
            }
            UserTriggerEvent e = new UserTriggerEvent { tag = trigger.tag, animationName = state.name };
            foreach (IAnimationReceiver receiver in _receivers.ToArray())
            {
                receiver.ReceiveMessage(e);
            }
            if (_current != state)
            {
                return;
            }
        }
    }

    private void Finish(ClipState state)
    {
        Action<float> callback = _callback;
        float value = _callbackValue;
        // The callback is cleared before it runs, so if it calls Play, the new callback it
        // installs is kept.
        _callback = null;
        if (callback != null)
        {
            callback(value);
        }
        if (_current != state)
        {
            return;
        }
        // Death stays at its final time with finished set, so IsPlaying returns false and Update
        // skips it; every other clip falls back to idle.
        if (state.name == DeathClip)
        {
            state.finished = true;
        }
        else
        {
            Play(null);
        }
    }

    private BoneAnimationClip GetClip(string clipName)
    {
        if (Clips != null)
        {
            // A configured clip takes priority over a default, and when names repeat the first one
            // in the list is used; defaults are built once per name and then cached.
            foreach (BoneAnimationClip clip in Clips)
            {
                if (clip != null && clip.name == clipName)
                {
                    return clip;
                }
            }
        }
        BoneAnimationClip result;
        if (!_defaults.TryGetValue(clipName, out result))
        {
            result = CreateDefaultClip(clipName);
            _defaults[clipName] = result;
        }
        return result;
    }

    /// <summary>
    /// 没有配置的片段的默认长度和触发点
    /// </summary>
    public static BoneAnimationClip CreateDefaultClip(string clipName)
    {
        BoneAnimationClip clip = new BoneAnimationClip { name = clipName };
        switch (clipName)
        {
            case "idle":
                clip.length = 1f;
                clip.loop = true;
                break;
            case "run":
                clip.length = 0.6f;
                clip.loop = true;
                break;
            case "hit":
                clip.length = 0.4f;
                break;
            case "death":
                clip.length = 1f;
                break;
            case "victory":
                clip.length = 1.2f;
                break;
            case "bigattack":
                clip.length = 1.5f;
                clip.triggers.Add(new BoneAnimationTrigger { time = 0.1f, tag = "sound" });
                clip.triggers.Add(new BoneAnimationTrigger { time = 0.8f, tag = "hit" });
                break;
            // Any other name lasts 1 s without looping, and it gets a sound trigger at 0.1 s and a
            // hit at 0.5 s only if it starts with "skill", as skill2 does.
            default:
                clip.length = 1f;
                if (clipName.StartsWith("skill"))
                {
                    clip.triggers.Add(new BoneAnimationTrigger { time = 0.1f, tag = "sound" });
                    clip.triggers.Add(new BoneAnimationTrigger { time = 0.5f, tag = "hit" });
                }
                break;
        }
        return clip;
    }
}
