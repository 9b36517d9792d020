/*
 * Runs a two-player lockstep match over a Lidgren peer: it finds or waits for an opponent, agrees
 * on a level seed, then exchanges build commands and turn-completion notices. HostGame or
 * SearchForGame rebuilds the peer. Update must run each frame to drain incoming messages into
 * ProcessMessage, and UpdateTurn advances the fixed-step turn clock during play. ProcessMessage
 * sets peerFinishedTurn, the peer's requested turn lengths and lastPings. UpdateTurn reads them to
 * decide when a turn may end and how long later turns last. Init resets this shared state and
 * shuts the old peer down.
 */
using LSystemSpace;
using System;
using System.Linq;

namespace LSystemSpace
{
    public class NetworkManager
    {
        /// <summary>
        /// Fixed port that the host binds and that LAN discovery probes; a searching peer leaves
        /// its own port unset.
        /// </summary>
        private const int PORT_NUMBER = 42735;
        /// <summary>
        /// Lower bound, in seconds, on the turn length UpdateTurn requests; it is applied before
        /// the 25% margin.
        /// </summary>
        private const float MIN_TURN_TIME = 0.02f;
        //lockstep constants
        private const float DEFAULT_TURN_TIME = 0.5f;
        /// <summary>
        /// Seconds between Lidgren pings; the resulting latency updates arrive as
        /// ConnectionLatencyUpdated messages that feed lastPings.
        /// </summary>
        private const float PING_INTERVAL = 2f;
        private const float MIN_LATENCY = 0.125f;
        private const float RANDOM_LATENCY = 0.25f;
        /// <summary>
        /// Size of the ring of recent latency samples; their maximum sets the requested turn
        /// length.
        /// </summary>
        private const int NUM_PINGS = 3;

        //NAT constants
        private const float NAT_TIMEOUT = 5f;

        /// <summary>
        /// Single instance, created on first use by CreateInstance and exposed through Instance.
        /// </summary>
        private static NetworkManager instance = null;

        /// <summary>
        /// Ring buffer of the last three latency readings in seconds, written at currentPingIndex;
        /// Init seeds every slot with the default turn length.
        /// </summary>
        public float[] lastPings = new float[NUM_PINGS];

        public bool foundHost = false;
        /// <summary>
        /// Status text describing the search, connection or error state.
        /// </summary>
        public string NetworkMessage = null;

        /// <summary>
        /// Turn the local side is simulating; Init sets it to 1 and UpdateTurn increments it each
        /// time a turn is committed.
        /// </summary>
        public int currentTurn = 0;
        /// <summary>
        /// Highest turn number the peer has reported finishing; it never decreases, because
        /// FinishedTurn handling keeps the maximum.
        /// </summary>
        int peerFinishedTurn = 0;
        /// <summary>
        /// Fixed-point time spent in the current turn, advanced by the fixed simulation step rather
        /// than by wall-clock time.
        /// </summary>
        public FInt timeThisTurn;

        public bool isHost = false;
        /// <summary>
        /// False while an Internet search does not yet know which side will host. In that state
        /// ProcessMessage also runs its hosting branch, so a Connected status can make this side
        /// the host.
        /// </summary>
        private bool knowsIfHost = true;
        /// <summary>
        /// Set by UpdateTurn when the turn time has run out but the peer has not yet confirmed the
        /// previous turn, so the game must wait.
        /// </summary>
        public bool lagging = false;

        public static NetworkManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Turn length in fixed-point seconds; UpdateTurn changes it only from turn 3 on.
        /// </summary>
        public FInt turnTime = FInt.Create(DEFAULT_TURN_TIME);
        /// <summary>
        /// Requested turn lengths form a pipeline that shifts one step per committed turn. The own
        /// values hold what went out with the two most recent FinishedTurn notices. The peer values
        /// are placed by their offset from currentTurn, with a 'next' slot for a notice that
        /// arrives one turn ahead.
        /// </summary>
        float lastTurnRequestedTurnTime = DEFAULT_TURN_TIME;
        float currentTurnRequestedTurnTime = DEFAULT_TURN_TIME;
        float lastTurnPeerRequestedTurnTime = DEFAULT_TURN_TIME;
        float currentTurnPeerRequestedTurnTime = DEFAULT_TURN_TIME;
        float nextTurnPeerRequestedTurnTime = DEFAULT_TURN_TIME;

        /// <summary>
        /// Next slot of lastPings to overwrite; it wraps modulo NUM_PINGS.
        /// </summary>
        int currentPingIndex = 0;

        //NAT stuff
        float timeSinceNATstarted = 0;
        bool NATStarted = false;

        /// <summary>
        /// First byte of every data message; both peers cast these values to and from a byte.
        /// </summary>
        public enum DataMessageType
        {
            LevelSeed,
            BuildCommand,
            FinishedTurn,
            StartingPositions,
            Surrender,
            ChatMessage
        }

        public enum NetworkGameState
        {
            Idle,
            Hosting,
            Searching,
            Playing
        }

