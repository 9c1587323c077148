using UnityEngine;

namespace Assets.elbeNorToolbox.Plugins.Extensions
{
	/// <summary>
	/// Placement des GUITexture en pixels d'écran
	/// </summary>
	public static class GUITextureExtension
	{
		public enum EAlignment
		{
			TopLeft,
			TopRight,
			Center
		}

		/// <summary>
		/// Pose la texture et tout son rectangle, en pixels d'écran, dans pixelInset (la transform reste en 0, 0).
		/// Le décalage part du coin ancré vers l'intérieur : x depuis la gauche (TopLeft) ou la droite (TopRight),
		/// y vers le bas depuis le haut ; Center centre le rectangle et ajoute le décalage.
		/// </summary>
		public static void PrepareForAlignment(this GUITexture guiTexture, Texture texture, EAlignment alignment, Vector2 offset, Vector2 size)
		{
			guiTexture.texture = texture;

			float x = alignment == EAlignment.TopRight ? Screen.width - offset.x - size.x : offset.x;
			float y = Screen.height - offset.y - size.y;
			if (alignment == EAlignment.Center)
			{
				x = (Screen.width - size.x) / 2f + offset.x;
				y = (Screen.height - size.y) / 2f - offset.y;
			}
			guiTexture.pixelInset = new Rect(x, y, size.x, size.y);
		}

		public static void SetOpacity(this GUITexture guiTexture, float opacity)
		{
			Color color = guiTexture.color;
			color.a = opacity;
			guiTexture.color = color;
		}
	}
}
