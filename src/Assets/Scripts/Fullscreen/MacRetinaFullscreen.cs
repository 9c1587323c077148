/*
 * On startup in a fullscreen macOS player, turns fullscreen off and back on, waiting for the end
 * of a frame after each change, when the last listed resolution is wider than 2048 pixels.
 */
using System.Collections;

using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Fullscreen
{
	/// <seealso cref="MonoBehaviour" />
	public class MacRetinaFullscreen : MonoBehaviour
	{
		[UsedImplicitly]
		private IEnumerator Start()
		{
			if (Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.OSXDashboardPlayer)
				yield break;
			if (!Screen.fullScreen)
				yield break;

			Resolution[] resolutions = Screen.resolutions;
			// Stops on an empty list or a last width of 2048 or less, e.g. 1920.
			if (resolutions.Length <= 0 || resolutions[resolutions.Length - 1].width <= 2048)
				yield break;
			
			Screen.fullScreen = false;
			yield return new WaitForEndOfFrame();
			
			Screen.fullScreen = true;
			yield return new WaitForEndOfFrame();
		}
	}
}