        /// <summary>
        /// Chooses which branch of ProcessMessage handles a message: Hosting and Searching before a
        /// match, Playing once a level has been initialized.
        /// </summary>
        private NetworkGameState gameState = NetworkGameState.Idle;

        Lidgren.Network.NetPeer peer;
        /// <summary>
        /// Slot reused for the message currently being drained in Update.
        /// </summary>
        Lidgren.Network.NetIncomingMessage message;
        Lidgren.Network.NetPeerConfiguration config;

        /// <summary>
        /// Private so that construction goes through CreateInstance. HostGame and SearchForGame
        /// replace the configuration built here before they create any peer.
        /// </summary>
        private NetworkManager()
        {
            config = new Lidgren.Network.NetPeerConfiguration("StarTwine");
            config.Port = PORT_NUMBER;
            Init();

        }

        /// <summary>
        /// Returns the existing instance, creating it on the first call; later calls never reset
        /// its state.
        /// </summary>
        public static NetworkManager CreateInstance()
        {
            if (instance == null)
            {
                instance = new NetworkManager();
            }
            return instance;
        }

        /// <summary>
        /// Resets the turn pipeline, latency samples and turn counter, returns to Idle and asks any
        /// existing peer to shut down. It leaves isHost, knowsIfHost and the peer reference
        /// untouched, so HostGame and SearchForGame wait on the old peer's status before replacing
        /// it.
        /// </summary>
        public void Init()
        {
            gameState = NetworkGameState.Idle;

            if (peer != null)
                peer.Shutdown("");

            turnTime = FInt.Create(DEFAULT_TURN_TIME);
            lastTurnPeerRequestedTurnTime = DEFAULT_TURN_TIME;
            currentTurnPeerRequestedTurnTime = DEFAULT_TURN_TIME;
            nextTurnPeerRequestedTurnTime = DEFAULT_TURN_TIME;

            lastTurnRequestedTurnTime = DEFAULT_TURN_TIME;
            currentTurnRequestedTurnTime = DEFAULT_TURN_TIME;

            // Turns start at 1 while peerFinishedTurn is 0, so the first turn can end without
            // hearing from the peer and runs the commands for turn 0.
            currentTurn = 1;

            lastPings[0] = DEFAULT_TURN_TIME;
            lastPings[1] = DEFAULT_TURN_TIME;
            lastPings[2] = DEFAULT_TURN_TIME;

            peerFinishedTurn = 0;

            NATStarted = false;
        }

        /// <summary>
        /// Per-frame pump that hands every queued message to ProcessMessage and returns it to
        /// Lidgren's pool, then checks the NAT timeout.
        /// </summary>
        public void Update(float deltaT)
        {
            if (peer != null)
            {
                while ((message = peer.ReadMessage()) != null)
                {
                    ProcessMessage(message);
                    peer.Recycle(message);
                }

                //NAT
                if (NATStarted)
                {
                    // If a NAT introduction was requested but no success followed within
                    // NAT_TIMEOUT seconds, the whole search restarts with a fresh peer.
                    timeSinceNATstarted += deltaT;
                    //NAT connection timed out
                    if (timeSinceNATstarted > NAT_TIMEOUT)
                    {
                        Init();
                        SearchForGame();
                    }
                }
            }
        }

