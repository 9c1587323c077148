/*
 * Subscribes to custom scheme calls for this component's lifetime; each call forces the mobile GUI
 * into point-and-click mode on the pin named by the data.
 */
using System.Collections.Generic;
using Assets.CustomSchemeHandler.Scripts;
using Assets.Navigation.Scripts;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.AppSwitcher.Scripts
{
	public class AppSwitchHandlerExt : MonoBehaviour
	{
		[UsedImplicitly]
		private void Awake()
		{
			Assets.CustomSchemeHandler.Scripts.CustomSchemeHandler.EventCustomSchemeInvoked	+=	OnCustomSchemeInvoked;
		}
		[UsedImplicitly]
		private void OnDestroy()
		{
			// The event is static, so without this each reload would add another subscription and
			// run the handler repeatedly.
			Assets.CustomSchemeHandler.Scripts.CustomSchemeHandler.EventCustomSchemeInvoked	-=	OnCustomSchemeInvoked;
		}
		/// <summary>
		/// Custom scheme récupéré, afficher le point d'entrée transmis
		/// </summary>
		private static void OnCustomSchemeInvoked(Dictionary<string, string> data)
		{
			PointAndClickPin targetPoint = GameObject.Find(data["pin"]).GetComponent<PointAndClickPin>();
			Object.FindObjectOfType<MobileGUI>().ForcePointAndClickMode(targetPoint);
		}
	}
}
