using System;
using System.Collections.Generic;
using Assets.CustomSchemeHandler.Scripts.Helpers;
using UnityEngine;

namespace Assets.CustomSchemeHandler.Scripts
{
	/// <summary>
	/// Appel depuis l'extérieur de la custom scheme associé au jeu sur android/ios
	/// </summary>
	public class CustomSchemeHandler : MonoBehaviour
	{
		public delegate void CustomSchemeInvokedDelegate(Dictionary<string, string> data);
		public static	event	CustomSchemeInvokedDelegate EventCustomSchemeInvoked;

		// Nom de la custom scheme pour cette application
		private static	String	_customScheme;
	
		private void Awake()
		{
			gameObject.name = "CustomSchemeHandler";
			DontDestroyOnLoad(gameObject);
		}

	/// <summary>
	/// Appelée depuis plugin/customschemehandler.
	/// Cette fonction est appelée automatiquement par le nom du game object, de la fonction, et de l'argument lui-même.
	/// </summary>
	/// <param name="data">
	/// Une string sérialisée sous "key=value&key2=value2" avec un encodage absolu d'URL.
	/// </param>
	public void OnCustomSchemeInvoked(String data)
	{
		if(string.IsNullOrEmpty(data))
			return;
		if(EventCustomSchemeInvoked == null)
			Debug.LogWarning(@"[CustomSchemeHandler] Custom scheme invoked, but no listener set.");
		else
			EventCustomSchemeInvoked(URLHelper.ParametersToData(data.Substring(data.IndexOf(@"://", StringComparison.InvariantCulture) + 3)));
	}
	}
}