        /// <summary>
        /// Advances the lockstep clock by one fixed simulation step per call. A turn ends only when
        /// its time is used up and the peer has confirmed the previous turn. Then the method
        /// announces the turn with a requested length, runs every player's commands for the
        /// previous turn and starts the next turn. Every player is cast to NetworkedPlayer, so each
        /// must be one.
        /// </summary>
        public void UpdateTurn(float deltaT)
        {
            lagging = false;

            // These two checks are not an if/else, so a turn can end in the same call that pushes
            // timeThisTurn past turnTime. Once past, the clock stops until the peer catches up.
            if (timeThisTurn < turnTime)
            {
                timeThisTurn += LSystemGame.F_INT_SIMULATION_TIMESTEP;
            }
            if (timeThisTurn >= turnTime)
            {
                // Lockstep gate: the peer must have finished turn currentTurn - 1. Example: at
                // currentTurn 5, a peer that has reported turn 4 lets the turn end; a peer that
                // has reported only turn 3 sets lagging.
                if (peerFinishedTurn >= currentTurn - 1)
                {
                    // Both sides take the larger of the two lengths requested two turns earlier.
                    // Before turn 3 those slots still hold the default, so the length stays at
                    // DEFAULT_TURN_TIME.
                    if (currentTurn >= 3)
                        turnTime = FInt.Create(Math.Max(lastTurnRequestedTurnTime, lastTurnPeerRequestedTurnTime));

                    // Shift the pipeline before computing a new request, so 'last' now holds the
                    // value sent at the previous commit.
                    lastTurnRequestedTurnTime = currentTurnRequestedTurnTime;
                    lastTurnPeerRequestedTurnTime = currentTurnPeerRequestedTurnTime;
                    currentTurnPeerRequestedTurnTime = nextTurnPeerRequestedTurnTime;

                    // Without a connection, the request from the previous turn is sent again
                    // unchanged.
                    if (peer.ConnectionsCount > 0)
                    {
                        // The new request comes from the worst recent latency. It is clamped to at
                        // least two frames and MIN_TURN_TIME and at most 1 s, then raised by 25%.
                        // Example: pings of 0.10, 0.20 and 0.15 at 60 fps give 0.20, which is
                        // inside the clamps, so 0.25 s is requested.
                        currentTurnRequestedTurnTime = lastPings.Max();

                        currentTurnRequestedTurnTime = Math.Max(currentTurnRequestedTurnTime, LSystemGame.instance.deltaT * 2f);
                        currentTurnRequestedTurnTime = Math.Min(currentTurnRequestedTurnTime, 1f);
                        currentTurnRequestedTurnTime = Math.Max(currentTurnRequestedTurnTime, MIN_TURN_TIME);

                        currentTurnRequestedTurnTime *= 1.25f;
                    }

                    // FinishedTurn layout: type byte, int32 turn number, then the requested length
                    // as a float. The receiver checks only for the first 40 bits.
                    Lidgren.Network.NetOutgoingMessage outm = peer.CreateMessage();
                    outm.Write((byte)DataMessageType.FinishedTurn);
                    outm.Write(currentTurn);
                    outm.Write(currentTurnRequestedTurnTime);

                    // Sent on reliable ordered channel 0, like build commands, so any command sent
                    // before this notice reaches the peer before it.
                    peer.SendMessage(outm, peer.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 0);

                    // Commands for the previous turn run only here, after the peer has confirmed
                    // that turn.
                    foreach (Player player in LSystemGame.instance.players)
                    {
                        ((NetworkedPlayer)player).ExecuteCommands(currentTurn - 1);
                    }

                    currentTurn++;
                    timeThisTurn = FInt.Create(0);
                    // Starting positions and the nickname are sent once, as the third turn begins;
                    // the receiver ignores them after turn 5.
                    if (currentTurn == 3)
                    {
                        SendStartingPositions();
                    }
                }
                else
                {
                    // Time is up but the peer is behind, so the clock holds and the turn is
                    // retried on the next call.
                    lagging = true;
                }
            }
        }

