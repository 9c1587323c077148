/*
 * Holds material-switching configuration edited in the Unity inspector: targets that each pair an
 * object and material ID with a string of available materials, a Cameras int array, and
 * synchronized objects carrying their own material IDs.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.MatSwitcher
{
    public class MatSwitcherSettings : MonoBehaviour
    {
        /// <summary>
        /// Serializable lets Unity save and show these nested instances inside the Targets array.
        /// </summary>
        [Serializable]
        public class SwitchTarget
        {
            public GameObject TargetObject;
            public int MaterialID;
            public string AvailableMaterials;
            public int[] Cameras;
            public SynchronizedTarget[] SynchronizedTargets;
        }

        [Serializable]
        public class SynchronizedTarget
        {
            public GameObject TargetObject;
            public int MaterialID;
        }

        /// <summary>
        /// Targets for switching materials from point & click menu
        /// </summary>
        public SwitchTarget[] Targets;
    }
}
