/*
 * Tags a serialized field with the name of another variable and an inverse flag, both fixed at
 * construction for whatever reads the attribute.
 */
using System;
using UnityEngine;

namespace UnityClient.Utility {
  [AttributeUsage(AttributeTargets.Field)]
  class HidableFieldAttribute : PropertyAttribute {
    public readonly string VariableName;
    public readonly bool IsInverse;

    public HidableFieldAttribute(string variableName, bool inverse = false) {
      VariableName = variableName;
      IsInverse = inverse;
    }
  }
}
