/*
 * Tracks health and rage for one Hero and maps them onto two progress bars: health as a fraction
 * of the hero's hpMax, rage as a fraction of 1000. SetData must run first so the hero and maximum
 * are known. After that, SetHp shows the bar object while health is above zero and hides it
 * otherwise, and Update polls the hero's Mp to refresh the rage bar.
 */
using UnityEngine;

/// <summary>
/// 单位头上的血条和怒气条：受到伤害后显示，阵亡或隐身时隐藏
/// </summary>
public class HpUnit : MonoBehaviour
{
    public tk2dUIProgressBar HpBar;
    public tk2dUIProgressBar MpBar;

    private Hero _hero;
    /// <summary>
    /// Kept at least 1 so the division in UpdateBars never divides by zero.
    /// </summary>
    private int _hpMax = 1;
    private int _hp;
    private int _mp;

    public int Hp
    {
        get { return _hp; }
    }

    public void SetData(Hero hero, int hp, int mp)
    {
        _hero = hero;
        _hpMax = Mathf.Max(1, hero.heroFightInfo.hpMax);
        _hp = hp;
        _mp = mp;
        UpdateBars();
    }

    public void SetHp(int hp)
    {
        _hp = hp;
        if (_hero != null)
        {
            _mp = _hero.Mp;
        }
        UpdateBars();
        gameObject.SetActive(hp > 0);
    }

    /// <summary>
    /// 怒气变了就刷新怒气条
    /// </summary>
    void Update()
    {
        if (_hero != null && _hero.Mp != _mp)
        {
            _mp = _hero.Mp;
            UpdateBars();
        }
    }

    /// <summary>
    /// 隐身时不显示血条
    /// </summary>
    public void SetDisappear()
    {
        gameObject.SetActive(false);
    }

    private void UpdateBars()
    {
        if (HpBar != null)
        {
            // Example: hp 250 and hpMax 1000 give 0.25; health above the maximum or below zero is
            // clamped into 0 to 1.
            HpBar.Value = Mathf.Clamp01((float)_hp / _hpMax);
        }
        if (MpBar != null)
        {
            MpBar.Value = Mathf.Clamp01(_mp / 1000f);
        }
    }
}
