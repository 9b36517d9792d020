// Stand-in for the Star-Twine matchmaking server (masterserver.example:45295), written for this project:
// keeps a lobby in memory, pairs players whose levels match and introduces them. Usage: MasterServer.exe [port]
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Lidgren.Network;

class MasterServer
{
    class Player
    {
        public IPEndPoint Ep;
        public byte Level;
        public int Seed;
    }

    // NetworkManager's rule (ANY=0, RANDOM=1, CUSTOM=2, FIXED=3): RANDOM only with RANDOM, FIXED only
    // with FIXED, two CUSTOMs only with the same seed.
    static bool Match(Player a, Player b) =>
        (a.Level == 1) == (b.Level == 1) && (a.Level == 3) == (b.Level == 3) && !(a.Level == 2 && b.Level == 2 && a.Seed != b.Seed);

    static void Main(string[] args)
    {
        var config = new NetPeerConfiguration("StarTwineMasterServer");
        config.Port = args.Length > 0 ? int.Parse(args[0]) : 45295;
        config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
        var peer = new NetPeer(config);
        peer.Start();
        Console.WriteLine("Master server listening on 127.0.0.1:" + peer.Port);
        var lobby = new List<Player>();
        while (true)
        {
            var m = peer.ReadMessage();
            if (m == null)
            {
                Thread.Sleep(5);
                continue;
            }
            if (m.MessageType != NetIncomingMessageType.UnconnectedData)
                continue;
            var from = m.SenderEndpoint;
            try
            {
                byte kind = m.ReadByte();
                if (kind == 4)
                {
                    lobby.RemoveAll(p => p.Ep.Equals(from));
                    Console.WriteLine("Removed " + from + " from the lobby; " + lobby.Count + " waiting");
                }
                else if (kind == 3)
                {
                    byte version = m.ReadByte();
                    if (version != 0)
                    {
                        var reply = peer.CreateMessage();
                        reply.Write((byte)5);
                        peer.SendUnconnectedMessage(reply, from);
                        Console.WriteLine("Refused " + from + ": unknown version " + version);
                        continue;
                    }
                    var claimed = m.ReadIPEndPoint();
                    var me = new Player { Ep = from, Level = m.ReadByte() };
                    if (me.Level == 2)
                        me.Seed = m.ReadInt32();
                    lobby.RemoveAll(p => p.Ep.Equals(from));
                    var first = lobby.Find(p => Match(p, me));
                    if (first == null)
                    {
                        lobby.Add(me);
                        Console.WriteLine("Registered " + from + " (says " + claimed + "), level " + me.Level + ", seed " + me.Seed + "; " + lobby.Count + " waiting");
                    }
                    else
                    {
                        lobby.Remove(first);
                        peer.Introduce(first.Ep, from);
                        Console.WriteLine("Introduced " + first.Ep + " (waits) and " + from + " (connects), level " + first.Level + "/" + me.Level);
                    }
                }
                else
                    Console.WriteLine("Ignored message " + kind + " from " + from);
            }
            catch (Exception e)
            {
                Console.WriteLine("Bad message from " + from + ": " + e.Message);
            }
        }
    }
}
