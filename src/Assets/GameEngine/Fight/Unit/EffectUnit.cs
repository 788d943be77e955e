/*
 * Plays the effect's child particle systems and its first child bone animation, counts elapsed
 * time in Update while playing and not paused, and ends once Duration has passed and no Hold is
 * outstanding. End stops the parts and calls the end handler at most once. It then gives the
 * object back to UnitFactory or GameFactory if one of the setters marked it, and otherwise
 * deactivates it. A handler that calls Play again keeps the object alive, because End checks
 * _playing after the callback. With Duration at or below zero the timer never advances, so only
 * Stop or a Release with no holds left ends the effect.
 */
using UnityEngine;

/// <summary>
/// 战斗特效：播放自身的粒子和骨骼动画，Duration秒后结束（Duration不大于0时循环到Stop为止）。
/// 结束时回调；由UnitFactory或GameFactory创建的特效结束后交还工厂销毁，其他的（单位身上的）隐藏起来。
/// 特效上的飞行、范围伤害等行为在进行中时用Hold/Release保持特效不结束。
/// </summary>
public class EffectUnit : MonoBehaviour
{
    public delegate void EffectEndHandler(EffectUnit unit);

    public float Duration = 1f;

    [HideInInspector]
    public string ename;

    private int _dir = 1;
    private EffectEndHandler _endHandler;
    private float _time;
    private bool _playing;
    private bool _paused;
    private int _holds;

    private int _factoryId;
    private bool _fromUnitFactory;
    private bool _fromGameFactory;

    public int Dir
    {
        get { return _dir; }
        set
        {
            _dir = value;
            // Only -1 flips the effect, by a 180 degree turn about Y; any other value resets the
            // rotation, though _dir keeps the value as given.
            transform.localRotation = value == -1 ? Quaternion.Euler(new Vector3(0f, 180f, 0f)) : Quaternion.identity;
        }
    }

    public bool IsPlaying
    {
        get { return _playing; }
    }

    public bool IsPaused
    {
        get { return _paused; }
    }

    /// <summary>
    /// 由UnitFactory创建（结束后按编号交还）
    /// </summary>
    public void SetUnitFactory(int id)
    {
        _fromUnitFactory = true;
        _factoryId = id;
    }

    /// <summary>
    /// 由GameFactory创建（结束后交还）
    /// </summary>
    public void SetGameFactory()
    {
        _fromGameFactory = true;
    }

    public void Play()
    {
        Play(null);
    }

    public void Play(EffectEndHandler endHandler)
    {
        // Unity's overloaded comparison makes this true once the object has been destroyed, so
        // calls on a destroyed effect do nothing.
        if (this == null)
        {
            return;
        }
        // A handler from an earlier Play is replaced without being called.
        _endHandler = endHandler;
        _time = 0f;
        _paused = false;
        _playing = true;
        gameObject.SetActive(true);

        // Inactive children are included, and Stop before Play restarts each system from the
        // beginning rather than continuing.
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.Stop(true);
            ps.Play(true);
        }
        BoneAnimationUnit anim = GetComponentInChildren<BoneAnimationUnit>();
        if (anim != null)
        {
            anim.Play(0, null);
        }
    }

    public void Pause()
    {
        if (this == null || !_playing)
        {
            return;
        }
        // Only the timer and the bone animation pause; particle systems keep running.
        _paused = true;
        BoneAnimationUnit anim = GetComponentInChildren<BoneAnimationUnit>();
        if (anim != null)
        {
            anim.Pause();
        }
    }

    public void Resume()
    {
        if (this == null || !_playing)
        {
            return;
        }
        _paused = false;
        BoneAnimationUnit anim = GetComponentInChildren<BoneAnimationUnit>();
        if (anim != null)
        {
            anim.GoOn();
        }
    }

    /// <summary>
    /// 停止（不回调）
    /// </summary>
    public void Stop()
    {
        if (this == null)
        {
            return;
        }
        _paused = false;
        // Clearing the handler and the holds first means End runs no callback and outstanding
        // holds cannot keep the effect alive, but the object is still returned to its factory or
        // hidden.
        _endHandler = null;
        _holds = 0;
        End();
    }

    /// <summary>
    /// 清除粒子和计时
    /// </summary>
    public void Clear()
    {
        if (this == null)
        {
            return;
        }
        // Resets the timer without touching _playing, so a playing effect starts counting its
        // Duration again from zero.
        _time = 0f;
        StopParts();
    }

    public void Hold()
    {
        _holds++;
    }

    public void Release()
    {
        if (_holds > 0)
        {
            _holds--;
        }
        // Example: Duration 1 and one hold at 1.3 seconds; Update skipped End because of the hold,
        // so this Release drops holds to 0, sees 1.3 >= 1 and ends the effect.
        if (_holds == 0 && _playing && (Duration <= 0f || _time >= Duration))
        {
            End();
        }
    }

    private void StopParts()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.Stop(true);
        }
        BoneAnimationUnit anim = GetComponentInChildren<BoneAnimationUnit>();
        if (anim != null)
        {
            anim.Stop();
        }
    }

    void Update()
    {
        // A Duration at or below zero makes the effect loop: time is never added here.
        if (!_playing || _paused || Duration <= 0f)
        {
            return;
        }
        _time += Time.deltaTime;
        if (_time >= Duration && _holds == 0)
        {
            End();
        }
    }

    private void End()
    {
        // A second End, such as Stop on an effect that already ended, skips the callback but still
        // runs the return-or-hide branch below.
        bool wasPlaying = _playing;
        _playing = false;
        StopParts();
        EffectEndHandler handler = _endHandler;
        _endHandler = null;
        if (wasPlaying && handler != null)
        {
            handler(this);
        }
        // The handler may have called Play, which sets _playing again; the object must then stay
        // as it is.
        if (_playing)
        {
            return;
        }
        if (_fromUnitFactory)
        {
            UnitFactory.Instance.DestroyUnitAnim(gameObject, _factoryId);
        }
        else if (_fromGameFactory)
        {
            GameFactory.Instance.DestroyBattleItem(gameObject);
        }
        else if (this != null)
        {
            gameObject.SetActive(false);
        }
    }
}
