using UnityEngine;

namespace Assets.Navigation.Scripts
{
	/// <summary>
	/// Fournisseur d'interface graphique
	/// </summary>
	public abstract class AGUIProvider : MonoBehaviour
	{
		/// <summary>
		/// 	Vérifier si la souris est au-dessus de n'importe quel GUI.
		/// </summary>
		public abstract bool IsMouseOnGUI();
	}
}
