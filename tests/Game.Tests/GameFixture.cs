// Boots the game once for the whole test run, the way the start does, on temp folders.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static bool _booted;

    /// <summary>Resources of the build plus the tests' own prefab files (Data/), in a temp folder.</summary>
    public static void Boot()
    {
        if (_booted)
            return;
        _booted = true;
        string root = Path.Combine(Path.GetTempPath(), "arpg-tests-" + Guid.NewGuid().ToString("N"));
        string resources = Path.Combine(root, "Resources");
        Copy(Path.Combine(AppContext.BaseDirectory, "Resources"), resources);
        Copy(Path.Combine(AppContext.BaseDirectory, "Data"), resources);
        Resources.Root = resources;
        Start.Boot(new Settings
        {
            GatewayURL = "http://127.0.0.1:1/gateway/{0}/{1}.unity3d",
            CDN_URL = "http://127.0.0.1:1/gateway/res/{0}/",
            NoticeURL = "http://127.0.0.1:1/notice/{0}.txt",
            PersistentDataPath = Path.Combine(root, "persistent"),
        });
        Player.Frames(2);
    }

    static void Copy(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }
}
