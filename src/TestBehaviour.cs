using UnityEngine;

/// <summary>
/// Only holds serialized fields; Start and Update are empty.
/// </summary>
public class TestBehaviour : MonoBehaviour {

	public string startValue;
  [IntegerAnimCurve(1f, 0f, 0f, -5f, 5f, -10f, 10f)]
	public IntegerAnimCurve curve;
	public string otherValue;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
