/*
 * Provides mouse-drag look for the camera. It keeps target yaw and pitch (AbsoluteRotationX/Y)
 * that drags change, plus displayed angles that ease toward them each frame at the inertia rate.
 * Dragging is ignored during Transition, LockCamera or the graph's option and mouse flags; a
 * blocked click raises EventWouldLikeToMove instead. ResetOrigin re-reads the camera's rotation so
 * easing starts from it.
 */
using UnityEngine;
using System.Linq;
using System;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("Navigation/Point and Click/Mouse Look")]
public class PointAndClickMouse : MonoBehaviour
{
	public	static	event	Action			EventMoved;
	public	static	event	Action			EventWouldLikeToMove;

	public	float			MaximumX = 360f;
	public	float			MaximumY = 60f;
	public	float			MinimumX = -360f;
	public	float			MinimumY = -60f;
	public	float			SensitivityX = 0.3f;
	public	float			SensitivityY = 0.3f;

	[HideInInspector]
	public	float			AbsoluteRotationX;
	[HideInInspector]
	public	float			AbsoluteRotationY;
	[HideInInspector]
	public	float			InertiaX = 7f;
	[HideInInspector]
	public	float			InertiaY = 7f;
	[HideInInspector]
	public	bool			LockCamera;
	[HideInInspector]
	public	bool			Transition;

	Vector3					_oldMousePos;
	float					_rotationX;
	float					_rotationY;
	bool					_activated;
	Transform				_initialParent;

	void OnEnable()
	{
		Vector3 angles = transform.eulerAngles;
		_rotationX = angles.y % 360f;
		AbsoluteRotationX = _rotationX;
		_rotationY = angles.x;

		// Wraps pitch into -180..180, e.g. 350 becomes -10.
		while (_rotationY > 180f || _rotationY < -180f)
			_rotationY -= _rotationY > 180f ? 360 : -360;

		transform.eulerAngles = new Vector3(_rotationY, _rotationX, 0);
	}

	void Start()
	{
		if (rigidbody)
			rigidbody.freezeRotation = true;
		EventMoved();
	}

	void Update()
	{
		if (Transition)
			return;

		bool mustIgnoreMouse = false;
		// Clicks over GUI reported by any AGUIProvider neither start a drag nor raise
		// EventWouldLikeToMove.
		if (Input.GetMouseButtonDown(0))
			mustIgnoreMouse = FindObjectsOfType<Assets.Navigation.Scripts.AGUIProvider>().ToList().Any(provider => provider.IsMouseOnGUI());

		if (!PointAndClickGraph.IsShowingOptions && !PointAndClickGraph.MustDisableMouse && !LockCamera)
		{
			if (Input.GetMouseButtonDown(0) && !mustIgnoreMouse)
			{
				_activated = true;
				_oldMousePos = Input.mousePosition;
				if (EventMoved != null)
					EventMoved();
			}
			else if (_activated && Input.GetMouseButton(0))
			{
				// Horizontal drag is subtracted from yaw and scaled by sensitivity, e.g. 100 px ×
				// 0.3 turns 30° the other way.
				AbsoluteRotationX -= (Input.mousePosition.x - _oldMousePos.x) * SensitivityX;
				AbsoluteRotationY += (Input.mousePosition.y - _oldMousePos.y) * SensitivityY;
				_oldMousePos = Input.mousePosition;
				if (EventMoved != null)
					EventMoved();
			}
		}
		else if (Input.GetMouseButtonDown(0) && EventWouldLikeToMove != null && !mustIgnoreMouse)
			EventWouldLikeToMove();

		if (Input.GetMouseButtonUp(0))
		    _activated = false;

		AbsoluteRotationY = Mathf.Clamp(AbsoluteRotationY%360, MinimumY, MaximumY);

		// Shifts the displayed yaw by 360 until it is within 180 of the target so easing takes the
		// short way, e.g. 350 toward -170 becomes -10.
		while (Mathf.Abs(_rotationX - AbsoluteRotationX) > 180)
			_rotationX -= _rotationX > 0 ? 360 : -360;

		float tmpRotationX = _rotationX;
		// Moves a deltaTime × inertia share of the gap each frame, e.g. 0.016 × 7 ≈ 11%. Steps of
		// 0.001 or less snap to the target.
		_rotationX = Mathf.Lerp(tmpRotationX, AbsoluteRotationX, Time.deltaTime * InertiaX);
		if (Mathf.Abs(tmpRotationX - _rotationX) <= 0.001f)
			_rotationX = AbsoluteRotationX;

		float tmpRotationY = _rotationY;
		_rotationY = Mathf.Lerp(tmpRotationY, AbsoluteRotationY, Time.deltaTime * InertiaY);
		if (Mathf.Abs(tmpRotationY - _rotationY) <= 0.001f)
			_rotationY = AbsoluteRotationY;

		// The current roll is kept.
		transform.eulerAngles = new Vector3(_rotationY, _rotationX, camera.transform.rotation.eulerAngles.z);
	}

	public void ResetOrigin()
	{
		_rotationX = AbsoluteRotationX = camera.transform.rotation.eulerAngles.y;
		_rotationY = camera.transform.rotation.eulerAngles.x;

		// Shifts pitch by 360 into the limits, e.g. 350 with MaximumY 60 becomes -10.
		while (_rotationY > MaximumY)
			_rotationY -= 360f;
		while (_rotationY < MinimumY)
			_rotationY += 360f;
		
		AbsoluteRotationY = _rotationY;

		_activated = false;
		Transition = false;
	}
}
