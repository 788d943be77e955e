/*
 * A level-up popup that shows the old level, energy, max energy, hero level cap and an unlocked
 * feature next to the new values. While the popup is shown, the static Instance points to it, and
 * Dispose clears it again.
 */
using Holoville.HOTween;
using Misc.Core;
using UnityEngine;
public class UILevelUp : UIPopBase
{
    const string OldKeyPrefix = "levelup_oldvalue_";
    const string NewKeyPrefix = "levelup_newvalue";

    public static UILevelUp Instance;

    public TextMesh[] OldValues;
    public TextMesh[] NewValues;
    public tk2dUIItem ButtonClose;

    protected override void _Awake()
    {
        base._Awake();
        ButtonClose.OnClick += Close;
    }

    protected override void _SetShow()
    {
        base._SetShow();
        Instance = this;
    }

    public override void Dispose()
    {
        base.Dispose();
        Instance = null;
    }

    /// <summary>
    /// The feature row comes from the new level's feature config and is left blank when that level
    /// has none. OldValues needs at least five entries and NewValues at least four.
    /// </summary>
    public void ShowInfo(LevelupInfo oldInfo, LevelupInfo newInfo)
    {
        var featureConfig = mySingleton<MyFeatureManager>.Instance.GetFeatureConfigByLevel(newInfo.lv);

        // Each old row has its own format key, made by appending the row index to the prefix.
        // Example: row 2 uses "levelup_oldvalue_2".
        OldValues[0].text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText(OldKeyPrefix + 0), oldInfo.lv);
        OldValues[1].text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText(OldKeyPrefix + 1), oldInfo.energy);
        OldValues[2].text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText(OldKeyPrefix + 2), oldInfo.energy_max);
        OldValues[3].text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText(OldKeyPrefix + 3), oldInfo.hero_level);

        if (featureConfig != null)
        {
            OldValues[4].text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText(OldKeyPrefix + 4), featureConfig.desc);
        }
        else
        {
            OldValues[4].text = string.Empty;
        }

        // All new rows share one format key, and only the inserted value differs.
        NewValues[0].text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText(NewKeyPrefix), newInfo.lv);
        NewValues[1].text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText(NewKeyPrefix), newInfo.energy);
        NewValues[2].text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText(NewKeyPrefix), newInfo.energy_max);
        NewValues[3].text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText(NewKeyPrefix), newInfo.hero_level);
    }
}

/// <summary>
/// Plain level snapshot that ShowInfo reads, one for the old values and one for the new.
/// </summary>
public class LevelupInfo
{
    public int lv;
    public int energy;
    public int energy_max;
    public int hero_level;
}
