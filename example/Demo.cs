/*
 * Turns command-line options and typed lines into input for the simulated Unity host. The
 * constructor resets Host, applies the options, registers two levels built by DemoScene, loads T1
 * and runs one frame, so it has to come before any Execute call. Execute splits a line, and Run
 * turns the command into changes of Host's static input state followed by a set number of
 * Host.Frame calls. Clicks and key presses are cleared again after their frames.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The host's part: sets the platform, the data folder and the display from the options, loads level "T1",
	/// then runs the typed commands (see README), each with the frames it needs.
	/// </summary>
	public class Demo
	{
		readonly TextWriter _out;

		public Demo(string[] args, TextWriter output)
		{
			_out = output;
			Host.Reset();
			Host.Out = output;
			string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "walkthrough");
			bool webPlayer = false;
			// Options that take a value consume the next argument through ++i. When no argument is
			// left, the constructor throws IndexOutOfRangeException.
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--platform":
						Host.SetPlatform((RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i]));
						break;
					case "--data":
						data = args[++i];
						break;
					case "--webplayer":
						webPlayer = true;
						break;
					case "--fullscreen":
						// --fullscreen 1280x720 gives width 1280 and height 720.
						string[] size = args[++i].Split('x');
						Host.SetScreen(int.Parse(size[0]), int.Parse(size[1]), true);
						break;
					default:
						_out.WriteLine("unknown option: " + args[i]);
						break;
				}
			}
			Directory.CreateDirectory(data);
			Host.SetDataPath(data);
			// Both levels capture webPlayer; only T1 is built with firstLevel true.
			Host.AddLevel("T1", () => DemoScene.Build(true, webPlayer));
			Host.AddLevel("T2", () => DemoScene.Build(false, webPlayer));
			Host.LoadLevel("T1");
			Host.Frame();
		}

		public void Execute(string line)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}
			// rest keeps the text after the command word with its inner spacing, for commands
			// whose argument is free text (gui, url).
			string rest = line.Trim().Substring(words[0].Length).Trim();
			try
			{
				// Bad numbers, missing words and unknown enum names are reported and the loop goes
				// on; other exceptions propagate.
				Run(words[0], words.Skip(1).ToArray(), rest);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				_out.WriteLine("cannot read: " + line);
			}
		}

		void Run(string command, string[] words, string rest)
		{
			switch (command)
			{
				case "frames":
					Frames(words.Length > 0 ? int.Parse(words[0]) : 1);
					break;
				case "wait":
					// Seconds become frames through deltaTime: with the 0.02 s step, wait 1.5 runs
					// 75 frames.
					Frames((int)Math.Round(Number(words[0]) / Time.deltaTime));
					break;
				case "key":
					Hold(Key(words[0]), 1);
					Frames(1);
					break;
				case "hold":
					Hold(Key(words[0]), int.Parse(words[1]));
					break;
				case "click":
					Host.MousePosition = new Vector3(Number(words[0]), Number(words[1]), 0f);
					Host.MouseButton = true;
					Frames(1);
					Host.MouseButton = false;
					Frames(1);
					break;
				case "drag":
					Drag(new Vector3(Number(words[0]), Number(words[1]), 0f), new Vector3(Number(words[2]), Number(words[3]), 0f), int.Parse(words[4]));
					break;
				case "move":
					// Moves by an offset from the current position in equal steps, one frame each:
					// move 100 0 4 from x 0 gives 25, 50, 75, 100.
					Vector3 start = Host.MousePosition;
					int count = int.Parse(words[2]);
					for (int i = 1; i <= count; i++)
					{
						Host.MousePosition = start + new Vector3(Number(words[0]), Number(words[1]), 0f) * ((float)i / count);
						Frames(1);
					}
					break;
				case "scroll":
					Host.ScrollWheel = Number(words[0]);
					Frames(1);
					break;
				case "gui":
					// A last word @K picks the K-th control with that text, so gui OK @2 presses
					// the second OK; without it, the first is pressed.
					int index = 1;
					if (words.Length > 1 && words.Last().StartsWith("@"))
					{
						index = int.Parse(words.Last().Substring(1));
						rest = rest.Substring(0, rest.LastIndexOf('@')).Trim();
					}
					Host.Press(rest, index);
					Frames(2);
					break;
				case "slider":
					// Every word but the last is the label, joined by single spaces; slider Gamma
					// 1.2 sets Gamma to 1.2.
					Host.SetSlider(string.Join(" ", words.Take(words.Length - 1)), Number(words[words.Length - 1]));
					Frames(2);
					break;
				case "gyro":
					Host.SetGyro(new Quaternion(Number(words[0]), Number(words[1]), Number(words[2]), Number(words[3])));
					Frames(1);
					break;
				case "url":
					// DemoScene makes this object only when it builds the first level.
					GameObject handler = GameObject.Find("CustomSchemeHandler");
					if (handler == null)
					{
						_out.WriteLine("no CustomSchemeHandler in the scene");
						return;
					}
					handler.SendMessage("OnCustomSchemeInvoked", rest);
					Frames(1);
					break;
				case "screen":
					Host.WriteScreen();
					break;
				default:
					_out.WriteLine("unknown command: " + command);
					break;
			}
		}

		static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Host.Frame();
			}
		}

		static void Hold(KeyCode key, int frames)
		{
			Host.Keys.Add(key);
			Frames(frames);
			Host.Keys.Remove(key);
		}

		static void Drag(Vector3 from, Vector3 to, int steps)
		{
			Host.MousePosition = from;
			Host.MouseButton = true;
			Frames(1);
			for (int i = 1; i <= steps; i++)
			{
				Host.MousePosition = Vector3.Lerp(from, to, (float)i / steps);
				Frames(1);
			}
			Host.MouseButton = false;
			Frames(1);
		}

		static KeyCode Key(string name)
		{
			return (KeyCode)Enum.Parse(typeof(KeyCode), name);
		}

		static float Number(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}
	}
}
