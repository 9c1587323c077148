/*
 * Draws a screen marker for each linked point-and-click pin at the on-screen projection of that
 * pin's camera position, and turns clicks on a marker into a scene switch or an EventClickedPin
 * notification. Awake clones the two visuals, creates one marker per link and places it; OnGUI
 * repositions all markers whenever the camera's local position differs from the last recorded one.
 * Markers are hidden on disable and shown on enable by changing their color only.
 */
using System;
using System.Linq;
using Assets.Scripts;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GroundPlaneManager : MonoBehaviour
{
    public float DesignDPI = 240f;

    public GUITexture PinVisual;
    public GUITexture SceneSwitchVisual;

    /// <summary>
    /// Each entry pairs a pin with an optional pixel offset, applied only when ForceCoordinates is
    /// set.
    /// </summary>
    public GroundPlanePinLink[] LinkedPins;

    internal static event Action<PointAndClickPin> EventClickedPin;

    internal bool Enabled;
    internal bool MustDisableMouse;

    private Vector3 _lastCamPos;

    [Serializable]
    public class GroundPlanePinLink
    {
        public PointAndClickPin LinkedPin;
        public bool ForceCoordinates;
        public Vector2 Coordinates;
        internal GUITexture Texture;
    }

    void Awake()
    {
        // scale the pin visual accordingly
        var toScale = new Vector2(PinVisual.pixelInset.width, PinVisual.pixelInset.height);
        // The clone is placed at x = 1000 in viewport space, far outside the visible 0–1 range, so
        // the template itself never shows.
        PinVisual = (GUITexture)Instantiate(PinVisual, -1000F * Vector3.left, Quaternion.identity);
        // Recentres the inset on the texture's position, e.g. a 64×64 visual gets (-32, -32, 64,
        // 64), so markers sit centred on their pin.
        PinVisual.pixelInset = new Rect(-toScale.x / 2, -toScale.y / 2, toScale.x, toScale.y);

        // scale the pin scene switch visual accordingly
        toScale = new Vector2(SceneSwitchVisual.pixelInset.width, SceneSwitchVisual.pixelInset.height);
        SceneSwitchVisual = (GUITexture)Instantiate(SceneSwitchVisual, -1000F * Vector3.left, Quaternion.identity);
        SceneSwitchVisual.pixelInset = new Rect(-toScale.x / 2, -toScale.y / 2, toScale.x, toScale.y);

        if (LinkedPins.Length == 0)
        {
            Debug.LogWarning("[GroundPlaneManager] No link defined.");
            return;
        }

        if (PinVisual == null)
        {
            Debug.LogWarning("[GroundPlaneManager] Visual pin was not defined.");
            return;
        }

        for (var i = 0; i < LinkedPins.Length; i++)
        {
            Vector3 screenPos;
            if (LinkedPins[i].ForceCoordinates)
            {
                screenPos = camera.WorldToScreenPoint(LinkedPins[i].LinkedPin.camera.transform.position);
                // The offset is in screen pixels and is added before the position is turned into
                // viewport units.
                screenPos += (Vector3)LinkedPins[i].Coordinates;
            }
            else
                screenPos = camera.WorldToScreenPoint(LinkedPins[i].LinkedPin.camera.transform.position);
            // GUITexture positions are in viewport units, so pixels are divided by screen size,
            // e.g. (480, 320) on a 960×640 screen gives (0.5, 0.5).
            screenPos.x /= Screen.width;
            screenPos.y /= Screen.height;
            screenPos.z = 0f;

            // Pins with a SceneSwitcherPin or AppSwitcherPin get the scene switch visual; all
            // others get the plain pin visual.
            LinkedPins[i].Texture =
                (GUITexture)
                    Instantiate(
                        LinkedPins[i].LinkedPin.GetComponent<SceneSwitcherPin>() == null &&
                        LinkedPins[i].LinkedPin.GetComponent<Assets.AppSwitcher.Scripts.AppSwitcherPin>() == null
                            ? PinVisual : SceneSwitchVisual, screenPos, Quaternion.identity);

            LinkedPins[i].Texture.name = "GroundPlanePin";
        }
    }

    void OnEnable()
    {
        for (int i = 0; i < LinkedPins.Length; i++)
        {
            // Markers are shown again by copying the pin visual clone's color.
            LinkedPins[i].Texture.color = PinVisual.color;
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < LinkedPins.Length; i++)
        {
            LinkedPins[i].Texture.color = Color.clear;
        }

        // Recording the position here means markers are only moved after re-enable if the camera
        // moved since.
        _lastCamPos = transform.localPosition;
    }

    void OnGUI()
    {
        if (Event.current.type == EventType.MouseDown && !MustDisableMouse)
        {
            // The first link whose marker contains the cursor wins when markers overlap.
            var targetPin = LinkedPins.Where(pin => pin.Texture.HitTest(Input.mousePosition)).Select(pin => pin.LinkedPin).FirstOrDefault();
            if (targetPin == null)
            {
                return;
            }

            var sceneSwitcherPin = targetPin.GetComponent<SceneSwitcherPin>();
            if (sceneSwitcherPin != null)
            {
                // Scene switcher pins change the scene directly and don't raise EventClickedPin.
                sceneSwitcherPin.Switch();
                return;
            }
            
            if (EventClickedPin != null)
                EventClickedPin(targetPin);
        }
        else if (transform.localPosition != _lastCamPos)
        {
            for (int i = 0; i < LinkedPins.Length; i++)
            {
                Vector3 screenPos;
                if (LinkedPins[i].ForceCoordinates)
                {
                    screenPos = camera.WorldToScreenPoint(LinkedPins[i].LinkedPin.camera.transform.position);
                    screenPos += (Vector3)LinkedPins[i].Coordinates;
                }
                else
                    screenPos = camera.WorldToScreenPoint(LinkedPins[i].LinkedPin.camera.transform.position);
                screenPos.x /= Screen.width;
                screenPos.y /= Screen.height;
                screenPos.z = 0f;
                LinkedPins[i].Texture.transform.position = screenPos;
            }
            _lastCamPos = transform.localPosition;
        }
    }
}
