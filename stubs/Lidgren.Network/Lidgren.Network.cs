// Stand-in for the Lidgren.Network library, written for the Star-Twine project: a small UDP peer
// library (loopback only) with just the members that NetworkManager and the stand-in master server call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Lidgren.Network
{
    public enum NetIncomingMessageType
    {
        StatusChanged, Data, UnconnectedData, DiscoveryRequest, DiscoveryResponse, ConnectionLatencyUpdated,
        RequestForNatIntroduction, NatIntroductionSuccess, DebugMessage, VerboseDebugMessage, WarningMessage, ErrorMessage
    }

    public enum NetConnectionStatus { Connected, Disconnected }

    public enum NetPeerStatus { NotRunning, Running, ShutdownRequested }

    public enum NetDeliveryMethod { ReliableUnordered, ReliableOrdered }

    public class NetException : Exception
    {
        public NetException(string message) : base(message)
        {
        }
    }

    public static class NetUtility
    {
        // This machine only: the "own address" is the loopback one.
        public static IPAddress GetMyAddress(out IPAddress mask)
        {
            mask = new IPAddress(new byte[] { 255, 0, 0, 0 });
            return IPAddress.Loopback;
        }

        // Null when the name can't be resolved to an IPv4 address.
        public static IPAddress Resolve(string host)
        {
            try
            {
                return Dns.GetHostAddresses(host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }

    public class NetPeerConfiguration
    {
        // Lidgren's defaults that the callers rely on; the rest must be enabled.
        internal readonly HashSet<NetIncomingMessageType> Enabled = new HashSet<NetIncomingMessageType>
        {
            NetIncomingMessageType.StatusChanged, NetIncomingMessageType.Data
        };
        public int Port;
        public int MaximumConnections = 32;
        public float PingInterval = 4f;

        /// <summary>
        /// The app identifier is ignored here, so peers with any identifier can connect; Lidgren
        /// keeps it and refuses peers whose identifier differs.
        /// </summary>
        public NetPeerConfiguration(string appIdentifier)
        {
        }

        public void EnableMessageType(NetIncomingMessageType type) => Enabled.Add(type);
    }

    public class NetOutgoingMessage
    {
        readonly BinaryWriter w = new BinaryWriter(new MemoryStream());

        internal NetOutgoingMessage()
        {
        }

        internal byte[] Data => ((MemoryStream)w.BaseStream).ToArray();
        public void Write(byte v) => w.Write(v);
        public void Write(int v) => w.Write(v);
        public void Write(long v) => w.Write(v);
        public void Write(float v) => w.Write(v);
        public void Write(string v) => w.Write(v);

        public void Write(IPEndPoint v)
        {
            Write(v.Address.ToString());
            Write(v.Port);
        }
    }

    public class NetIncomingMessage
    {
        readonly BinaryReader r;
        public readonly NetIncomingMessageType MessageType;
        public readonly IPEndPoint SenderEndpoint;
        public readonly int LengthBits;

        internal NetIncomingMessage(NetIncomingMessageType type, IPEndPoint sender, byte[] data)
        {
            MessageType = type;
            SenderEndpoint = sender;
            LengthBits = data.Length * 8;
            r = new BinaryReader(new MemoryStream(data));
        }

        T Read<T>(Func<BinaryReader, T> read)
        {
            try
            {
                return read(r);
            }
            catch (Exception e)
            {
                throw new NetException("Reading past the end of the message: " + e.Message);
            }
        }

        public byte ReadByte() => Read(x => x.ReadByte());
        public int ReadInt32() => Read(x => x.ReadInt32());
        public long ReadInt64() => Read(x => x.ReadInt64());
        public float ReadFloat() => Read(x => x.ReadSingle());
        public string ReadString() => Read(x => x.ReadString());
        public IPEndPoint ReadIPEndPoint() => new IPEndPoint(IPAddress.Parse(ReadString()), ReadInt32());
    }

    public class NetConnection
    {
        internal readonly IPEndPoint Ep;
        internal bool Connected;
        internal int SendSeq, RecvNext;
        internal double LastHeard, LastPing, LastResend = -1;
        internal readonly Dictionary<int, byte[]> Unacked = new Dictionary<int, byte[]>(), Early = new Dictionary<int, byte[]>();

        internal NetConnection(IPEndPoint ep, double now)
        {
            Ep = ep;
            LastHeard = now;
        }
    }

    public class NetPeer
    {
        // Wire format: one kind byte, then the body.
        enum PacketKind : byte { Connect, Accept, Data, Ack, Ping, Pong, Bye, Discover, Found, Unconnected, Intro, Punch }

        static readonly byte[] None = new byte[0];
        readonly NetPeerConfiguration cfg;
        readonly ConcurrentQueue<NetIncomingMessage> queue = new ConcurrentQueue<NetIncomingMessage>();
        readonly List<NetConnection> conns = new List<NetConnection>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        Socket sock;
        Thread thread;
        volatile NetPeerStatus status;

        public NetPeer(NetPeerConfiguration config)
        {
            cfg = config;
        }

        public NetPeerStatus Status => status;
        public int Port { get; private set; }
        double Now => clock.Elapsed.TotalSeconds;

        public void Start()
        {
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                // Binds to the loopback address only, so peers on other machines can't reach it;
                // Lidgren binds to the configuration's local address, which defaults to any
                // address.
                s.Bind(new IPEndPoint(IPAddress.Loopback, cfg.Port));
            }
            catch
            {
                s.Close();
                throw;
            }
            sock = s;
            Port = ((IPEndPoint)s.LocalEndPoint).Port;
            status = NetPeerStatus.Running;
            thread = new Thread(Loop) { IsBackground = true, Name = "NetPeer " + Port };
            thread.Start();
        }

        // Tells every connection goodbye, then stops and releases the port before returning.
        public void Shutdown(string bye)
        {
            if (status != NetPeerStatus.Running)
                return;
            status = NetPeerStatus.ShutdownRequested;
            lock (conns)
            {
                foreach (var c in conns)
                    Send(c.Ep, PacketKind.Bye, Text(bye));
                conns.Clear();
            }
            // Waits for the network thread and closes the socket before returning; Lidgren's
            // Shutdown only requests it and lets its network thread finish later.
            thread.Join();
            sock.Close();
            status = NetPeerStatus.NotRunning;
        }

        public NetIncomingMessage ReadMessage()
        {
            NetIncomingMessage m;
            return queue.TryDequeue(out m) ? m : null;
        }

        /// <summary>
        /// Does nothing here; Lidgren returns the message to its internal pool for reuse.
        /// </summary>
        public void Recycle(NetIncomingMessage message)
        {
        }

        public NetOutgoingMessage CreateMessage() => new NetOutgoingMessage();

        public NetConnection Connect(IPEndPoint remote)
        {
            lock (conns)
            {
                var c = conns.Find(x => x.Ep.Equals(remote));
                if (c == null)
                    conns.Add(c = new NetConnection(remote, Now));
                return c;
            }
        }

        public List<NetConnection> Connections
        {
            get
            {
                lock (conns)
                    return conns.Where(c => c.Connected).ToList();
            }
        }

        public int ConnectionsCount => Connections.Count;

        // Both methods are delivered reliably and in order (one sequence per connection); channel is ignored.
        public void SendMessage(NetOutgoingMessage msg, List<NetConnection> recipients, NetDeliveryMethod method, int channel)
        {
            lock (conns)
                foreach (var c in recipients.Where(c => c.Connected && conns.Contains(c)))
                {
                    var packet = Packet(PacketKind.Data, BitConverter.GetBytes(c.SendSeq).Concat(msg.Data));
                    c.Unacked[c.SendSeq++] = packet;
                    sock.SendTo(packet, c.Ep);
                }
        }

        public void SendUnconnectedMessage(NetOutgoingMessage msg, IPEndPoint recipient) => Send(recipient, PacketKind.Unconnected, msg.Data);

        /// <summary>
        /// Sends one discovery packet to the loopback port; Lidgren broadcasts the request on the
        /// local network.
        /// </summary>
        public void DiscoverLocalPeers(int port) => Send(new IPEndPoint(IPAddress.Loopback, port), PacketKind.Discover, None);

        public void SendDiscoveryResponse(NetOutgoingMessage msg, IPEndPoint recipient) => Send(recipient, PacketKind.Found, msg.Data);

        // For the master server: the waiter gets RequestForNatIntroduction and punches to the connector,
        // who gets NatIntroductionSuccess from the waiter's endpoint.
        public void Introduce(IPEndPoint waiter, IPEndPoint connector)
        {
            var m = new NetOutgoingMessage();
            m.Write(connector);
            Send(waiter, PacketKind.Intro, m.Data);
        }

        static byte[] Packet(PacketKind kind, IEnumerable<byte> body) => new[] { (byte)kind }.Concat(body).ToArray();

        static byte[] Text(string s)
        {
            var m = new NetOutgoingMessage();
            m.Write(s);
            return m.Data;
        }

        void Send(IPEndPoint to, PacketKind kind, byte[] body) => sock.SendTo(Packet(kind, body), to);

        void Enqueue(NetIncomingMessageType type, IPEndPoint from, byte[] data)
        {
            if (cfg.Enabled.Contains(type))
                queue.Enqueue(new NetIncomingMessage(type, from, data));
        }

        void SetStatus(NetConnection c, NetConnectionStatus s, string reason)
        {
            c.Connected = s == NetConnectionStatus.Connected;
            if (!c.Connected)
                conns.Remove(c);
            Enqueue(NetIncomingMessageType.StatusChanged, c.Ep, new[] { (byte)s }.Concat(Text(reason)).ToArray());
        }

        void Loop()
        {
            var buf = new byte[65536];
            while (status == NetPeerStatus.Running)
            {
                try
                {
                    if (sock.Poll(10000, SelectMode.SelectRead))
                    {
                        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        int n = sock.ReceiveFrom(buf, ref from);
                        if (n > 0)
                            lock (conns)
                                Handle((PacketKind)buf[0], buf.Skip(1).Take(n - 1).ToArray(), (IPEndPoint)from);
                    }
                    lock (conns)
                        Tick();
                }
                catch (Exception)
                {
                    // A malformed packet or a refused send: keep running.
                }
            }
        }

        void Handle(PacketKind kind, byte[] b, IPEndPoint from)
        {
            var c = conns.Find(x => x.Ep.Equals(from));
            if (c != null)
                c.LastHeard = Now;
            switch (kind)
            {
                case PacketKind.Connect:
                    if (c == null && conns.Count >= cfg.MaximumConnections)
                    {
                        Send(from, PacketKind.Bye, Text("Server full"));
                        break;
                    }
                    if (c == null)
                        conns.Add(c = new NetConnection(from, Now));
                    Send(from, PacketKind.Accept, None);
                    if (!c.Connected)
                        SetStatus(c, NetConnectionStatus.Connected, "Connected");
                    break;
                case PacketKind.Accept:
                    if (c != null && !c.Connected)
                        SetStatus(c, NetConnectionStatus.Connected, "Connected");
                    break;
                case PacketKind.Data:
                    if (c == null || !c.Connected)
                        break;
                    int seq = BitConverter.ToInt32(b, 0);
                    Send(from, PacketKind.Ack, b.Take(4).ToArray());
                    if (seq >= c.RecvNext)
                        c.Early[seq] = b.Skip(4).ToArray();
                    for (byte[] p; c.Early.TryGetValue(c.RecvNext, out p); c.Early.Remove(c.RecvNext++))
                        Enqueue(NetIncomingMessageType.Data, from, p);
                    break;
                case PacketKind.Ack:
                    c?.Unacked.Remove(BitConverter.ToInt32(b, 0));
                    break;
                case PacketKind.Ping:
                    if (c != null)
                        Send(from, PacketKind.Pong, b);
                    break;
                case PacketKind.Pong:
                    if (c != null)
                        Enqueue(NetIncomingMessageType.ConnectionLatencyUpdated, from, BitConverter.GetBytes((float)(Now - BitConverter.ToDouble(b, 0))));
                    break;
                case PacketKind.Bye:
                    if (c != null)
                        SetStatus(c, NetConnectionStatus.Disconnected, new NetIncomingMessage(0, from, b).ReadString());
                    break;
                case PacketKind.Discover:
                    Enqueue(NetIncomingMessageType.DiscoveryRequest, from, None);
                    break;
                case PacketKind.Found:
                    Enqueue(NetIncomingMessageType.DiscoveryResponse, from, b);
                    break;
                case PacketKind.Unconnected:
                    Enqueue(NetIncomingMessageType.UnconnectedData, from, b);
                    break;
                case PacketKind.Intro:
                    Enqueue(NetIncomingMessageType.RequestForNatIntroduction, from, None);
                    Send(new NetIncomingMessage(0, from, b).ReadIPEndPoint(), PacketKind.Punch, None);
                    break;
                case PacketKind.Punch:
                    Enqueue(NetIncomingMessageType.NatIntroductionSuccess, from, None);
                    break;
            }
        }

        // Handshake resends, pings, resends of unacked data, and the silence timeout.
        void Tick()
        {
            double now = Now;
            foreach (var c in conns.ToList())
            {
                if (now - c.LastHeard > Math.Max(5f, cfg.PingInterval * 2.5f))
                    SetStatus(c, NetConnectionStatus.Disconnected, "Connection timed out");
                else if (!c.Connected && now - c.LastResend > 0.5)
                    Send(c.Ep, PacketKind.Connect, None);
                else if (c.Connected && now - c.LastPing > cfg.PingInterval)
                {
                    c.LastPing = now;
                    Send(c.Ep, PacketKind.Ping, BitConverter.GetBytes(now));
                }
                else if (c.Unacked.Count > 0 && now - c.LastResend > 0.2)
                    foreach (var p in c.Unacked.Values)
                        sock.SendTo(p, c.Ep);
                else
                    continue;
                c.LastResend = now;
            }
        }
    }
}
