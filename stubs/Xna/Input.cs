// Stand-in for the XNA Framework 3.1: keyboard and mouse, read from the game's window (Game.Run).
// Keys have the WinForms key codes; without a window the states are empty.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        Back = 8, Enter = 13, Escape = 27, Space = 32,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        NumPad0 = 96, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        Multiply = 106, Add = 107, Subtract = 109, Decimal = 110, Divide = 111,
        LeftShift = 160, RightShift = 161,
        OemSemicolon = 186, OemPlus = 187, OemComma = 188, OemMinus = 189, OemPeriod = 190, OemQuestion = 191,
        OemOpenBrackets = 219, OemPipe = 220, OemCloseBrackets = 221, OemQuotes = 222
    }

    public enum ButtonState { Released, Pressed }

    public struct KeyboardState
    {
        readonly Keys[] keys;

        public KeyboardState(params Keys[] keys)
        {
            this.keys = keys;
        }

        public bool IsKeyDown(Keys key) => keys != null && System.Array.IndexOf(keys, key) >= 0;
        public bool IsKeyUp(Keys key) => !IsKeyDown(key);
        public Keys[] GetPressedKeys() => keys != null ? (Keys[])keys.Clone() : new Keys[0];
    }

    public static class Keyboard
    {
        static readonly List<Keys> down = new List<Keys>();

        public static KeyboardState GetState() => new KeyboardState(down.ToArray());

        internal static void Attach(Form form)
        {
            down.Clear();
            form.KeyDown += (s, e) =>
            {
                Keys k = Map(e.KeyCode);
                if (!down.Contains(k))
                {
                    down.Add(k);
                }
            };
            form.KeyUp += (s, e) => down.Remove(Map(e.KeyCode));
            form.Deactivate += (s, e) => down.Clear();
        }

        /// <summary>
        /// This stub reports both Shift keys as LeftShift, so RightShift never appears as down. XNA
        /// tells the left and right keys apart.
        /// </summary>
        static Keys Map(System.Windows.Forms.Keys k) => k == System.Windows.Forms.Keys.ShiftKey ? Keys.LeftShift : (Keys)k;
    }

    public struct MouseState
    {
        public int X { get; }
        public int Y { get; }
        public int ScrollWheelValue { get; }
        public ButtonState LeftButton { get; }
        public ButtonState RightButton { get; }

        /// <summary>
        /// This stub discards the middle and extra button states, which XNA's MouseState exposes.
        /// </summary>
        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton, ButtonState xButton1, ButtonState xButton2)
        {
            X = x;
            Y = y;
            ScrollWheelValue = scrollWheel;
            LeftButton = leftButton;
            RightButton = rightButton;
        }
    }

    public static class Mouse
    {
        static Form window;
        static Graphics.PresentationParameters buffer;
        static MouseButtons buttons;
        static int wheel;

        internal static void Attach(Form form, Graphics.PresentationParameters backBuffer)
        {
            window = form;
            buffer = backBuffer;
            buttons = 0;
            wheel = 0;
            form.MouseDown += (s, e) => buttons |= e.Button;
            form.MouseUp += (s, e) => buttons &= ~e.Button;
            form.MouseWheel += (s, e) => wheel += e.Delta;
            form.Deactivate += (s, e) => buttons = 0;
        }

        internal static void Detach() => window = null;

        static Size Client => new Size(System.Math.Max(1, window.ClientSize.Width), System.Math.Max(1, window.ClientSize.Height));

        static ButtonState B(MouseButtons b) => (buttons & b) != 0 ? ButtonState.Pressed : ButtonState.Released;

        public static MouseState GetState()
        {
            if (window == null || window.IsDisposed)
            {
                return new MouseState();
            }
            Point p = window.PointToClient(Cursor.Position);
            Size c = Client;
            // This stub scales the cursor from window client size to back-buffer size; for
            // example, x 400 in an 800-wide client over a 1600-wide buffer gives 800. XNA reports
            // unscaled client coordinates.
            return new MouseState(p.X * buffer.BackBufferWidth / c.Width, p.Y * buffer.BackBufferHeight / c.Height, wheel,
                B(MouseButtons.Left), B(MouseButtons.Middle), B(MouseButtons.Right), ButtonState.Released, ButtonState.Released);
        }

        public static void SetPosition(int x, int y)
        {
            if (window != null && !window.IsDisposed)
            {
                Size c = Client;
                Cursor.Position = window.PointToScreen(new Point(x * c.Width / buffer.BackBufferWidth, y * c.Height / buffer.BackBufferHeight));
            }
        }
    }
}
