/*
 * Downloads patch bundles listed by the update manager and saves them into the persistent res
 * folder, one at a time. Run queues every entry whose third version number exceeds the game's.
 * Each load's callback writes the bytes, starts the next queued load and updates progress. After
 * the last one it stores the latest version and completes the task.
 */
using System;
using System.Collections.Generic;
using Misc.Core.Tasks;
using Misc.Networking.Rpc.Multiplicators;
using Assets.Scripts.Misc.Networking.Rpc.Loaders;
public class PreloadingUpdateTask : TaskBase {
    private bool _IsDone;

    private AssetBundleLoader loader = new AssetBundleLoader();

    private System.Collections.Queue loads = new System.Collections.Queue();

    private int total;

    public PreloadingUpdateTask() {
        _IsDone = false;

        SetDescription(mySingleton<MyLanguageManager>.Instance.GetRandomText("loaddesc_assets"));
    }

    public override void Run() {
        foreach (VersionDataList vinfo in mySingleton<MyUpdateManager>.Instance.UpdateList)
        {
            string[] temp = vinfo.version.Split('.');
            // Only the third dot-separated part is compared, e.g. 1.2.7 against 1.2.5 is queued
            // because 7 > 5; a version with fewer than three parts throws.
            int curLastPatch = int.Parse(temp[2]);
            string[] local = GameInfo.Version.Split('.');
            int curPatch = int.Parse(local[2]);
            if (curLastPatch > curPatch)
            {
                loads.Enqueue(vinfo);
            }
        }
        total = loads.Count;
         LoadQueue((VersionDataList)loads.Dequeue());
    }

    private void AssetBundleLoad(UnitResource resource, AssetBundleLoadCallBack callback = null)
    {
        ///创建文件
        string path = NativePath.PersistentResPath + resource.name;
        UnityEngine.Debug.Log(path);
        // FileMode.Create truncates any older copy of the same bundle before writing.
        using (System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
        {
            file.Write(resource.bytes, 0, resource.bytes.Length);
            file.Close();
            resource.assetBundle.Unload(true);
        }
        

        if (loads.Count > 0)
        {
            LoadQueue((VersionDataList)loads.Dequeue());
            // Progress is set after the next load starts; with 4 queued in total and 2 left, it
            // reads 1 - 2/4 = 0.5.
            this.Token.Progress = 1.0f - (float)loads.Count / (float)total;
        }
        else
        {
            ///更改存储数据
            SaveConfig.Set("Version", mySingleton<MyUpdateManager>.Instance.lastVersion);
            SaveConfig.Save();
            this.Token.Progress = 1.0f;
            _IsDone = true;
            Exclude();
        }
    }

    private void LoadQueue(VersionDataList data)
    {
        UnitResource resource = new UnitResource();
        resource.name = data.path;
        resource.type = GameUtility.AssetBundleType.Update;
        string url = URL.GetResource() + resource.name;
        loader.Load(url, resource, AssetBundleLoad,null);
    }

    public override bool IsDone {
        get { return _IsDone; }
    }

    public override void Tick() { }
}
