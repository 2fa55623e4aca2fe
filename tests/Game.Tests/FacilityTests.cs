/*
 * Plays whole sessions through Player.Play, each a semicolon-separated script of clicks, waits,
 * scrolls and screen captures, and checks the captured screens for label and button lines. Scripts
 * are built by joining shared prefixes such as Player.MineBuilt, Player.MoonOnSite and
 * Player.EndTurn with steps of their own; ResearchStarted extends MineBuilt the same way. Each
 * result is split on "== ", so element 0 is whatever comes before the first marker, and the
 * indices used here give one element per screen step, in script order. The assertions match
 * caption text and positions such as "@50,250 240x17", so changing a caption or a row's layout
 * breaks them.
 */
using Xunit;

namespace Game.Tests
{
	/// Facilities over time: production, the factory panel's actions, goals, research and disasters.
	public class FacilityTests
	{
		/// The Mine and a Research Lab built, two turns, and Improved Drilling started.
		static readonly string ResearchStarted = Player.MineBuilt + "click RESEARCH LAB; wait 2; click BUILD; wait 25; " + Player.Activations + "click Complete; wait 10; "
			+ Player.EndTurn + Player.EndTurn + "click Research management; wait 2; click Improved Drilling; wait 2; click START; wait 2; ";

		/// <summary>
		/// The first capture comes before any turn ends and must show the Mine still building, with
		/// no Metal Ore anywhere; after two EndTurn steps it must report producing 11 tons and hold
		/// 22.5 tons.
		/// </summary>
		[Fact]
		public void BuiltFacilityProducesEachTurn()
		{
			string[] screens = Player.Play(Player.MineBuilt + "screen; " + Player.EndTurn + Player.EndTurn + "screen").Split("== ");
			Assert.Contains("label   Building", screens[1]);
			Assert.DoesNotContain("Metal Ore", screens[1]);
			Assert.Contains("label   Producing 11 tons Metal Ore", screens[2]);
			Assert.Contains("label   22.5 tons", screens[2]);
		}

		/// <summary>
		/// Stopping during the build must restore the cost: 3 units and 15 bots become 5 units and
		/// 20 bots, so 2 units and 5 bots come back, and the MINE row must read Ready to Build
		/// again.
		/// </summary>
		[Fact]
		public void StopWhileBuildingRefundsTheCost()
		{
			string[] screens = Player.Play(Player.MineBuilt + "click MINE; wait 2; screen; click STOP; wait 2; screen").Split("== ");
			Assert.Contains("label   3 units", screens[1]);
			Assert.Contains("label   15 bots", screens[1]);
			Assert.Contains("label   5 units", screens[2]);
			Assert.Contains("label   20 bots", screens[2]);
			Assert.Contains("label   MINE  @50,250 240x17\nlabel   Produces metal ore  @10,250 280x17\nlabel   Ready to Build", screens[2]);
		}

		/// <summary>
		/// After one turn the Mine is producing; STOP must leave it IDLE with an ACTIVATE button,
		/// and after ACTIVATE and another turn it must be PRODUCING with STOP offered again.
		/// </summary>
		[Fact]
		public void StopAndActivateAProducingFacility()
		{
			string[] screens = Player.Play(Player.MineBuilt + Player.EndTurn + "click MINE; wait 2; click STOP; wait 2; click MINE; wait 2; screen; click ACTIVATE; wait 2; "
				+ Player.EndTurn + "click MINE; wait 2; screen").Split("== ");
			Assert.Contains("label   IDLE", screens[1]);
			Assert.Contains("button  ACTIVATE", screens[1]);
			Assert.Contains("label   PRODUCING", screens[2]);
			Assert.Contains("button  STOP", screens[2]);
		}

