// Stands in for the Unity engine (UnityEngine), which does not run here: the host's side of the engine. It runs
// the frames as Unity does, takes the input, presses IMGUI controls, loads levels by name and writes the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Drives the stubbed engine for tests. It keeps the scene's objects, prefab assets, coroutines
	/// and pending destroys in static lists that Reset empties, and it builds levels from
	/// registered actions. Frame runs one frame in a fixed order: input copied from the public
	/// fields, Start for awoken behaviours, FixedUpdate, Update, coroutines, destroys,
	/// OnRenderImage, the OnGUI passes, end-of-frame coroutines, destroys again, then any pending
	/// level. Unlike Unity, which calls FixedUpdate zero or more times per frame by the fixed
	/// timestep, this calls it exactly once per frame. WriteScreen prints the enabled cameras, the
	/// visible GUI textures, the controls of the last Repaint, the renderers and the image-effect
	/// floats to Out.
	/// </summary>
	public static class Host
	{
		/// <summary>Where the screen and the engine's events (logs, URLs opened, quit, levels, fullscreen) go.</summary>
		public static TextWriter Out = Console.Out;

		/// <summary>The input of the next frames: mouse in pixels from the bottom left, held button and keys, scroll.</summary>
		public static Vector3 MousePosition;
		public static bool MouseButton;
		public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
		public static float ScrollWheel;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<GameObject> Assets = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> PendingDestroy = new List<Object>();
		static readonly Dictionary<string, Action> Levels = new Dictionary<string, Action>();
		internal static string pendingLevel;
		static bool _building;

		public static void Reset()
		{
			foreach (GameObject go in objects.ToList())
			{
				DestroyNow(go);
			}
			objects.Clear();
			Assets.Clear();
			coroutines.Clear();
			PendingDestroy.Clear();
			Levels.Clear();
			pendingLevel = null;
			Time.frameCount = Time.levelFrame = 0;
			Input.Reset();
			MousePosition = Vector3.zero;
			MouseButton = false;
			Keys.Clear();
			ScrollWheel = 0f;
			Resources.Reset();
			GUI.skin = null;
			GUIState.lastRepaint = new List<GUIState.Control>();
			GUIState.press = null;
			GUIState.slider = null;
			SetPlatform(RuntimePlatform.LinuxPlayer);
			SetScreen(1024, 768, false);
		}

		public static void SetPlatform(RuntimePlatform platform)
		{
			Application.currentPlatform = platform;
		}

		public static void SetDataPath(string path)
		{
			Application.dataPath = path;
		}

		/// <summary>The display; fullscreen, it is also the largest of Screen.resolutions.</summary>
		public static void SetScreen(int width, int height, bool fullScreen)
		{
			Screen.screenWidth = width;
			Screen.screenHeight = height;
			Screen.isFullScreen = fullScreen;
			Screen.displayModes = fullScreen ? new[] { new Resolution { width = 1024, height = 768 }, new Resolution { width = width, height = height } } : new Resolution[0];
		}

		public static void AddLevel(string name, Action build)
		{
			Levels[name] = build;
		}

		/// <summary>Builds a level as Unity loads it: every field set first, then Awake and OnEnable in order.</summary>
		public static void LoadLevel(string name)
		{
			Action build;
			if (!Levels.TryGetValue(name, out build))
			{
				Print("error: Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in objects.Where(o => !o.persistent && o.transform.parent == null).ToList())
			{
				DestroyNow(go);
			}
			coroutines.RemoveAll(c => c.done);
			Time.levelFrame = Time.frameCount;
			int first = objects.Count;
			_building = true;
			try
			{
				build();
			}
			finally
			{
				_building = false;
			}
			foreach (GameObject go in objects.Skip(first).ToList())
			{
				Introduce(go);
			}
			ProcessDestroys();
			Print("level loaded: " + name);
		}

		/// <summary>Takes an object out of the scene, as a prefab asset that Instantiate copies.</summary>
		public static void MakeAsset(GameObject go)
		{
			objects.Remove(go);
			go.inScene = false;
			Assets.Add(go);
		}

		/// <summary>Presses, in the next frame, the K-th IMGUI control (button, toggle, grid cell) with that text.</summary>
		public static void Press(string text, int index)
		{
			GUIState.press = Tuple.Create(text, index);
		}

		/// <summary>Sets, in the next frame, the slider drawn after the label of that text.</summary>
		public static void SetSlider(string label, float value)
		{
			GUIState.slider = Tuple.Create(label, value);
		}

		public static void SetGyro(Quaternion attitude)
		{
			Input.gyro.attitude = attitude;
		}

		public static void Frame()
		{
			Time.frameCount++;
			Input.mouse = MousePosition;
			Input.button = MouseButton;
			Input.keys = new HashSet<KeyCode>(Keys);
			Input.scroll = ScrollWheel;

			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.awoken && !b.started && IsRunning(b))
				{
					b.started = true;
					var routine = Messages.Send(b, "Start") as IEnumerator;
					if (routine != null)
					{
						StartCoroutine(b, routine, null);
					}
				}
			}
			Broadcast("FixedUpdate");
			Broadcast("Update");
			RunCoroutines(false);
			ProcessDestroys();
			Render();
			RunGUI();
			RunCoroutines(true);
			ProcessDestroys();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}

			Input.previousMouse = Input.mouse;
			Input.previousButton = Input.button;
			Input.previousKeys = Input.keys;
			ScrollWheel = 0f;
		}

		public static void WriteScreen()
		{
			var cameras = Components(true).OfType<Camera>().Where(c => c.enabled).ToList();
			foreach (Camera c in cameras)
			{
				Vector3 e = c.transform.eulerAngles;
				Print(string.Format(CultureInfo.InvariantCulture, "camera {0} pos {1} rot ({2:0.0}, {3:0.0}, {4:0.0}) fov {5:0.#}",
				                    c.name, c.transform.position, e.x, e.y, e.z, c.fieldOfView));
			}
			foreach (GUITexture t in Components(true).OfType<GUITexture>())
			{
				Rect r = t.screenRect;
				if (t.enabled && t.texture != null && t.color.a > 0f && r.x < Screen.width && r.x + r.width > 0f && r.y < Screen.height && r.y + r.height > 0f)
				{
					Print(string.Format(CultureInfo.InvariantCulture, "texture {0}: {1} {2}{3}", t.name, t.texture.name, r,
					                    t.color.a < 1f ? string.Format(CultureInfo.InvariantCulture, " a={0:0.##}", t.color.a) : string.Empty));
				}
			}
			foreach (GUIState.Control control in GUIState.lastRepaint)
			{
				Print("gui " + control);
			}
			foreach (Renderer r in Components(true).OfType<Renderer>().Where(r => r.enabled))
			{
				Print("renderer " + r.name + ": " + string.Join(", ", r.shared.Select(m => string.Format(CultureInfo.InvariantCulture, "{0} a={1:0.##}", m.name, m.color.a))));
			}
			foreach (ImageEffectBase effect in cameras.SelectMany(c => c.gameObject.components.OfType<ImageEffectBase>()).Where(e => e.effectMaterial != null))
			{
				Print("effect " + effect.name + " " + effect.GetType().Name + ": " + string.Join(", ",
					effect.effectMaterial.floats.Select(f => string.Format(CultureInfo.InvariantCulture, "{0}={1:0.##}", f.Key, f.Value))));
			}
		}

		internal static void Print(string line)
		{
			Out.WriteLine(line);
		}

		internal static void LogException(Exception e)
		{
			Print(string.Format("exception: {0}: {1} (in {2}.{3})", e.GetType().Name, e.Message,
			                    e.TargetSite == null ? "?" : e.TargetSite.DeclaringType.Name, e.TargetSite == null ? "?" : e.TargetSite.Name));
		}

		internal static void Register(GameObject go)
		{
			go.inScene = true;
			objects.Add(go);
		}

		/// <summary>The components of the scene (of active objects only, or with inactive ones and assets).</summary>
		internal static IEnumerable<Component> Components(bool activeOnly)
		{
			IEnumerable<GameObject> all = activeOnly ? objects.Where(go => go.activeInHierarchy) : objects.Concat(Assets);
			return all.Where(go => !go.destroyed).SelectMany(go => go.components).Where(c => !c.destroyed).ToList();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return Components(true).OfType<MonoBehaviour>();
		}

		static bool IsRunning(Behaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started && IsRunning(b))
				{
					Messages.Send(b, message, args);
				}
			}
		}

		/// <summary>A new component, or a new active object in the scene, gets Awake and OnEnable, but while a level builds.</summary>
		internal static void Introduce(Component component)
		{
			if (!_building && component.go.inScene && component.go.activeInHierarchy)
			{
				Awake(component);
			}
		}

		internal static void Introduce(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components.ToList())
			{
				if (!c.awoken && !c.destroyed && go.activeInHierarchy)
				{
					Awake(c);
				}
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				Introduce(child.gameObject);
			}
		}

		static void Awake(Component c)
		{
			c.awoken = true;
			if (c is MonoBehaviour)
			{
				Messages.Send(c, "Awake");
			}
			EnabledChanged(c as Behaviour);
		}

		/// <summary>Sends OnEnable or OnDisable when the behaviour starts or stops running.</summary>
		internal static void EnabledChanged(Behaviour b)
		{
			if (b == null || !b.awoken || _building)
			{
				return;
			}
			bool running = IsRunning(b);
			if (running != b.enableSent)
			{
				b.enableSent = running;
				if (b is MonoBehaviour)
				{
					Messages.Send(b, running ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (_building)
			{
				return;
			}
			if (active)
			{
				Introduce(go);
				foreach (Behaviour b in go.transform.GetComponentsInChildren<Behaviour>())
				{
					EnabledChanged(b);
				}
				return;
			}
			foreach (Behaviour b in Subtree(go).SelectMany(o => o.components).OfType<Behaviour>())
			{
				EnabledChanged(b);
				foreach (Coroutine c in coroutines.Where(c => c.owner == b))
				{
					c.done = true;
				}
			}
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			return new[] { go }.Concat(go.transform.children.ToList().SelectMany(t => Subtree(t.gameObject)));
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (obj != null)
			{
				PendingDestroy.Add(obj);
			}
		}

		static void ProcessDestroys()
		{
			List<Object> pending = PendingDestroy.ToList();
			PendingDestroy.Clear();
			foreach (Object obj in pending)
			{
				if (obj is GameObject)
				{
					DestroyNow((GameObject)obj);
				}
				else if (obj is Component)
				{
					DestroyNow((Component)obj);
				}
				else
				{
					obj.destroyed = true;
				}
			}
		}

		static void DestroyNow(GameObject go)
		{
			if (go.destroyed)
			{
				return;
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				DestroyNow(child.gameObject);
			}
			foreach (Component c in go.components.Where(c => !(c is Transform)).ToList())
			{
				DestroyNow(c);
			}
			go.destroyed = true;
			go.transform.destroyed = true;
			if (go.transform.parent != null)
			{
				go.transform.parent.children.Remove(go.transform);
			}
			objects.Remove(go);
		}

		static void DestroyNow(Component c)
		{
			if (c.destroyed)
			{
				return;
			}
			var b = c as Behaviour;
			if (b != null && b.enableSent)
			{
				b.enableSent = false;
				if (b is MonoBehaviour)
				{
					Messages.Send(b, "OnDisable");
				}
			}
			if (c is MonoBehaviour && c.awoken)
			{
				Messages.Send(c, "OnDestroy");
			}
			c.destroyed = true;
			foreach (Coroutine co in coroutines.Where(co => co.owner == c))
			{
				co.done = true;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var coroutine = new Coroutine { owner = owner, routine = routine, name = name };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		/// <summary>Runs the coroutine to its next yield, and notes when it goes on.</summary>
		static void Step(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext())
				{
					c.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				c.done = true;
				LogException(e);
				return;
			}
			// Only WaitForSeconds and WaitForEndOfFrame are read here, so any other yielded value
			// waits one frame, a nested Coroutine included, whereas Unity waits for a yielded
			// coroutine to finish.
			var wait = c.routine.Current as WaitForSeconds;
			c.endOfFrame = c.routine.Current is WaitForEndOfFrame;
			c.readyFrame = Time.frameCount + 1;
			c.readyTime = wait == null ? 0f : Time.time + wait.seconds;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done || c.owner.destroyed || c.endOfFrame != endOfFrame)
				{
					continue;
				}
				if (endOfFrame || Time.frameCount >= c.readyFrame && Time.time + 1e-4f >= c.readyTime)
				{
					Step(c);
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Render()
		{
			foreach (Camera camera in Components(true).OfType<Camera>().Where(c => c.enabled))
			{
				foreach (MonoBehaviour b in camera.gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken && IsRunning(b)).ToList())
				{
					// Each frame, the camera's behaviours get two fresh RenderTextures and nothing
					// reads what they write, unlike Unity, which passes the rendered image and
					// shows the destination.
					Messages.Send(b, "OnRenderImage", new RenderTexture(), new RenderTexture());
				}
			}
		}

		/// <summary>OnGUI once for each input event, once for the press that the host asked for, then for Repaint.</summary>
		static void RunGUI()
		{
			var events = new List<Event>();
			var guiMouse = new Vector2(Input.mouse.x, Screen.height - Input.mouse.y);
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
			{
				events.Add(new Event { type = Input.button ? EventType.MouseDown : EventType.MouseUp, mousePosition = guiMouse });
			}
			foreach (KeyCode key in Input.keys.Where(k => !Input.previousKeys.Contains(k)))
			{
				events.Add(new Event { type = EventType.KeyDown, keyCode = key, mousePosition = guiMouse });
			}
			bool pressing = GUIState.press != null || GUIState.slider != null;
			if (pressing)
			{
				events.Add(new Event { type = EventType.MouseUp, mousePosition = guiMouse, press = true });
			}
			// No Layout event is sent, so GUILayout and any code that checks for Layout see only
			// these events; Unity sends a Layout event before each of the others.
			events.Add(new Event { type = EventType.Repaint, mousePosition = guiMouse });

			foreach (Event e in events)
			{
				Event.current = e;
				GUIState.BeginPass();
				foreach (MonoBehaviour b in Behaviours().Where(b => b.awoken && IsRunning(b)))
				{
					Messages.Send(b, "OnGUI");
				}
				if (e.type == EventType.Repaint)
				{
					GUIState.lastRepaint = GUIState.drawn;
				}
			}
			if (pressing)
			{
				if (GUIState.press != null && !GUIState.pressDone)
				{
					Print("no control: " + GUIState.press.Item1);
				}
				if (GUIState.slider != null && !GUIState.sliderDone)
				{
					Print("no slider: " + GUIState.slider.Item1);
				}
				GUIState.press = null;
				GUIState.slider = null;
				GUIState.pressDone = GUIState.sliderDone = false;
			}
		}
	}
}
