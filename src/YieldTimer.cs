/*
 * Measures real time since the last resume so long work can yield once maxProcessTime seconds have
 * passed, and ResumedFromYield restarts the clock.
 */
using UnityEngine;
public class YieldTimer
{
	public float maxProcessTime;
	private float yieldResumedTime = Time.realtimeSinceStartup;
	
	public YieldTimer(float pMaxProcessTime)
	{
		maxProcessTime = pMaxProcessTime;
	}
	
	/// <summary>
	/// A limit of float.MaxValue is never reached in practice, while a limit of 0 makes ShouldYield
	/// true at once.
	/// </summary>
	public static YieldTimer NeverYield { get{return new YieldTimer(float.MaxValue);} }
	public static YieldTimer AlwaysYield { get{return new YieldTimer(0);} }
	
	public float processTime { get { return Time.realtimeSinceStartup - yieldResumedTime; } }
	
	public bool ShouldYield()
	{
		return processTime >= maxProcessTime;
	}
	
	public void ResumedFromYield()
	{
		yieldResumedTime = Time.realtimeSinceStartup;
	}
	
	public YieldTimer Copy()
	{
		return new YieldTimer(maxProcessTime){yieldResumedTime = yieldResumedTime};
	}
}
