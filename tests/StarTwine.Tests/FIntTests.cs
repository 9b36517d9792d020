/*
 * Checks FInt fixed-point arithmetic at 16 fractional bits. Sums, products and quotients of short
 * binary fractions come out exact. Division and square root cut down to the raw step below. Square
 * root gives 0 for zero and negative input.
 */
using LSystemSpace;
using Xunit;

namespace StarTwine.Tests
{
    public class FIntTests
    {
        [Fact]
        public void ArithmeticIsExactOnSixteenFractionalBits()
        {
            FInt a = FInt.Create(2.5), b = FInt.Create(-1.25);

            Assert.Equal(1.25, (a + b).ToDouble());
            Assert.Equal(3.75, (a - b).ToDouble());
            Assert.Equal(-3.125, (a * b).ToDouble());
            Assert.Equal(-2.0, (a / b).ToDouble());
            // 65536 / 3 = 21845.33, truncated to 21845.
            Assert.Equal(21845, (FInt.Create(1) / FInt.Create(3)).RawValue);
            Assert.Equal(1092, LSystemGame.F_INT_SIMULATION_TIMESTEP.RawValue);
            Assert.True(b < a && a > b && a >= FInt.Create(2.5) && b <= a);
        }

        [Fact]
        public void SqrtIsWithinOneStepOverTheRangeOfLevelDistances()
        {
            // √2 · 65536 = 92681.90, again cut to the step below.
            Assert.Equal(92681, FInt.Sqrt(FInt.Create(2)).RawValue);
            Assert.Equal(0, FInt.Sqrt(FInt.Create(0)).RawValue);
            Assert.Equal(0, FInt.Sqrt(FInt.Create(-4)).RawValue);

            // squared distances across a level: thousands of units on each axis
            FInt d = FInt.Create(1780), squared = d * d + d * d + d * d;
            // 3 · 1780² = 9,505,200; its root must match 1780·√3 to four decimal places.
            Assert.Equal(1780 * System.Math.Sqrt(3), FInt.Sqrt(squared).ToDouble(), 4);
        }
    }
}
