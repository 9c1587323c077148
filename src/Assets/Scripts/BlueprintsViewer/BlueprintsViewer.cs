/*
 * Shows a menu of blueprint levels for the current point-and-click pin, and animates the
 * navigation camera between its own view and a target camera's view with the chosen blueprint
 * faded in. Update watches the graph's current pin id and rebuilds the menu from the settings
 * target whose Cameras list holds that id. Left-button presses reach OnGUIMenu, which uses each
 * button texture's name ("normal" or "active") as its state and calls ShowBlueprint or
 * HideBlueprint. The transition coroutines share the saved camera pose and projection fields,
 * _displayedLevel and _inTransition, which blocks clicks while a travel or cross-fade runs.
 * Navigation mode changes hide any shown blueprint and enable the component only in the two
 * point-and-click modes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Navigation.Scripts;
using Assets.elbeNorToolbox.Plugins.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.BlueprintsViewer
{
	[RequireComponent(typeof(MobileGUI))]
	public class BlueprintsViewer : AGUIProvider
	{
		#region Fields
		
		public float DesignDPI = 240.0f;

		public float ButtonsSpacing = 10.0f;

		public Vector2 MenuPos = new Vector2(20.0f, 20.0f);

		public Vector2 MenuButtonsSize = new Vector2(130.0f, 40.0f);

		public Vector2 MenuButtonsInset = new Vector2(13.0f, 13.0f);

		public float TravellingDuration = 3.0f;

		public float BlueprintFadeDuration = 1.0f;
		
		private MobileGUI			_mobileGui;
		private BlueprintsViewerSettings _sceneSettings;
		private PointAndClickGraph	_pacGraph;
		/// <summary>
		/// Set to 1 in Awake and multiplied into every menu position, size and spacing in
		/// BuildMenu.
		/// </summary>
		private float				_scaleFactor;
		
		/// <summary>
		/// Id of the last pin Update handled; -1 means none, so the next pin seen is treated as
		/// new.
		/// </summary>
		private int					_currentPin;
		private GUITexture			_menuBackground;
		private List<GUITexture>	_menuButtons;
		
		private BlueprintsViewerSettings.ViewTarget _currentTarget;
		private Camera				_camera;
		private bool				_isShowingBluePrint;
		/// <summary>
		/// Camera pose and projection saved by TravellingToOrtho, and restored when the blueprint
		/// is hidden.
		/// </summary>
		private Vector3				_srcPos;
		private Quaternion			_srcRot;
		private Matrix4x4			_srcMat;
		
		private bool				_inTransition;
		/// <summary>
		/// Child index under the target's BlueprintsHolder of the blueprint now faded in; read by
		/// FadeOutBlueprint and CrossFadeBlueprints.
		/// </summary>
		private int					_displayedLevel;
		
		/// <summary>
		/// Pose of the current pin's own camera, used instead of _srcPos/_srcRot when returning in
		/// auto mode.
		/// </summary>
		private Vector3				_autoSrcPos;
		private Quaternion			_autoSrcRot;

		/// <summary>
		/// Raised once the camera is back at its saved pose, from both TravellingToPerspective and
		/// HideBlueprintExpress.
		/// </summary>
		internal static event Action EventBlueprintClosed;

		#endregion
		
		#region Properties
		
		internal bool IsShowingBlueprint
		{
			get { return _isShowingBluePrint; }
		}
		
		#endregion


		#region GUIProvider Overrides

		public override bool IsMouseOnGUI ()
		{
			// True only while a menu exists and the pointer is over its background texture.
			return _menuBackground != null && _menuBackground.HitTest(Input.mousePosition);
		}
		
		#endregion


		#region Event Handling

		[UsedImplicitly]
		private void Awake()
		{
			_mobileGui = GetComponent<MobileGUI>();
			_camera = FindObjectOfType<PointAndClickGraph>().Camera;
			
			_sceneSettings = FindObjectOfType<BlueprintsViewerSettings>();
			if (null == _sceneSettings)
			{
				Debug.LogError("[BluePrintsViewer] No BluePrintsViewerSettings found in scene !");
				enabled = false;
				return;
			}
			// The white mask stays hidden until FadeInBlueprint enables it.
			_sceneSettings.WhiteMask.enabled = false;
			
			// Every target's blueprints start hidden; BuildMenu activates only the current
			// target's holder.
			foreach (Transform bp in _sceneSettings.Targets.Select(t => t.BlueprintsHolder))
			{
				bp.gameObject.SetActive(false);
			}

			_pacGraph = FindObjectOfType<PointAndClickGraph>();
			if (null == _pacGraph)
			{
				Debug.LogError("[BluePrintsViewer] No PointAndClickGraph found in scene !");
				enabled = false;
				return;
			}
			
			_currentPin		= -1;
			_scaleFactor	= 1.0f;
			_menuButtons	= new List<GUITexture>();
			
			NavigationManager.EventNavigationModeChanged += OnNavigationModeChanged;
			// Applies the current mode at once, so enabled matches the mode from the start and not
			// only after the first change.
			OnNavigationModeChanged(GetComponent<NavigationManager>().CurrentNavigationMode);
		}

		[UsedImplicitly]
		private void OnDestroy()
		{
			NavigationManager.EventNavigationModeChanged -= OnNavigationModeChanged;
		}

		private void OnNavigationModeChanged(NavigationManager.ENavigationMode navigationMode)
		{
			// Entering auto mode travels back with animation to the pin camera's pose; any other
			// mode change snaps back at once.
			if (_isShowingBluePrint && navigationMode == NavigationManager.ENavigationMode.PointAndClickAuto)
				HideBlueprint(toAuto: true);
			else if (_isShowingBluePrint)
			{
				// If the pin changed while the blueprint was shown, the camera's present pose
				// becomes the restore target, so the snap keeps position and rotation and only
				// restores the projection.
				if (_pacGraph.CurrentPin.GetID() != _currentPin)
				{
					_srcPos = _camera.transform.position;
					_srcRot = _camera.transform.rotation;
				}
				HideBlueprintExpress();
			}
			// Disabling triggers OnDisable, which destroys the menu.
			enabled = navigationMode == NavigationManager.ENavigationMode.PointAndClick || navigationMode == NavigationManager.ENavigationMode.PointAndClickAuto;
		}

		[UsedImplicitly]
		private void OnDisable()
		{
			DestroyMenu();
			// Reset so that, when re-enabled on the same pin, Update still rebuilds the menu.
			_currentPin = -1;
		}
		
		[UsedImplicitly]
		private void Update()
		{
			if (_pacGraph.CurrentPin == null)
			{
				DestroyMenu();
				return;
			}
			
			int currentPin = _pacGraph.CurrentPin.GetID();
			// The menu is rebuilt only when the pin id changes, not every frame.
			if (currentPin == _currentPin)
			{
				return;
			}
			_currentPin = currentPin;
			DestroyMenu();
			
			// The first target whose Cameras contains the pin id; if none matches, no menu is
			// shown for this pin.
			_currentTarget = _sceneSettings.Targets.FirstOrDefault(target => target.Cameras.Contains(currentPin));
			if (_currentTarget != null)
			{
				BuildMenu();
			}
		}
		
		[UsedImplicitly]
		private void OnGUI()
		{
			// OnGUI runs for several events per frame; requiring both a MouseDown event and a
			// left-button press limits handling to one left click.
			if (Event.current.type != EventType.MouseDown || !Input.GetMouseButtonDown(0))
				return;
			OnGUIMenu();
		}

		#endregion
		

		#region GUI Menu

		private void BuildMenu()
		{
			_currentTarget.BlueprintsHolder.gameObject.SetActive(true);
			
			_menuBackground = new GameObject("GUI Switch Menu BG").AddComponent<GUITexture>();
			_menuBackground.transform.PrepareForGUI(1.0f);
			{
				// The background is chosen by level count, e.g. a target with 3 levels loads
				// "Menu/bg3".
				Texture2D bg = Resources.Load<Texture2D>(string.Format("Menu/bg{0}", _currentTarget.AvailableLevels.Length));
				_menuBackground.PrepareForAlignment(bg, GUITextureExtension.EAlignment.TopRight,
				                                   MenuPos * _scaleFactor, bg.GetSize() * _scaleFactor);
			}
			
			Vector2 buttonsSize		= MenuButtonsSize * _scaleFactor;
			// Buttons stack downward from the menu corner plus inset; with the defaults and scale
			// 1 their y offsets are 33, 83, 133 (each step is 40 height plus 10 spacing).
			Vector2 buttonsPosition	= (MenuPos + MenuButtonsInset) * _scaleFactor;
			foreach (int blueprintId in _currentTarget.AvailableLevels)
			{
				GUITexture button = new GameObject("GUI Switch Menu button").AddComponent<GUITexture>();
				button.transform.PrepareForGUI(2.0f);
				{
					// The texture name "level{id}-normal" is later parsed by OnGUIMenu to recover
					// the level and the button state.
					Texture2D buttonT = Resources.Load<Texture2D>(string.Format("Menu/level{0}-normal", blueprintId));
					button.PrepareForAlignment(buttonT, GUITextureExtension.EAlignment.TopRight,
					                           buttonsPosition, buttonsSize);
					buttonsPosition.y += buttonsSize.y + (ButtonsSpacing * _scaleFactor);
				}
				
				this._menuButtons.Add(button);
			}
			
			Resources.UnloadUnusedAssets();
		}
		
		private void DestroyMenu()
		{
			if (this._menuBackground != null)
			{
				Destroy(this._menuBackground.gameObject);
				this._menuBackground = null;
			}
			foreach (GUITexture button in this._menuButtons)
			{
				Destroy(button.gameObject);
			}
			this._menuButtons.Clear();
			
			// Also hides the blueprints and clears the target, so no fade coroutine or menu click
			// refers to a stale target.
			if (_currentTarget != null)
			{
				_currentTarget.BlueprintsHolder.gameObject.SetActive(false);
			}
			_currentTarget = null;
			
			Resources.UnloadUnusedAssets();
		}

		private void OnGUIMenu()
		{
			// Clicks are ignored while a travel or cross-fade is running.
			if (this._inTransition)
			{
				return;
			}
			
			GUITexture hoveredButton = _menuButtons.FirstOrDefault(b => b.HitTest(Input.mousePosition));
			if (hoveredButton == null)
			{
				return;
			}
			
			// A "normal" texture means this level is not shown yet, so show it; otherwise the
			// button is active and the click hides the blueprint.
			if (hoveredButton.texture.name.Contains("normal"))
			{
				// Takes the last character before the first '-', e.g. "level2-normal" gives
				// "level2", then '2', then 2; only one digit is read.
				int targetLevel = int.Parse(hoveredButton.texture.name.Split('-')[0].Last().ToString(CultureInfo.InvariantCulture));
				hoveredButton.texture = Resources.Load<Texture2D>(string.Format("Menu/level{0}-active", targetLevel));
				ShowBlueprint(targetLevel);
			}
			else
			{
				HideBlueprint();
			}
			
			Resources.UnloadUnusedAssets();
		}

		#endregion


		#region Animated Transitions

		private void ShowBlueprint(int targetLevel)
		{
			// Called with a level, HideBlueprint only returns the previously active button to
			// normal and starts no travel; the camera moves only when no blueprint is shown yet.
			HideBlueprint(targetLevel);
			StartCoroutine(_isShowingBluePrint ? CrossFadeBlueprints(targetLevel) : TravellingToOrtho(targetLevel));
		}
		
		public void HideBlueprint(int? targetLevel = null, bool toAuto = false)
		{
			// With no level, an active button must exist because First is used; with a level, the
			// active button is the one whose name lacks that level number.
			GUITexture toBeNormalButton = targetLevel == null
				? _menuButtons.First(b => b.texture.name.Contains("active"))
				: _menuButtons.FirstOrDefault(b => b.texture.name.Contains("active") && !b.texture.name.Contains(targetLevel.ToString()));
			if (toBeNormalButton != null)
			{
				// Swaps "active" for "normal" in the texture name, e.g. "level1-active" reloads
				// "Menu/level1-normal".
				toBeNormalButton.texture = Resources.Load<Texture2D>(string.Format("Menu/{0}", toBeNormalButton.texture.name.Replace("active", "normal")));
			}
			Resources.UnloadUnusedAssets();
			
			// Only a full hide travels the camera back.
			if (targetLevel == null)
			{
				StartCoroutine(TravellingToPerspective(toAuto));
			}
		}
		
		public void HideBlueprintExpress()
		{
			// Stops any running travel or fade before the camera is snapped to its saved pose and
			// projection.
			StopAllCoroutines();
			
			_camera.transform.position	= _srcPos;
			_camera.transform.rotation	= _srcRot;
			_camera.projectionMatrix	= _srcMat;
			
			if (EventBlueprintClosed != null)
				EventBlueprintClosed();
			
			// Started after StopAllCoroutines so it is not cancelled; in express mode it sets the
			// alphas to zero at once.
			StartCoroutine(FadeOutBlueprint(true));
			
			_isShowingBluePrint				= false;
			_camera.GetComponent<PointAndClickMouse>().enabled	= true;
			
			_inTransition					= false;
		}
		
		private IEnumerator TravellingToOrtho(int targetLevel)
		{
			// TouchMode set and pins and mouse navigation turned off before the camera moves.
			this._mobileGui.ChangeControlMode(MobileGUI.EControlMode.Touch);
			this._isShowingBluePrint = true;
			this._inTransition = true;
			PointAndClickGraph.ShowPins = false;
			
			this._camera.GetComponent<PointAndClickMouse>().enabled	= false;
			// Saved before any movement; these are the poses TravellingToPerspective and
			// HideBlueprintExpress return to.
			this._srcPos = this._camera.transform.position;
			this._autoSrcPos = this._pacGraph.CurrentPin.camera.transform.position;
			this._srcRot = this._camera.transform.rotation;
			this._autoSrcRot = this._pacGraph.CurrentPin.camera.transform.rotation;
			this._srcMat = this._camera.projectionMatrix;
			
			Vector3 dstPos		= this._currentTarget.TargetCamera.transform.position;
			Quaternion dstRot	= this._currentTarget.TargetCamera.transform.rotation;
			Matrix4x4 dstMat	= this._currentTarget.TargetCamera.projectionMatrix;
			
			// The curve's time axis spans 0 to TravellingDuration, so Evaluate takes elapsed
			// seconds and returns an eased 0-to-1 factor.
			AnimationCurve ease = AnimationCurve.EaseInOut(0.0f, 0.0f, this.TravellingDuration, 1.0f);
			for (float t = 0.0f; t <= this.TravellingDuration; t += Time.deltaTime)
			{
				float eval = ease.Evaluate(t);
				this._camera.transform.position = Vector3.Lerp(this._srcPos, dstPos, eval);
				this._camera.transform.rotation = Quaternion.Lerp(this._srcRot, dstRot, eval);
				this._camera.projectionMatrix = Matrix4x4Extension.Lerp(this._srcMat, dstMat, eval);
				yield return new WaitForEndOfFrame();
			}
			// The loop can stop short of the full duration, so the exact destination is set
			// afterwards.
			this._camera.transform.position = dstPos;
			this._camera.transform.rotation = dstRot;
			this._camera.projectionMatrix = dstMat;
			
			// The fade-in begins only after the camera arrives, and _inTransition is cleared while
			// it is still running.
			StartCoroutine(FadeInBlueprint(targetLevel));
			
			this._inTransition = false;
		}
		
		private IEnumerator TravellingToPerspective(bool toAuto)
		{
			this._inTransition = true;
			
			// The blueprint fades out fully, waited for by its duration, before the camera starts
			// moving.
			StartCoroutine(FadeOutBlueprint());
			yield return new WaitForSeconds(this.BlueprintFadeDuration);
			
			Vector3 srcPos		= this._camera.transform.position;
			Quaternion srcRot	= this._camera.transform.rotation;
			Matrix4x4 srcMat	= this._camera.projectionMatrix;
			AnimationCurve ease = AnimationCurve.EaseInOut(0.0f, 0.0f, this.TravellingDuration, 1.0f);
			for (float t = 0.0f; t <= this.TravellingDuration; t += Time.deltaTime)
			{
				float eval = ease.Evaluate(t);
				this._camera.transform.position = Vector3.Lerp(srcPos, toAuto ? this._autoSrcPos : this._srcPos, eval);
				this._camera.transform.rotation = Quaternion.Lerp(srcRot, toAuto ? this._autoSrcRot : this._srcRot, eval);
				// The projection always returns to the saved one, whichever pose is the target.
				this._camera.projectionMatrix = Matrix4x4Extension.Lerp(srcMat, this._srcMat, eval);
				yield return new WaitForEndOfFrame();
			}
			this._camera.transform.position = toAuto ? this._autoSrcPos : this._srcPos;
			this._camera.transform.rotation = toAuto ? this._autoSrcRot : this._srcRot;
			this._camera.projectionMatrix = this._srcMat;
			
			if (EventBlueprintClosed != null)
				EventBlueprintClosed();
			
			this._isShowingBluePrint = false;
			this._camera.GetComponent<PointAndClickMouse>().enabled	= true;
			// Pins are shown again only when not returning to auto mode.
			if (!toAuto)
			{
				PointAndClickGraph.ShowPins = true;
			}
			
			this._inTransition = false;
		}
		
		private IEnumerator FadeInBlueprint(int targetLevel)
		{
			this._sceneSettings.WhiteMask.enabled = true;
			Material wmMat		= this._sceneSettings.WhiteMask.material;
			Color wmSrcColor	= wmMat.color;
			Color wmDstColor	= wmMat.color;
			// The mask goes to half alpha and the blueprint to full alpha, both linearly over
			// BlueprintFadeDuration.
			wmDstColor.a		= 0.5f;
			
			// targetLevel is used directly as the child index in the target's BlueprintsHolder.
			Material bpMat		= this._currentTarget.BlueprintsHolder.GetChild(targetLevel).GetComponent<MeshRenderer>().material;
			Color bpSrcColor	= bpMat.color;
			Color bpDstColor	= bpMat.color;
			bpDstColor.a		= 1.0f;
			
			for (float t = 0.0f; t <= this.BlueprintFadeDuration; t += Time.deltaTime)
			{
				wmMat.color	= Color.Lerp(wmSrcColor, wmDstColor, t / this.BlueprintFadeDuration);
				bpMat.color	= Color.Lerp(bpSrcColor, bpDstColor, t / this.BlueprintFadeDuration);
				yield return new WaitForEndOfFrame();
			}
			wmMat.color	= wmDstColor;
			bpMat.color	= bpDstColor;
			
			// Recorded so the later fade-out or cross-fade acts on this child.
			this._displayedLevel = targetLevel;
		}
		
		private IEnumerator FadeOutBlueprint(bool express = false)
		{
			Material wmMat		= this._sceneSettings.WhiteMask.material;
			Color wmSrcColor	= wmMat.color;
			Color wmDstColor	= wmMat.color;
			wmDstColor.a		= 0.0f;
			
			Material bpMat		= this._currentTarget.BlueprintsHolder.GetChild(this._displayedLevel).GetComponent<MeshRenderer>().material;
			Color bpSrcColor	= bpMat.color;
			Color bpDstColor	= bpMat.color;
			bpDstColor.a		= 0.0f;
			
			// In express mode the loop body never runs, so the colours jump straight to their
			// final values.
			for (float t = 0.0f; !express && t <= this.BlueprintFadeDuration; t += Time.deltaTime)
			{
				wmMat.color	= Color.Lerp(wmSrcColor, wmDstColor, t / this.BlueprintFadeDuration);
				bpMat.color	= Color.Lerp(bpSrcColor, bpDstColor, t / this.BlueprintFadeDuration);
				yield return new WaitForEndOfFrame();
			}
			wmMat.color	= wmDstColor;
			bpMat.color	= bpDstColor;
			
			// The mask is disabled only after its alpha reaches zero.
			this._sceneSettings.WhiteMask.enabled = false;
		}
		
		private IEnumerator CrossFadeBlueprints(int targetLevel)
		{
			_inTransition = true;
			
			// The old level fades to zero alpha while the new one rises to full; the white mask is
			// left as it is.
			Material oldBpMat		= this._currentTarget.BlueprintsHolder.GetChild(this._displayedLevel).GetComponent<MeshRenderer>().material;
			Color oldBpSrcColor		= oldBpMat.color;
			Color oldBpDstColor		= oldBpMat.color;
			oldBpDstColor.a			= 0.0f;
			
			Material newBpMat		= this._currentTarget.BlueprintsHolder.GetChild(targetLevel).GetComponent<MeshRenderer>().material;
			Color newBpSrcColor		= newBpMat.color;
			Color newBpDstColor		= newBpMat.color;
			newBpDstColor.a			= 1.0f;
			
			for (float t = 0.0f; t <= this.BlueprintFadeDuration; t += Time.deltaTime)
			{
				oldBpMat.color	= Color.Lerp(oldBpSrcColor, oldBpDstColor, t / this.BlueprintFadeDuration);
				newBpMat.color	= Color.Lerp(newBpSrcColor, newBpDstColor, t / this.BlueprintFadeDuration);
				yield return new WaitForEndOfFrame();
			}
			oldBpMat.color	= oldBpDstColor;
			newBpMat.color	= newBpDstColor;
			
			this._displayedLevel = targetLevel;
			
			this._inTransition = false;
		}

		#endregion
	}
}