        /// <summary>
        /// Dispatches one incoming message by connection phase. A hosting or role-unknown side
        /// answers LAN discovery and sends the level seed once connected. A searching side checks
        /// the host's level mode, connects and echoes the seed back. A playing side handles
        /// commands, turn notices, starting positions, surrender, chat, latency and disconnects.
        /// The blocks run in sequence, so when an earlier block changes gameState the same message
        /// can reach a later block. Library log text is printed in every phase.
        /// </summary>
        public void ProcessMessage(Lidgren.Network.NetIncomingMessage message)
        {
            try
            {
                //the server is searching for a player
                if ((gameState == NetworkGameState.Hosting) || !knowsIfHost)
                {
                    // Also entered while an Internet search has not learned its role, so that side
                    // can become host when it connects.
                    switch (message.MessageType)
                    {
                        case Lidgren.Network.NetIncomingMessageType.StatusChanged:
                            Lidgren.Network.NetConnectionStatus status = (Lidgren.Network.NetConnectionStatus)message.ReadByte();
                            Console.WriteLine("Received status changed message: " + status);
                            // The side that sees Connected here becomes host and sends LevelSeed:
                            // type byte, its level mode byte, then the seed. A CUSTOM host sends
                            // its selected seed; the others send a fresh random one.
                            if (status == Lidgren.Network.NetConnectionStatus.Connected)
                            {
                                NATStarted = false;
                                NetworkMessage = "Player found! Connecting...";
                                isHost = true;
                                knowsIfHost = true;
                                gameState = NetworkGameState.Hosting;
                                Console.WriteLine(message.ReadString());
                                Lidgren.Network.NetOutgoingMessage outm = peer.CreateMessage();
                                int seed;
                                if (Settings.Instance.MULTIPLAYER_LEVEL != NetCommon.MultiplayerLevel.CUSTOM)
                                {
                                    //Generate new level seed
                                    seed = LevelBrowser.Instance.r.Next();
                                }
                                else
                                {
                                    //use the set seed
                                    seed = LevelBrowser.Instance.selectedSeed;
                                }
                                outm.Write((byte)DataMessageType.LevelSeed);
                                outm.Write((byte)Settings.Instance.MULTIPLAYER_LEVEL);
                                outm.Write(seed);
                                peer.SendMessage(outm, peer.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 0);
                                Console.WriteLine("Sending seed");
                                // CUSTOM and FIXED hosts start the level with their own seed at
                                // once. RANDOM and ANY hosts wait for the joiner to echo a
                                // LevelSeed, which the Data case below handles by starting with
                                // the seed it carries.
                                if (Settings.Instance.MULTIPLAYER_LEVEL != NetCommon.MultiplayerLevel.RANDOM && Settings.Instance.MULTIPLAYER_LEVEL != NetCommon.MultiplayerLevel.ANY)
                                {
                                    gameState = NetworkGameState.Playing;
                                    isHost = true;
                                    LSystemGame.instance.InitializeLevel(false, false, null, seed);
                                }
                            }
                            break;
                        case Lidgren.Network.NetIncomingMessageType.Data:
                            Console.WriteLine("Received Data");
                            if (message.LengthBits >= 8)
                            {
                                switch ((DataMessageType)message.ReadByte())
                                {
                                    case DataMessageType.LevelSeed:
                                        // The joiner's echo is the type byte plus an int32 seed,
                                        // 40 bits in all, with no mode byte.
                                        if (message.LengthBits >= 40)
                                        {
                                            int seed = message.ReadInt32();
                                            gameState = NetworkGameState.Playing;
                                            isHost = true;
                                            LSystemGame.instance.InitializeLevel(false, false, null, seed);
                                        }
                                        break;
                                }
                            }
                            break;
                        case Lidgren.Network.NetIncomingMessageType.DiscoveryRequest:
                            // Only LAN hosts answer discovery. The reply is a fixed marker string,
                            // the level mode byte and, for CUSTOM, the seed.
                            if (Settings.Instance.MULTIPLAYER_PROTOCOL != Settings.MultiplayerProtocol.LAN)
                                break;
                            Lidgren.Network.NetOutgoingMessage outm1 = peer.CreateMessage();
                            outm1.Write("StarTwineHost");
                            outm1.Write((byte)Settings.Instance.MULTIPLAYER_LEVEL);
                            if (Settings.Instance.MULTIPLAYER_LEVEL == NetCommon.MultiplayerLevel.CUSTOM)
                            {
                                outm1.Write(LevelBrowser.Instance.selectedSeed);
                            }
                            peer.SendDiscoveryResponse(outm1, message.SenderEndpoint);
                            Console.WriteLine("Sending discovery response");
                            break;
                    }
                }

                //the player is searching for the server
                if (gameState == NetworkGameState.Searching)
                {
                    // Searching side: connects to a compatible host found through discovery or NAT
                    // introduction, then answers the host's LevelSeed.
                    switch (message.MessageType)
                    {
                        case Lidgren.Network.NetIncomingMessageType.StatusChanged:
                            Console.WriteLine("Received status changed message: " + (Lidgren.Network.NetConnectionStatus)message.ReadByte());
                            break;
                        case Lidgren.Network.NetIncomingMessageType.UnconnectedData:
                            if (message.LengthBits >= 8)
                            {
                                // An unconnected message whose first byte equals the ChatMessage
                                // value is shown as an outdated-version notice.
                                if (message.ReadByte() == (byte)DataMessageType.ChatMessage)
                                {
                                    NetworkMessage = "You are using an outdated version.\nPlease update to the newest version before playing online.";
                                }
                            }
                            break;
                        case Lidgren.Network.NetIncomingMessageType.Data:
                            Console.WriteLine("Received Data");
                            if (message.LengthBits >= 8)
                            {
                                switch ((DataMessageType)message.ReadByte())
                                {
                                    case DataMessageType.LevelSeed:
                                        // The host's LevelSeed is type, mode and int32 seed: 8 + 8
                                        // + 32 = 48 bits.
                                        if (message.LengthBits >= 48)
                                        {
                                            NetCommon.MultiplayerLevel hostLevel = (NetCommon.MultiplayerLevel)message.ReadByte();
                                            NetCommon.MultiplayerLevel myLevel = Settings.Instance.MULTIPLAYER_LEVEL;
                                            int seed = message.ReadInt32();

                                            // Modes match when RANDOM meets only RANDOM, FIXED
                                            // meets only FIXED, and two CUSTOM sides hold the same
                                            // seed. ANY pairs with ANY or CUSTOM. On a mismatch
                                            // the message is ignored and the side stays Searching.
                                            if ((myLevel == NetCommon.MultiplayerLevel.RANDOM && hostLevel != NetCommon.MultiplayerLevel.RANDOM) || (myLevel != NetCommon.MultiplayerLevel.RANDOM && hostLevel == NetCommon.MultiplayerLevel.RANDOM) || (myLevel == NetCommon.MultiplayerLevel.FIXED && hostLevel != NetCommon.MultiplayerLevel.FIXED) || (myLevel != NetCommon.MultiplayerLevel.FIXED && hostLevel == NetCommon.MultiplayerLevel.FIXED) || (myLevel == NetCommon.MultiplayerLevel.CUSTOM && hostLevel == NetCommon.MultiplayerLevel.CUSTOM && (LevelBrowser.Instance.selectedSeed != seed)))
                                            {
                                                break;
                                            }

                                            // A CUSTOM joiner always plays its own selected seed.
                                            // Example: a CUSTOM joiner with seed 7 and an ANY host
                                            // pass the check; the joiner echoes 7, and the host's
                                            // Data handler also starts with 7.
                                            if (Settings.Instance.MULTIPLAYER_LEVEL == NetCommon.MultiplayerLevel.CUSTOM)
                                            {
                                                seed = LevelBrowser.Instance.selectedSeed;
                                            }

                                            // The echo carries only type and seed, matching the
                                            // host's 40-bit check.
                                            Lidgren.Network.NetOutgoingMessage outm = peer.CreateMessage();
                                            outm.Write((byte)DataMessageType.LevelSeed);
                                            outm.Write(seed);
                                            peer.SendMessage(outm, peer.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 0);
                                            gameState = NetworkGameState.Playing;
                                            isHost = false;
                                            LSystemGame.instance.InitializeLevel(false, false, null, seed);
                                        }
                                        break;
                                }
                            }
                            break;

                        case Lidgren.Network.NetIncomingMessageType.DiscoveryResponse:
                            if (Settings.Instance.MULTIPLAYER_PROTOCOL == Settings.MultiplayerProtocol.LAN)
                            {
                                // The marker string filters out unrelated discovery replies; the
                                // same compatibility rule as for LevelSeed then decides whether to
                                // connect.
                                if (message.ReadString().Equals("StarTwineHost"))
                                {
                                    NetCommon.MultiplayerLevel serverMode = (NetCommon.MultiplayerLevel)message.ReadByte();
                                    NetCommon.MultiplayerLevel myLevel = Settings.Instance.MULTIPLAYER_LEVEL;

                                    // Because of short-circuit evaluation, the seed is read only
                                    // when both sides are CUSTOM, the one case in which a CUSTOM
                                    // host wrote it.
                                    if (!((myLevel == NetCommon.MultiplayerLevel.RANDOM && serverMode != NetCommon.MultiplayerLevel.RANDOM) || (myLevel != NetCommon.MultiplayerLevel.RANDOM && serverMode == NetCommon.MultiplayerLevel.RANDOM) || (myLevel == NetCommon.MultiplayerLevel.FIXED && serverMode != NetCommon.MultiplayerLevel.FIXED) || (myLevel != NetCommon.MultiplayerLevel.FIXED && serverMode == NetCommon.MultiplayerLevel.FIXED) || (myLevel == NetCommon.MultiplayerLevel.CUSTOM && serverMode == NetCommon.MultiplayerLevel.CUSTOM && (LevelBrowser.Instance.selectedSeed != message.ReadInt32()))))
                                    {
                                        peer.Connect(message.SenderEndpoint);
                                        NetworkMessage = "Game found! Connecting...";
                                    }

                                }
                            }
                            break;

                        case Lidgren.Network.NetIncomingMessageType.RequestForNatIntroduction:
                            // NAT punch-through has begun; Update restarts the search if no
                            // success follows within NAT_TIMEOUT.
                            NetworkMessage = "Player found! Connecting...";
                            //reset NAT request timer
                            timeSinceNATstarted = 0;
                            NATStarted = true;
                            break;
                        case Lidgren.Network.NetIncomingMessageType.NatIntroductionSuccess:
                            //nat introduction
                            NATStarted = false;
                            // The introduction succeeded, so this side connects to the introduced
                            // endpoint. Setting knowsIfHost keeps the hosting branch from handling
                            // its later messages.
                            peer.Connect(message.SenderEndpoint);
                            NetworkMessage = "Player found! Connecting...";
                            knowsIfHost = true;
                            isHost = false;
                            break;
                    }
                }
                else if (gameState == NetworkGameState.Playing)
                {
                    // Playing phase: each data payload is length-checked against its full layout
                    // before it is read.
                    switch (message.MessageType)
                    {
                        case Lidgren.Network.NetIncomingMessageType.Data:
                            if (message.LengthBits < 8)
                                break;
                            switch ((DataMessageType)message.ReadByte())
                            {
                                case DataMessageType.BuildCommand:
                                    // Type byte, int32 turn, entity byte and three raw int64
                                    // coordinates: 8 + 32 + 8 + 3 × 64 = 240 bits, the layout
                                    // SendBuildCommand writes.
                                    if (message.LengthBits < 240)
                                        break;
                                    BuildCommand command = new BuildCommand();
                                    command.turn = message.ReadInt32();
                                    command.whichEntity = message.ReadByte();
                                    command.fPos.X = FInt.Create(message.ReadInt64(),false);
                                    command.fPos.Y = FInt.Create(message.ReadInt64(), false);
                                    command.fPos.Z = FInt.Create(message.ReadInt64(), false);
                                    // The command belongs to the opponent, which is slot 1 on the
                                    // host and slot 0 on the joiner.
                                    if (!isHost)
                                    {
                                        ((NetworkedPlayer)LSystemGame.instance.players[0]).AddCommand(command);
                                    }
                                    else if(isHost)
                                    {
                                        ((NetworkedPlayer)LSystemGame.instance.players[1]).AddCommand(command);
                                    }
                                    break;
                                case DataMessageType.FinishedTurn:
                                    // 40 bits covers only the type and turn. The float after them
                                    // is read in at most one of the branches below, chosen by how
                                    // far peerFinishedTurn is from the local turn.
                                    if (message.LengthBits < 40)
                                        break;
                                    // The requested length goes into the peer slot that matches
                                    // the updated total's offset: equal to currentTurn goes to
                                    // 'next', one behind to 'current', two behind to 'last'.
                                    // Example: at local turn 6, a total of 5 stores it in
                                    // currentTurnPeerRequestedTurnTime.
                                    peerFinishedTurn = Math.Max(peerFinishedTurn, message.ReadInt32());
                                    if (peerFinishedTurn == currentTurn)
                                    {
                                        nextTurnPeerRequestedTurnTime = message.ReadFloat();
                                    }
                                    if (peerFinishedTurn == (currentTurn - 1))
                                    {
                                        currentTurnPeerRequestedTurnTime = message.ReadFloat();
                                    }
                                    else if (peerFinishedTurn == (currentTurn - 2))
                                    {
                                        lastTurnPeerRequestedTurnTime = message.ReadFloat();

                                    }
                                    break;
                                case DataMessageType.StartingPositions:
                                    // The type byte plus six int64 values is 392 bits, so at least
                                    // one more bit is required for the nickname string. Notices
                                    // that arrive after turn 5 are ignored.
                                    if (message.LengthBits < 393 || currentTurn > 5)
                                        break;
                                    FVector3 fPos1 = new FVector3();
                                    fPos1.X = FInt.Create(message.ReadInt64(),false);
                                    fPos1.Y = FInt.Create(message.ReadInt64(), false);
                                    fPos1.Z = FInt.Create(message.ReadInt64(), false);
                                    FVector3 fPos2 = new FVector3();
                                    fPos2.X = FInt.Create(message.ReadInt64(), false);
                                    fPos2.Y = FInt.Create(message.ReadInt64(), false);
                                    fPos2.Z = FInt.Create(message.ReadInt64(), false);

                                    // With two players, (userPlayerIndex + 1) % 2 is the opponent.
                                    // Its first energy node and first defender take the received
                                    // positions, and its name takes the nickname.
                                    int index = (LSystemGame.instance.userPlayerIndex + 1) % 2;

                                    Entity entity1 = LSystemGame.instance.players[index].entities[Entity.ENERGY_NODE][0];
                                    Entity entity2 = LSystemGame.instance.players[index].entities[Entity.DEFENDER][0];
                                    entity1.fPos = fPos1;
                                    entity2.fPos = fPos2;

                                    string nickname = message.ReadString();

                                    LSystemGame.instance.players[index].name = nickname;
                                    LSystemGame.instance.players[index].possessiveName = nickname + "'s";

                                    break;
                                case DataMessageType.Surrender:
                                    // The opponent's surrender ends the game as a local win and
                                    // clears hasNotifiedOfGameOver.
                                    LSystemGame.instance.hasNotifiedOfGameOver = false;
                                    LSystemGame.instance.gameOver = true;
                                    LSystemGame.instance.youWin = true;
                                    ChatArea.WriteLine(LSystemGame.instance.players[(LSystemGame.instance.userPlayerIndex + 1) % 2].name + " surrendered");
                                    break;
                                case DataMessageType.ChatMessage:
                                    // Requires more than the type byte and one further byte before
                                    // reading the text.
                                    if (message.LengthBits > 16)
                                    {
                                        ChatArea.WriteLine(LSystemGame.instance.players[(LSystemGame.instance.userPlayerIndex + 1) % 2].name + ": " + message.ReadString());
                                    }
                                    break;
                            }
                            break;

                        case Lidgren.Network.NetIncomingMessageType.ConnectionLatencyUpdated:
                            if (message.LengthBits < 32)
                                break;
                            // Each latency update overwrites the oldest of the three samples; the
                            // float needs 32 bits.
                            lastPings[currentPingIndex] = message.ReadFloat();
                            currentPingIndex = (currentPingIndex + 1) % NUM_PINGS;
                            break;
                        case Lidgren.Network.NetIncomingMessageType.StatusChanged:
                            Lidgren.Network.NetConnectionStatus status = (Lidgren.Network.NetConnectionStatus)message.ReadByte();
                            Console.WriteLine("Received status changed message: " + status);
                            if (status == Lidgren.Network.NetConnectionStatus.Disconnected)
                            {
                                // A disconnect during play counts as a local win; once the game is
                                // over, it is only reported in chat.
                                if (!LSystemGame.instance.gameOver)
                                {
                                    LSystemGame.instance.hasNotifiedOfGameOver = false;
                                    LSystemGame.instance.gameOver = true;
                                    LSystemGame.instance.youWin = true;
                                    ChatArea.WriteLine(LSystemGame.instance.players[(LSystemGame.instance.userPlayerIndex + 1) % 2].name + " disconnected");

                                }
                                else
                                {
                                    ChatArea.WriteLine(LSystemGame.instance.players[(LSystemGame.instance.userPlayerIndex + 1) % 2].name + " has left the game.");
                                }
                            }
                            break;
                        default:

                            break;
                    }
                }

                //print debug messages
                switch (message.MessageType)
                {
                    // Library log messages are printed in every phase.
                    case Lidgren.Network.NetIncomingMessageType.DebugMessage:
                    case Lidgren.Network.NetIncomingMessageType.ErrorMessage:
                    case Lidgren.Network.NetIncomingMessageType.VerboseDebugMessage:
                    case Lidgren.Network.NetIncomingMessageType.WarningMessage:
                        Console.WriteLine(message.ReadString());
                        break;
                }
            }
            catch (Lidgren.Network.NetException)
            {
            }
        }

