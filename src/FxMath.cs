/*
 * Fixed-point arithmetic on ints with 12 fractional bits, so One (4096) stands for 1.0. Mul and
 * Div widen to 64 bits before shifting, so intermediate products do not overflow. Sin looks up
 * whole degrees in a table and interpolates in tenths of a degree. Cos, Tan, Asin, Atan and Atan2
 * are built on Sin, Sqrt and each other, and all of them take or return angles as fx radians.
 */
using UnityEngine;
using System;
using Math = System.Math;

public class FxMath
{
    /// <summary>
    /// You should not need to know this!
    /// </summary>
    public const int SHIFT = 12;

    public const int Two = 8192;
    public const int One = 4096;
    public const int Half = 2048;
    public const int Quarter = 1024;
    public const int Eighth = 512;
    public const int Zero = 0;
    public const int MaxValueFx = 2147479551;
    public const float MaxValueFloat = 524287.0f;
    public const int MinValueFx = -2147479552;
    public const float MinValueFloat = -524287.0f;

    public const int RadToDeg = 234683;

    public const int PI = 12868;
    public const int PI_Half = 6434;
    public const int PI_2 = 25736;
    private const int PI_OneDotHalf = 19302;

    /// <summary>
    /// Indexed by whole degree from 0 to 90, with One last; sin_lookup reads index i + 1, so it
    /// only interpolates for i below 90.
    /// </summary>
    private static int[] SIN_TABLE =
    { 
        0,71,142,214,285,357,428,499,570,641, //0-9   0-90, by 10
        711,781,851,921,990,1060,1128,1197,1265,1333, //10-19
        1400,1468,1534,1600,1665,1730,1795,1859,1922,1985, //20-29
        2048,2109,2170,2230,2290,2349,2407,2464,2521,2577, //30-39
        2632,2686,2740,2793,2845,2896,2946,2995,3043,3091, //40-49
        3137,3183,3227,3271,3313,3355,3395,3434,3473,3510, //50-59
        3547,3582,3616,3649,3681,3712,3741,3770,3797,3823, //60-69
        3849,3872,3895,3917,3937,3956,3974,3991,4006,4020, //70-79
        4033,4045,4056,4065,4073,4080,4086,4090,4093,4095, //80-89
        4096 //90
    };
    /// <summary>
    /// Converts a fx into its float equivelent
    /// </summary>
    /// <param name="fx">An fx number.</param>
    /// <returns></returns>
    public static float ToFloat(int fx)
    {
        return (float)(fx / (double)One);
    }

    /// <summary>
    /// Converts a fx into its int equivelent
    /// </summary>
    /// <param name="fx">An fx number.</param>
    /// <returns></returns>
    public static int ToInt(int fx)
    {
        // An arithmetic shift floors toward negative infinity, so ToInt(6144) is 1 and
        // ToInt(-2048) is -1.
        return fx >> SHIFT;
    }
    /// <summary>
    /// Converts a float into its fx equivelent
    /// </summary>
    /// <param name="fl">A float.</param>
    /// <returns></returns>
    public static int ToFixed(float fl)
    {
        return (int)Math.Round((double)fl * One);
    }


    public static int DegToRadians(int degreesFx)
    {
        // Div truncates, so 180 degrees (737280) gives 12867, one below PI.
        return Div(degreesFx, RadToDeg);
    }

    public static int RadToDegrees(int radiansFx)
    {
        return Mul(radiansFx, RadToDeg);
    }

    /// <summary>
    /// Builds a fx from a whole part and a thousandths part.
    /// </summary>
    /// <returns>The fx number.</returns>
    /// <param name="PreDecimal">Whole part.</param>
    /// <param name="PostDecimal">Thousandths part.</param>
    public static int FromParts(int PreDecimal, int PostDecimal)
    {
        int result = ToFixed(PreDecimal);
        if (PostDecimal != 0)
        {
            // ToFixed(PostDecimal) is the thousandths times 4096, and dividing by 1000 turns it
            // into a fraction: FromParts(2, 500) is 8192 + 2048 = 10240, which is 2.5.
            result += ToFixed(PostDecimal) / 1000;
        }
        return result;
    }

