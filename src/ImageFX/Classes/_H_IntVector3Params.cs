/*
 * Serializable holder for three integers that converts them to a Unity Vector3, or to a Vector4
 * whose fourth component defaults to 0.
 */
using System;
using UnityEngine;

[Serializable]
public class IntVector3Params 
{
	public int one;
	public int two;
	public int three;

	public IntVector3Params (int one, int two, int three)
	{
		this.one   = one;
		this.two   = two;
		this.three = three;
	}

	public Vector3 toVector3()
	{
		return new Vector3 (one, two, three);
	}

	public Vector4 toVector4(float lastComponent = 0f)
	{
		return new Vector4 (one, two, three, lastComponent);
	}

}
