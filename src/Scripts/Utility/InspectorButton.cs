/*
 * Attribute that stores the name of a method to run from an inspector button, along with a button
 * width that defaults to 200.
 */
using System;
using UnityEngine;

namespace UnityClient.Utility {
  [AttributeUsage(AttributeTargets.Field)]
  public class InspectorButtonAttribute : PropertyAttribute {
    /// <summary>
    /// Changing this static affects only attributes created afterwards, because each instance
    /// copies it when it is initialized.
    /// </summary>
    public static float kDefaultButtonWidth = 200f;
    public readonly string MethodName;

    private float _buttonWidth = kDefaultButtonWidth;

    public InspectorButtonAttribute(string MethodName) {
      this.MethodName = MethodName;
    }

    public float ButtonWidth {
      get { return _buttonWidth; }
      set { _buttonWidth = value; }
    }
  }
}
