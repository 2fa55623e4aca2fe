/*
 * Coordinates the game from one scene object. Start loads UI textures and styles, creates the
 * DataBase prefab and, on the first run only, initializes GlobalData and keeps this object across
 * level loads. Each Update, once the database read is done, it runs the database batch check and,
 * on level indexes below 3, takes banked levels, solves them by applying constraints until the
 * model reports solved, and queues the results for the server. OnGUI draws the top bar and the
 * critical-error, long-wait, achievement, event, help and turn-processing overlays, which share
 * one skin style and a dismissal cooldown. Static helpers play sounds through two AudioSources
 * added when first needed, fade audio, fetch tutorial images and run the world clock
 * (accelerateTime ticking updateWorld). Most shared state sits in static fields and GlobalData, so
 * Start must have set _instance before static members that use it are called.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


/// <summary>
/// Other scripts reach this component through _instance and the static fields below instead of
/// holding a reference.
/// </summary>
public class GameMaster : MonoBehaviour
{
	public GameObject DataBasePrefab;
	/// <summary>
	/// Set each Update from GetMouseButtonDown(0), so it is true only on the frame the left button
	/// went down; the GUI code sets it back to false once a popup has used the click, so one press
	/// closes one popup.
	/// </summary>
	public bool GM_MouseDown = false;
	/// <summary>
	/// Component of the DataBase object made in Start; on the first run it also becomes
	/// GlobalData.DataBaseHandler, and readData and startNewPlayerMission call it directly.
	/// </summary>
	private DataBase __dbObject;
	private float nLastTime;
	/// <summary>
	/// Step in seconds that Start adds to Time.time to set nLastTime.
	/// </summary>
	private float nWCSecond = 1f;
	/// <summary>
	/// Zero means the turn overlay is off. TimeGUI sets it to 1 on End Turn, and OnGUI raises it on
	/// each GUI pass, sends TimeJump on pass 10 and resets it to 0 once fShowTimeEnd has passed.
	/// </summary>
	private int showTimePasses = 0;
	/// <summary>
	/// Deadline in realtimeSinceStartup, set on pass 10 to fTimeMessageWait seconds ahead; it holds
	/// the overlay on screen after the jump is sent.
	/// </summary>
	private float fShowTimeEnd;
	
	
	/// <summary>
	/// While true, OnGUI shows the first event that needs attention; it is cleared when the last
	/// event is dismissed or none are left.
	/// </summary>
	public bool ShowEventMessage = false;
	public bool ShowHelpMessage = false;
	public bool volumeControlShowing = false;
	/// <summary>
	/// Set by ShowHelp when a help entry is multipage; helpWindow then swaps in the next page from
	/// multipageHelpFollowupPages on each close until the list runs out.
	/// </summary>
	public bool multipageHelpshowing = false;
	public int  multipageHelpCounter = 0;
	
	public Texture2D CBHomeButton;
	public Texture2D VerigamesButton;
	public Texture2D VolumeBackground;
	public Texture2D VolumeBackerTexture;
	public Texture2D creditsImage;
	
	/// <summary>
	/// Once ShowCriticalError sets this, OnGUI draws only the full-screen error and its HOME button
	/// in place of every other overlay; nothing in this class clears it.
	/// </summary>
	public bool criticalError;
	public string criticalErrorExtraMsg = string.Empty;
	
	/// <summary>
	/// Seconds, on the real-time clock, that the turn overlay stays up after TimeJump is sent.
	/// </summary>
	private float fTimeMessageWait = 0.5f;
	public string HelpMessage = string.Empty;
	/// <summary>
	/// Name read from the help entry's "send_event" key; helpDismissed empties it.
	/// </summary>
	private string HelpCompleteEvent = string.Empty;
	private string HelpImageName = string.Empty;
	
	private Texture2D helpdisplayBkg;
	private Texture2D EventdisplayBkg;
	/// <summary>
	/// Loaded by helpWindow on the first pass of a help message and set to null when the box
	/// closes, so each new message picks a new video and sender line.
	/// </summary>
	private MovieTexture helpVideo;
	private bool acceptMessage;
	
	public string AchievementDescription = string.Empty;
	public string AchievementName = string.Empty;
	public string AchievementType = string.Empty;
	private Texture2D achievementdisplayBkg;
	private string AchievementImageURL = string.Empty;
	private Texture2D achievementImage;
	private List<Dictionary<string,string>> achievementList = new List<Dictionary<string,string>>();
		
	private Texture2D displayBkg;
	private Texture2D displayBkgGrey;
	private Texture2D displayBkgBlack;
	private Texture2D displayBkg_GC;
	private Texture2D displayBkg_MC;
	private Texture2D displayBkg_R;
	
	private GUIStyle panelStyle_1;
	private GUIStyle panelStyle_2;
	private GUIStyle panelStyle_3;
	
	public GUISkin mySkin;
	public bool setupAchievement = true;
	
	/// <summary>
	/// Set in Start; clearResearchMessage reads through it, so it fails until a GameMaster has
	/// started.
	/// </summary>
	public static GameMaster _instance;
	
	private Color altcolor = new Color(0,1,0,1);
	/// <summary>
	/// TimeGUI uses this grey as both GUI.color and contentColor to show buttons as inactive during
	/// a tutorial mission.
	/// </summary>
	private Color dimcolor=new Color(0.5f,0.5f,0.5f,1.0f);
	
	private Texture2D timePassesImage;
	private UnityEngine.Object[] timePassesAnim;
	
	public bool currentMissionIsTutorial = false;
	
	/// <summary>
	/// Tutorial steps at which the help box is the tutorial target; closing the help box at one of
	/// these steps adds one to tutorialStep. Start replaces this initial list.
	/// </summary>
	public List<int> tutorialStepList = new List<int>();

	public List<string> multipageHelpFollowupPages         = new List<string>();
	
	public string testy = "abc";
	
	/// <summary>
	/// Loaded the first time an event popup draws and then kept for all later popups.
	/// </summary>
	private static Texture2D closeBox;
	private static Dictionary<string,int> bl;
	 
	
	void Start()
	{
		_instance = this;
		
		// With these values, closing help at step 200 moves the tutorial to 201, which TimeGUI's
		// End Turn handles by ending the tutorial.
		tutorialStepList = new List<int>( new int[]{200,100,111,103,107,0,2} );
		
		// Paths are relative to a Resources folder and are cast straight to Texture2D.
		displayBkg 							= (Texture2D)Resources.Load("UI/ReadoutBKG");
		displayBkgGrey						= (Texture2D)Resources.Load("UI/ReadoutBKGGrey");
		displayBkgBlack						= (Texture2D)Resources.Load("UI/ReadoutBKGBlack");
		achievementdisplayBkg 				= (Texture2D)Resources.Load("UI/yellowbox");
		
		displayBkg_GC 						= (Texture2D)Resources.Load("UI/ReadoutBKG_GC");
		displayBkg_MC 						= (Texture2D)Resources.Load("UI/ReadoutBKG_MC");
		displayBkg_R 						= (Texture2D)Resources.Load("UI/ReadoutBKG_R");
		timePassesImage 					= (Texture2D)Resources.Load("images/timepasses");
		// LoadAll returns every texture in the folder; OnGUI cycles through them by time, so their
		// order in the array is the playback order.
		timePassesAnim 						= Resources.LoadAll("images/TimePassAnim",typeof(Texture2D));
		
		panelStyle_1 = new GUIStyle();
		panelStyle_1.fontSize = 24;
		panelStyle_1.normal.textColor = new Color(1,1,1);
		panelStyle_1.wordWrap = true;
		panelStyle_1.alignment = TextAnchor.UpperLeft;
		
		panelStyle_2 = new GUIStyle();
		panelStyle_2.fontSize = 32;
		panelStyle_2.normal.textColor = new Color(1,1,1);
		panelStyle_2.wordWrap = true;
		panelStyle_2.alignment = TextAnchor.UpperCenter;
		
	
		// Style for all help window text; richText lets help messages carry markup tags.
		panelStyle_3 = new GUIStyle();
		panelStyle_3.normal.textColor = new Color(1,1,1);
		panelStyle_3.alignment = TextAnchor.UpperLeft;
		panelStyle_3.fontSize = 18;
		panelStyle_3.wordWrap = true;
		panelStyle_3.richText = true;
	
		
		// Start sets the one-second mark that nLastTime holds, counted from the current game time.
		nLastTime = nWCSecond + UnityEngine.Time.time;
		
		// The prefab is instantiated every time Start runs, but only the first run, before
		// databaseInitReadDone is set, hands it to GlobalData.
		GameObject theDataBase = (GameObject)Instantiate(DataBasePrefab, new Vector3(0,0,0), Quaternion.identity);
		__dbObject = (DataBase)theDataBase.GetComponent("DataBase");
		bMouseClickUsed = false;
		
		// Global init, the handler assignment, the cross-scene keep and the data read happen only
		// while databaseInitReadDone is still false.
		if (!GlobalData.databaseInitReadDone)
		{
			GlobalData.init();
			
			GlobalData.WorldTimeRunning = false;
			
			GlobalData.DataBaseHandler = __dbObject;
			
			// DontDestroyOnLoad on a component keeps its whole GameObject alive across
			// Application.LoadLevel.
			DontDestroyOnLoad(this); 	// kludge to keep all the databases available from anywhere
			
			readData();
			
			// The event object here is this component, not a dictionary, so its popup falls back
			// to the default icon.
			GlobalData.addEvent("Arrived", this, false, "Welcome to Apogee");
			
		}
		
		
	}
	
	void Update()
	{
		if (GlobalData.databaseInitReadDone)
		{
			// Nothing in Update runs until the database read has finished.
			GlobalData.DataBaseHandler.checkBatchTime();
			
			GM_MouseDown = Input.GetMouseButtonDown(0);
			
			// The level-bank work runs only on levels with index 0 to 2.
			if (Application.loadedLevel < 3)
			{
				// Sends at most one queued solution and may ask for a new level; both steps are
				// gated by GlobalData.bank_waiting.
				processLevelBank();
				
				// getBankLevel removes the head of the bank, so each banked level is taken once
				// and at most one is solved per frame.
				Dictionary<string,object> levelObject = getBankLevel();
				if ((levelObject != null ) && (levelObject.ContainsKey("game_instance_data")))
				{
					string instance_data = levelObject["game_instance_data"].ToString();
					// "game_dictionary" is read without a key check, so a banked level that has
					// instance data must also carry it; "points_to_graph" may be missing or null
					// and then becomes an empty string.
					string game_dictionary = levelObject["game_dictionary"].ToString();
					string pointstographString = string.Empty;
					if (levelObject.ContainsKey("points_to_graph") && (levelObject["points_to_graph"] != null))
					{
						pointstographString = levelObject["points_to_graph"].ToString();
					}
					GameModel model = new GameModel(instance_data, game_dictionary, pointstographString);
					// The count before solving lets edgesAdded report only the arcs added here;
					// for example 12 arcs at the start and 19 after solving gives 7.
					int initialCount = model.PointsToGraph.Count;
					
					// play edges
					while (!model.isSolved())
					{
						// Each pass goes through every constraint whose satisfied() list is
						// non-empty, adding its new nodes before asking for its arcs, so arcsAdded
						// can point at those nodes. Passes repeat within this one frame until
						// isSolved is true.
						foreach (Constraint con in model.ConstraintList)
						{
							if (con.satisfied(model.PointsToGraph, model.FunctionIDList, model.NodeList).Count > 0)
							{
								List<Node> addNodes = con.newNodes(model.PointsToGraph, model.FunctionIDList, model.NodeList);
								model.NodeList.AddRange(addNodes);
								List<Arc> addArcs = con.arcsAdded(model.PointsToGraph, model.FunctionIDList, model.NodeList);
								foreach (Arc newArc in addArcs)
								{
									model.PointsToGraph.Add(newArc);
								}
							}
						}
					}		
					int edgesAdded = model.PointsToGraph.Count - initialCount;
					
					// Only when initialPointsToGraph returns 0 is the solution queued, with a
					// fixed performance of 100, and the level's strings banked; any other result
					// is logged with the instance id.
					if (model.initialPointsToGraph(string.Empty) == 0)
					{
						solvedBankLevel(levelObject["game_instance_id"].ToString(),model.xmlStringSolution(),model.pointsToGraphAddedXml(),model.pointsToGraphDeletedXml(), 100, edgesAdded);
					    GameInstance.bankGameStrings(instance_data, game_dictionary,pointstographString);
					}
					else
					{
						GlobalData.debugIt("******** Level not solved: " + levelObject["game_instance_id"].ToString() + "  ");
					}
				}
			}
		}
	}
	
	// ------------------------------------------------- STATIC UTILITY FUNCTIONS
	public static bool longWaitMessageActive = false;
		
	/// <summary>
	/// Runs one world tick: flags bEndTurnRunning for the duration, advances star-system time and
	/// research, may roll a factory disaster, then looks for an event at the current WorldTime. It
	/// returns that event as a string, or an empty string when none matches.
	/// </summary>
	static string updateWorld()
	{
		GlobalData.bEndTurnRunning = true;
		
		string retStr = string.Empty;
		GlobalData.TheStarSystem.UpdateTime();
		
		GlobalData.checkResearchProgress();
		
		
		if (UnityEngine.Time.time >= GlobalData.NextDisasterTime)
		{
			// Range with int bounds gives 0 to 99, so a disaster is picked one time in 100 rolls.
			int nDisCheck = UnityEngine.Random.Range(0,100);
			if (nDisCheck == 0) // disasterrrrrrrr!!
			{
				if (GlobalData.selectedPlayerMission != null)
				{
					List<FactoryData> missionFacs = GlobalData.getMissionFactories((string)GlobalData.selectedPlayerMission.getProp("mission_id"));
					if (missionFacs.Count > 0)
					{
						int factoryCount = missionFacs.Count;
						
						// Index 0 to factoryCount-1 picks one mission factory at random.
						int factoryIndex = UnityEngine.Random.Range(0,factoryCount);
						
						FactoryData factory = missionFacs[factoryIndex];
						// A null result from DamageAvailable skips the disaster; otherwise its
						// "name" entry goes into the event text.
						Dictionary<string,object> canDamage = factory.DamageAvailable();
						if (canDamage != null)
						{
							// Only a factory whose status is "producing" can be damaged.
							if ((string)factory.getProp("status") == "producing")
							{
								string planetID = (string)GlobalData.selectedPlayerMission.getProp("planet_id");
								// The history key combines disaster type "f", factory type, planet
								// and world time, so DisasterExist blocks a second disaster with
								// the same key.
								Dictionary<string,object> histObj = new Dictionary<string,object>();
								
								histObj["disastertype"] = "f";
								histObj["targettype"] = factory.getProp("factory_type");
								histObj["missionplanet"] = planetID;
								histObj["worldtime"] = GlobalData.WorldTime.ToString();
								
								string histString = GlobalData.CreateHistoryString(histObj);
								
								if (!GlobalData.DisasterExist(histString))
								{
									GlobalData.addToDisasterHistory(histString);	
									// The factory itself is the event object, so this popup also
									// uses the default icon.
									GlobalData.addEvent("disaster", factory, true, "Disaster on " + (string)GlobalData.selectedPlayerMission.getProp("game_name") + "!\nFactory Damaged:" + canDamage["name"]);
									factory.Damage();
								}
								else
								{
									// disaster already happened, lets not do it again
								}
							}
						}
						else
						{
							// no damageable factories here
						}
					}
					else
					{
						// no factories
					}
                }
                else
                {
                    // no missions
                }
			}
			GlobalData.NextDisasterTime = UnityEngine.Time.time + GlobalData.DisasterDelay;
		}
		
		// The loop does not stop at the first match; a later event at the same time overwrites
		// retStr, giving a string such as time::42||type::R||desc::text.
		for (int i=0,s=GlobalData.WorldEventStack.Count; i<s; i++)
		{
			EventData ev = GlobalData.WorldEventStack[i];
			
			if (ev.eventTime == GlobalData.WorldTime)
			{
				retStr = "time::"+ev.eventTime+"||type::"+ev.eventType+"||desc::"+ev.eventDescription;
			}
		}
		
		GlobalData.bEndTurnRunning = false;
		
		return retStr;
	}
	
	// --------------------------------------- CALLED BY OTHER SCRIPTS
	public void ShowEvent()
	{
		// OnGUI starts showing queued events on its next pass.
		ShowEventMessage = true;
	}
	
	public void ShowCriticalError(string extraMessage = "")
	{
		// Errors reported while the game is closing are ignored, so shutting down does not bring
		// up the error screen.
		if (!GlobalData.DataBaseHandler.gameIsClosing)
		{
			criticalError = true;
			criticalErrorExtraMsg = extraMessage;
		}
	}
		
	/// <summary>
	/// Reads "message", "help_id", "trigger_event" and "multipage" with casts and no key checks, so
	/// a help entry must carry all four; "image" and "send_event" are optional.
	/// </summary>
	public void ShowHelp(Dictionary<string,object> helpObj)
	{
		// pull out important params
		string theMessage = (string)helpObj["message"];
		GlobalData.debugIt("[GameMaster.ShowHelp] help_id["+((string)helpObj["help_id"]) + "] eventId[" + ((string)helpObj["trigger_event"])+"]");
		
	    	
		HelpImageName = string.Empty;	
		HelpCompleteEvent = string.Empty;	
		
		// read image file name
		if (helpObj.ContainsKey("image"))
		{
			// HelpImageName and HelpCompleteEvent were cleared above, so a help entry without
			// these keys does not inherit the previous entry's values.
			HelpImageName = (string)helpObj["image"];
		}
		
		// Prerequisites are checked before the message is shown; when they fail, nothing shows,
		// but the image name and follow-up event have still been updated.
		bool allow = GlobalData.areHelpPrereqsMet(helpObj);
		
		// look for followup event
		if (helpObj.ContainsKey("send_event"))
		{
			HelpCompleteEvent = (string)helpObj["send_event"];
		}
		
		if (allow)
		{
			ShowHelpMessage = true;
			string multipage = (string)helpObj["multipage"]  ;
					 
			// For a help id such as "intro", pages "intro.1" to "intro.9" are looked up in order
			// and missing ones are skipped. If "intro.1" is missing, multipageHelpshowing is
			// turned off, and helpWindow then ignores any later pages that were found.
			if (multipage == "1")
			{
				multipageHelpFollowupPages = new List<string>();
				multipageHelpshowing = true;
				multipageHelpCounter = 0;
				for (int ii=1;ii<10;ii++)
				{
					Dictionary<string,object> followObject = GlobalData.getGameHelp((string)helpObj["help_id"]+"."+ii.ToString());
					if (followObject == null)
					{
						if (ii == 1)
						{
							multipageHelpshowing = false;
						}
					}
					else
					{
						multipageHelpFollowupPages.Add((string)followObject["message"]);
					}
				}
			}
			
			GlobalData.debugIt("[GameMaster.ShowHelp: ShowHelpMessage is true. Depth=" + GUI.depth + " HelpMessage=" + HelpMessage);
			// The first page becomes HelpMessage; helpWindow replaces it with the follow-up pages
			// one close at a time.
			HelpMessage = theMessage;
		}
	}
	
	public bool helpWait(string screen, string button, string data)
	{
		return false;
	}
	
	public void helpDismissed()
	{
		if (HelpCompleteEvent != string.Empty)
		{
			HelpCompleteEvent = string.Empty;
		}
	}
	
	public void showlongWaitMessage()
	{
		longWaitMessageActive = true;
	}
	
	public void hidelongWaitMessage()
	{
		longWaitMessageActive = false;
	}
	
	public void showVolumeControl()
	{
		volumeControlShowing = true;
	}
	
	public void hideVolumeControl()
	{
		volumeControlShowing = false;
	}
	public static  bool sawFirstTimeOverview = false;
	
	public static bool showFirstTimeOverview = false;

	public static bool endTurnFlash = false;

	
	public static void checkAchievements()
	{

	}
	
	/// <summary>
	/// Reads the head of oAchievementsIncoming just once per achievement: setupAchievement blocks
	/// rereading until the Okay button removes that head and sets the flag again. Callers must make
	/// sure the list is not empty, as OnGUI does.
	/// </summary>
	public void prepareNextAchievement()
	{
		if (setupAchievement)
		{
			Dictionary<string,string> achievementObject = GlobalData.oAchievementsIncoming[0];
			AchievementName = achievementObject["name"];
			AchievementDescription= achievementObject["description"];
			AchievementType = achievementObject["type"];
			AchievementImageURL = achievementObject["iconURL"];
			
			// A 5x5 placeholder is drawn until the icon download fills this texture.
			achievementImage = new Texture2D(5, 5);
			
			loadAchievementIcon(AchievementImageURL);
			
			setupAchievement = false;
		}
	}
	
	/// <summary>
	/// Unity calls OnGUI several times per frame, once per GUI event, so the per-pass counters and
	/// the click latches below count passes rather than frames.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = mySkin;
		
		// The top bar of home, site and volume buttons is hidden while the current screen is
		// "surface".
		if (GlobalData.CurrentScreen != "surface")
		{
			// The home buttons close the game through the database handler before opening the home
			// page.
			if (GUI.Button(new Rect(2, 1, CBHomeButton.width, CBHomeButton.height), new GUIContent(CBHomeButton,"Circuitbot Home Page"),GUI.skin.customStyles[21]))
			{
				GlobalData.DataBaseHandler.closeGame();
				playSound("detect1");
				Application.OpenURL(GlobalData.URL_CircuitbotHome);
			}
			
			if (GUI.Button(new Rect(92, 1, VerigamesButton.width, VerigamesButton.height), new GUIContent(VerigamesButton,"Verigames Home Page"),GUI.skin.customStyles[21]))
			{
				GlobalData.DataBaseHandler.closeGame();
				playSound("detect1");
				Application.OpenURL(GlobalData.URL_SyvovioHome);
			}

            // An unstyled button covers the volume icon; the textures drawn after it keep the icon
            // visible above the click area.
            if (GUI.Button(new Rect(181, 1, VolumeBackground.width, VolumeBackground.height), string.Empty,GUI.skin.customStyles[21]))
			{
				GlobalData._GameMaster.volumeControlShowing = true;
			}
			GUI.DrawTexture(new Rect(181, 1, VolumeBackground.width, VolumeBackground.height), GUI.skin.customStyles[21].normal.background);
			GUI.DrawTexture(new Rect(184, 4, VolumeBackground.width, VolumeBackground.height), VolumeBackground);
			
			if (GlobalData._GameMaster.volumeControlShowing)
			{
				// A 700x460 popup centred on screen; on a 1280x720 screen it starts at (290,130).
				Rect popupRect = new Rect(UnityEngine.Screen.width/2 - 350, UnityEngine.Screen.height/2 - 230, 700, 460 );

				GUI.DrawTexture(popupRect,creditsImage);
				
				// The slider starts from the listener's current volume on every pass and writes
				// the result back; the static inGameVolume is the value playSound applies later.
				inGameVolume = AudioListener.volume;
				
				GUI.Label(new Rect(popupRect.x+50,popupRect.y+popupRect.height-45,popupRect.width-300,30), "Volume Control");
				inGameVolume = GUI.HorizontalSlider(new Rect(popupRect.x+50, popupRect.y+popupRect.height-25, popupRect.width-300, 30), inGameVolume, 0f, 1f);
				AudioListener.volume = inGameVolume;
				
				if (GUI.Button(new Rect(popupRect.x+550,popupRect.y+popupRect.height-40,100,30),"Close"))
				{
					GlobalData._GameMaster.volumeControlShowing = false;
				}
			}
		}
		
		if (criticalError)
		{
			// A lower GUI.depth draws in front, so -4000 puts the error screen above the -3500
			// used by the other overlays.
			GUI.depth = -4000;
			GUI.DrawTexture(new Rect(0,0,UnityEngine.Screen.width,UnityEngine.Screen.height),displayBkgBlack);
			// Style 0 of the shared skin is changed in place, so each overlay below sets font
			// size, alignment and wrapping again before it draws.
			GUI.skin.customStyles[0].normal.textColor = new Color(1,1,1);
			GUI.skin.customStyles[0].alignment = TextAnchor.MiddleCenter;
			GUI.skin.customStyles[0].fontSize = 24;
			GUI.skin.customStyles[0].wordWrap = true;
			GUI.skin.customStyles[0].richText = true;
			
			
			GlobalData.GUI_NiceRect(new Rect((UnityEngine.Screen.width-600)/2, ((UnityEngine.Screen.height/2)-180), 600, 456),displayBkgBlack);
			
			string theString = "A problem has occurred on the server, and the game cannot continue. We apologize for the inconvenience.\n\nPlease return to the game home screen, wait a few moments, then try the game again\n"+criticalErrorExtraMsg;
			GUI.Label(new Rect((UnityEngine.Screen.width-600)/2, ((UnityEngine.Screen.height/2)-180), 600, 456), theString, GUI.skin.customStyles[0]);
			
			if (GUI.Button(new Rect(UnityEngine.Screen.width/2-125,220+UnityEngine.Screen.height/2,256,50), new GUIContent("HOME","Return to Home Page"),mySkin.customStyles[12]))
			{
				playSound("detect1");
				Application.OpenURL(GlobalData.URL_CircuitbotHome);
			}
				
			
		}
		else
		{
			GUI.depth = -3500;
			
			// The long-wait panel can appear together with the other popups below.
			if (longWaitMessageActive)
			{
			
				
				Texture2D theBkg = displayBkgBlack;
				
				Rect dispArea = new Rect((UnityEngine.Screen.width-600)/2, UnityEngine.Screen.height - 276, 600, 276);
			
				GlobalData.GUI_NiceRect(dispArea,theBkg);
			
				
				string theString = "The server is taking a long time to respond. You can continue to wait, or click the 'END GAME' button below to return to the home page, and then try the game again.";
			
				GUI.skin.customStyles[0].normal.textColor = new Color(1,1,1);
				GUI.skin.customStyles[0].alignment = TextAnchor.MiddleCenter;
				GUI.skin.customStyles[0].fontSize = 24;
				
				GUI.skin.customStyles[0].wordWrap = true;
				GUI.skin.customStyles[0].richText = true;
				GUI.Label(new Rect(UnityEngine.Screen.width/2-250, UnityEngine.Screen.height - 276, 480,256),theString  , GUI.skin.customStyles[0]);
				
				if (GUI.Button(new Rect(UnityEngine.Screen.width/2-65,UnityEngine.Screen.height - 55,130,50), new GUIContent("END GAME","Return to Home Page"),mySkin.customStyles[12]))
				{
					playSound("detect1");
					Application.OpenURL(GlobalData.URL_CircuitbotHome);
				}
			
			}
			
			// Achievements are shown one at a time, oldest first, for as long as any remain.
			if (GlobalData.oAchievementsIncoming.Count > 0)
			{
				prepareNextAchievement();
				
				GUI.skin.customStyles[0].normal.textColor = new Color(1,1,1);
				GUI.skin.customStyles[0].alignment = TextAnchor.MiddleCenter;
				GUI.skin.customStyles[0].fontSize = 24;
				GUI.skin.customStyles[0].wordWrap = true;
				GUI.skin.customStyles[0].richText = true;
				
				int ww = 600;
				int hh = 300;
				int x = UnityEngine.Screen.width/2 - ww/2;
				int y = UnityEngine.Screen.height - hh;
			
				GlobalData.GUI_NiceRect(new Rect(x, y, ww, hh),achievementdisplayBkg);
				
				// Only a type beginning with capital "A" gets "AN"; for example "Award" reads "YOU
				// EARNED AN Award:".
				if (AchievementType.StartsWith("A"))
					GUI.Label(new Rect(x+ww/2-300, y+30, ww,24), "YOU EARNED AN "+AchievementType+":", GUI.skin.customStyles[0]);
				else
					GUI.Label(new Rect(x+ww/2-300, y+30, ww,24), "YOU EARNED A "+AchievementType+":", GUI.skin.customStyles[0]);
				
				GUI.Label(new Rect(x+ww/2-300, y+60, ww,170), AchievementDescription, GUI.skin.customStyles[0]);
				
				GUI.DrawTexture(new Rect(x+ww-138, y+170, 128, 128), achievementImage);
				
				// The button is evaluated before the cooldown test, so a click during the 0.25 s
				// after another popup closed is used up without closing this one.
				if ((GUI.Button(new Rect(UnityEngine.Screen.width/2-65,y+hh-55,130,50), new GUIContent("Okay","Close window"),mySkin.customStyles[12])) &&
					(Time.time > lastPopupDismiss))
				{
					GM_MouseDown = false;
					lastPopupDismiss = Time.time + 0.25f;
					playSound("bleep1");
					GlobalData.oAchievementsIncoming.RemoveAt(0);
					setupAchievement = true;
				}
				
			}
			if (ShowEventMessage)
			{
				// The list is fetched again on every pass and only its first event is shown.
				List<EventData> evDat = GlobalData.getGlobalEvents_needAttention(true);
				
				int nEvents = evDat.Count;
				
				if (nEvents > 0)
				{
					EventData firstEvent = evDat[0];
					
					bool doEventIt = true;
					
					// An event with an empty description gets no popup; its key is used to find a
					// help entry, which is shown if it exists, and the event is marked dismissed
					// either way.
					if (firstEvent.eventDescription == string.Empty)
					{
						Dictionary<string,object> helpInfo = GlobalData.findGameHelpForEvent(firstEvent.eventKey);
						GlobalData.debugIt("[GameMaster.ongui] Help  - Event key="+firstEvent.eventKey);
						if (helpInfo == null)
						{
							GlobalData.debugIt("[GameMaster.onGUI] cant find gamehelp for event with blank descr ["+firstEvent.eventKey+"]");
						}
						else
						{
							ShowHelp(helpInfo);
						}
						
						doEventIt = false;
						firstEvent.dismissed = true;
					
					}
					
					if (doEventIt)
					{
						GUI.skin.customStyles[0].normal.textColor = new Color(1,1,1);
						GUI.skin.customStyles[0].alignment = TextAnchor.UpperLeft;
						GUI.skin.customStyles[0].fontSize = 20;
						GUI.skin.customStyles[0].wordWrap = true;
						GUI.skin.customStyles[0].richText = true;
						
						Texture2D theBkg = displayBkgBlack;
						
						// MC, GC and R events get their own backgrounds; any other type keeps the
						// black one.
						switch (firstEvent.eventType)
						{
							case "MC":
								theBkg = displayBkg_MC;
								break;
							case "GC":
								theBkg = displayBkg_GC;
								break;
							case "R":
								theBkg = displayBkg_R;
								break;
							default:
								break;
						}
						
						Rect dispArea = new Rect((UnityEngine.Screen.width-600)/2, UnityEngine.Screen.height - 276, 600, 276);
					
						GlobalData.GUI_NiceRect(dispArea,theBkg);
						
						// Only an eventObject that is a dictionary may name an icon (a disaster's is
						// the damaged FactoryData). Without an icon, a default one is loaded.
						if (firstEvent != null)
						{
							string ss = firstEvent.eventObject.ToString();
							
							if ((firstEvent.eventObject is Dictionary<string,object>)  && ((Dictionary<string,object>)firstEvent.eventObject).ContainsKey("image"))
							{
								string imageName = (string)((Dictionary<string,object>)firstEvent.eventObject)["image"];
						
								EventdisplayBkg = (Texture2D)Resources.Load("icons/"+imageName);
							}
							
							if (EventdisplayBkg == null)
							{
								EventdisplayBkg = (Texture2D)Resources.Load("icons/L_FromEarth");
							}
						}
						// Icon 256x256 at the left of the 600x276 panel and description text in
						// the 320-wide column to its right.
						GUI.DrawTexture(new Rect(10+(UnityEngine.Screen.width-600)/2, 10+(UnityEngine.Screen.height - 276), 256, 256), EventdisplayBkg);
						GUI.Label(new Rect(276+(UnityEngine.Screen.width-600)/2, UnityEngine.Screen.height - 276, 320,256), firstEvent.eventDescription, GUI.skin.customStyles[0]);
						
						if (closeBox == null)
						{
							closeBox = (Texture2D)Resources.Load("UI/closeBox");
						}
						
						bool clickedAnywhere = false;
						
						// Research events close only through their Research button or the close
						// box; all other events also close on a click anywhere.
						if(firstEvent.eventType == "R")
        				{
							// The Research button dismisses the event, opens the technology window
							// through the main camera and returns, so help and the turn overlay
							// are not drawn on this pass.
							if(GUI.Button(new Rect(349+(UnityEngine.Screen.width-600)/2, 220+(UnityEngine.Screen.height-276), 176, 40), new GUIContent("Research","Open Research Window"),mySkin.customStyles[12]))
							{
								if (nEvents == 1)
								{
									ShowEventMessage = false;
								}
								EventdisplayBkg = null;
								firstEvent.dismissed = true;
								GlobalData.checkForDismissHelp(firstEvent.eventKey);
								
								Camera mainCamera = Camera.main;
								playSound("bleep1");
								mainCamera.SendMessage("ShowTechnology");
								return;
							
							}
						}
						else
						{
						
							// The click is used once: GM_MouseDown is cleared and the static
							// bMouseClickUsed latch stays set until a pass without a press resets
							// it.
							bool oldMouseState = GM_MouseDown;
							if (oldMouseState)
							{
								GM_MouseDown = false;
								if (!bMouseClickUsed)
								{
									clickedAnywhere = oldMouseState;
									bMouseClickUsed = true;
								}
							}
							else
							{
								bMouseClickUsed = false;
							}
						}
						// Close box of 30x25 at the panel's top-right corner, drawn with an empty
						// style so only the texture shows.
						bool closeClicked = (GUI.Button(new Rect(dispArea.x+dispArea.width-32, dispArea.y+2, 30, 25), new GUIContent(closeBox,"Close Window"),new GUIStyle()));
						if (closeClicked)
						{
							GM_MouseDown = false;
						}
						bool dismiss = (clickedAnywhere || closeClicked);
						// The same 0.25 s cooldown as the achievement popup stops one click from
						// closing two popups in a row.
						if (dismiss && (Time.time > lastPopupDismiss))
					    {
					    	lastPopupDismiss = Time.time + 0.25f;
					    	playSound("button2");
							// With more than one event waiting, ShowEventMessage stays set and the
							// list is fetched again on the next pass.
							if (nEvents == 1)
							{
								ShowEventMessage = false;
							}
							EventdisplayBkg = null;
							firstEvent.dismissed = true;
						
							GlobalData.checkForDismissHelp(firstEvent.eventKey);
						}
					}
				}
				else
				{
					ShowEventMessage = false;
				}
			}
			if (ShowHelpMessage)
			{
				int areawidth = 560;
				int areahigh = 250;
				
				// An x of -1000 means no position yet: the box is centred once, for example at
				// (360,235) on 1280x720, and after that keeps the position that GUI.Window returns
				// after dragging, held in a static field.
				if (helpBoxRect.x == -1000)
				{
					helpBoxRect = new Rect((UnityEngine.Screen.width-areawidth)/2, (UnityEngine.Screen.height-areahigh)/2, areawidth, areahigh);
				}
				
				GUI.depth = -3500;
				// Window id 0; helpWindow draws its contents and decides when it closes.
				helpBoxRect = GUI.Window(0, helpBoxRect, helpWindow,string.Empty);
				
				// In the tutorial, steps in tutorialStepList and step 101 point the tutorial
				// marker at the help box.
				if (isTutorial) 
				{
					if (tutorialStepList.Contains(tutorialStep))
					{
						tutorialTarget = helpBoxRect;
						tutorialText = "Click to continue";
					}
					if (tutorialStep == 101)
					{
						tutorialTarget = helpBoxRect;
						tutorialText = "Click to continue";
					}
				}
					
			}
			if (showTimePasses > 0)
			{
				GUI.DrawTexture(new Rect(0,0,UnityEngine.Screen.width,UnityEngine.Screen.height),timePassesImage);
				// Frames advance 15 per second of game time; at Time.time 2.0 the index is 30
				// modulo the number of frames.
				GUI.DrawTexture(new Rect(UnityEngine.Screen.width/2-128,UnityEngine.Screen.height/2-128,256,256),(Texture2D)timePassesAnim[(int)(Time.time*15)%timePassesAnim.Length]);
				GUI.Label(new Rect(UnityEngine.Screen.width/2-128, UnityEngine.Screen.height/2+128, 256,256),"-=#=-Processing Turn-=#=-");
				// Passes 1 to 9 only draw the overlay, pass 10 sends the jump, and later passes
				// keep it up until fShowTimeEnd.
				showTimePasses++;
				if (showTimePasses > 10)
				{
					if (UnityEngine.Time.realtimeSinceStartup >= fShowTimeEnd)
					{
						showTimePasses = 0;
						fShowTimeEnd = 0;
					}
				}
				else if (showTimePasses == 10)
				{
					Camera mainCamera = Camera.main;
					fShowTimeEnd = UnityEngine.Time.realtimeSinceStartup + fTimeMessageWait;
					// TimeJump is sent to the main camera with the argument array
					// {"null","TimeJump","10"}.
					mainCamera.SendMessage("TimeJump",new string[] {"null","TimeJump","10"});
				}
				return;
			}
		}
	}
	
	
	/// <summary>
	/// Static form of the Research button's dismissal; it acts only when the first event waiting
	/// for attention is of type "R".
	/// </summary>
	public static void clearResearchMessage()
	{
		if (_instance.ShowEventMessage)
		{
			List<EventData> evDat = GlobalData.getGlobalEvents_needAttention(true);
			int nEvents = evDat.Count;
			
			if (nEvents > 0)
			{
				EventData firstEvent = evDat[0];
				if (firstEvent.eventType == "R")
        		{
					if (nEvents == 1)
					{
						_instance.ShowEventMessage = false;
					}
					_instance.EventdisplayBkg = null;
					firstEvent.dismissed = true;
					GlobalData.checkForDismissHelp(firstEvent.eventKey);
				}
			}
		}
	}
	
	/// <summary>
	/// Logs an END TURN line, runs world ticks until an event appears or the cap is reached, then
	/// queues an "endturn" event. The log line is WorldTime, "END TURN" and 14 empty fields, for
	/// example 57|END TURN followed by 14 pipes.
	/// </summary>
	public static void accelerateTime(int targetTime)
	{
		{
			string logLine = string.Empty;
			logLine += GlobalData.WorldTime.ToString();
			logLine += "|" + "END TURN";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
			logLine += "|" + "";
	
			GlobalData.logFactory(logLine);
			
			float startTime = UnityEngine.Time.realtimeSinceStartup;
			
			GlobalData.WorldTimeRunning = true;
			// Ticks are capped at both targetTime and 100; with targetTime 10 and an event at the
			// fourth tick, WorldTime rises by 4. A targetTime of 0 or less runs no tick.
			int maxTicks = Mathf.Min(targetTime, 100);
			string seeMsg = string.Empty;
			while ((GlobalData.WorldTimeRunning) && (maxTicks-- > 0))
			{
				GlobalData.WorldTime++; 
				seeMsg = updateWorld();
				if (seeMsg != string.Empty)
				{
					// Setting the counter to zero ends the loop at its next test.
					maxTicks = 0;
				}
			}
			
			GlobalData.WorldTimeRunning = false;
			
			// startTime becomes the real seconds that the ticks took.
			startTime = UnityEngine.Time.realtimeSinceStartup - startTime;
			
			/////////////////////////////////////////////////////// PROCESS EVENT
						
			Dictionary<string,object> eventObject = new Dictionary<string,object>();
			// This event gets an empty description, so OnGUI shows the help entry found for its
			// key instead of a popup.
			eventObject["w_time"] = GlobalData.WorldTime;
			eventObject["type"] = "evt";
			eventObject["name"] = "endturn";
				
			GlobalData.addEvent("FT", eventObject, true, string.Empty);			
		}
	}
	
	public void readData()
	{
		// The data read is forwarded only while the initial read is not yet done.
		if (!GlobalData.databaseInitReadDone)
		{
			__dbObject.readData();
		}
	}
	
	/// <summary>
	/// Sets the selected planet, queues the welcome event and saves a new mission through the
	/// database object.
	/// </summary>
	public void startNewPlayerMission(string planet_id)
	{
		GlobalData.selectedMissionPlanet = GlobalData.getPlanetDef(planet_id);
		GlobalData.addEvent("Arrived", this, false, "Welcome to Apogee");

		Dictionary<string,object> newMissionDict = new Dictionary<string,object>();
		// The mission id is a random number from 1000 to 1999, stored as a string.
		newMissionDict["mission_id"] = string.Empty + UnityEngine.Random.Range(1000,2000).ToString();
		newMissionDict["game_name"] = GlobalData.selectedMissionPlanet["name"];
		newMissionDict["planet_id"] = planet_id;
		newMissionDict["completion"] = "0";
		newMissionDict["is_complete"] = 1;
		
		GlobalData.PlayerMissions.Add(new MissionData(newMissionDict));
		__dbObject.savePlayerMissions();
	}
	
	// ---------------------------------------GUI STUFF
	public static bool bMouseClickUsed = false;
	
	public static bool ZombiePlayer = false;
	
	private static Vector2 helpBoxPos = new Vector2(-1000,-1000);
	private static Vector2 draggingHelpBox = new Vector2(-1000,-1000);
	private static Rect helpBoxRect = new Rect(-1000,-1000,10,10);
	private Vector2 helpScrollPos = new Vector2(0,0);
	
	private string messenger = string.Empty;
	private string messegeType = string.Empty;
	
	/// <summary>
	/// Window callback for GUI.Window, so coordinates here are relative to the help box. It draws
	/// the box, a sender video and the message, and it handles closing and paging.
	/// </summary>
	public void helpWindow(int winID)
	{
		// Bringing window 0 to the front on every pass keeps the help box above other windows.
		GUI.BringWindowToFront (0);
			
		int areawidth = 560;
		int areahigh = 250;
		
		Vector2 vPos = new Vector2(0,0);
		Rect dispArea = new Rect (vPos.x, vPos.y, areawidth, areahigh);
		
        // Only the top 20 pixels of the box act as a drag handle.
        GUI.DragWindow(new Rect(0,0,areawidth, 20));

		
		// get char pic background
		if (helpdisplayBkg == null)
		{
			helpdisplayBkg = (Texture2D)Resources.Load("UI/messageBox");
		}
		GUI.DrawTexture(dispArea, helpdisplayBkg);
		
		// A null video means this is the first pass for this message, so the sender, heading and
		// video are chosen here.
		if (helpVideo == null)
		{
			acceptMessage = false;
			messegeType = "INCOMING MESSAGE";
			
			// Random.Range with int bounds excludes the upper bound, so videoChoice is 0, 1 or 2.
			int videoChoice = UnityEngine.Random.Range(0, 3);
			string videoPath;
			
			switch (videoChoice)
			{
				case 0:
					messenger = "Station Master GSC Scott";
					videoPath = "UI/MrScott";
					break;
				case 1:
					messenger = "Station Master GSC Scott";
					videoPath = "UI/MrScott02";
					break;
				case 2:
				default:
					messenger = "Training Coordinator TC Ridley";
					videoPath = "UI/MissScott";
					break;
			}
			
			helpVideo = (MovieTexture) Resources.Load(videoPath);
			// The new video is set to loop but not started; the else branch starts it on the next
			// pass.
			helpVideo.loop = true;
		}
		else
		{
			if (!helpVideo.isPlaying)
			{
				helpVideo.Play();
			}
		}
		
		dispArea = new Rect (vPos.x + 17, vPos.y + 46, 190, 190);
		GUI.DrawTexture(dispArea, helpVideo);
		
		dispArea = new Rect (vPos.x + 20, vPos.y +   7, 320, 35);
		GUI.Label(dispArea , messegeType, panelStyle_3);
		
		dispArea = new Rect (vPos.x + 220, vPos.y + 38, 320, 35);
		GUI.Label(dispArea , "FROM: "+messenger, panelStyle_3);
		
	
		int textOffsetX = 200;
		int textOffsetY = 65;
		
		GUIContent content = new GUIContent(HelpMessage);
		// Text taller than 160 at width 320 goes into a scroll view; a height of 240, for example,
		// scrolls a 250-high content area through a 160-high viewport.
		float height = panelStyle_3.CalcHeight(content, 320);

		if (height > 160)
		{
			dispArea = new Rect(vPos.x + 20+textOffsetX, vPos.y + textOffsetY, 340, 160);  
			helpScrollPos = GUI.BeginScrollView(dispArea, helpScrollPos,  new Rect( 0, 0, 320, height+10));
			
			dispArea = new Rect(textOffsetX, 0, 320, height);
			
			GUI.Label(dispArea , HelpMessage, panelStyle_3);
			
			GUI.EndScrollView();
		}
		else
		{
			dispArea = new Rect (vPos.x + 20 + textOffsetX, vPos.y +   textOffsetY, 320, 160);
			GUI.Label(dispArea , HelpMessage, panelStyle_3);
		}
		
		// A mouse press anywhere on screen closes the current page.
		if (GM_MouseDown)
		{
			GM_MouseDown = false;
			ShowHelpMessage = false;
		}
		
		if (GUI.Button(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), string.Empty,new GUIStyle()))
		{
			//smokescreen to detect clicks outside help box
		}
		
		// On close, a multipage message shows its next page and stays open; when no pages are
		// left, the multipage state is reset and the box really closes.
		if (!ShowHelpMessage)
		{
		
			bool doReallyClose = true;
			if (multipageHelpshowing)
			{
				if (multipageHelpFollowupPages.Count > 0)
				{
					HelpMessage = multipageHelpFollowupPages[0];
					multipageHelpFollowupPages.RemoveAt(0);
					doReallyClose = false;
					ShowHelpMessage = true;
					GlobalData.debugIt("[GameMaster.helpWindow] Got followup message["+HelpMessage+"]");
				}
				else
				{
					multipageHelpshowing = false;
					multipageHelpCounter = 0;
				}
			}
			
			if (doReallyClose)
			{
				
				// Steps 100 and 101 jump straight to 102; after that, a step in tutorialStepList
				// advances by one, so step 103 becomes 104 and step 200 becomes 201.
				if (isTutorial && tutorialStep >= 100 && tutorialStep < 102)
				{
					tutorialStep = 102;
					tutorialTarget.x = -1000f;
				}
				if (isTutorial && tutorialStepList.Contains(tutorialStep) )
				{
					tutorialStep++;
					tutorialTarget.x = -1000f;
				}
				
				playSound("button");
				// Clearing the video and background here makes the next help message load them
				// again and pick a new sender.
				HelpMessage = string.Empty;
				helpdisplayBkg = null;
				helpVideo = null;
				helpScrollPos = new Vector2(0,0);
			}
		}
	}
		
	/// <summary>
	/// playSound looks here before loading from Resources; clips loaded from Resources are not
	/// added to it.
	/// </summary>
	public static Dictionary<string,AudioClip> soundLib = new Dictionary<string,AudioClip>();
		
	public void debugChoices()
	{
	}
	
	/// <summary>
	/// Game time of the last sound actually played; playSound uses it to drop sounds under 0.5 s
	/// apart.
	/// </summary>
	private static float lastSoundTime = 0;
	public static float inGameVolume = 1.0f;
	public static AudioSource source;
	public static AudioSource sourceBackground;
	
	public static bool isTutorial = false;
	public static int tutorialStep = 0;
	/// <summary>
	/// Code in this class sets x to -1000 to move the marker off screen once a tutorial step is
	/// done.
	/// </summary>
	public static Rect tutorialTarget = new Rect(-10,0,10,10);
	// Read by GUIMission's status panel: the quarter, the trend and the problems with their properties
	// (entry 0 the description, entry 2 the upgrade flag at 0).
	public static int[] currentStats = new int[1];
	public static int MaxIterations = 0;
	public static string trendString = string.Empty;
	public static int trendPercent = 0;
	public static string trend = string.Empty;
	public static string[] problemNames = new string[0];
	public static Dictionary<string, dynamic[]> properties = new Dictionary<string, dynamic[]>();
	public static string tutorialText = string.Empty;
	public static bool nextButton = false;
	public static bool threeDObject = false;
	
	/// <summary>
	/// Game time until which the achievement and event popups ignore dismiss clicks.
	/// </summary>
	private static float lastPopupDismiss = -1f;
	public static bool tutorialImagesOpen = false;
	
	public static void EventGUI()
	{
	}
	
	public static void FactoryEventGUI()
	{
	}
	
	public int TransitionGUI()
	{
		return 0;
	}
	
	/// <summary>
	/// Draws a row of 75x50 buttons from the caller's start point, moving tRect.x one slot after
	/// each: two view-dependent buttons, then research, End Turn and help. The incoming GUI colours
	/// are saved first and restored at the end.
	/// </summary>
	public void TimeGUI(Rect tRect)
	{		
		Camera mainCamera = Camera.main;
		
		
		tRect.width = 75;
		tRect.height = 50;
		
		Color tempBkg = GUI.backgroundColor;
		Color temp = GUI.color;
		Color tempCont = GUI.contentColor;
		
		
		if (Application.loadedLevel > 1)
		{
			// A tutorial mission draws an inactive dimmed texture where the resource button would
			// be.
			if (currentMissionIsTutorial) 
			{
				GUI.contentColor = dimcolor;
				GUI.color = dimcolor;
				GUI.DrawTexture(tRect, GUI.skin.customStyles[16].normal.background);
			}
			else if (GUI.Button(tRect, new GUIContent(string.Empty,"Resource viewer"),GUI.skin.customStyles[16]))
			{
				playSound("bleep2");
				if (!currentMissionIsTutorial) {
					mainCamera.SendMessage("ShowResourceViewer");
				}
			}
			
			tRect.x += tRect.width;
			GUI.contentColor = tempCont;
			GUI.color = temp;
			
			// For a completed mission the Return button pulses toward green: 0.5+0.5*cos(10t) goes
			// from 1 to 0 and back about every 0.63 s. It also stops the End Turn flash.
			if (GlobalData.PlayerMissions[GlobalData.nSelectedMission].MissionComplete)
			{
				GUI.DrawTexture(tRect, GUI.skin.customStyles[18].normal.background);
				GUI.color = Color.Lerp(temp,Color.green,0.5f+0.5f*Mathf.Cos(Time.time*10));
			
				endTurnFlash = false;
			}
			
			
			if (GUI.Button(tRect, new GUIContent(string.Empty,"Return to Earth View"),GUI.skin.customStyles[18]))
			{
				playSound("bleep1");
				mainCamera.SendMessage("ReturnHome");
			}
			
			GUI.color = temp;
			GUI.color = Color.white;
			tRect.x += tRect.width;
		}
		else
		{
			if (!currentMissionIsTutorial && GUI.Button(tRect, new GUIContent(string.Empty,"Resource viewer"),GUI.skin.customStyles[16]))
			{
				playSound("button");
				mainCamera.SendMessage("ShowResourceViewer");
			}
			
			tRect.x += tRect.width;
			if (!currentMissionIsTutorial && GUI.Button(tRect, new GUIContent(string.Empty,"Buy/Sell Resources"),GUI.skin.customStyles[8]))
			{
				playSound("button2");
				mainCamera.SendMessage("ShowMarket");
			}
			
			tRect.x += tRect.width;
		}
		
		if (currentMissionIsTutorial) 
		{
			GUI.contentColor = dimcolor;
			GUI.color = dimcolor;
		}
		
		// Earth's research capacity; with 0, or in a tutorial mission, the research slot is drawn
		// grey and inactive.
		float cap = GlobalData.getResourceMaxQty("Earth","Research");
	
		if ((cap > 0) && (!currentMissionIsTutorial))
		{
			if (GlobalData.allResearchComplete)
			{
				if (GUI.Button(tRect, new GUIContent(string.Empty,"Research management"),GUI.skin.customStyles[9]))
				{
					playSound("bleep1");
					mainCamera.SendMessage("ShowTechnology");
				}
			}
			else
			{
				// A research id of -1 means none is chosen, so the button is tinted green as a
				// prompt.
				if (GlobalData.getPlayerResearchId() == -1)
				{
					GUI.color = Color.green;
					if (GUI.Button(tRect, new GUIContent(string.Empty,"Research management"),GUI.skin.customStyles[9]))
					{
						playSound("bleep2");
						mainCamera.SendMessage("ShowTechnology");
					}
					GUI.color = Color.white;
				}
				else
				{
					if (GUI.Button(tRect, new GUIContent(string.Empty,"Research management"),GUI.skin.customStyles[9]))
					{
						playSound("detect3");
						mainCamera.SendMessage("ShowTechnology");
					}
				}
			}
		}
		else
		{
			GUI.color = Color.gray;
			GUI.DrawTexture(tRect, GUI.skin.customStyles[9].normal.background);
			GUI.color = Color.white;
		}
		
		tRect.x += tRect.width;
		
		
		// With all research done, End Turn starts the turn overlay unless this is a tutorial
		// mission, and at tutorial step 201 it also ends the tutorial.
		if (GlobalData.allResearchComplete)
		{
			if (endTurnFlash)
			{
				GUI.DrawTexture(tRect, GUI.skin.customStyles[17].normal.background);
				GUI.color = Color.Lerp(Color.white,Color.green,0.5f+0.5f*Mathf.Cos(Time.time*10));
			}
			if(GUI.Button(tRect, new GUIContent(string.Empty,"End Turn and advance time"),GUI.skin.customStyles[17]))
			{
				if (isTutorial && tutorialStep == 201) {
					isTutorial = false;
					tutorialTarget.x = -1000;
				}
				playSound("bleep1");
				if (!currentMissionIsTutorial)
				{
				showTimePasses = 1;
				fShowTimeEnd = 0;
				}
			}
			
			GUI.color = Color.white;	
		}
		else
		{
			// With no missions, or in a tutorial mission, End Turn is shown grey and does nothing.
			if ((GlobalData.PlayerMissions.Count == 0) || (currentMissionIsTutorial))
			{
				GUI.color = Color.gray;
				GUI.DrawTexture(tRect, GUI.skin.customStyles[17].normal.background);
				GUI.color = Color.white;	
				
			}
			else if ((cap > 0) && (GlobalData.getPlayerResearchId() == -1))
			{
				if(GUI.Button(tRect, new GUIContent(string.Empty,"End Turn and advance time"),GUI.skin.customStyles[17]))
				{
					playSound("bleep1");
					mainCamera.SendMessage("ShowTechnology");
				}
			}
			else
			{
				if (endTurnFlash && !(GlobalData.PlayerMissions[GlobalData.nSelectedMission].MissionComplete))
				{
					GUI.DrawTexture(tRect, GUI.skin.customStyles[17].normal.background);
					GUI.color = Color.Lerp(Color.white,Color.green,0.5f+0.5f*Mathf.Cos(Time.time*10));
				}
				// Tutorial step 202 points the marker at End Turn, and clicking it moves the
				// tutorial to 203.
				if ((isTutorial) && (tutorialStep == 202)) {
					tutorialTarget = tRect;
					tutorialText = "End turn to complete the journey";
					
				}
				if(GUI.Button(tRect, new GUIContent(string.Empty,"End Turn and advance time"),GUI.skin.customStyles[17]))
				
				{
				tutorialTarget.x = -1000;
				
				playSound("bleep1");
					showTimePasses = 1;
					fShowTimeEnd = 0;
					if (tutorialStep == 202) {
						tutorialStep++;
					}
				}
			
				GUI.color = Color.white;		
			}
		}
		tRect.x += tRect.width;
		
		if(GUI.Button(tRect, new GUIContent(string.Empty,"View help graphics"),GUI.skin.customStyles[23]))
		{
			playSound("button");
			mainCamera.SendMessage("HelpButtonPressed");
		
		}
		
		GUI.contentColor = tempCont;
		GUI.color = temp;
	}
	
	/// <summary>
	/// Starts an icon download; the coroutine writes the image into achievementImage when it
	/// arrives.
	/// </summary>
	public void loadAchievementIcon(string surl)
	{
		WWW www = new WWW(surl);
		StartCoroutine(wait_loadAchievementIcon(www));
	}
	
	IEnumerator wait_loadAchievementIcon(WWW www)
	{
		// Yielding a WWW resumes the coroutine after the download has finished.
		yield return www;

		// calling LoadImageIntoTexture replaces
		// tex with an updated texture, one which
		// is the size of the image itself.
		www.LoadImageIntoTexture(achievementImage);			
	}
	 
	// ----------------------------------- DATA LINK STUFF
	
	public static IEnumerator LoadScene(string sceneName)
	{
		// Cuts the page's URL at its last slash and fetches Bundles/<sceneName>.unity3d from that
		// folder, or from a fixed default when the URL is empty; on a download error it logs and
		// stops without loading.
		String theURL = Application.absoluteURL;
		if (theURL == string.Empty)
		{
			theURL = "http://games.example/Circuitbot/circuitbot.unity3d";
		}
		theURL = theURL.Substring(0, theURL.LastIndexOf("/"));
		// With cache version 1, a cached copy of the bundle is reused for as long as the version
		// number stays the same.
		WWW download = WWW.LoadFromCacheOrDownload(theURL + "/Bundles/" + sceneName + ".unity3d", 1);
		yield return download;
		if(download.error != null){
			GlobalData.debugIt(download.error);
			yield break;
		}
	    // Loading the asset bundle makes its scene available to Application.LoadLevel below.
	    AssetBundle bundle = download.assetBundle;
		GlobalData.debugIt(Application.CanStreamedLevelBeLoaded(sceneName));
		GlobalData.debugIt("LoadScene:"+Application.levelCount);
		Application.LoadLevel(sceneName);
	}
	
	/// <summary>
	/// Picks the image list for the level, else the "default" list, else one built-in image name,
	/// and returns one 700x460 texture per entry. The textures fill in later as the database
	/// handler loads them, and stay blank when there is no handler.
	/// </summary>
	public static List<Texture2D> getTutorialImages(string levelName)
	{
		List<string> tutImages = new List<string>();
		if (GlobalData.TutorialImageDict.ContainsKey(levelName)) {
			tutImages = GlobalData.TutorialImageDict[levelName];
		} else if (GlobalData.TutorialImageDict.ContainsKey("default")) {
			tutImages = GlobalData.TutorialImageDict["default"];
		} else {
			tutImages.Add("tutorial0100.jpg");
		}
				
		List<Texture2D> tempTutorials = new List<Texture2D>();
		for (int i = 0; i<tutImages.Count; i++) {
			Texture2D temp = new Texture2D(700,460);
			
			// The handler's strImageFolder replaces this default folder when a handler exists.
			string imageFolder = "http://www.games.example/Circuitbot/tutorialimages/";
			if (GlobalData.DataBaseHandler != null)
				imageFolder = GlobalData.DataBaseHandler.strImageFolder;
			GlobalData.debugIt("TUTORIAL IMAGE" + "["+imageFolder+tutImages[i]+"]");
			// For an ".ogg" entry such as "intro.ogg" the still "intro.jpg" is loaded and the
			// texture's name keeps the full .ogg path, so callers can tell video entries by a
			// non-empty name. Splitting at the first dot makes "a.b.ogg" load "a.jpg".
			if (tutImages[i].IndexOf(".ogg") > -1)
			{
				string baseName = tutImages[i].Split(new char[] {"."[0]})[0];
				loadExtImage(imageFolder + baseName + ".jpg", temp);
				temp.name = imageFolder+tutImages[i];
			}
			else
			{
				loadExtImage(imageFolder + tutImages[i], temp);
				temp.name = string.Empty;
			}
			tempTutorials.Add(temp);
		}
		return tempTutorials;
	}
	
	public static void playSoundBackground(string sndFile)
	{
		playSound(sndFile,true,true);
	}
	
	public static void playSound(string sndFile, bool looping)
	{
		playSound(sndFile,looping,false);
	}
	
	public static void playSound(string sndFile)
	{
		playSound(sndFile,false,false);
	}

	/// <summary>
	/// Any sound within 0.5 s of game time after the last one played is dropped, background sounds
	/// included; a sound at 3.0 s plays, one at 3.3 s is dropped and one at 3.6 s plays.
	/// </summary>
	public static void playSound(string sndFile,bool looping,bool background)
	{
		float t = Time.time;
		if (t - lastSoundTime > 0.5)
		{
			lastSoundTime = t;
			// The background source uses Play, so a new clip replaces the current one; the
			// foreground source uses PlayOneShot, so several short sounds can overlap.
			if (background)
			{
				if (sourceBackground == null)
				{
					AudioListener.volume = inGameVolume;
					
					if (GlobalData._GameMaster != null)
					{
						// The background AudioSource is added to the GameMaster object the first
						// time it is needed and reused afterwards.
						sourceBackground = (AudioSource)GlobalData._GameMaster.transform.gameObject.AddComponent("AudioSource");
						sourceBackground.volume = inGameVolume;
					}

				}
				
				sourceBackground.volume = inGameVolume ;
		
		
				AudioListener.volume = inGameVolume;
				
				AudioClip clip;
				
				if (soundLib.ContainsKey(sndFile))
				{
					clip = soundLib[sndFile];
				}
				else
				{
		        	clip = Resources.Load("sfx/"+sndFile) as AudioClip;
				}
				
				if (looping)
				{
					sourceBackground.loop = true;
				}
				else
				{
					sourceBackground.loop = false;
				}
				
				// Unity objects test false when null or destroyed, so a sound name that loads no
				// clip plays nothing.
				if (sourceBackground && clip) 
				    {
		            	sourceBackground.clip = clip;
		            	sourceBackground.Play();
				    }
			}
			else
			{
				if (source == null)
				{
					AudioListener.volume = inGameVolume;
					if (GlobalData._GameMaster != null)
					{
						source = (AudioSource)GlobalData._GameMaster.transform.gameObject.AddComponent("AudioSource");
		        	}
		        	else
		        	{
		        		// Without a GameMaster there is nowhere to attach the source, so the
		        		// method returns before the volume is saved.
		        		return;
		        	}
				}
				
				source.volume = inGameVolume ;
				
				AudioClip clip;
				
				if (soundLib.ContainsKey(sndFile))
				{
					clip = soundLib[sndFile];
				}
				else
				{
		        	clip = Resources.Load("sfx/"+sndFile) as AudioClip;
				}
				
				
				if (looping)
				{
					source.loop = true;
				}
				else
				{
					source.loop = false;
				}
				
				if (source && clip) 
				    {
		            	source.clip = clip;
						
						source.volume = inGameVolume;
						source.PlayOneShot(clip);
				    }
			}
			// cache the player volume to init next level
			GlobalData.setPlayerVolume(inGameVolume);
		}
	}
	
	/// <summary>
	/// Plays a given clip with no 0.5 s throttle, reusing or adding the AudioSource on the
	/// GameMaster object; GlobalData._GameMaster must be set when no source exists yet.
	/// </summary>
	public static void playSoundClip(AudioClip soundObj)
	{
		if (source == null)
		{
			 AudioListener.volume = inGameVolume;
			// transform.audio is the AudioSource attached to the same GameObject, if there is one.
			if (GlobalData._GameMaster.transform.audio == null)
			{
				GlobalData._GameMaster.transform.gameObject.AddComponent("AudioSource");
			}
			source = GlobalData._GameMaster.transform.audio;
		}
		
		source.volume = inGameVolume ;
		
		
		AudioListener.volume = inGameVolume;
		
		source.clip = soundObj;
		if (source) 
		    {
		
		            source.PlayOneShot(soundObj,1f);
		    }
		GlobalData.setPlayerVolume(inGameVolume);
		
	}
	
	public static IEnumerator fadeSoundsAndGo(string levelName)
	{
		// Fades linearly over one real second in 0.05 s steps, volume being inGameVolume times the
		// seconds left: 0.8 with 0.25 s left gives 0.2. inGameVolume itself is not changed, so the
		// next sound after the level load plays at full volume.
		float fadeTime = Time.realtimeSinceStartup + 1.0f;
		while (Time.realtimeSinceStartup < fadeTime)
		{
			float fadedVolume = inGameVolume * (fadeTime - Time.realtimeSinceStartup);
			
			AudioListener.volume = fadedVolume;
			if (sourceBackground != null)
			{
				sourceBackground.volume = fadedVolume;
			}
			if (source != null)
			{
				source.volume = fadedVolume;
			}
			
			yield return new WaitForSeconds(0.05f);
		}
		Application.LoadLevel(levelName);
	}
	
	public static IEnumerator fadeSounds()
	{
		// Scales the listener volume by the game seconds elapsed since the call, checking once per
		// second while under one second has passed.
		float fadeTime = Time.time;
		while (Time.time < fadeTime + 1)
		{
			AudioListener.volume = inGameVolume * (Time.time - fadeTime);
			yield return new WaitForSeconds(1);
		}
	}
	
	//specFade == using realtimesinceStart instead of time
	public static IEnumerator fadeSoundsNoWait()
	{
		// Same real-time fade as fadeSoundsAndGo, without loading a level afterwards.
		float fadeTime = Time.realtimeSinceStartup + 1.0f;
		while (Time.realtimeSinceStartup < fadeTime)
		{
			float fadedVolume = inGameVolume * (fadeTime - Time.realtimeSinceStartup);
			
			AudioListener.volume = fadedVolume;
			if (sourceBackground != null)
			{
				sourceBackground.volume = fadedVolume;
			}
			if (source != null)
			{
				source.volume = fadedVolume;
			}
			
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	public static void stopSound()
	{
		// Stops only the foreground source; background music keeps playing.
		source.Stop();
	}
	
	public static void loadExtImage(string wurl,Texture2D inTexture)
	{
		// With no database handler the texture is left as it is.
		if (GlobalData.DataBaseHandler != null)
		{
			GlobalData.DataBaseHandler.loadExternalImage(wurl, inTexture);
		}
	}
	
	// ------------- BANK STUFF
	
	public void processLevelBank()
	{
		// The solved-level send runs first; because it sets bank_waiting, a send in this call also
		// holds back the request for a new level.
		processSolvedLevelQueue();
		checkLevelBank();
	}
	
	public void checkLevelBank()
	{
		if (!GlobalData.bank_waiting)
		{
			// A new level is requested only while the bank holds fewer than bankLimit levels.
			if (GlobalData.levelBankDict.Count < GlobalData.bankLimit)
			{
				// get a level and put in dict
				GlobalData.DataBaseHandler.bank_serv_getNewLevel();
				
			}
		}
	}
	
	/// <summary>
	/// Removes and returns the oldest banked level, or null when the bank is empty.
	/// </summary>
	public static Dictionary<string,object> getBankLevel()
	{
		int bankedCount = GlobalData.levelBankDict.Count;
		if (bankedCount > 0)
		{
			Dictionary<string,object> instObject = GlobalData.levelBankDict[0];
			GlobalData.levelBankDict.RemoveAt(0);
			return instObject;
		}
		
		return null;
	}
	
	/// <summary>
	/// Only queues the result; processSolvedLevelQueue sends it later. The performance and edge
	/// values are boxed ints and must stay ints for the casts made when sending.
	/// </summary>
	public static void solvedBankLevel(string strInstanceID, string pointsto, string pointstographAdded, string pointstographDeleted, int performance, int edgesAdded)
	{
		Dictionary<string, object> dictionaryToSend = new Dictionary<string, object>();
		dictionaryToSend["levelID"] = strInstanceID;
		dictionaryToSend["pointsto"] = pointsto;
		dictionaryToSend["pointstographAdded"] = pointstographAdded;
		dictionaryToSend["pointstographDeleted"] = pointstographDeleted;
		dictionaryToSend["performance"] = performance;
		dictionaryToSend["edges"] = edgesAdded;
		
		GlobalData.solvedLevelQueue.Add(dictionaryToSend);
	}
	
	public void processSolvedLevelQueue()
	{
		// Sends one solution per call, oldest first, and sets bank_waiting before the request;
		// nothing in this class clears that flag, so further sends and level requests wait until
		// it is cleared.
		if(!GlobalData.bank_waiting && GlobalData.solvedLevelQueue.Count>0)
			{
				// try to send the solved level
				GlobalData.bank_waiting = true;
				Dictionary<string,object> dictionaryToSend = GlobalData.solvedLevelQueue[0];
				GlobalData.solvedLevelQueue.RemoveAt(0);
				
				GlobalData.DataBaseHandler.bank_serv_updateLevel((string)dictionaryToSend["levelID"],
		                                                	     (string)dictionaryToSend["pointsto"],
		                                                    	 (string)dictionaryToSend["pointstographAdded"],
		                                                    	 (string)dictionaryToSend["pointstographDeleted"],
		                                                    	 (int)dictionaryToSend["performance"],
		                                                    	 (int)dictionaryToSend["edges"]);
			}
	}
}
