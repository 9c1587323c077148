/*
 * xUnit tests that drive the demo scene through Walkthrough commands (gui, click, url, key, wait,
 * screen) and check the printed screen lines, the camera transform and the state of scene
 * components. Each Run returns only what its own commands printed, while Output keeps everything
 * since construction. Each test builds a new Walkthrough, but the objects found through
 * Object.FindObjectOfType come from Unity's global scene state. Walkthrough's assembly attribute
 * turns off parallel test runs, so tests never share that state at the same time.
 */
using System;
using Object = UnityEngine.Object;
using System.Linq;
using Assets.AndroidOBBDownloader;
using Assets.Navigation.Scripts;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ViewerTests
	{
		[Fact]
		public void ALevelTravelsToTheBlueprintFadesItInCrossFadesAndTravelsBack()
		{
			var walkthrough = new Walkthrough();
			// Rectangles on screen lines read as [x y width height], so the level0 button spans x
			// 861 to 991 and y 695 to 735.
			string menu = walkthrough.Run("gui Points d'intérêt", "click 844 517", "wait 3", "screen");
			Assert.Contains("texture GUI Switch Menu BG: bg2 [848 632 156 116]", menu);
			Assert.Contains("texture GUI Switch Menu button: level0-normal [861 695 130 40]", menu);
			Assert.Contains("texture GUI Switch Menu button: level1-normal [861 645 130 40]", menu);
			Transform camera = Walkthrough.Find("PointAndClickCamera");
			// The rotation at the pin view is kept so the return trip can be checked against it
			// later.
			Quaternion pinView = camera.rotation;

			// The point (920, 715) lies inside the level0 button rectangle listed above.
			string shown = walkthrough.Run("click 920 715", "wait 4.2", "screen");
			Walkthrough.Near(new Vector3(10f, 40f, 0f), camera.position);
			Assert.Equal(1f, Walkthrough.Alpha(shown, "Level0"));
			Assert.Equal(0.5f, Walkthrough.Alpha(shown, "WhiteMask"));
			Assert.Contains("level0-active", shown);

			// The point (920, 665) lies inside the level1 rectangle [861 645 130 40], which spans
			// y 645 to 685.
			string crossFaded = walkthrough.Run("click 920 665", "wait 1.2", "screen");
			Assert.Equal(0f, Walkthrough.Alpha(crossFaded, "Level0"));
			Assert.Equal(1f, Walkthrough.Alpha(crossFaded, "Level1"));

			// Clicking the active level1 button a second time closes the blueprint and travels
			// back to the pin.
			string back = walkthrough.Run("click 920 665", "wait 5", "screen");
			Walkthrough.Near(new Vector3(10f, 6f, -10f), camera.position);
			// The camera must come back within half a degree of the rotation it had before the
			// blueprint was shown.
			Assert.InRange(Quaternion.Angle(pinView, camera.rotation), 0f, 0.5f);
			Assert.Contains("texture pin(Clone)(Clone)", back);
			Assert.Contains("level1-normal", back);
		}

		[Fact]
		public void TheMenusShowOnlyInPointsOfInterestAndAutomatique()
		{
			var walkthrough = new Walkthrough();
			Assert.DoesNotContain("GUI Switch Menu", walkthrough.Screen());

			// In the aerial view the menu and the white mask must both be gone, even after a
			// blueprint button was clicked.
			string aerial = walkthrough.Run("gui Points d'intérêt", "click 844 517", "wait 4", "gui Vue aérienne", "click 926 715", "wait 6", "screen");
			Assert.DoesNotContain("GUI Switch Menu", aerial);
			Assert.DoesNotContain("WhiteMask", aerial);

			// Going back to points of interest brings the menu back, with level0 in its normal
			// state.
			Assert.Contains("level0-normal", walkthrough.Run("gui Points d'intérêt", "screen"));
			Assert.DoesNotContain("GUI Switch Menu", walkthrough.Run("click 100 518", "screen"));
		}

		[Fact]
		public void AJumpToAnotherPinLeavesOnlyThatPinsMenu()
		{
			var walkthrough = new Walkthrough();
			// The pin names are URL-encoded, and two jumps are made in a row.
			string screen = walkthrough.Run("url demo://scene=T2&pin=NavPin+%2303", "wait 2", "url demo://scene=T2&pin=NavPin+%2305", "wait 2", "screen");

			// Only one menu line may remain: the bg0 background at 1 by 1 with half alpha.
			Assert.Equal(new[] { "texture GUI Switch Menu BG: bg0 [1003 747 1 1] a=0.5" }, Walkthrough.Lines(screen, "texture GUI Switch Menu"));
		}

		[Fact]
		public void TheTourWaitsForAShownBlueprintAndTurningAutomaticClosesIt()
		{
			var walkthrough = new Walkthrough();
			// The tour waits for the blueprint, so after 10 seconds the camera is still at the
			// blueprint view.
			string shown = walkthrough.Run("gui Automatique", "wait 4.3", "click 926 715", "wait 10", "screen");
			Transform camera = Walkthrough.Find("PointAndClickCamera");
			Walkthrough.Near(new Vector3(10f, 40f, 0f), camera.position);
			Assert.Equal(1f, Walkthrough.Alpha(shown, "Level0"));

			string closed = walkthrough.Run("click 926 715", "wait 6", "screen");
			Walkthrough.Near(new Vector3(10f, 6f, -10f), camera.position);
			Assert.DoesNotContain("WhiteMask", closed);
			// After another 8 seconds the camera has moved more than 1 unit away from the pin
			// view, which shows the tour has started again.
			walkthrough.Run("wait 8");
			Assert.True(Vector3.Distance(new Vector3(10f, 6f, -10f), camera.position) > 1f);

			walkthrough = new Walkthrough();
			// With no input for 25 seconds, the mode switches to Automatique on its own, and the
			// blueprint is closed.
			string idle = walkthrough.Run("gui Points d'intérêt", "click 844 517", "wait 4", "click 926 715", "wait 25", "screen");
			Assert.Contains("[Automatique]", idle);
			Assert.DoesNotContain("WhiteMask", idle);
			Assert.True(Vector3.Distance(new Vector3(10f, 40f, 0f), Walkthrough.Find("PointAndClickCamera").position) > 1f);
		}

		[Fact]
		public void AnotherModeClosesTheShownBlueprintAtOnce()
		{
			var walkthrough = new Walkthrough();
			// No wait follows the mode changes, so the blueprint must close at once.
			string screen = walkthrough.Run("gui Points d'intérêt", "click 844 517", "wait 4", "click 926 715", "wait 5", "gui Vue aérienne", "gui Points d'intérêt", "screen");

			Walkthrough.Near(new Vector3(10f, 6f, -10f), Walkthrough.Find("PointAndClickCamera").position);
			Assert.DoesNotContain("WhiteMask", screen);
			Assert.Contains("level0-normal", screen);
		}

		[Fact]
		public void AJumpToAnotherPinWhileABlueprintIsShownLeavesTheCameraOnThatPin()
		{
			var walkthrough = new Walkthrough();
			string screen = walkthrough.Run("gui Points d'intérêt", "click 844 517", "wait 4", "click 926 715", "wait 5", "url demo://scene=T2&pin=NavPin+%2305", "wait 3", "screen");

			Transform camera = Walkthrough.Find("PointAndClickCamera");
			Walkthrough.Near(new Vector3(-10f, 2f, 10f), camera.position);
			// Near compares the raw components, so a heading reported as -210 or a 0 reported as
			// 360 would fail this check.
			Walkthrough.Near(new Vector3(0f, 150f, 0f), camera.eulerAngles);
			Assert.DoesNotContain("WhiteMask", screen);
			Assert.Equal(new[] { "texture GUI Switch Menu BG: bg0 [1003 747 1 1] a=0.5" }, Walkthrough.Lines(screen, "texture GUI Switch Menu"));
		}

		[Fact]
		public void AFamilyOpensItsAtlasAndASwatchPutsItsMaterialOnTheTargets()
		{
			var walkthrough = new Walkthrough();
			string empty = walkthrough.Run("gui Points d'intérêt", "screen");
			Assert.Contains("texture GUI Switch Menu BG: bg0", empty);

			Assert.Contains("Wall-normal", walkthrough.Run("click 179 384", "wait 3", "screen"));
			// The atlas opens with swatch 01 marked active.
			string atlas = walkthrough.Run("click 920 715", "screen");
			Assert.Contains("texture GUI Switch Atlas BG: bg3 [285 280.5 454 207]", atlas);
			Assert.Contains("texture GUI Switch Atlas button: 01-active [301 296.5 134 134]", atlas);

			// The point (512, 360) lies inside the atlas rectangle, which spans x 285 to 739 and y
			// 280.5 to 487.5.
			string switched = walkthrough.Run("click 512 360", "screen");
			// A swatch applies its material to every target, both Wall and OtherWall.
			Assert.Contains("renderer Wall: Wall-#02", switched);
			Assert.Contains("renderer OtherWall: Wall-#02", switched);
			Assert.Contains("02-active", switched);
			Assert.Contains("01-normal", switched);

			// The point (100, 100) lies outside the atlas rectangle, so the atlas closes and the
			// family goes back to its normal state.
			string closed = walkthrough.Run("click 100 100", "screen");
			Assert.DoesNotContain("Atlas", closed);
			Assert.Contains("Wall-normal", closed);
			// Output covers every step since construction, so an exception printed at any step
			// fails this test.
			Assert.DoesNotContain("exception", walkthrough.Output);
		}

		[Fact]
		public void EscapeQuitsAndSoDoFiveQuickClicksInTheCornerButNotFour()
		{
			// While both kinds of Escape behaviour are enabled, the Escape key prints quit twice.
			Assert.Equal(2, Walkthrough.Lines(new Walkthrough().Run("key Escape"), "quit").Length);

			foreach (Type kept in new[] { typeof(Assets.Scripts.Escape), typeof(Assets.Navigation.Scripts.Escape) })
			{
				var walkthrough = new Walkthrough();
				// Every behaviour named Escape is disabled except the kept type, so each quit line
				// can only come from that type. Matching by Name catches the behaviours in both
				// namespaces.
				foreach (MonoBehaviour other in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.GetType().Name == "Escape" && b.GetType() != kept))
				{
					other.enabled = false;
				}
				// Four clicks at the corner (1015, 758) print no quit, and a fifth click prints
				// exactly one.
				Assert.Empty(Walkthrough.Lines(walkthrough.Run("click 1015 758", "click 1015 758", "click 1015 758", "click 1015 758"), "quit"));
				Assert.Single(Walkthrough.Lines(walkthrough.Run("click 1015 758"), "quit"));
			}
		}

		[Fact]
		public void OnlyThePermanentEscapeSurvivesASceneSwitch()
		{
			var walkthrough = new Walkthrough();
			// Both instances are captured before the scene switch so their identity can be
			// compared afterwards.
			var permanent = Object.FindObjectOfType<Assets.Scripts.Escape>();
			var local = Object.FindObjectOfType<Assets.Navigation.Scripts.Escape>();

			walkthrough.Run("gui Points d'intérêt", "click 578 384", "wait 3");

			Assert.Same(permanent, Object.FindObjectOfType<Assets.Scripts.Escape>());
			Assert.NotSame(local, Object.FindObjectOfType<Assets.Navigation.Scripts.Escape>());
			// The permanent Escape must not be duplicated when the new scene loads.
			Assert.Single(Object.FindObjectsOfType<Assets.Scripts.Escape>());
		}

		[Fact]
		public void OnAMacWiderThan2048FullscreenGoesOffThenOn()
		{
			// Carriage returns are removed so the exact two-line sequence can be matched. A
			// 2880-wide screen is wider than 2048, while 1920 is not, and the switch happens only
			// with the OSXPlayer platform.
			Assert.Contains("fullscreen off\nfullscreen on\n", new Walkthrough("--platform", "OSXPlayer", "--fullscreen", "2880x1800").Output.Replace("\r", string.Empty));
			Assert.DoesNotContain("fullscreen", new Walkthrough("--fullscreen", "2880x1800").Output);
			Assert.DoesNotContain("fullscreen", new Walkthrough("--platform", "OSXPlayer", "--fullscreen", "1920x1080").Output);
		}

		[Fact]
		public void AtStartTheScenesManagerIsEnabledTheDownloaderAllowsTheLaunchAndTheLinkerSettingsAreGone()
		{
			// The constructor alone starts the scene, and the checks below read the state right
			// after start.
			new Walkthrough();

			Assert.True(Object.FindObjectOfType<ScenesManager>().enabled);
			var downloader = Object.FindObjectOfType<OBBDownloader>();
			Assert.True(downloader.CanLaunch);
			Assert.False(downloader.enabled);
			Assert.Null(Object.FindObjectOfType<LinkerSettings>());
		}
	}
}
