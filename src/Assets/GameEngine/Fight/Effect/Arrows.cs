/*
 * A projectile that flies from the attacker's fire position toward a point 50 units above the
 * target, following the target while it is alive. ShowArrows sets up the flight and activates the
 * object. Update moves it each frame unless it is paused. On arrival it applies the skill to a
 * target that is still alive, calls the end callback and destroys itself through GameFactory.
 * clear destroys it early without applying the skill or calling the callback.
 */
using System;
using UnityEngine;

/// <summary>
/// 飞向目标的箭矢（远程普通攻击和弓箭技能）：命中时结算技能，飞行中可随大招暂停，目标阵亡时清除
/// </summary>
public class Arrows : MonoBehaviour
{
    public float Speed = 1200f;

    /// <summary>
    /// 目标的编号（目标阵亡时用来清除飞行中的箭矢）
    /// </summary>
    [HideInInspector]
    public int id;
    [HideInInspector]
    public int ArrowType;

    private Hero _attacker;
    private Hero _target;
    private SkillLvConfigInfo _skill;
    private Action<Arrows> _onEnd;
    private Vector3 _from;
    private Vector3 _to;
    private float _time;
    private float _duration;
    private bool _flying;
    private bool _paused;

    public void ShowArrows(Hero attacker, Hero target, SkillLvConfigInfo skill, Action<Arrows> onEnd, int type)
    {
        _attacker = attacker;
        _target = target;
        _skill = skill;
        _onEnd = onEnd;
        ArrowType = type;
        id = target.id;

        _from = attacker.GetFirPos();
        _to = target.DefaultPosition + new Vector3(0f, 50f, 0f);
        transform.localPosition = _from;
        Vector3 delta = _to - _from;
        // Atan2 gives the heading in radians, which is converted to degrees for the z rotation;
        // for example, a delta of (100, 100) gives 45.
        float angle = (float)(Math.Atan2(delta.y, delta.x) * 180.0 / Math.PI);
        transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, angle));

        // Flight time is distance divided by speed, with speed floored at 1 and time at 0.05 s:
        // 600 units at a speed of 1200 take 0.5 s.
        _duration = Mathf.Max(0.05f, Vector3.Distance(_from, _to) / Mathf.Max(1f, Speed));
        _time = 0f;
        _paused = false;
        _flying = true;
        gameObject.SetActive(true);
    }

    public void Pause(bool pause)
    {
        // Unity treats a destroyed component as equal to null, so a call on an arrow that is
        // already destroyed does nothing.
        if (this == null)
        {
            return;
        }
        _paused = pause;
    }

    /// <summary>
    /// 清除（不结算）
    /// </summary>
    public void clear()
    {
        if (this == null || !_flying)
        {
            return;
        }
        _flying = false;
        GameFactory.Instance.DestroyBattleItem(gameObject);
    }

    void Update()
    {
        if (!_flying || _paused)
        {
            return;
        }
        _time += Time.deltaTime;
        if (_target != null && !_target.IsDy)
        {
            _to = _target.DefaultPosition + new Vector3(0f, 50f, 0f);
        }
        float rate = Mathf.Clamp01(_time / _duration);
        transform.localPosition = Vector3.Lerp(_from, _to, rate);
        if (rate < 1f)
        {
            return;
        }

        _flying = false;
        if (_attacker != null && _target != null && !_target.IsDy)
        {
            mySingleton<MyBattleManager>.Instance.ApplySkill(_attacker, _target, _skill, _skill.effects);
        }
        if (_onEnd != null)
        {
            _onEnd(this);
        }
        GameFactory.Instance.DestroyBattleItem(gameObject);
    }
}
