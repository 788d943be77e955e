/*
 * Groups sign-in reward rows by month and tracks the player's sign-in state. Setting SignInfo
 * queues a sign track point update. The registered detector reports true while the state says not
 * yet signed (has_sign 0).
 */
using System.Collections.Generic;

using proto;

public class MySignManager : mySingleton<MySignManager>
{
    private readonly Dictionary<int, List<SignConfig>> _signConfigPool = new Dictionary<int, List<SignConfig>>();
    private bool _initialized;
    private m_player_sign_state_toc _signInfo;

    public m_player_sign_state_toc SignInfo
    {
        get { return _signInfo; }
        set
        {
            _signInfo = value;
            mySingleton<MyTrackPointManager>.Instance.EnqueueType (TrackPointType.Sign);
        }
    }

    public void Initialize()
    {
        if (!_initialized)
        {
            InitSignConfig();
            _initialized = true;
        }
    }

    private void InitSignConfig()
    {
        GameConfigCollection collection = mySingleton<MyConfigManager>.Instance.GetCollection<GameConfigCollection>("game");
        List<SignConfig> list = null;
        int month = 0;
        // Rows of one month need not be contiguous: when a month shows up again, TryGetValue
        // returns its existing list and new rows are appended to it.
        foreach (SignConfig item in collection.SignConfigList)
        {
            if (month != item.month)
            {
                month = item.month;
                if (!_signConfigPool.TryGetValue(month, out list))
                {
                    list = new List<SignConfig>();
                    _signConfigPool[month] = list;
                }
            }
            list.Add(item);
        }
    }

    public SignConfig GetSignConfig(ushort month, ushort day)
    {
        SignConfig config = null;
        List<SignConfig> list = GetSignConfigs(month);
        // The day is a zero-based index into the month's rows in load order and is not matched
        // against each row's day field; e.g. day 0 returns the first row.
        if (list != null && list.Count > day)
        {
            config = list[day];
        }
        return config;
    }

    public List<SignConfig> GetSignConfigs(ushort month)
    {
        List<SignConfig> list = null;
        _signConfigPool.TryGetValue(month, out list);
        return list;
    }

    public void InitTrackDetector ()
    {
        mySingleton<MyTrackPointManager>.Instance.RegisterDetector (TrackPointType.Sign, SignDetector);
    }

    private bool SignDetector(int param = 0)
    {
        return SignInfo != null && SignInfo.has_sign == 0;
    }

}
