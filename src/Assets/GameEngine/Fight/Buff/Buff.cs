/*
 * Defines the states a unit can carry and two IBuff implementations. SetBuff adds the state to the
 * target's buffState and applies its effect at once. Update, called with each frame's delta in
 * seconds, deals or heals each tick and counts down the remaining time. Remove undoes the effect
 * and takes the buff out of the target's buffState and buffList; it restores a shared effect only
 * when no other buff of that kind is left. HaloBuff wraps a Buff marked Permanent, so it has no
 * countdown and ends only through Remove or the target's death.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 单位身上的状态（EffectConfigInfo.state）
/// </summary>
public enum State
{
    None = 0,
    Yun = 1,            //晕眩
    Dizzy = 2,          //眩晕
    Frost = 3,          //冰冻
    Stone = 4,          //石化
    Silence = 5,        //沉默
    Charm = 6,          //魅惑
    Dis = 7,            //隐身
    BoZhang = 8,        //脆弱：致命伤害后剩1滴血
    BloodPoint = 9,     //护盾（虚拟血量）
    Dodge = 10,         //闪避物理攻击
    God = 11,           //无敌
    Heal = 12,          //受到的伤害变为治疗
    Fanji = 13,         //反击
    Slow = 14,          //减速（value为速度百分比）
    Poison = 15,        //中毒（持续伤害）
    Firing = 16,        //灼烧（持续伤害）
    Bleed = 17,         //流血（持续伤害）
    StealAtt = 18,      //提升物理攻击（value为万分比）
    Repel = 19,         //击退（value为距离）
    AttFly = 20,        //击飞（time为时间，value为高度）
    AttMove = 21,       //施放者位移（value为距离）
    Recovery = 22,      //持续回血
    Clone = 23,         //分身
    AttrUp = 24,        //属性提升（param为属性：1物攻 2法攻 3物防 4法防，value为百分比）
}

/// <summary>
/// The shown code's order is SetBuff once, then Update every frame, and Remove to end it early.
/// </summary>
public interface IBuff
{
    void SetBuff(Hero target, Hero caster, EffectConfigInfo effect, int icon);
    void Remove();
    void Update(float deltaTime);
}

/// <summary>
/// 一个状态：施加时改变目标，持续time毫秒后恢复；持续伤害和回血按param毫秒（默认1秒）一跳
/// </summary>
public class Buff : IBuff
{
    /// <summary>
    /// Copied from effect.state in SetBuff, and used as the entry added to and removed from the
    /// target's buffState.
    /// </summary>
    public int Bstate;
    public int Icon;
    /// <summary>
    /// Skips the countdown in Update, so the buff ends only through Remove or the target's death.
    /// </summary>
    public bool Permanent;

    protected Hero _target;
    protected Hero _caster;
    protected EffectConfigInfo _effect;

    /// <summary>
    /// Seconds left, from effect.time in milliseconds: 3000 gives 3.
    /// </summary>
    private float _remainTime;
    /// <summary>
    /// Seconds between damage or heal ticks: param 500 gives 0.5, and param 0 or below gives 1.
    /// </summary>
    private float _tickTime;
    private float _tickTimer;
    /// <summary>
    /// Damage or heal per tick, fixed once in Apply and not recomputed when stats change later.
    /// </summary>
    private int _amount;
    /// <summary>
    /// The exact amount AttrUp added, so RestoreAttr takes back that amount and rounding cannot
    /// drift.
    /// </summary>
    private int _attrChange;
    /// <summary>
    /// Set once the buff has ended or never started, so Update and Remove do nothing after it.
    /// </summary>
    private bool _removed;

    public EffectConfigInfo Effect
    {
        get { return _effect; }
    }

    public void SetBuff(Hero target, Hero caster, EffectConfigInfo effect, int icon)
    {
        _target = target;
        // With no caster the target counts as its own caster, so DotAmount always has a hero to
        // read attack from.
        _caster = caster != null ? caster : target;
        _effect = effect;
        Icon = icon;
        Bstate = effect.state;
        _remainTime = effect.time * 0.001f;
        _tickTime = effect.param > 0 ? effect.param * 0.001f : 1f;
        _tickTimer = 0f;
        _removed = false;

        // Nothing is applied to a missing or dead target and buffState is untouched, so the later
        // Remove returns at its first check.
        if (target == null || target.IsDy)
        {
            _removed = true;
            return;
        }
        // Added before Apply; the Contains checks in Remove rely on buffState to tell whether
        // another buff of the same kind is still present.
        target.buffState.Add(Bstate);
        Apply();
    }

    private void Apply()
    {
        HeroFightInfo info = _target.heroFightInfo;
        switch ((State)Bstate)
        {
            case State.Yun:
            case State.Dizzy:
                _target.SetYun();
                break;
            case State.Silence:
                _target.SetSilence();
                break;
            case State.Charm:
                _target.SetCharm();
                break;
            case State.Frost:
                _target.StopAction();
                _target.SetSubSpeed(0f);
                break;
            case State.Stone:
                _target.StopAction();
                _target.SetStone();
                break;
            case State.Slow:
                // value is a percentage: 30 gives 0.3, and 0 or below gives 0.5.
                _target.SetSubSpeed(_effect.value > 0 ? _effect.value / 100f : 0.5f);
                break;
            case State.Poison:
                _amount = DotAmount();
                _target.SetPoison();
                break;
            case State.Firing:
                _amount = DotAmount();
                _target.SetFiring();
                break;
            case State.Bleed:
                _amount = DotAmount();
                _target.SetBleed();
                break;
            case State.Dis:
                _target.SetDisappear();
                break;
            case State.BloodPoint:
                // Shield is add plus value percent of max HP in integer maths: add 100, hpMax
                // 2000, value 10 gives 100 + 200 = 300.
                _target.SetDummyHp(_effect.add + info.hpMax * _effect.value / 100);
                // Registered here and taken out again in Remove.
                _target.damageBuffList.Add(this);
                break;
            case State.StealAtt:
                _target.StealAttPhy(_effect.value);
                break;
            case State.Repel:
                _target.SetRepel(_effect.value);
                break;
            case State.AttFly:
                _target.SetAttFly(_effect.time, _effect.value > 0 ? _effect.value : 100);
                // Zero time left means the next Update removes the buff, so the state stays in
                // buffState for about one frame.
                _remainTime = 0f;
                break;
            case State.AttMove:
                _target.AttMove(_effect.value, _effect.time * 0.001f);
                _remainTime = 0f;
                break;
            case State.Recovery:
                _amount = _effect.add + info.hpMax * _effect.value / 100;
                break;
            case State.Clone:
                // A clone is made only when cloneType is 0 and unitRoot is set; otherwise the buff
                // does nothing.
                if (_target.cloneType == 0 && _target.unitRoot != null)
                {
                    _target.unitRoot.CloneUnit(_target);
                }
                break;
            case State.AttrUp:
                _attrChange = ChangeAttr(info.heroData, _effect.param, _effect.value);
                break;
        }
    }

    /// <summary>
    /// The caster's higher attack, scaled by value percent plus add, with a floor of 1: add 20,
    /// attack 350, value 40 gives 20 + 140 = 160; add 0 and value 0 give 1.
    /// </summary>
    private int DotAmount()
    {
        proto.p_hero data = _caster.heroFightInfo.heroData;
        int attack = Mathf.Max(data.phy_att, data.mag_att);
        return Mathf.Max(1, _effect.add + attack * _effect.value / 100);
    }

    /// <summary>
    /// 按百分比改变一项属性，返回改变量（恢复时减回）
    /// </summary>
    private static int ChangeAttr(proto.p_hero data, int attr, int percent)
    {
        // Integer division truncates: phy_att 255 at 10 percent gives a change of 25 and 280. A
        // negative percent lowers the stat, and an unknown attr changes nothing and returns 0.
        int change;
        switch (attr)
        {
            case 1:
                change = data.phy_att * percent / 100;
                data.phy_att += change;
                return change;
            case 2:
                change = data.mag_att * percent / 100;
                data.mag_att += change;
                return change;
            case 3:
                change = data.phy_def * percent / 100;
                data.phy_def += change;
                return change;
            case 4:
                change = data.mag_def * percent / 100;
                data.mag_def += change;
                return change;
        }
        return 0;
    }

    private static void RestoreAttr(proto.p_hero data, int attr, int change)
    {
        switch (attr)
        {
            case 1:
                data.phy_att -= change;
                break;
            case 2:
                data.mag_att -= change;
                break;
            case 3:
                data.phy_def -= change;
                break;
            case 4:
                data.mag_def -= change;
                break;
        }
    }

    public void Update(float deltaTime)
    {
        if (_removed)
        {
            return;
        }
        // Death ends the buff even when it is Permanent.
        if (_target == null || _target.IsDy)
        {
            Remove();
            return;
        }

        switch ((State)Bstate)
        {
            case State.Poison:
            case State.Firing:
            case State.Bleed:
            case State.Recovery:
                // The loop catches up when a frame is longer than the interval: with a tick of 0.5
                // s and a delta of 1.2 s, two ticks fire and 0.2 s carries over.
                _tickTimer += deltaTime;
                while (_tickTimer >= _tickTime && !_removed)
                {
                    _tickTimer -= _tickTime;
                    Tick();
                }
                break;
        }

        // A buff removed while ticking must not count down again.
        if (Permanent || _removed)
        {
            return;
        }
        // Ticks run before the countdown, so with time 3000 and param 1000 the tick that falls in
        // the expiry frame still lands.
        _remainTime -= deltaTime;
        if (_remainTime <= 0f)
        {
            Remove();
        }
    }

    private void Tick()
    {
        // Ticks are skipped for a dead target; the next Update removes the buff.
        if (_target == null || _target.IsDy)
        {
            return;
        }
        if ((State)Bstate == State.Recovery)
        {
            _target.RecoveryHp(_amount);
        }
        else
        {
            Hero attacker = _caster != null ? _caster : _target;
            _target.ReceiveDamage(_amount, attacker);
        }
    }

    public void Remove()
    {
        if (_removed)
        {
            return;
        }
        // Set first, so calling Remove again, including through buffList, returns at once.
        _removed = true;
        if (_target == null)
        {
            return;
        }

        // The state is removed before the checks below, so the Contains calls see only the other
        // buffs on the target.
        _target.buffState.Remove(Bstate);
        _target.buffList.Remove(this);

        switch ((State)Bstate)
        {
            case State.Yun:
            case State.Dizzy:
                // Yun and Dizzy share one stun, which is undone only when neither is left.
                if (!_target.buffState.Contains((int)State.Yun) && !_target.buffState.Contains((int)State.Dizzy))
                {
                    _target.ReSetYun();
                }
                break;
            case State.Silence:
                if (!_target.buffState.Contains(Bstate))
                {
                    _target.ReSetSilence();
                }
                break;
            case State.Charm:
                if (!_target.buffState.Contains(Bstate))
                {
                    _target.ResetCharm();
                }
                break;
            case State.Frost:
            case State.Slow:
                // Frost and Slow both set the speed, which is reset only when neither is left.
                if (!_target.buffState.Contains((int)State.Frost) && !_target.buffState.Contains((int)State.Slow))
                {
                    _target.ReSetSubSpeed();
                }
                break;
            case State.Stone:
                // Stone, the damage-over-time states, Dis and StealAtt are reset without checking
                // for other buffs of the same state.
                _target.ReSetStone();
                break;
            case State.Poison:
            case State.Firing:
            case State.Bleed:
                _target.ReSetState();
                break;
            case State.Dis:
                _target.ReSetDisappear();
                break;
            case State.BloodPoint:
                _target.damageBuffList.Remove(this);
                _target.ReSetDummyHp();
                break;
            case State.StealAtt:
                _target.ResetStealAtt();
                break;
            case State.AttrUp:
                // Subtracts the recorded change from the target's heroData.
                RestoreAttr(_target.heroFightInfo.heroData, _effect.param, _attrChange);
                break;
        }
    }
}

/// <summary>
/// 光环：光环技能的第一个效果一直作用在目标上，直到施放者阵亡时移除
/// </summary>
public class HaloBuff : IBuff
{
    /// <summary>
    /// Null until a SetBuff with a real state, and again after Remove.
    /// </summary>
    private Buff _buff;

    public HaloBuff()
    {
    }

    public void SetBuff(Hero target, Hero caster, EffectConfigInfo effect, int icon)
    {
        // A missing effect or a state of 0 or below leaves no inner buff, so Update and Remove do
        // nothing.
        if (effect == null || effect.state <= 0)
        {
            return;
        }
        _buff = new Buff();
        // Permanent turns off the countdown, so the halo lasts until Remove or the target's death.
        _buff.Permanent = true;
        _buff.SetBuff(target, caster, effect, icon);
    }

    public void Remove()
    {
        if (_buff != null)
        {
            _buff.Remove();
            // Dropping the reference makes later Update and Remove calls do nothing.
            _buff = null;
        }
    }

    public void Update(float deltaTime)
    {
        if (_buff != null)
        {
            _buff.Update(deltaTime);
        }
    }
}
