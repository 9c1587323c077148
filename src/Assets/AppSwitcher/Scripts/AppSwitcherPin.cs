using System;
using System.Collections.Generic;
using Assets.CustomSchemeHandler.Scripts.Helpers;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.AppSwitcher.Scripts
{
	[RequireComponent(typeof(PointAndClickPin))]
	public class AppSwitcherPin : MonoBehaviour
	{
		public GUITexture		PinPrefab;			// 	Icône du pin, pour l'aspect
		public String			TargetApp =			//	Target app package
								 	"com.miletia. ...";
		public string			TargetScene =		//	Target scene
									"T2";
		public string			TargetPin =			//	Target pin name
									"NavPin #01";
	
		[UsedImplicitly]
		private void Awake()
		{
			// Only Android and iOS keep the pin. Elsewhere, its graph links, the pin and its
			// object are removed.
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
				return;

			// Supprimer le composant si la plateforme n'est ni android ni ios :
			// les autres plateformes ne supportent pas les custom scheme
			PointAndClickPin	localPin = GetComponent<PointAndClickPin>();
			// Links are removed while the pin still exists, so the graph holds no link to a
			// destroyed pin.
			FindObjectOfType<PointAndClickGraph>().RemoveLinks(localPin);
			Destroy(this);
			Destroy(localPin);
			Destroy(gameObject);
		}
		[UsedImplicitly]
		private void Start()
		{
			var pin = GetComponent<PointAndClickPin>();
			// Uniquement présent si l'utilisateur est sur la version android/ios
				pin.EventClicked +=	Switch;

			// Remplacer la couleur noire de PointAndClickPin.cs par un pin de l'application actuelle
			Rect pixelInset = pin.PinTexture.pixelInset;
			// The clone replaces the pin texture. The earlier pixelInset is restored so the new
			// icon keeps the old position and size.
			pin.PinTexture = Instantiate(PinPrefab, Vector3.zero, Quaternion.identity) as GUITexture;
			pin.PinTexture.pixelInset = pixelInset;

		}
		/// <summary>
		/// Switcher vers la pin application sur la scène de destination
		/// </summary>
		private void Switch()
		{
			const string scheme = "{0}://{1}";
			var data		= new Dictionary<string, string>
			  {{"scene", TargetScene},
			  {"pin", TargetPin}};
			// With the default scene and pin this opens "<TargetApp>://scene=T2&pin=NavPin+%2301";
			// the receiver reads the values by key, not by order.
			Application.OpenURL(string.Format(scheme, TargetApp, URLHelper.DataToParameters(data)));
		}
	}
}
