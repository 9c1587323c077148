/*
 * Reports whether the platform is an iPad, which currently always returns false.
 */
using UnityEngine;

namespace Assets.Scripts
{
	public class PlatformUtils
	{
		public static bool IsIpad()
		{
			return false;
		}
	}
}
