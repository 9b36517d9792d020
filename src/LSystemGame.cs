using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LSystemSpace
{
    /// <summary>
    /// The game: loads the content, owns the level, the players and the camera, and runs the screens.
    /// </summary>
    public class LSystemGame : Game
    {
        public enum UIMode { InGame, BuildMenu, PauseMenu, LevelBrowser, MainMenu }

        public enum EntityID { Node = 0, Turret = 1, BlackHole = 2, Defender = 3, MissileLauncher = 4, Avatar = 5, Projectile = 6, Missile = 7, Explosion = 8 }

        public enum PointEffectTechniques { Structure = 0, Placeholder = 1, Avatar = 2, Projectile = 3, Shockwave = 10, FlashBang = 12 }

        public static LSystemGame instance;

        public static readonly FInt F_INT_SIMULATION_TIMESTEP = FInt.Create(1) / FInt.Create(60);

#if DEMO
        public bool isDemo = true;
#else
        public bool isDemo = false;
#endif

        public GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        public SpriteFont font, fontHUD, fontBig;
        public Texture2D vortexTex, debrisTex, mistTex, shockwaveTex, flashTex, defenderShockwaveTex;
        public Effect pointEffect;

        public List<Player> players = new List<Player>();
        public int userPlayerIndex = 0;
        public Avatar avatar;
        public List<Entity> effects = new List<Entity>();
        public List<Placeholder> placeholders = new List<Placeholder>();

        public LSystemWorld lsystem;
        public LSystemParameters param;
        public Level level;

        public Vector3 camerapos;
        public float cameraYaw, cameraPitch;
        public Matrix cameraRotationMatrix = Matrix.Identity;
        public bool mapMode;
        public float zoomFromGameDistance, zoomFromMapDistance, maxDistanceFromCenter;

        public UIMode uiMode = UIMode.MainMenu;
        public bool gameOver, youWin, hasNotifiedOfGameOver, countdownDone, multiplayerMode;
        public bool needsDisplayRefresh, shouldTrackNextMovement, shouldPauseSound, chatting;
        public float totalLevelTime, deltaT;
        public int lastBuilt = 0;
        public int maxIncome = 12;

        public Color player1Color = new Color(60, 140, 255), player2Color = new Color(255, 40, 40);
        public Color player1ColorB = new Color(0, 114, 178), player2ColorB = new Color(230, 159, 0);

        public RenderTarget2D[] thumbnailTargets;
        public Matrix thumbnailProjection;
        public VertexDeclaration skyboxVertexDeclaration;


        const float STARTING_ENERGY = 100f;
        const float COUNTDOWN_TIME = 10f;
        const float BUILD_MENU_DELAY = 0.2f;
        public const float GAME_DISTANCE = 7.5f;
        const float MOUSE_SCALE = 0.003f;

        Effect levelEffect, skyboxEffect, postEffect;
        VertexDeclaration pointVertexDeclaration, fullVertexDeclaration, lineVertexDeclaration;
        VertexBuffer levelVertices;
        IndexBuffer levelIndices;
        int levelVertexCount, levelTriangleCount;
        VertexPositionTexture[] skybox, sun;
        RenderTarget2D sceneTarget;
        Matrix view = Matrix.Identity, projection = Matrix.Identity;
        Vector3 levelCenter;

        MouseState lastMouseState;
        KeyboardState lastKeyboardState;
        float leftHeldTime, simulationTime;

        public LSystemGame()
        {
            instance = this;
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "";
        }

        protected override void Initialize()
        {
            Settings.Load();
            SavedLevels.Load();
            initializeDisplay();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Content\\Fonts\\font");
            fontHUD = Content.Load<SpriteFont>("Content\\Fonts\\fontHUD");
            fontBig = Content.Load<SpriteFont>("Content\\Fonts\\fontBig");
            vortexTex = Content.Load<Texture2D>("Content\\Textures\\vortex");
            debrisTex = Content.Load<Texture2D>("Content\\Textures\\debris");
            mistTex = Content.Load<Texture2D>("Content\\Textures\\mist");
            shockwaveTex = Content.Load<Texture2D>("Content\\Textures\\shockwave");
            flashTex = Content.Load<Texture2D>("Content\\Textures\\flash");
            defenderShockwaveTex = Content.Load<Texture2D>("Content\\Textures\\defendershockwave");
            pointEffect = Content.Load<Effect>("Content\\Effects\\point");
            levelEffect = Content.Load<Effect>("Content\\Effects\\level");
            skyboxEffect = Content.Load<Effect>("Content\\Effects\\skybox");
            postEffect = Content.Load<Effect>("Content\\Effects\\postprocess");

            skyboxVertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionTexture.VertexElements);
            pointVertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPoint.VertexElements);
            fullVertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexFull.VertexElements);
            lineVertexDeclaration = new VertexDeclaration(GraphicsDevice, VertexPositionColor.VertexElements);
            skybox = Skybox.createSkybox();
            sun = Skybox.createSun(0.1f, Vector3.Normalize(new Vector3(-1f, -1f, 0f)));
            SetupRenderTargets();

            SoundManager.CreateInstance();
            Renderer.CreateInstance().SetGammaRamp(Settings.Instance.GAMMA_CORRECTION);
            NetworkManager.CreateInstance();
            ScreenManager.CreateInstance();
            DoMenuInitialization();
        }

        public void initializeDisplay()
        {
            graphics.PreferredBackBufferWidth = Settings.Instance.SCREEN_WIDTH;
            graphics.PreferredBackBufferHeight = Settings.Instance.SCREEN_HEIGHT;
            graphics.IsFullScreen = Settings.Instance.FULL_SCREEN;
            graphics.SynchronizeWithVerticalRetrace = Settings.Instance.V_SYNC;
            graphics.ApplyChanges();
        }

        public void SetupRenderTargets()
        {
            thumbnailTargets = new RenderTarget2D[LevelBrowser.NUM_THUMBNAILS];
            for (int i = 0; i < thumbnailTargets.Length; i++)
            {
                thumbnailTargets[i] = new RenderTarget2D(GraphicsDevice, LevelBrowser.THUMBNAIL_WIDTH, LevelBrowser.THUMBNAIL_HEIGHT, 1, SurfaceFormat.Color);
            }
            thumbnailProjection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, LevelBrowser.THUMBNAIL_WIDTH / (float)LevelBrowser.THUMBNAIL_HEIGHT, 1f, 100000f);
            sceneTarget = new RenderTarget2D(GraphicsDevice, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight, 1, SurfaceFormat.Color);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, GraphicsDevice.PresentationParameters.BackBufferWidth / (float)GraphicsDevice.PresentationParameters.BackBufferHeight, 0.5f, 100000f);
        }

        public void DoMenuInitialization()
        {
            players.Clear();
            effects.Clear();
            placeholders.Clear();
            avatar = null;
            level = null;
            gameOver = false;
            countdownDone = false;
            mapMode = false;
            uiMode = UIMode.MainMenu;
            IsMouseVisible = true;
            ChatArea.Clear();
            PopupNotification.instance.hidden = true;
            OnScreenPrompt.instance.hidden = true;
            SoundManager.Instance.FlushSounds();
            SoundManager.Instance.PlaySong("menu");
            ScreenManager.Instance.SetScreen(ScreenManager.Instance.MainMenu);
        }

        public void InitializeLevel(bool isTutorial, bool randomLevel, Level level)
        {
            InitializeLevel(isTutorial, randomLevel, level, level != null ? level.seed : LevelBrowser.Instance.r.Next());
        }

        public void InitializeLevel(bool isTutorial, bool randomLevel, Level level, int seed)
        {
            this.level = level;
            param = new LSystemParameters();
            param.seed = seed;
            lsystem = new LSystemWorld(param, true, true, true, true);
            copyToBuffers(lsystem);

            SavedLevels.Instance.RecentlyPlayed.Remove(seed);
            SavedLevels.Instance.RecentlyPlayed.Insert(0, seed);
            SavedLevels.Save();

            players.Clear();
            effects.Clear();
            placeholders.Clear();
            SoundManager.Instance.FlushSounds();
            gameOver = youWin = hasNotifiedOfGameOver = countdownDone = mapMode = chatting = false;
            totalLevelTime = simulationTime = 0;
            ChatArea.Clear();
            PopupNotification.instance.hidden = true;
            OnScreenPrompt.instance.hidden = true;

            Color userColor = Settings.Instance.COLOUR_BLIND_MODE ? player1ColorB : player1Color;
            Color enemyColor = Settings.Instance.COLOUR_BLIND_MODE ? player2ColorB : player2Color;
            if (multiplayerMode)
            {
                userPlayerIndex = NetworkManager.Instance.isHost ? 0 : 1;
                for (int i = 0; i < 2; i++)
                {
                    string name = i == userPlayerIndex ? Settings.Instance.MULTIPLAYER_NICKNAME : "Opponent";
                    players.Add(new NetworkedPlayer(STARTING_ENERGY, this, name, name + "'s", i == userPlayerIndex ? userColor : enemyColor));
                }
            }
            else
            {
                userPlayerIndex = 0;
                players.Add(new UserPlayer(STARTING_ENERGY, this, "You", "Your", userColor));
                if (level == null || level.smartAI)
                {
                    players.Add(new HeuristicAIplayer(STARTING_ENERGY, this, "Enemy", "Enemy's", enemyColor, Settings.Instance.DIFFICULTY));
                }
                else
                {
                    players.Add(new DefensiveAIplayer(STARTING_ENERGY, this, "Enemy", "Enemy's", enemyColor));
                }
            }
            players[0].defenderTargets = players[1].entities.GetRange(0, Entity.ENTITY_BUILDABLE_MAX);
            players[1].defenderTargets = players[0].entities.GetRange(0, Entity.ENTITY_BUILDABLE_MAX);

            Vector3 avatarPosition = Vector3.Zero;
            if (level == null || level.standardSpawns)
            {
                Vector3[] bases = findStandardSpawns(lsystem);
                for (int i = 0; i < 2; i++)
                {
                    players[i].createEntity(Entity.ENERGY_NODE, bases[i], true);
                    players[i].createEntity(Entity.DEFENDER, bases[i], true);
                }
                avatarPosition = bases[userPlayerIndex];
            }
            else
            {
                foreach (SpawnPosition spawn in level.spawnPositions)
                {
                    if (spawn.whichEntity == Entity.AVATAR)
                    {
                        avatarPosition = spawn.position;
                    }
                    else
                    {
                        players[spawn.playerIndex].createEntity(spawn.whichEntity, spawn.position, spawn.fullHealth);
                    }
                }
            }
            avatar = new Avatar(avatarPosition, players[userPlayerIndex]);
            cameraYaw = cameraPitch = 0;
            zoomFromGameDistance = zoomFromMapDistance = GAME_DISTANCE;
            shouldTrackNextMovement = false;

            if (level != null)
            {
                level.Init();
            }
            else
            {
                RadialMenu.Instance.locked = new bool[] { false, false, false, false, false };
            }
            lastBuilt = 0;

            uiMode = UIMode.InGame;
            IsMouseVisible = false;
            countdownDone = isTutorial;
            ScreenManager.Instance.SetScreen(isTutorial ? ScreenManager.Instance.HUD : ScreenManager.Instance.CountdownScreen);
            SoundManager.Instance.PlaySong(isDemo ? "ingame1" : "ingame" + (1 + (seed & int.MaxValue) % 3));
        }

        // the two ends of the level that lie furthest apart
        Vector3[] findStandardSpawns(LSystemWorld world)
        {
            Vector3 first = world.getCenterOfMass(), second = first;
            for (int pass = 0; pass < 2; pass++)
            {
                Vector3 from = pass == 0 ? world.getCenterOfMass() : first;
                float best = -1f;
                foreach (Vector3[] edge in world.edges)
                {
                    float d = Vector3.DistanceSquared(edge[1], from);
                    if (d > best)
                    {
                        best = d;
                        if (pass == 0) first = edge[1]; else second = edge[1];
                    }
                }
            }
            return new Vector3[] { first, second };
        }

        public void copyToBuffers(LSystemWorld world)
        {
            VertexFull[] vertices = world.getVertices();
            int[] indices = world.getIndices();
            if (vertices != null && indices != null && indices.Length > 0)
            {
                if (levelVertices != null)
                {
                    levelVertices.Dispose();
                    levelIndices.Dispose();
                }
                levelVertices = new VertexBuffer(GraphicsDevice, VertexFull.SizeInBytes * vertices.Length, BufferUsage.WriteOnly);
                levelVertices.SetData(vertices);
                levelIndices = new IndexBuffer(GraphicsDevice, typeof(int), indices.Length, BufferUsage.WriteOnly);
                levelIndices.SetData(indices);
                levelVertexCount = vertices.Length;
                levelTriangleCount = indices.Length / 3;
            }
            levelCenter = world.getCenterOfMass();
            maxDistanceFromCenter = world.getMaxDistanceFromCenter();
        }

        protected override void Update(GameTime gameTime)
        {
            deltaT = (float)gameTime.ElapsedGameTime.TotalSeconds;
            MouseState mouseState = Mouse.GetState();
            KeyboardState keyboardState = Keyboard.GetState();

            if (IsActive)
            {
                ScreenManager.Instance.TestMouse(mouseState, lastMouseState);
            }
            NetworkManager.Instance.Update(deltaT);

            if (uiMode == UIMode.LevelBrowser)
            {
                LevelBrowser.Instance.levelPreview.Update(deltaT);
            }
            else if (avatar != null && uiMode != UIMode.MainMenu)
            {
                UpdateLevel(mouseState, keyboardState);
            }
            ScreenManager.Instance.Update(deltaT);
            updateCamera();

            if (shouldPauseSound)
            {
                SoundManager.Instance.Pause();
                shouldPauseSound = false;
            }
            SoundManager.Instance.ResetSoundPositions();
            if (avatar != null && !gameOver && uiMode != UIMode.LevelBrowser)
            {
                foreach (Player player in players)
                {
                    foreach (List<Entity> list in player.entities)
                    {
                        foreach (Entity entity in list)
                        {
                            if (entity.emitsSound && entity.constantSound != null) entity.checkIfShouldEmitSound();
                        }
                    }
                }
                avatar.checkIfShouldEmitSound();
            }
            SoundManager.Instance.Update();

            lastMouseState = mouseState;
            lastKeyboardState = keyboardState;
            base.Update(gameTime);
        }

        void UpdateLevel(MouseState mouseState, KeyboardState keyboardState)
        {
            bool playing = uiMode == UIMode.InGame || uiMode == UIMode.BuildMenu;
            if (playing && !gameOver)
            {
                HandleInput(mouseState, keyboardState);
            }

            if (multiplayerMode && !gameOver)
            {
                float step = F_INT_SIMULATION_TIMESTEP.ToFloat();
                simulationTime += deltaT;
                while (simulationTime >= step)
                {
                    simulationTime -= step;
                    NetworkManager.Instance.UpdateTurn(step);
                    if (NetworkManager.Instance.lagging)
                    {
                        simulationTime = 0;
                        break;
                    }
                    Simulate(step);
                }
            }
            else if (playing && !gameOver)
            {
                Simulate(deltaT);
            }

            if (playing || multiplayerMode)
            {
                avatar.Update(deltaT);
                for (int i = 0; i < effects.Count; i++)
                {
                    effects[i].Update(deltaT);
                }
                effects.RemoveAll(e => e.destroyed);
                foreach (Placeholder placeholder in placeholders)
                {
                    placeholder.Update(deltaT);
                }
                placeholders.RemoveAll(p => p.destroyed);
                if (level != null && playing)
                {
                    level.Update(deltaT);
                }
            }

            if (gameOver && !hasNotifiedOfGameOver && (level == null || level.standardVictory))
            {
                hasNotifiedOfGameOver = true;
                uiMode = UIMode.PauseMenu;
                IsMouseVisible = true;
                SoundManager.Instance.PauseContinuousSounds();
                if (multiplayerMode)
                {
                    ScreenManager.Instance.SetScreen(youWin ? ScreenManager.Instance.MultiplayerVictoryScreen : ScreenManager.Instance.MultiplayerDefeatScreen);
                }
                else
                {
                    ScreenManager.Instance.SetScreen(youWin ? ScreenManager.Instance.VictoryScreen : ScreenManager.Instance.DefeatScreen);
                    if (!youWin)
                    {
                        UsefulTip.instance.ShowTip();
                    }
                }
            }
        }

        void Simulate(float step)
        {
            totalLevelTime += step;
            if (!countdownDone)
            {
                if (totalLevelTime < COUNTDOWN_TIME)
                {
                    return;
                }
                countdownDone = true;
                if (ScreenManager.Instance.currentScreen == ScreenManager.Instance.CountdownScreen)
                {
                    ScreenManager.Instance.SetScreen(ScreenManager.Instance.HUD);
                }
            }

            foreach (Player player in players)
            {
                player.Update(step);
            }

            if (level == null || level.standardVictory)
            {
                if (players[userPlayerIndex].entities[Entity.ENERGY_NODE].Count == 0)
                {
                    gameOver = true;
                    youWin = false;
                }
                else if (players[(userPlayerIndex + 1) % 2].entities[Entity.ENERGY_NODE].Count == 0)
                {
                    gameOver = true;
                    youWin = true;
                }
            }
        }

        void HandleInput(MouseState mouseState, KeyboardState keyboardState)
        {
            if (pressed(keyboardState, Keys.Escape))
            {
                uiMode = UIMode.PauseMenu;
                IsMouseVisible = true;
                mapMode = false;
                ScreenManager.Instance.SetScreen(multiplayerMode ? ScreenManager.Instance.MultiplayerPauseMenu
                    : level != null ? ScreenManager.Instance.TutorialPauseMenu : ScreenManager.Instance.PauseMenu);
                if (!multiplayerMode)
                {
                    SoundManager.Instance.Pause();
                }
                return;
            }

            if (multiplayerMode && !chatting && pressed(keyboardState, Keys.Enter))
            {
                ChatArea.Instance.ActivateChatbox();
                chatting = true;
            }

            avatar.currentFBState = Avatar.ForwardBackwardState.Stopping;
            avatar.currentLRState = Avatar.LeftRightState.Stopping;
            if (!chatting)
            {
                if (keyboardState.IsKeyDown(Keys.W)) avatar.currentFBState = Avatar.ForwardBackwardState.MovingForward;
                else if (keyboardState.IsKeyDown(Keys.S)) avatar.currentFBState = Avatar.ForwardBackwardState.MovingBackwards;
                if (keyboardState.IsKeyDown(Keys.A)) avatar.currentLRState = Avatar.LeftRightState.MovingLeft;
                else if (keyboardState.IsKeyDown(Keys.D)) avatar.currentLRState = Avatar.LeftRightState.MovingRight;
                if (pressed(keyboardState, Keys.Space) && avatar.currentFBState != Avatar.ForwardBackwardState.Stopping)
                {
                    avatar.getsBoost = true;
                }
            }

            if (!IsActive)
            {
                return;
            }
            int centerX = GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
            int centerY = GraphicsDevice.PresentationParameters.BackBufferHeight / 2;

            mapMode = mouseState.RightButton == ButtonState.Pressed;

            if (mouseState.LeftButton == ButtonState.Pressed && countdownDone)
            {
                leftHeldTime += deltaT;
                if (uiMode == UIMode.InGame && leftHeldTime >= BUILD_MENU_DELAY)
                {
                    uiMode = UIMode.BuildMenu;
                    RadialMenu.Instance.selected = -1;
                    Mouse.SetPosition(centerX, centerY);
                }
            }
            else if (lastMouseState.LeftButton == ButtonState.Pressed && countdownDone)
            {
                int choice = uiMode == UIMode.BuildMenu ? RadialMenu.Instance.selected : lastBuilt;
                if (uiMode == UIMode.BuildMenu || leftHeldTime < BUILD_MENU_DELAY)
                {
                    if (choice >= 0 && !RadialMenu.Instance.locked[choice])
                    {
                        lastBuilt = choice;
                        players[userPlayerIndex].buildEntity(RadialMenu.entityOrder[choice], avatar.vertex.Position);
                    }
                }
                uiMode = UIMode.InGame;
                leftHeldTime = 0;
                shouldTrackNextMovement = false;
            }

            if (uiMode == UIMode.InGame)
            {
                if (shouldTrackNextMovement)
                {
                    cameraYaw -= (mouseState.X - centerX) * MOUSE_SCALE * Settings.Instance.MOUSE_SENSITIVITY;
                    cameraPitch += (mouseState.Y - centerY) * MOUSE_SCALE * Settings.Instance.MOUSE_SENSITIVITY;
                    if (!Settings.Instance.FREE_CAMERA)
                    {
                        cameraPitch = MathHelper.Clamp(cameraPitch, -1.5f, 1.5f);
                    }
                }
                Mouse.SetPosition(centerX, centerY);
                shouldTrackNextMovement = true;
            }
        }

        bool pressed(KeyboardState keyboardState, Keys key)
        {
            return keyboardState.IsKeyDown(key) && lastKeyboardState.IsKeyUp(key);
        }

        public void updateCamera()
        {
            if (uiMode == UIMode.LevelBrowser)
            {
                float angle = LevelBrowser.Instance.levelPreview.rotationAngle;
                camerapos = levelCenter + new Vector3((float)Math.Sin(angle), 0f, (float)Math.Cos(angle)) * maxDistanceFromCenter * 1.75f;
                view = Matrix.CreateLookAt(camerapos, levelCenter, Vector3.Up);
                return;
            }
            if (avatar == null)
            {
                return;
            }
            cameraRotationMatrix = Matrix.CreateFromYawPitchRoll(cameraYaw, cameraPitch, 0f);
            float mapDistance = maxDistanceFromCenter * 1.75f;
            if (mapMode)
            {
                zoomFromGameDistance = Utility.interpolateF(zoomFromGameDistance, mapDistance, 0.99f, deltaT);
                zoomFromMapDistance = zoomFromGameDistance;
            }
            else
            {
                zoomFromMapDistance = Utility.interpolateF(zoomFromMapDistance, GAME_DISTANCE, 0.99f, deltaT);
                zoomFromGameDistance = zoomFromMapDistance;
            }
            float zoom = MathHelper.Clamp((zoomFromGameDistance - GAME_DISTANCE) / (mapDistance - GAME_DISTANCE), 0f, 1f);
            Vector3 target = Vector3.Lerp(avatar.vertex.Position, levelCenter, zoom);
            camerapos = target - Vector3.Transform(Vector3.UnitZ, cameraRotationMatrix) * zoomFromGameDistance;
            view = Matrix.CreateLookAt(camerapos, target, Vector3.Transform(Vector3.Up, cameraRotationMatrix));
        }

        protected override void Draw(GameTime gameTime)
        {
            if (uiMode == UIMode.LevelBrowser)
            {
                LevelBrowser.Instance.ResolveThumbnails();
            }
            GraphicsDevice.Clear(Color.Black);
            if (uiMode == UIMode.LevelBrowser ? LevelBrowser.Instance.levelPreview.lsystem != null : avatar != null)
            {
                drawWorld();
            }
            ScreenManager.Instance.Draw(GraphicsDevice, spriteBatch);
            base.Draw(gameTime);
        }

        void drawWorld()
        {
            bool postProcess = Settings.Instance.REFRACTION_ENABLED || Settings.Instance.POST_PROCESS_ENABLED;
            if (postProcess)
            {
                GraphicsDevice.SetRenderTarget(0, sceneTarget);
                GraphicsDevice.Clear(Color.Black);
            }

            // skybox and sun, around the camera
            Matrix skyView = view;
            skyView.Translation = Vector3.Zero;
            GraphicsDevice.RenderState.DepthBufferEnable = false;
            GraphicsDevice.VertexDeclaration = skyboxVertexDeclaration;
            skyboxEffect.Parameters["View"].SetValue(skyView);
            skyboxEffect.Parameters["Projection"].SetValue(projection);
            skyboxEffect.Begin();
            skyboxEffect.CurrentTechnique.Passes[0].Begin();
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, skybox, 0, skybox.Length / 3);
            skyboxEffect.CurrentTechnique.Passes[0].End();
            skyboxEffect.CurrentTechnique.Passes[1].Begin();
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, sun, 0, 2);
            skyboxEffect.CurrentTechnique.Passes[1].End();
            skyboxEffect.End();

            // the level model
            GraphicsDevice.RenderState.DepthBufferEnable = true;
            GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            if (levelVertices != null)
            {
                GraphicsDevice.VertexDeclaration = fullVertexDeclaration;
                GraphicsDevice.Vertices[0].SetSource(levelVertices, 0, VertexFull.SizeInBytes);
                GraphicsDevice.Indices = levelIndices;
                levelEffect.Parameters["World"].SetValue(Matrix.Identity);
                levelEffect.Parameters["View"].SetValue(view);
                levelEffect.Parameters["Projection"].SetValue(projection);
                levelEffect.Parameters["CameraPosition"].SetValue(camerapos);
                levelEffect.Begin();
                foreach (EffectPass pass in levelEffect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, levelVertexCount, 0, levelTriangleCount);
                    pass.End();
                }
                levelEffect.End();
            }

            if (uiMode != UIMode.LevelBrowser)
            {
                // structures, projectiles and the avatar as point sprites, then the effects
                pointEffect.Parameters["View"].SetValue(view);
                pointEffect.Parameters["Projection"].SetValue(projection);
                pointEffect.Parameters["SoftParticles"].SetValue(Settings.Instance.SOFT_PARTICLES_ENABLED);
                GraphicsDevice.VertexDeclaration = pointVertexDeclaration;
                GraphicsDevice.RenderState.PointSpriteEnable = true;
                GraphicsDevice.RenderState.AlphaBlendEnable = true;
                pointEffect.Begin();
                foreach (Player player in players)
                {
                    for (int i = 0; i < Entity.ENTITY_MAX; i++)
                    {
                        drawPoints(player.entities[i], i == Entity.PROJECTILE ? PointEffectTechniques.Projectile : PointEffectTechniques.Structure);
                    }
                }
                drawPoints(placeholders.ConvertAll<Entity>(p => p), PointEffectTechniques.Placeholder);
                drawPoints(new List<Entity> { avatar }, PointEffectTechniques.Avatar);
                foreach (Entity effect in effects)
                {
                    effect.Draw(deltaT);
                }
                pointEffect.End();
            }

            if (postProcess)
            {
                GraphicsDevice.SetRenderTarget(0, null);
                postEffect.Parameters["SceneTexture"].SetValue(sceneTarget.GetTexture());
                GraphicsDevice.RenderState.DepthBufferEnable = false;
                postEffect.Begin();
                if (Settings.Instance.REFRACTION_ENABLED)
                {
                    postEffect.CurrentTechnique.Passes[0].Begin();
                    Renderer.Instance.FullScreenBlit();
                    postEffect.CurrentTechnique.Passes[0].End();
                }
                if (Settings.Instance.POST_PROCESS_ENABLED)
                {
                    postEffect.CurrentTechnique.Passes[1].Begin();
                    Renderer.Instance.FullScreenBlit();
                    postEffect.CurrentTechnique.Passes[1].End();
                }
                postEffect.End();
            }
        }

        void drawPoints(List<Entity> entities, PointEffectTechniques technique)
        {
            if (entities.Count == 0)
            {
                return;
            }
            VertexPoint[] points = entities.ConvertAll(e => e.vertex).ToArray();
            int pass = (int)technique + (Settings.Instance.SOFT_PARTICLES_ENABLED ? 4 : 0);
            pointEffect.CurrentTechnique.Passes[pass].Begin();
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, points, 0, points.Length);
            pointEffect.CurrentTechnique.Passes[pass].End();
        }

        public void drawLineModel(Matrix view, Matrix projection, LSystemWorld world, bool thumbnail)
        {
            GraphicsDevice.VertexDeclaration = lineVertexDeclaration;
            GraphicsDevice.RenderState.AlphaBlendEnable = true;
            levelEffect.Parameters["View"].SetValue(view);
            levelEffect.Parameters["Projection"].SetValue(projection);
            levelEffect.Begin();
            EffectPass pass = levelEffect.Techniques[thumbnail ? "Thumbnail" : "Lines"].Passes[0];
            pass.Begin();
            foreach (VertexPositionColor[] strip in world.lineStrips)
            {
                if (strip.Length > 1)
                {
                    GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineStrip, strip, 0, strip.Length - 1);
                }
            }
            pass.End();
            levelEffect.End();
        }
    }
}