    /// <summary>
    /// Multiply the specified a and b. effectively replaces `a * b >>12` or `a * b / 4096`
    /// </summary>
    /// <returns>The mul.</returns>
    /// <param name="a">FX Integer A.</param>
    /// <param name="b">FX Integer B.</param>
    public static int Mul(int a, int b)
    {
        // Example: Mul(Half, Half) is 2048 * 2048 >> 12 = 1024, which is Quarter.
        return (int)(((Int64)a * (Int64)b) >> SHIFT);
    }
    /// <summary>
    /// Divide the specified a and divisor. effectively replaces `a * 4096 / divisor`
    /// </summary>
    /// <returns>The div.</returns>
    /// <param name="a">FX Integer A</param>
    /// <param name="divisor">FX Integer Divisor.</param>
    public static int Div(int a, int divisor)
    {
        // Example: Div(One, Half) is (4096 << 12) / 2048 = 8192, which is Two. A zero divisor
        // throws from the long division.
        return (int)(((Int64)a << SHIFT) / divisor);
    }

    /// <summary>
    /// Square root the specified a and numberOfIterations.
    /// </summary>
    /// <returns>The squareroot.</returns>
    /// <param name="a">FX Integer A</param>
    /// <param name="numberOfIterations">Number of iterations. effectively the precise of the calc</param>
    public static int Sqrt(int a, int numberOfIterations)
    {
        if (a < 0)
        {
            throw new ArithmeticException("Input Error - less than zero");
        }

        if (a == 0)
        {
            return 0;
        }

        // Newton's step x = (x + a / x) / 2; because Div scales by 4096, it converges on the fx
        // root. For a = 16384 (4.0) it starts at 10240, then goes to 8396, then 8194, near 8192
        // (2.0).
        int squaredbase = (a + One) >> 1;

        for (int i = 0; i < numberOfIterations; ++i)
        {
            squaredbase = (squaredbase + FxMath.Div(a, squaredbase)) >> 1;
        }
        if (a < 0)
        {
            throw new ArithmeticException("Overflow");
        }
        return squaredbase;
    }

    /// <summary>
    /// Square root the specified a and numberOfIterations.
    /// </summary>
    /// <returns>The squareroot.</returns>
    /// <param name="a">FX Integer A</param>
    public static int Sqrt(int a)
    {
        byte iters = 8;

        // Inputs above 100.0 get 12 steps and those above 1000.0 get 16, since they start further
        // from their root.
        if (a > 100 << SHIFT)
        {
            iters = SHIFT;
        }

        if (a > 1000 << SHIFT)
        {
            iters = 16;
        }

        return Sqrt(a, iters);
    }

    /// <summary>
    /// Sin the specified i. Where i is a fx, .084 => fx == 343
    /// </summary>
    /// <returns>The sin.</returns>
    /// <param name="i">Angle in fx</param>
    /// <remarks>For this value of i a thousand times i, divided by 16.7 = 0.0843 => fx == 344</remarks>
    public static int Sin(int i)
    {
        int mod = 0;

        // Brings the angle into 0..PI_2; exactly PI_2 is kept and comes out as 360 degrees,
        // handled by the last branch.
        while (i < 0)
            i += FxMath.PI_2;

        if (i > FxMath.PI_2)
            i %= FxMath.PI_2;

        var i2 = FxMath.ToInt(FxMath.RadToDegrees(i));

        if (i != 0 && i != PI_Half && i != PI && i != PI_OneDotHalf && i != PI_2)
        {
            // mod is the leftover tenths of a degree: 30.5 degrees (124928) gives Mul(124928, 10)
            // = 305 minus 300, so 5. At the exact quarter turns mod stays 0.
            mod = FxMath.Mul(FxMath.RadToDegrees(i), 10) - i2 * 10;
        }

        if (i2 <= 90)
        {
            return sin_lookup(i2, mod);
        }
        else if (i2 < 180)
        {
            // Uses sin(x) = sin(180 - x). When there are tenths, the whole part drops by one, so
            // 120.3 degrees looks up 59 with 7 tenths, which is 59.7.
            return mod > 0 ? sin_lookup(179 - i2, 10 - mod) : sin_lookup(180 - i2, mod);
        }
        else if (i2 <= 270)
        {
            return -sin_lookup((i2 - 180), mod);
        }
        {
            // The fourth quadrant mirrors about 360 like the second quadrant, then negates.
            return -(mod > 0 ? sin_lookup(359 - i2, 10 - mod) : sin_lookup(360 - i2, mod));
        }
    }

