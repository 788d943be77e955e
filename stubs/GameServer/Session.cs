using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using mypacket;
using ProtoBuf.Meta;

namespace GameServer
{
    /// <summary>Marks a static method that answers a request: (Session) or (Session, TRequest).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class HandlesAttribute : Attribute
    {
        public readonly PacketType Type;
        public HandlesAttribute(PacketType type) { Type = type; }
    }

    /// <summary>Marks a static method (ServerHost) that runs when the server starts, e.g. to push notices on a timer.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class OnStartAttribute : Attribute
    {
    }

    /// <summary>One client connection: reads the game's packets (type, total size, protobuf body) and answers them.</summary>
    public class Session
    {
        static readonly Dictionary<PacketType, MethodInfo> _handlers = FindHandlers();
        readonly ServerHost _host;
        readonly TcpClient _client;
        readonly NetworkStream _stream;

        public Session(ServerHost host, TcpClient client)
        {
            _host = host;
            _client = client;
            _stream = client.GetStream();
        }

        public State State { get { return _host.State; } }
        public ServerHost Host { get { return _host; } }

        static Dictionary<PacketType, MethodInfo> FindHandlers()
        {
            Dictionary<PacketType, MethodInfo> handlers = new Dictionary<PacketType, MethodInfo>();
            foreach (Type t in typeof(Session).Assembly.GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    foreach (HandlesAttribute h in m.GetCustomAttributes<HandlesAttribute>())
                        handlers[h.Type] = m;
            return handlers;
        }

        public void Run()
        {
            try
            {
                byte[] header = new byte[4];
                while (ReadFully(header))
                {
                    int type = header[0] | header[1] << 8;
                    int size = header[2] | header[3] << 8;
                    byte[] body = new byte[Math.Max(0, size - 4)];
                    if (!ReadFully(body))
                        break;
                    Handle((PacketType)type, body);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            Close();
        }

        bool ReadFully(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = _stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        void Handle(PacketType type, byte[] body)
        {
            MethodInfo handler;
            if (!_handlers.TryGetValue(type, out handler))
            {
                Console.Error.WriteLine("server: no handler for " + type);
                return;
            }
            ParameterInfo[] ps = handler.GetParameters();
            object[] args = new object[ps.Length];
            args[0] = this;
            if (ps.Length > 1)
                args[1] = RuntimeTypeModel.Default.Deserialize(new MemoryStream(body), null, ps[1].ParameterType);
            lock (State.Lock)
            {
                string[] tasks = Tasks.Snapshot(State);
                handler.Invoke(null, args);
                Tasks.Changed(this, tasks);
            }
        }

        /// <summary>Sends one message with the game's header.</summary>
        public void Reply(PacketType type, object message)
        {
            MemoryStream body = new MemoryStream();
            if (message != null)
                RuntimeTypeModel.Default.Serialize(body, message);
            int size = (int)body.Length + 4;
            byte[] packet = new byte[size];
            packet[0] = (byte)((int)type & 0xff);
            packet[1] = (byte)((int)type >> 8);
            packet[2] = (byte)(size & 0xff);
            packet[3] = (byte)(size >> 8);
            body.ToArray().CopyTo(packet, 4);
            lock (this)
            {
                try { _stream.Write(packet, 0, packet.Length); }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        public void Close()
        {
            _client.Close();
        }
    }
}
