/*
 * Tests the track-piece tools built on Curvy splines. It covers how TrackRefBase creates, numbers
 * and connects its input and output points, builds splines from guide meshes, and names, validates
 * and finalises itself for reference or instance use. It also covers TrackRefSpline creation, the
 * AlignSpline and AlignBonesToSpline components, and TransitionList.CopyFrom. The helpers Spline
 * and Piece build a straight piece 10 units long along z, which most tests then connect, rearrange
 * or break. Validation results are checked through the messages collected in EngineHost.Logs, so a
 * test clears the logs before each check that reads Logs[0].
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TrackTests : EngineTest
	{
		static TrackRefSpline Spline(Transform parent, Vector3 start, Vector3 end)
		{
			// CreateDefault supplies two control points, which are then moved to the requested
			// ends.
			TrackRefSpline spline = TrackRefSpline.CreateDefault();
			spline.transform.parent = parent;
			spline.ControlPoints[0].Position = start;
			spline.ControlPoints[1].Position = end;
			return spline;
		}

		// A straight piece: one alignment spline and two lanes, laneGap apart, joined to its input and output.
		static TrackRefBase Piece(string name, float laneGap = 2f)
		{
			TrackRefBase piece = TrackRefBase.Create<TrackRefBase>(name);
			TrackRefSpline align = Spline(piece.alignmentSplineGroup, Vector3.zero, new Vector3(0, 0, 10));
			piece.inputs[0].alignmentSplineCP = align.GetFirstControlPoint();
			piece.outputs[0].alignmentSplineCP = align.GetLastControlPoint();
			// With the default laneGap of 2, the lanes sit at x = -1 and x = 1; a laneGap of 2.01
			// gives x = 1.01 for the second lane.
			foreach (float x in new[] { -1f, laneGap - 1f })
			{
				TrackRefSpline lane = Spline(piece.laneSplineGroup, new Vector3(x, 0, 0), new Vector3(x, 0, 10));
				// Each lane's first point goes to the input and its last point to the output in
				// the same order, so lane index i matches at both ends.
				piece.inputs[0].laneCPs.Add(lane.GetFirstControlPoint());
				piece.outputs[0].laneCPs.Add(lane.GetLastControlPoint());
			}
			return piece;
		}

		[Fact]
		public void CreateMakesANumberedPieceWithOneInputAndOneOutput()
		{
			TrackRefBase first = TrackRefBase.Create<TrackRefBase>("Bend");
			TrackRefBase second = TrackRefBase.Create<TrackRefBase>("Bend");
			// Names are numbered per base name, so a second "Bend" becomes "Bend 2".
			Assert.Equal("Bend 1", first.name);
			Assert.Equal("Bend 2", second.name);
			Assert.Equal("Lanes", first.transform.Find("SplineGuides/Lanes").name);
			Assert.NotNull(first.transform.Find("SplineGuides/Alignment"));
			Assert.NotNull(first.transform.Find("Splines"));
			Assert.Equal("Input 0", first.inputs[0].name);
			Assert.Equal("Output 0", first.outputs[0].name);
			Assert.Same(first, first.inputs[0].owner);

			// The new point is appended as Input 1 with connectionId 1.
			first.AddConnectionPoint(TrackConnectionDirection.Input, 0);
			Assert.Equal(new[] { "Input 0", "Input 1" }, new[] { first.inputs[0].name, first.inputs[1].name });
			Assert.Equal(1, first.inputs[1].connectionId);
			TrackRefConnectionPoint kept = first.inputs[1];
			// Removing index 0 renumbers the survivor to "Input 0" with id 0; the group then holds
			// one input and one output.
			first.RemoveConnectionPoint(TrackConnectionDirection.Input, 0);
			Assert.Same(kept, Assert.Single(first.inputs));
			Assert.Equal("Input 0", kept.name);
			Assert.Equal(0, kept.connectionId);
			Assert.Equal(2, first.refConnectionGroup.childCount);
		}

		[Fact]
		public void ConnectingOutputsLinksBothEndsAndTheirControlPoints()
		{
			TrackRefBase from = Piece("A");
			TrackRefBase to = Piece("B");
			Assert.True(from.CanConnectOutputTo(0, to, 0));
			// A lane gap of 2.01 instead of 2 is enough to refuse the connection.
			Assert.False(from.CanConnectOutputTo(0, Piece("Wide", 2.01f), 0));
			// A gap of 2.004 is still accepted as symmetrical, so the tolerance lies between 0.004
			// and 0.01.
			Assert.True(TrackRefConnectionPoint.AreConnectionsSymetrical(from.outputs[0], Piece("Close", 2.004f).inputs[0]));
			// The same two points in reverse order, input first, are not symmetrical.
			Assert.False(TrackRefConnectionPoint.AreConnectionsSymetrical(to.inputs[0], from.outputs[0]));

			// Connecting sets both ends' other pointers and gives each lane pair and the alignment
			// pair one shared Curvy connection.
			from.ConnectOutputTo(0, to, 0, CurvyConnection.SyncMode.SyncPos, CurvyConnection.HeadingMode.Sharp);
			Assert.Same(to.inputs[0], from.outputs[0].other);
			Assert.Same(from.outputs[0], to.inputs[0].other);
			Assert.Same(from.outputs[0].laneCPs[1].Connection, to.inputs[0].laneCPs[1].Connection);
			Assert.Same(from.outputs[0].alignmentSplineCP.Connection, to.inputs[0].alignmentSplineCP.Connection);

			// Disconnecting from the receiving piece also clears the sending piece's side.
			to.DisconnectAll();
			Assert.Null(from.outputs[0].other);
			Assert.Null(to.inputs[0].other);
			Assert.Null(to.inputs[0].laneCPs[0].Connection);
			Assert.Null(from.outputs[0].alignmentSplineCP.Connection);

			from.ConnectOutputTo(0, to, 0, CurvyConnection.SyncMode.SyncPos, CurvyConnection.HeadingMode.Sharp);
			from.DisconnectOutput(0);
			Assert.False(to.inputs[0].HasConnection());

			// FindConnectionId finds control points held by inputs or outputs; a point from
			// another piece gives -1.
			Assert.Equal(0, from.FindConnectionId(from.inputs[0].laneCPs[1]));
			Assert.Equal(0, from.FindConnectionId(from.outputs[0].alignmentSplineCP));
			Assert.Equal(-1, from.FindConnectionId(to.outputs[0].alignmentSplineCP));
		}

		/// <summary>
		/// Each strip runs along z from z0 to z0 + 3 at lane x, which gives four on-lane points at
		/// z0, z0 + 1, z0 + 2 and z0 + 3.
		/// </summary>
		static Mesh Strip(float x, float z0)
		{
			// Triangles (0,1,2) and (3,4,5): corners 1, 2, 4 and 5 lie on the lane, corners 0 and 3 beside it.
			return new Mesh
			{
				vertices = new[] { new Vector3(x + 5, 0, z0), new Vector3(x, 0, z0), new Vector3(x, 0, z0 + 1), new Vector3(x + 5, 0, z0 + 1), new Vector3(x, 0, z0 + 2), new Vector3(x, 0, z0 + 3) },
				triangles = new[] { 0, 1, 2, 3, 4, 5 }
			};
		}

		[Fact]
		public void SplinesAreMadeFromGuideMeshesAndJoinedWhereTheyMeet()
		{
			TrackRefBase piece = TrackRefBase.Create<TrackRefBase>("Guides");
			// Near ends at z = 3 and Far starts at z = 3, but shifted 0.05 along x, so the ends
			// are close without being identical.
			foreach (var guide in new[] { new { name = "Near", mesh = Strip(0f, 0f) }, new { name = "Far", mesh = Strip(0.05f, 3f) } })
			{
				GameObject go = new GameObject(guide.name);
				go.transform.parent = piece.laneSplineGuideGroup;
				go.AddComponent<MeshFilter>().sharedMesh = guide.mesh;
			}

			// One spline is made per guide, in guide order, and parented under laneSplineGroup.
			List<TrackRefSpline> splines = piece.CreateSplinesFromGuides(TrackRefBase.SplineType.Lane, false, false);
			Assert.Equal(2, splines.Count);
			TrackRefSpline near = splines[0];
			Assert.Equal("Near", near.name);
			Assert.Same(piece.laneSplineGroup, near.transform.parent);
			// Only the on-lane corners become control points, so Near gets z = 0, 1, 2 and 3; the
			// off-lane corners are dropped.
			Assert.Equal(new[] { 0f, 1f, 2f, 3f }, near.ControlPoints.ConvertAll(cp => cp.Position.z));
			Assert.True(near.ControlPoints[1].transform.forward == Vector3.forward);
			Assert.Equal(4, near.Granularity);
			Assert.NotNull(near.GetLastControlPoint().Connection);
			// The 0.05 gap is close enough for Near's end and Far's start to be joined; Near's
			// open start has no connection.
			Assert.Same(near.GetLastControlPoint().Connection, splines[1].GetFirstControlPoint().Connection);
			Assert.Null(near.GetFirstControlPoint().Connection);

			// Building again replaces the earlier splines, so the group still holds two children,
			// and the flags make the first spline start at z = 3.
			List<TrackRefSpline> flipped = piece.CreateSplinesFromGuides(TrackRefBase.SplineType.Lane, true, true);
			Assert.Equal(2, piece.laneSplineGroup.childCount);
			// Unity's overloaded == reports a destroyed object as null, which shows the old spline
			// was destroyed.
			Assert.True(near == null);
			Assert.Equal(3f, flipped[0].GetFirstControlPoint().Position.z);
		}

		[Fact]
		public void NamingAndValidatingAPiece()
		{
			TrackRefBase fresh = TrackRefBase.Create<TrackRefBase>("Fresh");
			Assert.False(fresh.ValidateSetupForReference());
			// A freshly created piece has no alignment spline assigned, so validation fails and
			// logs that.
			Assert.Contains("alignment spline is not set", EngineHost.Logs[0].message);

			TrackRefBase piece = Piece("Junction");
			piece.AddConnectionPoint(TrackConnectionDirection.Output);
			// The branch lane and its alignment spline reach only output 1, which gives them names
			// with an output part and no input part.
			TrackRefSpline branch = Spline(piece.laneSplineGroup, new Vector3(3, 0, 0), new Vector3(6, 0, 10));
			TrackRefSpline branchAlign = Spline(piece.alignmentSplineGroup, new Vector3(4, 0, 0), new Vector3(5, 0, 10));
			piece.outputs[1].alignmentSplineCP = branchAlign.GetLastControlPoint();
			piece.outputs[1].laneCPs.Add(branch.GetLastControlPoint());
			EngineHost.Logs.Clear();
			Assert.False(piece.ValidateSetupForReference());
			// The new splines still carry their default names, so the naming check fails first.
			Assert.Contains("consistently named", EngineHost.Logs[0].message);

			piece.NameSplines();
			Assert.True(piece.AreSplineNamesUnique());
			Assert.True(piece.AreAllConnectionsSetup());
			Assert.True(piece.ValidateSetupForReference());
			// The straight alignment spline joins input A to output A, which gives the name "Align
			// I:A O:A"; lanes also carry their lane index, as in "Lane I:A1 O:A1".
			Assert.Equal("Align I:A O:A", piece.inputs[0].GetAlignment().name);
			Assert.Equal("Lane I:A1 O:A1", piece.outputs[0].GetLane(1).name);
			Assert.Equal("Lane O:B0", branch.name);
			Assert.Equal("Align O:B", branchAlign.name);
			Assert.Same(branch, piece.FindSpline("Lane O:B0"));
			// FindSpline matches the whole name, so the prefix "Lane" alone finds nothing.
			Assert.Null(piece.FindSpline("Lane"));

			// The branch's last control point is now listed twice on output 1.
			piece.outputs[1].laneCPs.Add(branch.GetLastControlPoint());
			EngineHost.Logs.Clear();
			Assert.False(piece.ValidateSetupForReference());
			Assert.Contains("cannot re-use lane splines", EngineHost.Logs[0].message);

			// Outputs out of order, measured in the piece's space once the connection points sit on their splines.
			piece.outputs[1].laneCPs.RemoveAt(1);
			// Swaps the two outputs' alignment points, so output 0 now sits at the branch end (x =
			// 5) and output 1 at x = 0.
			CurvySplineSegment left = piece.outputs[0].alignmentSplineCP;
			piece.outputs[0].alignmentSplineCP = piece.outputs[1].alignmentSplineCP;
			piece.outputs[1].alignmentSplineCP = left;
			// Without this, the connection transforms would keep their old positions and the order
			// check would still pass.
			piece.UpdateConnectionPointPositions();
			EngineHost.Logs.Clear();
			Assert.False(piece.AreAllConnectionsSetup());
			Assert.Contains("left to right", EngineHost.Logs[0].message);
			// Restores the order so that only the missing input lane can make the next check fail.
			piece.outputs[1].alignmentSplineCP = piece.outputs[0].alignmentSplineCP;
			piece.outputs[0].alignmentSplineCP = left;
			piece.inputs[0].laneCPs[1] = null;
			EngineHost.Logs.Clear();
			Assert.False(piece.AreAllConnectionsSetup());
			Assert.Contains("lanes are not all setup", EngineHost.Logs[0].message);
		}

		[Fact]
		public void FinalisingAPiece()
		{
			TrackRefBase piece = Piece("Final");
			TrackRefSpline align = piece.inputs[0].GetAlignment();
			// After finalising for reference, alignment gizmos show only when selected and lane
			// control points are hidden.
			piece.FinaliseForReference();
			Assert.Equal(CurvySpline.GizmoVisibility.OnlySelected, align.ShowGizmos);
			Assert.False(piece.inputs[0].GetLane(0).ShowControlPoints);

			// Level 0 shows control points, connections, orientation and gizmos at all times;
			// level 2 hides control points and limits gizmos to the selection.
			piece.SetSplineVisibility(0);
			Assert.True(align.ShowControlPoints && align.ShowConnections && align.ShowOrientation);
			Assert.Equal(CurvySpline.GizmoVisibility.Always, align.ShowGizmos);
			piece.SetSplineVisibility(2);
			Assert.False(align.ShowControlPoints);
			Assert.Equal(CurvySpline.GizmoVisibility.OnlySelected, align.ShowGizmos);

			// The alignment end is moved from (0, 0, 10) to (10, 0, 0), so the single segment now
			// points along +x.
			align.ControlPoints[1].Position = new Vector3(10, 0, 0);
			piece.UpdateConnectionPointPositions();
			// The output connection transform follows its alignment control point.
			Assert.Equal(new Vector3(10, 0, 0), piece.outputs[0].transform.position);
			piece.OrientSplineCPsToCurve();
			// Both ends of the straight segment turn to face +x, along the curve.
			Assert.True(align.ControlPoints[0].transform.forward == Vector3.right);
			Assert.True(align.ControlPoints[1].transform.forward == Vector3.right);

			GameObject marker = new GameObject("Marker");
			marker.transform.parent = piece.transform;
			// A child marked ignore is destroyed when the piece is finalised for an instance; a
			// child without that flag is kept.
			marker.AddComponent<TrackChildInfo>().ignore = true;
			GameObject prop = new GameObject("Prop");
			prop.transform.parent = piece.transform;
			prop.AddComponent<TrackChildInfo>();
			TrackBase track = new GameObject("Track").AddComponent<TrackBase>();
			// After this the piece belongs to the track as an Instance, its guide group is
			// removed, the alignment spline shows connections with gizmos always on, and the lanes
			// show no connections.
			piece.FinaliseForInstance(track);
			Assert.Same(track, piece.owner);
			Assert.Equal(TrackRefBase.TrackRefType.Instance, piece.trackRefType);
			Assert.Same(piece, align.owner);
			Assert.Equal(CurvySpline.GizmoVisibility.Always, align.ShowGizmos);
			Assert.True(align.ShowConnections);
			Assert.False(piece.inputs[0].GetLane(0).ShowConnections);
			Assert.False(piece.hasSplineGuideGroup);
			Assert.True(marker == null);
			Assert.False(prop == null);
		}

		[Fact]
		public void TrackRefSplineCreatesAndFindsItsTrack()
		{
			// Create with no source gives an open spline oriented by its control points, with
			// granularity 3.
			TrackRefSpline plain = TrackRefSpline.Create();
			Assert.False(plain.Closed);
			Assert.Equal(CurvyOrientation.ControlPoints, plain.Orientation);
			Assert.Equal(3, plain.Granularity);
			TrackRefSpline straight = TrackRefSpline.CreateDefault();
			Assert.Equal(new[] { Vector3.zero, new Vector3(0, 0, 10) }, straight.ControlPoints.ConvertAll(cp => cp.Position));
			Assert.Equal(10f, straight.Length, 3);

			straight.Granularity = 7;
			straight.ShowControlPoints = false;
			// Create with a source copies its granularity and control-point visibility.
			TrackRefSpline copy = TrackRefSpline.Create(straight);
			Assert.Equal(7, copy.Granularity);
			Assert.False(copy.ShowControlPoints);
			Object.DestroyImmediate(straight.gameObject);
			// Once the source is destroyed, it compares equal to null and the copy falls back to
			// the defaults.
			Assert.Equal(3, TrackRefSpline.Create(straight).Granularity);

			// The track instance is found through the chain spline owner, then piece owner; the
			// spline has no owner yet, so the result is null.
			Assert.Null(copy.GetTrackInstance());
			TrackRefBase piece = TrackRefBase.Create<TrackRefBase>("Owner");
			TrackBase track = new GameObject("Track").AddComponent<TrackBase>();
			piece.owner = track;
			copy.owner = piece;
			Assert.Same(piece, copy.GetTrackReference());
			Assert.Same(track, copy.GetTrackInstance());
		}

		[Fact]
		public void AlignSplineSpacesPointsFromTheNeighbouringEnds()
		{
			CurvySpline incoming = new GameObject("In").AddComponent<CurvySpline>();
			// The incoming spline ends at the origin heading +z, which is where the target's first
			// point starts.
			incoming.Add(new Vector3(0, 0, -10), Vector3.zero);
			GameObject targetObject = new GameObject("Target");
			CurvySpline target = targetObject.AddComponent<CurvySpline>();
			AlignSpline align = targetObject.AddComponent<AlignSpline>();
			align.incommingAlign = incoming;
			align.execute = true;
			EngineHost.RunFrame();
			// A one-shot execute clears its own flag after running, giving four points with the
			// first three at z = 0, 1.25 and 5.
			Assert.False(align.execute);
			Assert.Equal(4, target.ControlPointCount);
			Assert.Equal(new[] { 0f, 1.25f, 5f }, target.ControlPoints.GetRange(0, 3).ConvertAll(cp => cp.Position.z));

			incoming.transform.position = new Vector3(2, 0, 0);
			// Moving the incoming spline changes nothing while executeAlways is off; once it is
			// on, the next frame moves the start to x = 2.
			EngineHost.RunFrame();
			Assert.Equal(0f, target.ControlPoints[0].Position.x);
			align.executeAlways = true;
			EngineHost.RunFrame();
			Assert.Equal(2f, target.ControlPoints[0].Position.x);

			CurvySpline outgoing = new GameObject("Out").AddComponent<CurvySpline>();
			outgoing.Add(new Vector3(0, 0, 20), new Vector3(0, 0, 30));
			CurvySpline both = new GameObject("Both").AddComponent<CurvySpline>();
			// With both neighbours given, the result has six points; its last three, read
			// backwards, are z = 20, 19 and 16, measured back from the outgoing start at z = 20.
			AlignSpline.Align(both, incoming, outgoing, 4f);
			Assert.Equal(6, both.ControlPointCount);
			Assert.Equal(new[] { 20f, 19f, 16f }, new[] { both.ControlPoints[5].Position.z, both.ControlPoints[4].Position.z, both.ControlPoints[3].Position.z });
		}

		[Fact]
		public void AlignBonesToSplineLaysBonesAlongTheSpline()
		{
			CurvySpline spline = new GameObject("Path").AddComponent<CurvySpline>();
			spline.Add(Vector3.zero, new Vector3(0, 0, 10));
			SkinnedMeshRenderer reference = Chain("Reference", 3).GetComponent<SkinnedMeshRenderer>();
			GameObject rope = Chain("Rope", 3);
			AlignBonesToSpline aligner = rope.AddComponent<AlignBonesToSpline>();
			aligner.spline = spline;
			aligner.referenceMesh = reference;
			aligner.Execute = true;
			// The bones are spread along the 10-unit path at z = 0, 5 and 10, each facing +z, and
			// a "Copy" object with the reference mesh's three vertices is made.
			EngineHost.RunFrame();
			float[] z = { 0f, 5f, 10f };
			Transform bone = rope.transform;
			for (int i = 0; i < 3; i++)
			{
				bone = bone.GetChild(0);
				Assert.Equal(z[i], bone.position.z, 1);
				Assert.True(bone.forward == Vector3.forward);
			}
			GameObject copy = Assert.Single(Object.FindObjectsOfType<MeshFilter>()).gameObject;
			Assert.Equal("Copy", copy.name);
			Assert.Equal(3, copy.GetComponent<MeshFilter>().sharedMesh.vertexCount);
			// No further copy appears on the next frame after the one-shot execute.
			EngineHost.RunFrame();
			Assert.Single(Object.FindObjectsOfType<MeshFilter>());
			// In realtime mode the copy is rebuilt: only one MeshFilter exists after three frames,
			// and the first copy has been destroyed.
			aligner.Realtime = true;
			EngineHost.RunFrames(3);
			Assert.Single(Object.FindObjectsOfType<MeshFilter>());
			Assert.True(copy == null);
		}

		// A skinned mesh whose bones hang one inside the other, each 1 along z from its parent.
		static GameObject Chain(string name, int bones)
		{
			GameObject root = new GameObject(name);
			// Three zero vertices forming one triangle.
			root.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { vertices = new Vector3[3], triangles = new[] { 0, 1, 2 } };
			Transform parent = root.transform;
			for (int i = 0; i < bones; i++)
			{
				Transform bone = new GameObject(name + " bone " + i).transform;
				bone.SetParent(parent, false);
				// The first bone sits at the root and each later bone 1 unit along z from its
				// parent, giving bones at z = 0, 1 and 2 before alignment.
				bone.localPosition = i == 0 ? Vector3.zero : Vector3.forward;
				parent = bone;
			}
			return root;
		}

		[Fact]
		public void TransitionListCopiesEveryField()
		{
			TransitionList source = new TransitionList();
			FieldInfo[] fields = typeof(TransitionList).GetFields();
			for (int i = 0; i < fields.Length; i++)
			{
				System.Type t = fields[i].FieldType;
				// Values depend on the field index, so fields of the same type get different
				// values and a copy taken from the wrong field would be caught; unlisted types get
				// a default instance from Activator.
				object value = t == typeof(float) ? (object)(i + 0.5f) : t == typeof(bool) ? (object)true : t == typeof(string) ? "zone" + i
					: t == typeof(Color) ? (object)new Color(i, 0, 0) : t == typeof(Vector2) ? (object)new Vector2(i, i) : t == typeof(Material) ? (object)new Material()
					: t == typeof(AnimationCurve) ? new AnimationCurve() : t.IsEnum ? System.Enum.ToObject(t, i) : System.Activator.CreateInstance(t);
				fields[i].SetValue(source, value);
			}
			TransitionList copy = new TransitionList();
			copy.CopyFrom(source);
			foreach (FieldInfo field in fields)
				Assert.Equal(field.GetValue(source), field.GetValue(copy));
		}
	}
}
