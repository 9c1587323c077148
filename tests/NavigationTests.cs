/*
 * Runs the program through a Walkthrough, which takes text commands such as gui, key, drag,
 * scroll, wait and screen and returns what they print, and checks the navigation modes, the
 * settings window with its saved file, and the aerial and walk cameras. Each test starts a new
 * Walkthrough. --data reuses the settings folder of an earlier run, and --webplayer makes the walk
 * turn only while dragging.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class NavigationTests
	{
		[Fact]
		public void EachModeOfTheBarMakesOnlyItsCameraActive()
		{
			var walkthrough = new Walkthrough();
			var modes = new[] { "Vue aérienne", "Points d'intérêt", "Automatique", "Hauteur d'homme" };
			// Points d'intérêt and Automatique share the PointAndClickCamera, so the two middle
			// entries are the same.
			var cameras = new[] { "AerialCamera", "PointAndClickCamera", "PointAndClickCamera", "WalkCamera" };

			for (int i = 0; i < modes.Length; i++)
			{
				string screen = walkthrough.Run("gui " + modes[i], "screen");
				Assert.Equal(new[] { cameras[i] }, Walkthrough.Cameras(screen));
				// The selected mode is the one drawn in brackets in the bar's grid line.
				Assert.Contains("[" + modes[i] + "]", Walkthrough.Lines(screen, "gui grid")[0]);
				if (i == 1)
				{
					Walkthrough.Near(new Vector3(0f, 2f, -30f), Walkthrough.Find("PointAndClickCamera").position);
				}
			}
		}

		[Fact]
		public void WithoutAlwaysShowSpaceShowsAndHidesTheBar()
		{
			var walkthrough = new Walkthrough();
			// F1 opens the settings window, the toggle press turns Toujours afficher off, and
			// Sauvegarder keeps it, after which the bar stays hidden until Space.
			walkthrough.Run("key F1", "gui Toujours afficher les modes de navigation", "gui Sauvegarder");

			Assert.Empty(Walkthrough.Lines(walkthrough.Screen(), "gui grid"));
			Assert.Single(Walkthrough.Lines(walkthrough.Run("key Space", "screen"), "gui grid"));
			Assert.Empty(Walkthrough.Lines(walkthrough.Run("key Space", "screen"), "gui grid"));
		}

		[Fact]
		public void SavedSettingsAreReadBackAtTheNextStartAndDefautRestoresThem()
		{
			var first = new Walkthrough();
			string window = first.Run("key F1", "screen");
			Assert.Contains("gui window: Paramètres", window);
			Assert.Contains("gui grid: [Général] | Vue aérienne | Hauteur d'homme | Points d'intérêt | Automatique", window);

			// The @2 suffix picks the second control drawn with that text. The toggle lines
			// checked in UntickingEveryModeKeepsOne show that it reaches the mode's toggle.
			first.Run("gui Vue aérienne @2", "gui Sauvegarder");
			Assert.Contains("<AerialModeEnabled>false</AerialModeEnabled>", File.ReadAllText(Path.Combine(first.Data, "navigation.config")));

			var second = new Walkthrough("--data", first.Data);
			// When the file is read back at start, the unticked mode is gone from the bar, and
			// Défaut puts it back.
			Assert.Contains("gui grid: [Hauteur d'homme] | Points d'intérêt | Automatique", second.Screen());
			Assert.Contains("gui grid: Vue aérienne | [Hauteur d'homme] | Points d'intérêt | Automatique", second.Run("key F1", "gui Défaut", "screen"));

			// A truncated file must not stop the start: no exception is printed and the default
			// modes come back.
			File.WriteAllText(Path.Combine(first.Data, "navigation.config"), "<?xml version=\"1.0\"?><Settings><AerialModeEnabled>fal");
			var third = new Walkthrough("--data", first.Data);
			Assert.DoesNotContain("exception", third.Output);
			Assert.Contains("gui grid: Vue aérienne | [Hauteur d'homme] | Points d'intérêt | Automatique", third.Screen());
		}

		[Fact]
		public void AChangeFollowedByAnnulerLeavesTheFileAsItWas()
		{
			var walkthrough = new Walkthrough();
			string file = Path.Combine(walkthrough.Data, "navigation.config");
			string before = File.ReadAllText(file);

			// Annuler drops the change before anything is written, so the file keeps its earlier
			// text and the bar still offers Automatique.
			walkthrough.Run("key F1", "gui Automatique @2", "gui Annuler");

			Assert.Equal(before, File.ReadAllText(file));
			Assert.Contains("| Automatique", walkthrough.Screen());
		}

		[Fact]
		public void UntickingEveryModeKeepsOne()
		{
			var walkthrough = new Walkthrough();
			walkthrough.Run("key F1", "gui Vue aérienne @2", "gui Hauteur d'homme @2", "gui Points d'intérêt @2", "gui Automatique @2");

			string[] toggles = Walkthrough.Lines(walkthrough.Screen(), "gui toggle").Take(4).ToArray();

			Assert.Equal(new[] { "gui toggle: [ ] Vue aérienne", "gui toggle: [ ] Hauteur d'homme", "gui toggle: [ ] Points d'intérêt", "gui toggle: [x] Automatique" }, toggles);
		}

		[Fact]
		public void DraggingOrbitsAtTheSameDistanceButNotFromTheMenuAndIdleItTurnsByItself()
		{
			var walkthrough = new Walkthrough();
			walkthrough.Run("gui Vue aérienne");
			Transform aerial = Walkthrough.Find("AerialCamera");
			float distance = aerial.position.magnitude;

			// A 100-pixel drag to the right turns the yaw by 20 to 40 degrees, while the distance
			// from the origin stays the same to one decimal.
			walkthrough.Run("drag 500 300 600 300 10", "wait 1");
			float yaw = aerial.eulerAngles.y;
			Assert.InRange(yaw, 20f, 40f);
			Assert.Equal(distance, aerial.position.magnitude, 1);

			// This drag starts at (100, 600), inside the mobile menu background [20 473 176 275],
			// so the camera must not turn.
			walkthrough.Run("drag 100 600 300 600 10");
			Assert.InRange(aerial.eulerAngles.y - yaw, -1f, 1f);

			// Left idle, the camera turns by itself, the other way from the drag.
			walkthrough.Run("wait 5");
			Assert.True(aerial.eulerAngles.y < yaw - 1f);
		}

		[Fact]
		public void TheScrollWheelZoomsWithinTheMinimumAndMaximumDistance()
		{
			var walkthrough = new Walkthrough();
			// A small forward scroll brings the distance to 80-100. A large one stops at the 20
			// minimum, and a large negative one stops at the 200 maximum.
			walkthrough.Run("gui Vue aérienne", "scroll 0.1", "wait 2");
			Transform aerial = Walkthrough.Find("AerialCamera");
			Assert.InRange(aerial.position.magnitude, 80f, 100f);

			walkthrough.Run("scroll 5", "wait 3");
			Assert.InRange(aerial.position.magnitude, 19.9f, 21f);

			walkthrough.Run("scroll -10", "wait 5");
			Assert.InRange(aerial.position.magnitude, 195f, 200.1f);
		}

		[Fact]
		public void ZoomingGoesAlongTheViewSoTheElevationStaysAndADragStillChangesIt()
		{
			var walkthrough = new Walkthrough();
			walkthrough.Run("gui Vue aérienne", "scroll 5", "wait 3");
			Transform aerial = Walkthrough.Find("AerialCamera");
			// Zooming moves along the view, so the elevation is expected to stay at 31 degrees.
			Assert.Equal(31f, aerial.eulerAngles.x, 0);

			walkthrough.Run("drag 500 300 500 100 10", "wait 3");
			float elevation = aerial.eulerAngles.x;
			// The upper bound is asin(0.9), about 64.16 degrees.
			Assert.InRange(elevation, 40f, 64.2f); // MaxDotY 0.9

			walkthrough.Run("scroll -5", "wait 3");
			Assert.InRange(aerial.position.magnitude, 100f, 200.1f);
			Assert.Equal(elevation, aerial.eulerAngles.x, 0);
		}

		[Fact]
		public void AfterATurnPitchingTheWalkViewLeavesNoRollAndStopsAtItsLimits()
		{
			var walkthrough = new Walkthrough();
			walkthrough.Run("move 300 0 10", "move 0 20000 30");
			Transform camera = Walkthrough.Find("WalkCamera");
			// Roll is taken as the smaller of z and 360 - z, so a value just under 360 also counts
			// as near zero.
			Assert.InRange(Math.Min(camera.eulerAngles.z, 360f - camera.eulerAngles.z), 0f, 0.1f);
			// The 20000-pixel pitch is stopped at a limit between 300 and 310 degrees, that is -60
			// to -50.
			Assert.InRange(camera.eulerAngles.x, 300f, 310f);

			walkthrough = new Walkthrough("--webplayer");
			walkthrough.Run("drag 500 300 800 300 10", "drag 500 300 500 900 30");
			camera = Walkthrough.Find("WalkCamera");
			Assert.InRange(Math.Min(camera.eulerAngles.z, 360f - camera.eulerAngles.z), 0f, 0.1f);
			Assert.InRange(camera.eulerAngles.x, 300f, 310f);
		}

		[Fact]
		public void WalkingMovesAlongTheViewAtTheGroundPlusTheHeightAndTheMouseTurns()
		{
			var walkthrough = new Walkthrough();
			walkthrough.Run("wait 2");
			Transform rig = Walkthrough.Find("WalkRig");
			Assert.Equal(2.5f, rig.position.y, 2);

			walkthrough.Run("hold UpArrow 50");
			Assert.True(rig.position.z > -10f);
			// Holding UpArrow moves forward along z only, and x stays at 0 because the view has
			// not turned yet.
			Assert.Equal(0f, rig.position.x, 2);

			walkthrough.Run("move 300 0 10");
			Transform camera = Walkthrough.Find("WalkCamera");
			Assert.InRange(camera.eulerAngles.y, 1f, 10f);

			walkthrough.Run("gui Vue aérienne", "gui Hauteur d'homme");
			// Leaving the walk mode and coming back resets the walk camera's angles to zero.
			Walkthrough.Near(Vector3.zero, camera.eulerAngles, 0.01f);
		}

		[Fact]
		public void TheWebWalkTurnsOnlyWhileTheButtonIsHeld()
		{
			var walkthrough = new Walkthrough("--webplayer");
			Transform rig = Walkthrough.Find("WalkRig"), camera = Walkthrough.Find("WalkCamera");

			walkthrough.Run("hold UpArrow 30");
			Assert.True(rig.position.z > -35f);

			walkthrough.Run("move 300 0 10");
			// In the web player a plain mouse move leaves the camera as it was, and only a drag
			// turns it.
			Walkthrough.Near(Vector3.zero, camera.eulerAngles, 0.01f);

			walkthrough.Run("drag 500 300 800 300 10");
			Assert.InRange(camera.eulerAngles.y, 10f, 50f);
		}

		[Fact]
		public void GammaAndSaturationSlidersApplyAtOnceAndAnnulerPutsThemBack()
		{
			var walkthrough = new Walkthrough();
			Assert.Contains("effect WalkCamera GammaCorrection: _Gamma=1", walkthrough.Screen());

			string screen = walkthrough.Run("key F1", "slider Gamma 0.5", "slider Saturation 1.5", "screen");
			Assert.Contains("effect WalkCamera GammaCorrection: _Gamma=0.5", screen);
			Assert.Contains("effect WalkCamera SaturationCorrection: _Saturation=1.5", screen);

			screen = walkthrough.Run("gui Annuler", "screen");
			Assert.Contains("effect WalkCamera SaturationCorrection: _Saturation=1", screen);

			screen = walkthrough.Run("key F1", "slider Gamma 0.5", "gui Sauvegarder", "gui Vue aérienne", "screen");
			// A saved gamma also reaches the aerial camera, not only the camera that was active.
			Assert.Contains("effect AerialCamera GammaCorrection: _Gamma=0.5", screen);
		}

		[Fact]
		public void TheModelFadesWithTheAerialCameraDistanceAndIsFullInAnotherMode()
		{
			var walkthrough = new Walkthrough();
			float far = Walkthrough.Alpha(walkthrough.Run("gui Vue aérienne", "screen"), "Model");
			float near = Walkthrough.Alpha(walkthrough.Run("scroll 0.1", "wait 2", "screen"), "Model");

			Assert.InRange(far, 0.4f, 0.5f);
			// Zooming in lowers the model's alpha at least 0.05 below the far value, and outside
			// the aerial mode the model is fully opaque.
			Assert.InRange(near, 0.2f, far - 0.05f);
			Assert.Equal(1f, Walkthrough.Alpha(walkthrough.Run("gui Hauteur d'homme", "screen"), "Model"));
		}
	}
}
