/*
 * Static helpers used across the game: inverse-distribution functions that turn a uniform value p
 * into a sample, time-scaled and fixed-weight interpolation for floats and vectors, a random unit
 * vector, and a mapping from keyboard keys to typed text with US-layout shifted symbols.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LSystemSpace
{
    static class Utility
    {
        /// <summary>
        /// Returns the natural log of 1 - p times mean: mean 2 and p 0.5 give about -1.386, and p 0
        /// gives 0.
        /// </summary>
        public static float expinv(float mean, float p)
        {
            return (float)(Math.Log(1 - p)) * mean;
        }

        // D = 2 * spread
        public static float uniforminv(float mean, float spread, float p)
        {
            // Maps p in [0, 1] linearly onto [mean - spread, mean + spread], so mean 10, spread 3
            // and p 0.25 give 8.5.
            return p * spread * 2 - spread + mean;
        }

        /// <summary>
        /// Exponential smoothing scaled by time: the share of the gap left after deltaT is (1 -
        /// multiplier)^deltaT, so two steps of 1 equal one step of 2. Start 0, end 10, multiplier
        /// 0.5 and deltaT 2 leave 0.25 of the gap and return 7.5. Multiplier 0 or deltaT 0 returns
        /// start, and multiplier 1 with positive deltaT returns end.
        /// </summary>
        public static float interpolateF(float start, float end, float multiplier, float deltaT)
        {
            return end * (1 - (float)Math.Pow((1 - multiplier), deltaT)) + start * (float)Math.Pow((1 - multiplier), deltaT);
        }

        /// <summary>
        /// Same formula applied to each vector component.
        /// </summary>
        public static Vector3 interpolateV(Vector3 start, Vector3 end, float multiplier, float deltaT)
        {
            return end * (1 - (float)Math.Pow((1 - multiplier), deltaT)) + start * (float)Math.Pow((1 - multiplier), deltaT);
        }

        /// <summary>
        /// Fixed weights with no time scaling. multiplier is the weight on start, so 1 returns
        /// start, 0 returns end and 0.25 lands three quarters of the way to end.
        /// </summary>
        public static FVector3 interpolateVFixed(FVector3 start, FVector3 end, FInt multiplier)
        {
            return new FVector3 { X = end.X * (1 - multiplier) + start.X * (multiplier), Y = end.Y * (1 - multiplier) + start.Y * (multiplier), Z = end.Z * (1 - multiplier) + start.Z * (multiplier) };
        }

        /// <summary>
        /// Float form of the same weighting as interpolateVFixed.
        /// </summary>
        public static Vector3 interpolateVFloatFixed(Vector3 start, Vector3 end, float multiplier)
        {
            return end * (1 - multiplier) + start * (multiplier);
        }

        /// <summary>
        /// Scales a vector with each component uniform in [-1, 1] to unit length.
        /// </summary>
        public static Vector3 randomVector(Random r)
        {
            return (Vector3.Normalize(new Vector3(((float)r.NextDouble() * 2 - 1), ((float)r.NextDouble() * 2 - 1), ((float)r.NextDouble() * 2 - 1))));
        }

        /// <summary>
        /// Returns the text a key types. Shift picks the upper symbol for digits, letters and
        /// punctuation, number-pad and arithmetic keys ignore shift, and any unmapped key yields ""
        /// so the result can be appended without a check.
        /// </summary>
        public static string ConvertKeyToChar(Keys key, bool allowSpaces, bool shift)
        {
            switch (key)
            {
                // Space is the only key gated by allowSpaces.
                case Keys.Space: if (allowSpaces) return " "; else return "";
                case Keys.D0: if (!shift) return "0"; else return ")";
                case Keys.D1: if (!shift) return "1"; else return "!";
                case Keys.D2: if (!shift) return "2"; else return "@";
                case Keys.D3: if (!shift) return "3"; else return "#";
                case Keys.D4: if (!shift) return "4"; else return "$";
                case Keys.D5: if (!shift) return "5"; else return "%";
                case Keys.D6: if (!shift) return "6"; else return "^";
                case Keys.D7: if (!shift) return "7"; else return "&";
                case Keys.D8: if (!shift) return "8"; else return "*";
                case Keys.D9: if (!shift) return "9"; else return "(";
                case Keys.NumPad0: return "0";
                case Keys.NumPad1: return "1";
                case Keys.NumPad2: return "2";
                case Keys.NumPad3: return "3";
                case Keys.NumPad4: return "4";
                case Keys.NumPad5: return "5";
                case Keys.NumPad6: return "6";
                case Keys.NumPad7: return "7";
                case Keys.NumPad8: return "8";
                case Keys.NumPad9: return "9";
                case Keys.Add: return "+";
                case Keys.Subtract: return "-";
                // Shift+D8 also yields "*" and Shift+OemPlus yields "+" like Add, so different
                // keys can produce the same text.
                case Keys.Multiply: return "*";
                case Keys.Divide: return "/";
                case Keys.Decimal: return ".";
                case Keys.A: if (!shift) return "a"; else return "A";
                case Keys.B: if (!shift) return "b"; else return "B";
                case Keys.C: if (!shift) return "c"; else return "C";
                case Keys.D: if (!shift) return "d"; else return "D";
                case Keys.E: if (!shift) return "e"; else return "E";
                case Keys.F: if (!shift) return "f"; else return "F";
                case Keys.G: if (!shift) return "g"; else return "G";
                case Keys.H: if (!shift) return "h"; else return "H";
                case Keys.I: if (!shift) return "i"; else return "I";
                case Keys.J: if (!shift) return "j"; else return "J";
                case Keys.K: if (!shift) return "k"; else return "K";
                case Keys.L: if (!shift) return "l"; else return "L";
                case Keys.M: if (!shift) return "m"; else return "M";
                case Keys.N: if (!shift) return "n"; else return "N";
                case Keys.O: if (!shift) return "o"; else return "O";
                case Keys.P: if (!shift) return "p"; else return "P";
                case Keys.Q: if (!shift) return "q"; else return "Q";
                case Keys.R: if (!shift) return "r"; else return "R";
                case Keys.S: if (!shift) return "s"; else return "S";
                case Keys.T: if (!shift) return "t"; else return "T";
                case Keys.U: if (!shift) return "u"; else return "U";
                case Keys.V: if (!shift) return "v"; else return "V";
                case Keys.W: if (!shift) return "w"; else return "W";
                case Keys.X: if (!shift) return "x"; else return "X";
                case Keys.Y: if (!shift) return "y"; else return "Y";
                case Keys.Z: if (!shift) return "z"; else return "Z";
                case Keys.OemOpenBrackets: if (!shift) return "["; else return "{";
                case Keys.OemCloseBrackets: if (!shift) return "]"; else return "}";
                case Keys.OemComma: if (!shift) return ","; else return "<";
                case Keys.OemPeriod: if (!shift) return "."; else return ">";
                case Keys.OemMinus: if (!shift) return "-"; else return "_";
                case Keys.OemPlus: if (!shift) return "="; else return "+";
                case Keys.OemQuestion: if (!shift) return "/"; else return "?";
                case Keys.OemSemicolon: if (!shift) return ";"; else return ":";
                case Keys.OemQuotes: if (!shift) return "'"; else return "\"";
                case Keys.OemPipe: if (!shift) return "\\"; else return "|";
                default: return "";
            }
        }
    }
}
