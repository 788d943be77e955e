/*
 * Shows the player's arena standing from MyArenaManager's state and fills two grids: opponents
 * wrapped as ArenaPlayerData and defending heroes wrapped as TowerEnemyHeroData. Activation
 * refreshes everything, and Update rewrites the cooldown label every frame. Clicking an opponent
 * first checks remaining challenges and then the cooldown, offering a paid reset through a
 * confirmation box for whichever one blocks. Only when both checks pass does it open the embattle
 * screen, whose confirm callback sends the challenge with the chosen heroes. The same embattle
 * screen, opened from the defender button, sets the defending team.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 竞技场：自己的名次、积分、胜场、挑战次数和冷却，防守英雄，挑战对手。
/// 点对手：次数用完时可花元宝买次数，冷却中可花元宝重置冷却，否则编队后挑战。
/// </summary>
public class UIArena : UIPanelBase
{
    public TextMesh TextRank;
    public TextMesh TextScore;
    public TextMesh TextWins;
    public TextMesh TextTimes;
    public TextMesh TextCooldown;
    public GridLayout Targets;
    public GridLayout Defenders;

    public tk2dUIItem ButtonClose;
    public tk2dUIItem ButtonChangeTarget;
    public tk2dUIItem ButtonDefender;
    public tk2dUIItem ButtonRank;
    public tk2dUIItem ButtonRecord;
    public tk2dUIItem ButtonResetTime;
    public tk2dUIItem ButtonResetTimes;

    /// <summary>
    /// Both lists are reused across refreshes: each is cleared, refilled and handed to its grid
    /// again.
    /// </summary>
    private readonly List<IGridDataHolder> _targets = new List<IGridDataHolder>();
    private readonly List<IGridDataHolder> _defenders = new List<IGridDataHolder>();

    protected override void _Awake()
    {
        base._Awake();
        // 编队等界面叠在竞技场上面，关闭后回到竞技场
        Irreplaceable = true;

        ButtonClose.OnClick += Close;
        ButtonChangeTarget.OnClick += OnChangeTargetClick;
        ButtonDefender.OnClick += OnDefenderClick;
        ButtonRank.OnClick += OnRankClick;
        ButtonRecord.OnClick += OnRecordClick;
        ButtonResetTime.OnClick += AskResetTime;
        ButtonResetTimes.OnClick += AskResetTimes;
        Targets.OnItemClick += OnTargetClick;
    }

    protected override void _OnActived()
    {
        base._OnActived();
        UpdateArena();
    }

    protected override void _OnMaskClick()
    {
        base._OnMaskClick();
        Close();
    }

    public override void Dispose()
    {
        base.Dispose();
        Targets.Clear();
        Defenders.Clear();
    }

    void Update()
    {
        // Polled every frame so the countdown moves without any event; a value of zero or below
        // shows the ready text instead.
        int cooldown = mySingleton<MyArenaManager>.Instance.GetChallengeCooldown();
        TextCooldown.text = cooldown > 0
            ? string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("arena_label_cooldown"), GameUtil.GetTimerFormat(cooldown))
            : mySingleton<MyLanguageManager>.Instance.GetSysText("arena_label_ready");
    }

    /// <summary>
    /// 按竞技场状态刷新整个界面
    /// </summary>
    public void UpdateArena()
    {
        proto.p_arena_state state = mySingleton<MyArenaManager>.Instance.GetArenaState();
        // Without state, the labels keep their previous text and neither grid is refreshed.
        if (state == null)
        {
            return;
        }
        MyLanguageManager language = mySingleton<MyLanguageManager>.Instance;
        TextRank.text = string.Format(language.GetSysText("arena_label_rank"), state.rank);
        TextScore.text = string.Format(language.GetSysText("arena_label_score"), state.score);
        TextWins.text = string.Format(language.GetSysText("arena_label_wins"), state.succ_times);
        TextTimes.text = string.Format(language.GetSysText("arena_label_times"), state.challenge_times, state.challenge_max_times);

        // False keeps the current scroll position on an ordinary refresh; only a caller passing
        // true scrolls back to the start.
        SetChallengeTargets(false);
        SetDefenders();
    }

    /// <summary>
    /// 显示挑战对手（换对手后滚动到开头）
    /// </summary>
    public void SetChallengeTargets(bool resetScroll)
    {
        proto.p_arena_state state = mySingleton<MyArenaManager>.Instance.GetArenaState();
        _targets.Clear();
        // A missing state empties the opponent grid rather than leaving old opponents in it.
        if (state != null)
        {
            foreach (proto.p_arena_player player in state.targets)
            {
                _targets.Add(new ArenaPlayerData { player = player });
            }
        }
        Targets.SetData(_targets);
        if (resetScroll && Targets.ScrollableArea != null)
        {
            Targets.ScrollableArea.Value = 0;
        }
    }

    private void SetDefenders()
    {
        _defenders.Clear();
        foreach (int id in mySingleton<MyArenaManager>.Instance.GetDefenders())
        {
            HeroInfo info = mySingleton<MyHeroManager>.Instance.getHeroInfo(id);
            // Ids the hero manager cannot resolve are skipped, so the grid can show fewer heroes
            // than GetDefenders returned.
            if (info != null && info.heroData != null)
            {
                _defenders.Add(new TowerEnemyHeroData { data = info.heroData, config = info.heroConfig });
            }
        }
        Defenders.SetData(_defenders);
    }

    private void OnTargetClick(UIGridItem item)
    {
        UIArenaPlayerItem target = item as UIArenaPlayerItem;
        proto.p_arena_state state = mySingleton<MyArenaManager>.Instance.GetArenaState();
        if (target == null || target.Data == null || state == null)
        {
            return;
        }
        // Challenges left are checked before the cooldown, so with none left and a cooldown
        // running only the buy-challenges prompt appears.
        if (state.challenge_times <= 0)
        {
            AskResetTimes();
            return;
        }
        if (mySingleton<MyArenaManager>.Instance.GetChallengeCooldown() > 0)
        {
            AskResetTime();
            return;
        }

        // Copied into a local so the callback sends this id even if the grid cell is later given
        // other data.
        int targetId = target.Data.player.id;
        UIEmbattle embattle = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Embattle) as UIEmbattle;
        if (embattle != null)
        {
            // Unlike the defender callback, this one leaves the embattle screen open after sending
            // the challenge.
            embattle.SetEmbattle(BattleType.ArenaChallenge, (int[] heroes) =>
            {
                mySingleton<MyNetManager>.Instance.arenaController.Challenge(targetId, heroes);
            });
        }
    }

    private void OnChangeTargetClick()
    {
        mySingleton<MyNetManager>.Instance.arenaController.ChangeTarget();
    }

    private void OnDefenderClick()
    {
        UIEmbattle embattle = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Embattle) as UIEmbattle;
        if (embattle != null)
        {
            embattle.SetEmbattle(BattleType.ArenaDefend, (int[] heroes) =>
            {
                mySingleton<MyNetManager>.Instance.arenaController.ChangeDefender(heroes);
                // The defend callback closes the embattle screen itself once the new team has been
                // sent.
                embattle.Close();
            });
        }
    }

    private void OnRankClick()
    {
        mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_ArenaRank);
    }

    private void OnRecordClick()
    {
        mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_ArenaRecord);
    }

    /// <summary>
    /// 花元宝重置挑战冷却（先确认）
    /// </summary>
    private void AskResetTime()
    {
        proto.p_arena_state state = mySingleton<MyArenaManager>.Instance.GetArenaState();
        // Clicks on the reset button and from OnTargetClick both come here; no prompt is shown
        // when the cooldown is already over.
        if (state == null || mySingleton<MyArenaManager>.Instance.GetChallengeCooldown() <= 0)
        {
            return;
        }
        mySingleton<MyUIManager>.Instance.ShowMessageBox(
            string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("arena_time_reset_tint"), state.time_reset_cost),
            UIMessageBoxType.OkCancel,
            (UIMessageBoxConfirmType type) =>
            {
                if (type == UIMessageBoxConfirmType.OK)
                {
                    // The reset request is sent only on OK; Cancel just closes the box.
                    mySingleton<MyNetManager>.Instance.arenaController.ChallengeTimeReset();
                }
            });
    }

    /// <summary>
    /// 花元宝购买挑战次数（先确认）
    /// </summary>
    private void AskResetTimes()
    {
        proto.p_arena_state state = mySingleton<MyArenaManager>.Instance.GetArenaState();
        // Buying is offered only when no challenges remain.
        if (state == null || state.challenge_times > 0)
        {
            return;
        }
        // The prompt is formatted with the cost and the maximum number of challenges, and the
        // request is sent only on OK.
        mySingleton<MyUIManager>.Instance.ShowMessageBox(
            string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("arena_times_reset_tint"), state.times_reset_cost, state.challenge_max_times),
            UIMessageBoxType.OkCancel,
            (UIMessageBoxConfirmType type) =>
            {
                if (type == UIMessageBoxConfirmType.OK)
                {
                    mySingleton<MyNetManager>.Instance.arenaController.ChallengeTimesReset();
                }
            });
    }
}
