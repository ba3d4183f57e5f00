/*
 * Defines a spline of control points stored in the spline's local space and evaluated as a cubic
 * Hermite curve whose tangents come from neighbouring points, scaled by tension. A float position
 * picks a segment by its integer part and a spot within it by its fraction; GetPoint and
 * GetPointRoll resolve out-of-range indices by mode, clamping in Single, wrapping in Looping and
 * passing on to childSpline in Connected. Update keeps points bound to this transform and the
 * parent and child links consistent, also in edit mode.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Spline : MonoBehaviour {
	public Mode mode;
	public Spline childSpline;
	public Spline parentSpline;
	
	public bool drawInEditor = true;
	
	public List<Point> points = new List<Point>();
	
	[Range(0f,1f)]
	public float tension = 1.0f;
	
	[System.Serializable]
	public class Point {
		public Transform parentTransform = null;
		/// <summary>
		/// Converts through parentTransform in both directions; with no parent, local and world
		/// positions are the same value.
		/// </summary>
		[HideInInspector] public Vector3 positionWorld
		{
			get {
				if(parentTransform == null)
					return positionLocal;
				return parentTransform.TransformPoint(positionLocal);
			}
			set {
				if(parentTransform == null)
					positionLocal = value;
				else
					positionLocal = parentTransform.InverseTransformPoint(value);
			}
		}
		
		public Vector3 positionLocal = Vector3.zero;
		[Range(-180f, 180f)] public float roll = 0f;
	}
	
	public enum Mode {Single, Looping, Connected}
	
	public void Start() {
	}
	
	public void Update() {
		// Rebinding every point here makes positionWorld measure from this spline's transform.
		foreach(Spline.Point point in points)
			point.parentTransform = transform;
		
		if(childSpline != null)
			childSpline.parentSpline = this;
		// Drops a parent link once that parent no longer names this spline as its child.
		if(parentSpline != null && parentSpline.childSpline != this)
			parentSpline = null;
	}
	
	/// <summary>
	/// Sums straight chords, subPointSamples per segment, e.g. 4 points and 4 samples give 12
	/// chords, or 16 when Looping closes the curve.
	/// </summary>
	public float CalcLength(float subPointSamples = 4) {
		int pointCount = GetPointCount();
		if(pointCount <= 1) return 0;
		
		float length = 0f;
		Vector3 lastPos = GetPositionWorld(0f);
		for(int i = 0; i < (mode == Mode.Looping ? pointCount : pointCount-1); i++) {
			for(int j = 1; j <= subPointSamples; j++) {
				// j equal to subPointSamples lands on the next control point; in Looping the final
				// sample reaches pointCount, which GetPositionWorld wraps back to point 0.
				Vector3 currentPos = GetPositionWorld(i+(((float)j)/subPointSamples));
				length+= Vector3.Distance(currentPos, lastPos);
				lastPos = currentPos;
			}
		}
		
		return length;
	}
	
	public Point GetPoint(int index) {
		if(points.Count > 0) {
			switch(mode) {
			case Mode.Single:
				if(index < 0) index = 0;
				if(index >= points.Count) index = points.Count-1;
				break;
			case Mode.Looping:
				while(index < 0) index+= points.Count;
				index = index%points.Count;
				break;
			case Mode.Connected:
				if(index < 0) index = 0;
				if(index >= points.Count) {
					// Indices past the own points continue in the child: with 4 own points, index
					// 6 asks the child for index 2.
					if(childSpline != null)
						return childSpline.GetPoint(index - points.Count);
					index = points.Count-1;
				}
				break;
			}
			return points[index];
		}
		return null;
	}
	
	public float GetPointRoll(int index) {
		if(points.Count > 0) {
			switch(mode)
			{
			case Mode.Single:
				if(index < 0) index = 0;
				if(index >= points.Count) index = points.Count-1;
				break;
			case Mode.Looping:
				while(index < 0) index+= points.Count;
				index = index%points.Count;
				break;
			case Mode.Connected:
				if(index < 0) index = 0;
				if(index >= points.Count) {
					if(childSpline != null)
						return childSpline.GetPointRoll(index - points.Count);
					index = points.Count-1;
				}
				break;
			}
			return points[index].roll;
		}
		return 0f;
	}
	
	public Vector3 GetPositionWorld(float position) {
		int numPoints = GetPointCount();
		
		if(numPoints > 0) {
			// Wraps by one full length only, so a position equal to numPoints reads as 0.
			if(position >= numPoints) position-= numPoints;
			int i = (int)position;
			float t = position - i;
			
			Vector3 prev = GetPoint(i-1).positionWorld;
			Vector3 cur = GetPoint(i).positionWorld;
			Vector3 next = GetPoint(i+1).positionWorld;
			Vector3 next2 = GetPoint(i+2).positionWorld;
			
			const float tangentScale = 0.5f;
			
			Vector3 curTangent, nextTangent;
			
			float tSquared = t*t;
			float tCubed = tSquared*t;
			
			// Hermite basis weights; at t = 0.5 they are 0.5, 0.125, 0.5 and -0.125.
			float curWeight = 2*tCubed - 3*tSquared + 1;
			float curTangentWeight = tCubed -  2*tSquared + t;
			float nextWeight = 1 - curWeight;
			float nextTangentWeight = tCubed - tSquared;
			float effectiveTension = tangentScale*tension;
			
			// Each tangent spans the neighbours on either side of its point; with tension 1 the
			// factor is 0.5, the Catmull-Rom form.
			curTangent = (next - prev)*effectiveTension;
			nextTangent = (next2-cur)*effectiveTension;
			
			return cur*curWeight + curTangent*curTangentWeight + next*nextWeight + nextTangent*nextTangentWeight;
		}
		
		return Vector3.zero;
	}
	
	public float GetRoll(float position) {
		int numPoints = GetPointCount();
		
		if(numPoints > 0) {
			if(position >= numPoints) position-= numPoints;
			int i = (int)position;
			float t = position - i;
			
			float prev = GetPoint(i-1).roll;
			float cur = GetPoint(i).roll;
			float next = GetPoint(i+1).roll;
			float next2 = GetPoint(i+2).roll;
			
			const float tangentScale = 0.5f;
			
			float curTangent, nextTangent;
			
			float tSquared = t*t;
			float tCubed = tSquared*t;
			
			float curWeight = 2*tCubed - 3*tSquared + 1;
			float curTangentWeight = tCubed -  2*tSquared + t;
			float nextWeight = 1 - curWeight;
			float nextTangentWeight = tCubed - tSquared;
			float effectiveTension = tangentScale*tension;
			
			// Roll angles are blended as plain numbers, so going from 170 to -170 passes through
			// 0.
			curTangent = (next - prev)*effectiveTension;
			nextTangent = (next2-cur)*effectiveTension;
			
			return cur*curWeight + curTangent*curTangentWeight + next*nextWeight + nextTangent*nextTangentWeight;
		}
		
		return 0f;
	}
	
	public Vector3 GetDirection(float position) {
		return Vector3.zero;
	}
	
	public int GetPointCount() {
		if(mode == Mode.Connected) {
			int count = 0;
			// The count recurses down the whole child chain, so a Connected spline's positions run
			// on through its children's points.
			if(childSpline != null)
				count+= childSpline.GetPointCount();
			return count + points.Count;
		} else
			return points.Count;
	}
}
