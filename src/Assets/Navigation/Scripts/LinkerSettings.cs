/*
 * Stores serialized link settings (maximum link length, alpha, minimum angle) and lists of
 * materials and objects to ignore, and destroys itself as soon as it wakes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Navigation.Scripts
{
	public class LinkerSettings : MonoBehaviour
	{
		[Serializable]
		public class IgnoredMaterial
		{
			public Material Material;
			public bool DecomposeTravelling = false,
						CheckTransparency = false;
		}
		[Serializable]
		public class IgnoredObject
		{
			public GameObject Object;
			public bool DecomposeTravelling;
		}

		// Paramètres éditable dans l'inspecteur (à sauvegarder)
		[HideInInspector] public float	MaxLinkLength =		21f,
										Alpha =				0.25f,
										MinAngle =			7f;

		[HideInInspector] public List<IgnoredMaterial> IgnoredMaterials = new List<IgnoredMaterial>();
		[HideInInspector] public List<IgnoredObject> IgnoredObjects = new List<IgnoredObject>();
		
		private void Awake()
		{
			// Destroying the component in Awake means none of these values remain on the object
			// once the scene is running.
			Destroy(this);
		}
	}
}
