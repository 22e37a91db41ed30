using System;

/// <summary> Inspector marker: draws each shader variant collection of the list with a warm-up button. </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ShaderCollectionWithWarmUpAttribute : ObjectWithSelectButtonAttribute
{
	public readonly string ButtonLabel;
	public readonly int ButtonOffset;
	public readonly int ButtonSpace;

	public ShaderCollectionWithWarmUpAttribute(bool allowSceneObjects, string buttonLabel, int buttonOffset, int buttonSpace)
		: base(allowSceneObjects)
	{
		ButtonLabel = buttonLabel;
		ButtonOffset = buttonOffset;
		ButtonSpace = buttonSpace;
	}
}
