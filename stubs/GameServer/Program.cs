using System;

namespace GameServer
{
    /// <summary>Starts the CDN and game server stand-ins: GameServer [httpPort [tcpPort]], until standard input closes.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0]) : 18080;
            int tcpPort = args.Length > 1 ? int.Parse(args[1]) : 18090;
            using (ServerHost host = new ServerHost(ServerHost.DefaultData, httpPort, tcpPort))
            {
                Console.WriteLine("CDN on http://127.0.0.1:" + host.HttpPort + "/, game server on 127.0.0.1:" + host.TcpPort);
                while (Console.In.ReadLine() != null)
                {
                }
            }
            return 0;
        }
    }
}
