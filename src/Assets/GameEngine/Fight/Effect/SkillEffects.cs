/*
 * Behaviours attached to a skill effect object that deliver a skill's hits over time.
 * BattleSkillEffect holds the nearest EffectUnit found up the hierarchy while it runs and follows
 * that unit's pause flag. It gets targets from MySkillManager and applies hits through
 * MyBattleManager, and Finish calls the end handler and releases the effect. RepeatSkillEffect
 * turns this into a timed series of ticks, which the rotating, arrow rain and catapult effects
 * fill in, while Shockwave moves across the screen and hits targets as it passes them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 技能特效上的行为的基类：在进行中保持特效，特效暂停时一起暂停，结束时回调并放开特效
/// </summary>
public abstract class BattleSkillEffect : MonoBehaviour
{
    protected Hero _attacker;
    protected SkillLvConfigInfo _skill;
    private EffectUnit _effect;
    private EffectUnit.EffectEndHandler _handler;
    private bool _running;

    protected bool Running
    {
        get { return _running; }
    }

    /// <summary>
    /// Each subclass's Show method must call this, directly or through BeginRepeat, because Running
    /// stays false and Update does nothing until then.
    /// </summary>
    protected void Begin(Hero attacker, SkillLvConfigInfo skill, EffectUnit.EffectEndHandler handler)
    {
        _attacker = attacker;
        _skill = skill;
        _handler = handler;
        _effect = FindEffect();
        if (_effect != null)
        {
            _effect.Hold();
        }
        _running = true;
    }

    /// <summary>
    /// The Running guard turns later calls into no-ops, so the handler fires and the effect is
    /// released once per Begin.
    /// </summary>
    protected void Finish()
    {
        if (!_running)
        {
            return;
        }
        _running = false;
        if (_handler != null)
        {
            _handler(_effect);
        }
        if (_effect != null)
        {
            _effect.Release();
        }
    }

    /// <summary>
    /// Starts at this object and walks up through its parents, returning the first EffectUnit it
    /// finds, or null if there is none.
    /// </summary>
    private EffectUnit FindEffect()
    {
        Transform t = transform;
        while (t != null)
        {
            EffectUnit effect = t.GetComponent<EffectUnit>();
            if (effect != null)
            {
                return effect;
            }
            t = t.parent;
        }
        return null;
    }

    /// <summary>
    /// 特效被暂停（大招时）或施放者已不在时不推进
    /// </summary>
    protected bool Paused
    {
        // When no EffectUnit was found, the behaviour is never treated as paused.
        get { return _effect != null && _effect.IsPaused; }
    }

    /// <summary>
    /// 施放者当前攻击的阵营（被魅惑时反过来）
    /// </summary>
    protected static int CurrentGroup(Hero hero)
    {
        int group = hero.group;
        if (hero.IsCharm())
        {
            // A charmed hero's group is swapped, with Left becoming Right and any other value
            // becoming Left, so skills aimed at enemies land on the hero's own side.
            group = group == (int)BattleGroup.Left ? (int)BattleGroup.Right : (int)BattleGroup.Left;
        }
        return group;
    }

    protected List<Hero> FindTargets()
    {
        List<Hero> list = new List<Hero>();
        if (_attacker == null || _skill == null)
        {
            return list;
        }
        foreach (Hero hero in mySingleton<MySkillManager>.Instance.FindSkillTarget(_attacker, _skill.id, CurrentGroup(_attacker)))
        {
            list.Add(hero);
        }
        return list;
    }

    protected void Hit(Hero target)
    {
        if (_attacker != null && target != null && !target.IsDy)
        {
            mySingleton<MyBattleManager>.Instance.ApplySkill(_attacker, target, _skill, _skill.effects);
        }
    }

    protected float Interval
    {
        // attack_interval is in milliseconds, so 500 becomes 0.5 s; a value of zero or less falls
        // back to 0.3 s.
        get { return _skill.config.attack_interval > 0 ? _skill.config.attack_interval * 0.001f : 0.3f; }
    }

    protected int Times
    {
        // There is always at least one tick, even when att_times is zero or negative.
        get { return Mathf.Max(1, _skill.config.att_times); }
    }
}

/// <summary>
/// 按间隔多次对技能目标结算的特效
/// </summary>
public abstract class RepeatSkillEffect : BattleSkillEffect
{
    private float _timer;
    private int _done;
    private float _firstDelay;

    protected void BeginRepeat(Hero attacker, SkillLvConfigInfo skill, EffectUnit.EffectEndHandler handler, float firstDelay)
    {
        Begin(attacker, skill, handler);
        _timer = 0f;
        _done = 0;
        _firstDelay = firstDelay;
    }

    protected abstract void OnTick();

    void Update()
    {
        if (!Running || Paused)
        {
            return;
        }
        if (_attacker == null)
        {
            Finish();
            return;
        }
        _timer += Time.deltaTime;
        // Tick k is due once the timer reaches firstDelay + k * Interval. With a delay of 0, an
        // interval of 0.5 and 3 times, ticks fall at 0, 0.5 and 1.0 s, followed by Finish. Only
        // one tick runs per frame, so a long frame delays the later ticks instead of firing
        // several at once.
        float next = _firstDelay + _done * Interval;
        if (_timer < next)
        {
            return;
        }
        OnTick();
        _done++;
        if (_done >= Times)
        {
            Finish();
        }
    }
}

/// <summary>
/// 震荡波：从施放者向前推进，经过的每个目标受到一次技能
/// </summary>
public class Shockwave : BattleSkillEffect
{
    public float Speed = 800f;

    private float _x;
    private int _dir;
    private readonly List<Hero> _targets = new List<Hero>();

    public void ShowWave(Hero hero, SkillLvConfigInfo skill, EffectUnit.EffectEndHandler handler)
    {
        Begin(hero, skill, handler);
        _dir = hero.Dir == -1 ? -1 : 1;
        _x = hero.DefaultPosition.x;
        transform.localPosition = new Vector3(_x, hero.DefaultPosition.y, transform.localPosition.z);
        _targets.Clear();
        // Targets are captured once, here; units that come into range later are not hit.
        _targets.AddRange(FindTargets());
    }

    void Update()
    {
        if (!Running || Paused)
        {
            return;
        }
        _x += _dir * Speed * Time.deltaTime;
        Vector3 position = transform.localPosition;
        position.x = _x;
        transform.localPosition = position;

        // The loop runs backwards so that RemoveAt does not skip an entry. A dead or missing
        // target is dropped without a hit, and each living target is hit once when the wave's x
        // reaches or passes its x.
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            Hero target = _targets[i];
            if (target == null || target.IsDy)
            {
                _targets.RemoveAt(i);
                continue;
            }
            float x = target.DefaultPosition.x;
            if (_dir > 0 ? x <= _x : x >= _x)
            {
                _targets.RemoveAt(i);
                Hit(target);
            }
        }

        // The wave ends when every captured target has been passed or dropped, or when it is 100
        // units beyond the half screen width.
        if (_targets.Count == 0 || Mathf.Abs(_x) > MyBattleManager.ScreenHalfWidth + 100f)
        {
            Finish();
        }
    }
}

/// <summary>
/// 旋转：跟随施放者，每隔attack_interval对攻击距离内的目标结算一次，共att_times次
/// </summary>
public class ClockedEffect : RepeatSkillEffect
{
    public void ShowClocked(Hero hero, SkillLvConfigInfo skill, EffectUnit.EffectEndHandler handler)
    {
        BeginRepeat(hero, skill, handler, 0f);
    }

    protected override void OnTick()
    {
        float range = _skill.config.att_area_region;
        foreach (Hero target in FindTargets())
        {
            // Only horizontal distance is compared, and a range of zero or less hits every target
            // that FindTargets returns.
            if (range <= 0f || Mathf.Abs(target.DefaultPosition.x - _attacker.DefaultPosition.x) <= range)
            {
                Hit(target);
            }
        }
    }
}

/// <summary>
/// 箭雨：落在目标处，每隔attack_interval对技能目标结算一次，共att_times次
/// </summary>
public class ArrowsEffect : RepeatSkillEffect
{
    public void ShowArrows(Hero hero, Hero target, SkillLvConfigInfo skill, EffectUnit.EffectEndHandler handler)
    {
        transform.localPosition = new Vector3(target.DefaultPosition.x, 0f, transform.localPosition.z);
        // _skill is set before BeginRepeat because Interval, which is passed as the first delay,
        // reads _skill.config; as a result, the first volley lands one interval after the start.
        _skill = skill;
        BeginRepeat(hero, skill, handler, Interval);
    }

    protected override void OnTick()
    {
        foreach (Hero target in FindTargets())
        {
            Hit(target);
        }
    }
}

/// <summary>
/// 投石：石块飞行FlyTime秒后落在技能目标上，共att_times轮
/// </summary>
public class CatapultEffect : RepeatSkillEffect
{
    public float FlyTime = 0.6f;

    private List<Hero> _casters;

    public void ShowCatapult(Hero hero, List<Hero> casters, SkillLvConfigInfo skill, EffectUnit.EffectEndHandler handler)
    {
        _casters = casters;
        // The first volley lands after FlyTime, and later volleys follow one Interval apart.
        BeginRepeat(hero, skill, handler, FlyTime);
    }

    protected override void OnTick()
    {
        foreach (Hero target in FindTargets())
        {
            if (_casters == null || !_casters.Contains(target))
            {
                Hit(target);
            }
        }
    }
}

/// <summary>
/// 全屏技能特效的标记（伤害由BattleSceneObject按技能效果结算）
/// </summary>
public class AoEEffect : MonoBehaviour
{
}
