/*
 * Grid cell for one arena player. DoSetData takes an ArenaPlayerData and writes the avatar, nick,
 * level, rank and battle force into the cell's widgets. A tap on its UI item is forwarded to the
 * grid's OnClick with the cell itself, so the arena and rank panels read Data back from the
 * clicked cell to get the player id.
 */
using UnityEngine;

/// <summary>
/// 竞技场的一个玩家格子（挑战对手、排行榜）：头像、名字、等级、名次、战力
/// </summary>
public class UIArenaPlayerItem : UIGridItem
{
    public tk2dSprite Head;
    public TextMesh TextName;
    public TextMesh TextLevel;
    public TextMesh TextRank;
    public TextMesh TextForce;
    public tk2dUIItem UIItem;

    private ArenaPlayerData _data;

    public ArenaPlayerData Data
    {
        get { return _data; }
    }

    void Awake()
    {
        UIItem.OnClick += OnItemClick;
    }

    private void OnItemClick()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }

    protected override void DoSetData(IGridDataHolder data)
    {
        _data = data as ArenaPlayerData;
        // For data of another type or without a player, the widgets keep what they showed before,
        // while Data already holds the new value.
        if (_data == null || _data.player == null)
        {
            return;
        }
        // The avatar number is turned into a string and used as the sprite name in the hero head
        // atlas.
        Head.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), string.Empty + _data.player.avatar);
        TextName.text = _data.player.nick;
        TextLevel.text = "Lv." + _data.player.level;
        TextRank.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("arena_label_rank"), _data.player.rank);
        TextForce.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("arena_label_force"), _data.player.battle_force);
    }
}

/// <summary>
/// 竞技场玩家格子的数据
/// </summary>
public class ArenaPlayerData : IGridDataHolder
{
    public proto.p_arena_player player;
}
