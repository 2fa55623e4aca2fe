/*
 * Drives the built game through command scripts via Player.Play and checks the text each "screen"
 * command dumps. Every dump begins with "== ", so after Split index 1 is the first dump and index
 * 2 the second. The scripts extend Player's shared prefixes with a Moon launch, an End Turn, the
 * goals panel, a return to Earth and a refused Mars launch.
 */
using Xunit;

namespace Game.Tests
{
	/// The planet screen's jobs, after the training mission: a Moon mission launched, in transit,
	/// on site, and brought back from the station.
	public class PlanetTests
	{
		/// <summary>
		/// Stops right after the launch message, so the Moon mission is still in transit;
		/// MoonOnSite goes on to End Turn.
		/// </summary>
		const string Moon = Player.Home + "click LAUNCH NEW MISSION; wait 2; click planet_moon; wait 2; click LAUNCH; wait 10; click Click to continue; wait 1; ";

		[Fact]
		public void LaunchTakesTheCostsFromEarthAndMakesAMission()
		{
			string[] screens = Player.Play(Player.MoonOnSite + "screen; click Return to Earth; wait 20; screen").Split("== ");
			Assert.StartsWith("Planetary", screens[1]);
			Assert.StartsWith("MissionSelection", screens[2]);
			// Earth's remaining stock after the training and Moon launches; each value is matched
			// as a label followed by its position marker.
			foreach (string left in new[] { "90 m$", "30 bots", "30 tons", "15 units" })
				Assert.Contains("label   " + left + "  @", screens[2]);
			Assert.Contains("label   2027A CORINE", screens[2]);
		}

		[Fact]
		public void EndTurnBringsTheMissionInTransitToItsPlanet()
		{
			string[] screens = Player.Play(Moon + "screen; click Click to Continue; wait 1; click End Turn; wait 8; screen").Split("== ");
			Assert.Contains("IN TRANSIT. / Arrival in 2 days.", screens[1]);
			Assert.Contains("label   Your mission information.", screens[1]);
			// The transit notice is gone after End Turn, and the arrival line replaces it.
			Assert.DoesNotContain("IN TRANSIT", screens[2]);
			Assert.Contains("Arrived : 2023 day 2", screens[2]);
		}

		[Fact]
		public void GoalsAndTabsOnSite()
		{
			string[] screens = Player.Play(Player.MoonOnSite + "click Build a Mine; wait 2; screen; click CLOSE; wait 1; click SHIP; wait 2; screen").Split("== ");
			Assert.Contains("label   GOALS", screens[1]);
			Assert.Contains("Land robots and build a Mine on the Moon.", screens[1]);
			Assert.DoesNotContain("label   GOALS", screens[2]);
			Assert.Contains("label   FUEL SHUTTLE", screens[2]);
			Assert.DoesNotContain("label   MINE", screens[2]);
		}

		[Fact]
		public void ManageMissionBringsBackItsPlanet()
		{
			string[] screens = Player.Play(Player.MoonOnSite + "click Return to Earth; wait 20; click 2027A CORINE; wait 2; screen; click MANAGE MISSION; wait 10; screen").Split("== ");
			Assert.Contains("button  MANAGE MISSION", screens[1]);
			Assert.StartsWith("Planetary", screens[2]);
			Assert.Contains("Mission: 2027A CORINE", screens[2]);
		}

		[Fact]
		public void LaunchIsRefusedWhereRequirementsAreNotMet()
		{
			string preview = Player.Play(Player.Home + "click LAUNCH NEW MISSION; wait 2; click planet_mars; wait 2; screen").Split("== ")[1];
			Assert.Contains("MISSION:MARS", preview);
			// No LAUNCH button with a parenthesised caption is offered for Mars, while MARKET is.
			Assert.DoesNotContain("button  LAUNCH (", preview);
			Assert.Contains("button  MARKET", preview);
		}
	}
}
