using UnityEngine;

/// <summary>
/// Runs in the editor as well, so spline edits happen outside play mode.
/// </summary>
[ExecuteInEditMode]
public class AlignSpline : MonoBehaviour {
	public CurvySpline incommingAlign;
	public CurvySpline outgoingAlign;

	private CurvySpline targetSpline;

	public bool execute = false;
	public bool executeAlways = false;
	public float alignDistance = 5.0f;
	
	// consts
	public const int kMinCPsPerConn = 3;	// 3 control points connects 2 surfaces

	void Start () {
	}

	void Update () {
		// execute works once and resets itself; executeAlways realigns every frame.
		if(execute || executeAlways){
			Align(alignDistance);
			execute = false;
		}
	}

	public void Align(float distance){
		targetSpline = transform.GetComponent<CurvySpline>();

		// Call the static function to do the actual spline manipulation
		Align(targetSpline, incommingAlign, outgoingAlign, distance);
	}

	// Static functions
	public static void Align(CurvySpline targetSpline, bool alignIn, Vector3 posIncomming, Quaternion rotIncomming,
	                                    bool alignOut, Vector3 posOutgoing, Quaternion rotOutgoing, float alignDistanceIn, float alignDistanceOut, int minCPsPerConn=kMinCPsPerConn){
	    if(targetSpline == null) return;
		if(alignIn == false && alignOut == false) return;

		int alignConns = 0;
		if(alignIn==true) alignConns++;
		if(alignOut==true) alignConns++;

		// Refreshed first so the control point count and positions read below are current.
		if(targetSpline.IsInitialized == false){
			targetSpline.RefreshImmediately();
		}

		// add some control points if needed
		// at least minCPsPerConn control points should be added

		int cpsToAdd = alignConns*minCPsPerConn;
		// One connection needs 4 points and two need 6, so the ends aligned at each side do not
		// share points.
		if(alignConns==1) cpsToAdd++;

		// Points are only added when the spline is short; existing ones are kept, and the align
		// passes overwrite their positions.
		int cpsNeeded = cpsToAdd - targetSpline.ControlPointCount;

		if(cpsNeeded>0){
			while(cpsNeeded-- > 0){
				targetSpline.Add(CurvySpline_GetLastControlPoint.GetFirstControlPoint(targetSpline), false);
			}
		}

		if(alignIn == true){
			AlignToIncommingSpline(targetSpline, posIncomming, rotIncomming, minCPsPerConn, alignDistanceIn);
		}

		if(alignOut == true){
			AlignToOutgoingSpline(targetSpline, posOutgoing, rotOutgoing, minCPsPerConn, alignDistanceOut);
		}

      	// Refresh after moving points so the curve reflects the new positions.
      	targetSpline.RefreshImmediately();
	}

	public static void Align(CurvySpline targetSpline, CurvySpline incommingAlign, CurvySpline outgoingAlign, float alignDistance, int minCPsPerConn=kMinCPsPerConn){
	   if(targetSpline == null) return;
	   if(incommingAlign == null && outgoingAlign == null) return;

		Vector3 posIncomming = Vector3.zero, posOutgoing = Vector3.zero;
		Quaternion rotIncomming = Quaternion.identity, rotOutgoing = Quaternion.identity;
		// if we are not aligning to existing splines then leave the parameters as default values

		if(incommingAlign != null){
			if(incommingAlign.IsInitialized == false){
				incommingAlign.RefreshImmediately();
			}
			// Incoming matches the last point of the spline before this one; outgoing matches the
			// first point of the spline after it.
			posIncomming = CurvySpline_GetLastControlPoint.GetLastControlPoint(incommingAlign).Position;
			rotIncomming = CurvySpline_GetLastControlPoint.GetLastControlPoint(incommingAlign).transform.rotation;
		}

		if(outgoingAlign != null){
			if(outgoingAlign.IsInitialized == false){
				outgoingAlign.RefreshImmediately();
			}

			posOutgoing = CurvySpline_GetLastControlPoint.GetFirstControlPoint(outgoingAlign).Position;
			rotOutgoing = CurvySpline_GetLastControlPoint.GetFirstControlPoint(outgoingAlign).transform.rotation;
		}

		// The same distance is used at both ends.
		Align(targetSpline, incommingAlign!=null, posIncomming, rotIncomming, 
						outgoingAlign!=null, posOutgoing, rotOutgoing, alignDistance, alignDistance, minCPsPerConn);


	}

	public static void AlignToIncommingSpline(CurvySpline target, Vector3 posIn, Quaternion rotIn, int alignCPs, float alignDistance){

		// get a local direction
		Vector3 dirIncomming = rotIn * Vector3.forward;
		dirIncomming.Normalize();

		for(int i=0;i<alignCPs;i++){
			// Runs 0 to 1 across the points, so alignCPs must be at least 2.
			float tf = (float)i/(float)(alignCPs-1);			// can't use loop index since we need to maintain precision
			// Quadratic spacing: distance 5 with 3 points gives offsets 0, 1.25 and 5.
			float fd = alignDistance * tf*tf;	// non linear

								// position in world space, we might want to nudge the align distance by the normal
			target.ControlPoints[i].transform.position = posIn + new Vector3(dirIncomming.x * fd,
																			dirIncomming.y * fd,
																			dirIncomming.z * fd);
		    // Only the joining point takes the neighbour's rotation; the others keep their own.
		    if(i==0){
		   		// just align rotation to first control point starting out
		     	target.ControlPoints[i].transform.rotation = rotIn;
		    }
		}
	}

	public static void AlignToOutgoingSpline(CurvySpline target, Vector3 posOut, Quaternion rotOut, int alignCPs, float alignDistance){
		// Uses the back direction so the points step away from the outgoing start, filled from the
		// last point inward.
		Vector3 dirOutgoing = rotOut * Vector3.back;
		dirOutgoing.Normalize();

		for(int i=0;i<alignCPs;i++){
			float tf = (float)i/(float)(alignCPs-1);			// can't use loop index since we need to maintain precision
			float fd = alignDistance * tf*tf;	// non linear

								// position in world space, we might want to nudge the align distance by the normal
			int cpIdx = target.ControlPointCount-1 - i;
			target.ControlPoints[cpIdx].transform.position = posOut + new Vector3(dirOutgoing.x * fd,
																			dirOutgoing.y * fd,
																			dirOutgoing.z * fd);
		    if(cpIdx == target.ControlPointCount-1){
		    	// set the rotation so that it aligns with the outgoing
		     	target.ControlPoints[cpIdx].transform.rotation = rotOut;
		    }
		}
	}


}
