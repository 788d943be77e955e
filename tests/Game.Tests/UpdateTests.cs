/*
 * These tests check the update path: the patches downloaded on first start, the version check, the
 * atlas preload and bundle reuse. The first test records the persistent files and their write
 * times, starts the town a second time, and expects them unchanged. The second feeds InitConfig a
 * fixed version text and compares the resulting UpType for several local versions. Both tests put
 * back the global version fields they change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>The version check against the gateway's version text, and the patches the loading queue downloads.</summary>
public class UpdateTests
{
    public UpdateTests()
    {
        Game.Boot();
    }

    /// <summary>
    /// The gateway's version text is read from the test server's data folder, so the client checks
    /// against the same file the server serves.
    /// </summary>
    static string ServerVersion { get { return File.ReadAllText(Path.Combine(ServerHost.DefaultData, "gateway", "version.json")); } }

    [Fact]
    public void Update_TheLoadingQueueDownloadsTheNewerPatchesAndASecondStartNeedsNone()
    {
        Game.EnterTown();
        Assert.True(File.Exists(NativePath.PersistentResPath + "sounds/mainbgm.unity3d"));
        Assert.True(File.Exists(NativePath.PersistentResPath + "sounds/battlebgm.unity3d"));
        Assert.Equal("1.0.2", SaveConfig.Get("Version"));
        // A patched file resolves to the persistent path, not the packaged one.
        Assert.Equal(NativePath.PersistentPath, NativePath.GetRealResPath("sounds/mainbgm.unity3d"));

        // a second start on the same storage: the saved version, the version check, the loading queue
        Dictionary<string, DateTime> files = Files();
        string version = GameInfo.Version;
        // Runs the same steps as a real start: the saved version is loaded, then checked against
        // the gateway text.
        GameUtil.LastVersion();
        MyUpdateManager.Instance.InitConfig(ServerVersion);
        Assert.Equal(UpDateType.None, GameInfo.UpType);
        GameStart.EnterCity();
        Assert.True(Game.Until(() => Application.loadedLevel != GameStart.CityScene), "the loading scene runs");
        // The second argument gives the town more time to load than the default wait.
        Assert.True(Game.Until(() => Application.loadedLevel == GameStart.CityScene && Game.Active("City/HUD/Infos"), 30), "the town shows again");
        // Equal paths and write times mean the second start downloaded or rewrote nothing.
        Assert.Equal(files, Files());
        GameInfo.Version = version;

        MyResourceManager res = mySingleton<MyResourceManager>.Instance;
        tk2dSpriteCollectionData icons = res.GetGoodsAtlas(), minis = res.GetArtMiniAtlas();
        // With both atlases cleared, the preload task has to set them again.
        res.SetIconAtlas(null);
        res.SetArtMini(null);
        Misc.Core.Tasks.TaskQueue atlases = new Misc.Core.Tasks.TaskQueue();
        atlases.Add(new PreloadingAtlasTask());
        atlases.Run();
        HashSet<tk2dSpriteCollectionData> seen = new HashSet<tk2dSpriteCollectionData>();
        // Every atlas seen during the preload and three frames after it is collected. After null
        // is removed, exactly one must remain, so the atlas is set once and never replaced.
        Assert.True(Game.Until(() => { seen.Add(res.GetArtMiniAtlas()); return atlases.AllFinished; }));
        for (int f = 0; f < 3; f++, Player.Frame())
            seen.Add(res.GetArtMiniAtlas());
        res.SetIconAtlas(icons);
        res.SetArtMini(minis);
        seen.Remove(null);
        Assert.Single(seen);

        Misc.Networking.Rpc.Multiplicators.BundleLoaderBase loader = new Misc.Networking.Rpc.Multiplicators.BundleLoaderBase { Connector = mySingleton<MyHttpConnector>.Instance.NativeConnector };
        // GetRealResPath returns a folder prefix, so the relative path is appended to form the
        // full address.
        string url = NativePath.GetRealResPath("atlas/icons.unity3d") + "atlas/icons.unity3d";
        int calls = 0;
        loader.Load(url, r => calls++);
        Assert.True(Game.Until(() => calls == 1));
        AssetBundle first = loader.Get(url);
        loader.Load(url, r => calls++);
        Assert.True(Game.Until(() => calls == 2));
        // The second Load still calls back, but Get returns the same AssetBundle object as before.
        Assert.Same(first, loader.Get(url));
    }

    static Dictionary<string, DateTime> Files()
    {
        // Maps every file under the persistent resource folder, at any depth, to its last write
        // time in UTC.
        return Directory.GetFiles(NativePath.PersistentResPath, "*", SearchOption.AllDirectories).ToDictionary(f => f, File.GetLastWriteTimeUtc);
    }

    [Fact]
    public void VersionCheck_NewerPatchUpdates_SameOrNewerLocalNeedsNothing_NewerServerAppForcesAnUpdate()
    {
        string version = GameInfo.Version;
        UpDateType type = GameInfo.UpType;
        // The server's list is empty, so only the version comparison decides the result.
        string server = "{ \"lastversion\": \"1.5.2\", \"list\": [] }";
        (string local, UpDateType expected)[] cases =
        {
            ("1.5.1", UpDateType.UpdateList),
            ("1.5.2", UpDateType.None),
            ("1.6.0", UpDateType.None),
            ("2.0.0", UpDateType.None),
            ("1.4.9", UpDateType.AppForceUpdate),
            ("0.9.9", UpDateType.AppForceUpdate),
        };
        foreach (var c in cases)
        {
            GameInfo.Version = c.local;
            MyUpdateManager.Instance.InitConfig(server);
            Assert.True(c.expected == GameInfo.UpType, c.local + " against 1.5.2 gave " + GameInfo.UpType);
        }
        GameInfo.Version = version;
        GameInfo.UpType = type;
    }
}
