/*
 * Manages a graph of navigation pins under this object and moves one shared camera between them.
 * Pins link one way through the index-aligned LinkedPins and DecomposedTravellings lists.
 * InitCameraPosition jumps the camera to a pin, while SetDestination starts AsyncDisplace to
 * animate there; both push the previous pin onto a bounded history. In Auto mode, AutoCameraChange
 * keeps choosing linked pins, preferring those not visited lately. Mouse and gyro movement restart
 * a timer that can raise EventShouldSwitchToAutoMode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class PointAndClickGraph : MonoBehaviour
{
	public enum ECameraMoveMode : int
	{
		Locked,
		Free,
		Auto
	}
	
	public GUITexture NavigationPinPrefab;
	public Camera Camera;

	[HideInInspector]
	public float CameraChangeDelay = 3f;
	[HideInInspector]
	public float CameraAnimationDuration = 2f;
	public float CameraInertia = 10f;
	[HideInInspector]
	public float MouseSensitivity = 1.5f;
	public float DesignDPI = 240f;

	[HideInInspector]
	public PointAndClickPin CurrentPin;
	[HideInInspector]
	public ECameraMoveMode CameraMode;
	[HideInInspector]
	public bool SwitchToAutoModeEnabled;
	[HideInInspector]
	public float SwitchToAutoModeDelay;

	public static Texture2D Mask;

	public static	event Action												EventShouldSwitchToAutoMode;
	public static	event Action<PointAndClickPin>								EventPinChanged;
	
	public static bool IsShowingOptions;
	public static bool MustDisableMouse;
	public static bool MustDisableAutoAnimations;
	public static bool ShowPins;

	bool _showPins;

	float _destinationFOV;
	Vector3 _destinationPosition;
	Quaternion _destinationRotation;
	PointAndClickMouse _pointAndClickMouse;
	bool _mustChangeMouseLook;
	List<PointAndClickPin> _history;
	int _historySize;
	float _startFOV;
	Vector3 _startPosition;
	Quaternion _startRotation;
	bool _optionsChanged;

	float _tmpMouseSensitivity;

	/// <summary>
	/// The children are searched again on every access, so each read builds a new list.
	/// </summary>
	public List<PointAndClickPin> PointAndClickPins
	{
		get { return GetComponentsInChildren<PointAndClickPin>().ToList(); }
	}

	void Awake()
	{
		// Replaces the prefab reference with a placed instance parked far off to the side. The
		// pixel inset is then centred on its position, e.g. a 64x64 inset becomes (-32, -32, 64,
		// 64).
		NavigationPinPrefab = (GUITexture)Instantiate(NavigationPinPrefab, -1000f * Vector3.left, Quaternion.identity);
		NavigationPinPrefab.pixelInset = new Rect(-NavigationPinPrefab.pixelInset.width / 2, -NavigationPinPrefab.pixelInset.height / 2, NavigationPinPrefab.pixelInset.width, NavigationPinPrefab.pixelInset.height);

		List<PointAndClickPin> graphPins = PointAndClickPins;
		// In this code, pin cameras supply only a field of view, so they are switched off and
		// never render.
		graphPins.ForEach((PointAndClickPin np) => np.camera.enabled = false);
		// History holds three entries per pin, e.g. 5 pins give 15 slots.
		_historySize = graphPins.Count * 3;
		_history = new List<PointAndClickPin>(_historySize);
		
		// Mouse look is added at runtime to the shared camera, with yaw limited to ±180 and pitch
		// to ±90. It stays locked unless the mode is Free.
		_pointAndClickMouse = Camera.gameObject.AddComponent<PointAndClickMouse>();
		_pointAndClickMouse.InertiaX = _pointAndClickMouse.InertiaY = CameraInertia;
		_pointAndClickMouse.MinimumX = -180f;
		_pointAndClickMouse.MaximumX = 180f;
		_pointAndClickMouse.MinimumY = -90f;
		_pointAndClickMouse.MaximumY = 90f;
		_pointAndClickMouse.LockCamera = CameraMode != ECameraMoveMode.Free;

		// Static events keep a reference to this handler, so OnDestroy must remove both
		// subscriptions.
		PointAndClickMouse.EventMoved += WaitBeforeSwitchingToAutoMode;
		Assets.Navigation.Scripts.PointAndClickGyro.EventMoved += WaitBeforeSwitchingToAutoMode;
	}

	void Start()
	{
		// Starts at the first pin marked IsFirst, otherwise at the first pin found. With no pins
		// this passes null, which only logs a warning.
		InitCameraPosition(PointAndClickPins.Any(np => np.IsFirst) ? PointAndClickPins.First(np => np.IsFirst) : PointAndClickPins.FirstOrDefault());
		if (CameraMode != ECameraMoveMode.Auto)
			return;
		// Coroutines are started by name so they can be stopped by name; stopping first keeps only
		// one loop running.
		StopCoroutine("AutoCameraChange");
		StartCoroutine("AutoCameraChange");
	}

	void OnDestroy()
	{
		StopCoroutine("AutoCameraChange");
		StopCoroutine("AsyncWaitBeforeSwitchingToAutoMode");

		PointAndClickMouse.EventMoved -= WaitBeforeSwitchingToAutoMode;
		Assets.Navigation.Scripts.PointAndClickGyro.EventMoved -= WaitBeforeSwitchingToAutoMode;
	}

	/// <summary>
	/// With a destination, jumps there and restarts the auto loop whatever the mode. Without one,
	/// non-Auto modes only re-show targets. force lets the loop's first pass run even while options
	/// are shown with the mouse disabled.
	/// </summary>
	public void ChangeCameraMode(ECameraMoveMode cameraMoveMode, bool force = false, PointAndClickPin destination = null)
	{
		CameraMode = cameraMoveMode;
		_mustChangeMouseLook = true;

		if (destination != null)
		{
			InitCameraPosition(destination);
		}
		else if (CameraMode != ECameraMoveMode.Auto)
		{
			if (CurrentPin != null)
				CurrentPin.ShowTargets();
			return;
		}

		StopCoroutine("AutoCameraChange");
		StartCoroutine("AutoCameraChange", force);
	}

	public void AddLink(PointAndClickPin p1, PointAndClickPin p2, bool decomposeTravelling = false)
	{
		// Duplicates are ignored so the two parallel lists stay aligned index for index.
		int idx = p1.LinkedPins.IndexOf(p2);
		if (idx >= 0)
			return;
		p1.LinkedPins.Add(p2);
		p1.DecomposedTravellings.Add(decomposeTravelling);
	}

	public void RemoveLink(PointAndClickPin p1, PointAndClickPin p2)
	{
		int idx = p1.LinkedPins.IndexOf(p2);
		if (idx < 0)
			return;
		p1.LinkedPins.RemoveAt(idx);
		p1.DecomposedTravellings.RemoveAt(idx);
	}

	/// <summary>
	/// Removes every incoming link to the pin from all pins, then clears its outgoing links.
	/// </summary>
	public void RemoveLinks(PointAndClickPin pointAndClickPin)
	{
		foreach (PointAndClickPin p in PointAndClickPins)
		{
			int idx = p.LinkedPins.IndexOf(pointAndClickPin);
			if (idx < 0)
				continue;
			p.LinkedPins.RemoveAt(idx);
			p.DecomposedTravellings.RemoveAt(idx);
		}

		pointAndClickPin.LinkedPins.Clear();
		pointAndClickPin.DecomposedTravellings.Clear();
	}

	public void InitCameraPosition(PointAndClickPin pointAndClickPin)
	{
		if (pointAndClickPin == null)
		{
			Debug.LogWarning("Null destination... did you set links from this pin?");
			return;
		}

		if (CurrentPin == pointAndClickPin)
			return;

		// The newest entry goes at index 0, and a full history drops its oldest entry at the end.
		// CurrentPin may be null, so null entries can be stored.
		if (_history.Count == _historySize)
			_history.RemoveAt(_historySize - 1);
		_history.Insert(0, CurrentPin);

		Camera.transform.position = pointAndClickPin.transform.position;
		Camera.transform.rotation = pointAndClickPin.transform.rotation;
		Camera.fieldOfView = pointAndClickPin.camera.fieldOfView;

		// ResetOrigin makes mouse look start from the new rotation instead of easing back to the
		// old angles.
		_pointAndClickMouse.ResetOrigin();
		CurrentPin = pointAndClickPin;
		if (EventPinChanged != null)
			EventPinChanged(CurrentPin);
		if (CameraMode != ECameraMoveMode.Auto)
			CurrentPin.ShowTargets();
		_mustChangeMouseLook = true;

		DisableOtherPins(CurrentPin);
	}

	public void SetDestination(PointAndClickPin pointAndClickPin)
	{
		if (pointAndClickPin == null)
		{
			Debug.LogWarning("Null destination... did you set links from this pin?");
			return;
		}

		if (CurrentPin == pointAndClickPin)
			return;
		
		// The travel style is read at the destination's position in the current pin's link list.
		bool decomposeTravelling = CurrentPin != null && CurrentPin.DecomposedTravellings[CurrentPin.LinkedPins.IndexOf(pointAndClickPin)];

		_startPosition = Camera.transform.position;
		_startRotation = Camera.transform.rotation;
		_startFOV = _pointAndClickMouse.camera.fieldOfView;

		_destinationPosition = pointAndClickPin.transform.position;
		// The camera takes the pin's own orientation in Auto mode or when UseCamOrientation is
		// set; otherwise it faces along the path of travel.
		_destinationRotation =	pointAndClickPin.UseCamOrientation ||
								CameraMode == ECameraMoveMode.Auto ?
									pointAndClickPin.transform.rotation :
									Quaternion.LookRotation(_destinationPosition - _startPosition, Vector3.up); 
		_destinationFOV = pointAndClickPin.camera.fieldOfView;

		if (_history.Count == _historySize)
			_history.RemoveAt(_historySize - 1);
		_history.Insert(0, CurrentPin);

		if (CurrentPin != null)
		{
			foreach (PointAndClickPin p in CurrentPin.LinkedPins)
				StartCoroutine(p.AsyncHideTexture());
		}

		// A null CurrentPin marks travel in progress; Update skips its snap and the auto loop
		// targets the first pin.
		CurrentPin = null;

		StartCoroutine(AsyncDisplace(pointAndClickPin, CameraAnimationDuration, decomposeTravelling));
	}

	/// <summary>
	/// Decomposed travel splits the move into two legs through a waypoint. Going up, the camera
	/// climbs first: start (0,0,0) to (10,5,0) passes (0,5,0). Going down, it moves across first:
	/// (0,5,0) to (10,0,0) passes (10,5,0).
	/// </summary>
	IEnumerator AsyncDisplace(PointAndClickPin destination, float time, bool decomposeTravelling)
	{
		AnimationCurve animationCurve = AnimationCurve.EaseInOut(0f, 0f, time, 1f);
		AnimationCurve halfAnimationCurve = AnimationCurve.EaseInOut(0f, 0f, time / 2f, 1f);
		Vector3 tempDestinationPos = Vector3.zero;

		if (decomposeTravelling)
		{
			if (_startPosition.y < _destinationPosition.y)
			{
				tempDestinationPos = _startPosition;
				tempDestinationPos.y = _destinationPosition.y;
			}
			else
			{
				tempDestinationPos = _destinationPosition;
				tempDestinationPos.y = _startPosition.y;
			}
		}

		float t = 0f;
		// Transition stops mouse look from overwriting the animated rotation until ResetOrigin
		// clears it.
		_pointAndClickMouse.Transition = true;
		while (t <= time)
		{
			float globalEval = animationCurve.Evaluate(t);

			if (decomposeTravelling)
			{
				// The modulo restarts the half-length curve for the second leg, e.g. with time 2,
				// t = 1.5 is 0.5 into that leg.
				float halfEval = halfAnimationCurve.Evaluate(t % (time / 2f));
				Camera.transform.position = t < time / 2f ? Vector3.Lerp(_startPosition, tempDestinationPos, halfEval) : Vector3.Lerp(tempDestinationPos, _destinationPosition, halfEval);
			}
			else
				Camera.transform.position = Vector3.Lerp(_startPosition, _destinationPosition, globalEval);

			Camera.transform.rotation = Quaternion.Lerp(_startRotation, _destinationRotation, globalEval);
			// The field of view is animated only when the pin asks for it or in Auto mode.
			if (destination.UseCamFOV || CameraMode == ECameraMoveMode.Auto)
				Camera.fieldOfView = Mathf.Lerp(_startFOV, _destinationFOV, globalEval);

			t += Time.deltaTime;
			yield return 0;
		}

		_pointAndClickMouse.ResetOrigin();
		CurrentPin = destination;
		if (EventPinChanged != null)
			EventPinChanged(CurrentPin);
		if (CameraMode != ECameraMoveMode.Auto)
			CurrentPin.ShowTargets();
		_mustChangeMouseLook = true;

		// Arriving counts as activity, so the auto-mode delay restarts from here.
		WaitBeforeSwitchingToAutoMode();
		DisableOtherPins(CurrentPin);
	}

	/// <summary>
	/// The lock state and pin rotation are applied once per change, not every frame. In Locked and
	/// Auto modes the camera is also snapped to the pin's rotation.
	/// </summary>
	void Update()
	{
		if (!_mustChangeMouseLook)
			return;
		_pointAndClickMouse.LockCamera = (CameraMode != ECameraMoveMode.Free);
		_mustChangeMouseLook = false;

		if (CurrentPin == null)
			return;
		if (CameraMode == ECameraMoveMode.Free)
			return;
		Camera.transform.rotation = CurrentPin.transform.rotation;
		_pointAndClickMouse.ResetOrigin();
	}

	internal void WaitBeforeSwitchingToAutoMode()
	{
		// Restarting means the delay is counted from the latest movement.
		StopCoroutine("AsyncWaitBeforeSwitchingToAutoMode");
		StartCoroutine("AsyncWaitBeforeSwitchingToAutoMode");
	}

	IEnumerator AsyncWaitBeforeSwitchingToAutoMode()
	{
		if (!SwitchToAutoModeEnabled)
			yield break;
		yield return new WaitForSeconds(SwitchToAutoModeDelay);
		// Checked again after the wait, so turning the option off during the delay cancels the
		// switch.
		if (!SwitchToAutoModeEnabled)
			yield break;
		if (EventShouldSwitchToAutoMode != null)
			EventShouldSwitchToAutoMode();
	}

	/// <summary>
	/// Runs while in Auto mode. The loop stops once options are showing with the mouse disabled,
	/// unless force is set for the first pass.
	/// </summary>
	IEnumerator AutoCameraChange(bool force = false)
	{
		yield return new WaitForSeconds(CameraAnimationDuration);
		while (CameraMode == ECameraMoveMode.Auto && (!IsShowingOptions || !MustDisableMouse || force))
		{
			force = false;
			if (MustDisableAutoAnimations)
				yield return new WaitForSeconds(1f);
			else if (CurrentPin == null)
				SetDestination(PointAndClickPins.First(np => np.IsFirst));
			else
			{
				// Scene and app switcher pins are excluded. An unvisited link gets priority
				// _historySize, and a visited one gets its history index (0 is most recent). The
				// highest priority wins, e.g. with 15 slots, an unvisited link scores 15 and beats
				// one last seen at index 4.
				var links = from lp in CurrentPin.LinkedPins
							where lp.GetComponent<SceneSwitcherPin>() == null && lp.GetComponent<Assets.AppSwitcher.Scripts.AppSwitcherPin>() == null
							select new { Pin = lp, Visited = _history.Contains(lp) } into a
							select new { a.Pin, Priority = a.Visited ? _history.FindIndex(h => h == a.Pin) : _historySize };
				SetDestination(links.OrderByDescending(t => t.Priority).First().Pin);
			}

			// Waits for the animation plus the pause, e.g. 2 + 3 = 5 seconds between moves.
			yield return new WaitForSeconds(CameraChangeDelay + CameraAnimationDuration);
		}
	}

	void DisableOtherPins(PointAndClickPin pin)
	{
		// Only the current pin and its direct links stay enabled.
		foreach (PointAndClickPin lp in PointAndClickPins)
			lp.enabled = lp == pin || pin.LinkedPins.Contains(lp);
	}
}
