/*
 * A player info popup that reads PlayerInfo into its labels on every activation. Its change-name
 * and change-head buttons open the rename and avatar popups.
 */
using UnityEngine;

public class UIPlayerPanel : UIPopBase
{
    public TextMesh PlayerName;
    public TextMesh PlayerLevel;
    public TextMesh PlayerExp;
    public TextMesh HeroLevelLimit;
    public TextMesh PlayerID;
    public TextMesh GuildName;
    public TextMesh GuildID;

    public tk2dUIItem ButtonChangeName;
    public tk2dUIItem ButtonChangeHead;
    public tk2dUIItem ButtonQuitGuild;
    public tk2dUIItem ButtonSysConfig;
    public tk2dSprite HeadIcon;

    protected override void _Awake()
    {
        base._Awake();

        ButtonChangeName.OnClickUIItem += OnButtonClick;
        ButtonChangeHead.OnClickUIItem += OnButtonClick;
        ButtonQuitGuild.OnClickUIItem += OnButtonClick;
        ButtonSysConfig.OnClickUIItem += OnButtonClick;
    }

    protected override void _OnActived()
    {
        base._OnActived();

        UpdateInfos();
    }

    /// <summary>
    /// Only the name and head buttons act. The guild-quit and system-config branches do nothing.
    /// </summary>
    private void OnButtonClick(tk2dUIItem item)
    {
        if (item == ButtonChangeName)
        {
            mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_ChangeName);
        }
        else if (item == ButtonChangeHead)
        {
            mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_ChangeAvatar);
        }
        else if (item == ButtonQuitGuild)
        {

        }
        else if (item == ButtonSysConfig)
        {

        }
    }

    /// <summary>
    /// Each label is a localized prefix with the raw value appended. Example: exp 120 of 300 shows
    /// the "player_exp" text followed by "120/300". The method is public so it can be called again
    /// to refresh the labels after the name or head changes.
    /// </summary>
    public void UpdateInfos()
    {
        PlayerName.text = mySingleton<PlayerInfo>.Instance.playerName;
        PlayerLevel.text = mySingleton<MyLanguageManager>.Instance.GetSysText("player_level") + mySingleton<PlayerInfo>.Instance.level;
        PlayerExp.text = mySingleton<MyLanguageManager>.Instance.GetSysText("player_exp") + mySingleton<PlayerInfo>.Instance.exp + "/" + mySingleton<PlayerInfo>.Instance.exp_max;
        HeroLevelLimit.text = mySingleton<MyLanguageManager>.Instance.GetSysText("player_herolevelmax") + mySingleton<PlayerInfo>.Instance.hero_level;
        PlayerID.text = mySingleton<MyLanguageManager>.Instance.GetSysText("player_account_id") + mySingleton<PlayerInfo>.Instance.id;
        // The head id, turned into a string, names the sprite in the hero head atlas. This is the
        // same scheme the avatar grid cells use.
        HeadIcon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), string.Empty + mySingleton<PlayerInfo>.Instance.head);
        GuildID.text = mySingleton<MyLanguageManager>.Instance.GetSysText("player_guildid");
        // The guild labels show only localized text, with the no-guild text appended to the name
        // label.
        GuildName.text = mySingleton<MyLanguageManager>.Instance.GetSysText("player_guildname") + mySingleton<MyLanguageManager>.Instance.GetSysText("player_noguild");
    }
}