        /// <summary>
        /// Starts looking for an opponent with a fresh peer. LAN mode sends discovery to the host
        /// port and knows it will join. Internet mode registers with the matchmaking server and
        /// leaves the role open until a connection or NAT introduction settles it. On success the
        /// state becomes Searching; an exception instead leaves a 'Network Error' message.
        /// </summary>
        public void SearchForGame()
        {
            NetworkMessage = "Searching for a game...";
            Init();
            config = new Lidgren.Network.NetPeerConfiguration("LockstepSample");
            config.EnableMessageType(Lidgren.Network.NetIncomingMessageType.DiscoveryResponse);
            config.EnableMessageType(Lidgren.Network.NetIncomingMessageType.ConnectionLatencyUpdated);
            if (Settings.Instance.MULTIPLAYER_PROTOCOL == Settings.MultiplayerProtocol.Internet)
            {
                config.EnableMessageType(Lidgren.Network.NetIncomingMessageType.NatIntroductionSuccess);
                config.EnableMessageType(Lidgren.Network.NetIncomingMessageType.RequestForNatIntroduction);
                config.EnableMessageType(Lidgren.Network.NetIncomingMessageType.UnconnectedData);
            }
            // Only one opponent connection is allowed.
            config.MaximumConnections = 1;
            config.PingInterval = PING_INTERVAL;

            // Waits while the old peer, which Init asked to shut down, is still in
            // ShutdownRequested.
            if (peer != null)
            {
                while (peer.Status == Lidgren.Network.NetPeerStatus.ShutdownRequested) ;
            }
            peer = new Lidgren.Network.NetPeer(config);
            peer.Start();


            try
            {
                switch (Settings.Instance.MULTIPLAYER_PROTOCOL)
                {
                    case Settings.MultiplayerProtocol.LAN:
                        peer.DiscoverLocalPeers(PORT_NUMBER);
                        knowsIfHost = true;
                        break;
                    case Settings.MultiplayerProtocol.Internet:

                        // Registration message: two fixed leading bytes, this machine's address
                        // with the peer's port, the level mode byte, and the seed only for CUSTOM.
                        Lidgren.Network.NetOutgoingMessage outm = peer.CreateMessage();
                        outm.Write((byte)3);
                        outm.Write((byte)0);
                        System.Net.IPAddress mask;
                        outm.Write(new System.Net.IPEndPoint(Lidgren.Network.NetUtility.GetMyAddress(out mask), peer.Port));
                        outm.Write((byte)Settings.Instance.MULTIPLAYER_LEVEL);
                        if (Settings.Instance.MULTIPLAYER_LEVEL == NetCommon.MultiplayerLevel.CUSTOM)
                        {
                            outm.Write(LevelBrowser.Instance.selectedSeed);
                        }
                        // A failed lookup or send only sets a message; the state still becomes
                        // Searching.
                        try
                        {
                            System.Net.IPEndPoint groupEndPoint = new System.Net.IPEndPoint(Lidgren.Network.NetUtility.Resolve("masterserver.example"), 45295);
                            peer.SendUnconnectedMessage(outm, groupEndPoint);
                        }
                        catch (Exception)
                        {
                            NetworkMessage = "Can't connect to matchmaking server";
                        }
                        // The role is unknown, so ProcessMessage also runs its hosting branch for
                        // this peer.
                        knowsIfHost = false;
                        break;
                }
                gameState = NetworkGameState.Searching;
            }
            catch (Exception ex)
            {
                NetworkMessage = "Network Error";
            }
        }

