/*
 * Keeps the player's own arena state and defender list, and fetches the state lazily. SetDirty
 * marks the state stale; the next GetArenaState then sends one request and still returns the old
 * value. The stored state is replaced only through SetArenaState.
 */
using System.Collections.Generic;
using proto;

/// <summary>
/// 竞技场管理器：自己的竞技场状态（名次、挑战次数、冷却、对手）和防守英雄。
/// 状态过时（SetDirty）后，下次取状态时向服务器要新的。
/// </summary>
public class MyArenaManager : mySingleton<MyArenaManager>
{
    private p_arena_state _state;
    private readonly List<int> _defenders = new List<int>();
    private bool _dirty = true;

    /// <summary>
    /// 竞技场状态；过时时向服务器要新的（回复到达前返回旧的，可能为null）
    /// </summary>
    public p_arena_state GetArenaState()
    {
        if (_dirty)
        {
            // Cleared before the request, so repeated calls while a reply is pending send only one
            // request.
            _dirty = false;
            mySingleton<MyNetManager>.Instance.arenaController.GetArenaInfo();
        }
        return _state;
    }

    public void SetArenaState(p_arena_state state)
    {
        _state = state;
    }

    public void SetDirty()
    {
        _dirty = true;
    }

    /// <summary>
    /// 防守英雄（也作为防守阵容的编队）
    /// </summary>
    public void SetDefender(List<int> heroIds)
    {
        _defenders.Clear();
        foreach (int id in heroIds)
        {
            // Ids of zero or below are dropped, so {12, 0, 7} is stored and set as the formation
            // {12, 7}.
            if (id > 0)
            {
                _defenders.Add(id);
            }
        }
        mySingleton<MyHeroManager>.Instance.SetHeroFormation(BattleType.ArenaDefend, _defenders.ToArray());
    }

    public List<int> GetDefenders()
    {
        // Returns the stored list itself, so a caller that changes it changes the defenders
        // without updating the formation.
        return _defenders;
    }

    /// <summary>
    /// 距离可以再挑战的秒数（0 为可以挑战）
    /// </summary>
    public int GetChallengeCooldown()
    {
        if (_state == null)
        {
            return 0;
        }
        // With next_challenge_time 1000 and server time 940 this gives 60. Once that time has
        // passed, the negative result is clamped to 0.
        int left = _state.next_challenge_time - ServerTime.Time;
        return left > 0 ? left : 0;
    }
}
