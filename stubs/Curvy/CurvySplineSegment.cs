// Stand-in for the Curvy spline plug-in: a control point of a spline, and the connections that join
// control points of different splines.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CurvySplineSegment : MonoBehaviour
{
	public CurvyConnection Connection;

	// World position of the control point.
	public Vector3 Position
	{
		get { return transform.position; }
		set { transform.position = value; }
	}

	public CurvySpline Spline { get { return transform.parent == null ? null : transform.parent.GetComponent<CurvySpline>(); } }

	public int ControlPointIndex { get { return Spline.ControlPoints.IndexOf(this); } }

	// Joins this point and the other into one connection; the other point takes this one's position.
	public void ConnectTo(CurvySplineSegment other, CurvyConnection.HeadingMode heading, CurvyConnection.SyncMode sync)
	{
		CurvyConnection connection = Connection ?? other.Connection ?? new CurvyConnection();
		if (other.Connection != null && other.Connection != connection)
			other.Connection.Disconnect();
		foreach (CurvySplineSegment point in new[] { this, other })
		{
			if (!connection.ControlPoints.Contains(point))
				connection.ControlPoints.Add(point);
			point.Connection = connection;
		}
		other.Position = Position;
	}
}

[Serializable]
public class CurvyConnection
{
	public enum HeadingMode
	{
		Sharp
	}

	public enum SyncMode
	{
		SyncPos
	}

	public List<CurvySplineSegment> ControlPoints = new List<CurvySplineSegment>();

	public void Disconnect()
	{
		foreach (CurvySplineSegment point in ControlPoints)
			if (point != null && point.Connection == this)
				point.Connection = null;
		ControlPoints.Clear();
	}
}