        /// <summary>
        /// Recreates the peer on the fixed port with discovery requests enabled and waits in
        /// Hosting; ProcessMessage takes over when a joiner connects. If the peer fails to start,
        /// 'Network Error' is set and the state stays Idle from Init.
        /// </summary>
        public void HostGame()
        {
            Init();
            config = new Lidgren.Network.NetPeerConfiguration("LockstepSample");
            config.EnableMessageType(Lidgren.Network.NetIncomingMessageType.DiscoveryRequest);
            config.EnableMessageType(Lidgren.Network.NetIncomingMessageType.ConnectionLatencyUpdated);
            config.MaximumConnections = 1;
            config.Port = PORT_NUMBER;
            config.PingInterval = PING_INTERVAL;

            // Waits while the old peer, which Init asked to shut down, is still in
            // ShutdownRequested.
            if (peer != null)
            {
                while (peer.Status == Lidgren.Network.NetPeerStatus.ShutdownRequested) ;
            }
            peer = new Lidgren.Network.NetPeer(config);
            try
            {
               
                peer.Start();
                gameState = NetworkGameState.Hosting;
                NetworkMessage = "Waiting for a player to join...";
                Console.WriteLine("Hosting on port " + PORT_NUMBER);
            }
            catch (Exception ex)
            {
                NetworkMessage = "Network Error";

            }

        }

