using UnityEngine;
using JetBrains.Annotations;

namespace Assets.AndroidOBBDownloader
{
	/// <summary>
	/// Script chargé d'autoriser le lancement de l'application.
	/// </summary>
	public class OBBDownloader : MonoBehaviour
	{
		/// <summary>Prend en compte si le téléversement est terminé ou pas.</summary>
		private	bool _fetching;

		/// <summary>La configuration autorise t'elle le lancement de l'application ?</summary>
		public bool CanLaunch { get; private set; }

		[UsedImplicitly]
		private void Awake()
		{
			AllowLaunch();
		}

		/// <summary>
		/// Autorise l'application à se lancer, et désactive ce composant
		/// </summary>
		private void AllowLaunch()
		{
			CanLaunch = true;
			enabled = false;
		}
	}
}
