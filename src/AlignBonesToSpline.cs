/*
 * Poses this object's bones along a CurvySpline, spacing them in proportion to the bone offsets of
 * a second skinned mesh, then bakes the posed mesh into a standalone "Copy" object. Update runs
 * Align in play and edit mode, once when Execute is ticked or every frame under Realtime. Align
 * reads both bone hierarchies in the same depth-first order through GetChildren and pairs them by
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AlignBonesToSpline : MonoBehaviour {
	public bool Realtime = false;
	public bool Execute = false;
	public CurvySpline spline;
	public SkinnedMeshRenderer referenceMesh;
	private GameObject copy;
	/// <summary>
	/// Depth-first pre-order walk: each child is added before its own descendants, and the starting
	/// transform itself is never added.
	/// </summary>
	private void GetChildrenRecursively(Transform t, List<Transform> list) {
		foreach(Transform child in t) {
			list.Add(child);
			GetChildrenRecursively(child,list);
		}
	}
	
	private List<Transform> GetChildren(Transform t) {
		List<Transform> list = new List<Transform>();
		GetChildrenRecursively(t, list);
		return list;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(Execute || Realtime)
			Align();
		// Clearing after the check makes Execute work like a button, giving one Align per tick.
		Execute = false;
	}
	
	void Align() {
		if(spline == null || referenceMesh == null) {
			return;
		}
		if(transform.GetComponent<SkinnedMeshRenderer>() == null) {
			Debug.Log("Script must be added to a SkinnedMeshRenderer object");
			return;
		}
		if(referenceMesh == transform.GetComponent<SkinnedMeshRenderer>()) {
			Debug.LogError("Cannot use own mesh as reference");
			return;
		}
		List<Transform> bones = GetChildren(referenceMesh.transform);
		List<Transform> ownBones = GetChildren(transform);
		float sumOfDistances = 0;
		List<float> distances = new List<float>(bones.Count);
		// Starts at 1, so the first bone's offset is skipped; each later bone adds its distance
		// from its parent, giving bones.Count-1 spacings.
		for(int i=1;i<bones.Count;++i)
		{
			float dist = bones[i].transform.localPosition.magnitude;
			distances.Add(dist);
			sumOfDistances+=dist;
		}
		// Stretches the reference spacings to cover the whole spline, e.g. offsets 1, 1, 2 (sum 4)
		// on a spline of length 8 give scale 2.
		float scaleadjust = spline.Length/sumOfDistances;
		float cumDistance = 0;
		for(int i=0;i<distances.Count;++i) {
			// The TF is taken before the distance is advanced, so bone i sits at the scaled sum of
			// earlier spacings: with the example above, at 0, 2 and 4.
			float tf = spline.DistanceToTF(cumDistance);
			cumDistance+=scaleadjust*distances[i];
			Vector3 p = spline.Interpolate(tf);
			ownBones[i].transform.position = p;
			ownBones[i].transform.rotation = MakeQuatSane(spline.GetOrientationFast(tf));
		}
		// The last own bone is pinned to the spline's end at TF 1.
		ownBones[ownBones.Count-1].position = spline.Interpolate(1.0f);
		ownBones[ownBones.Count-1].rotation = MakeQuatSane(spline.GetOrientationFast(1.0f));
		
		// Every Align call replaces the last "Copy" object and its mesh, once per frame while
		// Realtime is on.
		if(copy != null) {
			DestroyImmediate(copy.GetComponent<MeshFilter>().sharedMesh);
			DestroyImmediate(copy);
		}
		// Bakes the current skinned pose into a new static mesh that shares the renderer's
		// materials.
		copy = new GameObject("Copy");
		MeshFilter meshFilter = (MeshFilter)copy.AddComponent(typeof(MeshFilter));
		MeshRenderer meshRenderer = (MeshRenderer)copy.AddComponent(typeof(MeshRenderer));
		SkinnedMeshRenderer renderer = transform.GetComponent<SkinnedMeshRenderer>();
		Mesh mesh = new Mesh();
		renderer.BakeMesh(mesh);
		mesh.RecalculateNormals();
		meshFilter.mesh = mesh;
		meshRenderer.sharedMaterials = renderer.sharedMaterials;
	}
	
	/// <summary>
	/// Wraps each Euler angle with period 720 into [-360, 360); eulerAngles come back in [0, 360),
	/// so e.g. 270 becomes 630, stays 630 after Repeat, and minus 360 gives 270.
	/// </summary>
	public Quaternion MakeQuatSane(Quaternion q) {
		//Use aboslute transforms only
		Vector3 euler = q.eulerAngles;
		return Quaternion.Euler(Mathf.Repeat(euler.x+360,720)-360,
			Mathf.Repeat(euler.y+360,720)-360,
			Mathf.Repeat(euler.z+360,720)-360);
	}
}