		/// <summary>
		/// The robots come back over a turn: 13 bots while dismantling, 18 after the next EndTurn,
		/// 5 more, and the MINE row must return to Ready to Build.
		/// </summary>
		[Fact]
		public void DismantleGivesTheRobotsBackAndTheRowReturnsToBuildable()
		{
			string[] screens = Player.Play(Player.MineBuilt + Player.EndTurn + "click MINE; wait 2; click DISMANTLE; wait 2; screen; " + Player.EndTurn + "screen").Split("== ");
			Assert.Contains("label   Dismantling", screens[1]);
			Assert.Contains("label   13 bots", screens[1]);
			Assert.Contains("label   18 bots", screens[2]);
			Assert.Contains("label   MINE  @50,250 240x17\nlabel   Produces metal ore  @10,250 280x17\nlabel   Ready to Build", screens[2]);
		}

		/// <summary>
		/// A Mine that was never built must offer BUILD without STOP.
		/// </summary>
		[Fact]
		public void StopIsOfferedOnlyWhereItApplies()
		{
			string screen = Player.Play(Player.MoonOnSite + "click MINE; wait 2; screen").Split("== ")[1];
			Assert.Contains("button  BUILD", screen);
			Assert.DoesNotContain("button  STOP", screen);
		}

		/// <summary>
		/// The panel is opened after the IDLE and ALL tab clicks, and the 40-unit wait must still
		/// leave BUILD showing; pressing it must lead to a capture that starts with MoonGame.
		/// </summary>
		[Fact]
		public void APanelOpenedAfterATabClickStaysOpenOverTheRefreshes()
		{
			string[] screens = Player.Play(Player.MoonOnSite + "click IDLE; wait 1; click ALL; wait 1; click MINE; wait 40; screen; click BUILD; wait 25; screen").Split("== ");
			Assert.Contains("button  BUILD", screens[1]);
			Assert.StartsWith("MoonGame", screens[2]);
		}

		/// <summary>
		/// Before the scroll the SMELTER panel must not appear at x 911; after it, it does, but
		/// without BUILD while no ore is held. Two turns later the message windows are closed, the
		/// list is scrolled again, and BUILD must open the MoonGame room configuring the Smelter.
		/// </summary>
		[Fact]
		public void SmelterRowReachedByTheWheelBuildsOnceOreIsOnHand()
		{
			// The fifth row lies below the list's visible area until the wheel scrolls the list.
			string[] screens = Player.Play(Player.MineBuilt + "click SMELTER; wait 2; screen; scroll 150 400 -8; click SMELTER; wait 2; screen; " + Player.EndTurn + Player.EndTurn
				+ "click Close Window; wait 1; click INCOMING MESSAGE; wait 1; click INCOMING MESSAGE; wait 1; scroll 150 400 8; click SMELTER; wait 2; click BUILD; wait 25; screen").Split("== ");
			Assert.DoesNotContain("label   SMELTER  @911", screens[1]);
			Assert.Contains("label   SMELTER  @911", screens[2]);
			Assert.DoesNotContain("button  BUILD", screens[2]);
			Assert.StartsWith("MoonGame", screens[3]);
			Assert.Contains("CONFIGURING: SMELTER", screens[3]);
		}

		/// <summary>
		/// Finishing the first tutorial's goals must mark the mission complete in the room; after
		/// Return to Earth the mission must read COMPLETE and the total points must no longer be 0.
		/// </summary>
		[Fact]
		public void MeetingTheGoalsCompletesTheMission()
		{
			string[] screens = Player.Play(Player.LaunchTraining + "click Click to continue; wait 1; click TUTORIAL 1; wait 2; click SIMULATE; wait 20; "
				+ "click Click to continue; wait 2; click Create all; wait 3; click Click to continue; wait 2; click Create all; wait 5; click Complete; wait 10; screen; "
				+ "click Return to Earth; wait 20; screen").Split("== ");
			Assert.Contains("Goal achieved / Run the simulation", screens[1]);
			Assert.Contains("label   MISSION COMPLETE", screens[1]);
			Assert.Contains("label   COMPLETE", screens[2]);
			Assert.DoesNotContain("Total Points: 0", screens[2]);
		}

