/*
 * Tests for the FxMath fixed-point routines, the Motion easing curves and YieldTimer. FxMath
 * results are raw fixed-point integers, checked against float math scaled by FxMath.One with small
 * tolerances where the routine approximates. The Motion tests sample the curves at times clamped
 * to their range, and the YieldTimer tests advance the clock with EngineHost.RunFrame.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MathsTests : EngineTest
	{
		[Fact]
		public void FxMathConvertsAndMultiplies()
		{
			Assert.Equal(1f, FxMath.ToFloat(FxMath.One));
			// Two and a half converts to 2, so ToInt does not round halves up.
			Assert.Equal(2, FxMath.ToInt(FxMath.Two + FxMath.Half));
			Assert.Equal(FxMath.Half, FxMath.ToFixed(0.5f));
			Assert.Equal(FxMath.One, FxMath.Mul(FxMath.Two, FxMath.Half));
			Assert.Equal(FxMath.Quarter, FxMath.Div(FxMath.Half, FxMath.Two));
			// The square root is approximate, so the test allows two raw units either side of Two.
			Assert.InRange(FxMath.Sqrt(FxMath.ToFixed(4f)), FxMath.Two - 2, FxMath.Two + 2);
			Assert.Throws<ArithmeticException>(() => FxMath.Sqrt(-FxMath.One));
		}

		[Fact]
		public void FxMathSinAndCosFollowTheTable()
		{
			Assert.Equal(FxMath.One, FxMath.Sin(FxMath.PI_Half));
			Assert.Equal(0, FxMath.Sin(FxMath.PI));
			Assert.Equal(-FxMath.One, FxMath.Sin(-FxMath.PI_Half));
			Assert.Equal(FxMath.One, FxMath.Cos(0));
			// Between table entries the tenths of a degree are interpolated: sin(0.084) is 343.6 in fx.
			Assert.InRange(FxMath.Sin(FxMath.ToFixed(0.084f)), 341, 345);
			// In every quadrant, for sin and for cos, which is sin a quarter turn on.
			for (float angle = -3.2f; angle < 6.3f; angle += 0.01f)
			{
				Assert.InRange(FxMath.Sin(FxMath.ToFixed(angle)) - Math.Sin(angle) * FxMath.One, -9, 9);
				Assert.InRange(FxMath.Cos(FxMath.ToFixed(angle)) - Math.Cos(angle) * FxMath.One, -9, 9);
			}
		}

		[Fact]
		public void FxMathInverseTrigonometry()
		{
			Assert.Equal(FxMath.PI_Half, FxMath.Asin(FxMath.One));
			// The inverse functions are checked to within 8 raw units; 9651 below is three times
			// the 3217 of Atan(One), the second-quadrant angle with the same slope.
			Assert.InRange(FxMath.Asin(-FxMath.Half), -2145 - 8, -2145 + 8);
			Assert.Throws<ArithmeticException>(() => FxMath.Asin(FxMath.Two));
			Assert.InRange(FxMath.Atan(FxMath.One), 3217 - 8, 3217 + 8);
			Assert.Equal(FxMath.PI_Half, FxMath.Atan2(FxMath.One, 0));
			Assert.Equal(-FxMath.PI_Half, FxMath.Atan2(-FxMath.One, 0));
			Assert.Equal(0, FxMath.Atan2(0, 0));
			Assert.InRange(FxMath.Atan2(FxMath.One, -FxMath.One), 9651 - 8, 9651 + 8);
			Assert.InRange(FxMath.Atan2(-FxMath.One, -FxMath.One), -9651 - 8, -9651 + 8);
			Assert.InRange(FxMath.Atan2(FxMath.ToFixed(1000f), FxMath.One), 6430 - 8, 6430 + 8);
		}

		[Fact]
		public void MotionCurvesEaseOverClampedTime()
		{
			Motion cubic = new MotionCubic(0.5f);
			// Time is clamped to 0..1, so 2 and -1 give the end and start values; both end
			// velocities are 0.5, and the cubic passes 0.5 at half time.
			Assert.Equal(0.5f, cubic.Get(0.5f), 4);
			Assert.Equal(1f, cubic.Get(2f), 4);
			Assert.Equal(0f, cubic.Get(-1f), 4);
			Assert.Equal(0.5f, cubic.GetVelocity(0f), 4);
			Assert.Equal(0.5f, cubic.GetVelocity(3f), 4);

			Motion quadratic = new MotionQuadratic(0.5f);
			// These values fit p(t) = 0.5t + 0.5t²: p(0.5) = 0.25 + 0.125 = 0.375, the velocity is
			// 0.5 at t = 0 and 0.5 + 2·0.5·1 = 1.5 at t = 1.
			Assert.Equal(0.375f, quadratic.Get(0.5f), 4);
			Assert.Equal(1f, quadratic.Get(7f), 4);
			Assert.Equal(0.5f, quadratic.GetVelocity(-1f), 4);
			Assert.Equal(1.5f, quadratic.GetVelocity(1f), 4);
		}

		[Fact]
		public void YieldTimerCountsRealTimeSinceItsSliceBegan()
		{
			YieldTimer timer = new YieldTimer(0.5f);
			EngineHost.RunFrame(0.25f);
			// Half of the 0.5 s slice has passed, so there is no yield yet; after the second frame
			// the full 0.5 s has passed and it yields.
			Assert.False(timer.ShouldYield());
			EngineHost.RunFrame(0.25f);
			Assert.True(timer.ShouldYield());
			YieldTimer copy = timer.Copy();
			// Resuming restarts only this timer's slice; the copy keeps the old start and still
			// yields.
			timer.ResumedFromYield();
			Assert.False(timer.ShouldYield());
			Assert.True(copy.ShouldYield());
			Assert.False(YieldTimer.NeverYield.ShouldYield());
			Assert.True(YieldTimer.AlwaysYield.ShouldYield());
		}

	}
}
