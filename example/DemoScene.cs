/*
 * Builds one level of the demo by creating GameObjects and components in a set order and filling
 * their inspector fields in code. The pieces are a ground model with fading materials, an aerial
 * orbit camera, a walking rig, a graph of seven point-and-click pins, a ground plane view,
 * blueprint and material switching settings, and then the navigation manager and its mobile menu.
 * firstLevel adds the custom scheme handler and the permanent escape object, and webPlayer picks
 * which FPS controller is enabled.
 */
using Assets.AndroidOBBDownloader;
using Assets.AppSwitcher.Scripts;
using Assets.CustomSchemeHandler.Scripts;
using Assets.Navigation.Scripts;
using Assets.Scripts.BlueprintsViewer;
using Assets.Scripts.Fullscreen;
using Assets.Scripts.MatSwitcher;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The demo scene, built from the project's classes as Unity loads a level: objects in order, inspector values
	/// set in code, blank textures for the inspector's art. The second level leaves out what the first made permanent.
	/// </summary>
	public static class DemoScene
	{
		public static void Build(bool firstLevel, bool webPlayer)
		{
			// Maquette posée sur le sol
			var model = new GameObject("Model");
			// A 400 by 400 slab one unit thick, whose top face lies at y 0 and which spans -200 to
			// 200 on X and Z.
			var ground = model.AddComponent<BoxCollider>();
			ground.center = new Vector3(0f, -0.5f, 0f);
			ground.size = new Vector3(400f, 1f, 400f);
			var modelRenderer = model.AddComponent<MeshRenderer>();
			modelRenderer.materials = new[] { NewMaterial("Facade", 1f), NewMaterial("Roof", 1f) };
			var fade = model.AddComponent<DistanceFadeObject>();
			// With the stub Renderer, the first read of materials makes this renderer's instances
			// and later reads return the same ones, so the fade component and the renderer share
			// these materials.
			fade.materials = modelRenderer.materials;
			fade.minDistance = 50f;
			fade.maxDistance = 200f;

			// Vue aérienne
			GameObject aerial = CameraObject("AerialCamera", new Vector3(0f, 60f, -100f), Quaternion.LookRotation(new Vector3(0f, -60f, 100f)));
			aerial.AddComponent<ClickMouseOrbit>().Target = model;
			fade.aerialCamera = aerial.GetComponent<Camera>();

			// Hauteur d'homme
			var rig = new GameObject("WalkRig");
			// Hierarchy WalkRig > CamY > WalkCamera, all at the same point; both controllers get
			// CamY and the walk camera.
			rig.transform.position = new Vector3(0f, 5f, -40f);
			var camY = new GameObject("CamY");
			camY.transform.parent = rig.transform;
			camY.transform.localPosition = Vector3.zero;
			GameObject walkCamera = CameraObject("WalkCamera", Vector3.zero, Quaternion.identity);
			walkCamera.transform.parent = camY.transform;
			walkCamera.transform.localPosition = Vector3.zero;
			var fps = rig.AddComponent<FPSCtrl>();
			fps.Cam = walkCamera.GetComponent<Camera>();
			fps.CamObjY = camY;
			// Exactly one of the two controllers is enabled, chosen by webPlayer.
			fps.enabled = !webPlayer;
			var web = rig.AddComponent<FPSCtrlWebPlayer>();
			web.cam = walkCamera.GetComponent<Camera>();
			web.camObjY = camY;
			web.enabled = webPlayer;

			// Points d'intérêt
			GameObject pointAndClick = CameraObject("PointAndClickCamera", Vector3.zero, Quaternion.identity);
			var graph = new GameObject("PointAndClickGraph").AddComponent<PointAndClickGraph>();
			// Set before any pin exists: PointAndClickPin.Awake reads its parent's graph and
			// instantiates NavigationPinPrefab, and Unity runs Awake as soon as the component is
			// added.
			graph.NavigationPinPrefab = Prefab("pin", 32);
			graph.Camera = pointAndClick.GetComponent<Camera>();
			// Seven pins, named NavPin #01 to #07, each with its position and a yaw in degrees
			// about Y.
			var pins = new[]
			{
				Pin(graph, 1, new Vector3(0f, 2f, -30f), 0f),
				Pin(graph, 2, new Vector3(10f, 6f, -10f), -30f),
				Pin(graph, 3, new Vector3(-10f, 2f, -10f), 60f),
				Pin(graph, 4, new Vector3(10f, 2f, 10f), -150f),
				Pin(graph, 5, new Vector3(-10f, 2f, 10f), 150f),
				Pin(graph, 6, new Vector3(5f, 2f, 20f), 180f),
				Pin(graph, 7, new Vector3(-5f, 2f, 5f), 180f)
			};
			pins[0].IsFirst = true;
			// Among pins 1 to 5, every link also exists in reverse. Pins 6 and 7 are reached only
			// from pin 1 and link nowhere, so they act only through their click handlers below.
			graph.AddLink(pins[0], pins[1], true);
			graph.AddLink(pins[0], pins[2]);
			graph.AddLink(pins[0], pins[5]);
			graph.AddLink(pins[0], pins[6]);
			graph.AddLink(pins[1], pins[0]);
			graph.AddLink(pins[1], pins[2]);
			graph.AddLink(pins[1], pins[3]);
			graph.AddLink(pins[2], pins[0]);
			graph.AddLink(pins[2], pins[1]);
			graph.AddLink(pins[2], pins[4]);
			graph.AddLink(pins[3], pins[1]);
			graph.AddLink(pins[3], pins[4]);
			graph.AddLink(pins[4], pins[2]);
			graph.AddLink(pins[4], pins[3]);
			// Pin 6 loads level T2: SceneSwitcherPin subscribes to the pin's EventClicked, and a
			// pin with a subscriber runs it instead of SetDestination.
			var sceneSwitcher = pins[5].gameObject.AddComponent<SceneSwitcherPin>();
			sceneSwitcher.TargetSceneName = "T2";
			sceneSwitcher.LoadingScreen = NewTexture("loading", 1024, 768);
			var appSwitcher = pins[6].gameObject.AddComponent<AppSwitcherPin>();
			appSwitcher.PinPrefab = Prefab("app-pin", 32);
			appSwitcher.TargetApp = "TARGET";

			// Plan de masse
			var groundPlane = new GameObject("GroundPlaneCamera");
			groundPlane.transform.position = new Vector3(0f, 100f, 0f);
			// Euler X 90 turns the forward axis down, so this view looks straight down from height
			// 100.
			groundPlane.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			var groundPlaneManager = groundPlane.AddComponent<GroundPlaneManager>();
			groundPlaneManager.PinVisual = Prefab("ground-pin", 24);
			groundPlaneManager.SceneSwitchVisual = Prefab("scene-pin", 24);
			// Six links for pins 1 to 6; pin 7 is left out.
			groundPlaneManager.LinkedPins = new GroundPlaneManager.GroundPlanePinLink[6];
			for (int i = 0; i < 6; i++)
			{
				groundPlaneManager.LinkedPins[i] = new GroundPlaneManager.GroundPlanePinLink { LinkedPin = pins[i] };
			}
			var groundPlaneMouse = groundPlane.AddComponent<Assets.Scripts.GroundPlaneMouse>();
			// Mouse bounds of -50 to 50 on X and Z.
			groundPlaneMouse.XMin = groundPlaneMouse.ZMin = -50f;
			groundPlaneMouse.XMax = groundPlaneMouse.ZMax = 50f;

			// Plans : un masque blanc, une cible au point 2
			var whiteMask = new GameObject("WhiteMask").AddComponent<MeshRenderer>();
			whiteMask.materials = new[] { NewMaterial("White", 0f) };
			GameObject blueprintCamera = new GameObject("BlueprintCamera");
			blueprintCamera.transform.position = new Vector3(10f, 40f, 0f);
			blueprintCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			// Above (10, 0, 0) looking down, with its Camera created disabled.
			blueprintCamera.AddComponent<Camera>().enabled = false;
			var holder = new GameObject("Blueprints");
			for (int level = 0; level < 2; level++)
			{
				var blueprint = new GameObject("Level" + level);
				blueprint.transform.parent = holder.transform;
				blueprint.AddComponent<MeshRenderer>().materials = new[] { NewMaterial("Blueprint" + level, 0f) };
			}
			var blueprints = new GameObject("BlueprintsViewerSettings").AddComponent<BlueprintsViewerSettings>();
			blueprints.WhiteMask = whiteMask;
			blueprints.Targets = new[]
			{
				new BlueprintsViewerSettings.ViewTarget { TargetCamera = blueprintCamera.GetComponent<Camera>(), Cameras = new[] { 2 }, BlueprintsHolder = holder.transform }
			};

			// Matériaux : un mur au point 3, et son mur synchronisé
			GameObject wall = Wall("Wall");
			GameObject otherWall = Wall("OtherWall");
			var materials = new GameObject("MatSwitcherSettings").AddComponent<MatSwitcherSettings>();
			materials.Targets = new[]
			{
				new MatSwitcherSettings.SwitchTarget
				{
					TargetObject = wall, MaterialID = 0, AvailableMaterials = "Wall", Cameras = new[] { 3 },
					SynchronizedTargets = new[] { new MatSwitcherSettings.SynchronizedTarget { TargetObject = otherWall, MaterialID = 0 } }
				}
			};

			// Navigation, après le graphe
			var navigation = new GameObject("Navigation");
			var manager = navigation.AddComponent<NavigationManager>();
			manager.DefaultConfiguration = new NavigationManager.Settings { PointAndClickModeEnabled = true, AutoPointAndClickModeEnabled = true };
			manager.AerialCamera = aerial;
			// FPSCamera receives the rig, not the camera beneath it.
			manager.FPSCamera = rig;
			manager.PointAndClickCamera = pointAndClick;
			manager.PointAndClickGraph = graph;
			manager.FPSCtrl = fps;
			manager.FPSCtrlWebPlayer = web;
			var mobile = navigation.AddComponent<MobileGUI>();
			// Menu backgrounds are 176 by 275 pixels, and each Buttons pair is 130 by 40.
			mobile.Background = NewTexture("menu-bg", 176, 275);
			mobile.AerialButton = Buttons("aerial");
			mobile.InterestPointsButton = Buttons("interest-points");
			mobile.GroundPlaneButton = Buttons("ground-plane");
			mobile.AutomaticButton = Buttons("automatic");
			mobile.ModeBackground = NewTexture("mode-bg", 176, 275);
			mobile.TactileButton = Buttons("tactile");
			mobile.ImmersiveButton = Buttons("immersive");
			mobile.GroundPlaneCamera = groundPlane;
			// Both viewers go on the Navigation object after their settings objects and the
			// manager exist.
			navigation.AddComponent<BlueprintsViewer>();
			navigation.AddComponent<MatSwitcher>();

			if (firstLevel)
			{
				// AddComponent returns the component, and .gameObject goes back to its object so
				// AppSwitchHandlerExt is added beside it.
				new GameObject("CustomSchemeHandler").AddComponent<CustomSchemeHandler>().gameObject.AddComponent<AppSwitchHandlerExt>();
				// Qualified names are used because Assets.Scripts and Assets.Navigation.Scripts
				// each define an Escape class.
				var escape = new GameObject("Escape").AddComponent<Assets.Scripts.Escape>();
				escape.MakePermanent = true;
				escape.AllowClickExit = true;
			}
			new GameObject("NavigationEscape").AddComponent<Assets.Navigation.Scripts.Escape>().AllowClickExit = true;
			new GameObject("OBBDownloader").AddComponent<OBBDownloader>();
			var scenes = new GameObject("ScenesManager");
			scenes.AddComponent<ScenesManager>().enabled = false;
			scenes.AddComponent<AndroidFullscreen>();
			new GameObject("MacRetinaFullscreen").AddComponent<MacRetinaFullscreen>();
			new GameObject("LinkerSettings").AddComponent<LinkerSettings>();
		}

		/// <summary>
		/// Each camera made here gets gamma and saturation correction; the pin cameras and the
		/// blueprint camera, made elsewhere, do not.
		/// </summary>
		static GameObject CameraObject(string name, Vector3 position, Quaternion rotation)
		{
			var go = new GameObject(name);
			go.transform.position = position;
			go.transform.rotation = rotation;
			go.AddComponent<Camera>();
			go.AddComponent<GammaCorrection>();
			go.AddComponent<SaturationCorrection>();
			return go;
		}

		/// <summary>
		/// The pin component is added last, once the parent is set, since its Awake looks up the
		/// graph on the parent. D2 pads the id, so 7 gives NavPin #07.
		/// </summary>
		static PointAndClickPin Pin(PointAndClickGraph graph, int id, Vector3 position, float yaw)
		{
			var go = new GameObject(string.Format("NavPin #{0:D2}", id));
			go.transform.parent = graph.transform;
			go.transform.position = position;
			go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
			go.AddComponent<Camera>();
			return go.AddComponent<PointAndClickPin>();
		}

		static GameObject Wall(string name)
		{
			var wall = new GameObject(name);
			wall.AddComponent<MeshRenderer>().materials = new[] { Resources.Load<Material>("Materials/Wall-#01") };
			return wall;
		}

		static Material NewMaterial(string name, float alpha)
		{
			return new Material((Shader)null) { name = name, color = new Color(1f, 1f, 1f, alpha) };
		}

		static Texture2D NewTexture(string name, int width, int height)
		{
			return new Texture2D(width, height) { name = name };
		}

		static MobileGUI.ButtonTextures Buttons(string name)
		{
			return new MobileGUI.ButtonTextures { Normal = NewTexture(name + "-normal", 130, 40), Active = NewTexture(name + "-active", 130, 40) };
		}

		/// <summary>A GUI texture prefab: an asset, out of the scene, that the scripts instantiate.</summary>
		static GUITexture Prefab(string name, int size)
		{
			// A size of 32 gives a 32 by 32 texture and an inset of (0, 0, 32, 32);
			// PointAndClickPin instantiates such a prefab for each pin.
			var go = new GameObject(name);
			var texture = go.AddComponent<GUITexture>();
			texture.texture = NewTexture(name, size, size);
			texture.pixelInset = new Rect(0f, 0f, size, size);
			Host.MakeAsset(go);
			return texture;
		}
	}
}
