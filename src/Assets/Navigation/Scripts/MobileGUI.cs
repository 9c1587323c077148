/*
 * Builds an on-screen menu of GUITexture buttons for choosing a navigation mode and a control
 * mode, and routes presses on them to a NavigationManager, a ground-plane camera object and two
 * point-and-click controllers. Awake creates and stacks the textures, Start looks up collaborators
 * and subscribes to static events, Update repaints every button from current state each frame, and
 * OnGUI turns presses into state changes. The fields _groundPlaneModeEnabled and
 * _currentControlMode are written by presses and event handlers and only read by Update. OnDestroy
 * removes the static subscriptions that Start added.
 */
using System;
using Assets.elbeNorToolbox.Plugins.Extensions;
using Assets.Scripts.BlueprintsViewer;
using Assets.Scripts.MatSwitcher;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Navigation.Scripts {
	public class MobileGUI : AGUIProvider {
		/// <summary>
		/// Pairs the idle and selected images of one button; Texture is filled in by Awake and then
		/// swapped between Normal and Active by Update.
		/// </summary>
		[Serializable]
		public class ButtonTextures {
			public Texture2D Normal;
			public Texture2D Active;
			[HideInInspector]
			public Rect Rect;
			[HideInInspector]
			public GUITexture Texture;
		}
		
		public enum EControlMode {
			Touch = 0,
			Gyro
		}

		public Texture2D Background;
		
		public ButtonTextures AerialButton;
		public ButtonTextures InterestPointsButton;
		public ButtonTextures GroundPlaneButton;
		public ButtonTextures AutomaticButton;

		public Texture2D ModeBackground;
		public ButtonTextures TactileButton;
		public ButtonTextures ImmersiveButton;

		public GameObject GroundPlaneCamera;

		private NavigationManager _navigationManager;
		private GroundPlaneManager _groundPlaneManager;
		private BlueprintsViewer _blueprintsViewer;
		private MatSwitcher _matSwitcher;

		private bool _groundPlaneModeEnabled;
		

		public float DesignDPI = 240f;
		public float ButtonsSpacing = 10f;

		public Vector2 MenuPos = new Vector2(20f, 20f);
		public Vector2 BackgroundSize = new Vector2(176f, 275f);
		public Vector2 NavButtonsSize = new Vector2(130f, 40f);
		public Vector2 ButtonsInset = new Vector2(24f, 110f);

		public Vector2 ModeMenuPos = new Vector2(20f, 325f);
		public Vector2 ModeBackgroundSize = new Vector2(176f, 275f);
		public Vector2 ModeButtonsSize = new Vector2(130f, 40f);
		public Vector2 ModeButtonsInset = new Vector2(24f, 110f);


		private GUITexture _menuBG;
		private GUITexture _modeBG;

		private EControlMode _currentControlMode;

		private PointAndClickMouse _mouseControl;
		private PointAndClickGyro _gyroControl;
		
		
		/// <summary>
		/// Only the navigation menu background is tested, so a pointer over the control-mode panel
		/// returns false.
		/// </summary>
		public override bool IsMouseOnGUI() {
			return _menuBG.HitTest(Input.mousePosition);
		}

		[UsedImplicitly]
		private void Awake() {
			_menuBG = new GameObject("GUI BG").AddComponent<GUITexture>();
			_menuBG.transform.PrepareForGUI(1f);
			_menuBG.PrepareForAlignment(Background, GUITextureExtension.EAlignment.TopLeft, MenuPos, BackgroundSize);

			var buttonSize = NavButtonsSize;
			// With the defaults the cursor starts at (44, 130) and moves down 40 + 10 = 50 per
			// button, giving y values 130, 180, 230 and 280.
			var cursor = ButtonsInset + MenuPos;
			var buttons = new[] { AerialButton, InterestPointsButton, GroundPlaneButton, AutomaticButton };

			foreach(var b in buttons) {
				var navButton = new GameObject("GUI Nav Mode Button").AddComponent<GUITexture>();

				navButton.transform.PrepareForGUI(2f);
				navButton.PrepareForAlignment(b.Normal, GUITextureExtension.EAlignment.TopLeft, cursor, buttonSize);

				cursor.y += buttonSize.y + ButtonsSpacing;

				// ButtonTextures is a class, so the array holds the same instances as the public
				// fields and this assignment reaches AerialButton and the others.
				b.Texture = navButton;
			}

			_modeBG = new GameObject("GUI Control Mode BG").AddComponent<GUITexture>();
			_modeBG.transform.PrepareForGUI(1f);
			_modeBG.PrepareForAlignment(ModeBackground, GUITextureExtension.EAlignment.TopLeft, ModeMenuPos, ModeBackgroundSize);

			buttonSize = ModeButtonsSize;
			cursor = ModeButtonsInset + ModeMenuPos;
			buttons = new[] {TactileButton, ImmersiveButton};

			foreach(var b in buttons) {
				var controlButton = new GameObject("GUI Control Mode Button").AddComponent<GUITexture>();

				controlButton.transform.PrepareForGUI(2f);
				controlButton.PrepareForAlignment(b.Normal, GUITextureExtension.EAlignment.TopLeft, cursor, buttonSize);

				cursor.y += buttonSize.y + ButtonsSpacing;

				b.Texture = controlButton;
			}
		}
		
		[UsedImplicitly]
		private void Start () {
			_groundPlaneManager = GroundPlaneCamera.GetComponent<GroundPlaneManager>();
			GroundPlaneManager.EventClickedPin += OnGroundPlanePinClicked;

			_navigationManager = GetComponent<NavigationManager>();
			_blueprintsViewer = GetComponent<BlueprintsViewer>();
			_matSwitcher = GetComponent<MatSwitcher>();
			PointAndClickGraph.EventShouldSwitchToAutoMode += OnShouldSwitchToAutoMode;
			PointAndClickMouse.EventWouldLikeToMove += OnWouldLikeToMove;

			// FindObjectsOfTypeAll also returns inactive objects, and indexing [0] throws if no
			// PointAndClickMouse exists at all.
			_mouseControl = Resources.FindObjectsOfTypeAll<PointAndClickMouse>()[0];
			// The gyro controller is added next to the mouse controller at run time, so both sit
			// on the same GameObject and ChangeControlMode toggles them by their enabled flags.
			_gyroControl = _mouseControl.gameObject.AddComponent<PointAndClickGyro>();
			
			GroundPlaneCamera.SetActive(false);
			_groundPlaneModeEnabled = false;
			
			// _currentControlMode starts at its default value Touch (0), so this call returns at
			// the early check and enables or disables neither controller.
			ChangeControlMode(EControlMode.Touch);
		}

		[UsedImplicitly]
		private void OnDestroy() {
			PointAndClickMouse.EventWouldLikeToMove -= OnWouldLikeToMove;
			PointAndClickGraph.EventShouldSwitchToAutoMode -= OnShouldSwitchToAutoMode;

			GroundPlaneManager.EventClickedPin -= OnGroundPlanePinClicked;
		}

		[UsedImplicitly]
		private void Update() {
			// These flags are reassigned every frame, so a value set elsewhere lasts only until
			// the next Update.
			_navigationManager.MustDisableMouse = false;
			_navigationManager.MustDisableAutoAnimations = _blueprintsViewer.IsShowingBlueprint || _matSwitcher.IsShowingAtlas;

			_groundPlaneManager.MustDisableMouse = false;
			_groundPlaneManager.Enabled = _groundPlaneModeEnabled;

			AerialButton.Texture.texture = !_groundPlaneModeEnabled && _navigationManager.CurrentNavigationMode == NavigationManager.ENavigationMode.Aerial ? AerialButton.Active : AerialButton.Normal;
			InterestPointsButton.Texture.texture = !_groundPlaneModeEnabled && _navigationManager.CurrentNavigationMode == NavigationManager.ENavigationMode.PointAndClick ? InterestPointsButton.Active : InterestPointsButton.Normal;
			// The ground-plane button lights only when ground mode is on and navigation is None,
			// the state that the ground-plane press sets together.
			GroundPlaneButton.Texture.texture = _groundPlaneModeEnabled && _navigationManager.CurrentNavigationMode == NavigationManager.ENavigationMode.None ? GroundPlaneButton.Active : GroundPlaneButton.Normal;
			AutomaticButton.Texture.texture = !_groundPlaneModeEnabled && _navigationManager.CurrentNavigationMode == NavigationManager.ENavigationMode.PointAndClickAuto ? AutomaticButton.Active : AutomaticButton.Normal;
			
			// The control-mode panel and both of its buttons are forced to opacity 0 on every
			// frame.
			var modeAlpha = 0f;
			_modeBG.SetOpacity(modeAlpha);
			TactileButton.Texture.SetOpacity(modeAlpha);
			ImmersiveButton.Texture.SetOpacity(modeAlpha);

			TactileButton.Texture.texture = _currentControlMode == EControlMode.Touch ? TactileButton.Active : TactileButton.Normal;
			ImmersiveButton.Texture.texture = _currentControlMode == EControlMode.Gyro ? ImmersiveButton.Active : ImmersiveButton.Normal;
		}

		[UsedImplicitly]
		private void OnGUI() {
			// OnGUI runs several times per frame for different events, so this keeps only the
			// mouse-down event of a left-button press and handles each press once.
			if(Event.current.type != EventType.MouseDown
			   || !Input.GetMouseButtonDown(0)) return;

			// Buttons are tested in this order and only the first hit is acted on.
			if(AerialButton.Texture.HitTest(Input.mousePosition)) {
				_groundPlaneModeEnabled = false;
				GroundPlaneCamera.SetActive(false);
				ChangeControlMode(EControlMode.Touch);
				_navigationManager.SetCurrentNavigationMode(NavigationManager.ENavigationMode.Aerial);
			} else if(InterestPointsButton.Texture.HitTest(Input.mousePosition)) {
				_groundPlaneModeEnabled = false;
				GroundPlaneCamera.SetActive(false);
				ChangeControlMode(EControlMode.Touch);
				_navigationManager.SetCurrentNavigationMode(NavigationManager.ENavigationMode.PointAndClick);
			} else if(GroundPlaneButton.Texture.HitTest(Input.mousePosition)) {
				// Unlike the other navigation buttons, this branch leaves the control mode as it
				// is and switches navigation to None before turning the ground-plane camera on.
				_navigationManager.SetCurrentNavigationMode(NavigationManager.ENavigationMode.None);
				_groundPlaneModeEnabled = true;
				GroundPlaneCamera.SetActive(true);
			} else if(AutomaticButton.Texture.HitTest(Input.mousePosition)) {
				_groundPlaneModeEnabled = false;
				GroundPlaneCamera.SetActive(false);
				ChangeControlMode(EControlMode.Touch);
				_navigationManager.SetCurrentNavigationMode(NavigationManager.ENavigationMode.PointAndClickAuto);
			} else if(TactileButton.Texture.HitTest(Input.mousePosition)) {
				ChangeControlMode(EControlMode.Touch);
			} else if(ImmersiveButton.Texture.HitTest(Input.mousePosition)) {
				ChangeControlMode(EControlMode.Gyro);
			}
		}

		/// <summary>
		/// Enables exactly one of the two controllers and records the mode; asking for the mode
		/// already recorded does nothing.
		/// </summary>
		public void ChangeControlMode(EControlMode mode) {
			if(_currentControlMode == mode) return;
			
			switch(mode) {
				case EControlMode.Touch:
					_gyroControl.enabled = false;
					_mouseControl.enabled = true;
					break;
				case EControlMode.Gyro:
					_mouseControl.enabled = false;
					_gyroControl.enabled = true;
					break;
			}
			
			_currentControlMode = mode;
		}

		/// <summary>
		/// Leaves ground-plane mode, returns to touch control and starts point-and-click
		/// navigation, passing on the pin that was clicked.
		/// </summary>
		private void OnGroundPlanePinClicked(PointAndClickPin pin) {
			_groundPlaneModeEnabled = false;
			GroundPlaneCamera.SetActive(false);
			ChangeControlMode(EControlMode.Touch);
			_navigationManager.SetCurrentNavigationMode(NavigationManager.ENavigationMode.PointAndClick, pin);
		}

		private void OnShouldSwitchToAutoMode() {
			// Switches only from manual point-and-click, and only when the navigation manager
			// lists the automatic mode as enabled.
			if(_navigationManager.CurrentNavigationMode != NavigationManager.ENavigationMode.PointAndClick
			   || !_navigationManager.EnabledNavigationModes().Contains(NavigationManager.ENavigationMode.PointAndClickAuto)) return;
			
			_groundPlaneModeEnabled = false;
			GroundPlaneCamera.SetActive(false);
			ChangeControlMode(EControlMode.Touch);
			_navigationManager.SetCurrentNavigationMode(NavigationManager.ENavigationMode.PointAndClickAuto);
		}

		private void OnWouldLikeToMove() {
			// Reacts only while in automatic mode, handing control back to manual point-and-click
			// when the mouse controller reports a wish to move.
			if(_navigationManager.CurrentNavigationMode != NavigationManager.ENavigationMode.PointAndClickAuto) return;
			
			_groundPlaneModeEnabled = false;
			GroundPlaneCamera.SetActive(false);
			ChangeControlMode(EControlMode.Touch);
			_navigationManager.SetCurrentNavigationMode(NavigationManager.ENavigationMode.PointAndClick);
		}

		/// <summary>
		/// Gives other code the same path as clicking a ground-plane pin.
		/// </summary>
		public void ForcePointAndClickMode(PointAndClickPin pin) {
			OnGroundPlanePinClicked(pin);
		}

	}
}
