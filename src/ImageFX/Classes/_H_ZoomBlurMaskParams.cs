/*
 * Bundles a zoom mask's center, radius range and power, so a new set can be compared with the set
 * a cached mask texture was rendered with.
 */
using UnityEngine;

class ZoomBlurMaskParams : Object
{
	public Vector2 center;
	public float   minRadius;
	public float   maxRadius;
	public float   power;

	public ZoomBlurMaskParams(Vector2 center, float minRadius = 0.5f, float maxRadius = 1.0f, float power = 1.0f)
	{
		this.center    = center;
		this.minRadius = minRadius;
		this.maxRadius = maxRadius;
		this.power     = power;
	}

	public bool isEqual (ZoomBlurMaskParams comparedTo)
	{
		// Vector2 != uses Unity's approximate comparison, but the three floats are compared
		// exactly; comparedTo must not be null.
		if ( comparedTo.center    != this.center
		   || comparedTo.minRadius != this.minRadius
		   || comparedTo.maxRadius != this.maxRadius
		   || comparedTo.power     != this.power ) 
		{
			return false;
		}
		return true;
	}
}
