// Stand-in for the game's web server: what it holds (players with their missions, factories and
// resources, the levels of its data folder, the game instances it handed out, the requests it
// records) and the answer to each request, computed from the form fields and that state. The reply
// shapes follow what DataBase.cs parses: ids are JSON strings, counters JSON integers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Xml.Linq;

namespace StandIn.Server
{
	/// A level of the data folder: <name>.instance.xml, <name>.dictionary.xml and, if present, <name>.points_to_graph.xml.
	public class Level
	{
		public string Name, Instance, Dictionary, PointsToGraph;
		public long ConstraintCount, Complexity;
	}

	public class Player
	{
		public string Id, Name, Cookie = "", Preferences = "", Level = "";
		public long WorldClock, TotalPoints, GamesAttempted, AccumulatedTime, SolutionsFound, FirstToPlay;
		public List<Dictionary<string, object>> Missions = new List<Dictionary<string, object>>();
		public List<Dictionary<string, object>> Factories = new List<Dictionary<string, object>>();
		public List<Dictionary<string, object>> Resources = new List<Dictionary<string, object>>();
		public bool BankEmptyTold;
	}

	/// A level handed out, to a factory (comm_newfactory) or to the level bank (comm_getlevel).
	public class Handout
	{
		public string Id, Level, PlayerId, FactoryId, Via;
		public long Solutions;
	}

	public class Store
	{
		public readonly List<Level> Levels = new List<Level>();
		readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
		readonly List<Handout> handouts = new List<Handout>();
		readonly List<Dictionary<string, object>> records = new List<Dictionary<string, object>>();
		readonly string data;
		readonly string tutorialTable;
		string anonymousPreferences = "";
		long nextId = 1;

		static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public Store(string dataFolder)
		{
			data = dataFolder;
			string levels = Path.Combine(data, "levels");
			if (Directory.Exists(levels))
				foreach (string file in Directory.GetFiles(levels, "*.instance.xml").OrderBy(f => f, StringComparer.Ordinal))
				{
					string name = Path.GetFileName(file);
					name = name.Substring(0, name.Length - ".instance.xml".Length);
					Level level = new Level { Name = name, Instance = File.ReadAllText(file) };
					level.Dictionary = ReadIfThere(Path.Combine(levels, name + ".dictionary.xml"));
					level.PointsToGraph = ReadIfThere(Path.Combine(levels, name + ".points_to_graph.xml"));
					XDocument instance = XDocument.Parse(level.Instance);
					level.ConstraintCount = instance.Descendants("pointer-flow").Count() + instance.Descendants("write").Count() + instance.Descendants("memcpy").Count();
					level.Complexity = level.Dictionary == "" ? 0 : XDocument.Parse(level.Dictionary).Descendants("memory-element").Count();
					Levels.Add(level);
				}
			// The tutorial image table (screen, file; tab-separated), sent as the initial read's last section.
			tutorialTable = ReadIfThere(Path.Combine(data, "tutorialimages.txt"));
		}

		static string ReadIfThere(string path) { return File.Exists(path) ? File.ReadAllText(path) : ""; }

		string NewId() { return (nextId++).ToString(CultureInfo.InvariantCulture); }

		/// Answers one comm_*.php / savediary.php request.
		public string Handle(string request, Dictionary<string, string> form, string baseUrl)
		{
			switch (request)
			{
				case "comm_servercheckanddata": return ReadPlayer(form, baseUrl);
				case "comm_newresource": return NewResource(form);
				case "comm_newmissionandresources": return NewMission(form);
				case "comm_newfactory": return NewFactory(form);
				case "comm_batchupdate": return Batch(form);
				case "comm_getlevel": return GetLevel(form);
				case "comm_plainupdate":
					anonymousPreferences = Field(form, "player_data");
					Console.WriteLine("plainupdate anonymous preferences=" + anonymousPreferences.Length + " chars");
					return "1";
				default: return Record(request, form);
			}
		}

		static string Field(Dictionary<string, string> form, string name)
		{
			string value;
			return form.TryGetValue(name, out value) ? value : "";
		}

