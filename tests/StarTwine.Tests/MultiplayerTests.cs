/*
 * Plays networked games against scripted Peer objects: the game hosts or searches on the LAN port,
 * or registers with a master server started as a separate process. Pump drives the game in 1/60 s
 * frames and polls a peer between them until a condition holds or real time runs out. The tests
 * read NetworkManager's private gameState as its name ("Idle", "Hosting", "Playing"). They cover
 * the lockstep wait for a peer's turn and applying a peer's build command, as well as chat,
 * surrender and disconnect. They also cover level matching when searching, the Any level, the
 * nickname check and cancelling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using LSystemSpace;
using Xunit;

namespace StarTwine.Tests
{
    public class MultiplayerTests : GameTest
    {
        /// <summary>
        /// The port the game's LAN host is discovered on; the search tests bind a hosting Peer to
        /// it instead.
        /// </summary>
        const int Port = 42735;
        readonly List<Peer> peers = new List<Peer>();

        public MultiplayerTests(GameFixture fixture) : base(fixture)
        {
            // Set after the base Reset has reloaded settings, so Host and Search pass the nickname
            // check that EmptyNicknameIsRefused exercises.
            Settings.Instance.MULTIPLAYER_NICKNAME = "Tester";
        }

        public override void Dispose()
        {
            // Peers close before the base Reset reinitialises the NetworkManager.
            peers.ForEach(p => p.Dispose());
            base.Dispose();
        }

        static NetworkManager Net
        {
            get { return NetworkManager.Instance; }
        }

        static string State
        {
            // Reflection reaches the private field; ToString on the value gives its name, which
            // the tests compare as a string.
            get { return typeof(NetworkManager).GetField("gameState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Net).ToString(); }
        }

        static string LastChatLine
        {
            // The chat line's text is the first inner label of the last log entry.
            get { return ((Label)Screens.chatArea.logArea.InnerElements.Last().InnerElements[0]).param; }
        }

        Peer NewPeer(int port = 0)
        {
            Peer peer = new Peer(port);
            peers.Add(peer);
            return peer;
        }

        // Frames of 1/60 s while the peer answers, until the condition holds or 10 s of real time pass.
        bool Pump(Func<bool> until, Peer peer = null, double seconds = 10)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // The condition is checked before each frame and once more at the end, so the result
            // is the condition's final value. With until = () => false, this only runs frames for
            // the given time.
            while (!until() && clock.Elapsed.TotalSeconds < seconds)
            {
                Game.Step(1 / 60f);
                if (peer != null)
                {
                    peer.Poll();
                }
            }
            return until();
        }

        void OpenMultiplayerMenu(string protocol, string level)
        {
            // Clicks Multiplayer only from the main menu, so a later call while already on the
            // multiplayer menu just changes the switchers.
            if (Screens.currentScreen == Screens.MainMenu)
            {
                Click(UIID.ID.Multiplayer);
            }
            Choose(FindSwitcher(Screens.MultiplayerMenu, UIID.ID.ProtocolSwitcher), protocol);
            Choose(FindSwitcher(Screens.MultiplayerMenu, UIID.ID.MultiplayerLevelSwitcher), level);
        }

        Peer JoinHostedGame()
        {
            OpenMultiplayerMenu("LAN", "Random");
            Click(UIID.ID.MultiplayerHostButton);
            Peer peer = NewPeer();
            peer.Net.DiscoverLocalPeers(Port);
            // Returns only after the game reports Playing, so the peer has found the host and the
            // level is set.
            Assert.True(Pump(() => State == "Playing", peer));
            return peer;
        }

        [Fact]
        public void LanHostAndAJoiningPeerPlayTheSameLevel()
        {
            Peer peer = JoinHostedGame();
            Game.Step(1 / 60f, true);

            Assert.True(peer.Connected);
            Assert.Equal(peer.Seed, Game.param.seed);
            Assert.True(Game.multiplayerMode);
            // The host is player 0; a game that joins by searching is player 1 (see the search
            // theory).
            Assert.Equal(0, Game.userPlayerIndex);
            Assert.All(Game.players, p => Assert.Equal("NetworkedPlayer", p.GetType().Name));
            Assert.Same(Screens.CountdownScreen, Screens.currentScreen);
        }

        [Fact]
        public void GameWaitsForThePeersFinishedTurn()
        {
            OpenMultiplayerMenu("LAN", "Random");
            Peer peer = NewPeer();
            // With turn acknowledgements off, the host runs ahead until it has to wait, which sets
            // lagging.
            peer.AcksTurns = false;
            Click(UIID.ID.MultiplayerHostButton);
            peer.Net.DiscoverLocalPeers(Port);
            Assert.True(Pump(() => Net.lagging, peer));
            float time = Game.totalLevelTime;
            // 0.2 s of real time pass while lagging; the unchanged totalLevelTime shows the level
            // clock stopped.
            Pump(() => false, peer, 0.2);
            Label countdown = Screens.CountdownScreen.elements.OfType<CountdownTimer>().Single();

            // The game has reached turn 2 while the peer has finished only turn 1, so the host
            // waits one turn ahead.
            Assert.Equal(1, peer.GameTurn);
            Assert.Equal(2, Net.currentTurn);
            Assert.Equal(time, Game.totalLevelTime);
            Assert.Equal("Waiting for player...", countdown.param);

            peer.Send(Peer.FinishedTurn, 1, 0.1f);
            // Finishing turn 1 lets the host advance to turn 3; one more frame clears lagging and
            // restarts the clock.
            Assert.True(Pump(() => Net.currentTurn == 3, peer));
            Game.Step(1 / 60f);
            Assert.False(Net.lagging);
            Assert.True(Game.totalLevelTime > time);
            Assert.StartsWith("Game starts in", countdown.param);
        }

        [Fact]
        public void PeersBuildCommandIsAppliedWhenItsTurnExecutes()
        {
            Peer peer = JoinHostedGame();
            Player opponent = Game.players[1];
            Assert.True(Pump(() => Net.currentTurn >= 3, peer));
            int turn = Net.currentTurn;
            // A vertex from the middle edge, converted to fixed point; raw values are sent so both
            // sides agree on the exact position.
            FVector3 at = new FVector3(Game.lsystem.edges[Game.lsystem.edges.Count / 2][1]);
            peer.Send(Peer.BuildCommand, turn, (byte)Entity.ENERGY_NODE, at.X.RawValue, at.Y.RawValue, at.Z.RawValue);

            // While the turn is below turn + 2, the opponent keeps only its starting node. Sent at
            // turn 3, the command shows up only once turn 5 is reached.
            while (Net.currentTurn < turn + 2)
            {
                Assert.Single(opponent.entities[Entity.ENERGY_NODE]);
                Game.Step(1 / 60f);
                peer.Poll();
            }
            Assert.Equal(turn + 2, Net.currentTurn);
            Entity built = opponent.entities[Entity.ENERGY_NODE][1];
            // Raw fixed-point values are compared, so the build lands on exactly the sent
            // position.
            Assert.Equal(new[] { at.X.RawValue, at.Y.RawValue, at.Z.RawValue }, new[] { built.fPos.X.RawValue, built.fPos.Y.RawValue, built.fPos.Z.RawValue });
        }

        [Fact]
        public void DefenderFiresEveryHalfSecondAsInSkirmish()
        {
            Peer peer = JoinHostedGame();
            // Up to 30 s of real time for the countdown to finish.
            Assert.True(Pump(() => Game.countdownDone, peer, 30));
            Entity defender = Game.players[0].entities[Entity.DEFENDER][0];
            // An enemy node is placed right at the user's defender to measure how long it
            // survives.
            Entity node = Game.players[1].createEntity(Entity.ENERGY_NODE, defender.vertex.Position, true);
            float placed = Game.totalLevelTime;

            Assert.True(Pump(() => node.destroyed, peer));
            // The node must be destroyed after 0.9 to 1.1 s of level time.
            Assert.InRange(Game.totalLevelTime - placed, 0.9f, 1.1f);
        }

        [Fact]
        public void ChatFromThePeerShowsUnderItsNickname()
        {
            Peer peer = JoinHostedGame();
            Entity node = Game.players[1].entities[Entity.ENERGY_NODE][0], defender = Game.players[1].entities[Entity.DEFENDER][0];
            // Sends the game's own positions for the peer's starting node and defender with the
            // nickname "Peer", which the chat line then shows.
            peer.Send(Peer.StartingPositions, node.fPos.X.RawValue, node.fPos.Y.RawValue, node.fPos.Z.RawValue,
                defender.fPos.X.RawValue, defender.fPos.Y.RawValue, defender.fPos.Z.RawValue, "Peer");
            peer.Send(Peer.ChatMessage, "hello");

            Assert.True(Pump(() => Screens.chatArea.logArea.InnerElements.Count > 0, peer));
            Assert.Equal("Peer: hello", LastChatLine);
        }

        [Theory]
        [InlineData(true, "Opponent surrendered")]
        [InlineData(false, "Opponent disconnected")]
        public void PeerSurrenderingOrLeavingIsAVictory(bool surrenders, string line)
        {
            Peer peer = JoinHostedGame();
            if (surrenders)
            {
                // One case sends a surrender message; the other just disposes the peer, which both
                // test rows expect to be reported.
                peer.Send(Peer.Surrender);
            }
            else
            {
                peer.Dispose();
            }

            Assert.True(Pump(() => Screens.currentScreen == Screens.MultiplayerVictoryScreen, peer));
            Assert.True(Game.youWin);
            Assert.Equal(line, LastChatLine);
        }

        [Theory]
        [InlineData("Random", 0, false, false)]
        [InlineData("Random", 1, false, true)]
        [InlineData("Custom", 2, false, false)]
        [InlineData("Custom", 2, true, true)]
        public void SearchJoinsOnlyAHostWhoseLevelMatchesAndPlaysTheHostsLevel(string level, byte hostLevel, bool sameSeed, bool joins)
        {
            // Rows: Random against host level 0 stays apart, Random against 1 joins, and Custom
            // against 2 joins only when the host uses the level chosen here.
            OpenMultiplayerMenu("LAN", level);
            Peer host = NewPeer(Port);
            Click(UIID.ID.MultiplayerSearchButton);
            if (level == "Custom")
            {
                // Choosing and playing the first thumbnail sets LevelBrowser.selectedSeed, which
                // the matching host row uses.
                All(Screens.LevelSelectScreen).OfType<LevelThumbnail>().First().DoAction();
                Click(UIID.ID.CustomPlayButton);
            }
            int seed = sameSeed ? LevelBrowser.Instance.selectedSeed : 4242;
            host.Host(hostLevel, seed);

            // Rows that must not join wait only 1 s, and their result must be false.
            Assert.Equal(joins, Pump(() => State == "Playing", host, joins ? 10 : 1));
            Assert.Equal(joins, host.Connected);
            if (joins)
            {
                Assert.Equal(1, Game.userPlayerIndex);
                Assert.Equal(seed, Game.param.seed);
            }
        }

        [Fact]
        public void HostWithLevelAnyPlaysTheSeedThatTheJoiningPlayerAnswers()
        {
            OpenMultiplayerMenu("LAN", "Any");
            Click(UIID.ID.MultiplayerHostButton);
            Peer peer = NewPeer();
            // The joining peer answers 4242, which a host with level Any adopts instead of the
            // peer's own seed.
            peer.Answer = 4242;
            peer.Net.DiscoverLocalPeers(Port);

            Assert.True(Pump(() => State == "Playing", peer));
            Assert.NotEqual(4242, peer.Seed);
            Assert.Equal(4242, Game.param.seed);
        }

        [Fact]
        public void HostingACustomLevelOnLanWaitsForAPlayer()
        {
            OpenMultiplayerMenu("LAN", "Custom");
            Click(UIID.ID.MultiplayerHostButton);
            Click(UIID.ID.CustomPlayButton);

            Assert.Same(Screens.MultiplayerStatusScreen, Screens.currentScreen);
            Assert.Equal("Hosting", State);
        }

        [Fact]
        public void EmptyNicknameIsRefused()
        {
            // The empty nickname lasts only for this test, since Reset reloads settings.
            Settings.Instance.MULTIPLAYER_NICKNAME = "";
            OpenMultiplayerMenu("LAN", "Random");
            Click(UIID.ID.MultiplayerHostButton);

            Assert.False(Popup.hidden);
            Assert.Equal("Please enter a nickname.", PopupText);
            Assert.Same(Screens.MultiplayerMenu, Screens.currentScreen);
            Assert.Equal("Idle", State);

            Click(UIID.ID.NotificationOkButton);
            // After the popup is dismissed, Search is refused the same way and the state stays
            // Idle.
            Click(UIID.ID.MultiplayerSearchButton);
            Assert.False(Popup.hidden);
            Assert.Equal("Idle", State);
        }

        [Fact]
        public void CancelWhileHostingReturnsToTheMultiplayerMenuAndStopsListening()
        {
            OpenMultiplayerMenu("LAN", "Random");
            Click(UIID.ID.MultiplayerHostButton);
            Assert.Equal("Hosting", State);
            Click(UIID.ID.MultiplayerCancelButton);

            Assert.Same(Screens.MultiplayerMenu, Screens.currentScreen);
            Assert.Equal("Idle", State);
            // The host port is bound again here; this is the check that cancelling made the game
            // stop listening on it.
            NewPeer(Port);
            Click(UIID.ID.MultiplayerBackButton);
            Assert.Same(Screens.MainMenu, Screens.currentScreen);
        }

        [Fact]
        public void InternetSearchIsPairedThroughTheMasterServer()
        {
            // The server runs under mono from the test output folder, with its standard output
            // captured.
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MasterServer.exe"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            List<string> lines = new List<string>();
            using (Process server = Process.Start(start))
            {
                try
                {
                    // Lines arrive on another thread, hence the lock; a null line, which marks the
                    // end of output, is stored as empty.
                    server.OutputDataReceived += (s, e) => { lock (lines) lines.Add(e.Data ?? ""); };
                    server.BeginOutputReadLine();
                    Func<string, Func<bool>> said = word => () => { lock (lines) return lines.Any(l => l.StartsWith(word)); };
                    // The game searches only once the server has said it is listening.
                    Assert.True(Pump(said("Master server listening")));

                    OpenMultiplayerMenu("Internet", "Random");
                    Click(UIID.ID.MultiplayerSearchButton);
                    // The game registers first and waits in the lobby; the peer's matching request
                    // then gets the two introduced, and the game, as the waiting side, ends up
                    // host.
                    Assert.True(Pump(said("Registered")));
                    Peer peer = NewPeer();
                    IPEndPoint master = new IPEndPoint(Lidgren.Network.NetUtility.Resolve("masterserver.example"), 45295);
                    // Sends the same message shape the server parses: kind 3, version 0, the
                    // claimed endpoint, then the level.
                    peer.SendUnconnected(master, (byte)3, (byte)0, new IPEndPoint(IPAddress.Loopback, peer.Net.Port), (byte)NetCommon.MultiplayerLevel.RANDOM);

                    Assert.True(Pump(() => State == "Playing", peer));
                    Assert.Equal(peer.Seed, Game.param.seed);
                    Assert.True(Net.isHost);
                }
                finally
                {
                    // Killed in finally so the server never outlives a failing test.
                    server.Kill();
                }
            }
        }
    }
}
