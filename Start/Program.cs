// The start: plays the web player's part. It registers the scenes, loads the first one, runs
// frames and reads commands from standard input, one a line, until the end of the input:
//   wait SECONDS | frames N | screen | click TEXT | clickat X Y | clickobj NAME | scroll X Y N | key NAME | quit
// (scroll: the wheel turned N notches over a point, negative towards the user)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using StandIn;

public static class Program
{
	public static int Main(string[] args)
	{
		Options(args);
		Boot();
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			if (!Command(line, Console.Out)) break;
		}
		return 0;
	}

	/// What the web page knows of the logged-in player, sent to the game when it asks.
	static readonly Dictionary<string, string> page = new Dictionary<string, string>();

	/// Reads the start's options: --editor, --screen WxH, --prefs FILE, --seed N (UnityEngine.Random's
	/// seed), and --player ID --name NAME
	/// [--cookie C], which play the web page of a logged-in player.
	public static void Options(string[] args)
	{
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--editor": Application.isEditor = true; break;
				case "--screen":
					string[] wh = args[++i].Split('x');
					Screen.width = int.Parse(wh[0]);
					Screen.height = int.Parse(wh[1]);
					break;
				case "--prefs": PlayerPrefs.path = args[++i]; PlayerPrefs.Reload(); break;
				case "--seed": UnityEngine.Random.seed = int.Parse(args[++i]); break;
				case "--player": page["player_id"] = args[++i]; break;
				case "--name": page["player_name"] = args[++i]; break;
				case "--cookie": page["cook"] = args[++i]; break;
				default: throw new ArgumentException("unknown option " + args[i]);
			}
		}
	}

	/// A fresh player: the scenes registered and the loader scene loaded.
	public static void Boot()
	{
		Runtime.Reset();
		Resources.root = Path.Combine(AppContext.BaseDirectory, "Resources");
		if (page.Count > 0)
		{
			// The page's script answers getGameData by sending the player to the Main Camera.
			Application.isWebPlayer = true;
			Application.externalCall = (function, arguments) =>
			{
				Console.WriteLine("[page] " + function);
				if (function == "getGameData")
					GameObject.Find("Main Camera").SendMessage("jsCommFunction", string.Join("&", page.Select(kv => kv.Key + "=" + kv.Value)));
			};
		}
		Scenes.Register();
		Runtime.LoadScene(0);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Runtime.Frame();
	}

	public static void Wait(float seconds)
	{
		Frames(Mathf.CeilToInt(seconds / Runtime.FrameTime));
	}

	/// Runs one command; false ends the session.
	public static bool Command(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "": break;
			case "wait": Wait(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
			case "frames": Frames(int.Parse(rest)); break;
			case "screen": PrintScreen(output); break;
			case "click":
				GUIRecord target = Find(rest);
				if (target == null) output.WriteLine("no button " + rest);
				else ClickAt(target.rect.center);
				break;
			case "clickat":
				string[] xy = rest.Split(' ');
				ClickAt(new Vector2(float.Parse(xy[0]), float.Parse(xy[1])));
				break;
			case "clickobj":
				GameObject shown = GameObject.Find(rest);
				if (shown == null)
					foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
						if (t.name.StartsWith(rest)) { shown = t.gameObject; break; }
				if (shown == null) { output.WriteLine("no object " + rest); break; }
				Vector3 at = Camera.main.WorldToScreenPoint(shown.transform.position);
				ClickAt(new Vector2(at.x, Screen.height - at.y));
				break;
			case "scroll":
				string[] wheel = rest.Split(' ');
				PointAt(new Vector2(float.Parse(wheel[0]), float.Parse(wheel[1])));
				Input.mouseScrollDelta = new Vector2(0, float.Parse(wheel[2]));
				Frames(1);
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
				Input.SetKey(key, true);
				Frames(1);
				Input.SetKey(key, false);
				Frames(1);
				break;
			case "quit": return false;
			default: output.WriteLine("unknown command " + words[0]); break;
		}
		return true;
	}

	/// The button drawn last frame whose text or tooltip holds the text (or whose image is named so),
	/// an exact text first; else
	/// a label with that text, drawn over a button as the game often does.
	public static GUIRecord Find(string text)
	{
		List<GUIRecord> buttons = GUI.Drawn.Where(r => r.clickable).ToList();
		return buttons.LastOrDefault(r => GUI.StripTags(r.text).Trim() == text)
			?? buttons.LastOrDefault(r => GUI.StripTags(r.text).Contains(text) || r.tooltip.Contains(text) || r.texture == text)
			?? GUI.Drawn.LastOrDefault(r => r.kind == "label" && GUI.StripTags(r.text).Trim() == text);
	}

	/// Moves the mouse to a point in GUI coordinates and clicks there: a button fires on the release.
	public static void ClickAt(Vector2 at)
	{
		PointAt(at);
		Input.SetMouse(0, true);
		Frames(1);
		Input.SetMouse(0, false);
		Frames(1);
	}

	/// Moves the mouse to a point in GUI coordinates and runs a frame there.
	static void PointAt(Vector2 at)
	{
		Input.mousePosition = new Vector3(at.x, Screen.height - at.y, 0);
		Frames(1);
	}

	/// Prints the last frame's labels, buttons and textures with their rects.
	public static void PrintScreen(TextWriter output)
	{
		output.WriteLine("== " + Application.loadedLevelName + " at " + Time.time.ToString("0.0") + "s");
		List<GUIRecord> shown = new List<GUIRecord>();
		foreach (GUIRecord r in GUI.Drawn)
		{
			// A glowing label is the same text drawn many times a pixel apart: it shows once.
			if (shown.Any(s => s.kind == r.kind && s.text == r.text && s.texture == r.texture && Vector2.Distance(s.rect.position, r.rect.position) < 6)) continue;
			shown.Add(r);
			string what = r.kind == "texture" ? r.texture : GUI.StripTags(r.text).Replace("\n", " / ");
			if (r.kind != "texture" && what.Trim() == "" && r.texture != null) what = "<" + r.texture + ">";
			string tip = r.tooltip != "" ? " (" + r.tooltip + ")" : "";
			output.WriteLine(string.Format("{0,-7} {1}{2}  @{3:0},{4:0} {5:0}x{6:0}", r.kind, what, tip, r.rect.x, r.rect.y, r.rect.width, r.rect.height));
		}
	}
}
