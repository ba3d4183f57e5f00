/*
 * Tests for Spline: how point positions follow the transform once a frame runs, how GetPoint
 * clamps, wraps or hands over to a child spline by mode, and how lengths are measured. MakeSpline
 * gives point i a roll of 10·i, so a roll shows which point was returned.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SplineTests : EngineTest
	{
		static Spline MakeSpline(Spline.Mode mode, params Vector3[] points)
		{
			Spline spline = new GameObject("Spline").AddComponent<Spline>();
			spline.mode = mode;
			for (int i = 0; i < points.Length; i++)
				spline.points.Add(new Spline.Point { positionLocal = points[i], roll = 10f * i });
			return spline;
		}

		[Fact]
		public void UpdateBindsPointsToTheTransform()
		{
			Spline spline = MakeSpline(Spline.Mode.Single, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0));
			spline.transform.position = new Vector3(10f, 0f, 0f);
			// World positions are refreshed on a frame, so before one the transform's offset of 10
			// is not yet applied.
			Assert.Equal(new Vector3(1.5f, 0f, 0f), spline.GetPositionWorld(1.5f));
			EngineHost.RunFrame();
			Assert.Equal(new Vector3(11.5f, 0f, 0f), spline.GetPositionWorld(1.5f));
			// Halfway between rolls 10 and 20 gives 15; four points on a straight line give length
			// 3.
			Assert.Equal(15f, spline.GetRoll(1.5f), 3);
			Assert.Equal(3f, spline.CalcLength(), 3);
		}

		[Fact]
		public void GetPointClampsOrWrapsByMode()
		{
			Spline spline = MakeSpline(Spline.Mode.Single, Vector3.zero, Vector3.one, Vector3.up, Vector3.right, Vector3.forward);
			// Single clamps out-of-range indices to the ends; Looping wraps them, so -1 is point 4
			// with roll 40 and 7 is 7 mod 5 = 2. An empty spline gives null.
			Assert.Same(spline.points[0], spline.GetPoint(-1));
			Assert.Same(spline.points[4], spline.GetPoint(9));
			spline.mode = Spline.Mode.Looping;
			Assert.Same(spline.points[4], spline.GetPoint(-1));
			Assert.Same(spline.points[2], spline.GetPoint(7));
			Assert.Equal(40f, spline.GetPointRoll(-1));
			Assert.Null(new GameObject().AddComponent<Spline>().GetPoint(0));
		}

		[Fact]
		public void LoopingLengthClosesTheCurve()
		{
			Spline spline = MakeSpline(Spline.Mode.Looping, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0));
			EngineHost.RunFrame();
			float expected = 0f;
			// Sixteen chords at quarter steps cover four segments, including the closing one from
			// the last point back to the first, which is where t = 4 lands.
			for (int k = 1; k <= 16; k++)
				expected += Vector3.Distance(spline.GetPositionWorld((k - 1) / 4f), spline.GetPositionWorld(k / 4f));
			Assert.Equal(expected, spline.CalcLength(), 3);
			Assert.Equal(spline.points[0].positionWorld, spline.GetPositionWorld(4f));
		}

		[Fact]
		public void ConnectedSplineHandsOverflowToItsChild()
		{
			Spline parent = MakeSpline(Spline.Mode.Connected, new Vector3(0, 0, 0), new Vector3(1, 0, 0));
			Spline child = MakeSpline(Spline.Mode.Single, new Vector3(2, 0, 0), new Vector3(3, 0, 0));
			parent.childSpline = child;
			EngineHost.RunFrame();
			Assert.Same(parent, child.parentSpline);
			// A Connected spline counts its child's points after its own, 2 + 2 = 4; index 3 is
			// the child's second point with roll 10, and 8 clamps there too. Unlinking clears the
			// child's parent, and index 3 then clamps to the parent's last point.
			Assert.Equal(4, parent.GetPointCount());
			Assert.Same(child.points[1], parent.GetPoint(3));
			Assert.Same(child.points[1], parent.GetPoint(8));
			Assert.Equal(10f, parent.GetPointRoll(3));

			parent.childSpline = null;
			EngineHost.RunFrame();
			Assert.Null(child.parentSpline);
			Assert.Same(parent.points[1], parent.GetPoint(3));
		}
	}
}
