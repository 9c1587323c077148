/*
 * Linearly interpolates two 4x4 matrices entry by entry over their 16 indexed elements, using
 * Mathf.Lerp, which clamps t to 0..1.
 */
using UnityEngine;

namespace Assets.elbeNorToolbox.Plugins.Extensions
{
	public static class Matrix4x4Extension
	{
		/// <summary>
		/// Interpolation élément par élément
		/// </summary>
		public static Matrix4x4 Lerp(Matrix4x4 from, Matrix4x4 to, float t)
		{
			var result = new Matrix4x4();
			for (int i = 0; i < 16; i++)
			{
				result[i] = Mathf.Lerp(from[i], to[i], t);
			}
			return result;
		}
	}
}
