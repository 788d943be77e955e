/*
 * These tests drive the game's TCP client with hand-built packets and a restarted server. Packet
 * and Join build the wire bytes. WithRawServer connects a real client to a loopback listener, so a
 * test can write arbitrary byte runs and check what the client's Dispatch does with them. The
 * reconnect test instead goes through the game's own server, the fatal message box and the login.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>The game's TCP client: packet framing, dispatch by packet type, losing and regaining the server.</summary>
public class NetworkTests
{
    public NetworkTests()
    {
        Game.Boot();
    }

    /// <summary>
    /// Frames a message as the client reads it: two bytes of type and two bytes of total length,
    /// both low byte first, then the serialized body. The length counts the 4 header bytes, so a
    /// 10-byte body gives a length of 14, written as bytes 14 and 0.
    /// </summary>
    static byte[] Packet(mypacket.PacketType type, object message)
    {
        System.IO.MemoryStream body = new System.IO.MemoryStream();
        MyNetManager.Instance.serizlizer.Serialize(body, message);
        byte[] packet = new byte[body.Length + 4];
        packet[0] = (byte)((int)type & 0xff);
        packet[1] = (byte)((int)type >> 8);
        packet[2] = (byte)(packet.Length & 0xff);
        packet[3] = (byte)(packet.Length >> 8);
        body.ToArray().CopyTo(packet, 4);
        return packet;
    }

    /// <summary>
    /// Concatenates whole packets so that a single stream write delivers several of them at once.
    /// </summary>
    static byte[] Join(params byte[][] parts)
    {
        System.IO.MemoryStream all = new System.IO.MemoryStream();
        foreach (byte[] part in parts)
            all.Write(part, 0, part.Length);
        return all.ToArray();
    }

    /// <summary>A client of the game's own kind connected to a raw socket the test writes to.</summary>
    static void WithRawServer(System.Action<MyNet.MyNetClient, NetworkStream> test)
    {
        // Port 0 lets the system pick a free port, which is then read back from LocalEndpoint for
        // the client.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        MyNet.MyNetClient client = new MyNet.MyNetClient();
        Assert.True(client.Open("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            // The client counts as connected only once Dispatch has run, so the wait keeps calling
            // it.
            Assert.True(Game.Until(() => { client.Dispatch(); return client.p_IsConnected; }));
            test(client, peer.GetStream());
        }
        // The client is closed before the listener stops.
        client.Close();
        listener.Stop();
    }

    [Fact]
    public void Framing_APacketSplitAcrossReadsAndPacketsJoinedInOneReadAreEachDispatchedWhole()
    {
        Game.EnterTown();
        int buyTimes = MyEnergyManager.Instance.buy_times;
        WithRawServer((client, stream) =>
        {
            byte[] split = Packet(mypacket.PacketType.PlayerEnergyInfo, new proto.m_player_energy_info_toc { buy_times = 7 });
            // Three bytes are less than the 4-byte header, so nothing can be decoded yet and
            // buy_times must stay at its old value.
            stream.Write(split, 0, 3);
            Game.Until(() => { client.Dispatch(); return false; }, 0.2f);
            Assert.Equal(buyTimes, MyEnergyManager.Instance.buy_times);
            stream.Write(split, 3, split.Length - 3);
            Assert.True(Game.Until(() => { client.Dispatch(); return MyEnergyManager.Instance.buy_times == 7; }));

            int errors = Player.Errors.Count;
            // An unknown type followed by a valid packet in one write: the valid packet must still
            // arrive, and an error naming 9999 must be recorded.
            stream.Write(Join(Packet((mypacket.PacketType)9999, new proto.m_player_energy_info_toc { buy_times = 1 }),
                Packet(mypacket.PacketType.PlayerEnergyInfo, new proto.m_player_energy_info_toc { buy_times = 8 })));
            Assert.True(Game.Until(() => { client.Dispatch(); return MyEnergyManager.Instance.buy_times == 8; }));
            Assert.Contains(Player.Errors.GetRange(errors, Player.Errors.Count - errors), e => e.Contains("9999"));
        });
        // Puts back the energy state that the packets overwrote, for later tests.
        MyEnergyManager.Instance.buy_times = buyTimes;
    }

    [Fact]
    public void Reconnect_LosingTheServerShowsTheBoxAndItsOKConnectsAndLogsInAgain()
    {
        Game.EnterTown();
        MyNetManager net = MyNetManager.Instance;
        // The check passed to RestartServer waits for the fatal box while the server is away.
        Game.RestartServer(() =>
            Assert.True(Game.Until(() => Game.Active("StaticGameUI/FatalMessage"))));
        Assert.Equal(MyLanguageManager.Instance.GetSysText("system_connect_failed"), MyUIManager.Instance.UI_FatalMessage.Content.text);
        Assert.False(net.isLoginConnect);

        Start.Tap("StaticGameUI/FatalMessage/Button");
        Assert.True(Game.Until(() => net.NetClient.p_IsConnected && net.isLoginConnect));
        // A request after the new login, waited on until BufferIsEmpty, checks that traffic flows
        // over the new connection.
        net.playerController.GetEnergyInfo();
        Assert.True(Game.Until(() => net.BufferIsEmpty));
        Assert.False(Game.Active("StaticGameUI/FatalMessage"));
    }
}
