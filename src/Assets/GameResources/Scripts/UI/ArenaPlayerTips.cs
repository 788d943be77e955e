/*
 * Fills a floating tip panel with an arena player's profile: avatar, level, name, rank, success
 * count, score, guild and a grid of heroes. _Awake sets the localized captions once, and _SetData
 * copies an ArenaPlayerTipData into the text fields, the head sprite and the hero grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaPlayerTips : FloatingTips
{

    public tk2dClippedSprite Head;
    public TextMesh TextLevel;
    public TextMesh TextName;
    public tk2dTextMesh TextRank;
    public TextMesh TextSuccTimes;
    public TextMesh TextScore;
    public GridLayout Heroes;
    public TextMesh TextGuild;
    public TextMesh Label_Score;
    public TextMesh Label_Rank;
    public TextMesh Label_Wins;

    protected override void _Awake()
    {
        base._Awake();
        Label_Score.text = mySingleton<MyLanguageManager>.Instance.GetSysText("arenatip_label_score");
        Label_Rank.text = mySingleton<MyLanguageManager>.Instance.GetSysText("arenatip_label_rank");
        Label_Wins.text = mySingleton<MyLanguageManager>.Instance.GetSysText("arenatip_label_wins");
    }

    protected override void _SetData(ITipData value)
    {
        ArenaPlayerTipData playerTipData = value as ArenaPlayerTipData;
        // Data of any other tip type is ignored, so whatever was shown before stays on screen.
        if (playerTipData == null)
            return;

        // The avatar number, turned into a string, is the sprite name looked up in the hero head
        // atlas.
        Head.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), playerTipData.avatar + string.Empty);
        TextLevel.text = playerTipData.level.ToString();
        TextName.text = playerTipData.nick;
        TextRank.text = playerTipData.rank.ToString();
        TextSuccTimes.text = playerTipData.succ_times.ToString();
        TextScore.text = playerTipData.score.ToString();
        TextGuild.text = playerTipData.guild_name;
        Heroes.SetData(playerTipData.heroes);
        // The grid is refreshed explicitly, right after it is given new data.
        Heroes.ManualUpdate();
    }
}

public class ArenaPlayerTipData : ITipData
{
    public int id;
    public string nick;
    public int avatar;
    public int level;
    public int rank;
    public int succ_times;
    public int score;
    public string guild_name;
    public List<IGridDataHolder> heroes;
}
