// Tests of the stand-in for the game's web server (stubs/Server) with a logged-in player. The
// client's base is fixed (demo mode, DataBase.cs), so the server runs on port 8089, started and
// stopped by each test; the tests of this assembly run one at a time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Every test that needs the server creates it in a using block, so the process is killed when
	/// the block ends, even after a failed assertion.
	/// </summary>
	public class ServerTests
	{
		/// <summary>
		/// Passed to the server as its --port argument, used in the state URL and probed by
		/// PortInUse.
		/// </summary>
		const int Port = 8089;

		/// The stand-in server as a process; its standard output, one line per request, is kept.
		sealed class Server : IDisposable
		{
			readonly Process process;
			/// <summary>
			/// Collects every stdout and stderr line; the handlers run on other threads, so each
			/// access takes a lock on this list.
			/// </summary>
			readonly List<string> lines = new List<string>();
			/// <summary>
			/// Set by the first stdout line that starts with "listening".
			/// </summary>
			readonly ManualResetEventSlim ready = new ManualResetEventSlim();

			public Server()
			{
				// An occupied port fails the test here, with this message, before any process is
				// started.
				Assert.False(PortInUse(), "port " + Port + " is already in use: stop the server running there");
				ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
				start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
				start.ArgumentList.Add("--port");
				start.ArgumentList.Add(Port.ToString());
				process = Process.Start(start);
				// Handlers are attached before BeginOutputReadLine, so no line is missed; a null
				// Data marks the end of the stream and is dropped.
				process.OutputDataReceived += (s, e) => { if (e.Data == null) return; lock (lines) lines.Add(e.Data); if (e.Data.StartsWith("listening")) ready.Set(); };
				process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				// Waits up to 30 seconds; a server that exited, or never printed its listening
				// line, fails with the collected log in the message.
				Assert.True(ready.Wait(30000) && !process.HasExited, "the server did not start: " + Log);
			}

			public string Log { get { lock (lines) return string.Join("\n", lines); } }
			/// The lines that start so; a line printed just now may still be on its way, so this waits a little for one.
			public List<string> Lines(string start)
			{
				// Polls up to 21 times, 100 ms apart, about 2 seconds in all; a nonempty match
				// returns at once, and an empty list returns only after the last try, so callers
				// expecting no lines pay the full wait.
				for (int i = 0; ; i++)
				{
					List<string> found;
					lock (lines) found = lines.Where(l => l.StartsWith(start)).ToList();
					if (found.Count > 0 || i == 20) return found;
					Thread.Sleep(100);
				}
			}

			public JsonElement Player(string id)
			{
				using (HttpClient client = new HttpClient())
				{
					// Fetches the server's whole state synchronously; First throws if no player
					// has the given player_id.
					string text = client.GetStringAsync("http://localhost:" + Port + "/any/state.json").Result;
					return JsonDocument.Parse(text).RootElement.GetProperty("players").EnumerateArray().First(p => p.GetProperty("player_id").GetString() == id);
				}
			}

			public void Dispose()
			{
				// Kills the process only if it is still running, then waits at most 10 seconds for
				// it to exit.
				if (!process.HasExited) process.Kill();
				process.WaitForExit(10000);
				process.Dispose();
			}
		}

		static bool PortInUse()
		{
			// A connection that succeeds means something listens on the port; a refused one throws
			// SocketException, which counts as free.
			try { using (TcpClient c = new TcpClient()) { c.Connect("localhost", Port); return true; } }
			catch (SocketException) { return false; }
		}

		static Dictionary<string, double> Earth(JsonElement player)
		{
			// Only rows whose mission_id is "Earth" are kept, keyed by resource definition id;
			// ToDictionary throws if an id appears twice.
			return player.GetProperty("resources").EnumerateArray()
				.Where(r => r.GetProperty("mission_id").GetString() == "Earth")
				.ToDictionary(r => r.GetProperty("resource_definition_id").GetString(), r => r.GetProperty("quantity").GetDouble());
		}

		[Fact]
		public void FirstRunCreatesTheEarthStockOnTheServerAndASecondRunReadsItBack()
		{
			using (Server server = new Server())
			{
				string first = Player.Play("wait 20; screen", "--player", "42", "--name", "Ann");
				Assert.Contains("== MissionSelection", first);
				Assert.Contains("LAUNCH NEW MISSION", first);
				Assert.DoesNotContain("A problem has occurred", first);
				// Four creations on the first run, one per starting resource, matching the
				// four-entry stock checked next.
				Assert.Equal(4, server.Lines("newresource player=42 Earth").Count(l => l.EndsWith("created")));
				Dictionary<string, double> earth = Earth(server.Player("42"));
				Assert.Equal(new Dictionary<string, double> { { "Credits", 100 }, { "Robots", 50 }, { "Fuel", 50 }, { "Engines", 20 } }, earth);

				string second = Player.Play("wait 20; screen", "--player", "42", "--name", "Ann");
				Assert.Contains("LAUNCH NEW MISSION", second);
				// On the second run the server reports the four existing resources, the
				// newresource count is still four, and four resources are stored, so nothing was
				// created again.
				Assert.Single(server.Lines("servercheckanddata player=42 name=Ann known missions=0 factories=0 resources=4"));
				Assert.Equal(4, server.Lines("newresource").Count);
				Assert.Equal(4, server.Player("42").GetProperty("resources").GetArrayLength());
			}
		}

		[Fact]
		public void WithoutAServerALoggedInPlayerGetsTheServerProblemScreen()
		{
			// Unlike the other server tests, this one needs the port free.
			Assert.False(PortInUse(), "port " + Port + " is in use: this test needs no server there");
			string output = Player.Play("wait 10; screen", "--player", "42", "--name", "Ann");
			Assert.Contains("A problem has occurred on the server, and the game cannot continue", output);
			Assert.Contains("[RD ERROR: Communication problem ]", output);
			Assert.Contains("HOME (Return to Home Page)", output);
		}

		[Fact]
		public void LaunchingAMissionLoggedInCreatesItOnTheServer()
		{
			using (Server server = new Server())
			{
				string output = Player.Play(Player.LaunchTraining + "screen", "--player", "47", "--name", "Flo");
				Assert.Contains("== Planetary", output);
				// Exactly one newmission line for the Tutorial planet.
				Assert.Single(server.Lines("newmission player=47 planet=Tutorial -> mission "));
				JsonElement mission = server.Player("47").GetProperty("missions").EnumerateArray().Single();
				Assert.Equal("Tutorial", mission.GetProperty("planet_id").GetString());
				// The client names the mission and sends the name in the batch that follows the launch.
				Assert.EndsWith("Tutorial", mission.GetProperty("name").GetString());
			}
		}

		[Fact]
		public void LevelBankFetchesSolvesAndSendsEachLevel()
		{
			using (Server server = new Server())
			{
				Player.Play("wait 20", "--player", "48", "--name", "Gus");
				// Three levels are fetched; from each updatelevel line the text between " level="
				// and " performance" is taken, and sorting makes the comparison independent of
				// send order.
				Assert.Equal(3, server.Lines("getlevel player=48 -> instance").Count);
				Assert.Equal(new[] { "level1 edges=2", "level2 edges=4", "level3 edges=4" },
					server.Lines("updatelevel player=48").Select(l => l.Split(" level=")[1].Split(" performance")[0]).OrderBy(l => l));
				// Every updatelevel line carries options=auto.
				Assert.All(server.Lines("updatelevel player=48"), l => Assert.Contains("options=auto", l));
			}
		}

		/// A logged-in player's rooms take more activations than Player.Activations gives.
		static readonly string Room = "click BUILD; wait 25; click Click to continue; wait 1; " + Player.Activations + Player.Activations + Player.Activations + "click Complete; wait 10; ";

		static string[] History(JsonElement player)
		{
			// preferences is itself a JSON string, so it is parsed a second time; its ehist field
			// is split on '|' into entries.
			return JsonDocument.Parse(player.GetProperty("preferences").GetString()).RootElement.GetProperty("ehist").GetString().Split('|');
		}

		[Fact]
		public void ANewGoalIsAnnouncedOnceAcrossLogins()
		{
			using (Server server = new Server())
			{
				// 20 tons of ore from the Mine bring the new goal Make components.
				Player.Play(Player.MoonOnSite + "click MINE; wait 2; " + Room + Player.EndTurn + Player.EndTurn + Player.EndTurn + "wait 20", "--player", "53", "--name", "Kim");
				// Single with a predicate requires exactly one matching entry after the first
				// session.
				Assert.Single(History(server.Player("53")), e => e.StartsWith("NG_") && e.EndsWith("_MoonParts_"));
				Player.Play("wait 30; click Close Window; wait 1; clickat 100 280; wait 5; click MANAGE MISSION; wait 10; " + Player.EndTurn + Player.EndTurn + "wait 20", "--player", "53", "--name", "Kim");
				// After logging in again and ending two more turns there must still be exactly
				// one, not a second copy.
				Assert.Single(History(server.Player("53")), e => e.StartsWith("NG_") && e.EndsWith("_MoonParts_"));
			}
		}

		[Fact]
		public void AnOreFreighterCycleThatRestartsAtOnceIsSaved()
		{
			using (Server server = new Server())
			{
				// Both the ore freighter's and the mine's rooms are solved, then eight turns are
				// ended.
				Player.Play(Player.MoonOnSite + "click ORE FREIGHTER; wait 2; " + Room + "click MINE; wait 2; " + Room
					+ string.Concat(Enumerable.Repeat(Player.EndTurn, 8)) + "wait 20", "--player", "54", "--name", "Lea");
				JsonElement player = server.Player("54");
				// Single throws unless exactly one OreFreighter factory is stored.
				JsonElement freighter = player.GetProperty("factories").EnumerateArray().Single(f => f.GetProperty("factory_type").GetString() == "OreFreighter");
				Assert.Equal("producing", freighter.GetProperty("status").GetString());
				// Its completion day lies ahead of the world clock, not at a cycle already paid.
				int due = freighter.GetProperty("production_progress").GetInt32(), clock = player.GetProperty("world_clock").GetInt32();
				// Both values are read as integers; the completion day must be strictly greater
				// than the world clock.
				Assert.True(due > clock, "completion day " + due + ", world clock " + clock);
			}
		}
	}
}
