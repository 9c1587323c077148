/*
 * Returns a texture's width and height as a Vector2, such as (1024, 768).
 */
using UnityEngine;

namespace Assets.elbeNorToolbox.Plugins.Extensions
{
	public static class Texture2DExtension
	{
		public static Vector2 GetSize(this Texture2D texture)
		{
			return new Vector2(texture.width, texture.height);
		}
	}
}
