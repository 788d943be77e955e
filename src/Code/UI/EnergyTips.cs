/*
 * Fills an energy tooltip every frame from the player's energy and the energy manager's refresh
 * state. Update refreshes energy, then uses one of two localized templates depending on whether
 * energy is below its maximum. Both receive the clock time and purchase counts; when energy is not
 * full, the template also gets the wait for the next point and until full, as HH:MM:SS. The
 * background is then resized to fit the text.
 */
using UnityEngine;
using System;
using Config;
public class EnergyTips : DockedTips
{
    public TextMesh Content;
    public tk2dSlicedSprite Back;
    string _tipText0;
    string _tipText1;
    string _format_string = "{0:D2}:{1:D2}:{2:D2}";

    void Update()
    {
        DateTime dateTime = GameUtility.GetDateTime(ServerTime.Time);
        mySingleton<MyEnergyManager>.Instance.UpdateEnergy();
        if (mySingleton<PlayerInfo>.Instance.energy < mySingleton<PlayerInfo>.Instance.energy_max)
        {
            if (string.IsNullOrEmpty(_tipText0))
            {
                _tipText0 = mySingleton<MyLanguageManager>.Instance.GetSysText("energy_tips0");
            }
            int n = mySingleton<PlayerInfo>.Instance.energy_max - mySingleton<PlayerInfo>.Instance.energy;
            // After the next point, each missing point takes one full ENERGY_INTERVAL: 3 missing
            // with an interval of 300 gives 600, then the t seconds left on the current point are
            // added.
            int energyFull = (n - 1) * (mySingleton<MyEnergyManager>.Instance.ENERGY_INTERVAL);
            int t = mySingleton<MyEnergyManager>.Instance.last_refresh_time + mySingleton<MyEnergyManager>.Instance.ENERGY_INTERVAL - ServerTime.Time;
            energyFull += t;
            Content.text = string.Format(_tipText0, Format(dateTime.Hour, dateTime.Minute, dateTime.Second),
                mySingleton<MyEnergyManager>.Instance.buy_times, mySingleton<MyEnergyManager>.Instance.buy_max_times, Format(t), Format(energyFull), mySingleton<MyEnergyManager>.Instance.ENERGY_INTERVAL/60);
        }
        else
        {
            if (string.IsNullOrEmpty(_tipText1))
            {
                _tipText1 = mySingleton<MyLanguageManager>.Instance.GetSysText("energy_tips1");
            }
            Content.text = string.Format(_tipText1, Format(dateTime.Hour, dateTime.Minute, dateTime.Second),
                mySingleton<MyEnergyManager>.Instance.buy_times, mySingleton<MyEnergyManager>.Instance.buy_max_times);
        }
        Back.dimensions = new Vector2(Back.dimensions.x, Content.renderer.bounds.size.y + 32f);
    }

    /// <summary>
    /// Splits seconds into hours, minutes and seconds: 3725 gives 1, 2, 5, shown as 01:02:05.
    /// </summary>
    string Format(int seconds)
    {
        int h = Mathf.FloorToInt(seconds / 3600f);
        int m = Mathf.FloorToInt(seconds / 60f) - h * 60;
        int s = seconds % 60;

        return Format(h, m, s);
    }

    string Format(int hours, int minutes, int seconds)
    {
        return string.Format(_format_string, hours, minutes, seconds);
    }

    protected override void _SetData(ITipData value)
    {
        base._SetData(value);
    }
}
