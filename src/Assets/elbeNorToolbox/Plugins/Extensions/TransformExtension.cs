using UnityEngine;

namespace Assets.elbeNorToolbox.Plugins.Extensions
{
	public static class TransformExtension
	{
		/// <summary>
		/// Prépare la transform d'une GUITexture : en 0, 0 à la profondeur donnée, sans échelle
		/// </summary>
		public static void PrepareForGUI(this Transform transform, float depth)
		{
			transform.position = new Vector3(0f, 0f, depth);
			transform.localScale = Vector3.zero;
		}
	}
}
