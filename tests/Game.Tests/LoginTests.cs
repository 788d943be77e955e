/*
 * Drives the login scene against the game's in-process server. The constructor boots the game
 * before every test. One test enters town through the normal start path and then runs the Play.dll
 * tool as a child process. The other tests instantiate a second copy of the login scene prefab
 * under the root LoginTest, so tapped paths never reach the running scene. They poll with
 * Game.Until and Player, restore what they change (the saved server id, the gateway URL), and
 * destroy their scene copy at the end.
 */
using UnityEngine;
using Xunit;

/// <summary>The login scene: the account popup, the server list from the CDN stand-in, entering a server.</summary>
public class LoginTests
{
    /// <summary>
    /// xUnit builds a new instance for each test method, so Game.Boot runs before every test here.
    /// </summary>
    public LoginTests()
    {
        Game.Boot();
    }

    /// <summary>A second copy of the login scene's roots, as the start creates them, under its own root name.</summary>
    static GameObject LoginScene()
    {
        // The clone is renamed so every path in these tests starts at LoginTest, for example
        // LoginTest/UILogin, rather than at the scene's own root.
        GameObject scene = Object.Instantiate(Resources.Load("scenes/login")) as GameObject;
        scene.name = "LoginTest";
        return scene;
    }

    [Fact]
    public void Login_TheAccountAndTheChosenServerTakeThePlayerToTown()
    {
        // After entering town, the server state, the chosen server id and the net manager's
        // endpoint must agree: account tester, loopback address, and the server's TCP port.
        Game.EnterTown();
        Assert.Equal("tester", Game.Server.State.account);
        Assert.Equal(UIGateway.SERVER_ID, UserInfo.Instance.server_id);
        Assert.Equal("127.0.0.1", MyNetManager.Instance.ip);
        Assert.Equal(Game.Server.TcpPort, MyNetManager.Instance.port);

        // Runs Play.dll with settings.json from the test binary folder, with all three standard
        // streams redirected so the test can script it and read its output.
        System.Diagnostics.Process play = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dotnet", "Play.dll settings.json")
            { WorkingDirectory = System.AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
        // The script waits, taps, swipes on Login and quits. Closing stdin afterwards lets the
        // child reach end of input instead of waiting for more commands.
        play.StandardInput.Write("wait x\ntap\nswipe Login 1\nquit\n");
        play.StandardInput.Close();
        // Reading all of stdout before WaitForExit matters: if the child filled the redirected
        // pipe while the test waited for it to exit, both would block.
        string output = play.StandardOutput.ReadToEnd();
        play.WaitForExit();
        Assert.Equal(0, play.ExitCode);
        // The output must contain "> quit", showing the script got as far as its last command.
        Assert.Contains("> quit", output);
    }

    [Fact]
    public void Gateway_AnEmptyAccountDoesNothing_TheListIsGroupedByType()
    {
        // The gateway writes the chosen server to player_server_id, so the old value is kept here
        // and put back at the end.
        int kept = PlayerPrefs.GetInt("player_server_id", 0);
        GameObject scene = LoginScene();
        Assert.True(Game.Until(() => Game.Active("LoginTest/UILogin")));
        // Tapping Login with the account field still empty must leave the login window up and the
        // gateway closed.
        Start.Tap("LoginTest/UILogin/Login");
        Player.Wait(0.5f);
        Assert.True(Game.Active("LoginTest/UILogin"));
        Assert.False(Game.Active("LoginTest/Gateway"));

        Start.Type("LoginTest/UILogin/Account", "tester");
        Start.Tap("LoginTest/UILogin/Login");
        Player.Wait(0.5f);
        Assert.False(Game.Active("LoginTest/UILogin"));
        // Tapping the selected server opens the list. The two frames let the section items build
        // before they are read.
        Start.Tap("LoginTest/Gateway/Selected/Server");
        Player.Frames(2);
        UIGatewaySectionItem[] sections = scene.GetComponentsInChildren<UIGatewaySectionItem>();
        Assert.Equal(new[] { "推荐服务器", "全部服务器" }, System.Array.ConvertAll(sections, s => s.SectionName.text));

        // [1] picks the second section clone, whose name is the second one asserted above; only
        // one server is listed under it.
        Start.Tap("LoginTest/Gateway/List/Sections/Section(Clone)[1]");
        Player.Frames(2);
        UIGatewayItem[] servers = Player.FindPath("LoginTest/Gateway/List/Servers").GetComponentsInChildren<UIGatewayItem>();
        Assert.Equal(new[] { "远征" }, System.Array.ConvertAll(servers, s => s.ServerName.text));
        Start.Tap("LoginTest/Gateway/List/Servers/Server(Clone)");
        // Choosing that server sets both the static SERVER_ID and the stored preference to 3.
        Assert.Equal(3, UIGateway.SERVER_ID);
        Assert.Equal(3, PlayerPrefs.GetInt("player_server_id"));
        Assert.True(Game.Active("LoginTest/Gateway/Selected"));
        Assert.Equal("远征", Player.FindPath("LoginTest/Gateway/Selected/Server").GetComponent<UIGatewayItem>().ServerName.text);
        PlayerPrefs.SetInt("player_server_id", kept);
        // Unity's Destroy takes effect at the end of the frame, so one frame passes before the
        // next test looks at the scene.
        Object.Destroy(scene);
        Player.Frames(1);
    }

    [Fact]
    public void Gateway_WithTheCDNDownTheFatalBoxShows_AndItsRetryLoadsTheList()
    {
        // The real gateway URL is saved, then replaced with a loopback port that the test expects
        // to fail, so loading the list must raise the fatal box.
        string gateway = URL.GatewayURL;
        URL.GatewayURL = "http://127.0.0.1:9/gateway/{0}/{1}.unity3d";
        GameObject scene = LoginScene();
        Assert.True(Game.Until(() => Game.Active("StaticGameUI/FatalMessage")));
        Assert.Equal(MyLanguageManager.Instance.GetSysText("gateway_failed"), MyUIManager.Instance.UI_FatalMessage.Content.text);
        Assert.False(Game.Active("LoginTest/UILogin"));

        // The URL is restored before Retry is tapped, so the retry reaches the working gateway and
        // the login window appears.
        URL.GatewayURL = gateway;
        Start.Tap("StaticGameUI/FatalMessage/Button");
        Assert.True(Game.Until(() => Game.Active("LoginTest/UILogin")));
        Assert.False(Game.Active("StaticGameUI/FatalMessage"));
        Object.Destroy(scene);
        Player.Frames(1);
    }
}
