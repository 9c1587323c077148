/*
 * Inspector-set data for a blueprint viewer: a white mask renderer plus view targets, each pairing
 * a camera and camera indices with a holder transform listing its levels.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.BlueprintsViewer
{
	/// <seealso cref="MonoBehaviour" />
	public class BlueprintsViewerSettings : MonoBehaviour
	{
		[Serializable]
		public class ViewTarget
		{
			public int[] AvailableLevels
			{
				// Takes active descendants sorted by name and parses each one's last character as
				// a digit, e.g. "Level2","Level1" gives [1,2]; a non-digit ending throws
				// FormatException.
				get { return this.BlueprintsHolder.GetComponentsInChildren<Transform>().Where(t => t != this.BlueprintsHolder).OrderBy(t => t.name).Select(t => int.Parse(t.name.Last().ToString(CultureInfo.InvariantCulture))).ToArray(); }
			}

			public Camera TargetCamera;
			public int[] Cameras;
			public Transform BlueprintsHolder;
		}

		public MeshRenderer WhiteMask;

		public ViewTarget[] Targets;
	}
}