        /// <summary>
        /// Writes a command in the 240-bit layout ProcessMessage expects: type, turn, entity, then
        /// raw fixed-point X, Y and Z. whichEntity is cast to a byte, so only its low 8 bits
        /// travel.
        /// </summary>
        public void SendBuildCommand(BuildCommand command)
        {
            Lidgren.Network.NetOutgoingMessage outm = peer.CreateMessage();
            outm.Write((byte)DataMessageType.BuildCommand);
            outm.Write(command.turn);
            outm.Write((byte)command.whichEntity);
            outm.Write(command.fPos.X.RawValue);
            outm.Write(command.fPos.Y.RawValue);
            outm.Write(command.fPos.Z.RawValue);

            peer.SendMessage(outm, peer.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 0);
        }

        /// <summary>
        /// Sends this player's first energy node and first defender positions as raw fixed-point
        /// values, followed by the nickname. UpdateTurn calls it as turn 3 begins, and it reads the
        /// first element of each entity list.
        /// </summary>
        public void SendStartingPositions()
        {
            Entity myNode = LSystemGame.instance.players[LSystemGame.instance.userPlayerIndex].entities[Entity.ENERGY_NODE][0];
            Entity myDefender = LSystemGame.instance.players[LSystemGame.instance.userPlayerIndex].entities[Entity.DEFENDER][0];
            Lidgren.Network.NetOutgoingMessage outm = peer.CreateMessage();
            outm.Write((byte)DataMessageType.StartingPositions);
            outm.Write(myNode.fPos.X.RawValue);
            outm.Write(myNode.fPos.Y.RawValue);
            outm.Write(myNode.fPos.Z.RawValue);
            outm.Write(myDefender.fPos.X.RawValue);
            outm.Write(myDefender.fPos.Y.RawValue);
            outm.Write(myDefender.fPos.Z.RawValue);
            outm.Write(Settings.Instance.MULTIPLAYER_NICKNAME);
            peer.SendMessage(outm, peer.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 0);
        }

