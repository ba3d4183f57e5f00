// Stand-in for the Curvy spline plug-in, which can't be had here: written from the game's calls.
// Control points are child objects of the spline; the curve is a Catmull-Rom spline through their
// positions, and TF runs from 0 to 1 with an equal share for each segment.
using System.Collections.Generic;
using UnityEngine;

public enum CurvyOrientation
{
	ControlPoints
}

public class CurvySpline : MonoBehaviour
{
	public enum GizmoVisibility
	{
		OnlySelected,
		Always
	}

	[SerializeField] List<CurvySplineSegment> m_ControlPoints = new List<CurvySplineSegment>();

	public bool Closed;
	public CurvyOrientation Orientation;
	// Straight pieces per segment used to measure the curve.
	public int Granularity = 20;
	public GizmoVisibility ShowGizmos = GizmoVisibility.Always;
	public bool ShowControlPoints = true;
	public bool ShowOrientation = true;
	public bool ShowConnections = true;

	public bool IsInitialized { get; private set; }

	public List<CurvySplineSegment> ControlPoints { get { return m_ControlPoints; } }
	public int ControlPointCount { get { return m_ControlPoints.Count; } }

	// Adds control points at the given positions, local to the spline.
	public CurvySplineSegment[] Add(params Vector3[] positions)
	{
		CurvySplineSegment[] added = new CurvySplineSegment[positions.Length];
		for (int i = 0; i < positions.Length; i++)
		{
			added[i] = Add(null, false);
			added[i].transform.localPosition = positions[i];
		}
		RefreshImmediately();
		return added;
	}

	// Inserts a control point after the given one, or at the end when it is null. It starts halfway to the
	// point that follows, or on the point it follows.
	public CurvySplineSegment Add(CurvySplineSegment insertAfter, bool refresh)
	{
		GameObject go = new GameObject("CP");
		go.transform.SetParent(transform, false);
		CurvySplineSegment segment = go.AddComponent<CurvySplineSegment>();
		int index = insertAfter == null ? m_ControlPoints.Count : m_ControlPoints.IndexOf(insertAfter) + 1;
		if (insertAfter != null)
		{
			segment.Position = index < m_ControlPoints.Count ? (insertAfter.Position + m_ControlPoints[index].Position) * 0.5f : insertAfter.Position;
			segment.transform.rotation = insertAfter.transform.rotation;
		}
		m_ControlPoints.Insert(index, segment);
		if (refresh)
			RefreshImmediately();
		return segment;
	}

	public void Clear()
	{
		foreach (CurvySplineSegment segment in m_ControlPoints)
			if (segment != null)
				DestroyImmediate(segment.gameObject);
		m_ControlPoints.Clear();
	}

	public void Refresh() { RefreshImmediately(); }

	public void RefreshImmediately() { IsInitialized = true; }

	public void CopyPropertiesFrom(CurvySpline source, bool includeGizmoSettings)
	{
		Closed = source.Closed;
		Orientation = source.Orientation;
		Granularity = source.Granularity;
		if (!includeGizmoSettings)
			return;
		ShowGizmos = source.ShowGizmos;
		ShowControlPoints = source.ShowControlPoints;
		ShowOrientation = source.ShowOrientation;
		ShowConnections = source.ShowConnections;
	}

	int SegmentCount
	{
		get
		{
			int n = m_ControlPoints.Count;
			return n < 2 ? 0 : (Closed ? n : n - 1);
		}
	}

	// The segment that holds tf, and how far along it tf lies.
	int Locate(float tf, out float f)
	{
		float s = Mathf.Clamp01(tf) * SegmentCount;
		int i = Mathf.Min(Mathf.FloorToInt(s), SegmentCount - 1);
		f = s - i;
		return i;
	}

	Vector3 PointAt(int index)
	{
		int n = m_ControlPoints.Count;
		if (Closed)
			return m_ControlPoints[(index % n + n) % n].Position;
		return m_ControlPoints[Mathf.Clamp(index, 0, n - 1)].Position;
	}

	public Vector3 Interpolate(float tf)
	{
		if (SegmentCount == 0)
			return m_ControlPoints.Count == 1 ? m_ControlPoints[0].Position : transform.position;
		float f;
		int i = Locate(tf, out f);
		Vector3 p0 = PointAt(i - 1), p1 = PointAt(i), p2 = PointAt(i + 1), p3 = PointAt(i + 2);
		return 0.5f * (2f * p1 + (p2 - p0) * f + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (f * f) + (3f * p1 - p0 - 3f * p2 + p3) * (f * f * f));
	}

	// The curve measured in Granularity straight pieces per segment.
	List<Vector3> Samples()
	{
		List<Vector3> samples = new List<Vector3>();
		int steps = SegmentCount * Mathf.Max(1, Granularity);
		for (int k = 0; k <= steps && SegmentCount > 0; k++)
			samples.Add(Interpolate(k / (float)steps));
		return samples;
	}

	public float Length
	{
		get
		{
			List<Vector3> samples = Samples();
			float length = 0f;
			for (int k = 1; k < samples.Count; k++)
				length += Vector3.Distance(samples[k - 1], samples[k]);
			return length;
		}
	}

	public float DistanceToTF(float distance)
	{
		List<Vector3> samples = Samples();
		float travelled = 0f;
		for (int k = 1; k < samples.Count; k++)
		{
			float piece = Vector3.Distance(samples[k - 1], samples[k]);
			if (travelled + piece >= distance && piece > 0f)
				return (k - 1 + Mathf.Max(0f, distance - travelled) / piece) / (samples.Count - 1);
			travelled += piece;
		}
		return distance <= 0f ? 0f : 1f;
	}

	// Linear between the measuring points instead of on the curve itself.
	public Vector3 InterpolateFast(float tf)
	{
		List<Vector3> samples = Samples();
		if (samples.Count < 2)
			return Interpolate(tf);
		float s = Mathf.Clamp01(tf) * (samples.Count - 1);
		int k = Mathf.Min(Mathf.FloorToInt(s), samples.Count - 2);
		return samples[k] + (samples[k + 1] - samples[k]) * (s - k);
	}

	// Faces along the curve, with the up direction blended from the segment's control points.
	public Quaternion GetOrientationFast(float tf)
	{
		if (SegmentCount == 0)
			return m_ControlPoints.Count == 1 ? m_ControlPoints[0].transform.rotation : transform.rotation;
		float f;
		int i = Locate(tf, out f);
		Vector3 p0 = PointAt(i - 1), p1 = PointAt(i), p2 = PointAt(i + 1), p3 = PointAt(i + 2);
		Vector3 tangent = 0.5f * ((p2 - p0) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (2f * f) + (3f * p1 - p0 - 3f * p2 + p3) * (3f * f * f));
		Quaternion blended = Quaternion.Slerp(m_ControlPoints[i].transform.rotation, m_ControlPoints[(i + 1) % m_ControlPoints.Count].transform.rotation, f);
		return tangent == Vector3.zero ? blended : Quaternion.LookRotation(tangent, blended * Vector3.up);
	}
}
