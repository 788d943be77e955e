/*
 * Requests the rank list from the server each time the panel becomes active. The reply arrives
 * through SetRank, which wraps each player for the grid. Tapping a row asks the server for that
 * player's details by id. ShowPlayerTip turns that reply into tip data, looking up each hero's
 * config by its template id, then shows the tip.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 竞技场排行榜：打开时向服务器要排行，点一个玩家显示他的详情提示
/// </summary>
public class UIArenaRank : UIPopBase
{
    public GridLayout Content;
    public tk2dUIItem ButtonClose;
    public ArenaPlayerTips PlayerTip;

    private readonly List<IGridDataHolder> _list = new List<IGridDataHolder>();

    protected override void _Awake()
    {
        base._Awake();
        ButtonClose.OnClick += Close;
        Content.OnItemClick += OnPlayerClick;
        // The tip stays hidden until a player's details arrive through ShowPlayerTip.
        PlayerTip.Hide();
    }

    protected override void _OnActived()
    {
        base._OnActived();
        mySingleton<MyNetManager>.Instance.arenaController.GetRankList();
    }

    public override void Dispose()
    {
        base.Dispose();
        Content.Clear();
    }

    public void SetRank(List<proto.p_arena_player> players)
    {
        _list.Clear();
        // Replaces the whole list; an empty list clears the grid, and a null list throws in the
        // loop.
        foreach (proto.p_arena_player player in players)
        {
            _list.Add(new ArenaPlayerData { player = player });
        }
        Content.SetData(_list);
    }

    private void OnPlayerClick(UIGridItem item)
    {
        UIArenaPlayerItem playerItem = item as UIArenaPlayerItem;
        if (playerItem != null && playerItem.Data != null)
        {
            mySingleton<MyNetManager>.Instance.arenaController.GetRankPlayer(playerItem.Data.player.id);
        }
    }

    public void ShowPlayerTip(proto.p_arena_player player)
    {
        ArenaPlayerTipData data = new ArenaPlayerTipData
        {
            id = player.id,
            nick = player.nick,
            avatar = player.avatar,
            level = player.level,
            rank = player.rank,
            succ_times = player.succ_times,
            score = player.score,
            guild_name = player.guild_name,
            heroes = new List<IGridDataHolder>(),
        };
        foreach (proto.p_hero hero in player.heroes)
        {
            // Each hero is wrapped the same way as the defenders on the arena panel, with its
            // config found by hero_tid.
            data.heroes.Add(new TowerEnemyHeroData
            {
                data = hero,
                config = mySingleton<MyHeroManager>.Instance.GetHeroConfig(hero.hero_tid),
            });
        }
        // 先显示（第一次显示时提示框才初始化），再填数据
        PlayerTip.Show();
        PlayerTip.SetData(data);
    }
}
