/*
 * Tests the helpers on their own, without a Walkthrough: URL parameter encoding and decoding, enum
 * descriptions, and range checks with exclusive and inclusive bounds.
 */
using System.Collections.Generic;
using Assets.CustomSchemeHandler.Scripts.Helpers;
using Assets.Navigation.Scripts;
using Xunit;

namespace Tests
{
	public class HelperTests
	{
		[Fact]
		public void UrlParametersRoundTripAValueWithASpaceAndASharp()
		{
			string parameters = URLHelper.DataToParameters(new Dictionary<string, string> { { "scene", "T2" }, { "pin", "NavPin #01" } });

			// The space is written as + and # as %23, and decoding turns both back into the
			// original value.
			Assert.Equal("scene=T2&pin=NavPin+%2301", parameters);
			Assert.Equal("NavPin #01", URLHelper.ParametersToData(parameters)["pin"]);
		}

		[Fact]
		public void APairWithNoEqualSignGivesAnEmptyValue()
		{
			Dictionary<string, string> data = URLHelper.ParametersToData("scene=T2&flag");

			Assert.Equal("T2", data["scene"]);
			Assert.Equal(string.Empty, data["flag"]);
		}

		[Fact]
		public void ToDescriptionGivesTheDescriptionOrNothing()
		{
			Assert.Equal("Points d'intérêt", NavigationManager.ENavigationMode.PointAndClick.ToDescription());
			// A mode with no description gives an empty string, not null.
			Assert.Equal(string.Empty, NavigationManager.ENavigationMode.None.ToDescription());
		}

		[Fact]
		public void IsBetweenExcludesTheBoundsAndIsBetweenInclusiveKeepsThem()
		{
			Assert.False(1f.IsBetween(1f, 2f));
			Assert.True(1f.IsBetweenInclusive(1f, 2f));
			Assert.True(1.5f.IsBetween(1f, 2f));
		}
	}
}
