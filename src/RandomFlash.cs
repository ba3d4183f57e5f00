/*
 * Shows the target for duration seconds after a random wait between minTime and maxTime, then
 * draws a new wait and repeats.
 */
using UnityEngine;

public class RandomFlash : MonoBehaviour 
{
	public GameObject target;
	public float minTime = 1.0f;
	public float maxTime = 3.0f;
	public float duration = 0.1f;
	
	private float countdown;
	
	public void OnEnable()
	{
		countdown = Random.Range(minTime, maxTime);
	}
	
	public void Update()
	{
		countdown -= Time.deltaTime;
		target.SetActive(countdown < 0.0f);
		if ( countdown < -duration )
		{
			countdown = Random.Range(minTime, maxTime);
		}
	}
}