    private static int sin_lookup(int i, int j)
    {
        if (j > 0 && j < 10 && i < 90)
        {
            // Div by raw 10, then Mul by j, gives step * j / 10. For i = 30 and j = 5, the step 61
            // becomes Div(61, 10) = 24985, and Mul(24985, 5) = 30, so the result is 2078.
            return SIN_TABLE[i] + FxMath.Mul(FxMath.Div(SIN_TABLE[i + 1] - SIN_TABLE[i], 10), j);
        }

        return (SIN_TABLE[i]);
    }

    /// <summary>
    /// Cos the specified i. Where i is a fx, .084 => fx == 343
    /// </summary>
    /// <returns>The cosine.</returns>
    /// <param name="i">Angle in fx</param>
    /// <remarks>For this value of i a thousand times i, divided by 16.7 = 0.0843 => fx == 344</remarks>
    public static int Cos(int i)
    {
        return Sin(i + PI_Half);
    }

    /// <summary>
    /// Tan the specified i.
    /// </summary>
    /// <returns>The tan.</returns>
    /// <param name="i">The index.</param>
    /// <remarks>This was never actually tested</remarks>
    [Obsolete("This is WIP")]
    public static int Tan(int i)
    {
        int cosRes = Cos(i);
        if (cosRes == 0)
        {
            return MinValueFx;
        }
        return Div(Sin(i), cosRes);
    }

    /// <summary>
    /// Asins the specified integer A.
    /// </summary>
    /// <returns>The asin.</returns>
    /// <param name="F">FX Integer A</param>
    public static int Asin(int F)
    {
        bool negateResult = F < 0;
        F = Mathf.Abs(F);
        // The sign is removed here and restored at the end, using asin(-x) = -asin(x). Magnitudes
        // above One throw.
        if (F > One)
            throw new ArithmeticException("Bad Asin Input:" + ToFloat(F));

        // A polynomial in F evaluated Horner-style; each step drops 12 bits to stay in range. It
        // is then scaled by the fx square root of One - F.
        int f1 = 35 * F;
        f1 = ((f1 - 599880) >> SHIFT) * F;
        f1 = ((f1 + 1420468) >> SHIFT) * F;
        f1 = ((f1 - 3592413) >> SHIFT) * F;
        f1 = (f1 + 26353447) >> SHIFT;


        int result = PI_Half - FxMath.Mul(Sqrt(One - F), f1);
        return negateResult ? -result : result;
    }

    /// <summary>
    /// Atan the specified integer A.
    /// </summary>
    /// <returns>The atan.</returns>
    /// <param name="F">FX Integer A</param>
    public static int Atan(int F)
    {
        // Past a ratio of 1 the square below would overflow, so atan(F) = ±PI/2 - atan(1/F) is used.
        if (Mathf.Abs(F) > One)
            return (F > 0 ? PI_Half : -PI_Half) - Atan(Div(One, F));
        // Uses atan(F) = asin(F / sqrt(1 + F * F)); the branch above keeps F within ±One here.
        return Asin(Div(F, Sqrt(One + Mul(F, F))));
    }
    public static int Atan2(int F1, int F2)
    {
        if (F2 == 0 && F1 == 0)
            return 0;
        // The ratio is formed only for non-zero F2; the vertical case is handled by the last
        // branch.
        int combF1F2 = F2 == 0 ? 0 : Div(F1, F2);
        int output = 0;
        if (F2 > 0)
        {
            output = Atan(combF1F2);
        }
        else if (F2 < 0)
        {
            if (F1 >= 0)
            {
                // When F2 is negative, the angle is PI minus the reference angle, negated below
                // the axis. F1 = One with F2 = -One gives about three quarters of PI.
                output = PI - Atan(Mathf.Abs(combF1F2));
            }
            else
            {
                output = -(PI - Atan(Mathf.Abs(combF1F2)));
            }
        }
        else
        {
            output = F1 >= 0 ? PI_Half : -PI_Half;
        }
        return output;
    }
}
