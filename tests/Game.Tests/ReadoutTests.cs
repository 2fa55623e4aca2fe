using Xunit;

namespace Game.Tests
{
	/// The readout panels as a new player meets them: the first-time messages are dismissed and the
	/// training mission launched, then the planet screen's facility list or, back home, the Earth
	/// station's inventory, log and mission list.
	public class ReadoutTests
	{
		const string Launch = Player.LaunchTraining + "click Click to continue; wait 1; ";
		const string Home = "click Return to Earth; wait 20; ";

		[Fact]
		public void InventoryReadoutShowsStartingStock()
		{
			string earth = Player.Play(Launch + Home + "screen").Split("== ")[1];
			Assert.StartsWith("MissionSelection", earth);
			Assert.Contains("label   INVENTORY", earth);
			foreach (string shown in new[] { "Credits", "100 m$", "Robots", "50 bots", "Fuel", "50 tons", "Engines", "20 units" })
				Assert.Contains("label   " + shown + "  @", earth);
			Assert.Contains("label   Commander:", earth);
			Assert.Contains("label   Total Points: 0", earth);
			Assert.Contains("label   Time: Day 0", earth);
		}

		[Fact]
		public void MissionEntryOpensItsMission()
		{
			string[] screens = Player.Play(Launch + Home + "screen; click 2027A TUTORIAL; wait 2; screen").Split("== ");
			Assert.Contains("label   MISSIONS", screens[1]);
			Assert.DoesNotContain("MANAGE MISSION", screens[1]);
			Assert.Contains("label   Facilities:0", screens[2]);
			Assert.Contains("VIEW GOALS", screens[2]);
			Assert.Contains("button  MANAGE MISSION", screens[2]);
			Assert.Contains("button  CANCEL", screens[2]);
		}

		[Fact]
		public void FacilityRowOpensItsFactoryPanel()
		{
			string[] screens = Player.Play(Launch + "screen; click TUTORIAL 1; wait 2; screen").Split("== ");
			Assert.StartsWith("Planetary", screens[1]);
			Assert.Contains("label   FACILITIES", screens[1]);
			Assert.DoesNotContain("SIMULATE", screens[1]);
			Assert.Contains("button  SIMULATE", screens[2]);
		}
	}
}
