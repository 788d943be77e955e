/// <summary>
/// Parses the server's version JSON and compares its lastversion with the local GameInfo.Version,
/// part by part, to set GameInfo.UpType. A higher server major or minor forces an app update.
/// Otherwise a higher server patch asks for a resource update from the list. For example, local
/// 1.2.3 against 1.3.0 gives AppForceUpdate, against 1.2.5 gives UpdateList, and against 1.2.3
/// gives None.
/// </summary>
public class MyUpdateManager : mySingleton <MyUpdateManager>{

    public VersionDataList[] UpdateList;

    public string lastVersion;

    public void InitConfig(string json)
    {//解析版本信息，并做出相应操作
        VersionJsonData jsondata = LitJson.JsonMapper.ToObject<VersionJsonData>(json);
        lastVersion = jsondata.lastversion;
        string[] temp = jsondata.lastversion.Split('.');
        // Both versions need at least three dot-separated integer parts, or indexing or int.Parse
        // throws.
        int curLastMajor = int.Parse(temp[0]);
        int curLastMinor = int.Parse(temp[1]);
        int curLastPatch = int.Parse(temp[2]);
        string[] local = GameInfo.Version.Split('.');
        int curMajor = int.Parse(local[0]);
        int curMinor = int.Parse(local[1]);
        int curPatch = int.Parse(local[2]);
        if (curLastMajor > curMajor || (curLastMajor == curMajor && curLastMinor > curMinor))
        {//需要强制更新app
            GameInfo.UpType = UpDateType.AppForceUpdate;
        }
        else
        {//不需要强制更新
            // A lower server major or minor counts as up to date even when its patch is higher;
            // local 2.0.1 against 1.5.9 gives None.
            if (curLastPatch <= curPatch || curLastMajor < curMajor || curLastMinor < curMinor)
            {//已经是最新版本
                GameInfo.UpType = UpDateType.None;
            }
            else if (curLastPatch > curPatch)
            {//需要更新资源
                GameInfo.UpType = UpDateType.UpdateList;
            }
            // UpdateList is only filled when no forced app update is needed.
            UpdateList = jsondata.list;
        }
    }
}


/// <summary>
/// LitJson maps the JSON keys onto these public field names.
/// </summary>
public class VersionJsonData{
    public string lastversion;
    public VersionDataList[] list;
}
public class VersionDataList
{
    public string path;
    public string version;
}
