/**************************************
 * 
 * The camera orbits around a target game object while scrolling with the mouse and clicking/touching on the screen.
 * Adaptation for iphone-ipad
 * 
 **************************************/
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Navigation.Scripts
{
    public class ClickMouseOrbit : MonoBehaviour
    {
        public float	MinDotY =						0.2f;
        public float	MaxDotY =						0.9f;
        public int		MaxDpl =						8;
        public Vector2	RatioSmooth =					new Vector2(4f, 7f);
        public float	RatioSmoothMove =				2f;
        public GameObject Target; // Target de la caméra
        internal Vector2 RatioDpl =	new Vector2(0.3f, 0.3f);
        internal float RatioZoom = 3f;
        internal float TouchRatioZoom = 0.01f;
        internal int MinDist = 20;
        internal int MaxDist = 200;

        /// <summary>
        /// Rotation automatique quand on ne bouge pas la caméra.
        /// Si AutoRotateValue == 0 alors pas de tourbillion.
        /// </summary>
        internal float	TimeToAutoRotate =				5f;
        internal float	AutoRotateValue =				0.5f;

        private Vector3 _dpl = Vector3.zero; //Displacement
        private Vector3 _oldMousePos;
        private float _lastUse;
        private float _move; // Zoom
        private bool _activated;
        private float _touchesDist; // Distance entre les doigts en cas d'un pinch
        /// <summary>
        /// Caméra ne bouge plus (pour settings/options).
        /// </summary>
        public static bool			IsShowingOptions;
        /// <summary>
        /// Désactiver le zoom/dezoom 
        /// </summary>
        public static bool			MustDisableMouse;
        public static bool			MustDisableAutoAnimations;
        
        [UsedImplicitly]
        private void Update()
        {

            /****************************** MOUVEMENT CAMERA PRINCIPAL ****************************/

            // Mouvement de la caméra (autour du player)
            var decal = new Vector3(); // Mouvement de la caméra

            if (!IsShowingOptions && !MustDisableMouse) // The game isn't paused/on options
            {
                if (Input.GetMouseButtonDown(0))
                    if (FindObjectsOfType<AGUIProvider>().ToList().All(provider => !provider.IsMouseOnGUI()))
                    {
                        _oldMousePos = Input.mousePosition;
                        _activated = true;
                        _lastUse = Time.timeSinceLevelLoad; // Arrêter de tourner tout seul
                    }
                if (_activated && Input.GetMouseButton(0)) // On mouse down
                {
                    _dpl.x += (Input.mousePosition.x - _oldMousePos.x) * RatioDpl.x;
                    _dpl.y += (Input.mousePosition.y - _oldMousePos.y) * RatioDpl.y;
                    _oldMousePos = Input.mousePosition;

                    _lastUse = Time.timeSinceLevelLoad; // Arrêter de tourner tout seul
                }
            }

            if (Input.GetMouseButtonUp(0))
                _activated = false;

            // Mouvement doux (angle et élévation)
            decal.x = Mathf.Lerp(0f, _dpl.x, Time.deltaTime * RatioSmooth.x);
            decal.y = Mathf.Lerp(0f, _dpl.y, Time.deltaTime * RatioSmooth.y);
            _dpl.x -= decal.x;
            _dpl.y -= decal.y;
            if (Mathf.Abs(_dpl.y) > MaxDpl)
                _dpl.y = (_dpl.y > 0 ? MaxDpl : -MaxDpl);

            // Mouvement de rotation horizontale exact du vecteur par rapport à son centre de gravité
            transform.RotateAround(Target.transform.position, Vector3.up, decal.x);
            // Mouvement de rotation verticale
            transform.RotateAround(Target.transform.position, transform.right, -decal.y);

            // La caméra regarde son target
            transform.LookAt(Target.transform);

            // Restreindre l'angle de vue à MinDotY et MaxDotY
            float dot = ComputeDotAngle();
            if (dot > MaxDotY || dot < MinDotY)
            {
                transform.RotateAround(Target.transform.position, transform.right, decal.y);
                _dpl.y = 0;
            }

            if (!IsShowingOptions && !MustDisableMouse) _move += Input.GetAxis("Mouse ScrollWheel") * RatioZoom * 100;

            // Mouvement doux du zoom
            float movez = Mathf.Lerp(0f, _move, Time.deltaTime * RatioSmoothMove);
            Vector3 az = transform.forward * movez;
            transform.Translate(az, Space.World);
            var dist = Vector3.Distance(transform.position, Target.transform.position);
            if (dist > MaxDist || dist < MinDist || transform.position.y < Target.transform.position.y)
            {
                transform.Translate(-az, Space.World);
                dist = Vector3.Distance(transform.position, Target.transform.position);
                if (dist > MaxDist || dist < MinDist)
                    transform.Translate(
                        transform.forward*
                            Mathf.Lerp(0, dist > MaxDist ? dist - MaxDist : dist - MinDist, Time.deltaTime*RatioSmoothMove),
                        Space.World);
            }
            _move -= movez;

            // Auto rotation de l'écran
            if (Time.timeSinceLevelLoad > _lastUse + TimeToAutoRotate && !MustDisableAutoAnimations)
                _dpl.x += AutoRotateValue * Time.deltaTime;
        }
        /// <summary>
        /// Vérifier la distance entre deux doigts sur l'écran.
        /// </summary>
        private float CheckPinch()
        {
            if (Input.touchCount < 2)
                return 0;

            Touch firstTouch = Input.GetTouch(0);
            Touch secondTouch = Input.GetTouch(1);

            float currentDist = Vector2.Distance(firstTouch.position, secondTouch.position);
            if (Math.Abs(currentDist - _touchesDist) < float.Epsilon)
                return 0;
            var sign = Mathf.Sign(currentDist - _touchesDist);
            _touchesDist = currentDist;
            return sign;
        }

        /// <summary>
        /// Angle de vue.
        /// </summary>
        private float ComputeDotAngle()
        {
            var flatPos = transform.position;
            flatPos.y = Target.transform.position.y;
            if (flatPos.y > transform.position.y)
                return 0f;
            Vector3 obsToTarget = (transform.position - Target.transform.position).normalized;
            Vector3 maxObsToTarget = (flatPos - Target.transform.position).normalized;
            return Vector3.Cross(obsToTarget, maxObsToTarget).magnitude;
        }
    }
}
