// Stands in for the Unity engine (UnityEngine), which does not run here: the immediate mode GUI that the project's
// scripts draw. No layout is computed: the host presses a control by its text (a slider by the label drawn just
// before it), and each control drawn at Repaint is kept for the screen.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize;
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin _skin;
		static readonly GUISkin DefaultSkin = new GUISkin();

		/// <summary>Null gives the default skin.</summary>
		public static GUISkin skin
		{
			get { return _skin ?? DefaultSkin; }
			set { _skin = value; }
		}
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }

		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUIState.Draw("label", text, null);
			GUIState.lastLabel = text;
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUIState.Draw("button", text, null);
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			return GUIState.Draw("toggle", text, value ? "[x]" : "[ ]") ? !value : value;
		}

		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			GUIState.drawn.Add(new GUIState.Control("grid", string.Join(" | ", texts.Select((t, i) => i == selected ? "[" + t + "]" : t)), null));
			for (int i = 0; i < texts.Length; i++)
			{
				if (GUIState.Pressed(texts[i]))
				{
					return i;
				}
			}
			return selected;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			string label = GUIState.lastLabel;
			GUIState.drawn.Add(new GUIState.Control("slider", label, value.ToString("0.###", CultureInfo.InvariantCulture)));
			if (GUIState.slider != null && GUIState.slider.Item1 == label && Event.current.press)
			{
				GUIState.sliderDone = true;
				return Mathf.Clamp(GUIState.slider.Item2, leftValue, rightValue);
			}
			return value;
		}

		public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			GUIState.Draw("window", text, null);
			func(id);
			return clientRect;
		}
	}

	/// <summary>The controls of the pass that runs, and the press that the host asked for.</summary>
	static class GUIState
	{
		internal sealed class Control
		{
			internal readonly string kind, text, value;

			internal Control(string kind, string text, string value)
			{
				this.kind = kind;
				this.text = text;
				this.value = value;
			}

			public override string ToString()
			{
				return value == null ? kind + ": " + text : kind + ": " + (kind == "slider" ? text + " = " + value : value + " " + text);
			}
		}

		internal static List<Control> drawn = new List<Control>();
		internal static List<Control> lastRepaint = new List<Control>();
		internal static string lastLabel;
		internal static System.Tuple<string, int> press;
		internal static int pressMatches;
		internal static bool pressDone;
		internal static System.Tuple<string, float> slider;
		internal static bool sliderDone;

		internal static bool Draw(string kind, string text, string value)
		{
			drawn.Add(new Control(kind, text, value));
			return kind != "label" && kind != "window" && Pressed(text);
		}

		/// <summary>True for the K-th control of that text, in the press pass only.</summary>
		internal static bool Pressed(string text)
		{
			if (press == null || pressDone || !Event.current.press || text != press.Item1 || ++pressMatches != press.Item2)
			{
				return false;
			}
			pressDone = true;
			return true;
		}

		internal static void BeginPass()
		{
			drawn = new List<Control>();
			lastLabel = null;
			pressMatches = 0;
		}
	}
}
