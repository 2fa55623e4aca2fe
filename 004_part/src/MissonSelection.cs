/*
 * Runs the mission selection screen. It waits for the database read, then draws the player's
 * missions, a planet picker, a mission preview and goal lists with immediate-mode GUI, and loads
 * the "Planetary" level once a mission is picked or created. Start loads planet images and
 * resource icons into name-to-index lookups and creates the game master if none exists. Update
 * gates everything on GlobalData.databaseInitReadDone and refreshes the readouts on a timer. OnGUI
 * switches on strSelectionState, and button clicks move between states such as "picknewmission",
 * "previewnewmission", "waitfornewmission" and "missionready". Readout panels on the same
 * GameObject are driven only through SendMessage (InitReadout, SetShown, SetHidden, InitButtons).
 */
using UnityEngine;
using System.Collections.Generic;
using System;



public class MissonSelection : MonoBehaviour
{

    /// <summary>
    /// Planet artwork loaded from the Resources "images" folder, in load order; imageLookup holds
    /// the index of each texture here.
    /// </summary>
    private Texture2D[] missionImage;
    public Transform[] missionObj;
    /// <summary>
    /// Resource icons loaded from the Resources "icons" folder; iconLookup holds the index of each
    /// texture here.
    /// </summary>
    private Texture2D[] resourceIcons;
    private string demo_prefstring = string.Empty;
    /// <summary>
    /// Maps a texture name to its index in missionImage. Drawing code indexes it with a planet's
    /// "image" value, so a planet naming an image that was not loaded throws KeyNotFoundException
    /// from the dictionary indexer.
    /// </summary>
    Dictionary<string, int> imageLookup = new Dictionary<string, int>();
    /// <summary>
    /// Maps an icon texture name to its index in resourceIcons; resource icons are looked up as
    /// "R_" plus the definition's "icon" value.
    /// </summary>
    Dictionary<string, int> iconLookup = new Dictionary<string, int>();
    
	public Texture2D background;
	public Texture2D startButtonTexture;
	public Texture2D planetSelection;
	public Texture2D missionBeginningTexture;
	public Texture2D blackPanel;
	public Texture2D blackPanelOpaque;
	public Texture2D smallMissionBacker;
	
	public Texture2D CBHomeButton;
	public Texture2D SyvovioButton;
	
	public Texture2D VolumeBackground;
	public Texture2D VolumeBackerTexture;
	
	
	public GUISkin mySkin;
    /// <summary>
    /// Becomes true on the first Update after the database read completes and is never cleared.
    /// Until then OnGUI draws only the loading message, and Update runs the jump-start and the
    /// message timer.
    /// </summary>
    private bool bSetupComplete = false;

    /// <summary>
    /// Planet definition row picked in the planet grid; "previewnewmission" reads its name,
    /// description, start message and image from it.
    /// </summary>
    Dictionary<string, object> oSelectedPlanet;
    GUIStyle panelStyle_1;
    GUIStyle panelStyle_2;
    GUIStyle panelStyle_4;
    GUIStyle panelStyle_5;
	GUIStyle panelStyle_3;
	public GameObject gameMasterPrefab; 
	
	/// <summary>
	/// Screen state that OnGUI switches on. Empty means no dialog is open: only the mission list,
	/// the launch button and the time control are drawn.
	/// </summary>
	string strSelectionState = string.Empty;
	/// <summary>
	/// Key returned by addNewPlayerMission; "waitfornewmission" polls GlobalData.callBackData with
	/// it until a reply is stored.
	/// </summary>
	string strNewMissionCallbackKey = string.Empty;
	string strSelectedPlanetID = string.Empty;
	/// <summary>
	/// State to go back to when a goals window closes, so CLOSE returns to whichever dialog opened
	/// it.
	/// </summary>
	string stateBeforeGoalDetails = string.Empty;
	/// <summary>
	/// Counts failed new-mission replies during one visit; the tenth failure switches the screen to
	/// "toomanyerrors".
	/// </summary>
	int nRetryCount = 0;
	
	/// <summary>
	/// Random base picked once in Start. Added to rseedoffset, it gives each previewed planet the
	/// same made-up attribution for the whole visit to this scene.
	/// </summary>
	int rseed;
	int selectedInv = 0;
	/// <summary>
	/// Time.time at which Update calls jsCommFunction itself. It stays 0 outside the web player, so
	/// there the first Update before setup runs it at once.
	/// </summary>
	private float fJumpStartTime = 0;
	private bool bjumpstarted = false;

	
	/// <summary>
	/// Must be true for either goals window to draw. It is set together with the goals states and
	/// cleared by every other state.
	/// </summary>
	bool bShowGoalsDetail = false;
	
	 
	
	/// <summary>
	/// Real time at Start, used as the base of the loading-message cycle.
	/// </summary>
	float ftimeBegan;
	
	/// <summary>
	/// Selects which loading message OnGUI shows (0 to 5, from Update). Update resets it to 0 each
	/// frame, so it stays 0 once setup is complete.
	/// </summary>
	int waitingTimeBlock = 0;

    /// <summary>
    /// True when the Tutorial planet was already visited. The preview then refuses to launch the
    /// Tutorial again.
    /// </summary>
    bool tutorialMissionExists = false;

    public Texture2D creditsImage;
    
    /// <summary>
    /// Number of OnGUI passes into the current typewriter run of the loading message.
    /// </summary>
    int msgElapsed=0;   
  
    /// <summary>
    /// Image index of the last planet picked in the grid, added to rseed for fakeScientist.
    /// </summary>
    int rseedoffset = 0;

    /// <summary>
    /// Lets the first-pass work in OnGUI run only once per visit to this scene.
    /// </summary>
    bool firstCycleOnScreen = true;
    
