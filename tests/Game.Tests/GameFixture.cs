// Boots the game once for the whole test run, the way the start does, against the server stand-ins started in this
// process on free ports, on temp folders.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    /// <summary>
    /// Boot runs from every test's constructor; this flag keeps it to once per run.
    /// </summary>
    static bool _booted;

    public static ServerHost Server { get; private set; }

    /// <summary>Resources of the build plus the tests' own prefab files (Data/), in a temp folder.</summary>
    public static void Boot()
    {
        if (_booted)
            return;
        // This is set before the work, so a boot that throws is not retried by later tests.
        _booted = true;
        // A fresh folder per run keeps persistent data from leaking between runs.
        string root = Path.Combine(Path.GetTempPath(), "arpg-tests-" + Guid.NewGuid().ToString("N"));
        string resources = Path.Combine(root, "Resources");
        Copy(Path.Combine(AppContext.BaseDirectory, "Resources"), resources);
        // Data is copied after the build's resources with overwrite, so a test prefab replaces a
        // build file of the same path.
        Copy(Path.Combine(AppContext.BaseDirectory, "Data"), resources);
        Resources.Root = resources;
        Server = new ServerHost(ServerHost.DefaultData, 0, 0);
        Start.Boot(Settings(Server.HttpPort, Path.Combine(root, "persistent")));
        Player.Frames(2);
    }

    /// <summary>Stops the server stand-ins (connections drop) and starts them again on the same ports from their seed.</summary>
    public static void RestartServer(Action whileDown = null)
    {
        // The ports are read before Dispose so the new host reuses them; the client's URLs were
        // built from the HTTP port.
        int http = Server.HttpPort, tcp = Server.TcpPort;
        Server.Dispose();
        // This runs while nothing listens, so a test can act on the client during the outage.
        if (whileDown != null)
            whileDown();
        Server = new ServerHost(ServerHost.DefaultData, http, tcp);
    }

    public static Settings Settings(int httpPort, string persistent = null)
    {
        string cdn = "http://127.0.0.1:" + httpPort + "/";
        return new Settings
        {
            GatewayURL = cdn + "gateway/{0}/{1}.unity3d",
            CDN_URL = cdn + "gateway/res/{0}/",
            NoticeURL = cdn + "notice/{0}.txt",
            PersistentDataPath = persistent,
        };
    }

    /// <summary>Runs frames until the condition holds, giving the network time between them; false after the timeout.</summary>
    public static bool Until(Func<bool> condition, float seconds = 10f)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        // The condition is checked before the clock, so one that already holds returns true
        // without running a frame.
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                return false;
            Player.Frame();
            // This gives the network threads time between frames.
            Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>Logs in as the start does (account, server, enter) and waits for the town's HUD; once per run. Later calls
    /// only make sure the connection is up (taking the reconnect box's OK if a test left it disconnected).</summary>
    public static void EnterTown()
    {
        Boot();
        MyNetManager net = MyNetManager.Instance;
        // Being in the town means the login already happened; only the connection is checked.
        if (Application.loadedLevel == GameStart.CityScene)
        {
            if (Until(() => net.NetClient.p_IsConnected && net.isLoginConnect || Active("StaticGameUI/FatalMessage"), 2f)
                && Active("StaticGameUI/FatalMessage"))
                Start.Tap("StaticGameUI/FatalMessage/Button");
            Assert.True(Until(() => net.NetClient.p_IsConnected && net.isLoginConnect && net.BufferIsEmpty), "connected to the server");
            return;
        }
        Assert.True(Until(() => Active("LoginScene/UILogin")), "the account popup shows");
        Start.Type("UILogin/Account", "tester");
        Start.Tap("UILogin/Login");
        Player.Frames(2);
        Start.Tap("Gateway/Selected/Enter");
        // Login plus loading the town scene gets a longer timeout.
        Assert.True(Until(() => Active("City/HUD/Infos"), 30), "the town's HUD shows");
    }

    /// <summary>Ends every tutorial that runs (the town starts the first one by itself), so none shows in the next test.</summary>
    public static void EndTutorials()
    {
        // Finishing a tutorial can start the next one, so this loops until none is running.
        while (mySingleton<MyTutorialManager>.Instance.IsTutoring())
            mySingleton<MyTutorialManager>.Instance.FinishTutorial();
    }

    /// <summary>Closes every open screen as its close button would, top first.</summary>
    public static void CloseScreens()
    {
        UIControl control = mySingleton<MyUIManager>.Instance.UI_Control;
        // The cap of 20 stops a screen that never closes from hanging the run. An empty
        // non-default layer is removed instead.
        for (int i = 0; i < 20 && (control.CurrentLayer.NumUI > 0 || !control.IsDefaultLayer); i++)
        {
            UIBase top = control.CurrentLayer.GetTop();
            if (top != null)
                top.Close();
            else
                control.RemoveLayer();
            // This covers a close tween before the next check.
            Player.Wait(0.3f);
        }
    }

    public static bool Active(string path)
    {
        GameObject go = Player.FindPath(path);
        return go != null && go.activeInHierarchy;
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

/// <summary>Driving the screens as a finger would, and changing the server stand-in's state, for the tests of each area.</summary>
public static class Screens
{
    public static void Server(Action<GameServer.State> change) { lock (GameServer.State.Lock) change(Game.Server.State); }

    public static bool Shown(string path)
    {
        try { return Start.Find(path).activeInHierarchy; }
        catch (ArgumentException) { return false; }
    }

    public static string Text(string path) { return Start.Find(path).GetComponent<TextMesh>().text; }

    public static string Lang(string key, params object[] args) { return string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText(key), args); }

    public static void Tap(string path) { Player.Frames(2); Start.Tap(path); Player.Frames(2); }

    /// <summary>Taps the item of a button once it shows.</summary>
    public static void Tap(Component button)
    {
        tk2dUIItem item = button as tk2dUIItem ?? button.GetComponent<tk2dUIItem>();
        Assert.True(Game.Until(() => item.enabled && item.gameObject.activeInHierarchy, 5), item.name + " shows");
        item.SimulateClick();
        Player.Frames(2);
    }

    /// <summary>Taps a button of the town (opening the main menu first for its buttons) and waits for the screen.</summary>
    public static T Open<T>(string button) where T : UIBase
    {
        // Buttons under MainMenu/ appear only once the menu is open; this tries up to three times.
        for (int i = 0; i < 3 && button.Contains("MainMenu/") && !Shown(button); i++)
        {
            Tap("HUD/MainMenu/Button0");
            Game.Until(() => Shown(button), 1f);
        }
        Tap(button);
        return Shows<T>();
    }

    public static T Shows<T>(float seconds = 10) where T : UIBase
    {
        T ui = null;
        Assert.True(Game.Until(() => (ui = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetUIList().OfType<T>().FirstOrDefault()) != null
            && ui.IsActived && ui.gameObject.activeInHierarchy, seconds), typeof(T).Name + " shows");
        // This lets the 0.35 s show tween finish before the test taps inside the screen.
        Player.Wait(0.4f);
        return ui;
    }

    /// <summary>Until the client's player has what the server's has (after a reply carrying the player).</summary>
    public static void Synced()
    {
        PlayerInfo me = mySingleton<PlayerInfo>.Instance;
        Assert.True(Game.Until(() => { lock (GameServer.State.Lock) { proto.p_player p = Game.Server.State.player; return me.coin == p.coin && me.gold == p.gold && me.energy == p.energy; } }),
            "the player is in sync");
    }
}
