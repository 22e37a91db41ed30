using System;
using UnityEngine;

namespace WELVALIO.Extensions
{
	/// <summary> Array helpers of the mesh generators: arrays of copies and element-wise conversions. </summary>
	public static class ArrayExtension
	{
		public static T[] ArrayOfCopies<T>(this T value, Int32 count)
		{
			var result = new T[count];
			for (Int32 i = 0; i < count; i++)
				result[i] = value;
			return result;
		}

		/// <summary> A new array with each item passed through the function (the source stays as it was). </summary>
		public static T[] Modified<T>(this T[] source, Func<T, T> modify)
		{
			return source.ConvertType(modify);
		}

		public static TResult[] ConvertType<T, TResult>(this T[] source, Func<T, TResult> convert)
		{
			var result = new TResult[source.Length];
			for (Int32 i = 0; i < source.Length; i++)
				result[i] = convert(source[i]);
			return result;
		}

		/// <summary> The vector turned counter-clockwise by the angle in degrees. </summary>
		public static Vector2 Rotate(this Vector2 v, Single degrees)
		{
			var rad = degrees * Mathf.Deg2Rad;
			var cos = Mathf.Cos(rad);
			var sin = Mathf.Sin(rad);
			return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
		}
	}
}
