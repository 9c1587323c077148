/*
 * Drives the point-and-click part through a Walkthrough: linked pins and travel between them, free
 * look, the automatic tour and its idle switch, gyro control, the mobile menu, the ground plane,
 * scene and app pins, and custom scheme URLs. A pin click aims at the centre of the 32 by 32
 * rectangle the screen prints for it: [163.4 368 32 32] gives (179, 384).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PointAndClickTests
	{
		const string PointsOfInterest = "gui Points d'intérêt";

		static PointAndClickGraph Graph
		{
			get { return Object.FindObjectOfType<PointAndClickGraph>(); }
		}

		static string[] ShownPins()
		{
			// A pin counts as shown when its texture is enabled. Update allows that only for a
			// target of the current pin, while pins are shown, lying in front of the camera. Names
			// are sorted so the order of FindObjectsOfType does not matter.
			return Object.FindObjectsOfType<PointAndClickPin>().Where(p => p.PinTexture.enabled).Select(p => p.name).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void ThePinsLinkedToTheCurrentOneShowAndAClickOnOneTravelsThere()
		{
			var walkthrough = new Walkthrough();
			string screen = walkthrough.Run(PointsOfInterest, "screen");
			Assert.Equal(new[] { "NavPin #02", "NavPin #03", "NavPin #06" }, ShownPins());
			Assert.Contains("texture pin(Clone)(Clone): pin [163.4 368 32 32]", screen);

			// A click away from any pin texture fails HitTest, so the current pin stays NavPin
			// #01.
			walkthrough.Run("click 500 100", "wait 3");
			Assert.Equal("NavPin #01", Graph.CurrentPin.name);

			// After the travel to NavPin #03 the shown pins follow the new current pin, and only
			// NavPin #05 remains.
			walkthrough.Run("click 179 384", "wait 3");
			Assert.Equal("NavPin #03", Graph.CurrentPin.name);
			Walkthrough.Near(new Vector3(-10f, 2f, -10f), Walkthrough.Find("PointAndClickCamera").position);
			Assert.Equal(new[] { "NavPin #05" }, ShownPins());
		}

		[Fact]
		public void HalfwayAlongADecomposedLinkOnlyTheFirstLegIsDone()
		{
			var walkthrough = new Walkthrough();
			// After 1 second the camera has done only the first leg of the decomposed link, rising
			// from (0, 2, -30) to (0, 6, -30).
			walkthrough.Run(PointsOfInterest, "click 844 517", "wait 1");

			Walkthrough.Near(new Vector3(0f, 6f, -30f), Walkthrough.Find("PointAndClickCamera").position, 0.1f);
		}

		[Fact]
		public void FreeLookTurnsWithInertiaWithinItsLimitsAndLocksWhenRotationIsOff()
		{
			var walkthrough = new Walkthrough();
			walkthrough.Run(PointsOfInterest, "drag 500 300 600 300 10");
			Transform camera = Walkthrough.Find("PointAndClickCamera");
			// During the drag the yaw goes below 360, and inertia then carries it to the 330
			// limit. A long downward drag stops the pitch at 90.
			Assert.InRange(camera.eulerAngles.y, 331f, 359f);

			walkthrough.Run("wait 2");
			Assert.Equal(330f, camera.eulerAngles.y, 1);

			walkthrough.Run("drag 500 100 500 700 10", "wait 2");
			Assert.Equal(90f, camera.eulerAngles.x, 1);

			walkthrough = new Walkthrough();
			// The toggle turns camera rotation off for this mode, so after the same drag the yaw
			// stays at 0.
			walkthrough.Run("key F1", "gui Points d'intérêt", "gui Activer la rotation de la caméra", "gui Sauvegarder", PointsOfInterest, "drag 500 300 600 300 10", "wait 2");
			Assert.Equal(0f, Walkthrough.Find("PointAndClickCamera").eulerAngles.y, 1);
		}

		[Fact]
		public void TheTourGoesToTheLeastRecentlySeenLinkedPinAndNeverToASwitchPin()
		{
			var walkthrough = new Walkthrough();
			walkthrough.Run("gui Automatique");
			var visited = new List<string>();
			// 60 waits of half a second give 30 seconds of tour. A pin is recorded only when it
			// differs from the last one, and NavPin #06, a scene pin, must not be among the stops.
			for (int i = 0; i < 60; i++)
			{
				walkthrough.Run("wait 0.5");
				if (Graph.CurrentPin != null && visited.LastOrDefault() != Graph.CurrentPin.name)
				{
					visited.Add(Graph.CurrentPin.name);
				}
			}

			Assert.Equal(new[] { "NavPin #01", "NavPin #02", "NavPin #03", "NavPin #05", "NavPin #04" }, visited.Take(5));

			walkthrough = new Walkthrough();
			// Changing the travel duration from 10 to 1 while a travel is under way and then
			// starting the tour must print no exception.
			string output = walkthrough.Run("key F1", "gui Points d'intérêt", "slider Durée du déplacement 10", "gui Sauvegarder", PointsOfInterest, "click 179 384", "wait 1",
				"key F1", "gui Points d'intérêt", "slider Durée du déplacement 1", "gui Sauvegarder", "gui Automatique", "wait 20");
			Assert.DoesNotContain("exception", output);
		}

		[Fact]
		public void IdleInPointsOfInterestItTurnsAutomaticAndAClickGoesBack()
		{
			var walkthrough = new Walkthrough();
			// Left idle in Points d'intérêt, the mode is unchanged after 14 seconds and has become
			// Automatique by 16.
			Assert.Contains("[Points d'intérêt]", walkthrough.Run(PointsOfInterest, "wait 14", "screen"));
			Assert.Contains("[Automatique]", walkthrough.Run("wait 2", "screen"));

			Assert.Contains("[Points d'intérêt]", walkthrough.Run("wait 6", "click 300 100", "screen"));
		}

		[Fact]
		public void BackFromTheTourAtAStopThePinsLinkedThereShowAndTravel()
		{
			var walkthrough = new Walkthrough();
			string screen = walkthrough.Run("gui Automatique", "wait 4.3", "click 500 300", "wait 1", "screen");
			Assert.Equal("NavPin #02", Graph.CurrentPin.name);
			// Stopped at NavPin #02, only one target texture is enabled, drawn at half alpha, and
			// clicking its centre (896, 230) travels to NavPin #04.
			Assert.Equal(new[] { "texture pin(Clone)(Clone): pin [880 214.4 32 32] a=0.5" }, Walkthrough.Lines(screen, "texture pin("));

			walkthrough.Run("click 896 230", "wait 3");
			Assert.Equal("NavPin #04", Graph.CurrentPin.name);
		}

		[Fact]
		public void ImmersiveTurnsTheCameraWithTheDeviceAndTactileGivesTheMouseBack()
		{
			var walkthrough = new Walkthrough();
			walkthrough.Run(PointsOfInterest, "click 100 260", "gyro 0 0 0 1");
			Transform camera = Walkthrough.Find("PointAndClickCamera");
			Quaternion flat = camera.rotation;

			// (0, 0.3826834, 0, 0.9238795) is a 45 degree turn about y, since these are sin 22.5°
			// and cos 22.5°, and the camera follows it exactly.
			walkthrough.Run("gyro 0 0.3826834 0 0.9238795");
			Quaternion turned = camera.rotation;
			Assert.Equal(45f, Quaternion.Angle(flat, turned), 0);

			walkthrough.Run("drag 500 300 600 300 10");
			// In immersive mode a drag barely moves the camera. The click at (100, 310) switches
			// to tactile, and the same drag turns it again.
			Assert.InRange(Quaternion.Angle(turned, camera.rotation), 0f, 0.5f);

			walkthrough.Run("click 100 310", "drag 500 300 600 300 10", "wait 2");
			Assert.True(Quaternion.Angle(turned, camera.rotation) > 10f);
		}

		[Fact]
		public void TheMobileMenuSwitchesModesAndShowsTheActiveButton()
		{
			var walkthrough = new Walkthrough();
			// Each click hits one menu button: y 618 is inside aerial-normal [44 598 130 40] and y
			// 468 inside automatic-normal [44 448 130 40].
			var clicks = new[] { "click 100 618", "click 100 568", "click 100 468" };
			var cameras = new[] { "AerialCamera", "PointAndClickCamera", "PointAndClickCamera" };
			var active = new[] { "aerial-active", "interest-points-active", "automatic-active" };
			for (int i = 0; i < clicks.Length; i++)
			{
				string screen = walkthrough.Run(clicks[i], "screen");
				Assert.Equal(new[] { cameras[i] }, Walkthrough.Cameras(screen));
				Assert.Single(Walkthrough.Lines(screen, "texture GUI Nav Mode Button: "), l => l.Contains("-active"));
				Assert.Contains(active[i], screen);
			}

			string groundPlane = walkthrough.Run("click 100 518", "screen");
			Assert.Equal(new[] { "GroundPlaneCamera" }, Walkthrough.Cameras(groundPlane));
			Assert.Contains("ground-plane-active", groundPlane);
		}

		[Fact]
		public void TheGroundPlaneShowsThePinsPansWithinItsBoundsAndGoesToAClickedPin()
		{
			var walkthrough = new Walkthrough();
			string screen = walkthrough.Run("click 100 518", "screen");
			Assert.Equal(5, Walkthrough.Lines(screen, "texture GroundPlanePin: ground-pin").Length);
			Assert.Single(Walkthrough.Lines(screen, "texture GroundPlanePin: scene-pin"));

			walkthrough.Run("click 444 316");
			Assert.Equal("NavPin #03", Graph.CurrentPin.name);
			Assert.Equal(new[] { "PointAndClickCamera" }, Walkthrough.Cameras(walkthrough.Screen()));

			string output = walkthrough.Run("click 100 518", "drag 500 300 400 200 10", "wait 1");
			Transform groundCamera = Walkthrough.Find("GroundPlaneCamera");
			// A drag of (-100, -100) pixels pans the camera to (10, 100, 10). A drag far past the
			// edge stops at the (50, 100, 50) bound, with the height unchanged.
			Walkthrough.Near(new Vector3(10f, 100f, 10f), groundCamera.position, 0.1f);
			walkthrough.Run("drag 500 300 -2000 -2000 10", "wait 2");
			Walkthrough.Near(new Vector3(50f, 100f, 50f), groundCamera.position, 0.1f);
			Assert.DoesNotContain("exception", output);
		}

		[Fact]
		public void TheSceneSwitchPinFadesInLoadsT2AndFadesOut()
		{
			var walkthrough = new Walkthrough();
			string loading = walkthrough.Run(PointsOfInterest, "click 578 384", "wait 0.5", "screen");
			Assert.Contains("texture SceneLoader: loading [0 0 1024 768]", loading);

			string after = walkthrough.Run("wait 3", "screen");
			Assert.Contains("level loaded: T2", after);
			Assert.Null(GameObject.Find("SceneLoader"));
			Assert.Equal(new[] { "WalkCamera" }, Walkthrough.Cameras(after));
			Assert.Contains("gui grid: Vue aérienne | [Hauteur d'homme]", after);

			walkthrough = new Walkthrough();
			Assert.Contains("level loaded: T2", walkthrough.Run("click 100 518", "click 546 520", "wait 3"));

			walkthrough = new Walkthrough();
			// With a 2 second fade the loader is still partly transparent at 1 second and again at
			// 3.5, so both fades follow FadeDuration.
			GameObject.Find("NavPin #06").GetComponent<SceneSwitcherPin>().FadeDuration = 2f;
			Assert.Contains("texture SceneLoader: loading [0 0 1024 768] a=0.26", walkthrough.Run(PointsOfInterest, "click 578 384", "wait 1", "screen"));
			Assert.Contains("texture SceneLoader: loading [0 0 1024 768] a=0.25", walkthrough.Run("wait 2.5", "screen"));
		}

		[Fact]
		public void OnAndroidTheAppPinOpensTheTargetAppElsewhereItIsRemoved()
		{
			var walkthrough = new Walkthrough("--platform", "Android");
			Assert.Contains("texture app-pin(Clone): app-pin [401 368 32 32]", walkthrough.Run(PointsOfInterest, "screen"));
			// The URL carries the scene and pin encoded as URLHelper does, with the space as + and
			// # as %23.
			Assert.Contains("url opened: TARGET://scene=T2&pin=NavPin+%2301", walkthrough.Run("click 417 384"));

			walkthrough = new Walkthrough();
			Assert.Null(GameObject.Find("NavPin #07"));
			// Off Android the app pin NavPin #07 is removed, and no remaining pin keeps a link to
			// it or a null link.
			Assert.DoesNotContain(Graph.PointAndClickPins.SelectMany(p => p.LinkedPins), p => p == null || p.name == "NavPin #07");
		}

		[Fact]
		public void ACustomSchemePutsTheCameraOnItsPinAndEmptyDataDoesNothing()
		{
			var walkthrough = new Walkthrough();
			walkthrough.Run("url");
			Assert.Equal(new[] { "WalkCamera" }, Walkthrough.Cameras(walkthrough.Screen()));

			string screen = walkthrough.Run("url demo://scene=T2&pin=NavPin+%2303", "screen");
			Assert.Equal("NavPin #03", Graph.CurrentPin.name);
			Assert.Contains("[Points d'intérêt]", screen);
			Walkthrough.Near(new Vector3(-10f, 2f, -10f), Walkthrough.Find("PointAndClickCamera").position);
		}
	}
}
