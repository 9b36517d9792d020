/*
 * Stores a number as a long scaled by 2^16 and does all arithmetic and comparison on those raw
 * integers, converting to float or double only on the way out. Values enter through Create, either
 * as whole numbers shifted into place, as doubles rounded to the nearest step, or as raw bits
 * passed through unchanged.
 */
using System;

namespace LSystemSpace
{
    /// <summary>
    /// Fixed-point number (16 fractional bits) for the deterministic lockstep simulation.
    /// </summary>
    public struct FInt
    {
        public const int SHIFT_AMOUNT = 16;
        const long ONE = 1L << SHIFT_AMOUNT;

        public long RawValue;

        public static FInt Create(long startingRawValue, bool useMultiple)
        {
            FInt f;
            // With useMultiple the value is an integer and is shifted up, so 3 becomes raw 196608;
            // without it the argument is already raw.
            f.RawValue = useMultiple ? startingRawValue << SHIFT_AMOUNT : startingRawValue;
            return f;
        }

        public static FInt Create(int value)
        {
            return Create(value, true);
        }

        public static FInt Create(double value)
        {
            // Rounds to the nearest 1/65536; 0.5 becomes raw 32768.
            return Create((long)Math.Round(value * ONE), false);
        }

        public static implicit operator FInt(int value)
        {
            return Create(value, true);
        }

        public float ToFloat()
        {
            return (float)RawValue / ONE;
        }

        public double ToDouble()
        {
            return (double)RawValue / ONE;
        }

        public static FInt Sqrt(FInt f)
        {
            if (f.RawValue <= 0)
            {
                return Create(0, false);
            }
            // The extra shift makes the integer root come out already scaled: 4 is raw 2^18, n is
            // 2^34, and its root 2^17 is raw 2.
            ulong n = (ulong)f.RawValue << SHIFT_AMOUNT;
            ulong x = n, y = (x + 1) / 2;
            // Newton's iteration from n downward; it stops once the estimate no longer shrinks,
            // leaving the floor of the root.
            while (y < x)
            {
                x = y;
                y = (x + n / x) / 2;
            }
            return Create((long)x, false);
        }

        public static FInt operator +(FInt a, FInt b)
        {
            return Create(a.RawValue + b.RawValue, false);
        }

        public static FInt operator -(FInt a, FInt b)
        {
            return Create(a.RawValue - b.RawValue, false);
        }

        public static FInt operator *(FInt a, FInt b)
        {
            // The raw product carries 32 fractional bits, so it is shifted back by 16; 1.5 times 2
            // gives 98304 × 131072 >> 16 = 196608, which is 3.
            return Create((a.RawValue * b.RawValue) >> SHIFT_AMOUNT, false);
        }

        public static FInt operator /(FInt a, FInt b)
        {
            // Pre-shifting the dividend keeps 16 fractional bits in the quotient; 1/60 truncates
            // to raw 1092.
            return Create((a.RawValue << SHIFT_AMOUNT) / b.RawValue, false);
        }

        public static bool operator <(FInt a, FInt b)
        {
            return a.RawValue < b.RawValue;
        }

        public static bool operator >(FInt a, FInt b)
        {
            return a.RawValue > b.RawValue;
        }

        public static bool operator <=(FInt a, FInt b)
        {
            return a.RawValue <= b.RawValue;
        }

        public static bool operator >=(FInt a, FInt b)
        {
            return a.RawValue >= b.RawValue;
        }
    }
}
