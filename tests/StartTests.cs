/*
 * Checks the state right after start, the switch to the aerial view, Escape, and how a wrong
 * command is reported without ending the run.
 */
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void AtStartTheWalkCameraIsOnAndTheBarAndMobileMenuShow()
		{
			string screen = new Walkthrough().Screen();

			Assert.Equal(new[] { "WalkCamera" }, Walkthrough.Cameras(screen));
			Assert.Contains("gui grid: Vue aérienne | [Hauteur d'homme] | Points d'intérêt | Automatique", screen);
			// The menu background ends at 473 + 275 = 748, 20 pixels below the top of the
			// 768-pixel screen, because pixelInset y counts from the bottom.
			Assert.Contains("texture GUI BG: menu-bg [20 473 176 275]", screen);
			Assert.Contains("texture GUI Nav Mode Button: aerial-normal [44 598 130 40]", screen);
			Assert.Contains("texture GUI Nav Mode Button: automatic-normal [44 448 130 40]", screen);
		}

		[Fact]
		public void PressingVueAerienneMakesOnlyTheAerialCameraActive()
		{
			string screen = new Walkthrough().Run("gui Vue aérienne", "screen");

			Assert.Equal(new[] { "AerialCamera" }, Walkthrough.Cameras(screen));
			Assert.Contains("gui grid: [Vue aérienne] | Hauteur d'homme | Points d'intérêt | Automatique", screen);
		}

		[Fact]
		public void EscapePrintsTheQuit()
		{
			Assert.Contains("quit", new Walkthrough().Run("key Escape"));
		}

		[Fact]
		public void AMisspeltCommandPrintsOneLineAndTheProgramGoesOn()
		{
			var walkthrough = new Walkthrough();

			// An unknown command name and an argument that cannot be read each print one line, and
			// the walkthrough still answers afterwards.
			Assert.Equal("unknown command: scren\n", walkthrough.Run("scren").Replace("\r", string.Empty));
			Assert.Equal("cannot read: key Escap\n", walkthrough.Run("key Escap").Replace("\r", string.Empty));
			Assert.Equal("cannot read: slider\n", walkthrough.Run("slider").Replace("\r", string.Empty));
			Assert.Contains("camera WalkCamera", walkthrough.Screen());
		}
	}
}
