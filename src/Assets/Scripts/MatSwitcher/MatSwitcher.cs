/*
 * Shows a material-switching menu while the point-and-click graph sits on a pin, and an atlas of
 * material choices for the chosen entry. Each frame Update compares the graph's current pin ID
 * with _currentPin and rebuilds the menu only when it changes, keeping the settings targets whose
 * Cameras list holds that pin. OnGUI sends mouse-down clicks to the menu first, then to the atlas;
 * a menu click opens or closes the atlas, and an atlas click writes the picked material into the
 * target renderer and its synchronized renderers. Button state is carried only in texture names
 * ending in "-normal" or "-active", which the handlers parse and swap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.elbeNorToolbox.Plugins.Extensions;
using Assets.Navigation.Scripts;
using Assets.Scripts.MatSwitcher;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.MatSwitcher
{
    [RequireComponent(typeof (MobileGUI))]
    public class MatSwitcher : AGUIProvider
    {
        public float DesignDPI = 240f;

        public float ButtonsSpacing = 10f;
        public Vector2 MenuPos = new Vector2(20f, 20f);
        public Vector2 MenuButtonsSize = new Vector2(130f, 40f);
        public Vector2 MenuButtonsInset = new Vector2(13f, 13f);
        public Vector2 AtlasButtonsSize = new Vector2(134f, 134f);
        public Vector2 AtlasButtonsInset = new Vector2(16f, 57f);

        private MatSwitcherSettings _sceneSettings;
        private PointAndClickGraph _pacGraph;

        private float _scaleFactor;
        private int _currentPin;

        private GUITexture _menuBackground;
        private List<GUITexture> _menuButtons;

        private List<MatSwitcherSettings.SwitchTarget> _currentTargets;
        private MatSwitcherSettings.SwitchTarget _currentTarget;

        private GUITexture _atlasBackground;
        private List<GUITexture> _atlasButtons;

        internal static event Action EventAtlasClosed;
        internal bool IsShowingAtlas { get { return _atlasBackground != null; } }

        public override bool IsMouseOnGUI()
        {
            // GroundPlaneMouse asks every AGUIProvider on mouse-down and won't start a camera drag
            // while this is true for any of them, so clicks on the menu or atlas don't also pan
            // the view.
            return _menuBackground != null && _menuBackground.HitTest(Input.mousePosition) ||
                   _atlasBackground != null && _atlasBackground.HitTest(Input.mousePosition);
        }

        #region Monobehaviour
        [UsedImplicitly]
        void Awake()
        {
            // A missing settings or graph disables the component here, and OnNavigationModeChanged
            // below repeats the same null checks, so the component can't be re-enabled later by a
            // mode change.
            _sceneSettings = FindObjectOfType<MatSwitcherSettings>();
            if (null == _sceneSettings)
            {
                Debug.LogError("[MatSwitcher] No MatSwitcherSettings found in scene !");
                enabled = false;
            }

            _pacGraph = FindObjectOfType<PointAndClickGraph>();
            if (null == _pacGraph)
            {
                Debug.LogError("[MatSwitcher] No PointAndClickGraph found in scene !");
                enabled = false;
            }

            // -1 matches no pin ID, so the first Update with a current pin always builds the menu.
            _currentPin = -1;
            _scaleFactor = 1f;

            _menuButtons = new List<GUITexture>();
            _atlasButtons = new List<GUITexture>();

            NavigationManager.EventNavigationModeChanged += OnNavigationModeChanged;
            // Applies the current mode straight away, since the event only reports later changes.
            OnNavigationModeChanged(GetComponent<NavigationManager>().CurrentNavigationMode);
        }

        [UsedImplicitly]
        void OnDestroy()
        {
            // The event is static, so without this a destroyed instance would still be called on
            // mode changes.
            NavigationManager.EventNavigationModeChanged -= OnNavigationModeChanged;
        }

        // only enabled in point and click and automatic modes, with its settings and graph
        void OnNavigationModeChanged(NavigationManager.ENavigationMode navigationMode)
        {
            enabled = _sceneSettings != null && _pacGraph != null && (navigationMode == NavigationManager.ENavigationMode.PointAndClick || navigationMode == NavigationManager.ENavigationMode.PointAndClickAuto);
        }

        [UsedImplicitly]
        void OnDisable()
        {
            DestroyMenu();
            // Resetting the cached pin makes the next enable rebuild the menu even if the graph is
            // still on the same pin.
            _currentPin = -1;
        }

        [UsedImplicitly]
        void Update()
        {
            if (_pacGraph.CurrentPin == null)
            {
                DestroyMenu();
                return;
            }

            var currentPin = _pacGraph.CurrentPin.GetID();
            if (currentPin == _currentPin)
            {
                // Same pin as last frame: the menu already matches, so nothing is rebuilt.
                return;
            }
            
            _currentPin = currentPin;
            // Clears the old pin's menu and any open atlas before the targets list is replaced.
            DestroyMenu();

            // only get relevant targets for this pin
            _currentTargets = _sceneSettings.Targets.Where(target => target.Cameras.Contains(currentPin)).ToList();

            BuildMenu();
        }

        [UsedImplicitly]
        void OnGUI()
        {
            // every gui actions only happen upon mouse down
            if (Event.current.type != EventType.MouseDown || !Input.GetMouseButtonDown(0))
            {
                // Checking both the GUI event and the input state makes each click act once, on
                // the press only.
                return;
            }

            // gui action..
            if (OnGUIMenu() || OnGUIAtlas())
            {
                // A click already handled by a menu or atlas button must not also close the atlas
                // below.
                return;
            }

            // in case we are showing atlas, destroy it if outside hitting
            if (_atlasBackground != null &&
                !_atlasBackground.HitTest(Input.mousePosition))
            {
                // A press anywhere outside the atlas background closes it.
                DestroyAtlas();
            }
        }
        #endregion

        #region Menu UI
        private void BuildMenu()
        {
            // menu background
            _menuBackground = new GameObject("GUI Switch Menu BG").AddComponent<GUITexture>();
            _menuBackground.transform.PrepareForGUI(1f);
            // The background texture is picked by target count, e.g. two targets load "Menu/bg2".
            var texture = Resources.Load<Texture2D>(string.Format("Menu/bg{0}", _currentTargets.Count));
            // TopRight alignment places the menu relative to the screen's top-right corner, offset
            // by MenuPos.
            _menuBackground.PrepareForAlignment(texture, GUITextureExtension.EAlignment.TopRight, MenuPos * _scaleFactor, texture.GetSize() * _scaleFactor);

            var buttonSize = MenuButtonsSize * _scaleFactor;
            // The first button sits at MenuPos plus the inset, e.g. (33, 33) with the default
            // values and a factor of 1.
            var currentPos = (MenuPos + MenuButtonsInset) * _scaleFactor;

            // will create the buttons using the targets count
            for (int i = 0 ; i < _currentTargets.Count ; i++)
            {
                var button = new GameObject("GUI Switch Menu button").AddComponent<GUITexture>();
                button.transform.PrepareForGUI(2f);
                // Each button texture is named after the target's AvailableMaterials with
                // "-normal"; OnGUIMenu and DestroyAtlas later read that name back to find the
                // material and the button's state.
                texture = Resources.Load<Texture2D>(string.Format("Menu/{0}-normal", _currentTargets[i].AvailableMaterials));
                button.PrepareForAlignment(texture, GUITextureExtension.EAlignment.TopRight, currentPos, buttonSize);
                // Buttons stack along y; with the defaults each step is 40 + 10 = 50 pixels.
                currentPos.y += buttonSize.y + ButtonsSpacing * _scaleFactor;
                _menuButtons.Add(button);
            }
            
            Resources.UnloadUnusedAssets();
        }

        private void DestroyMenu()
        {
            // Runs before the menu buttons are destroyed, because DestroyAtlas looks up the
            // current target's menu button to restore its normal texture.
            DestroyAtlas();

            if (_menuBackground != null)
            {
                Destroy(_menuBackground.gameObject);
                _menuBackground = null;
            }

            foreach (var button in _menuButtons)
            {
                Destroy(button.gameObject);
            }
            _menuButtons.Clear();

            _currentTargets = null;

            Resources.UnloadUnusedAssets();
        }

        private bool OnGUIMenu()
        {
            var button = _menuButtons.FirstOrDefault(b => b.HitTest(Input.mousePosition));
            if (button == null)
            {
                return false;
            }

            // A "normal" texture means this entry's atlas is closed, so the click opens it; an
            // "active" one means it is open, so the click closes it.
            if (button.texture.name.Contains("normal"))
            {
                // The text before the first '-' is the AvailableMaterials value the texture was
                // loaded with.
                var matName = button.texture.name.Split('-')[0];

                // The button is marked active before BuildAtlas, whose own DestroyAtlas call
                // resets only the previously selected entry's button.
                button.texture = Resources.Load<Texture2D>(string.Format("Menu/{0}-active", matName));
                BuildAtlas(matName);
            }
            else
            {
                DestroyAtlas();
            }

            Resources.UnloadUnusedAssets();

            return true;
        }
        #endregion

        #region Atlas UI
        private void BuildAtlas(string targetMaterial)
        {
            DestroyAtlas();

            // build list of availables textures
            var availables = Resources.LoadAll<Texture2D>(string.Format("Atlas/{0}/", targetMaterial))
                .Where(m => m.name.Contains("normal"))
                .OrderBy(m => m.name)
                .ToList();
            // First throws if no current target has this material name, so the name parsed from
            // the menu texture must match a target exactly.
            _currentTarget = _currentTargets.First(t => t.AvailableMaterials == targetMaterial);
            // Reads the material index from the renderer's material name: the text after '#' up to
            // the first space, so a name like "Wood-#03 (Instance)" gives 3.
            var currentIndex =
                int.Parse(
                    _currentTarget.TargetObject.renderer.materials[_currentTarget.MaterialID].name.Split('#')[1].
                        Split(' ')[0]);

            // 3x3 background
            _atlasBackground = new GameObject("GUI Switch Atlas BG").AddComponent<GUITexture>();
            _atlasBackground.transform.PrepareForGUI(1f);
            // The background size follows the texture count: 1–3 loads bg3, 4–6 bg6, 7 or more
            // bg9, e.g. five textures load "Atlas/bg/bg6".
            var texture = Resources.Load<Texture2D>(string.Format("Atlas/bg/bg{0}",
                                                                   (availables.Count > 6
                                                                        ? 9
                                                                        : availables.Count > 3
                                                                            ? 6
                                                                            : 3)));
            _atlasBackground.PrepareForAlignment(texture, GUITextureExtension.EAlignment.Center, new Vector2(),
                                                 texture.GetSize() * _scaleFactor);

            var buttonSize = AtlasButtonsSize * _scaleFactor;
            // Buttons start at the background's lower-left inset corner, offset by
            // AtlasButtonsInset.
            var initPos = _atlasBackground.pixelInset.position + AtlasButtonsInset * _scaleFactor;

            foreach (var match in availables)
            {
                var button = new GameObject("GUI Switch Atlas button").AddComponent<GUITexture>();
                button.transform.PrepareForGUI(2f);

                // 3 buttons per line
                var pos = initPos + new Vector2(_atlasButtons.Count % 3 * (AtlasButtonsSize.x + ButtonsSpacing),
                                          Mathf.FloorToInt(_atlasButtons.Count / 3f) *
                                          (AtlasButtonsSize.y + ButtonsSpacing)) * _scaleFactor;

                // The numeric prefix of the texture name is compared with the renderer's current
                // index to find the selected entry.
                var curTex = int.Parse(match.name.Split('-')[0]);
                // draw the name the same way as the current
                Texture curButtonTex = currentIndex != curTex
                                      ? match
                                      : Resources.Load<Texture2D>(string.Format("Atlas/{0}/{1:D2}-active",
                                                                                targetMaterial, curTex));
                // show active button
                button.texture = curButtonTex;

                button.PrepareForAlignment(curButtonTex, GUITextureExtension.EAlignment.TopLeft, pos, buttonSize);

                _atlasButtons.Add(button);
            }

            Resources.UnloadUnusedAssets();
        }

        private void DestroyAtlas()
        {
            if (_atlasBackground != null)
            {
                Destroy(_atlasBackground.gameObject);
                _atlasBackground = null;
            }

            foreach (var button in _atlasButtons)
            {
                Destroy(button.gameObject);
            }
            _atlasButtons.Clear();

            // Only when an atlas was open for a target is that target's menu button set back to
            // its "normal" texture.
            if (_currentTarget != null)
            {
                // set the corresponding unique switcmat button to normal item
                var button = _menuButtons.First(b => b.texture.name.Contains(_currentTarget.AvailableMaterials));

                button.texture =
                    Resources.Load<Texture2D>(string.Format("Menu/{0}", button.texture.name.Replace("active", "normal")));
            }
            _currentTarget = null;
            
            Resources.UnloadUnusedAssets();

            // Raised on every call, including when no atlas was open, e.g. on each menu rebuild.
            if (EventAtlasClosed != null)
                EventAtlasClosed();
        }

        private bool OnGUIAtlas()
        {
            var button = _atlasButtons.FirstOrDefault(b => b.HitTest(Input.mousePosition));
            if (button == null)
            {
                return false;
            }
            
            // The prefix before '-' is the atlas entry's index string, e.g. "03-normal" gives
            // "03", which loads "Materials/<material>-#03".
            var index = button.texture.name.Split('-')[0];
            var mat = Resources.Load<Material>(string.Format("Materials/{0}-#{1}", _currentTarget.AvailableMaterials, index));

            // Renderer.materials hands back an array copy, so it is edited and then assigned back
            // for the change to apply.
            var matsTgt = _currentTarget.TargetObject.renderer.materials;
            matsTgt[_currentTarget.MaterialID] = mat;
            _currentTarget.TargetObject.renderer.materials = matsTgt;

            // Each synchronized target gets the same material in its own material slot.
            foreach (var syncTarget in _currentTarget.SynchronizedTargets)
            {
                var mats = syncTarget.TargetObject.renderer.materials;
                mats[syncTarget.MaterialID] = mat;
                syncTarget.TargetObject.renderer.materials = mats;
            }

            // set current to normal
            var cur = _atlasButtons.First(b => b.texture.name.Contains("active"));
            cur.texture = Resources.Load<Texture2D>(string.Format("Atlas/{0}/{1}", _currentTarget.AvailableMaterials,
                                                                   cur.texture.name.Replace("active", "normal")));
            
            // set new to active
            button.texture = Resources.Load<Texture2D>(string.Format("Atlas/{0}/{1}-active",
                                                      _currentTarget.AvailableMaterials, index));

            Resources.UnloadUnusedAssets();

            return true;
        }
        #endregion
    }
}
