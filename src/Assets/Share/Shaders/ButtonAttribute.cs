using System;
using UnityEngine;

/// <summary> Inspector marker: draws the bool field as a button that calls the named method of the component. </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ButtonAttribute : PropertyAttribute
{
	public readonly string MethodName;
	public readonly string Label;
	public readonly int Order;

	public ButtonAttribute(string methodName, string label, int order = 0)
	{
		MethodName = methodName;
		Label = label;
		Order = order;
	}
}
