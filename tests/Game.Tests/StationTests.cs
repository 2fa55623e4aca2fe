/*
 * Tests the Earth station's tools. Most tests run Player.Play scripts and match the label, button
 * and position text of their screen dumps. The help viewers are also built in process and their
 * private methods called by reflection. Prefs writes a temporary prefs file for a chosen Earth
 * stock and Moon mission count; the run gets it through --prefs, and each such test deletes it
 * afterwards. The in-process tests set static state, Screen's size and GameMaster.source, before
 * using the viewers.
 */
using System;
using System.IO;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The Earth station's tools: market, resource viewer, research tree, help, tutorial guidance,
	/// volume and home buttons, and the editor-only prefs buttons.
	public class StationTests
	{
		/// <summary>
		/// Reaches the market through the Mars preview's MARKET button, the one offered where the
		/// launch is refused.
		/// </summary>
		const string Market = Player.Home + "click LAUNCH NEW MISSION; wait 2; click planet_mars; wait 2; click MARKET; wait 1; ";
		/// A Research Lab built on the Moon and two turns for its research to reach Earth.
		static readonly string Research = Player.MoonOnSite + "click RESEARCH LAB; wait 2; click BUILD; wait 25; click Click to continue; wait 1; "
			+ Player.Activations + "click Complete; wait 10; click End Turn; wait 8; click End Turn; wait 8; ";

		[Fact]
		public void TimeBarAfterTheTrainingMissionOffersTheStationTools()
		{
			string screen = Player.Play(Player.Home + "click Buy/Sell Resources; wait 1; screen").Split("== ")[1];
			Assert.Contains("button   (Resource viewer)", screen);
			Assert.Contains("button   (End Turn and advance time)", screen);
			Assert.Contains("label   Marketplace", screen);
		}

		[Fact]
		public void MarketSaleChangesCreditsAndTheResource()
		{
			string[] screens = Player.Play(Market + "screen; click Sell 5 units of Engines; wait 1; screen").Split("== ");
			Assert.Contains("label    20  @302,249", screens[1]);
			Assert.Contains("label   Credits : 100 m $", screens[1]);
			Assert.Contains("label    15  @302,249", screens[2]);
			// Selling 5 engines takes the stock from 20 to 15 and credits from 100 to 125, 5 m$
			// per unit in this sale.
			Assert.Contains("label   Credits : 125 m $", screens[2]);
		}

		[Fact]
		public void RefusedPurchaseChangesNothing()
		{
			string[] screens = Player.Play(Market + "click Not enough currency; wait 1; screen").Split("== ");
			// The BUY 25 button is captioned Not enough currency; clicking it leaves the stock at
			// 20 and credits at 100.
			Assert.Contains("button  BUY 25 (Not enough currency)", screens[1]);
			Assert.Contains("label    20  @302,249", screens[1]);
			Assert.Contains("label   Credits : 100 m $", screens[1]);
		}

		/// A prefs file for an anonymous player who comes back holding this Earth stock ("Name=qty,...") and
		/// this many Moon missions, "Moon 1" on.
		static string Prefs(string stock, int missions)
		{
			string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			string player = "{\"player_id\":\"-1\",\"player_name\":\"Ann\",\"world_clock\":0,\"total_points\":0,\"preferences\":\"{}\"}";
			// Each "Name=qty" entry becomes an Earth resource row with quantity and maxquantity
			// both qty and its index as instance id: "Credits=100" at index 0 gives id "0",
			// quantity 100.
			string resources = "[" + string.Join(",", stock.Split(',').Select((r, i) => "{\"resource_instance_id\":\"" + i + "\",\"mission_id\":\"Earth\",\"resource_definition_id\":\""
				+ r.Split('=')[0] + "\",\"quantity\":" + r.Split('=')[1] + ",\"maxquantity\":" + r.Split('=')[1] + "}")) + "]";
			// Missions are numbered from 1, so 7 gives "Moon 1" to "Moon 7", each with arrival,
			// is_complete and completion "0".
			string moons = "[" + string.Join(",", Enumerable.Range(1, missions).Select(i => "{\"mission_id\":\"" + i + "\",\"planet_id\":\"Moon\",\"name\":\"Moon " + i
				+ "\",\"arrival\":\"0\",\"is_complete\":\"0\",\"completion\":\"0\"}")) + "]";
			// One tab-separated line per table, each JSON value URL-escaped; with 0 missions the
			// GameMission value is empty, and Factory is always empty.
			File.WriteAllLines(file, new[] { "Player\t" + Uri.EscapeDataString(player), "GameMission\t" + Uri.EscapeDataString(missions > 0 ? moons : ""),
				"Factory\t", "Resource\t" + Uri.EscapeDataString(resources) });
			return file;
		}

		[Fact]
		public void MarketSellsTheAmountItChecksAndScrollsToTheLastRow()
		{
			string prefs = Prefs("Credits=100,Robots=50,Fuel=50,Engines=20,Research=0,Metal Ore=30,Components=30,Food=40,Nanotubes=30,Fissionables=10", 0);
			string[] screens = Player.Play("wait 15; click Buy/Sell Resources; wait 1; screen; click Sell 25 tons of Metal Ore; wait 1; scroll 500 400 -8; wait 1; screen",
				"--prefs", prefs).Split("== ");
			File.Delete(prefs);
			Assert.Contains("button  SELL 5 (Sell 5 bots of Robots)  @607,559", screens[1]);
			// Selling 25 of the 30 tons of Metal Ore leaves 5 and raises credits from 100 to 150,
			// 2 m$ per ton here.
			Assert.Contains("label   Credits : 150 m $", screens[2]);
			Assert.Contains("label    5  @302,", screens[2]);
			// The last row, cut by the list's lower edge, is brought into view by the wheel.
			Assert.Contains("button  SELL 5 (Sell 5 bots of Robots)  @607,454", screens[2]);
		}

		[Fact]
		public void ResourceViewerScrollsToTheLastMissionWithoutFacilities()
		{
			// Seven missions, so Moon 7 is reached only after scrolling the list.
			string prefs = Prefs("Credits=100,Robots=50,Fuel=50,Engines=20", 7);
			string output = Player.Play("wait 15; click Resource viewer; wait 1; click Robots; wait 1; scroll 500 400 -8; wait 1; click Moon 7; wait 10; screen", "--prefs", prefs);
			File.Delete(prefs);
			Assert.Contains("== Planetary", output);
			Assert.Contains("Mission: MOON 7", output);
		}

		[Fact]
		public void ResourceViewerChartsAResourceAndOpensAMission()
		{
			string[] screens = Player.Play(Player.MoonOnSite + "click Return to Earth; wait 20; click Resource viewer; wait 1; click Robots; wait 1; screen; "
				+ "click 2027A Corine; wait 10; screen").Split("== ");
			Assert.Contains("label   Resource : Robots", screens[1]);
			Assert.Contains("label   Earth  @132,257", screens[1]);
			// Earth holds 30.00 Robots after both launches, the same 30 bots PlanetTests reads on
			// the station.
			Assert.Contains("label   30.00  @282,269", screens[1]);
			Assert.Contains("button  2027A Corine", screens[1]);
			Assert.StartsWith("Planetary", screens[2]);
			Assert.Contains("Mission: 2027A CORINE", screens[2]);
		}

		[Fact]
		public void StartStoresTheResearchId()
		{
			string[] screens = Player.Play(Research + "click Research management; wait 1; screen; click Improved Drilling; wait 1; click START; wait 1; screen").Split("== ");
			Assert.Contains("label   Select a technology UPGRADE to research.", screens[1]);
			Assert.Contains("button  Improved Drilling / RESEARCH10", screens[1]);
			Assert.Contains("label   Deep Core Mining / Reseach30", screens[1]);
			Assert.Contains("Researching: Improved Drilling", screens[2]);
		}

		[Fact]
		public void HelpButtonPressedOpensTheScreensHelpViewer()
		{
			string[] screens = Player.Play(Player.Home + "screen; click View help graphics; wait 1; screen").Split("== ");
			Assert.DoesNotContain("texture   @949,55 91x60", screens[1]);
			// The help viewer is detected only by a texture of that position and size.
			Assert.Contains("texture   @949,55 91x60", screens[2]);
		}

		[Fact]
		public void TutorialSpotlightsItsTargetAndBlocksOtherClicks()
		{
			string[] screens = Player.Play("wait 15; click SKIP; wait 1; click Click to continue; wait 1; click Click to continue; wait 1; click Click to continue; wait 1; "
				+ "screen; click View help graphics; wait 1; screen; click LAUNCH NEW MISSION; wait 3; screen").Split("== ");
			Assert.Contains("label   Start a New Mission", screens[1]);
			Assert.Contains("texture   @0,0 30x768", screens[1]);
			// The click on the help icon outside the spotlight is swallowed: no help viewer opens.
			Assert.DoesNotContain("texture   @949,55 91x60", screens[2]);
			Assert.Contains("label   Start a New Mission", screens[2]);
			// The click on the spotlighted LAUNCH NEW MISSION goes through and opens location
			// selection.
			Assert.Contains("label   SELECT A MISSION LOCATION", screens[3]);
		}

		[Fact]
		public void VolumeSettingIsKept()
		{
			string output = Player.Play(Player.Home + "clickat 213 33; wait 1; clickat 312 600; wait 1; click Close; wait 1; "
				+ "click 2027A TUTORIAL; wait 2; click MANAGE MISSION; wait 10; clickat 213 33; wait 1; screen");
			Assert.Contains("== Planetary", output);
			// The slider on the planet screen must read 0.25, the value set earlier on the
			// station.
			Assert.Contains("slider  0.25  @212,589", output);
		}

		[Fact]
		public void HomeButtonOpensTheHomePage()
		{
			Assert.Contains("[page] open http://localhost:8089/", Player.Play("wait 15; clickat 34 33; wait 1"));
		}

		[Fact]
		public void EditorButtonsSaveThePrefsAndLoadThemBack()
		{
			string prefs = Path.Combine(Path.GetTempPath(), "editor-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			Player.Play(Player.Home + "click save prefs; wait 1; click load pfile; wait 1", "--editor", "--prefs", prefs);
			// Single fails if the save button wrote no file to the current directory or left more
			// than one; the content is compared as a whole.
			string saved = Directory.GetFiles(Directory.GetCurrentDirectory(), "*_prefs_save.txt").Single();
			Assert.Equal("_||__||__||_", File.ReadAllText(saved));
			// Loading back rewrites the --prefs file as four table lines with empty values.
			Assert.Equal(new[] { "Player\t", "GameMission\t", "Factory\t", "Resource\t" }, File.ReadAllLines(prefs));
			File.Delete(saved);
			File.Delete(prefs);
		}

		/// The help viewers of the station and planet screens (HelpImages) and of the room (TutorialImages).
		static MonoBehaviour[] HelpViewers()
		{
			// One viewer of each type, each added as a component to its own new GameObject.
			return new MonoBehaviour[] { new GameObject("Help").AddComponent<HelpImages>(), new GameObject("Help").AddComponent<TutorialImages>() };
		}

		static object Call(MonoBehaviour viewer, string method, params object[] args)
		{
			// Finds a non-public instance method by name and invokes it on the viewer; the result
			// comes back as object for the caller to cast.
			return viewer.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, args);
		}

		[Fact]
		public void HelpViewersFitALargeImageInsideTheScreen()
		{
			// Screen's size is set first; the limit box worked from it changes with these values.
			Screen.width = 1280;
			Screen.height = 720;
			foreach (MonoBehaviour viewer in HelpViewers())
			{
				// The limit box is 1080x630 reshaped to 700:460, so 958.7x630.
				UnityEngine.Rect shown = (UnityEngine.Rect)Call(viewer, "maxRect", new Texture2D(2000, 500));
				Assert.Equal(958.7, shown.width, 1);
				// A 2000x500 image has a 4:1 ratio, so at width 958.7 its height is 958.7 / 4 =
				// 239.7.
				Assert.Equal(239.7, shown.height, 1);
			}
		}

		[Fact]
		public void HelpViewersPlayOnlyTheLastVideoAsked()
		{
			// GameMaster.source is static, so this audio source stays set for later tests in the
			// process.
			GameMaster.source = new GameObject("GameMaster").AddComponent<AudioSource>();
			foreach (MonoBehaviour viewer in HelpViewers())
			{
				// The first video is still loading when the player steps on to the second.
				IEnumerator first = (IEnumerator)Call(viewer, "loadWWWMovie", "http://localhost:1/first.ogg");
				// Each coroutine is stepped by hand; the first MoveNext starts the first load
				// before the second is asked for.
				first.MoveNext();
				IEnumerator second = (IEnumerator)Call(viewer, "loadWWWMovie", "http://localhost:1/second.ogg");
				second.MoveNext();
				// At most 500 steps, 20 ms apart, about 10 seconds; stepping stops once the first
				// coroutine ends.
				for (int i = 0; i < 500 && first.MoveNext(); i++) Thread.Sleep(20);
				// The first load has finished, yet no texture is set, since a later one was asked
				// for.
				Assert.Null(viewer.GetType().GetField("movieTexture").GetValue(viewer));
				for (int i = 0; i < 500 && second.MoveNext(); i++) Thread.Sleep(20);
				// The texture is named after the second file.
				Assert.Equal("second", ((MovieTexture)viewer.GetType().GetField("movieTexture").GetValue(viewer)).name);
			}
		}
	}
}
