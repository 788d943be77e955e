/*
 * TCP client that connects through a task and is then polled. Each call to Dispatch finishes a
 * pending connect, reads the bytes that have arrived into a growing buffer, and cuts off every
 * complete packet. Each packet is handed to MyNetManager.FindControllerHandler. A packet starts
 * with a 4-byte header of two little-endian ushorts: the type, then the total length including the
 * header. Every failure goes through Disconnect, which records an error step and a reconnect flag
 * in public fields.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace MyNet
{
    /// <summary>
    /// 收到的一个完整的包：包头（类型、长度）加消息体
    /// </summary>
    public class MyNetReceiveResult
    {
        public int m_iType;
        public byte[] m_Data;
    }

    /// <summary>
    /// 写包头用的字节流（小端）
    /// </summary>
    public class ByteStream
    {
        private readonly MemoryStream _stream = new MemoryStream();

        /// <summary>
        /// ToArray returns a copy of everything written so far.
        /// </summary>
        public byte[] Data { get { return _stream.ToArray(); } }

        public void Write(ushort value)
        {
            // The low byte goes first, so 0x1234 is written as 0x34, 0x12.
            _stream.WriteByte((byte)(value & 0xff));
            _stream.WriteByte((byte)(value >> 8));
        }

        public static ushort ReadUShort(byte[] data, int offset)
        {
            // The reverse of Write: the bytes 0x34, 0x12 read back as 0x1234.
            return (ushort)(data[offset] | (data[offset + 1] << 8));
        }
    }

    /// <summary>
    /// 与游戏服务器的TCP连接：异步连接，每帧读取完整的包并交给MyNetManager分发
    /// </summary>
    public class MyNetClient
    {
        public const int HeaderSize = 4;

        /// <summary>
        /// Set by the last Disconnect: 1 for a failed connect, 2 for a failed receive or a closed
        /// peer, 3 for a failed send.
        /// </summary>
        public int m_iErrorStep;
        public bool m_bReConnect;

        private TcpClient _client;
        private Task _connecting;
        private NetworkStream _stream;
        private byte[] _received = new byte[0];

        /// <summary>
        /// The stream is set in Dispatch only after the connect task succeeds.
        /// </summary>
        public bool p_IsConnected { get { return _stream != null; } }

        public bool Open(string ip, int port)
        {
            // An earlier connection and its buffered bytes are dropped before reopening.
            Close();
            try
            {
                _client = new TcpClient();
                _client.NoDelay = true;
                // True here only means the connect started; Dispatch checks how it ended.
                _connecting = _client.ConnectAsync(ip, port);
            }
            catch (Exception e)
            {
                Debug.Log("Connect " + ip + ":" + port + " failed: " + e.Message);
                _client = null;
                return false;
            }
            return true;
        }

        public void Close()
        {
            if (_client != null)
                _client.Close();
            _client = null;
            _connecting = null;
            _stream = null;
            // Partial packet bytes are dropped so they cannot mix with the next connection's data.
            _received = new byte[0];
        }

        public void Disconnect(int errorStep, bool reconnect)
        {
            Close();
            m_iErrorStep = errorStep;
            m_bReConnect = reconnect;
        }

        public void Send(byte[] data)
        {
            // Data sent before the connection is ready is silently discarded.
            if (_stream == null)
                return;
            try
            {
                // Any exception from Write counts as a lost connection: step 3, with reconnect
                // set.
                _stream.Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                Debug.Log("Send failed: " + e.Message);
                Disconnect(3, true);
            }
        }

        /// <summary>
        /// 完成连接，读取已到达的数据，把每个完整的包交给MyNetManager
        /// </summary>
        public void Dispatch()
        {
            if (_connecting != null)
            {
                // The connect is still pending, so there is nothing to read yet; the next call
                // checks again.
                if (!_connecting.IsCompleted)
                    return;
                // A connect that faulted or was canceled fails as step 1.
                bool ok = _connecting.Status == TaskStatus.RanToCompletion;
                _connecting = null;
                if (!ok)
                {
                    Disconnect(1, true);
                    return;
                }
                _stream = _client.GetStream();
                mySingleton<MyNetManager>.Instance.p_bConnecting = false;
            }
            if (_stream == null)
                return;
            try
            {
                // Only bytes that have already arrived are read, and Append keeps the count that
                // Read actually returned.
                int available = _client.Available;
                if (available > 0)
                {
                    byte[] more = new byte[available];
                    int read = _stream.Read(more, 0, available);
                    Append(more, read);
                }
                else if (_client.Client.Poll(0, SelectMode.SelectRead) && _client.Available == 0)
                {
                    Disconnect(2, true);
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.Log("Receive failed: " + e.Message);
                Disconnect(2, true);
                return;
            }
            // The _stream check ends the loop if the connection is closed while a packet is being
            // handled.
            while (_stream != null && _received.Length >= HeaderSize)
            {
                // Bytes 2–3 hold the total length: with 10 bytes buffered and a length of 6, one
                // 6-byte packet is cut off and 4 bytes stay for later.
                int size = ByteStream.ReadUShort(_received, 2);
                // A length below 4 would never consume any bytes, so the loop stops; it also waits
                // here until the whole packet has arrived.
                if (size < HeaderSize || _received.Length < size)
                    break;
                MyNetReceiveResult result = new MyNetReceiveResult();
                result.m_iType = ByteStream.ReadUShort(_received, 0);
                // m_Data holds the whole packet, header included, not only the body.
                result.m_Data = new byte[size];
                Array.Copy(_received, result.m_Data, size);
                byte[] rest = new byte[_received.Length - size];
                Array.Copy(_received, size, rest, 0, rest.Length);
                _received = rest;
                MyNetManager.FindControllerHandler(result);
            }
        }

        private void Append(byte[] data, int count)
        {
            byte[] all = new byte[_received.Length + count];
            Array.Copy(_received, all, _received.Length);
            Array.Copy(data, 0, all, _received.Length, count);
            _received = all;
        }
    }
}

namespace mypacket
{
    /// <summary>
    /// 包头：类型和包的总长度（包头加消息体）
    /// </summary>
    public class PacketBase
    {
        public ushort type;
        /// <summary>
        /// Dispatch reads this as the whole packet length, header included, so a 10-byte body needs
        /// 14 here.
        /// </summary>
        public ushort body_size;

        /// <summary>
        /// Type first, then length, each little-endian, giving the 4-byte header Dispatch parses.
        /// </summary>
        public void Serialize(ref MyNet.ByteStream writer)
        {
            writer.Write(type);
            writer.Write(body_size);
        }
    }
}
