/*
 * Asks the server for the battle records on each activation and shows the reply, which arrives
 * through SetRecord, as one grid cell per record. Each UIArenaRecordItem shows the opponent from
 * the local player's side and requests that record by id when its replay button is tapped.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 竞技场战斗记录：打开时向服务器要记录，每条记录可以重放
/// </summary>
public class UIArenaRecord : UIPopBase
{
    public GridLayout Content;
    public tk2dUIItem ButtonClose;

    private readonly List<IGridDataHolder> _list = new List<IGridDataHolder>();

    protected override void _Awake()
    {
        base._Awake();
        ButtonClose.OnClick += Close;
    }

    protected override void _OnActived()
    {
        base._OnActived();
        mySingleton<MyNetManager>.Instance.arenaController.GetBattleRecordList();
    }

    public override void Dispose()
    {
        base.Dispose();
        Content.Clear();
    }

    public void SetRecord(List<proto.p_arena_record> records)
    {
        // Each reply replaces the previous records; nothing is appended.
        _list.Clear();
        foreach (proto.p_arena_record record in records)
        {
            _list.Add(new ArenaRecordData { record = record });
        }
        Content.SetData(_list);
    }
}

/// <summary>
/// 一条战斗记录：对手（自己是进攻方时是防守方，反之亦然）、胜负、时间和重放按钮
/// </summary>
public class UIArenaRecordItem : UIGridItem
{
    public tk2dSprite Head;
    public TextMesh TextName;
    public TextMesh TextLevel;
    public TextMesh TextResult;
    public TextMesh TextTime;
    public tk2dUIItem ButtonReplay;

    private ArenaRecordData _data;

    void Awake()
    {
        ButtonReplay.OnClick += OnReplayClick;
    }

    private void OnReplayClick()
    {
        // A tap before any data has been set sends nothing.
        if (_data != null)
        {
            mySingleton<MyNetManager>.Instance.arenaController.GetBattleRecord(_data.record.id);
        }
    }

    protected override void DoSetData(IGridDataHolder data)
    {
        _data = data as ArenaRecordData;
        if (_data == null || _data.record == null)
        {
            return;
        }
        proto.p_arena_record record = _data.record;
        // The local player counts as defender whenever the attacker id is not theirs.
        bool isAttacker = record.attacker_id == mySingleton<PlayerInfo>.Instance.id;
        // Example: attacker_win 1 as attacker gives true == true, a win; attacker_win 1 as
        // defender gives false == true, a loss; attacker_win 0 as defender gives false == false, a
        // win.
        bool win = isAttacker == (record.attacker_win == 1);

        // The avatar, name and level all come from the side opposite the local player.
        Head.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(),
            string.Empty + (isAttacker ? record.defender_avatar : record.attacker_avatar));
        TextName.text = isAttacker ? record.defender_nick : record.attacker_nick;
        TextLevel.text = "Lv." + (isAttacker ? record.defender_level : record.attacker_level);
        TextResult.text = mySingleton<MyLanguageManager>.Instance.GetSysText(win ? "arena_record_win" : "arena_record_lose");
        // Only month, day, hour and minute go into the label, so the year is not shown.
        System.DateTime time = GameUtility.GetDateTime(record.time);
        TextTime.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("arena_record_time"),
            time.Month, time.Day, time.Hour, time.Minute);
    }
}

/// <summary>
/// 战斗记录格子的数据
/// </summary>
public class ArenaRecordData : IGridDataHolder
{
    public proto.p_arena_record record;
}
