// Stands in for the Unity engine (UnityEngine), which does not run here: application, screen, time, log, URL
// escaping and the Resources folder, as the project's scripts call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		internal static RuntimePlatform currentPlatform = RuntimePlatform.LinuxPlayer;
		internal static string dataPath = string.Empty;

		public static RuntimePlatform platform { get { return currentPlatform; } }
		public static string persistentDataPath { get { return dataPath; } }

		public static void OpenURL(string url)
		{
			// Only prints the URL here; Unity opens it in the system's browser or handler.
			Host.Print("url opened: " + url);
		}

		public static void Quit()
		{
			// Only prints here; Unity closes the running player.
			Host.Print("quit");
		}

		/// <summary>The level loads at the end of the frame.</summary>
		public static void LoadLevel(string name)
		{
			Host.pendingLevel = name;
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		internal static int screenWidth = 1024, screenHeight = 768;
		internal static bool isFullScreen;
		internal static Resolution[] displayModes = new Resolution[0];

		public static int width { get { return screenWidth; } }
		public static int height { get { return screenHeight; } }
		public static Resolution[] resolutions { get { return displayModes; } }

		public static bool fullScreen
		{
			get { return isFullScreen; }
			set
			{
				isFullScreen = value;
				Host.Print("fullscreen " + (value ? "on" : "off"));
			}
		}
	}

	/// <summary>A fixed step of 0.02 seconds a frame.</summary>
	public static class Time
	{
		internal const float Step = 0.02f;
		internal static int frameCount, levelFrame;

		public static float deltaTime { get { return Step; } }
		public static float time { get { return frameCount * Step; } }
		public static float timeSinceLevelLoad { get { return (frameCount - levelFrame) * Step; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print("log: " + message); }
		public static void LogWarning(object message) { Host.Print("warning: " + message); }
		public static void LogError(object message) { Host.Print("error: " + message); }
	}

	public class WWW
	{
		/// <summary>Form encoding: a space gives '+'.</summary>
		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}
	}

	/// <summary>Assets/Resources as the build copies it beside the program: a PNG gives a Texture2D, a .mat a Material.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

		internal static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"); }
		}

		public static T Load<T>(string path) where T : Object
		{
			string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
				? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").FirstOrDefault()
				: null;
			return file == null ? null : LoadFile(file) as T;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = Path.Combine(Root, path.Trim('/'));
			return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).Select(LoadFile).OfType<T>().ToArray() : new T[0];
		}

		static Object LoadFile(string file)
		{
			Object asset;
			if (!Loaded.TryGetValue(file, out asset))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
				{
					byte[] header = File.ReadAllBytes(file);
					// Only the width and height are read from the PNG header and no pixels are
					// loaded, unlike Unity, which loads the imported image.
					asset = new Texture2D(BigEndian(header, 16), BigEndian(header, 20)) { name = name };
				}
				else if (file.EndsWith(".mat", StringComparison.OrdinalIgnoreCase))
				{
					// The file's contents are ignored and the material gets only its name, while
					// Unity loads its saved properties and shader.
					asset = new Material((Shader)null) { name = name };
				}
				Loaded[file] = asset;
			}
			return asset;
		}

		static int BigEndian(byte[] bytes, int offset)
		{
			return bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];
		}

		/// <summary>Every object of that type, inactive ones and assets too.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Host.Components(false).OfType<T>().ToArray();
		}

		/// <summary>
		/// Does nothing here, while Unity unloads assets that nothing references.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}

		internal static void Reset()
		{
			Loaded.Clear();
		}
	}
}
