using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Game.Tests
{
	/// Runs the start as a player would: a fresh process fed commands on its standard input.
	static class Player
	{
		/// A new player through the first-time tutorial: the overview, the station's messages, the
		/// planet grid and its message, the training planet, its preview message and LAUNCH, to the
		/// planet screen.
		public const string LaunchTraining = "wait 15; click SKIP; wait 1; click Click to continue; wait 1; click Click to continue; wait 1; "
			+ "click Click to continue; wait 1; click LAUNCH NEW MISSION; wait 3; click Click to continue; wait 1; click planet_tutorial; wait 3; "
			+ "click Click to Continue; wait 1; click LAUNCH; wait 10; ";
		/// Then back to the Earth station.
		public const string Home = LaunchTraining + "click Click to continue; wait 1; click Return to Earth; wait 20; ";
		/// Then a Moon mission launched and brought to its planet by End Turn.
		public const string MoonOnSite = Home + "click LAUNCH NEW MISSION; wait 2; click planet_moon; wait 2; click LAUNCH; wait 10; click Click to continue; wait 1; "
			+ "click Click to Continue; wait 1; click End Turn; wait 8; click INCOMING MESSAGE; wait 1; ";
		/// Enough command activations to finish a room's level.
		public static readonly string Activations = string.Concat(Enumerable.Repeat("click Create all; wait 2; ", 14));
		/// Then the Moon's Mine built: its room solved and Complete.
		public static readonly string MineBuilt = MoonOnSite + "click MINE; wait 2; click BUILD; wait 25; click Click to continue; wait 1; " + Activations + "click Complete; wait 10; ";
		public const string EndTurn = "click End Turn; wait 8; click Click to continue; wait 1; ";

		public static string Play(string commands, params string[] options)
		{
			string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			ProcessStartInfo start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
			};
			start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Start.dll"));
			start.ArgumentList.Add("--prefs");
			start.ArgumentList.Add(prefs);
			foreach (string o in options) start.ArgumentList.Add(o);
			using (Process p = Process.Start(start))
			{
				System.Text.StringBuilder errors = new System.Text.StringBuilder();
				p.ErrorDataReceived += (s, e) => { if (errors.Length < 2000) errors.AppendLine(e.Data); };
				p.BeginErrorReadLine();
				p.StandardInput.Write(commands.Replace("; ", "\n") + "\n");
				p.StandardInput.Close();
				string output = p.StandardOutput.ReadToEnd();
				if (!p.WaitForExit(300000)) p.Kill();
				File.Delete(prefs);
				return output + errors;
			}
		}
	}
}
