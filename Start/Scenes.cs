// The scenes of the game, composed in code as the Unity scenes would hold them: their objects,
// components and inspector values, registered under the names and indices the code loads.
using System;
using UnityEngine;
using StandIn;

public static class Scenes
{
	/// Registers every scene in build order: 0 the loader, 1 MissionSelection, 2 Planetary.
	public static void Register()
	{
		// Registration order fixes the indices, so the three fixed scenes take 0 to 2 and the
		// planet rooms follow from 3 in the PlanetDefs row order.
		Runtime.RegisterScene("Loader", Loader);
		Runtime.RegisterScene("MissionSelection", MissionSelection);
		Runtime.RegisterScene("Planetary", Planetary);
		// A room for each planet in the data ("<planet_id>Game"), and tutorialGame for the tutorial.
		foreach (var planet in Table("PlanetDefs"))
		{
			// Each room scene shares the Room builder; only the name differs, so "Moon" becomes
			// "MoonGame", while any id starting with "Tutorial" is registered as "tutorialGame".
			string id = planet["planet_id"];
			Runtime.RegisterScene(id.StartsWith("Tutorial") ? "tutorialGame" : id + "Game", Room);
		}
	}

	public static Texture2D Tex(string name)
	{
		// Every placeholder is a blank 64x64 texture; only its name tells it apart.
		return new Texture2D(64, 64) { name = name };
	}

	/// A skin whose custom styles each have their own background textures.
	public static GUISkin Skin(string name, int styles)
	{
		GUISkin skin = new GUISkin { name = name, customStyles = new GUIStyle[styles] };
		for (int i = 0; i < styles; i++)
		{
			// Style and texture names carry the index, so Skin("GameMaster", 30) gives styles
			// GameMaster0 to GameMaster29 with backgrounds such as "GameMaster0_normal".
			GUIStyle s = new GUIStyle { name = name + i, fontSize = 14, wordWrap = true };
			s.normal.background = Tex(name + i + "_normal");
			s.active.background = Tex(name + i + "_active");
			s.normal.textColor = Color.white;
			skin.customStyles[i] = s;
		}
		return skin;
	}

	/// Adds a component whose art the scene would hold: every public texture and skin field
	/// that is still empty gets a placeholder named after the field.
	public static T Add<T>(GameObject on) where T : Component
	{
		T c = on.AddComponent<T>();
		foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
		{
			// GetFields returns only public fields; static ones and those the component already
			// filled in its own initializers are skipped, so only null fields get placeholders.
			if (f.IsStatic || f.GetValue(c) != null) continue;
			// Only fields typed exactly Texture, Texture2D or GUISkin are filled: arrays, GUIStyle
			// fields and subclasses stay null for the scene builder to set.
			if (f.FieldType == typeof(Texture) || f.FieldType == typeof(Texture2D)) f.SetValue(c, Tex(f.Name));
			else if (f.FieldType == typeof(GUISkin)) f.SetValue(c, Skin(typeof(T).Name, 30));
		}
		return c;
	}

	static void Loader()
	{
		LoaderSegment loader = Add<LoaderSegment>(new GameObject("Loader"));
		// rocket is a Texture array, which Add leaves null, so its four frames are set here.
		loader.rocket = new Texture[] { Tex("rocket0"), Tex("rocket1"), Tex("rocket2"), Tex("rocket3") };
	}

	/// The GameMaster prefab, whose DataBasePrefab holds the DataBase.
	static GameObject GameMasterPrefab()
	{
		// The DataBase prefab is made first so the GameMaster builder's closure can hand it over
		// as DataBasePrefab.
		GameObject database = Runtime.Prefab(() =>
		{
			GameObject go = new GameObject("DataBase");
			go.AddComponent<DataBase>();
			return go;
		});
		return Runtime.Prefab(() =>
		{
			GameObject go = new GameObject("GameMaster");
			Add<GameMaster>(go).DataBasePrefab = database;
			return go;
		});
	}

