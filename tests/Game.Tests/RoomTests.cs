/*
 * Checks a facility's room in two ways. End-to-end tests use Player.Play scripts that solve the
 * training and Moon levels by repeated Create all activations and then read the planet screen.
 * In-process tests build BotController objects on bare GameObjects and call their methods
 * directly. Those tests set the static botsInMotion counter themselves and read the private
 * delivering field through reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The room: a facility's level solved by its robots through command activations.
	public class RoomTests
	{
		[Fact]
		public void TrainingLevelRunsToItsReportThroughActivations()
		{
			string[] screens = Player.Play(Player.LaunchTraining + "click Click to continue; wait 1; click TUTORIAL 1; wait 2; click SIMULATE; wait 20; screen; "
				+ "click Click to continue; wait 2; click Create all; wait 3; click Click to continue; wait 2; click Create all; wait 5; screen").Split("== ");
			Assert.StartsWith("tutorialGame", screens[1]);
			// This dump comes after SIMULATE, before any Create all has been clicked.
			Assert.Contains("4 Unlinked", screens[1]);
			Assert.Contains("label   MISSION TASK REPORT", screens[2]);
			Assert.Contains("button  Complete", screens[2]);
		}

		[Fact]
		public void CompleteLeavesTheFacilityBuildingWithItsEfficiency()
		{
			string[] screens = Player.Play(Player.MoonOnSite + "click MINE; wait 2; click BUILD; wait 25; click Click to continue; wait 1; " + Player.Activations + "screen; click Complete; wait 10; click MINE; wait 2; screen").Split("== ");
			Assert.StartsWith("MoonGame", screens[1]);
			// The room's efficiency, 112 %, is repeated by the facility row as 112% once Complete
			// has been pressed.
			Assert.Contains("label   112 %", screens[1]);
			Assert.StartsWith("Planetary", screens[2]);
			Assert.Contains("label   BUILDING", screens[2]);
			Assert.Contains("label   112%", screens[2]);
		}

		[Fact]
		public void AbandonRemovesThePendingFacility()
		{
			string[] screens = Player.Play(Player.MoonOnSite + "click MINE; wait 2; click BUILD; wait 25; click Click to continue; wait 1; " + Player.Activations + "click Complete; wait 10; click RESEARCH LAB; wait 2; click BUILD; wait 25; screen; click Abandon; wait 10; screen").Split("== ");
			Assert.Contains("CONFIGURING: RESEARCH LAB", screens[1]);
			Assert.StartsWith("Planetary", screens[2]);
			// The three lines must appear back to back, so the research lab's row reads Ready to
			// Build again after Abandon.
			Assert.Contains("label   RESEARCH LAB  @50,250 240x17\nlabel   Produces research  @10,250 280x17\nlabel   Ready to Build", screens[2]);
		}

		/// A robot made in this process as the room's prefab holds it: a body, its animated "robot" part
		/// and its work smoke.
		static BotController Bot(string name)
		{
			GameObject bot = new GameObject(name);
			bot.AddComponent<Rigidbody>();
			Animation moves = new GameObject("robot").AddComponent<Animation>();
			moves.AddClip("work");
			moves.transform.parent = bot.transform;
			BotController controller = bot.AddComponent<BotController>();
			controller.workSmoke = new GameObject("workSmoke");
			return controller;
		}

		[Fact]
		public void DraggingEndsAsTheLastMovingBotStops()
		{
			BotController first = Bot("Node:1"), second = Bot("Node:2");
			// The counter is set by hand to two; after one StopTraveling dragging is still
			// reported, and after the second the counter reaches 0 and dragging ends.
			BotController.botsInMotion = 2;
			first.StopTraveling();
			Assert.True(BotController.IsDragging);
			second.StopTraveling();
			Assert.False(BotController.IsDragging);
			Assert.Equal(0, BotController.botsInMotion);
		}

		[Fact]
		public void ClickThatMovesNothingKeepsTheDelivery()
		{
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			BotController bot = Bot("Node:3");
			GameObject target = new GameObject("R_Energy");
			target.AddComponent<LandingTarget>();
			// delivering is private, so it is set and read back through reflection.
			FieldInfo delivering = typeof(BotController).GetField("delivering", BindingFlags.NonPublic | BindingFlags.Instance);
			delivering.SetValue(bot, target.transform);
			// With auto sort on the click only tests the ground, and here the ray hits nothing.
			Assert.False(bot.goToLocation(true));
			// Same reference, not just an equal one: the click that moved nothing left the
			// delivery target in place.
			Assert.Same(target.transform, delivering.GetValue(bot));
		}
	}
}
