using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The example's demo scene, started with a fresh data folder (or a given one), driven by its commands.
	/// </summary>
	sealed class Walkthrough
	{
		public readonly string Data;
		readonly StringWriter _out = new StringWriter();

		public Walkthrough(params string[] options)
		{
			// The value after "--data" is used when given; otherwise each walkthrough gets its own
			// temp folder with a new GUID name.
			Data = options.SkipWhile(o => o != "--data").Skip(1).FirstOrDefault() ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Demo = new Demo(options.Concat(new[] { "--data", Data }).ToArray(), _out);
		}

		public Demo Demo { get; private set; }
		public string Output { get { return _out.ToString(); } }

		/// <summary>Runs the commands and gives what they printed.</summary>
		public string Run(params string[] commands)
		{
			// Output is recorded from this point so that Run returns only what these commands
			// printed, not what earlier runs left in the writer.
			int start = _out.GetStringBuilder().Length;
			foreach (string command in commands)
			{
				Demo.Execute(command);
			}
			return _out.ToString().Substring(start);
		}

		public string Screen()
		{
			return Run("screen");
		}

		public static string[] Cameras(string screen)
		{
			// The camera name is the second space-separated word.
			return Lines(screen, "camera ").Select(l => l.Split(' ')[1]).ToArray();
		}

		public static string[] Lines(string output, string start)
		{
			// Trimming '\r' lets CRLF output match too.
			return output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(start)).ToArray();
		}

		/// <summary>The alpha of the first material of that renderer on the screen.</summary>
		public static float Alpha(string screen, string renderer)
		{
			// Invariant culture makes "0.5" parse the same under any locale. This throws if the
			// renderer has no line.
			return float.Parse(Regex.Match(Lines(screen, "renderer " + renderer + ":")[0], "a=([0-9.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static Transform Find(string name)
		{
			return GameObject.Find(name).transform;
		}

		public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
		{
			Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
		}
	}
}
