/// <summary>
/// 游戏固定url地址
/// </summary>
public static class URL
{
    /// <summary>
    /// String.Format writes this enum by its name, e.g. android1, into the CDN and gateway URLs.
    /// </summary>
    public const MyPlatformType PlatformType = MyPlatformType.android1;

    public static string PlatformID = "dorvadex";


    /// <summary>
    /// 获取服务器列表URL
    /// </summary>
    public static string GatewayURL = "http://rescdn.example/gateway/{0}/{1}.unity3d";

    /// <summary>
    /// CDN服务器地址
    /// </summary>
    public static string CDN_URL = "http://rescdn.example/gateway/res/{0}/";

	  /// <summary>/
      /// 公告
      /// </summary>
    public static string NoticeURL = "http://203.0.113.41/notice/{0}.txt";

    public static string GetResource()
    {
        // The CDN base ends with a slash, so callers append a resource name directly.
        return string.Format(CDN_URL, PlatformType);
    }

    private static string _baseGateway = string.Empty;
    public static string GetGateway()
    {
        // A random number from 10000 to 99998 is appended as a query string, so successive gateway
        // request URLs differ.
        return string.Format(URL.GatewayURL, PlatformType, PlatformID) + "?" + UnityEngine.Random.Range(10000, 99999);
    }

  
}
