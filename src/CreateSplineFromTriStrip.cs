using UnityEngine;
using System.Collections.Generic;

public class CreateSplineFromTriStrip {
	public static void Create(CurvySpline spl, Mesh mesh, Transform localTransform = null, 
					int startVert = 0, int skipVert = 0, bool clockwise = false, bool flippedDirection = false){
		// Existing points are removed, so the spline holds only mesh-derived points.
		spl.Clear();

		int trisTotal = mesh.triangles.Length/3;
		List<Vector3> splineVertexData = new List<Vector3>();

		for(int tri=0;tri<trisTotal;tri++){
			// if clockwise is true we want to count clockwise around the triangles - we need to know this when reversing spline direction
			int triDir = clockwise==true ? 1 : -1;

			// Visits the three corners starting at startVert, stepping by triDir mod 3 and
			// skipping corner skipVert. For example, startVert 0 counter-clockwise gives 0, 2, 1.
			for(int sv=0, i=startVert;sv<3;i=(int)Mathf.Repeat(i + triDir,3), sv++){
				// if (startVert + sv) % 3 != skipVert then we can copy CP position fromt hat vertex
				if(i!=skipVert){
					int vertIdx = mesh.triangles[(tri*3) + i];
					Vector3 posVert = mesh.vertices[vertIdx];
					if(localTransform != null) posVert = localTransform.TransformPoint(posVert);
					// Exact equality drops shared corners of neighbouring triangles, keeping
					// first-seen order.
					if(!splineVertexData.Contains(posVert))
						splineVertexData.Add(posVert);
				}
			}
		}

		// if flippedDirection is true reverse the direction of the spline
		if(flippedDirection == true){
			// Reversing after collection flips the travel direction without changing which points
			// are used.
			splineVertexData.Reverse();
		}

		CurvySplineSegment lastCP = null;
		for(int i=0;i<splineVertexData.Count;i++){
			CurvySplineSegment cp = spl.Add(lastCP, false);
			cp.Position = splineVertexData[i];
			Vector3 lookDir = Vector3.forward;

			// Each point faces the next one. The last faces away from its predecessor, so the
			// direction carries on past the end.
			if(i<splineVertexData.Count-1){
				lookDir = (splineVertexData[i+1] - splineVertexData[i]);
			} else if(splineVertexData.Count>1){
				// we want the last CP to look "backward" - actually the position of CP before it
				lookDir = (splineVertexData[i] - splineVertexData[i-1]);
			}
			// A single point keeps facing forward. Dedupe means neighbouring points never
			// coincide, so lookDir is never zero here.
			cp.transform.rotation = Quaternion.LookRotation(lookDir, Vector3.up);
			lastCP = cp;
		}
		spl.Granularity = 4;
		spl.Refresh();
	}

	// this won't look good for tight curves
	public static void OrientSplineCPsInDirection(CurvySpline spl){
		for(int i=0;i<spl.ControlPoints.Count;i++){
			CurvySplineSegment cp = spl.ControlPoints[i];
			Vector3 lookDir = Vector3.forward;

			if(i<(spl.ControlPointCount-1)){
				lookDir = (spl.ControlPoints[i+1].Position - cp.Position);
			} else if(spl.ControlPointCount>1){
				// we want the last CP to look "backward" - actually the position of CP before it
				lookDir = (cp.Position - spl.ControlPoints[i-1].Position);
			}
			cp.transform.rotation = Quaternion.LookRotation(lookDir, Vector3.up);
		}
	}
}
