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
		Runtime.RegisterScene("Loader", Loader);
		Runtime.RegisterScene("MissionSelection", MissionSelection);
		Runtime.RegisterScene("Planetary", Planetary);
	}

	public static Texture2D Tex(string name)
	{
		return new Texture2D(64, 64) { name = name };
	}

	/// A skin whose custom styles each have their own background textures.
	public static GUISkin Skin(string name, int styles)
	{
		GUISkin skin = new GUISkin { name = name, customStyles = new GUIStyle[styles] };
		for (int i = 0; i < styles; i++)
		{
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
			if (f.IsStatic || f.GetValue(c) != null) continue;
			if (f.FieldType == typeof(Texture) || f.FieldType == typeof(Texture2D)) f.SetValue(c, Tex(f.Name));
			else if (f.FieldType == typeof(GUISkin)) f.SetValue(c, Skin(typeof(T).Name, 30));
		}
		return c;
	}

	static void Loader()
	{
		LoaderSegment loader = Add<LoaderSegment>(new GameObject("Loader"));
		loader.rocket = new Texture[] { Tex("rocket0"), Tex("rocket1"), Tex("rocket2"), Tex("rocket3") };
	}

	/// The GameMaster prefab, whose DataBasePrefab holds the DataBase.
	static GameObject GameMasterPrefab()
	{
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

	static void Planetary()
	{
		GameObject cam = MainCamera();
		Add<MainGame>(cam).gameMasterPrefab = GameMasterPrefab();
	}
}