	static GameObject MainCamera()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// MainCamera has no component of its own beyond Camera; each scene adds its scripts to the
		// returned object.
		cam.transform.position = new Vector3(0, 10, -30);
		return cam;
	}

	static void Readout(GameObject on, string id, string heading, params Rect[] columns)
	{
		GUIReadout r = Add<GUIReadout>(on);
		r.GUIID = id;
		r.heading = heading;
		r.viewRect = columns;
		r.displayStyle = new int[] { 3, 4 };
	}

	static void MissionSelection()
	{
		GameObject cam = MainCamera();
		Add<MissonSelection>(cam).gameMasterPrefab = GameMasterPrefab();
		Add<Marketplace>(cam);
		Add<ResourceViewer>(cam);
		Add<HorizontalTree>(cam);
		Readout(cam, "Inv", "INVENTORY", new Rect(700, 60, 90, 160), new Rect(790, 60, 100, 160));
		Readout(cam, "Log", "LOG", new Rect(10, 60, 110, 160), new Rect(120, 60, 170, 160));
		Readout(cam, "Data", "DATA", new Rect(300, 380, 150, 150), new Rect(450, 380, 150, 150));
		GUIMissionList missions = Add<GUIMissionList>(cam);
		missions.GUIID = "Missions";
		missions.heading = "MISSIONS";
		missions.viewRect = new Rect[] { new Rect(10, 260, 280, 260) };
		missions.displayStyle = new int[] { 3 };
		missions.singleColumn = true;
		missions.colorModes = new Color[] { Color.white, Color.yellow, Color.green, Color.red };
		Add<HelpImages>(cam).helpButton = new GUIStyle { name = "helpButton" };
		Add<TooltipLayer>(cam);
	}

	/// The planets in the order MainGame's planetArray holds them.
	static readonly string[] PlanetOrder = { "Roid1", "Roid2", "Roid3", "Moon", "Mars", "Ceres", "Ganymede", "Europa", "Tutorial" };

	/// The rows of a bundled tab-separated table, each keyed by the header's cells.
	public static System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> Table(string name)
	{
		// The whole file is read at once; TrimEnd('\r') below lets files with CRLF line ends parse
		// like LF ones.
		string[] lines = System.IO.File.ReadAllText(System.IO.Path.Combine(Resources.root, name + ".txt")).Split('\n');
		string[] header = lines[0].TrimEnd('\r').Split('\t');
		var rows = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>();
		for (int i = 1; i < lines.Length; i++)
		{
			string[] cells = lines[i].TrimEnd('\r').Split('\t');
			// A line with fewer cells than the header is dropped, such as a trailing empty line
			// when the header has two or more columns; cells past the header's count are ignored.
			if (cells.Length < header.Length) continue;
			var row = new System.Collections.Generic.Dictionary<string, string>();
			for (int c = 0; c < header.Length; c++) row[header[c]] = cells[c];
			rows.Add(row);
		}
		return rows;
	}

	/// A planet prefab: a body with a collider and an inactive node for each of its facilities.
	static GameObject Planet(string id)
	{
		return Runtime.Prefab(() =>
		{
			GameObject planet = new GameObject(id);
			planet.AddComponent<SphereCollider>().radius = 10;
			foreach (var def in Table("FactoryDefs"))
			{
				// Rows of other planets are skipped, and a facility name already present as a
				// child is not added twice, so each name gets one node.
				if (def["planet_id"] != id || planet.transform.Find(def["name"]) != null) continue;
				GameObject node = new GameObject(def["name"]);
				node.transform.parent = planet.transform;
				// With the sphere's radius of 10, local (0, 10, 0) puts each node on the top of
				// the planet.
				node.transform.localPosition = new Vector3(0, 10, 0);
				node.SetActive(false);
			}
			return planet;
		});
	}

	static GameObject StarShip()
	{
		return Runtime.Prefab(() =>
		{
			GameObject ship = new GameObject("StarShip");
			ship.AddComponent<Animation>().AddClip("fly");
			foreach (string child in new[] { "Roid1", "Roid2" })
				new GameObject(child).transform.parent = ship.transform;
			return ship;
		});
	}

	static void Planetary()
	{
		GameObject cam = MainCamera();
		GameObject spot = new GameObject("Spotlight");
		spot.AddComponent<Light>().type = LightType.Spot;
		spot.transform.parent = cam.transform;
		new GameObject("Directional light").AddComponent<Light>().type = LightType.Directional;
		MainGame game = Add<MainGame>(cam);
		game.gameMasterPrefab = GameMasterPrefab();
		// ConvertAll keeps PlanetOrder's order, so planetArray[i] is the prefab for
		// PlanetOrder[i]; index 3, for example, is "Moon".
		game.planetArray = Array.ConvertAll(PlanetOrder, Planet);
		game.starShip = StarShip();
		Readout(cam, "Inv", "INVENTORY", new Rect(700, 60, 90, 160), new Rect(790, 60, 100, 160));
		GUIMission mission = Add<GUIMission>(cam);
		mission.GUIID = "Mission";
		mission.heading = "FACILITIES";
		mission.viewRect = new Rect[] { new Rect(10, 250, 280, 280) };
		mission.displayStyle = new int[] { 3 };
		mission.singleColumn = true;
		mission.framed = true;
		mission.colorModes = new Color[] { Color.white, Color.yellow, Color.green, Color.red };
		GUIFactory factory = Add<GUIFactory>(cam);
		factory.GUIID = "Factory";
		factory.viewRect = new Rect[] { new Rect(560, 80, 440, 480) };
		// Slot 0 is the whole panel, matching viewRect, with config "s"; slots 1 to 49 are laid
		// out below.
		factory.UIRect = new Rect[50];
		factory.UIConfig = new string[50];
		factory.UIRect[0] = new Rect(560, 80, 440, 480);
		factory.UIConfig[0] = "s";
		// getReport's 50 slots on a grid of 5 columns: icons at its icon slots, buttons at 7, 18, 29.
		for (int i = 1; i < 50; i++)
		{
			// Column is i % 5 and row is i / 5; slot 7, for example, sits at column 2, row 1, so x
			// = 565 + 174 = 739 and y = 110 + 44 = 154; the last slot, 49, ends at y = 546, inside
			// the panel's bottom at 560.
			factory.UIRect[i] = new Rect(565 + (i % 5) * 87, 110 + (i / 5) * 44, 85, 40);
			// The button list is checked first, then the icon list, then slot 4; every other slot
			// gets "sl12".
			factory.UIConfig[i] = Array.IndexOf(new[] { 7, 18, 29 }, i) >= 0 ? "b" : Array.IndexOf(new[] { 1, 10, 11, 19, 20, 21, 22, 30, 31, 34, 36, 37, 38, 39, 41 }, i) >= 0 ? "t" : i == 4 ? "Sc18" : "sl12";
		}
		Add<ResourceViewer>(cam);
		Add<HorizontalTree>(cam);
		Add<TooltipLayer>(cam);
		Add<HelpImages>(cam).helpButton = new GUIStyle { name = "helpButton" };
		Add<MouseOrbit>(cam);
		// RotateThingAware spins about the world up axis.
		Add<RotateThingAware>(cam).axis = Vector3.up;
	}

	static Texture[] Textures(string name, int count)
	{
		Texture[] all = new Texture[count];
		// Names run from name0 to name(count-1), so Textures("sign", 14) ends at "sign13".
		for (int i = 0; i < count; i++) all[i] = Tex(name + i);
		return all;
	}

	/// A robot prefab: a body that falls and rests, its controller, and the parts it animates.
	static Transform Robot(string name, GameObject smoke)
	{
		return Runtime.Prefab(() =>
		{
			GameObject bot = new GameObject(name);
			bot.AddComponent<Rigidbody>();
			bot.AddComponent<BoxCollider>();
			bot.AddComponent<BotController>().workSmoke = smoke;
			// The clips live on a child named "robot", not on the body that carries the Rigidbody
			// and controller.
			Animation moves = new GameObject("robot").AddComponent<Animation>();
			foreach (string clip in new[] { "sleep", "walk", "idle", "work" }) moves.AddClip(clip);
			moves.transform.parent = bot.transform;
			new GameObject("Retro").AddComponent<ParticleSystem>().transform.parent = bot.transform;
			new GameObject("Point light").AddComponent<Light>().transform.parent = bot.transform;
			return bot;
		}).transform;
	}

	static Transform Prop(string name, params Type[] components)
	{
		return Runtime.Prefab(() =>
		{
			// The listed component types are added by the GameObject constructor; every prop also
			// gets a MeshRenderer on top of them.
			GameObject prop = new GameObject(name, components);
			prop.AddComponent<MeshRenderer>();
			return prop;
		}).transform;
	}

	/// A room where robots solve a facility's level: the camera holds RoomInstance and its panels;
	/// the ground is "Plane" on layer 8.
	static void Room()
	{
		GameObject ground = new GameObject("Plane");
		ground.layer = 8;
		BoxCollider floor = ground.AddComponent<BoxCollider>();
		// A box 1 unit tall centred at y = -0.5 puts the floor's top face at y = 0 and spreads it
		// 1000 units each way.
		floor.center = new Vector3(0, -0.5f, 0);
		floor.size = new Vector3(1000, 1, 1000);
		GameObject cam = MainCamera();
		cam.transform.position = new Vector3(0, 60, -60);
		// LookAt runs after the move, so from (0, 60, -60) the camera looks down at the origin at
		// 45 degrees.
		cam.transform.LookAt(Vector3.zero);
		RoomInstance room = Add<RoomInstance>(cam);
		room.gameMode = 0;
		// One workSmoke prefab is shared by all four robots.
		GameObject smoke = Runtime.Prefab(() => new GameObject("workSmoke"));
		// The list's order fixes each robot's index in node: LocBot 0, VarBot 1, ParamBot 2,
		// ReturnBot 3.
		room.node = new System.Collections.Generic.List<Transform> { Robot("LocBot", smoke), Robot("VarBot", smoke), Robot("ParamBot", smoke), Robot("ReturnBot", smoke) };
		room.arrow = Prop("arrow");
		room.BlackLineShader = Shader.Find("BlackLine");
		// The energy resource carries a SphereCollider and a LandingTarget besides the
		// MeshRenderer every prop gets.
		room.resources = new[] { Prop("R_Energy", typeof(SphereCollider), typeof(LandingTarget)) };
		room.signList = Textures("sign", 14);
		room.constList = Textures("const", 8);
		room.sliderZone = new Texture[] { Tex("sliderZone") };
		// mySkin is not set in this method; when the component left it null, Add gave it a
		// placeholder skin, and this line then sets that skin's button background.
		room.mySkin.button.normal.background = Tex("roomButton");
		Readout(cam, "Data", "DATA", new Rect(300, 380, 150, 150), new Rect(450, 380, 150, 150));
		Add<TutorialImages>(cam).helpButton = new GUIStyle { name = "helpButton" };
		Add<TooltipLayer>(cam);
		GameObject cursor = new GameObject("Cursor");
		cursor.AddComponent<MeshRenderer>();
		// GUICursor goes on its own "Cursor" object with a MeshRenderer, not on the camera.
		Add<GUICursor>(cursor);
		Add<SelectionCursor>(new GameObject("SelectionCursor"));
	}
}