		/// A number as the client writes it: float.ToString() in any culture ("0.75", "0,75", "1.2E+07").
		static double Number(string text)
		{
			double value;
			double.TryParse((text ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
		}

		static long Whole(string text)
		{
			long value;
			return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (long)Math.Round(Number(text));
		}

		static string Json(object value) { return JsonSerializer.Serialize(value, json); }

		Player Known(Dictionary<string, string> form)
		{
			Player p;
			return players.TryGetValue(Field(form, "player_id"), out p) ? p : null;
		}

		static Dictionary<string, object> Find(List<Dictionary<string, object>> rows, string key, string id)
		{
			return rows.FirstOrDefault(r => (string)r[key] == id);
		}

		static Dictionary<string, object> Wrap(string name, Dictionary<string, object> row)
		{
			return new Dictionary<string, object> { { name, row } };
		}

		// ---- comm_servercheckanddata: the initial read of a logged-in player

		string ReadPlayer(Dictionary<string, string> form, string baseUrl)
		{
			string id = Field(form, "player_id");
			if (id == "" || id == "-1") return "ERROR: no player id";
			Player p;
			bool created = !players.TryGetValue(id, out p);
			if (created) players[id] = p = new Player { Id = id, Name = Field(form, "player_name") };
			if (Field(form, "player_name") != "") p.Name = Field(form, "player_name");
			p.Cookie = Field(form, "cookie");

			Dictionary<string, object> info = new Dictionary<string, object> {
				{ "player_id", p.Id }, { "player_name", p.Name }, { "world_clock", p.WorldClock }, { "total_points", p.TotalPoints },
				{ "games_attempted", p.GamesAttempted }, { "accumulated_time", p.AccumulatedTime }, { "solutions_found", p.SolutionsFound },
				{ "first_to_play", p.FirstToPlay }, { "preferences", p.Preferences }, { "level", p.Level } };
			// A factory whose landing never finished (status "") or whose mission is gone is not sent.
			List<object> factories = p.Factories
				.Where(f => (string)f["status"] != "" && Find(p.Missions, "mission_id", (string)f["mission_id"]) != null)
				.Select(f => (object)Wrap("factory", f)).ToList();
			List<string> sections = new List<string> {
				Json(Wrap("player", info)), Json(factories),
				Json(p.Missions.Select(m => Wrap("mission", m)).ToList()),
				Json(p.Resources.Select(r => Wrap("resource", r)).ToList()),
				Json(new Dictionary<string, object> { { "cbhome", baseUrl + "demo.php/" } }) };
			if (tutorialTable != "")
				sections.Add(string.Join("\n", tutorialTable.Replace("\r", "").Split('\n').Where(l => l.Trim() != "" && !l.StartsWith("#")).Select(l => l.Replace("\t", "_TAB_"))) + "\n");
			Console.WriteLine("servercheckanddata player=" + p.Id + " name=" + p.Name + (created ? " new" : " known") + " missions=" + p.Missions.Count
				+ " factories=" + factories.Count + " resources=" + p.Resources.Count + " world_clock=" + p.WorldClock);
			return string.Join("(__GAP__)", sections);
		}

		// ---- comm_newresource: one resource row

		string NewResource(Dictionary<string, string> form)
		{
			Player p = Known(form);
			if (p == null) return "error: unknown player";
			string mission = Field(form, "mission_id"), resource = Field(form, "resource_definition_id");
			if (resource == "") return "error: no resource_definition_id";
			if (mission != "Earth" && Find(p.Missions, "mission_id", mission) == null) return "error: unknown mission " + mission;
			if (form.ContainsKey("world_clock")) p.WorldClock = Whole(Field(form, "world_clock"));
			Dictionary<string, object> row = p.Resources.FirstOrDefault(r => (string)r["mission_id"] == mission && (string)r["resource_definition_id"] == resource);
			bool created = row == null;
			if (created)
			{
				row = new Dictionary<string, object> { { "resource_instance_id", NewId() }, { "player_id", p.Id }, { "mission_id", mission }, { "resource_definition_id", resource } };
				p.Resources.Add(row);
			}
			row["quantity"] = Number(Field(form, "quantity"));
			row["maxquantity"] = Number(Field(form, "maxquantity"));
			Console.WriteLine("newresource player=" + p.Id + " " + mission + " " + resource + " quantity=" + row["quantity"]
				+ " -> resource " + row["resource_instance_id"] + (created ? " created" : " existing"));
			return Json(row);
		}

		// ---- comm_newmissionandresources: a launch pays from Earth and loads the mission

		string NewMission(Dictionary<string, string> form)
		{
			Player p = Known(form);
			if (p == null) return "error: unknown player";
			string planet = Field(form, "planet_id");
			if (planet == "") return "error: no planet_id";
			if (form.ContainsKey("world_clock")) p.WorldClock = Whole(Field(form, "world_clock"));
			string[] ids = Field(form, "resids").Split(','), amounts = Field(form, "resQty").Split(',');
			// The client pays only from stock it holds on Earth; a cost with no Earth row at all is refused.
			foreach (string id in ids)
				if (id.Trim() != "" && !p.Resources.Any(r => (string)r["mission_id"] == "Earth" && (string)r["resource_definition_id"] == id.Trim()))
					return "error: no " + id.Trim() + " on Earth for player " + p.Id;
			Dictionary<string, object> mission = new Dictionary<string, object> {
				{ "mission_id", NewId() }, { "player_id", p.Id }, { "planet_id", planet }, { "name", "" },
				{ "completion", Field(form, "completion") == "" ? "0" : Field(form, "completion") },
				{ "arrival", Whole(Field(form, "arrival")) }, { "is_complete", Whole(Field(form, "is_complete")) },
				{ "summary", Field(form, "summary") } };
			p.Missions.Add(mission);

			List<Dictionary<string, object>> touched = new List<Dictionary<string, object>>();
			List<string> paid = new List<string>();
			for (int i = 0; i < ids.Length; i++)
			{
				string resource = ids[i].Trim();
				if (resource == "") continue;
				double amount = i < amounts.Length ? Number(amounts[i]) : 0;
				Dictionary<string, object> earth = p.Resources.First(r => (string)r["mission_id"] == "Earth" && (string)r["resource_definition_id"] == resource);
				earth["quantity"] = (double)earth["quantity"] - amount;
				if (!touched.Contains(earth)) touched.Add(earth);
				paid.Add(resource + " " + amount.ToString(CultureInfo.InvariantCulture));
				if (resource == "Credits") continue;
				Dictionary<string, object> cargo = new Dictionary<string, object> { { "resource_instance_id", NewId() }, { "player_id", p.Id },
					{ "mission_id", (string)mission["mission_id"] }, { "resource_definition_id", resource }, { "quantity", amount }, { "maxquantity", amount } };
				p.Resources.Add(cargo);
				touched.Add(cargo);
			}
			Console.WriteLine("newmission player=" + p.Id + " planet=" + planet + " -> mission " + mission["mission_id"] + " arrival=" + mission["arrival"]
				+ " paid " + (paid.Count == 0 ? "nothing" : string.Join(", ", paid)));
			Dictionary<string, object> reply = new Dictionary<string, object>();
			reply["mission"] = mission.Where(kv => kv.Key != "name" && kv.Key != "summary").ToDictionary(kv => kv.Key, kv => kv.Value);
			reply["resources"] = touched;
			return Json(reply);
		}

		// ---- levels handed out

		long PlayedCount(string level) { return handouts.Where(h => h.Level == level).Sum(h => h.Solutions); }

		Handout HandOut(Level level, Player p, string factoryId, string via)
		{
			Handout h = new Handout { Id = NewId(), Level = level.Name, PlayerId = p.Id, FactoryId = factoryId, Via = via };
			handouts.Add(h);
			return h;
		}

		Dictionary<string, object> LevelFields(Level level, Handout h)
		{
			return new Dictionary<string, object> {
				{ "game_instance_id", h.Id }, { "game_instance_data", level.Instance }, { "game_dictionary", level.Dictionary },
				{ "points_to_graph", level.PointsToGraph }, { "constraint_count", level.ConstraintCount }, { "complexity", level.Complexity },
				{ "played_count", PlayedCount(level.Name) } };
		}

		// ---- comm_newfactory: a new factory with a level, or a new level for an existing one (reusefactory)

		string NewFactory(Dictionary<string, string> form)
		{
			Player p = Known(form);
			if (p == null) return "error: unknown player";
			string missionId = Field(form, "mission_id"), type = Field(form, "factory_type"), reuse = Field(form, "reusefactory");
			if (Find(p.Missions, "mission_id", missionId) == null) return "error: unknown mission " + missionId;
			if (type == "") return "error: no factory_type";
			if (Levels.Count == 0) return "error: no levels in the data folder";
			if (form.ContainsKey("world_clock")) p.WorldClock = Whole(Field(form, "world_clock"));
			// The level this player has been handed least often, in name order.
			Level level = Levels.OrderBy(l => handouts.Count(h => h.PlayerId == p.Id && h.Level == l.Name)).First();

			Dictionary<string, object> factory;
			Dictionary<string, object> reply;
			if (reuse != "")
			{
				factory = Find(p.Factories, "factory_id", reuse);
				if (factory == null) return "error: unknown factory " + reuse;
				Handout h = HandOut(level, p, reuse, "factory");
				reply = LevelFields(level, h);
				reply["game_instance_id"] = factory["game_instance_id"];
				reply["newgid"] = h.Id;
				foreach (string key in new[] { "game_instance_data", "game_dictionary", "points_to_graph", "constraint_count", "complexity", "played_count" })
					factory[key] = reply[key];
				factory["game_instance_id"] = h.Id;
			}
			else
			{
				string factoryId = NewId();
				Handout h = HandOut(level, p, factoryId, "factory");
				factory = new Dictionary<string, object> {
					{ "factory_id", factoryId }, { "mission_id", missionId }, { "player_id", p.Id }, { "factory_type", type },
					{ "location", Field(form, "location") }, { "efficiency", 1.0 }, { "creation_date", Whole(Field(form, "creation_date")) },
					{ "production_progress", -1L }, { "satisfied", 0L }, { "condition", "" }, { "status", "" }, { "auto", 1L } };
				foreach (KeyValuePair<string, object> kv in LevelFields(level, h)) factory[kv.Key] = kv.Value;
				// No game_instance key: the client copies it from game_instance_id (and a second one throws at load).
				p.Factories.Add(factory);
				reply = new Dictionary<string, object>(factory);
				reply["satisfied"] = false;
			}
			Console.WriteLine("newfactory player=" + p.Id + " mission=" + missionId + " type=" + type + (reuse != "" ? " reuse=" + reuse : "")
				+ (Field(form, "tutorial") != "" ? " tutorial=" + Field(form, "tutorial") : "") + " -> factory " + factory["factory_id"]
				+ " instance " + factory["game_instance_id"] + " level " + level.Name);
			return Json(reply);
		}

		// ---- comm_batchupdate: absolute values of changed records

		string Batch(Dictionary<string, string> form)
		{
			Player p = Known(form);
			if (p == null) return "error: unknown player";
			int applied = 0, ignored = 0;
			foreach (Dictionary<string, string> r in Records(Field(form, "factory_data"), "_f_"))
			{
				Dictionary<string, object> f = Find(p.Factories, "factory_id", Field(r, "factory_id"));
				if (f == null) { ignored++; continue; }
				foreach (KeyValuePair<string, string> kv in r)
					switch (kv.Key)
					{
						case "factory_id": break;
						case "production_progress": case "creation_date": case "satisfied": case "auto": f[kv.Key] = Whole(kv.Value); break;
						case "efficiency": f[kv.Key] = Number(kv.Value); break;
						default: f[kv.Key] = kv.Value; break;
					}
				applied++;
			}
			foreach (Dictionary<string, string> r in Records(Field(form, "mission_data"), "_m_"))
			{
				Dictionary<string, object> m = Find(p.Missions, "mission_id", Field(r, "mission_id"));
				if (m == null) { ignored++; continue; }
				foreach (KeyValuePair<string, string> kv in r)
					if (kv.Key == "arrival" || kv.Key == "is_complete") m[kv.Key] = Whole(kv.Value);
					else if (kv.Key != "mission_id") m[kv.Key] = kv.Value;
				applied++;
			}
			foreach (Dictionary<string, string> r in Records(Field(form, "resource_data"), "_r_"))
			{
				Dictionary<string, object> res = Find(p.Resources, "resource_instance_id", Field(r, "resource_instance_id"));
				if (res == null) { ignored++; continue; }
				if (r.ContainsKey("quantity")) res["quantity"] = Number(r["quantity"]);
				if (r.ContainsKey("maxquantity")) res["maxquantity"] = Number(r["maxquantity"]);
				applied++;
			}
			if (form.ContainsKey("world_clock")) p.WorldClock = Whole(Field(form, "world_clock"));
			string prefs = Field(form, "player_data");
			if (prefs != "") p.Preferences = prefs;
			Console.WriteLine("batchupdate player=" + p.Id + " counter=" + Field(form, "counter") + " world_clock=" + p.WorldClock
				+ " applied=" + applied + " ignored=" + ignored + (prefs != "" ? " preferences=" + prefs.Length + " chars" : ""));
			return Json(new Dictionary<string, object> { { "status", "1111" } });
		}

		/// Records "name:::value###name:::value" joined by the separator.
		static List<Dictionary<string, string>> Records(string text, string separator)
		{
			List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
			if (text == "") return list;
			foreach (string record in text.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries))
			{
				Dictionary<string, string> fields = new Dictionary<string, string>();
				foreach (string field in record.Split(new[] { "###" }, StringSplitOptions.None))
				{
					int at = field.IndexOf(":::", StringComparison.Ordinal);
					if (at > 0) fields[field.Substring(0, at)] = field.Substring(at + 3);
				}
				list.Add(fields);
			}
			return list;
		}

		// ---- comm_getlevel: the level bank gets each level once per player (or the one forceID names)

		string GetLevel(Dictionary<string, string> form)
		{
			Player p = Known(form);
			if (p == null) return "error: unknown player";
			Handout h = null;
			Level level;
			string force = Field(form, "forceID");
			if (force != "")
			{
				h = handouts.FirstOrDefault(x => x.Id == force);
				if (h == null) return "error: unknown game instance " + force;
				level = Levels.First(l => l.Name == h.Level);
			}
			else
			{
				level = Levels.FirstOrDefault(l => !handouts.Any(x => x.PlayerId == p.Id && x.Via == "bank" && x.Level == l.Name));
				if (level == null)
				{
					if (!p.BankEmptyTold) Console.WriteLine("getlevel player=" + p.Id + " -> every level already handed to this player's bank");
					p.BankEmptyTold = true;
					return "no level left";
				}
				h = HandOut(level, p, "", "bank");
			}
			Console.WriteLine("getlevel player=" + p.Id + " -> instance " + h.Id + " level " + level.Name);
			return Json(LevelFields(level, h));
		}

		// ---- requests that are recorded: solutions, cancels, clocks, closes, diaries

		string Record(string request, Dictionary<string, string> form)
		{
			Dictionary<string, object> record = new Dictionary<string, object> { { "request", request } };
			foreach (KeyValuePair<string, string> kv in form)
				if (kv.Key != "cookie") record[kv.Key] = kv.Value;
			Player p = Known(form);
			Handout h = handouts.FirstOrDefault(x => x.Id == Field(form, "instance_id"));
			string line;
			switch (request)
			{
				case "comm_updategameinstance":
				case "comm_updatelevel":
					if (h != null) { h.Solutions++; record["level_name"] = h.Level; }
					if (p != null && request == "comm_updategameinstance")
					{
						p.TotalPoints += Whole(Field(form, "points"));
						p.AccumulatedTime += Whole(Field(form, "time"));
						p.GamesAttempted += Field(form, "games") == "" ? 1 : Whole(Field(form, "games"));
						if (Field(form, "satisfied") == "1") p.SolutionsFound++;
						if (Field(form, "firsttoplay") == "1") p.FirstToPlay++;
					}
					line = " instance=" + Field(form, "instance_id") + " level=" + (h == null ? "unknown" : h.Level) + " edges=" + Field(form, "edges")
						+ " performance=" + Field(form, "performance") + (request == "comm_updategameinstance" ? " points=" + Field(form, "points") + " time=" + Field(form, "time") : " options=" + Field(form, "options"))
						+ " points_to=" + Field(form, "points_to").Length + " chars";
					break;
				case "comm_updategameinstanceplaycanceled":
					// The landing never finished: the factory made for it is dropped.
					int dropped = p == null ? 0 : p.Factories.RemoveAll(f => (string)f["game_instance_id"] == Field(form, "instance_id") && (string)f["status"] == "");
					line = " instance=" + Field(form, "instance_id") + " dropped factories=" + dropped;
					break;
				case "comm_updateplayerworldclock":
					if (p != null) p.WorldClock = Whole(Field(form, "world_clock"));
					line = " world_clock=" + Field(form, "world_clock");
					break;
				case "comm_closegame":
					line = " name=" + Field(form, "player_name");
					break;
				case "savediary":
					line = " history=" + Field(form, "history").Length + " chars";
					break;
				default:
					return "error: unknown request " + request;
			}
			records.Add(record);
			Console.WriteLine(request.Replace("comm_", "") + " player=" + Field(form, "player_id") + (p == null ? " (unknown)" : "") + line);
			Dictionary<string, object> reply = new Dictionary<string, object> { { "status", p == null ? "unknown player" : "ok" }, { "recorded", records.Count } };
			if (p != null) reply["total_points"] = p.TotalPoints;
			return Json(reply);
		}

		// ---- static pages

		public byte[] TutorialImage(string file)
		{
			if (file == "" || file.Contains("/") || file.Contains("..")) return null;
			string path = Path.Combine(data, "tutorialimages", file);
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		public string HomePage(string rest)
		{
			StringBuilder page = new StringBuilder("<html><head><title>Game home</title></head><body><h1>Game home</h1>");
			page.Append("<p>" + players.Count + " player(s) on this server");
			if (players.Count > 0) page.Append(": " + string.Join(", ", players.Values.Select(p => System.Net.WebUtility.HtmlEncode(p.Name) + " (" + p.TotalPoints + " points)")));
			page.Append(".</p>");
			if (rest != "") page.Append("<p>Arrived from: " + System.Net.WebUtility.HtmlEncode(rest) + "</p>");
			return page.Append("</body></html>").ToString();
		}

		public string StateJson()
		{
			Dictionary<string, object> state = new Dictionary<string, object>();
			state["players"] = players.Values.Select(p => new Dictionary<string, object> {
				{ "player_id", p.Id }, { "player_name", p.Name }, { "cookie", p.Cookie }, { "world_clock", p.WorldClock }, { "total_points", p.TotalPoints },
				{ "games_attempted", p.GamesAttempted }, { "accumulated_time", p.AccumulatedTime }, { "solutions_found", p.SolutionsFound },
				{ "first_to_play", p.FirstToPlay }, { "preferences", p.Preferences },
				{ "missions", p.Missions }, { "factories", p.Factories }, { "resources", p.Resources } }).ToList();
			state["levels"] = Levels.Select(l => new Dictionary<string, object> {
				{ "name", l.Name }, { "constraint_count", l.ConstraintCount }, { "complexity", l.Complexity }, { "played_count", PlayedCount(l.Name) } }).ToList();
			state["handouts"] = handouts.Select(h => new Dictionary<string, object> {
				{ "game_instance_id", h.Id }, { "level", h.Level }, { "player_id", h.PlayerId }, { "factory_id", h.FactoryId }, { "via", h.Via }, { "solutions", h.Solutions } }).ToList();
			state["records"] = records;
			state["anonymous_preferences"] = anonymousPreferences;
			return Json(state);
		}
	}
}
