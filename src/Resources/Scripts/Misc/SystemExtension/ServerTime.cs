/*
 * Keeps the last server timestamp in seconds with the local realtime at which it arrived, and
 * works out the current server time by adding the whole seconds elapsed since then.
 */
using UnityEngine;

                //@Title:服务器时间 
public static class ServerTime
{
    public static bool Initialized;
    private static int _serverTime;
    private static float _getTime;

    public static void SetServerTime(int serverTime)
    {
        _getTime = UnityEngine.Time.realtimeSinceStartup;
        _serverTime = serverTime;
    }

    public static int Time
    {
        get { return Mathf.FloorToInt(UnityEngine.Time.realtimeSinceStartup - _getTime) + _serverTime; }
    }
    public static long TimeMillionSeconds
    {
        // Elapsed time is floored to whole seconds first, so the last three digits are always
        // zero.
        get { return (_serverTime + Mathf.FloorToInt(UnityEngine.Time.realtimeSinceStartup - _getTime)) * 1000L; }
    }
}