		/// <summary>
		/// Once the research is done, Improved Drilling must appear in Research management as a
		/// label, no longer as a button.
		/// </summary>
		[Fact]
		public void ResearchCompletesWhenEarthHoldsEnough()
		{
			string[] screens = Player.Play(ResearchStarted + "screen; " + Player.EndTurn + Player.EndTurn
				+ "click Research management; wait 2; screen").Split("== ");
			Assert.Contains("Researching: Improved Drilling", screens[1]);
			Assert.Contains("label   Improved Drilling  @", screens[2]);
			Assert.DoesNotContain("button  Improved Drilling", screens[2]);
		}

		[Fact]
		public void DisasterCanStrikeTheLastFacilityAndRepairIsOffered()
		{
			// The Mine is built after the Ore Freighter; with this seed of UnityEngine.Random the
			// disaster roll strikes on the sixth turn and picks the Mine, shown damaged a turn later.
			string turns = string.Concat(System.Linq.Enumerable.Repeat("click End Turn; wait 11; click Click to continue; wait 1; ", 7));
			// The seed is passed to Play after the script; another seed or turn count need not
			// strike the Mine.
			string[] screens = Player.Play(Player.MoonOnSite + "click ORE FREIGHTER; wait 2; click BUILD; wait 25; click Click to continue; wait 1; " + Player.Activations
				+ "click Complete; wait 10; click MINE; wait 2; click BUILD; wait 25; " + Player.Activations + "click Complete; wait 10; " + turns
				+ "click DAMAGED MINE; wait 2; screen; click REPAIR; wait 2; click DAMAGED MINE; wait 2; screen", "--seed", "27").Split("== ");
			Assert.Contains("label   DAMAGED MINE", screens[1]);
			Assert.Contains("button  REPAIR", screens[1]);
			Assert.Contains("label   REPAIRING", screens[2]);
		}

		/// <summary>
		/// UPGRADE must first open the room with UPGRADING: MINE; after completion and two turns
		/// the row at x 50 must read MINE 2 and no plain MINE row may remain there.
		/// </summary>
		[Fact]
		public void UpgradeGoesThroughTheRoomToTheUpgradedType()
		{
			// Mine 2 wants the Improved Drilling tech and components from a Smelter.
			string[] screens = Player.Play(ResearchStarted + Player.EndTurn + Player.EndTurn
				+ "click Research management; wait 2; click Nanofabrication; wait 2; click START; wait 2; click SMELTER; wait 2; click BUILD; wait 25; "
				+ Player.Activations + "click Complete; wait 10; " + Player.EndTurn + Player.EndTurn + Player.EndTurn + "click Deep Core Mining; wait 2; click START; wait 2; click MINE; wait 2; click UPGRADE; wait 25; screen; "
				+ Player.Activations + "click Complete; wait 10; " + Player.EndTurn + Player.EndTurn + "screen").Split("== ");
			Assert.Contains("UPGRADING: MINE", screens[1]);
			Assert.Contains("label   MINE 2  @50,", screens[2]);
			Assert.DoesNotContain("label   MINE  @50,", screens[2]);
		}

		[Fact]
		public void AFacilityShortOfItsInputRetries()
		{
			// The Research Lab burns the mission's fuel; each finished tech asks for the next one.
			string turns = string.Concat(System.Linq.Enumerable.Repeat(Player.EndTurn, 8));
			string shortTab = Player.Play(ResearchStarted + turns
				+ "click Research management; wait 2; click Nanofabrication; wait 2; click START; wait 2; " + turns
				+ "click Deep Core Mining; wait 2; click START; wait 2; " + turns + "click SHORT; wait 2; screen").Split("== ")[1];
			// The shortage must show both as 0 tons held and as Fuel Shortage on the Research Lab
			// row.
			Assert.Contains("label   0 tons", shortTab);
			Assert.Contains("label   RESEARCH LAB  @50,250 240x17\nlabel   Produces research  @10,250 280x17\nlabel   Fuel Shortage", shortTab);
		}
	}
}
