/*
 * On Awake, switches on the first active ScenesManager found in the loaded scenes.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Fullscreen
{
	/// <seealso cref="MonoBehaviour" />
	public class AndroidFullscreen : MonoBehaviour
	{
		private const int SYSTEM_UI_FLAG_HIDE_NAVIGATION = 0x00000002;

		private const int SYSTEM_UI_FLAG_IMMERSIVE_STICKY = 0x00001000;

		[UsedImplicitly]
		private void Awake()
		{
			// FindObjectOfType returns null when none exists, so this line then throws
			// NullReferenceException.
			FindObjectOfType<ScenesManager>().enabled = true;
		}
	}
}