        /// <summary>
        /// A bare type byte; the receiver reads no payload before ending the game.
        /// </summary>
        public void SendSurrenderMessage()
        {
            Lidgren.Network.NetOutgoingMessage outm = peer.CreateMessage();
            outm.Write((byte)DataMessageType.Surrender);
            peer.SendMessage(outm, peer.Connections, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 0);
        }

        /// <summary>
        /// Echoes the line into the local chat before sending. Reliable unordered delivery lets
        /// chat arrive apart from the ordered game stream.
        /// </summary>
        public void SendChatMessage(string msg)
        {
            Lidgren.Network.NetOutgoingMessage outm = peer.CreateMessage();
            outm.Write((byte)DataMessageType.ChatMessage);
            outm.Write(msg);
            ChatArea.WriteLine(Settings.Instance.MULTIPLAYER_NICKNAME + ": " + msg);
            peer.SendMessage(outm, peer.Connections, Lidgren.Network.NetDeliveryMethod.ReliableUnordered, 0);
        }

        /// <summary>
        /// Internet mode asks the matchmaking server to drop this peer's entry, ignores any
        /// failure, and moves to Idle without shutting the peer down. LAN mode resets through Init,
        /// which shuts the peer down.
        /// </summary>
        public void Cancel()
        {
            if (Settings.Instance.MULTIPLAYER_PROTOCOL == Settings.MultiplayerProtocol.Internet)
            {
                try
                {
                    //request that current connection be removed from lobby
                    Lidgren.Network.NetOutgoingMessage outm = peer.CreateMessage();
                    // The request has one fixed leading byte followed by the same local endpoint
                    // sent at registration.
                    outm.Write((byte)4);
                    System.Net.IPAddress mask;
                    outm.Write(new System.Net.IPEndPoint(Lidgren.Network.NetUtility.GetMyAddress(out mask), peer.Port));
                    System.Net.IPEndPoint groupEndPoint = new System.Net.IPEndPoint(Lidgren.Network.NetUtility.Resolve("masterserver.example"), 45295);
                    peer.SendUnconnectedMessage(outm, groupEndPoint);
                }
                catch (Exception)
                {

                }
                gameState = NetworkGameState.Idle;
                NATStarted = false;
            }
            else
            {
                Init();
            }
        }
    }
}
