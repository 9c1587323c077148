using System.Linq;
using Assets.Navigation.Scripts;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts
{
    public class GroundPlaneMouse : MonoBehaviour
    {
        /// <summary>
        /// XMin value for the camera position
        /// </summary>
        public float XMin;

        /// <summary>
        /// XMax  value for the camera position
        /// </summary>
        public float XMax;

        /// <summary>
        /// ZMin  value for the camera position
        /// </summary>
        public float ZMin;

        /// <summary>
        /// ZMax  value for the camera position
        /// </summary>
        public float ZMax;

        /// <summary>
        /// The sensitivity of the path.
        /// </summary>
        public float Sensitivity = .1f;

        /// <summary>
        /// The inertia of the path.
        /// </summary>
        public float Inertia = 10f;

        private Rect _boundingRect;
        private bool _dragging;
        private Vector3 _oldMousePos;
        private Vector3 _targetPos;
        private Vector3 _currentPos;

        /// <summary>
        /// Called when inserted in scene.
        /// </summary>
        [UsedImplicitly]
        void Awake()
        {
            _boundingRect = new Rect(XMin, ZMin, XMax - XMin, ZMax - ZMin);
        }

        /// <summary>
        /// Called at first update.
        /// </summary>
        [UsedImplicitly]
        void Start()
        {
            if (!_boundingRect.Contains(Current2DPosition()))
            {
                Debug.LogError("[GroundPlaneMouse] Camera isn't in defined rect !");
                enabled = false;
                return;
            }

            _currentPos = _targetPos = transform.position;
        }

        /// <summary>
        /// Called upon each frame drawing.
        /// </summary>
        [UsedImplicitly]
        void Update()
        {
            bool isGUIHit = false;
            if (Input.GetMouseButtonDown(0))
            {
                // Test if MouseCursor is over GUI
                isGUIHit = FindObjectsOfType<AGUIProvider>().ToList().Any(provider => provider.IsMouseOnGUI());
            }

            // Start dragging unless cursor is over GUI
            if (Input.GetMouseButtonDown(0) && !isGUIHit)
            {
                _dragging = true;
                _oldMousePos = Input.mousePosition;
            }
            else if (_dragging && Input.GetMouseButton(0))
            {
                _targetPos -= Sensitivity * (transform.right * (Input.mousePosition.x - _oldMousePos.x) +
                                             transform.up * (Input.mousePosition.y - _oldMousePos.y));
                _oldMousePos = Input.mousePosition;
            }
            if (Input.GetMouseButtonUp(0))
            {
                _dragging = false;
            }

            _targetPos.x = Mathf.Clamp(_targetPos.x, XMin, XMax);
            _targetPos.z = Mathf.Clamp(_targetPos.z, ZMin, ZMax);

            var lastFramePos = _currentPos;
            _currentPos = Vector3.Lerp(lastFramePos, _targetPos, Time.deltaTime * Inertia);

            if (Vector3.Distance(lastFramePos, _currentPos) <= 0.001f)
            {
                _currentPos = lastFramePos;
            }

            transform.position = _currentPos;
        }

        private Vector2 Current2DPosition()
        {
            return new Vector2(transform.position.x, transform.position.z);
        }
    }   
}
