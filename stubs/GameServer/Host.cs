// Stand-in for the game's servers, both on 127.0.0.1: the CDN (HTTP) and the game server (TCP). Plain: one
// player's state in memory, seeded from the JSON files under data/state, simple rules, no persistence.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class ServerHost : IDisposable
    {
        readonly HttpListener _http = new HttpListener();
        readonly TcpListener _tcp;
        readonly List<Session> _sessions = new List<Session>();
        readonly string _data;
        volatile bool _stopped;

        public int HttpPort { get; private set; }
        public int TcpPort { get; private set; }
        public State State { get; private set; }

        /// <summary>The folder of the server's data beside the build.</summary>
        public static string DefaultData { get { return Path.Combine(AppContext.BaseDirectory, "server-data"); } }

        public ServerHost(string dataFolder, int httpPort, int tcpPort)
        {
            _data = dataFolder;
            State = State.Load(Path.Combine(dataFolder, "state"));
            _tcp = new TcpListener(IPAddress.Loopback, tcpPort);
            _tcp.Start();
            TcpPort = ((IPEndPoint)_tcp.LocalEndpoint).Port;
            HttpPort = httpPort != 0 ? httpPort : FreePort();
            _http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
            _http.Start();
            new Thread(AcceptClients) { IsBackground = true }.Start();
            new Thread(ServeHttp) { IsBackground = true }.Start();
            foreach (Type t in typeof(ServerHost).Assembly.GetTypes())
                foreach (System.Reflection.MethodInfo m in t.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    if (m.IsDefined(typeof(OnStartAttribute), false))
                        m.Invoke(null, new object[] { this });
        }

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Sends a message to every connected client (a notice the server raises by itself).</summary>
        public void Push(mypacket.PacketType type, object message)
        {
            lock (_sessions)
                foreach (Session s in _sessions)
                    s.Reply(type, message);
        }

        void AcceptClients()
        {
            while (!_stopped)
            {
                TcpClient client;
                try { client = _tcp.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                Session session = new Session(this, client);
                lock (_sessions)
                    _sessions.Add(session);
                new Thread(() => { session.Run(); lock (_sessions) _sessions.Remove(session); }) { IsBackground = true }.Start();
            }
        }

        // ---- CDN ----

        void ServeHttp()
        {
            while (!_stopped)
            {
                HttpListenerContext context;
                try { context = _http.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }
                try
                {
                    byte[] body = Get(context.Request.Url.AbsolutePath);
                    if (body == null)
                        context.Response.StatusCode = 404;
                    else
                        context.Response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("cdn: " + e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        /// <summary>/gateway/&lt;platform&gt;/&lt;id&gt;.unity3d is the gateway bundle, /gateway/res/&lt;platform&gt;/&lt;path&gt; a patch, /notice/&lt;server&gt;.txt the notice.</summary>
        byte[] Get(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            if (parts.Length >= 3 && parts[0] == "gateway" && parts[1] == "res")
                return Read(Path.Combine(_data, "res", string.Join("/", parts, 2, parts.Length - 2)));
            if (parts.Length == 3 && parts[0] == "gateway")
                return GatewayBundle(Path.GetFileNameWithoutExtension(parts[2]));
            if (parts.Length == 2 && parts[0] == "notice")
                return Read(Path.Combine(_data, "notice", parts[1]));
            return null;
        }

        static byte[] Read(string file)
        {
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        /// <summary>The server list (with this server's TCP port) and the version file, zipped as a bundle.</summary>
        byte[] GatewayBundle(string platformId)
        {
            string servers = Path.Combine(_data, "gateway", platformId + ".json");
            if (!File.Exists(servers))
                return null;
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                Add(zip, platformId + ".txt", File.ReadAllText(servers).Replace("\"$port\"", TcpPort.ToString()));
                Add(zip, "version.txt", File.ReadAllText(Path.Combine(_data, "gateway", "version.json")));
            }
            return ms.ToArray();
        }

        static void Add(ZipArchive zip, string name, string text)
        {
            using (Stream s = zip.CreateEntry(name).Open())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                s.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>True once the host is disposed (a timer started by an [OnStart] method stops then).</summary>
        public bool Stopped { get { return _stopped; } }

        public void Dispose()
        {
            _stopped = true;
            _tcp.Stop();
            _http.Close();
            lock (_sessions)
                foreach (Session s in _sessions.ToArray())
                    s.Close();
        }
    }
}