    /// <summary>
    /// Time.time after which updateRes runs again. The first refresh comes after 2 s, then one
    /// every 10 s.
    /// </summary>
    float resUpdateTime = 2f;
	
	
    public Vector2 scrollPositionDebug = Vector2.zero;
    public Vector2 scrollPositionCurr = Vector2.zero;
    public Vector2 scrollPositionNew = Vector2.zero;
	public Vector2 scrollPositionGoals = Vector2.zero;
	
	
    void Start()
    {
		// Clears any tooltip text held by GUI_tools, so nothing carried over from the previous
		// screen is drawn.
		GUI_tools.toolTipStorage = string.Empty;
		GUI_tools.RobotToolTipStorage = string.Empty;
		
		ftimeBegan = Time.realtimeSinceStartup;
		
		
		
		GlobalData.CurrentScreen="missionselection";
				
		rseed = UnityEngine.Random.Range(0,1000000);

		strNewMissionCallbackKey = string.Empty;
		strSelectedPlanetID = string.Empty;
		nRetryCount=0;

		// setup the planet icon graphic lookup
		imageLookup = new Dictionary<string, int>();
        // Array order defines the indices stored in imageLookup, and later in
        // GlobalData.nSelectedPlanet and rseedoffset.
        UnityEngine.Object[] objs = Resources.LoadAll("images", typeof(Texture2D));
        missionImage = new Texture2D[objs.Length];
        for (int i = 0; i < objs.Length; i++)
        {
            missionImage[i] = (Texture2D)objs[i];
            // Dictionary.Add throws on a repeated key, so every texture in the "images" folder
            // needs a unique name.
            imageLookup.Add(missionImage[i].name, i);
        }
		
		// setup the resource icon graphic lookup 
		iconLookup = new Dictionary<string, int>();
        objs = Resources.LoadAll("icons", typeof(Texture2D));
        resourceIcons = new Texture2D[objs.Length];
        for (int i = 0; i < objs.Length; i++)
        {
            resourceIcons[i] = (Texture2D)objs[i];
            // The repeated name is logged before Add runs, because Add throws ArgumentException on
            // a duplicate key and ends Start there.
            if (iconLookup.ContainsKey(resourceIcons[i].name))
            {
                GlobalData.debugIt("DUPLICATE ICON NAME:["+resourceIcons[i].name+"]");
            }
            iconLookup.Add(resourceIcons[i].name, i);
        }
		
		// create the game master if its not already there
		if (GlobalData._GameMaster==null) 
		{

			// The web player does not create the game master here. It asks the page script for
			// data through getGameData and expects the reply in jsCommFunction, which creates it.
			// If setup has not finished 5 seconds later, Update calls jsCommFunction with an empty
			// string.
			if (Application.isWebPlayer)
	        {
				fJumpStartTime = 5.0f + Time.time;
	        	//webplayer will wait for jumpstart message from now on, needs javascript wrapper
	        	Application.ExternalCall("getGameData", new object[] {string.Empty});
	        }
			else
			{
				GameObject gm = Instantiate(gameMasterPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		        GlobalData._GameMaster = (GameMaster)gm.GetComponent("GameMaster");
				// DontDestroyOnLoad keeps the game master alive when "Planetary" is loaded.
				DontDestroyOnLoad(GlobalData._GameMaster);
			}
		}
		
        // The styles must exist before OnGUI's loading branch draws with panelStyle_2.
        setGUIStyles();

        
    }

    // message received from the web player javascript wrapper, contains query string
	// that we parse to get a couple params
    public void jsCommFunction(string inParam)
    {
        // Parses a query string such as "player_id=7&player_name=x". Splitting on '&' gives pairs,
        // and each pair splits on '=' into key and value. Pairs without '=' are skipped, unknown
        // keys are ignored, and only the text between the first and second '=' is kept as the
        // value. An empty input gives one empty pair, so nothing is set.
        string[] pairs = inParam.Split('&');
        int nlen = pairs.Length;
        bool bfoundID = false;
        bool bfoundName = false;
        for (int i = 0; i < nlen; i++)
        {
            string[] thepair = pairs[i].Split('=');
            if (thepair.Length > 1)
            {
                switch (thepair[0])
                {
                    case "player_id":
                        bfoundID = true;
                        GlobalData.defaultPlayerID = thepair[1];
                        break;
                    case "player_name":
                        bfoundName = true;
                        GlobalData.defaultPlayerName = thepair[1];
                        break;
					case "cook":
						GlobalData.w_cookies = thepair[1];
						break;
					case "vg":
						GlobalData.URL_CircuitbotHome = thepair[1];
						break;
					case "cb":
            			GlobalData.URL_SyvovioHome = thepair[1];
      				break;
        		}
	        }
        }
        
        // When only a name arrives, the name doubles as the player ID.
        if (!bfoundID && bfoundName)
        {
            GlobalData.defaultPlayerID = GlobalData.defaultPlayerName;
        }
        
        // create the game master if its not already there
		if (GlobalData._GameMaster == null)
        {
            // Same creation as in Start. It is needed here because the web player path in Start
            // skips it. Once the game master exists, calling this again changes only the
            // GlobalData fields.
            GameObject gm = Instantiate(gameMasterPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            GlobalData._GameMaster = (GameMaster)gm.GetComponent("GameMaster");
            DontDestroyOnLoad(GlobalData._GameMaster);
        }
        
    }




    void Update()
    {
        
        // Only the not-ready branch below sets a nonzero block, so the loading messages stop once
        // setup completes.
        waitingTimeBlock = 0;
        
        if (GlobalData.databaseInitReadDone)
        {
            // True only on the first frame after the read finishes: it records whether the
            // Tutorial was visited and starts the ambient background sound.
            if (!bSetupComplete)
            {
				tutorialMissionExists = GlobalData.wasPlanetVisited("Tutorial");
				GameMaster.playSoundBackground("ambience");
			}
            
            
			bSetupComplete = true;
		
			// The welcome event is raised only for players who have missions or carried-over
			// anonymous local data. WelcomeShown is set right after, so it fires at most once.
			if (!GlobalData.WelcomeShown)
			{
				if (GlobalData.PlayerMissions.Count > 0 || GlobalData.newUserWithLocalAnonData)
				{
					GlobalData.addEvent("WELCOME", new UnityEngine.Object(), true, "Welcome!");
				}
			}
			GlobalData.WelcomeShown = true;
			
        }
        
        if (bSetupComplete)
        {
			// Example: resUpdateTime starts at 2, so if the first frame past 2 s comes at 2.3 s,
			// updateRes runs and the next refresh waits until 12.3 s.
			if (Time.time > resUpdateTime)
			{
				resUpdateTime = Time.time+10.0f;
				updateRes();
			}
        }
        else
        {
            // Fires the jump-start once. In the web player this covers the case where no reply
            // from the page arrives within 5 seconds.
            if (!bjumpstarted)
            {
                if (Time.time >= fJumpStartTime)
                {
                    bjumpstarted = true;
                    jsCommFunction(string.Empty);
					// if its a webplayer it will jumpstart using localdata until is been interupted by javascript message
                }
            }
            
            // Real time ignores Time.timeScale, so the messages keep cycling even if game time is
            // paused.
            int elapsedSeconds = Mathf.FloorToInt((Time.realtimeSinceStartup - ftimeBegan));
            
            // Splits the time since Start into 36-second cycles of six 6-second blocks. At 50 s:
            // cycles = 1, remainder = 14, block = 2, which selects the solar interference message.
            int cycles = elapsedSeconds/36;
            int remainder = (elapsedSeconds-(cycles * 36));
            
            waitingTimeBlock = remainder/6;
        }
    }

	public void updateRes()
	{
	
		// Star system info is refreshed before any quantities are read for the readouts.
		GlobalData.TheStarSystem.RefreshInfo();

		

		string strRes = string.Empty;
        	string strRes2 = string.Empty;
		float qvalue;
        ResourceData rd;

		// All home-station quantities on this screen are read under the "Earth" key.
		List<ResourceData> res = GlobalData.getPlayerMissionResources("Earth");
        

		float fcredits = GlobalData.getResourceQty("Earth", "Credits");		

		int cnt = res.Count;
		for (int i = 0; i < cnt; i++)
        {
			rd = res[i];
			
			string resID = (string)rd.getProp("resource_definition_id");
			// Resources without a definition are skipped, and only definitions whose "display" is
			// "1" are listed. Names go into strRes and formatted amounts with units into strRes2,
			// one line each, so line n of both strings belongs to the same resource.
			if (GlobalData.ResourceDefs.ContainsKey(resID))
			{
				Dictionary<string, object> resdef = GlobalData.getResourceDef(resID);
				float fprice = float.Parse(resdef["price"].ToString());
				float fqty = float.Parse(rd.getProp("quantity").ToString());
				if ((string)resdef["display"]=="1")
			   	{
					strRes += rd.getProp("resource_definition_id") + "\n";
					qvalue = GlobalData.getResourceQty("Earth", resID); 
					float qt = float.Parse(qvalue.ToString());
					// Research shows its maximum quantity instead of its current amount, the same
					// value the preview compares against mission requirements.
					if (resID=="Research") 
					{
						fqty = GlobalData.getResourceMaxQty("Earth", resID);
						qt = float.Parse(fqty.ToString());
					}	
					
					strRes2 += GlobalData.FormatNumberSTD(qt)+" "+resdef["unit_display"]+"\n";
				
				}
			}
            
           
        }
        
        
        // The first element names the readout. "Inv" is filled only when the player has missions
        // and is hidden otherwise.
        string[] strIn = { "Inv", strRes, strRes2 };
		if (GlobalData.PlayerMissions.Count>0)
		{
			gameObject.SendMessage("InitReadout", strIn);
		} else
		{	
			gameObject.SendMessage("SetHidden", "Inv");
		}
		
		
		// WorldTime counts days. 400 gives nWorldDays 1 and "Year 1 Day 35"; 200 gives "Day 200"
		// with no year part.
		int nWorldDays = GlobalData.WorldTime / 365;
		string strDays = string.Empty;
		if (nWorldDays>0) {strDays+="Year "+nWorldDays+" ";}
		strDays+="Day "+ GlobalData.WorldTime % 365;


		string authStr = string.Empty;

		// The "r:" or "l:" prefix before the version shows whether the database handler reports an
		// active server.
		if (GlobalData.DataBaseHandler.ServerActive) { authStr = "Commander:" + GlobalData.player_name + " (r:" + GlobalData.CircuitbotVersion + ")\n"; }
		else { authStr = "Commander:" + GlobalData.player_name + " (l:" + GlobalData.CircuitbotVersion + ")\n"; }

		authStr += "Total Points: "+GlobalData.PlayerInfo["total_points"].ToString()+"\n";
		
		
		authStr+="Earth Orbital Station\nFounded : 09-13-2026\nTime: "+strDays+"\n";
		
		
		string researchName = GlobalData.researchName;
		string researchStatus = "no research";
		// A research ID of -1 means no active research, so "no research" is shown.
		if (GlobalData.getPlayerResearchId()!=-1) { researchStatus = researchName + " (" + GlobalData.researchPercentComplete +"%)"; }
		
		authStr+=researchStatus+"\n";
		
		
		// Second and third elements fill the readout's two columns; the third is a single space
		// here.
		string[] strIN = { "Log", authStr + "  " , " " };
		gameObject.SendMessage("InitReadout", strIN);
		
		
		// With no missions the Log readout is hidden again, even though InitReadout just filled
		// it.
		if (GlobalData.PlayerMissions.Count==0)
		{
			gameObject.SendMessage("SetHidden", "Log");
			
		}	
		

		
	}

	
    /// <summary>
    /// Unity calls this several times per frame (layout, repaint and input events), so every pass
    /// rebuilds all text from GlobalData, and a click changes strSelectionState for the passes that
    /// follow. Before setup completes, only the typewriter loading message is drawn.
    /// </summary>
    void OnGUI()
    {
		// Tooltip text is collected fresh on each pass and drawn by GUI_tools.ToolTips at the end.
		GUI_tools.toolTipStorage = string.Empty;
		GUI.skin = mySkin;
		float planet_dialog_left = -350+((Screen.width-900)/2);
		if (bSetupComplete)
        {
            
			// Runs once per visit to this scene, on the first GUI pass after setup.
			if (firstCycleOnScreen)
			{
				firstCycleOnScreen = false;
				
				Dictionary<string, object> helpForEvent = GlobalData.findGameHelpForEvent("GUIReady_scr_msel");
				
			}
			
			// Editor-only buttons that copy the four saved PlayerPrefs strings to and from a text
			// file or a server copy.
			if (GlobalData._isEditor)
            {
                
                if (GUI.Button(new Rect(((Screen.width/2))-170, 1, 75, 30), "<size=12>save prefs</size>"))
                {
                    
                    string playerPrefs = PlayerPrefs.GetString("Player");
                    string missionPrefs = PlayerPrefs.GetString("GameMission");
                    string factoryPrefs = PlayerPrefs.GetString("Factory");
                    string resourcePrefs = PlayerPrefs.GetString("Resource");
                    GlobalData.debugIt(playerPrefs);
                    GlobalData.debugIt(missionPrefs);
                    GlobalData.debugIt(factoryPrefs);
                    GlobalData.debugIt(resourcePrefs);
                    
                    // Joins Player, GameMission, Factory and Resource with "_||_". Both load
                    // buttons split on the same separator and assign sets[0] to sets[3] in this
                    // order, so the order must stay the same in all three places. The file path is
                    // relative to the working directory.
                    string strout = playerPrefs+"_||_"+missionPrefs+"_||_"+factoryPrefs+"_||_"+resourcePrefs;
                    
                    using (System.IO.StreamWriter file = new System.IO.StreamWriter("circuitbot_prefs_save.txt"))
				    {
				        file.Write(strout);
				    }

                }
				
				if (GUI.Button(new Rect(((Screen.width / 2)) - 95, 1, 75, 30), "<size=12>load pfile</size>"))
                {
                	demo_prefstring = string.Empty;
    				using (System.IO.StreamReader file = new System.IO.StreamReader("circuitbot_prefs_save.txt"))
				    {
				        demo_prefstring = file.ReadToEnd();
				    }
					
					// StringSplitOptions.None keeps empty entries, so each part keeps its position
					// even when a saved string is empty.
					string[] sets = demo_prefstring.Split(new[] { "_||_" }, System.StringSplitOptions.None);
					PlayerPrefs.SetString("Player",sets[0]);
					PlayerPrefs.SetString("GameMission",sets[1]);
					PlayerPrefs.SetString("Factory",sets[2]);
					PlayerPrefs.SetString("Resource",sets[3]);
				}
				
				if (GUI.Button(new Rect(((Screen.width / 2)) - 19, 1, 75, 30), "<size=12>www load pfile</size>"))
                {
                	demo_prefstring = string.Empty;
                
                	string url = GlobalData.DataBaseHandler.strServerBase +"circuitbot_prefs_save.txt";
					
					GlobalData.debugIt("url=[" + url + "]");
					
					// Loops until the download is done, then writes PlayerPrefs only when the
					// request reports no error.
					WWW www = new WWW(url);
					while (!www.isDone) { Debug.Log("Loading..."); }
					if (www.error == null)
					{
					   	demo_prefstring = www.data;
					   	string[] sets = demo_prefstring.Split(new[] { "_||_" }, System.StringSplitOptions.None);
					   	PlayerPrefs.SetString("Player",sets[0]);
						PlayerPrefs.SetString("GameMission",sets[1]);
						PlayerPrefs.SetString("Factory",sets[2]);
						PlayerPrefs.SetString("Resource",sets[3]);
					}
					
					
					

				}
				
				
				
				
				if (GUI.Button(new Rect(((Screen.width/2))+55, 1, 75, 30), "<size=12>del prefs</size>"))
                {
                   // Removes every PlayerPrefs key for the application, including the four keys
                   // saved above.
                   PlayerPrefs.DeleteAll();
                }
            }
			
			// Player ID "-1" outside demo mode marks an anonymous player.
			if (GlobalData.player_id == "-1" && GlobalData.demoMode==false)
            {
                GUI.Label(new Rect((Screen.width / 2) - 250, Screen.height - 40, 500, 50), "<size=14><color=#FFFF00>(Anonymous player - no data is saved)</color></size>");
            }
            
			
			
			int cPlayerMissions = GlobalData.PlayerMissions.Count;
			string strLeft = string.Empty;
			string strRight = string.Empty;

            List<string> sortedMissions = new List<string>();

            // Builds sort keys of the form "name_index"; missions with "Tutorial" in the name get
            // "1_index" instead. Example: "Alpha" at index 0 and "Tutorial Base" at index 1 give
            // "Alpha_0" and "1_1". The number after the underscore finds the mission again after
            // sorting.
            for (int i = 0; i < cPlayerMissions; i++)
            {
                MissionData md = GlobalData.PlayerMissions[i];
                string planetID = (string)md.getProp("planet_id");
                int pindex = (int)GlobalData.PlanetOrder[planetID];
                string missionName = (string)md.getProp("name");
                string missionIndex = (string)md.getProp("name") + "_" + i.ToString();
                if (missionName.IndexOf("Tutorial") > -1)
                {
                    missionIndex = "1_" + i.ToString();
                }
                sortedMissions.Add(missionIndex);
            }
			
			// Default string order puts digits before letters, and the loop below walks the list
			// from its end, so missions are listed in descending name order with tutorial keys
			// last.
			sortedMissions.Sort();


			List<string> missionIds = new List<string>();

            for (int i1 = cPlayerMissions - 1; i1 >= 0; i1--)
            {
                string mid = sortedMissions[i1];
                string[] mparts = mid.Split('_');
                // mparts[1] is the original PlayerMissions index. This holds only while mission
                // names contain no underscore, since any underscore shifts the parts.
                int mIdx = int.Parse(mparts[1]);
                MissionData md = GlobalData.PlayerMissions[mIdx];
                
				string planetID = (string)md.getProp("planet_id");
                Dictionary<string, object> tmpPlanetInfo = GlobalData.getPlanetDef(planetID);
                string bgStyle = (string)tmpPlanetInfo["icon"];
                // Builds a link of the form "$[icon|playermission|id]". The Substring below drops
                // the leading '$' and the closing ']', so "$[a|playermission|7]" is stored as
                // "[a|playermission|7". The mission ID is the third '|' field, the position
                // playermission reads as param[2].
                string linkStr="$["+bgStyle+"|playermission|"+md.getProp("mission_id")+"]";
                strLeft += linkStr;
				missionIds.Add(linkStr.Substring(1,linkStr.Length-2));
							
                string cornerStatus = "<b>" + ((string)md.getProp("name")).ToUpper() + "</b>";
				// Complete missions get a green COMPLETE line. Otherwise each attention string
				// goes on its own line, with no leading newline before the first.
				if (int.Parse( md.getProp("is_complete").ToString())==1)
				{
					cornerStatus += "\n<color=#88ff88ff>COMPLETE</color>";
				} else
				{
					if (md.needsAttention)
					{
						int attentionCount = 0;
						foreach (string strAttention in md.attentionString)
						{
							if (attentionCount > 0) { cornerStatus += "\n"; }
							cornerStatus += strAttention;
							attentionCount++;
						}
						
					}
				}

               	
				cornerStatus += "\n" + (string)tmpPlanetInfo["name"];
                strLeft += cornerStatus+"\n\n";
                
				// Right column gets only blank lines, one group per mission, so it stays a spacer
				// beside the left column.
				strRight += "\n\n\n\n";
                
                
            }

            // First-time path: no missions and no saved preferences. The first visit shows the
            // overview. Later visits start the tutorial and replace the list with welcome text.
            if (cPlayerMissions == 0 && GlobalData.PlayerInfo["preferences"]==string.Empty)
            {
				if (!GameMaster.sawFirstTimeOverview)
				{
					GameMaster.showFirstTimeOverview=true;
				} else {
					
					// Checking currentMissionIsTutorial first keeps tutorialStep from being reset
					// to 100 on every GUI pass.
					if (!GlobalData._GameMaster.currentMissionIsTutorial) 
					{	
						GameMaster.isTutorial = true;
						GameMaster.tutorialStep = 100;
					}
					GlobalData._GameMaster.currentMissionIsTutorial = true;
					strLeft = "[Earth]<size=14><b>Welcome to Apogee</b>\nThis will be your home base for years, as the owner/operator of a robotic exploration team.\n\n</size>\nSelect LAUNCH NEW MISSION\nto start";
					strRight = "\n\n\n";
					
					
					Dictionary<string, object> de = new Dictionary<string, object>();
					de["w_time"] = GlobalData.WorldTime;
					de["type"] = "scr";
					de["name"] = "msel";
                            
					// Records an "FT" event with type "scr" and name "msel" for this screen.
					GlobalData.addEvent("FT", de, true, string.Empty);
							
				}
				
			} else 
			{
				
				// Passes the link IDs built above to the button component for this screen.
				SendMessage("InitButtons", missionIds);
			
			}

			
			string[] strIN = { "Missions", strLeft, strRight };
			// The Missions readout is filled and shown only when at least one mission exists.
			if (cPlayerMissions > 0)
            {
                gameObject.SendMessage("InitReadout", strIN);
                gameObject.SendMessage("SetShown", "Missions");
            }


			if (startButtonTexture)
			{

                if (cPlayerMissions == 0 && strSelectionState == string.Empty)
                {

                    // Pulses the launch button while there are no missions and no dialog. 0.5 +
                    // cos(3t) runs from -0.5 to 1.5 and Color.Lerp clamps t to 0..1, so the tint
                    // holds fully white or fully green for part of each cycle.
                    GUI.color = Color.Lerp(Color.white, Color.green, 0.5f + Mathf.Cos(Time.time * 3.0f));
                }
                
		
				
				// At step 102 the tutorial highlight is set to the same rect as the launch button
				// below.
				if (GameMaster.isTutorial && GameMaster.tutorialStep==102)
				{
					GameMaster.tutorialTarget = new Rect(31, 56, 210, 50);
					GameMaster.tutorialText = "Start a New Mission";
				}

                if (GUI.Button(new Rect(31, 56, 210, 50), new GUIContent("LAUNCH NEW MISSION", "Start a New Mission"), mySkin.customStyles[12]))
                {
					// Steps below 103 jump to 104. Then, if addEvent returns true and the step is
					// at most 104, it becomes 103 instead.
					if (GameMaster.isTutorial && GameMaster.tutorialStep < 103) { GameMaster.tutorialStep = 104; }
					GameMaster.playSound("DoorSlide");
                    
                    
					
					
					Dictionary<string, object> de = new Dictionary<string, object>();
					de["w_time"] = GlobalData.WorldTime;
					de["type"] = "scr";
					de["name"] = "mdet";
                            
					if (GlobalData.addEvent("FT", de, true, string.Empty) && GameMaster.tutorialStep <= 104)
					{
						GameMaster.tutorialStep = 103;
					} 
					
							
					// Opening the picker hides the Log, Inv and Data readouts; the picker's CANCEL
					// shows Log and Inv again but not Data.
					strSelectionState = "picknewmission";
				
					gameObject.SendMessage("SetHidden", "Log");
					gameObject.SendMessage("SetHidden", "Inv");
					gameObject.SendMessage("SetHidden", "Data");
					GlobalData.debugIt("[MissionSelection] GameMaster.tutorialStep="+ GameMaster.tutorialStep);
					
					
                }
                // Restores white so the pulse tints only the launch button.
                GUI.color = Color.white;
			}



            // The time control is drawn only while no dialog is open and more than 2 s have passed
            // since the level loaded.
            if (strSelectionState==string.Empty && Time.timeSinceLevelLoad>2.0f)
            {
                GameMaster._instance.TimeGUI(new Rect(Screen.width - 375, 0, 50, 50));
            }
            
            switch (strSelectionState)
            {
            
				
				
                // Panel for an existing mission, entered through playermission. It shows
                // facilities, goal progress, goal titles, resource icons and the planet text.
                case "playermission":
		            stateBeforeGoalDetails = string.Empty;
			        bShowGoalsDetail = false;	
                    
                    // sety grows 22 px per goal title, which pushes the Resources label and the
                    // icon rows further down.
                    int sety = 0;
                    

                    int adjs = sety + 140;

                    GUI_tools.GUI_NiceRect(new Rect(280, sety, 615, 540), blackPanelOpaque);
                    
					
					// The planet's "image" value must name a loaded texture, or the imageLookup
					// indexer throws.
					Texture2D existingImage = missionImage[imageLookup[(string)GlobalData.selectedMissionPlanet["image"]]];
					
					GUI_tools.GUI_NiceRect(new Rect(600, sety + 112, existingImage.width, existingImage.height), blackPanelOpaque);
                    GUI.DrawTexture(new Rect(600, sety + 112, existingImage.width, existingImage.height), existingImage);

                    GUI.Label(new Rect(290, sety + 27, 600, 80), ((string)GlobalData.selectedPlayerMission.getProp("name")).ToUpper(), panelStyle_2);

                    List<FactoryData> existingFactories = GlobalData.getMissionFactories((string)GlobalData.selectedPlayerMission.getProp("mission_id")); // used to count factories
					int iconX = 290; 
					
					
					if (GlobalData.selectedPlayerMission != null)
					{
						// CheckGoals runs only until the mission's goalsCheckedFirsttime flag is
						// set, so GoalsCompleted and GoalCount are filled before they are shown.
						if (!GlobalData.selectedPlayerMission.goalsCheckedFirsttime)
						{ 
							GlobalData.selectedPlayerMission.CheckGoals();
						}
					
                        string strFac = "Facilities:" + existingFactories.Count;
                        GUI.Label(new Rect(290, sety + 70, 300, 30), strFac, mySkin.customStyles[3]);
                       
                        string strSummary = GlobalData.selectedPlayerMission.GoalsCompleted + " of " + GlobalData.selectedPlayerMission.GoalCount + " completed.";
						
						// GUI.color is saved and restored around the goals button, so a colour
						// change during the button does not leak into later controls.
						Color32 cOld = GUI.color;
						
                        GUI.Label(new Rect(400, sety + 95, 300, 25), strSummary, mySkin.customStyles[3]);
						
						if (GUI.Button(new Rect(290, sety + 90, 100, 25), 
						new GUIContent("<size=14>VIEW GOALS</size>", "Mission goal details"), 
						mySkin.customStyles[12]))
						{
							GameMaster.playSound("bleep1");
							stateBeforeGoalDetails = strSelectionState;
							bShowGoalsDetail = true;
							strSelectionState = "showplayermissiongoals";
						}
						
						GUI.color = cOld;
						
			
						
						
						
						
						string curPlanetId = (string)GlobalData.selectedMissionPlanet["planet_id"];
						// The PlanetGoalsLookup indexer needs an entry for the planet; a planet
						// without one throws here.
						List<string> goalIds = GlobalData.PlanetGoalsLookup[curPlanetId];
						
						
						string goalstxt = string.Empty;
						int cntGoals = goalIds.Count;
						
						// Each title is drawn at sety + 120 before sety grows. Three goals land at
						// y 120, 142 and 164 and leave sety at 66.
						for (int ix = 0; ix < cntGoals; ix++)
						{
							
							Dictionary<string, object> goalRow = (Dictionary<string, object>)GlobalData.Goals[goalIds[ix]];
							GUI.Label(new Rect(320, sety + 120, 300, 25), (string)goalRow["goal_title"], mySkin.customStyles[3]);
							sety += 22;
							
						}
						
						
						
						// Resources start below the goal titles. With three goals adjs is 206 and
						// the label sits at y 186.
						adjs = sety + 140;
						GUI.Label(new Rect(290, sety + 120, 300, 30), "Resources:", mySkin.customStyles[3]);
						

                        string missionIDt = (string)GlobalData.selectedPlayerMission.getProp("mission_id");
                        List<ResourceData> pl = GlobalData.getPlayerMissionResources(missionIDt);
                        int n = pl.Count;
                        int wid = 25;
                        
                        int iconsInRow = 0;
                        for (int i = 0; i < n; i++)
                        {
							ResourceData rd = pl[i];
							// Location markers (IDs beginning with FROMEARTH or TOEARTH) are not
							// real resources and are skipped; unknown definitions are also
							// skipped.
							string rdef = (string)rd.getProp("resource_definition_id");
							// mission locations will be resources beginnging with "FROM_" or "en route" "TO_"
							if (rdef.StartsWith("FROMEARTH") || rdef.StartsWith("TOEARTH")) { continue; }
							else if (GlobalData.ResourceDefs.ContainsKey(rdef))
                            {
                                Dictionary<string, object> def = GlobalData.getResourceDef(rdef);
                                string icon = (string)def["icon"];
                                string rname = "R_" + icon;

                                int idx = 0; 
								
                                // A resource whose "R_" icon is not loaded draws nothing and takes
                                // no slot in the row.
                                if (iconLookup.ContainsKey(rname))
                                {
                                    idx = iconLookup[rname];

                                    Texture2D ictex = resourceIcons[idx];
                                    GUI.DrawTexture(new Rect(iconX, adjs, wid, wid), ictex, ScaleMode.ScaleToFit);
									
                                    // 25 px icons at a 30 px pitch, eight per row. The ninth icon
                                    // starts again at x 290, one row (25 px) lower.
                                    iconX += wid + 5;
                                    iconsInRow += 1;
                                    if (iconsInRow >= 8)
                                    {
                                        iconsInRow = 0; iconX = 290;
										adjs += wid;
                                    }
                                    
                                }
                            }
                        }

                    }
					
					// Planet description and start message never start above y 350, however short
					// the goal and icon lists are.
					if (adjs<300) {adjs=300; }
                    GUI.Label(new Rect(290, adjs+50, 550, 80), (string)GlobalData.selectedMissionPlanet["description"], panelStyle_1);
                    GUI.Label(new Rect(290, adjs + 80, 550, 180), (string)GlobalData.selectedMissionPlanet["start_message"], mySkin.customStyles[3]);
					
					
                    if (GUI.Button(new Rect(365, 497, 145, 36), 
					new GUIContent("MANAGE MISSION", "Coordinate mission progress"), 
					mySkin.customStyles[12]))
					{
						GameMaster.playSound("bleep1");
					    
					    // Shift-click also shows the server base in a browser alert and the debug
					    // log before the mission loads.
					    Event e = Event.current;
						if (e.shift)
						{
							
							Application.ExternalEval("alert('strServerBase=" + GlobalData.DataBaseHandler.getServerBase() + "')");
							GlobalData.debugIt("-----------strServerBase--------------");
							GlobalData.debugIt(GlobalData.DataBaseHandler.getServerBase());
					    	
					    }
                        // "missionready" sets factory definitions and loads "Planetary" on the
                        // next pass.
                        strSelectionState = "missionready";
					}
					
					
						
                    if (GUI.Button(new Rect(655, 497, 145, 36), 
					new GUIContent("CANCEL", "Close mission window"), 
					mySkin.customStyles[12]))
					{
						GameMaster.playSound("bleep1");
						// Closing returns to the mission list and shows Log and Inv again; Data
						// stays hidden.
						strSelectionState = string.Empty;
						gameObject.SendMessage("SetShown", "Log");
					 	gameObject.SendMessage("SetShown", "Inv");
					}
                    
                    break;

				case "showplayermissiongoals":
					// Goals window for the selected player mission, reached from "playermission"
					// or "playermissionfrommissions".
					if (bShowGoalsDetail)
					{
						
						string curPlanetId = (string)GlobalData.selectedMissionPlanet["planet_id"];
						if (curPlanetId!=string.Empty)
						{
							
							List<string> goalIds = GlobalData.PlanetGoalsLookup[curPlanetId];
							
							
							string goalTitles = string.Empty;
							int cntGoals = goalIds.Count;

							GUI_tools.GUI_NiceRect(new Rect(275, 108, 625, 442), blackPanelOpaque);

							GUI.Label(new Rect(275, 116, 615, 50), "GOALS", mySkin.customStyles[4]);


							for (int iGoal = 0; iGoal < cntGoals; iGoal++)
							{
								Dictionary<string, object> goalRow = (Dictionary<string, object>)GlobalData.Goals[goalIds[iGoal]];
								
								string goalSummary = (string)goalRow["goal_summary"];
								// A summary containing a quote has its first and last characters
								// removed, so "\"Collect ore\"" becomes Collect ore. This assumes
								// the quotes are the outer characters.
								if (goalSummary.IndexOf('"')>-1)
								{
									goalSummary = goalSummary.Substring(1, goalSummary.Length - 2);
								}

								if (iGoal == 0)
								{
									goalTitles = "<b>"+ (string)goalRow["goal_title"]+"</b>:\n   " + goalSummary;
								}
								else
								{
									goalTitles += "\n\n<b>" + (string)goalRow["goal_title"] + "</b>:\n   " + goalSummary;
								}

							}

							// CalcHeight gives the height of the wrapped text at 580 px width. The
							// extra 25 px in the view rect keeps the last line reachable by
							// scrolling.
							float h = mySkin.customStyles[3].CalcHeight(new GUIContent(goalTitles), 580f);

							scrollPositionGoals = GUI.BeginScrollView(new Rect(290, 150, 605, 330), scrollPositionGoals, new Rect(0f, 0f, 580, h+25));

							// The label is sized at 75 px per goal. The scroll range comes from
							// the measured height above, not from this rect.
							GUI.Label(new Rect(0, 0, 580, cntGoals*75), goalTitles, mySkin.customStyles[3]);
							
							GUI.EndScrollView();

							if (GUI.Button(new Rect(555, 495, 145, 36), 
							new GUIContent("CLOSE", "Close window"),
							mySkin.customStyles[12]))
							{
								GameMaster.playSound("bleep2");
								// Returns to the stored state and clears it, so the next goals
								// window records its own origin.
								strSelectionState = stateBeforeGoalDetails;
								stateBeforeGoalDetails = string.Empty;
								bShowGoalsDetail = false;
								
							}


						}
					}
	            	break;
				case "showmissiongoals":
					// Same window as above, but it reads the planet picked in the grid
					// (strSelectedPlanetID) instead of the selected mission's planet.
					if (bShowGoalsDetail)
					{

						// With no planet picked, nothing at all is drawn in this state.
						if (strSelectedPlanetID != string.Empty)
						{

							List<string> goalIds = GlobalData.PlanetGoalsLookup[strSelectedPlanetID];

							string goalTitles = string.Empty;
							int cntGoals = goalIds.Count;

							GUI_tools.GUI_NiceRect(new Rect(275, 108, 625, 442), blackPanelOpaque);

							GUI.Label(new Rect(275, 116, 615, 50), "GOALS", mySkin.customStyles[4]);



							
							for (int iGoal = 0; iGoal < cntGoals; iGoal++)
							{
								Dictionary<string, object> goalRow = (Dictionary<string, object>)GlobalData.Goals[goalIds[iGoal]];
								
								string goalSummary = (string)goalRow["goal_summary"];
								if (goalSummary.IndexOf('"')>-1)
								{
									goalSummary = goalSummary.Substring(1, goalSummary.Length - 2);
								}

								if (iGoal == 0)
								{
									goalTitles = "<b>"+ (string)goalRow["goal_title"]+"</b>:\n   " + goalSummary;
								}
								else
								{
									goalTitles += "\n\n<b>" + (string)goalRow["goal_title"] + "</b>:\n   " + goalSummary;
								}

							}

                            float h1 = mySkin.customStyles[3].CalcHeight(new GUIContent(goalTitles), 580f);
	                        scrollPositionGoals = GUI.BeginScrollView(new Rect(290, 150, 605, 330), scrollPositionGoals, new Rect(0f, 0f, 580, h1+25));
	                        GUI.Label(new Rect(0, 0, 580, cntGoals*75), goalTitles, mySkin.customStyles[3]);

	                        GUI.EndScrollView();

							if (GUI.Button(new Rect(555, 495, 145, 36), 
							new GUIContent("CLOSE", "Close window"),
							mySkin.customStyles[12]))
							{
								GameMaster.playSound("bleep2");
								strSelectionState = stateBeforeGoalDetails;
								stateBeforeGoalDetails = string.Empty;
								bShowGoalsDetail = false;
								
							}


						}
					}

	            	break;
				
            	// Variant of the mission panel. The goal summary itself is the goals button, icons
            	// run ten per row with no gap, and CANCEL returns to the planet picker.
            	case "playermissionfrommissions":
		            stateBeforeGoalDetails = string.Empty;
			        bShowGoalsDetail = false;
            
					int sety1 = 0;
					
					GUI_tools.GUI_NiceRect(new Rect(280, sety1, 615, 532), blackPanelOpaque);

                    existingImage = missionImage[imageLookup[(string)GlobalData.selectedMissionPlanet["image"]]];
                    GUI_tools.GUI_NiceRect(new Rect(600, sety1 + 112, existingImage.width, existingImage.height), blackPanelOpaque);
                    GUI.DrawTexture(new Rect(600, sety1 + 112, existingImage.width, existingImage.height), existingImage);

                    GUI.Label(new Rect(290, sety1 + 27, 600, 80), ((string)GlobalData.selectedPlayerMission.getProp("name")).ToUpper(), panelStyle_2);

                    existingFactories = GlobalData.getMissionFactories((string)GlobalData.selectedPlayerMission.getProp("mission_id")); // used to count factories
					iconX = 290;
					adjs = sety1 + 117;
					
					if (GlobalData.selectedPlayerMission != null)
					{
						if (!GlobalData.selectedPlayerMission.goalsCheckedFirsttime)
						{ 
							GlobalData.selectedPlayerMission.CheckGoals();
						}

                        string strFac = "Factories:" + existingFactories.Count;
                        GUI.Label(new Rect(290, sety1 + 72, 300, 30), strFac, mySkin.customStyles[3]);
                       
                        string strSummary = "Goals: " + GlobalData.selectedPlayerMission.GoalsCompleted + " of " + GlobalData.selectedPlayerMission.GoalCount + " completed.";
                        
						Color32 cOld = GUI.color;
						
						
						// The "Goals: x of y completed." text is the clickable button that opens
						// "showplayermissiongoals".
						if (GUI.Button(new Rect(290, sety1 + 86, 300, 30), 
						new GUIContent(strSummary, string.Empty), 
						mySkin.customStyles[3]))
						{
							GameMaster.playSound("bleep2");
							stateBeforeGoalDetails = strSelectionState;
							bShowGoalsDetail = true;
							strSelectionState = "showplayermissiongoals";
						}
						
						
						GUI.color = cOld;
						
						
						GUI.Label(new Rect(290, sety1 + 100, 300, 30), "Resources:", mySkin.customStyles[3]);
						string missionID = (string)GlobalData.selectedPlayerMission.getProp("mission_id");
						List<ResourceData> pl = GlobalData.getPlayerMissionResources(missionID);
						int n = pl.Count;
						int wid = 25;
						int iconsInRow = 0;
						
						for (int i = 0; i < n; i++)
						{
							
							ResourceData rd = pl[i];
							string rdef = (string)rd.getProp("resource_definition_id");
							//mission locations will be resources beginnging with "FROM_" or "en route" "TO_"
							if (rdef.StartsWith("FROMEARTH") || rdef.StartsWith("TOEARTH")) { continue; }


							// Unlike "playermission", this path looks up the definition without
							// checking ResourceDefs first.
							Dictionary<string, object> def = GlobalData.getResourceDef(rdef);
							string icon = (string)def["icon"];
							string rname = "R_"+icon;
														
							// A missing "R_" icon falls back to index 0, so the first loaded icon
							// is drawn in its place.
							int idx =0;
							if (iconLookup.ContainsKey(rname))
							{
								idx= iconLookup[rname];
							}
							
							Texture2D ictex = resourceIcons[idx];
							GUI.DrawTexture(new Rect(iconX, adjs, wid, wid), ictex, ScaleMode.ScaleToFit);
							
							// 25 px icons packed with no gap, ten per row; the eleventh starts a
							// new row at x 290.
							iconX += wid;
							iconsInRow += 1;
							if (iconsInRow >= 10)
							{
								iconsInRow = 0; iconX = 290;
								adjs += wid;
							}
				
						}

						
					}
					
					// Text starts no higher than y 420 in this variant.
					if (adjs<370) {adjs=370; }
					
					
                    GUI.Label(new Rect(290, adjs + 50, 550, 80), (string)GlobalData.selectedMissionPlanet["description"], panelStyle_1);
                    GUI.Label(new Rect(290, adjs + 80, 550, 180), (string)GlobalData.selectedMissionPlanet["start_message"], mySkin.customStyles[3]);
					
					
                    if (GUI.Button(new Rect(365, sety1 + 497, 145, 36), 
					new GUIContent("MANAGE MISSION", "Coordinate mission progress"), 
					mySkin.customStyles[12]))
					{
						GameMaster.playSound("bleep1");
					    
					    Event e = Event.current;
						if (e.shift)
						{
							
							
							Application.ExternalEval("alert('strServerBase=" + GlobalData.DataBaseHandler.getServerBase() + "')");
							GlobalData.debugIt("-----------strServerBase--------------");
							GlobalData.debugIt(GlobalData.DataBaseHandler.getServerBase());
					    	
					    }
                        
                        strSelectionState = "missionready";
					}
					
					
						
                    if (GUI.Button(new Rect(655, sety1 + 497, 145, 36), 
					new GUIContent("CANCEL", "Close mission window"),
					mySkin.customStyles[12]))
                    {
						GameMaster.playSound("bleep2");
					    // Cancel goes back to the planet grid, not to the mission list.
					    strSelectionState = "picknewmission";
                    }
                    
                    break;
            
                // Planet grid: one image button per planet definition inside a scroll view, with a
                // name and description label over each.
                case "picknewmission":

		            stateBeforeGoalDetails = string.Empty;
			        bShowGoalsDetail = false;
                    int cy = 0;
                    GUI_tools.GUI_NiceRect(new Rect(275, cy, 600 , 540), blackPanel);
                    
                    
					GUI.Label(new Rect(260, cy + 10, 615, 50), "SELECT A MISSION LOCATION", mySkin.customStyles[4]);
                    


					// Integer division: 9 planets give 1 + 2 = 3 rows, so the content is 435 px
					// tall.
					int cntPlanetRows = Mathf.CeilToInt((1 + (GlobalData.nPlanets / 4))) * 145;
					
					scrollPositionCurr = GUI.BeginScrollView(new Rect(284, cy + 50, 610, 440), scrollPositionCurr, new Rect(0f, 0f, 580, cntPlanetRows));

					

					int column = 0;
                    int row = 0;
					int vx = 3;
					int vy = 4;
					int left = 0;
					int top = 0;
					int wx = 142;
					int wy = 142;

					int imageOffset = 0;
					
					int tutorialTargetSet = 0;
                    
					// Planets appear in the enumeration order of GlobalData.PlanetDefs, four per
					// row.
					foreach (KeyValuePair<string, object> planetEntry in GlobalData.PlanetDefs)
					{
                        
						Dictionary<string, object> tmpPlanetInfo = (Dictionary<string, object>)planetEntry.Value;

                        int ival = column * vx;
                        int jval = row * vy;

                        // Cells are 142 px, with 3 px horizontal and 4 px vertical gaps. The fifth
                        // planet (column = 0, row = 1) lands at x 0, y 146.
                        int cellX = left + ival + column * wx;
                        int cellY = top + jval + row * wy;

                        imageOffset = imageLookup[(string)tmpPlanetInfo["image"]];

                        // Planets whose mission cannot start yet are tinted red; the tint is reset
                        // after each button.
                        if (!GlobalData.canStartMission((string)tmpPlanetInfo["planet_id"]))
                        {
                            GUI.color = new Color32(255, 128, 128, 255);
                        }
						
						// tutorialTargetSet limits the tutorial highlight to the first planet drawn,
						// so the target doesn't move to every button.
						if (GameMaster.isTutorial && GameMaster.tutorialStep==104 && tutorialTargetSet==0)
						{
							// The highlight rect adds the scroll view origin (284, cy + 50) to the
							// cell position, giving screen coordinates. The scroll offset is not
							// included.
							GameMaster.tutorialTarget = new Rect(284+cellX, cy+50+cellY, wx, wy);
							GameMaster.tutorialText = "Select a Mission";
							tutorialTargetSet = 1;
						}
						
						
                        if (GUI.Button(new Rect(cellX, cellY, wx, wy), 
						new GUIContent(missionImage[imageOffset], 
						"Select mission")))
						{
							// Picking any planet at step 104 moves the tutorial on to 105.
							if (GameMaster.isTutorial && GameMaster.tutorialStep==104) {GameMaster.tutorialStep=105;}
							GameMaster.playSound("button");
                            strSelectionState = "previewnewmission";
                            oSelectedPlanet = tmpPlanetInfo;
                            strSelectedPlanetID = (string)tmpPlanetInfo["planet_id"];
                            // nSelectedPlanet stores the image index, not the planet ID, which
                            // goes into strSelectedPlanetID.
                            GlobalData.nSelectedPlanet = imageOffset;
                            GlobalData.strSelectedPlanetID = strSelectedPlanetID;
							rseedoffset = imageOffset;
                            Dictionary<string, object> planetDef = GlobalData.getPlanetDef(strSelectedPlanetID);
							

                        }
                        GUI.color = new Color32(255, 255, 255, 255);
                        GUI.Label(new Rect(cellX, cellY+wy-60, wx, 40), "<size=14>"+(string)tmpPlanetInfo["name"] + "</size>\n<size=12>" + (string)tmpPlanetInfo["description"] + "</size>", mySkin.customStyles[1]);

                        column+=1;
						
						// After column 3 the next planet starts column 0 of a new row.
						if (column > 3) { column = 0; row++; }

                    }
					
					GUI.EndScrollView();
                    
                   
                    GUI.Label(new Rect(290, cy+497, 340, 36), "New missions can be started from this screen.  Missions in red require resources which you don't have.", mySkin.customStyles[1]);
                            

                    if (GUI.Button(new Rect(655, cy+497, 145, 36), 
					new GUIContent("CANCEL", "Close window"),
					mySkin.customStyles[12]))
                    {
						GameMaster.playSound("detect1");
						// Cancel returns to the mission list and shows Log and Inv again.
						strSelectionState = string.Empty;
						gameObject.SendMessage("SetShown", "Log");
					 	gameObject.SendMessage("SetShown", "Inv");
                    }
                    
					
					break;


            	// Preview of a picked planet. It shows a requirements table, the planet's goals
            	// and, when allowed, a LAUNCH button that asks the database handler for a new
            	// mission.
            	case "previewnewmission":
				
		            stateBeforeGoalDetails = string.Empty;
			        bShowGoalsDetail = false;
					int s1 = 0;
					// The global current-screen name changes while the preview is open.
					GlobalData.CurrentScreen="previewmission";
					GUI_tools.GUI_NiceRect(new Rect(275, s1, 625, 540), blackPanelOpaque);

                    GUI.Label(new Rect(275, s1 + 8, 615, 50), "MISSION:" + ((string)oSelectedPlanet["name"]).ToUpper(), mySkin.customStyles[4]);
                    GUI.Label(new Rect(290, s1 + 62, 605, 70), (string)oSelectedPlanet["description"], mySkin.customStyles[3]);
                    // Seeds with rseed plus the planet's image index, so the attribution stays the
                    // same on each redraw of the same planet.
                    GUI.Label(new Rect(485, s1 + 112, 405, 150), (string)oSelectedPlanet["start_message"] + "\n - <i>" + fakeScientist(rseed + rseedoffset) + "</i>", mySkin.customStyles[3]);
					
                    GUI_tools.GUI_NiceRect(new Rect(285, s1 + 112, 190, 190), blackPanelOpaque);

					GUI.DrawTexture(new Rect(285, s1+112, 190, 190), missionImage[imageLookup[(string)oSelectedPlanet["image"]]]);

                    int by = s1 + 112 + 190;




                    string strAllRequirements = "<size=12>Requirements:</size>\n";
                    string strNeeded = "<size=12>Required</size>\n";
                    string strHas = "<size=12>Available</size>\n";

                    int cntFulfilledReq = 0;
					
					// A planet without a requirements entry shows only the column headers.
					// cntFulfilledReq counts every requirement row, met or not, and later sets
					// where the goal block starts.
					if (GlobalData.MissionRequirementsLookup.ContainsKey(strSelectedPlanetID)) 
					{
	                    List<string> theReqIDs = GlobalData.MissionRequirementsLookup[strSelectedPlanetID];
	                    cntFulfilledReq = theReqIDs.Count;
	                    for (int i = 0; i < cntFulfilledReq; i++)
	                    {
	                        string realmreq = theReqIDs[i];
	                        Dictionary<string, object> theRow = (Dictionary<string, object>)GlobalData.MissionRequirements[realmreq];
	                        // Unboxing to float needs the stored "quantity" to be a boxed float.
	                        float needed = (float)theRow["quantity"];
	                        float has = GlobalData.getResourceQty("Earth", (string)theRow["resource_id"]);
	                        if ((string)theRow["resource_id"] == "Research") { has = GlobalData.getResourceMaxQty("Earth", (string)theRow["resource_id"]); }

	                        string sty = string.Empty;


	                        string resourceID = (string)theRow["resource_id"];
							string uom = string.Empty;

	                        if (((string)theRow["resource_id"]).StartsWith("MISSION_"))
	                        {
	                            // "MISSION_" is 8 characters, so Substring(8) leaves the planet
	                            // ID. Such requirements test whether that planet was visited
	                            // instead of comparing quantities.
	                            string pid = ((string)theRow["resource_id"]).Substring(8);
	                            Dictionary<string, object> def0 = GlobalData.getPlanetDef(pid);
								strAllRequirements += "" + def0["name"] + "\n";
	                            bool visited = GlobalData.wasPlanetVisited(pid);
	                            if (visited)
	                            {
	                                sty = "<color=#00ff88ff>Visited</color>";
	                                strNeeded += "\n";
	                                strHas += "" + sty + "\n";
	                            }
	                            else
	                            {
	                                sty = "<color=#ff0000ff>Not visited</color>";
	                                strNeeded += "" + sty + "\n";
	                                strHas += "" + "\n";
	                            }
	                        }
	                        else
	                        {
                                
	                            // Known resources show their display name and unit; unknown ones
	                            // keep the raw ID and have no unit.
	                            if (GlobalData.ResourceDefs.ContainsKey((string)theRow["resource_id"]))
	                            {
	                                Dictionary<string, object> def1 = GlobalData.getResourceDef((string)theRow["resource_id"]);
		                            uom = "<size=12>" + def1["unit_display"] +"</size>";
	                                resourceID = (string)def1["name"];
	                            }
								
								// The amount held is shown red when short of the amount needed and
								// green otherwise.
								if (needed > has)
	                            {
	                                sty = "<color=#ff0000ff>" + has + "</color>";
	                            }
	                            else
	                            {
	                                sty = "<color=#00ff88ff>" + has + "</color>";
	                            }
								
								strAllRequirements += "" + resourceID + "\n";
                            	strNeeded += "" + needed + " "+uom+"\n";
	                            strHas += "" + sty + " "+uom+"\n";
	                        }
	                    }
					}

                    // Three labels at x 485, 585 and 685 act as columns. Rows line up because each
                    // requirement adds exactly one line to each string.
                    GUI.Label(new Rect(485, s1+222, 405, 150), strAllRequirements, mySkin.customStyles[3]);
                    GUI.Label(new Rect(585, s1+222, 405, 150), strNeeded, mySkin.customStyles[3]);
                    GUI.Label(new Rect(685, s1+222, 405, 150), strHas, mySkin.customStyles[3]);

					if (GameMaster.isTutorial && GameMaster.tutorialStep==105)
					{
						GameMaster.tutorialTarget = new Rect(485, s1+222, 405, 150);
						GameMaster.tutorialText = "Mission information appears here.";
						GameMaster.nextButton = true;
					}


                    // Goal IDs for the picked planet; the lookup throws if the planet has no
                    // entry.
                    List<string> theGoalIDs = GlobalData.PlanetGoalsLookup[strSelectedPlanetID];
                    int cntMissionGoals = theGoalIDs.Count;


					by = s1 + 250 + (cntFulfilledReq * 18);
					// The goal block starts at y 250 plus 18 per requirement, so 3 requirements
					// put the VIEW GOALS button at y 304.
					int gx = 535;

					Color32 cOldClr = GUI.color;
					
					if (GUI.Button(new Rect(gx, by, 100, 25), 
					new GUIContent("<size=14>VIEW GOALS</size>", "Mission goal details"), 
					mySkin.customStyles[12]))
					{
						GameMaster.playSound("bleep1");
						stateBeforeGoalDetails = strSelectionState;
						bShowGoalsDetail = true;
						strSelectionState = "showmissiongoals";
					}
					
                        
                        GUI.Label(new Rect(gx+110, by+5, 100, 25), "<size=20>"+cntMissionGoals+" Goals</size>", mySkin.customStyles[3]);
                        
                        by += 30;
                        
                        GUI.color = cOldClr;
                    for (int i = 0; i < cntMissionGoals; i++)
                    {
						Dictionary<string, object> goalRow = (Dictionary<string, object>)GlobalData.Goals[theGoalIDs[i]];
						GUI.Label(new Rect(gx+15, by, 300, 25), (string)goalRow["goal_title"], mySkin.customStyles[3]);
						
						by += 18;
						
                    }





                    bool bEnoughReqs = GlobalData.canStartMission(strSelectedPlanetID);
                    // The Tutorial can be launched only while it has never been visited.
                    if (strSelectedPlanetID == "Tutorial" && tutorialMissionExists) { bEnoughReqs = false; }

                    if (bEnoughReqs)
                    {
                    	
						if (GameMaster.isTutorial && GameMaster.tutorialStep==106)
						{
							GameMaster.tutorialTarget = new Rect(365, s1+497, 145, 36);
							GameMaster.tutorialText = "Click to launch mission";
						}
	                    
                    
                    
                        if (GUI.Button(new Rect(365, s1+497, 145, 36), 
						new GUIContent("LAUNCH", "Initiate new mission"), 
						mySkin.customStyles[12]))
						{
							GameMaster.playSound("bleep1");
							
							
							// Launching sets step 107 and moves the highlight off screen, whether
							// or not the tutorial is active.
							GameMaster.tutorialStep = 107;
							GameMaster.tutorialTarget.x = -1000;
							
                            strSelectionState = "waitfornewmission";
                            // Request and state change happen together; the returned key lets
                            // "waitfornewmission" find the reply.
                            strNewMissionCallbackKey = GlobalData.DataBaseHandler.addNewPlayerMission(strSelectedPlanetID);
                        }

                       

                    } else
                    {


                        // No market hint or button is shown for the Tutorial planet.
                        if (strSelectedPlanetID == "Tutorial") { } else
                        {
                            GUI.Label(new Rect(280, s1+497, 240, 36), "If you are expecting a shipment soon you can end turn until it arrives.", mySkin.customStyles[1]);
                            
                            if (GUI.Button(new Rect(512, s1+497, 140, 36), 
							new GUIContent("MARKET", "Buy and sell resources"),
							mySkin.customStyles[12]))
                            {
								GameMaster.playSound("bleep1");
                                ShowMarket();
                            }
                        }

                    }

					
					// At step 106 with launch not allowed, the highlight points at CANCEL instead.
					if (!bEnoughReqs && GameMaster.isTutorial && GameMaster.tutorialStep==106)
					{
						GameMaster.tutorialTarget = new Rect(655, s1+497, 145, 36);
						GameMaster.tutorialText = "Go back and select the Tutorial mission";
					}
					
					
                    if (GUI.Button(new Rect(655, s1+497, 145, 36), 
					new GUIContent("CANCEL", "Close window"), 
					mySkin.customStyles[12]))
                    {
						// Cancelling at step 106 sends the tutorial back to step 104, the
						// planet-selection step.
						if (GameMaster.isTutorial && GameMaster.tutorialStep==106) {GameMaster.tutorialStep=104;}
						GameMaster.playSound("bleep1");
                        strSelectionState = "picknewmission";
                    }
					

                    break;

                // Shows a "MISSION LAUNCHED" splash while polling for the database reply on every
                // GUI pass.
                case "waitfornewmission":
		            stateBeforeGoalDetails = string.Empty;
			        bShowGoalsDetail = false;
                    GUI.DrawTexture(new Rect((Screen.width - missionBeginningTexture.width)/2, (Screen.height - missionBeginningTexture.height)/2, missionBeginningTexture.width, missionBeginningTexture.height), missionBeginningTexture);
                    GUI.Label(new Rect((Screen.width - 180)/2, (Screen.height - missionBeginningTexture.height) / 2 + 35, 180, 45), "MISSION LAUNCHED", mySkin.customStyles[4]);
                    

                    // Until the reply is stored, the entry reads as null here and the else branch
                    // runs.
                    if (GlobalData.callBackData[strNewMissionCallbackKey] != null)
                    {
                        Dictionary<string, object> databack = (Dictionary<string, object>)GlobalData.callBackData[strNewMissionCallbackKey];
                        if ((string)databack["status"] == "ok")
                        {
                            // On success the reply's "data" is the new mission's index in
                            // PlayerMissions, which fills the same selection fields playermission
                            // sets.
                            int newMissionUri = (int)databack["data"];
                            
                            MissionData md = GlobalData.PlayerMissions[newMissionUri];
                            string planetID = (string)md.getProp("planet_id");
                            Dictionary<string, object> tmpPlanetInfo = GlobalData.getPlanetDef(planetID);

                            GlobalData.nSelectedMission = newMissionUri;
                            GlobalData.selectedPlayerMission = md;
							GlobalData.selectedMissionPlanet = tmpPlanetInfo;
	                        GlobalData.strSelectedPlanetID = (string)tmpPlanetInfo["planet_id"];

                            strSelectionState = "missionready";
                        }
                        else
                        {
                            // Each failed reply sends a fresh request under a new key. The tenth
                            // failure stops retrying and shows the error panel.
                            nRetryCount++;
                            if (nRetryCount >= 10)
                            {
                                strSelectionState = "toomanyerrors";
								gameObject.SendMessage("SetShown", "Log");
							 	gameObject.SendMessage("SetShown", "Inv");


                            }
                            else
                            {
                                strNewMissionCallbackKey = GlobalData.DataBaseHandler.addNewPlayerMission(strSelectedPlanetID);
                            }
                        }
                    }
                    else
                    {
                        // Once the request has run longer than newMissionWaitTimeMax, the
                        // long-wait message is shown on every pass.
                        float myCurTime = Time.realtimeSinceStartup;

                        float timeRun = myCurTime - GlobalData.DataBaseHandler.newMissionStartTime;
                        if (timeRun >= GlobalData.DataBaseHandler.newMissionWaitTimeMax)
                        {
                            GlobalData._GameMaster.showlongWaitMessage();
                        }
                    }
                    break;

                case "missionready":
                    
					stateBeforeGoalDetails = string.Empty;
		            bShowGoalsDetail = false;
                    Rect r = new Rect(((Screen.width - missionBeginningTexture.width) / 2), ((Screen.height - missionBeginningTexture.height) / 2), missionBeginningTexture.width, missionBeginningTexture.height);
                    GUI.DrawTexture(r, missionBeginningTexture);
                    string readyPlanetID = (string)GlobalData.selectedPlayerMission.getProp("planet_id");
                    // Factory definitions for the mission's planet are set before the level loads.
                    GlobalData.setFactoryDefsForPlanet(readyPlanetID);
                    
                    
                    
                    if (Application.CanStreamedLevelBeLoaded("Planetary")) 
                    {
                        StartCoroutine(GameMaster.fadeSoundsNoWait());
                        // The state changes before LoadLevel, so later GUI passes in this frame
                        // only redraw the splash and don't load again.
                        strSelectionState = "missionreadysoundwait";
                        Application.LoadLevel("Planetary");
                    }
                    else
                    {
                        // Stream progress 0.37 shows as "Downloading: 37% Complete".
                        int p = (int)(100.0f * Application.GetStreamProgressForLevel("Planetary"));
                       
                        GUI_tools.GUILabelGlow(new Rect((Screen.width - 180) / 2, (Screen.height - missionBeginningTexture.height) / 2 + 35, 180, 45), "Downloading:  " + p + "% Complete", panelStyle_4);
                    }

                    break;
                    
                case "missionreadysoundwait":
					
					stateBeforeGoalDetails = string.Empty;
		            bShowGoalsDetail = false;
                    r = new Rect(330, 149, missionBeginningTexture.width, missionBeginningTexture.height);
                    GUI.DrawTexture(r, missionBeginningTexture);
                    readyPlanetID = (string)GlobalData.selectedPlayerMission.getProp("planet_id");
                    GlobalData.setFactoryDefsForPlanet(readyPlanetID);

                    break;

                case "toomanyerrors":
					
					stateBeforeGoalDetails = string.Empty;
		            bShowGoalsDetail = false;
		            
                    // The whole error panel is one button; clicking it quits the application.
                    if (GUI.Button(new Rect(224, 108, 674, 443), blackPanel))
                    
					{
                        Application.Quit();
                    }
                    GUI.Label(new Rect(224, 148, 674, 443), "PROBLEMS COMMUNICATING. CLICK TO CLOSE", panelStyle_4);
                    break;
            }
        }
		else
		{
			
			// Offsets of 337 and 221 are half of the 674 x 443 label, which centres it on screen.
			int msgx =(Screen.width / 2)-337;
			int msgy =(Screen.height / 2)-221;
	        String sMsg = String.Empty;

			// Blocks 1 to 5 select a message. Block 0 leaves it empty, so nothing shows for the
			// first six seconds of each cycle.
			switch (waitingTimeBlock)
			{
			case 6:
				sMsg = ".. Decoding...";
			break;
			case 5:
				sMsg = ".. Multiplexing...";
			break;
			case 4:
				sMsg = ".. Computing Checksum...";
			break;
			case 3:
				sMsg = "Rerouting to Secondary. Standby...";
			break;
			case 2:
				sMsg = "...Compensating for Solar Interference...\nRetrying...";
			break;
			case 1:
				sMsg = "Interfacing... Negotiating Uplink...\nOptimizing...";
			break;
			default:
			break;
			}
			
			

			// Typewriter effect: one more character per GUI pass. A 40-character message resets at
			// 160 passes, so the full text stays up for 120 of them.
			msgElapsed++;
			if (msgElapsed >= (sMsg.Length * 4))
			{
				msgElapsed=0;
			}

			GUI_tools.GUILabelGlow(new Rect(msgx, msgy, 674, 443), 
			sMsg.Substring(0, Mathf.Min(sMsg.Length, msgElapsed)), panelStyle_2);
			
			

		}
		
		
		// Tooltips are drawn last so they sit above every other control.
		GUI_tools.ToolTips();
		
    }


    /// <summary>
    /// Builds five plain white word-wrapped styles: 1 is 24 pt left-aligned (planet descriptions),
    /// 2 is 32 pt centred (titles and loading text), 3 is 14 pt centred, 4 is 14 pt red centred
    /// (download and error text), 5 is 14 pt right-aligned.
    /// </summary>
    void setGUIStyles()
    {
        panelStyle_1 = new GUIStyle();
		panelStyle_1.fontSize = 24;
		panelStyle_1.normal.textColor = new Color(1, 1, 1);
        panelStyle_1.wordWrap = true;
        panelStyle_1.alignment = TextAnchor.UpperLeft;


        panelStyle_2 = new GUIStyle();
		panelStyle_2.fontSize = 32;
		panelStyle_2.normal.textColor = new Color(1, 1, 1);
        panelStyle_2.wordWrap = true;
        panelStyle_2.alignment = TextAnchor.UpperCenter;

		panelStyle_3 = new GUIStyle();
		panelStyle_3.fontSize = 14;
		panelStyle_3.normal.textColor = new Color(1, 1, 1);
        panelStyle_3.wordWrap = true;
        panelStyle_3.alignment = TextAnchor.UpperCenter;

		panelStyle_4 = new GUIStyle();
		panelStyle_4.fontSize = 14;
		panelStyle_4.normal.textColor = new Color(1, 0, 0);
        panelStyle_4.wordWrap = true;
        panelStyle_4.alignment = TextAnchor.UpperCenter;

		panelStyle_5 = new GUIStyle();
		panelStyle_5.fontSize = 14;
		panelStyle_5.normal.textColor = new Color(1, 1, 1);
        panelStyle_5.wordWrap = true;
        panelStyle_5.alignment = TextAnchor.UpperRight;
        
		
    }



    void setGUIStyle2()
    {
    }

    /// <summary>
    /// Opens the existing-mission panel. param[2] is the mission ID, the third '|' field of the
    /// links built in OnGUI. It copies the mission and its planet into GlobalData's selection
    /// fields and hides the Log, Inv and Data readouts.
    /// </summary>
    public void playermission(string[] param)
    {

        string sid = param[2];
        MissionData md = GlobalData.getMissionData(sid);
        
		string planetID = (string)md.getProp("planet_id");
        Dictionary<string, object> tmpPlanetInfo = GlobalData.getPlanetDef(planetID);
        
        strSelectionState = "playermission";

        GlobalData.nSelectedMission = GlobalData.getMissionOffset(sid);
        GlobalData.selectedPlayerMission = md;
		GlobalData.selectedMissionPlanet = tmpPlanetInfo;
        GlobalData.strSelectedPlanetID = (string)tmpPlanetInfo["planet_id"];
		
		
		
		gameObject.SendMessage("SetHidden", "Log");
	 	gameObject.SendMessage("SetHidden", "Inv");
		gameObject.SendMessage("SetHidden", "Data");
	
    }
    
    /// <summary>
    /// Builds a title plus first name plus a two-part surname from four word lists. Setting
    /// UnityEngine.Random.seed makes the four Range picks repeat for the same seed, and int Range
    /// excludes its upper bound, so every index stays valid. It also resets the shared random state
    /// for any later caller.
    /// </summary>
    public static string fakeScientist(int rseed)
    {
        string[] firsts = { "Hal", "Percival", "Henry", "Issac", "Ishmael", "Francis", "Richard", "Bert", "George", "Wil", "Greg", "Andy", "Hrundi", "Kim", "Veronica", "Mary", "Chris", "Pat" }; 
        string[] seconds = { "T", "Duff", "Ron", "Dun", "Frac", "Linc", "Iz", "Kepl", "C", "M", "Ein", "Engleb", "Tunx", "Kapple", "Bak" };
        string[] thirds = { "alistar", "ern", "inger", "o", "on", "alibath", "ickle", "anis", "ewton", "imov", "in", "erg", "oni", "ee", "ashi" };
        
        string[] titles = { "Commander", "Director", "Professor", "Captain", "Specialist", "Doctor" };

        UnityEngine.Random.seed = rseed;
        return titles[UnityEngine.Random.Range(0, titles.Length)] + " " + firsts[UnityEngine.Random.Range(0, firsts.Length)] + " " + seconds[UnityEngine.Random.Range(0, seconds.Length)] + thirds[UnityEngine.Random.Range(0, thirds.Length)];
    }
    /// <summary>
    /// param[2] equal to "1" turns world time on; any other value turns it off. The readouts
    /// refresh right away.
    /// </summary>
    public void startTime(string[] param)
    {
        GlobalData.WorldTimeRunning = param[2].ToString() == "1";
        updateRes();
    }

    /// <summary>
    /// Advances world time by param[2] days. The time display is told to refresh, with
    /// DontRequireReceiver so a missing receiver raises no error, and the readouts update.
    /// </summary>
    public void TimeJump(string[] param)
    {
        int days = int.Parse(param[2]);
        
        
		GameMaster.accelerateTime(days);
        

        gameObject.SendMessage("ForceGuiTimeUpdate", SendMessageOptions.DontRequireReceiver);
        updateRes();
    }

    /// <summary>
    /// Buys or sells one home-station resource. The string splits on commas: pieces[2] is the
    /// resource ID and pieces[3] is a signed amount or "All". A positive amount buys and a negative
    /// one sells.
    /// </summary>
    public void Market(string paramStr)
    {
		
        // ","[0] is the comma character, used as the split separator.
        string[] pieces = paramStr.Split(","[0]);

        float nSellBuy;
        string resourceIDS = pieces[2].ToString();
        ResourceData selectedRes = GlobalData.getResource("Earth", resourceIDS);

        float nMin = 0;
        if (GlobalData.MarketMinimums.ContainsKey(resourceIDS))
        {
            nMin = GlobalData.MarketMinimums[resourceIDS];
        }

        // "All" sells down to the market minimum. With 50 held and a minimum of 10, nSellBuy goes
        // from -50 to -40, leaving 10. With 5 held and a minimum of 10, the condition fails and
        // all 5 are sold.
        if (pieces[3] == "All")
        {
            nSellBuy = -float.Parse(selectedRes.getProp("quantity").ToString());
            if (nSellBuy <= -1.0f * nMin)
            {
                nSellBuy = nSellBuy + nMin; // total left after trade is the minimum quanity
            }
        }
        else
        {
            nSellBuy = float.Parse(pieces[3]);
        }


        Dictionary<string, object> resdef = GlobalData.getResourceDef(resourceIDS);
        float price = float.Parse(resdef["price"].ToString());
        float qvalue = float.Parse(selectedRes.getProp("quantity").ToString());
        float fcredits = GlobalData.getResourceQty("Earth", "Credits");
        // Buying needs enough credits. Buying 10 at price 3 needs 30 credits, adds 10 of the
        // resource and subtracts 30 credits. If the check fails, nothing changes.
        if ((nSellBuy > 0f) && (fcredits >= (nSellBuy * price)))
        {

            GlobalData.DataBaseHandler.updatePlayerResource("Earth", resourceIDS, nSellBuy);
            GlobalData.DataBaseHandler.updatePlayerResource("Earth", "Credits", -nSellBuy * price);
        }

        //only sell what you have
        else if (nSellBuy < 0f && -nSellBuy <= qvalue)
        { // cant sell more than stock has

            // Selling 5 at price 3 removes 5 of the resource and adds 15 credits, since -nSellBuy
            // * price is positive. Selling more than the stock held changes nothing.
            GlobalData.DataBaseHandler.updatePlayerResource("Earth", resourceIDS, nSellBuy);
            GlobalData.DataBaseHandler.updatePlayerResource("Earth", "Credits", -nSellBuy * price);
        }

        // The readouts refresh even when no trade took place.
        updateRes();
    }

    public void ShowMarket()
    {
        // Only sets the static Marketplace.visible flag.
        Marketplace.visible = true;
    }

}
