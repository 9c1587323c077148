using UnityEngine;

/// <summary>
/// Gestionnaire des scènes, activé au lancement par AndroidFullscreen
/// </summary>
public class ScenesManager : MonoBehaviour
{
}
