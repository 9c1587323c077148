/*
 * Drives the attached camera's rotation from the device gyroscope, relative to a heading captured
 * when the component is enabled. Awake switches the sensors on but disables the component, so
 * Update runs only after something enables it. OnEnable records the camera's yaw and a correction
 * for the current gyro attitude, and Update combines both with each new attitude.
 */
namespace Assets.Navigation.Scripts
{
    using JetBrains.Annotations;
    using System;
    using UnityEngine;

    [RequireComponent(typeof (Camera))]
    public class PointAndClickGyro : MonoBehaviour
    {
	    public static event Action EventMoved;

        /// <summary>
        /// Degrees; per-frame changes no larger than this don't raise EventMoved, so small sensor
        /// jitter is not reported as movement.
        /// </summary>
        private const float MANUAL_MOVE_THRESHOLD = 0.8f;
        private Quaternion _cameraBaseOrientation;
        private Quaternion _gyroBaseRotation;
        private readonly Quaternion _gyroIdentity = Quaternion.Euler(-90f, 0f, 0f);

        [UsedImplicitly]
        private void Awake()
        {
            Input.gyro.enabled = true;
            Input.compass.enabled = true;
            enabled = false;
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            Vector3 oneAxisForward = transform.forward;
            oneAxisForward.y = 0;
            // Zeroing y keeps only the yaw; a camera facing straight up or down flattens to a zero
            // vector, which defines no rotation, so identity is used.
            _cameraBaseOrientation = (oneAxisForward == Vector3.zero) ? Quaternion.identity : Quaternion.FromToRotation(Vector3.forward, oneAxisForward);

            Vector3 gyroForward = Input.gyro.attitude * -Vector3.forward;
            gyroForward.z = 0f;
            _gyroBaseRotation = _gyroIdentity * ((gyroForward == Vector3.zero) ? Quaternion.identity : Quaternion.FromToRotation(gyroForward, Vector3.up));
        }

        [UsedImplicitly]
        private void Update()
        {
            Quaternion quaterion = _gyroBaseRotation * Input.gyro.attitude;
            // Negating z and w together is the usual conversion of Unity's gyro attitude into the
            // engine's left-handed frame.
            quaterion.z *= -1;
            quaterion.w *= -1;
            quaterion = _cameraBaseOrientation * quaterion;

            if (Mathf.Abs(Quaternion.Angle(transform.rotation, quaterion)) > MANUAL_MOVE_THRESHOLD && EventMoved != null)
                EventMoved();

            transform.rotation = quaterion;
        }

        public bool DeviceHasGyro { get { return Input.gyro.enabled; } }
    }
}
