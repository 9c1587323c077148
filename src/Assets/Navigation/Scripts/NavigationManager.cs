/*
 * Chooses which of up to four camera setups drives the scene, holds the user's navigation
 * settings, and saves them as XML under the application's persistent data folder. Awake loads the
 * saved file, or the inspector defaults, through ApplyConfiguration, which pushes the values onto
 * the aerial, FPS and point-and-click components and then activates a starting mode. OnGUI draws
 * either a row of mode buttons or a tabbed settings window. The window edits a separate working
 * Settings object, and only its Save, Cancel and Default buttons run SaveNewConfiguration, which
 * writes that object to disk and applies it. Within this class, SetCurrentNavigationMode is the
 * one place that toggles camera objects and raises the mode-change event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Navigation.Scripts {
    public class NavigationManager : MonoBehaviour {

        /// <summary>
        /// None is only the starting value of _currentNavigationMode. EnabledNavigationModes never
        /// returns it, so it never appears as a button. Button and tab labels come from
        /// ToDescription on these values, and the settings window picks a tab by comparing that
        /// text, so each mode's text must stay distinct.
        /// </summary>
        public enum ENavigationMode {
            None,
            [Description("Vue aérienne")]
            Aerial,
                [Description("Hauteur d'homme")]
            FPS,
                [Description("Points d'intérêt")]
            PointAndClick,
                [Description("Automatique")]
            PointAndClickAuto
        };

        /// <summary>
        /// Raised at the end of every SetCurrentNavigationMode call, including calls that keep the
        /// same mode. At startup listeners therefore receive it twice: once from ApplyConfiguration
        /// during loading and once from Awake itself.
        /// </summary>
        public static event Action<ENavigationMode> EventNavigationModeChanged;

        public bool EditorForceDefaultConfiguration;
        /// <summary>
        /// When true, Awake ignores any saved file, overwrites it with DefaultConfiguration and
        /// applies that.
        /// </summary>
        public bool ForceDefaultConfiguration;

        [Serializable]
        public class Settings {

            /// <summary>
            /// The underscore-named strings hold no setting, but as public fields they are still
            /// written to and read from the XML file along with the real values.
            /// </summary>
            public string ____NAVIGATION_MODES___________________________________ = string.Empty;
            /// <summary>
            /// If this mode is not among the enabled modes, Awake starts in the first enabled one
            /// instead.
            /// </summary>
            public ENavigationMode DefaultNavigationMode = ENavigationMode.FPS;
            /// <summary>
            /// While this is true the mode buttons cannot be hidden: the play toggle key and every
            /// button that closes the settings window set them visible again.
            /// </summary>
            public bool AlwaysShowNavigationModes = true;   
            public bool AerialModeEnabled = true;
            public bool PointAndClickModeEnabled;         
            public bool FPSModeEnabled = true;           
            public bool AutoPointAndClickModeEnabled;           

            public string ____GENERAL____________________________________________ = string.Empty;
            /// <summary>
            /// GeneralMouseSensitivity scales the aerial and FPS rotation ratios in
            /// ApplyConfiguration but not the point-and-click sensitivity. GeneralScale multiplies
            /// the aerial zoom ratios and distances and the FPS speed and height.
            /// </summary>
            public float GeneralMouseSensitivity = 1f;
            public float GeneralScale = 1f;
            public float ImageGamma = 1f;
            public float ImageSaturation = 1f;            

            public string ____AERIAL_____________________________________________ = string.Empty;
            public float AerialMouseRotateSpeed = 0.3f;
            public bool AerialAutoRotateCamera = true;
            public float AutoRotateDelay = 3f;
            /// <summary>
            /// Passed to the orbit component only while AerialAutoRotateCamera is true; otherwise 0
            /// is passed.
            /// </summary>
            public float AerialAutoRotateSpeed = -1f;
            public float AerialMouseZoomSpeed = 3f;
            public float AerialTouchZoomSpeed = 0.03f;
            /// <summary>
            /// The settings window keeps AerialMouseZoomMin no greater than AerialMouseZoomMax.
            /// When applied, both are multiplied by GeneralScale and truncated to int.
            /// </summary>
            public float AerialMouseZoomMin = 20f;
            public float AerialMouseZoomMax = 200f;
            public bool AerialMouseInvertH;
            public bool AerialMouseInvertV;            

            public string ____FPS________________________________________________ = string.Empty;
            public float FPSMouseRotateSpeed = 0.05f;
            public float FPSMoveSpeed = 1f;
            public float FPSHeight = 2.5f;
            public bool FPSMouseInvertH;
            public bool FPSMouseInvertV;

            public string ____POINT_AND_CLICK____________________________________ = string.Empty;
            public bool PointAndClickMouseRotateEnabled = true;
            public float PointAndClickMouseRotateSpeed = 0.3f;
            public bool PointAndClickMouseInvertH;
            public bool PointAndClickMouseInvertV;
            /// <summary>
            /// These two feed PointAndClickGraph.SwitchToAutoModeEnabled and SwitchToAutoModeDelay
            /// in ApplyConfiguration.
            /// </summary>
            public bool PointAndClickChangeToAutoModeEnabled = true;
            public float PointAndClickChangeToAutoModeDelay = 15f;

            public string ____POINT_AND_CLICK_AUTO_______________________________ = string.Empty;
            /// <summary>
            /// AutoPointAndClickMoveDuration is edited from both the point-and-click tab and the
            /// automatic tab, and becomes CameraAnimationDuration. The break delay becomes
            /// CameraChangeDelay.
            /// </summary>
            public float AutoPointAndClickMoveDuration = 2f;
            public float AutoPointAndClickBreakDelay = 5f;
        }

        /// <summary>
        /// Base name of the settings file: with "navigation", the path is persistentDataPath
        /// combined with navigation.config.
        /// </summary>
        public string ConfigFileName = "navigation";
        /// <summary>
        /// ResetToDefaultConfiguration saves and applies the result of calling Clone on this.
        /// </summary>
        public Settings DefaultConfiguration;

        public string ____CAMERAS_______________________________ = string.Empty;
        // Cameras
        public GameObject AerialCamera;
        /// <summary>
        /// With AerialCamera above, a null camera removes its mode from EnabledNavigationModes.
        /// Both point-and-click modes share PointAndClickCamera and also need PointAndClickGraph.
        /// </summary>
        public GameObject FPSCamera;
        public GameObject PointAndClickCamera;

        public string ____SCRIPTS_______________________________ = string.Empty;
        /// <summary>
        /// Receives pin visibility, camera mode and timing values. Without it, neither
        /// point-and-click mode is offered.
        /// </summary>
        public PointAndClickGraph PointAndClickGraph;
        /// <summary>
        /// Receives speed, rotation ratios and eye height in ApplyConfiguration, but only when
        /// FPSCamera is set. SetCurrentNavigationMode calls ResetCamOrientation on it on every
        /// switch to FPS.
        /// </summary>
        public FPSCtrl FPSCtrl;
        public FPSCtrlWebPlayer FPSCtrlWebPlayer; //NOT USED ANYMORE

        public string ____MISC_______________________________ = string.Empty;
        public GUISkin GUISkin;

        /// <summary>
        /// Built in Awake; both saving and loading use it.
        /// </summary>
        private string _configFilePath;
        /// <summary>
        /// OnGUI checks _showPlayGUI before _showSettingsGUI, so the mode bar wins when both are
        /// true; the code that opens settings clears the play flag.
        /// </summary>
        private bool _showPlayGUI;
        public Rect GUIPlayArea = new Rect(15, 15, 750, 50);
        public KeyCode GUIPlayToggleKey = KeyCode.Space;
        private bool _showSettingsGUI;
        public Rect GUISettingsArea = new Rect(15, 15, 650, 440);
        public KeyCode GUISettingsToggleKey = KeyCode.F1;
        /// <summary>
        /// Index into the tab list, which is rebuilt on every call; it is reset to 0 when it points
        /// past the last tab.
        /// </summary>
        private int _settingsGUISelectedTab;
        /// <summary>
        /// _currentSettings drives the running cameras. _tempSettings is what the settings window
        /// edits and what SaveNewConfiguration writes and applies.
        /// </summary>
        private Settings _currentSettings;
        private Settings _tempSettings;
        private ENavigationMode _currentNavigationMode = ENavigationMode.None;
        private bool _mustDisableMouse;
        private bool _mustDisableAutoAnimations;

        public ENavigationMode CurrentNavigationMode { get { return _currentNavigationMode; } }

        /// <summary>
        /// The setter forwards the value to the point-and-click graph, to the static
        /// ClickMouseOrbit flag (only when an aerial camera is assigned) and to FPSCtrl. The stored
        /// field only serves the getter.
        /// </summary>
        public bool MustDisableMouse {
            get { return _mustDisableMouse; }
            set {
                _mustDisableMouse = value;
                if (null != PointAndClickGraph) {
                    PointAndClickGraph.MustDisableMouse = _mustDisableMouse;
                }
                if (null != AerialCamera) {
                    ClickMouseOrbit.MustDisableMouse = _mustDisableMouse;
                }
                if (null != FPSCtrl) {
                    FPSCtrl.MustDisableMouse = _mustDisableMouse;
                }
            }
        }

        /// <summary>
        /// Same forwarding as MustDisableMouse, except that FPSCtrl receives nothing here.
        /// </summary>
        public bool MustDisableAutoAnimations {
            get { return _mustDisableAutoAnimations; }
            set {
                _mustDisableAutoAnimations = value;
                if (null != PointAndClickGraph) {
                    PointAndClickGraph.MustDisableAutoAnimations = _mustDisableAutoAnimations;
                }
                if (null != AerialCamera) {
                    ClickMouseOrbit.MustDisableAutoAnimations = _mustDisableAutoAnimations;
                }
            }
        }

        /// <summary>
        /// Order matters in Awake: the file path must be built before loading, and loading must set
        /// _currentSettings before it is read below.
        /// </summary>
        [UsedImplicitly]
        private void Awake() {
            // Init fields
            _configFilePath = Path.Combine(Application.persistentDataPath, string.Format("{0}.config", ConfigFileName));

            // Load Settings
            if (ForceDefaultConfiguration) {
                // Writes the default file and applies it.
                ResetToDefaultConfiguration();
            }
            else {
                // Falls back to defaults when the file is absent or unreadable.
                RestoreLastConfiguration();
            }

            _showPlayGUI = _currentSettings.AlwaysShowNavigationModes;
            _showSettingsGUI = false;

            // Init first active camera
            var navigationModes = EnabledNavigationModes(_currentSettings);
            
            // ApplyConfiguration already picked a mode while loading; this call switches to the
            // saved default when that mode is enabled.
            if (navigationModes.Contains(_currentSettings.DefaultNavigationMode)) {
                SetCurrentNavigationMode(_currentSettings.DefaultNavigationMode);
            }
            else {
                // First() needs at least one enabled mode, so at least one enabled mode must also
                // have its camera (and graph, for point-and-click) assigned.
                SetCurrentNavigationMode(navigationModes.First());
            }
        }

        [UsedImplicitly]
        private void OnGUI() {

            // OnGUI runs several times per frame for different event types; limiting key handling
            // to keyDown makes each press toggle once.
            if (Event.current.type == EventType.keyDown) {
                if (Event.current.keyCode == GUIPlayToggleKey || Event.current.keyCode == GUISettingsToggleKey) {
                    if (Event.current.keyCode == GUIPlayToggleKey) {
                        // With AlwaysShowNavigationModes true this stays true; otherwise it flips.
                        // Either way the settings window closes.
                        _showPlayGUI = !_showPlayGUI || _currentSettings.AlwaysShowNavigationModes;
                        _showSettingsGUI = false;
                    }
                    else {
                        // GUI Settings
                        if (!_showSettingsGUI) {
                            // The settings key only opens the window, and pressing it while the
                            // window is open does nothing. Each opening replaces _tempSettings
                            // with Clone on the current settings.
                            _showSettingsGUI = true;
                            _showPlayGUI = false;
                            _tempSettings = _currentSettings.Clone();
                        }
                    }
                }
            }

            // These flags are refreshed on every OnGUI call, so the camera controllers always see
            // whether the settings window is open.
            if (null != PointAndClickGraph) {
                PointAndClickGraph.IsShowingOptions = _showSettingsGUI;
            }
            if (null != AerialCamera) {
                ClickMouseOrbit.IsShowingOptions = _showSettingsGUI;
            }
            if (null != FPSCtrl) {
                FPSCtrl.IsShowingOptions = _showSettingsGUI;
            }

            GUI.skin = GUISkin;
            if (_showPlayGUI) {
                ShowPlayGUI();
            }
            else if (_showSettingsGUI) {
                // Window id 0 and the returned rectangle are fed back on each call, which keeps
                // the window where the user drags it.
                GUISettingsArea = GUILayout.Window(0, GUISettingsArea, ShowSettingsGUI, "Paramètres");
            }
        }

        private void ShowPlayGUI() {
            GUILayout.BeginArea(GUIPlayArea);
            GUILayout.BeginHorizontal();

            var enabledModes = EnabledNavigationModes(_currentSettings);
            // IndexOf gives -1 when the current mode is not in the list (for example None), so no
            // button shows as selected.
            var selectedIndex = enabledModes.IndexOf(_currentNavigationMode);

            // Create buttons
            var navigationBtnIndex = GUILayout.SelectionGrid(selectedIndex, enabledModes.Select(nm => nm.ToDescription()).ToArray(), enabledModes.Count);
            // A negative index means no selection and keeps the current mode;
            // SetCurrentNavigationMode runs only on an actual change.
            var newMode = navigationBtnIndex < 0 ? _currentNavigationMode : enabledModes[navigationBtnIndex];
            // On button selection
            if (newMode != _currentNavigationMode) {
                SetCurrentNavigationMode(newMode);
            }

            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        /// <summary>
        /// For PointAndClickAuto, the graph is forced into its Auto mode, ShowPins is left as it
        /// was, and destinationPin is not used. For every other mode, including Aerial and FPS,
        /// pins show only for PointAndClick, and the graph gets Free or Locked according to
        /// PointAndClickMouseRotateEnabled, along with destinationPin.
        /// </summary>
        public void SetCurrentNavigationMode(ENavigationMode navigationMode, PointAndClickPin destinationPin = null) {
            if (navigationMode == ENavigationMode.PointAndClickAuto && PointAndClickGraph != null) {
                PointAndClickGraph.ChangeCameraMode(PointAndClickGraph.ECameraMoveMode.Auto, force: true);
            }
            else {
                if (PointAndClickGraph != null) {
                    PointAndClickGraph.ShowPins = navigationMode == ENavigationMode.PointAndClick;
                    PointAndClickGraph.ChangeCameraMode(_currentSettings.PointAndClickMouseRotateEnabled ? PointAndClickGraph.ECameraMoveMode.Free : PointAndClickGraph.ECameraMoveMode.Locked,
                        destination : destinationPin);
                }
            }

            // Update cams
            if (navigationMode == ENavigationMode.FPS) {
                // Runs on each switch to FPS, even when FPS is already the active mode.
                FPSCtrl.ResetCamOrientation();
            }
            
            // Only the camera object for the chosen mode stays active; both point-and-click modes
            // use the same camera.
            if (AerialCamera != null) {
                AerialCamera.SetActive(navigationMode == ENavigationMode.Aerial);
            }
            if (FPSCamera != null) {
                FPSCamera.SetActive(navigationMode == ENavigationMode.FPS);
            }
            if (PointAndClickCamera != null) {
                PointAndClickCamera.SetActive(navigationMode == ENavigationMode.PointAndClick ||
                                               navigationMode == ENavigationMode.PointAndClickAuto);
            }

            // Set before the event fires, so handlers that read CurrentNavigationMode see the new
            // mode.
            _currentNavigationMode = navigationMode;

            if (EventNavigationModeChanged != null) {
                EventNavigationModeChanged(_currentNavigationMode);
            }
        }

        // Settings GUI
        private void ShowSettingsGUI(int windowId) {
            GUILayout.Space(40);

            // Create tabs
            var tabs = new List<string> {
                    "Général"
                    // Add cameras names
                };

            // Add enabled cameras
            if (_tempSettings.AerialModeEnabled) {
                // One tab per mode enabled in the working settings, after the fixed general tab;
                // for example, Aerial and FPS enabled gives General, Aerial and FPS tabs.
                tabs.Add(ENavigationMode.Aerial.ToDescription());
            }
            if (_tempSettings.FPSModeEnabled) {
                tabs.Add(ENavigationMode.FPS.ToDescription());
            }
            if (_tempSettings.PointAndClickModeEnabled) {
                tabs.Add(ENavigationMode.PointAndClick.ToDescription());
            }
            if (_tempSettings.AutoPointAndClickModeEnabled) {
                tabs.Add(ENavigationMode.PointAndClickAuto.ToDescription());
            }
           
            // Mode tabs + tab content
            GUILayout.BeginHorizontal();

            // Unticking a mode in the general tab can shorten the list, for example from four tabs
            // to three while the fourth is selected; the index then falls back to the general tab.
            if (_settingsGUISelectedTab >= tabs.Count) {
                _settingsGUISelectedTab = 0;
            }
            _settingsGUISelectedTab = GUILayout.SelectionGrid(_settingsGUISelectedTab, tabs.ToArray(), 1, GUILayout.Width(200));
            GUILayout.Space(25);

            // Tab content
            GUILayout.BeginVertical();

            // Tabs are matched by label text, so the general tab is the fallback branch.
            if (tabs[_settingsGUISelectedTab] == ENavigationMode.Aerial.ToDescription()) {
                ShowSettingsGUIAerial();
            }
            else if (tabs[_settingsGUISelectedTab] == ENavigationMode.FPS.ToDescription()) {
                ShowSettingsGUIFPS();
            }
            else if (tabs[_settingsGUISelectedTab] == ENavigationMode.PointAndClick.ToDescription()) {
                ShowSettingsGUIPointAndClick();
            }
            else if (tabs[_settingsGUISelectedTab] == ENavigationMode.PointAndClickAuto.ToDescription()) {
                ShowSettingsGUIPointAndClickAuto();
            }
            else {
                ShowSettingsGUIGeneral();
            }

            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
            GUILayout.Space(20);

            // Buttons
            GUILayout.FlexibleSpace();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Sauvegarder", GUILayout.Width(125))) {
                // Writes and applies the working settings, closes the window, and shows or hides
                // the mode bar according to the saved AlwaysShowNavigationModes.
                SaveNewConfiguration();
                _showSettingsGUI = false;
                _showPlayGUI = _currentSettings.AlwaysShowNavigationModes;
            }

            if (GUILayout.Button("Annuler", GUILayout.Width(125))) {
                // Reset current settings
                _tempSettings = _currentSettings.Clone();
                // Cancel rewrites the file with the current settings and reapplies them. This also
                // undoes the gamma and saturation that the sliders applied live while editing.
                SaveNewConfiguration();
                _showSettingsGUI = false;
                _showPlayGUI = _currentSettings.AlwaysShowNavigationModes;
            }

            if (GUILayout.Button("Défaut", GUILayout.Width(125))) {
                // Writes DefaultConfiguration to the file and applies it, discarding the working
                // edits.
                ResetToDefaultConfiguration();
                _showSettingsGUI = false;
                _showPlayGUI = _currentSettings.AlwaysShowNavigationModes;
            }

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draws the general tab and writes every change straight into _tempSettings. Nothing
        /// reaches the cameras until a button is pressed, except gamma and saturation, which are
        /// applied live.
        /// </summary>
        private void ShowSettingsGUIGeneral() {
            // Modes de navigation
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Modes de navigation", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            // A fontSize of 0 restores the skin's default size for the following labels; the same
            // 20-then-0 pattern frames every heading in these tabs.
            GUI.skin.label.fontSize = 0;

            var aerialModeDisabled = (AerialCamera == null);
            // With no aerial camera, the && short-circuits, so the toggle is not drawn and the
            // result is false.
            var aerialEnabled = !aerialModeDisabled && GUILayout.Toggle(_tempSettings.AerialModeEnabled, ENavigationMode.Aerial.ToDescription());
            // A mode stays ticked when every other mode is off. For example, with only FPS ticked,
            // unticking FPS makes fpsEnabled false, but the other three flags are false, so
            // FPSModeEnabled stays true. Each line reads the other flags as already updated by the
            // lines above it.
            _tempSettings.AerialModeEnabled = aerialEnabled || (!(_tempSettings.FPSModeEnabled || _tempSettings.PointAndClickModeEnabled || _tempSettings.AutoPointAndClickModeEnabled));

            var fpsModeDisabled = (FPSCamera == null);
            var fpsEnabled = !fpsModeDisabled && GUILayout.Toggle(_tempSettings.FPSModeEnabled, ENavigationMode.FPS.ToDescription());
            _tempSettings.FPSModeEnabled = fpsEnabled || (!(_tempSettings.AerialModeEnabled || _tempSettings.PointAndClickModeEnabled || _tempSettings.AutoPointAndClickModeEnabled));

            var pointAndClickModeDisabled = (PointAndClickCamera == null);
            var pointAndClickEnabled = !pointAndClickModeDisabled && GUILayout.Toggle(_tempSettings.PointAndClickModeEnabled, ENavigationMode.PointAndClick.ToDescription());
            _tempSettings.PointAndClickModeEnabled = pointAndClickEnabled || (!(_tempSettings.AerialModeEnabled || _tempSettings.FPSModeEnabled || _tempSettings.AutoPointAndClickModeEnabled));

            var autoPointAndClickModeDisabled = (PointAndClickCamera == null);
            var autoPointAndClickEnabled = !autoPointAndClickModeDisabled && GUILayout.Toggle(_tempSettings.AutoPointAndClickModeEnabled, ENavigationMode.PointAndClickAuto.ToDescription());
            _tempSettings.AutoPointAndClickModeEnabled = autoPointAndClickEnabled || (!(_tempSettings.AerialModeEnabled || _tempSettings.FPSModeEnabled || _tempSettings.PointAndClickModeEnabled));

            GUILayout.Space(10);
            _tempSettings.AlwaysShowNavigationModes = GUILayout.Toggle(_tempSettings.AlwaysShowNavigationModes, "Toujours afficher les modes de navigation");

            GUILayout.Space(10);
            GUILayout.Label("Mode de navigation par défaut");

            // Built from the flags just updated, so a mode unticked this frame drops out of the
            // default choices at once. If the stored default is no longer listed, index 0 is
            // preselected and written back, making the first listed mode the default.
            var enabledModes = EnabledNavigationModes(_tempSettings);

            // Create buttons
            _tempSettings.DefaultNavigationMode = enabledModes[GUILayout.SelectionGrid(enabledModes.Contains(_tempSettings.DefaultNavigationMode) ? enabledModes.IndexOf(_tempSettings.DefaultNavigationMode) : 0, enabledModes.Select(nm => nm.ToDescription()).ToArray(), enabledModes.Count)];

            // Déplacement
            GUILayout.Space(20);
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Déplacement", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;

            CenteredHorizontalSlider(ref _tempSettings.GeneralMouseSensitivity, .01f, 1.25f, "Sensibilité souris", labelWidth: 110);
            // Scale is rounded whenever the slider moves, for example 3.6 becomes 4, so it only
            // takes whole values from 1 to 10.
            CenteredHorizontalSlider(ref _tempSettings.GeneralScale, 1f, 10f, "Échelle", s => _tempSettings.GeneralScale = Mathf.Round(_tempSettings.GeneralScale), labelWidth: 110);

            // Image
            GUILayout.Space(20);
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Correction de l'image", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;

            // Gamma and saturation reach the image effects on each slider change, before saving;
            // each callback passes the other value from the working settings.
            CenteredHorizontalSlider(ref _tempSettings.ImageGamma, 0f, 1.5f, "Gamma", s => ApplyImageCorrections(s, _tempSettings.ImageSaturation), labelWidth: 110);
            CenteredHorizontalSlider(ref _tempSettings.ImageSaturation, 0f, 2f, "Saturation", s => ApplyImageCorrections(_tempSettings.ImageGamma, s), labelWidth: 110);
        }

        private void ShowSettingsGUIAerial() {
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Rotation manuelle", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;

            _tempSettings.AerialMouseInvertH = GUILayout.Toggle(_tempSettings.AerialMouseInvertH, "Inverser l'axe horizontal");
            _tempSettings.AerialMouseInvertV = GUILayout.Toggle(_tempSettings.AerialMouseInvertV, "Inverser l'axe vertical");

            CenteredHorizontalSlider(ref _tempSettings.AerialMouseRotateSpeed, .001f, 1.5f, "Vitesse de rotation");

            GUILayout.Space(20);
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Rotation automatique", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;

            _tempSettings.AerialAutoRotateCamera = GUILayout.Toggle(_tempSettings.AerialAutoRotateCamera, "Rotation automatique en cas d'inactivité");
            // Ranges from -50 to 50; ApplyConfiguration uses it only while automatic rotation is
            // ticked.
            CenteredHorizontalSlider(ref _tempSettings.AerialAutoRotateSpeed, -50f, 50f, "Vitesse de rotation");

            // Zoom
            GUILayout.Space(20);
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Zoom", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;

            CenteredHorizontalSlider(ref _tempSettings.AerialMouseZoomSpeed, .1f, 5f, "Vitesse de zoom", labelWidth: 115);
            // Raising the minimum past the maximum drags the maximum with it, and lowering the
            // maximum below the minimum drags the minimum down; for example, min 300 with max 200
            // sets max to 300.
            CenteredHorizontalSlider(ref _tempSettings.AerialMouseZoomMin, 0, 1000, "Zoom minimum", min => _tempSettings.AerialMouseZoomMax = Math.Max(_tempSettings.AerialMouseZoomMax, min), labelWidth: 115);
            CenteredHorizontalSlider(ref _tempSettings.AerialMouseZoomMax, 0, 1000, "Zoom maximum", max => _tempSettings.AerialMouseZoomMin = Math.Min(_tempSettings.AerialMouseZoomMin, max), labelWidth: 115);
        }

        private void ShowSettingsGUIFPS() {
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Rotation", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;

            _tempSettings.FPSMouseInvertH = GUILayout.Toggle(_tempSettings.FPSMouseInvertH, "Inverser l'axe horizontal");
            _tempSettings.FPSMouseInvertV = GUILayout.Toggle(_tempSettings.FPSMouseInvertV, "Inverser l'axe vertical");

            CenteredHorizontalSlider(ref _tempSettings.FPSMouseRotateSpeed, .001f, .5f, "Vitesse de rotation", labelWidth: 160);

            // Movement
            GUILayout.Space(20);
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Déplacement", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;

            CenteredHorizontalSlider(ref _tempSettings.FPSMoveSpeed, .001f, 10, "Vitesse de déplacement", labelWidth: 160);
        }

        private void ShowSettingsGUIPointAndClick() {
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Rotation", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;

            _tempSettings.PointAndClickMouseRotateEnabled = GUILayout.Toggle(_tempSettings.PointAndClickMouseRotateEnabled, "Activer la rotation de la caméra");

            _tempSettings.PointAndClickMouseInvertH = GUILayout.Toggle(_tempSettings.PointAndClickMouseInvertH, "Inverser l'axe horizontal");
            _tempSettings.PointAndClickMouseInvertV = GUILayout.Toggle(_tempSettings.PointAndClickMouseInvertV, "Inverser l'axe vertical");
            CenteredHorizontalSlider(ref _tempSettings.PointAndClickMouseRotateSpeed, .01f, .15f, "Vitesse de rotation", labelWidth: 160);

            // Movement
            GUILayout.Space(20);
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Déplacement", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;

            // Same field as the move duration on the automatic tab, so editing either one changes
            // both.
            CenteredHorizontalSlider(ref _tempSettings.AutoPointAndClickMoveDuration, 1f, 10f, "Durée du déplacement", labelWidth: 160);

            // Auto changement
            GUILayout.Space(20);
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Mode automatique si inactif", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;
            _tempSettings.PointAndClickChangeToAutoModeEnabled = GUILayout.Toggle(_tempSettings.PointAndClickChangeToAutoModeEnabled, "Activer");
            // Delay ranges from 5 to 60 and is passed to the graph as SwitchToAutoModeDelay.
            CenteredHorizontalSlider(ref _tempSettings.PointAndClickChangeToAutoModeDelay, 5f, 60f, "Délai", labelWidth: 160);
        }

        private void ShowSettingsGUIPointAndClickAuto() {
            GUI.skin.label.fontSize = 20;
            GUILayout.Label("Déplacement automatique", GUILayout.ExpandWidth(true), GUILayout.Height(35));
            GUI.skin.label.fontSize = 0;

            CenteredHorizontalSlider(ref _tempSettings.AutoPointAndClickMoveDuration, 1f, 10f, "Durée du déplacement", labelWidth: 215);
            CenteredHorizontalSlider(ref _tempSettings.AutoPointAndClickBreakDelay, 1f, 10f, "Temps d'arrêt sur point d'intérêt", labelWidth: 215);
        }

        // ReSharper disable once InconsistentNaming - On veut avoir la première lettre CamelCase sur les "reference arguments"
        public static void CenteredHorizontalSlider(ref float f, float min, float max, string label, float labelWidth = -1) {
            // The slider sits in a vertical group after 10 pixels of space, lining it up with the
            // middle of the label. A positive labelWidth fixes the label width; the default of -1
            // lets the label size itself.
            GUILayout.BeginHorizontal();
            if (labelWidth > 0) {
                GUILayout.Label(label, GUILayout.Width(labelWidth));
            }
            else {
                GUILayout.Label(label);
            }

            GUILayout.Space(15);

            GUILayout.BeginVertical();
            GUILayout.Space(10);
            // Writes back through ref on every call, whether or not the slider moved.
            f = GUILayout.HorizontalSlider(f, min, max);
            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
        }

        // ReSharper disable once InconsistentNaming - On veut avoir la première lettre CamelCase sur les "reference arguments"
        public static void CenteredHorizontalSlider(ref float f, float min, float max, string label, Action<float> onValueChanged, float labelWidth = -1) {
            GUILayout.BeginHorizontal();
            if (labelWidth > 0) {
                GUILayout.Label(label, GUILayout.Width(labelWidth));
            }
            else {
                GUILayout.Label(label);
            }

            GUILayout.Space(15);

            GUILayout.BeginVertical();
            GUILayout.Space(10);
            float newF;
            // The callback runs only when the slider returns a value that differs from f by more
            // than float.Epsilon. f is updated first, so the callback and the ref field agree.
            if (Math.Abs((newF = GUILayout.HorizontalSlider(f, min, max)) - f) > float.Epsilon) {
                f = newF;
                onValueChanged(f);
            }
            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
        }

        // Config
        private void SaveNewConfiguration() {
            // append: false overwrites any previous file instead of adding to it.
            using (var sw = new StreamWriter(_configFilePath, append: false)) {
                var serializer = new XmlSerializer(typeof(Settings));                
                serializer.Serialize(sw, _tempSettings);
            }

            // Applied after writing, so the file and the running state match.
            ApplyConfiguration(_tempSettings);
        }

        private void RestoreLastConfiguration() {
            object obj = null;
            if (File.Exists(_configFilePath)) {

                using (var fs = new StreamReader(_configFilePath)) {
                    var serializer = new XmlSerializer(typeof(Settings));
                    try {
                        // With XmlResolver null, the reader resolves no external entities while
                        // parsing.
                        obj = serializer.Deserialize(XmlReader.Create(fs, new XmlReaderSettings { XmlResolver = null }));
                    }
                    catch (InvalidOperationException) {
                        // Fichier illisible : configuration par défaut
                    }
                }
            }

            // obj stays null when the file is missing or XmlSerializer raised
            // InvalidOperationException for content it cannot read; defaults are then written over
            // the file.
            if (obj != null) {
                ApplyConfiguration((Settings) obj);
            }
            else {
                ResetToDefaultConfiguration();
            }
        }

        private void ResetToDefaultConfiguration() {
            // Defaults pass through the working object so that SaveNewConfiguration both writes
            // them to disk and applies them.
            _tempSettings = DefaultConfiguration.Clone();
            SaveNewConfiguration();
        }

        private void ApplyConfiguration(Settings config) {
            // Also resets mode-bar visibility from the new settings.
            _currentSettings = config.Clone();
            _showPlayGUI = _currentSettings.AlwaysShowNavigationModes;

            var enabledModes = EnabledNavigationModes(_currentSettings);

            // Check current mode, if not enabled, set first enabled CAM
            if (!enabledModes.Contains(_currentNavigationMode)) {
                // Re-applying a mode that is still enabled refreshes camera activation and the
                // point-and-click Free or Locked choice for the new settings. At startup the mode
                // is None, so the first enabled mode is chosen.
                SetCurrentNavigationMode(enabledModes.First());
            } else {
                SetCurrentNavigationMode(_currentNavigationMode);
            }

            // Image
            ApplyImageCorrections(_currentSettings.ImageGamma, _currentSettings.ImageSaturation);

            // Configure cameras
            if (AerialCamera != null) {
                var aerial = AerialCamera.GetComponent<ClickMouseOrbit>();
                aerial.AutoRotateValue = _currentSettings.AerialAutoRotateCamera ? _currentSettings.AerialAutoRotateSpeed : 0;
                aerial.TimeToAutoRotate = _currentSettings.AutoRotateDelay;
                // Each axis is rotate speed times general sensitivity, negated when inverted; the
                // defaults 0.3 × 1 give 0.3, or -0.3 with inversion.
                aerial.RatioDpl = new Vector2 {
                    x = (_currentSettings.AerialMouseInvertH ? -1 : 1) * _currentSettings.AerialMouseRotateSpeed * _currentSettings.GeneralMouseSensitivity,
                    y = (_currentSettings.AerialMouseInvertV ? -1 : 1) * _currentSettings.AerialMouseRotateSpeed * _currentSettings.GeneralMouseSensitivity
                };
                aerial.RatioZoom = _currentSettings.AerialMouseZoomSpeed * _currentSettings.GeneralScale;
                aerial.TouchRatioZoom = _currentSettings.AerialTouchZoomSpeed * _currentSettings.GeneralScale;
                // Distances are scaled, then truncated; for example, minimum 20 at scale 2 gives
                // 40, and 20.7 at scale 1 gives 20.
                aerial.MinDist = (int)(_currentSettings.AerialMouseZoomMin * _currentSettings.GeneralScale);
                aerial.MaxDist = (int)(_currentSettings.AerialMouseZoomMax * _currentSettings.GeneralScale);
            }
            if (FPSCamera != null) {
                // Speed and eye height scale with GeneralScale; the default height of 2.5 at scale
                // 2 gives 5.
                FPSCtrl.Speed = _currentSettings.FPSMoveSpeed * _currentSettings.GeneralScale;
                FPSCtrl.RatioRotation = new Vector2 {
                    x = (_currentSettings.FPSMouseInvertH ? -1 : 1) * _currentSettings.FPSMouseRotateSpeed * _currentSettings.GeneralMouseSensitivity,
                    y = (_currentSettings.FPSMouseInvertV ? -1 : 1) * _currentSettings.FPSMouseRotateSpeed * _currentSettings.GeneralMouseSensitivity
                };
                FPSCtrl.DecalHeight = _currentSettings.FPSHeight * _currentSettings.GeneralScale;
            }
            if (PointAndClickCamera != null && PointAndClickGraph != null) {
                var pc = PointAndClickCamera.GetComponent<PointAndClickMouse>();
                // Unlike the aerial and FPS ratios, these sensitivities ignore
                // GeneralMouseSensitivity.
                pc.SensitivityX = (_currentSettings.PointAndClickMouseInvertH ? -1 : 1) * _currentSettings.PointAndClickMouseRotateSpeed;
                pc.SensitivityY = (_currentSettings.PointAndClickMouseInvertV ? -1 : 1) * _currentSettings.PointAndClickMouseRotateSpeed;
                PointAndClickGraph.CameraChangeDelay = _currentSettings.AutoPointAndClickBreakDelay;
                PointAndClickGraph.CameraAnimationDuration = _currentSettings.AutoPointAndClickMoveDuration;
                PointAndClickGraph.SwitchToAutoModeEnabled = _currentSettings.PointAndClickChangeToAutoModeEnabled;
                PointAndClickGraph.SwitchToAutoModeDelay = _currentSettings.PointAndClickChangeToAutoModeDelay;
            }
        }

        // Returns enabled navigation modes for the passed conf or the current settings
        public List<ENavigationMode> EnabledNavigationModes(Settings conf = null) {

            // A null argument means the running settings.
            if (conf == null) {
                conf = _currentSettings;
            }

            // The order is fixed as Aerial, FPS, PointAndClick, PointAndClickAuto, so callers that
            // take First() prefer the aerial view when it is available. A mode needs both its flag
            // and its objects; for example, AerialModeEnabled with no AerialCamera adds nothing.
            var navigationModes = new List<ENavigationMode>();
            if (conf.AerialModeEnabled && AerialCamera != null) {
                navigationModes.Add(ENavigationMode.Aerial);
            }
            if (conf.FPSModeEnabled && FPSCamera != null) {
                navigationModes.Add(ENavigationMode.FPS);
            }
            if (conf.PointAndClickModeEnabled && PointAndClickCamera != null && PointAndClickGraph != null) {
                navigationModes.Add(ENavigationMode.PointAndClick);
            }
            if (conf.AutoPointAndClickModeEnabled && PointAndClickCamera != null && PointAndClickGraph != null) {
                navigationModes.Add(ENavigationMode.PointAndClickAuto);
            }

            return navigationModes;
        }

        private void ApplyImageCorrections(float imageGamma, float imageSaturation) {
            // Writes static ratios on the two correction classes; nothing here depends on which
            // camera is active.
            GammaCorrection.GeneralRatio = imageGamma;
            SaturationCorrection.GeneralRatio = imageSaturation;
        }
    }
}
