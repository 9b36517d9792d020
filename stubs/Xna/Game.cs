// Stand-in for the XNA Framework 3.1: Game, GameTime and GraphicsDeviceManager.
// Only Run opens a window (a WinForms form); it steps Update/Draw at a fixed 60 Hz and shows the back buffer.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using D = System.Drawing;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get; }

        /// <summary>
        /// This stub keeps only the elapsed game time and drops the other arguments. XNA's GameTime
        /// also exposes the total game time, the real times and IsRunningSlowly.
        /// </summary>
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            ElapsedGameTime = elapsedGameTime;
        }
    }

    public class Game : IDisposable
    {
        internal Form form;
        internal GraphicsDeviceManager manager;
        bool exiting, mouseVisible;
        static Cursor blank;

        public ContentManager Content { get; set; } = new ContentManager();
        public GraphicsDevice GraphicsDevice => manager.GraphicsDevice;
        public bool IsActive => form == null || form.ContainsFocus;

        public bool IsMouseVisible
        {
            get
            {
                return mouseVisible;
            }
            set
            {
                mouseVisible = value;
                if (form != null)
                {
                    form.Cursor = value ? Cursors.Default : Blank();
                }
            }
        }

        protected virtual void Initialize()
        {
            manager.ApplyChanges();
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
        }

        protected virtual void Draw(GameTime gameTime)
        {
        }

        public void Run()
        {
            form = new Form { Text = GetType().Assembly.GetName().Name, StartPosition = FormStartPosition.CenterScreen };
            form.FormClosed += (s, e) => exiting = true;
            form.Paint += (s, e) => Present(e.Graphics);
            Keyboard.Attach(form);
            Mouse.Attach(form, GraphicsDevice.PresentationParameters);
            manager.ApplyChanges();
            IsMouseVisible = mouseVisible;
            form.Show();
            Application.DoEvents();
            Initialize();
            Stopwatch clock = Stopwatch.StartNew();
            TimeSpan step = new TimeSpan(166667), total = TimeSpan.Zero;
            long next = 0;
            while (!exiting)
            {
                Application.DoEvents();
                long now = clock.Elapsed.Ticks;
                if (now < next)
                {
                    Thread.Sleep((int)((next - now) / 10000));
                    continue;
                }
                // This stub runs Update and then Draw on every step. When next falls more than
                // five steps behind now, it jumps forward, so at most about five catch-up steps
                // run. XNA's fixed-step loop instead calls Update several times and skips Draw
                // while it is running slowly.
                next = Math.Max(next, now - 5 * step.Ticks) + step.Ticks;
                total += step;
                GameTime time = new GameTime(clock.Elapsed, step, total, step);
                Update(time);
                if (!exiting)
                {
                    Draw(time);
                    using (D.Graphics g = form.CreateGraphics())
                    {
                        Present(g);
                    }
                }
            }
            UnloadContent();
            Mouse.Detach();
            form.Dispose();
            form = null;
        }

        void Present(D.Graphics g)
        {
            Bitmap back = GraphicsDevice.back;
            if (form.ClientSize == back.Size)
            {
                g.DrawImageUnscaled(back, 0, 0);
            }
            else
            {
                g.DrawImage(back, form.ClientRectangle);
            }
        }

        public void Exit()
        {
            exiting = true;
            if (form != null)
            {
                form.Close();
            }
        }

        public void Dispose()
        {
            if (form != null)
            {
                form.Dispose();
            }
        }

        static Cursor Blank()
        {
            if (blank == null)
            {
                // A 16x16 .cur whose AND mask is all set: every pixel transparent.
                byte[] cur = new byte[198];
                byte[] head = { 0, 0, 2, 0, 1, 0, 16, 16, 0, 0, 0, 0, 0, 0, 176, 0, 0, 0, 22, 0, 0, 0, 40, 0, 0, 0, 16, 0, 0, 0, 32, 0, 0, 0, 1, 0, 1 };
                head.CopyTo(cur, 0);
                for (int i = 134; i < 198; i++)
                {
                    cur[i] = 255;
                }
                blank = new Cursor(new MemoryStream(cur));
            }
            return blank;
        }
    }

    public class GraphicsDeviceManager
    {
        readonly Game game;
        public GraphicsDevice GraphicsDevice { get; }
        public int PreferredBackBufferWidth { get; set; } = 800;
        public int PreferredBackBufferHeight { get; set; } = 600;
        public bool IsFullScreen { get; set; }
        /// <summary>
        /// This stub never reads the value, while XNA presents frames in step with the display
        /// refresh when it is true.
        /// </summary>
        public bool SynchronizeWithVerticalRetrace { get; set; } = true;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            game.manager = this;
            GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }

        public void ApplyChanges()
        {
            GraphicsDevice.Resize(PreferredBackBufferWidth, PreferredBackBufferHeight);
            Form form = game.form;
            if (form == null)
            {
                return;
            }
            // In this stub full screen only turns the window borderless and sizes it to the
            // primary screen, with the back buffer kept at the preferred size. XNA switches the
            // display into a full-screen mode.
            if (IsFullScreen)
            {
                form.FormBorderStyle = FormBorderStyle.None;
                form.Bounds = Screen.PrimaryScreen.Bounds;
            }
            else
            {
                form.FormBorderStyle = FormBorderStyle.FixedSingle;
                form.ClientSize = new Size(PreferredBackBufferWidth, PreferredBackBufferHeight);
            }
        }
    }
}
