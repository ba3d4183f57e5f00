using UnityEngine;

/**
 * Motion type curve, where um y = function of x.
 * x = anim.time, y = how far along the path we are, orthogonally speaking.
 */ 
public class Motion 
{
	/** easier to inherit and implement */
	protected Motion() {}

	/// <summary>
	/// Base motion: t is clamped to 0..1 and returned unchanged, so the velocity is a constant 1.
	/// </summary>
	public virtual float Get(float t)
	{
		if(t> 1.0f) t = 1.0f; else if(t<0.0f) t = 0.0f;
		
		return t;
	}

	public virtual float GetVelocity(float t)
	{
		return 1.0f;
	}
}


public class MotionCubic : Motion
{
	private float a,b,c;

	/** cubics so stupid, just draw 0-1 x-axis with a given normalized diagonal y intercept */
	public MotionCubic(float initialNormalizedVelocity)
	{
		// Chosen so that Get(0) = 0, Get(1) = a + b + c = 1, and the slope at both ends is the
		// given velocity v. With v = 0 this is 3t^2 - 2t^3.
		a = -2.0f + 2.0f * initialNormalizedVelocity;
		b = 3.0f - 3.0f * initialNormalizedVelocity;
		c = initialNormalizedVelocity;
	}

	public override float Get(float t)
	{
		if(t > 1.0f) t = 1.0f; else if(t < 0.0f) t = 0.0f;

		float tt = t * t;
		float ttt = tt * t;

		return
			a * ttt +
			b * tt +
			c * t
			;
	}

	public override float GetVelocity(float t)
	{
		// Velocity is taken at the clamped t, so outside 0..1 it holds the end slope.
		if(t > 1.0f) t = 1.0f; else if(t < 0.0f) t = 0.0f;

		return
			3.0f * a * t * t +
			2.0f * b * t + 
			c
			;
	}

}


public class MotionQuadratic : Motion
{
	private float a,b;

	/** InverseRootQuadratic */
	public MotionQuadratic(float initialNormalizedVelocity)
	{
		// Get(1) = a + b = 1. The slope is v at t = 0 and 2 - v at t = 1. With v = 0 this is t^2.
		b = initialNormalizedVelocity;
		a = 1.0f - b;
	}

	public override float Get(float t)
	{
		if(t > 1.0f) t = 1.0f; else if(t < 0.0f) t = 0.0f;
		
		return a * t * t + b * t;
	}

	public override float GetVelocity(float t)
	{
		if(t > 1.0f) t = 1.0f; else if(t < 0.0f) t = 0.0f;
		return 2.0f * a * t + b;
	}
}
