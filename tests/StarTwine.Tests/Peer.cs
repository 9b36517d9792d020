using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Lidgren.Network;

namespace StarTwine.Tests
{
    // The other player: a Lidgren peer speaking NetworkManager's protocol.
    public sealed class Peer : IDisposable
    {
        /// <summary>
        /// The first byte of every data message; Receive acts on LevelSeed, FinishedTurn and
        /// ChatMessage and ignores the other kinds.
        /// </summary>
        public const byte LevelSeed = 0, BuildCommand = 1, FinishedTurn = 2, StartingPositions = 3, Surrender = 4, ChatMessage = 5;

        public readonly NetPeer Net;
        /// <summary>
        /// Connected mirrors the last status change, and AcksTurns decides whether each
        /// FinishedTurn received is echoed back.
        /// </summary>
        public bool Connected, AcksTurns = true;
        /// <summary>
        /// Seed stays -1 until a LevelSeed message arrives; GameTurn holds the last turn number
        /// received.
        /// </summary>
        public int Seed = -1, GameTurn;
        // The seed that a joining peer answers with: its own custom level, or else the host's.
        public int? Answer;
        public readonly List<string> Chat = new List<string>();
        /// <summary>
        /// Null means the joining role; a value, set by Host, means this peer hosts and answers
        /// discovery.
        /// </summary>
        byte? hostLevel;
        int hostSeed;

        public Peer(int port = 0)
        {
            NetPeerConfiguration config = new NetPeerConfiguration("StarTwine");
            config.Port = port;
            // ReadMessage only returns these message types if they are enabled on the
            // configuration before the peer starts.
            foreach (NetIncomingMessageType type in new[] { NetIncomingMessageType.DiscoveryRequest, NetIncomingMessageType.DiscoveryResponse, NetIncomingMessageType.NatIntroductionSuccess,
                NetIncomingMessageType.RequestForNatIntroduction, NetIncomingMessageType.UnconnectedData })
            {
                config.EnableMessageType(type);
            }
            Net = new NetPeer(config);
            Net.Start();
        }

        // Answers discovery and sends the level seed on connection, as a hosting NetworkManager does.
        public void Host(byte level, int seed)
        {
            hostLevel = level;
            hostSeed = seed;
        }

        /// <summary>
        /// Sends the parts in order on reliable ordered channel 0 to every current connection.
        /// </summary>
        public void Send(params object[] parts)
        {
            NetOutgoingMessage m = Net.CreateMessage();
            Write(m, parts);
            Net.SendMessage(m, Net.Connections, NetDeliveryMethod.ReliableOrdered, 0);
        }

        public void SendUnconnected(IPEndPoint to, params object[] parts)
        {
            NetOutgoingMessage m = Net.CreateMessage();
            Write(m, parts);
            Net.SendUnconnectedMessage(m, to);
        }

        /// <summary>
        /// The written type follows each part's boxed runtime type, so an int literal such as 1 is
        /// written as four bytes, not as a message kind byte. Any part that is not a byte, int,
        /// long, float or string is cast to IPEndPoint, and that cast throws for other types.
        /// </summary>
        static void Write(NetOutgoingMessage m, object[] parts)
        {
            foreach (object part in parts)
            {
                if (part is byte) m.Write((byte)part);
                else if (part is int) m.Write((int)part);
                else if (part is long) m.Write((long)part);
                else if (part is float) m.Write((float)part);
                else if (part is string) m.Write((string)part);
                else m.Write((IPEndPoint)part);
            }
        }

        public void Poll()
        {
            // Yields for a millisecond so Lidgren's network thread can queue messages before the
            // loop drains them.
            Thread.Sleep(1);
            for (NetIncomingMessage m; (m = Net.ReadMessage()) != null; )
            {
                switch (m.MessageType)
                {
                    case NetIncomingMessageType.StatusChanged:
                        // Any status other than Connected, such as a disconnect, clears the flag.
                        Connected = m.ReadByte() == (byte)NetConnectionStatus.Connected;
                        if (Connected && hostLevel.HasValue)
                        {
                            // When hosting, the payload is the kind byte, then the level byte,
                            // then the seed int.
                            Send(LevelSeed, hostLevel.Value, hostSeed);
                        }
                        break;
                    case NetIncomingMessageType.DiscoveryRequest:
                        if (hostLevel.HasValue)
                        {
                            NetOutgoingMessage answer = Net.CreateMessage();
                            // The seed is added only for the CUSTOM level; for any other level the
                            // response is the marker string and the level byte.
                            Write(answer, hostLevel == (byte)NetCommon.MultiplayerLevel.CUSTOM ? new object[] { "StarTwineHost", hostLevel.Value, hostSeed } : new object[] { "StarTwineHost", hostLevel.Value });
                            Net.SendDiscoveryResponse(answer, m.SenderEndpoint);
                        }
                        break;
                    case NetIncomingMessageType.DiscoveryResponse:
                        // Every response carrying this marker starts a connection, so two hosts
                        // answering would produce two Connect calls.
                        if (m.ReadString() == "StarTwineHost")
                        {
                            Net.Connect(m.SenderEndpoint);
                        }
                        break;
                    case NetIncomingMessageType.NatIntroductionSuccess:
                        Net.Connect(m.SenderEndpoint);
                        break;
                    case NetIncomingMessageType.Data:
                        Receive(m);
                        break;
                }
            }
        }

        /// <summary>
        /// Payload layout depends on role: a host gets back only the joiner's seed int, while a
        /// joiner gets the level byte and the seed.
        /// </summary>
        void Receive(NetIncomingMessage m)
        {
            switch (m.ReadByte())
            {
                case LevelSeed:
                    if (hostLevel.HasValue)
                    {
                        Seed = m.ReadInt32();
                    }
                    else
                    {
                        // The level byte is skipped; the joiner replies with Answer if set, else
                        // it echoes the host's seed.
                        m.ReadByte();
                        Seed = m.ReadInt32();
                        Send(LevelSeed, Answer ?? Seed);
                    }
                    break;
                case FinishedTurn:
                    GameTurn = m.ReadInt32();
                    if (AcksTurns)
                    {
                        // The acknowledgement repeats the turn number and adds the float 0.1.
                        Send(FinishedTurn, GameTurn, 0.1f);
                    }
                    break;
                case ChatMessage:
                    Chat.Add(m.ReadString());
                    break;
            }
        }

        public void Dispose()
        {
            Net.Shutdown("bye");
        }
    }
}
