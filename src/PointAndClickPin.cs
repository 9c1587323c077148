using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Point d'intérêt du graphe : sa caméra donne la vue et le champ de vision, sa texture se clique
/// </summary>
public class PointAndClickPin : MonoBehaviour
{
	public bool IsFirst;
	public bool UseCamOrientation;
	public bool UseCamFOV;
	public List<PointAndClickPin> LinkedPins = new List<PointAndClickPin>();
	public List<bool> DecomposedTravellings = new List<bool>();

	public GUITexture PinTexture { get; set; }

	public event Action EventClicked;

	PointAndClickGraph _graph;
	bool _isTarget;

	void Awake()
	{
		_graph = transform.parent.GetComponent<PointAndClickGraph>();
		PinTexture = (GUITexture)Instantiate(_graph.NavigationPinPrefab, Vector3.zero, Quaternion.identity);
		PinTexture.enabled = false;
	}

	void OnDisable()
	{
		PinTexture.enabled = false;
	}

	void Update()
	{
		// La texture suit le point tel que la caméra du graphe le voit
		Vector3 screenPos = _graph.Camera.WorldToScreenPoint(transform.position);
		PinTexture.transform.position = new Vector3(screenPos.x / Screen.width, screenPos.y / Screen.height, 0f);
		PinTexture.enabled = _isTarget && PointAndClickGraph.ShowPins && screenPos.z > 0f;
	}

	void OnGUI()
	{
		if (Event.current.type != EventType.MouseDown || !PinTexture.enabled || !PinTexture.HitTest(Input.mousePosition)
			|| PointAndClickGraph.IsShowingOptions || PointAndClickGraph.MustDisableMouse)
			return;

		if (EventClicked != null)
			EventClicked();
		else
			_graph.SetDestination(this);
	}

	/// <summary>
	/// Afficher les textures des points liés à celui-ci, et seulement elles
	/// </summary>
	public void ShowTargets()
	{
		foreach (PointAndClickPin pin in _graph.PointAndClickPins)
			pin._isTarget = LinkedPins.Contains(pin);
	}

	public IEnumerator AsyncHideTexture()
	{
		_isTarget = false;
		PinTexture.enabled = false;
		yield break;
	}
}
