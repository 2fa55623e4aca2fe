/*
 * Holds the game's shared static state (definition tables, the player's missions, factories and
 * resources, preferences and an in-memory event list) along with the lookup, rule-check and
 * formatting helpers that other code calls directly. Callers outside this class assign the
 * definition and player tables. init prepares the log header, the demo endpoints and the star
 * system. setupFromPlayerData then reads PlayerInfo, reapplies the saved preferences and replays
 * the persisted event history. Preferences live as one JSON string in PlayerInfo["preferences"]:
 * each setter deserializes it, changes one key, writes it back and asks DataBaseHandler to save.
 * addEvent records each event once by key in WorldEventStack and appends a time-stamped entry to
 * the ehist preference, which setupFromPlayerData turns back into the same keys on load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class GlobalData
{
  // GLOBAL ACCESS 
  public static GameMaster _GameMaster;
  /// <summary>
  /// Saves preferences and resources and forces batch updates. setPlayerAutoSort and
  /// addToEventHistory skip the save when it is null. setPlayerDrawLinePreference, setPlayerVolume,
  /// setPlayerResearchId, addToDisasterHistory, checkResearchProgress and addEvent's GC/MC path
  /// call it directly, so it must be assigned before they run.
  /// </summary>
  public static DataBase   DataBaseHandler;


  public static string CircuitbotVersion   = "3.140";
  public static string defaultPlayerName   = "PilgarHrang";
  /// <summary>
  /// canStartMission compares player_id with the same "-1" value to decide that nobody is signed
  /// in.
  /// </summary>
  public static string defaultPlayerID     = "-1";

  public static string w_cookies           = string.Empty;
  // ------------ TOP ------------------------------------

  public static bool demoMode = true;
  /// <summary>
  /// Together with demoMode, this exempts canStartMission from the signed-in rule.
  /// </summary>
  public static bool _isEditor = false;

  // Circuitbot home
  public static string URL_CircuitbotHome = "http://circuitbot.syvovio.example/";
  public static string URL_SyvovioHome = "http://www.syvovio.example/";

  static bool _bWorldTimeRunning = false;
  /// <summary>
  /// Backing value of WorldTime. setupFromPlayerData writes it directly, so loading the clock from
  /// PlayerInfo does not immediately write it back.
  /// </summary>
  static int _worldTime = 0;
    
  public static string _debughelp = string.Empty;

  /// <summary>
  /// Every recorded event in arrival order, whether restored from ehist or added live.
  /// isEventInHistory, areHelpPrereqsMet and the getGlobalEvents methods all scan it, so it is both
  /// the display list and the dedup history for event keys; dismissed events stay in it.
  /// </summary>
  public static List<EventData> WorldEventStack = new List<EventData>();
  /// <summary>
  /// newCallbackKey inserts each new key here with a null value; nCallBackCounter only grows, so
  /// keys run ckey_1, ckey_2 and onward.
  /// </summary>
  public static Dictionary<string, object> callBackData = new Dictionary<string,object>();

  public static int nCallBackCounter = 0;

  /// <summary>
  /// Factory definitions keyed by definition id. Each value is a string-keyed dictionary that the
  /// methods below read for planet_id, upgradeID, repairID, damageID, build_req_id, build_req_qty,
  /// build_r_require, tech_req and name.
  /// </summary>
  public static Dictionary<string, System.Object> MasterFactoryDefs = null;
  /// <summary>
  /// Planet subset of MasterFactoryDefs, rebuilt by setFactoryDefsForPlanet or replaced by
  /// setFactoryDefs. Its values are the same dictionary objects held in the master table, not
  /// separate copies.
  /// </summary>
  public static Dictionary<string, System.Object> FactoryDefs = null;
  public static Dictionary<string, System.Object> ResourceDefs = null;
  public static Dictionary<string, System.Object> AwardDefs    = null;
  public static Dictionary<string, System.Object> BadgeDefs    = null;
  public static Dictionary<string, System.Object> PlanetDefs   = null;
  public static Dictionary<string, System.Object> GameHelp     = null;
  /// <summary>
  /// Values are cast to List&lt;string&gt; of help ids by getGameHelpByScreen; GameHelpByEventID
  /// below is read the same way by getGameHelpByEvent.
  /// </summary>
  public static Dictionary<string, System.Object> GameHelpByScreen = null;
  public static Dictionary<string, System.Object> GameHelpByEventID = null;
  /// <summary>
  /// Keyed by the bare tech id string; getTechDef strips a TECH_ prefix before looking up. Nodes
  /// are read for name, description, research, icon and tech_id, and checkResearchProgress sets
  /// owned to true on completion.
  /// </summary>
  public static Dictionary<string, System.Object> MasterTechDefs = null;
  /// <summary>
  /// Keyed by planet_id + "_" + factory name, mapping to a factory definition id; see
  /// getFactoryDefIDByPlanetFactName.
  /// </summary>
  public static Dictionary<string, string>        MasterFactoryDefsByPlanetFactoryName = null;
  public static Dictionary<string, List<string>>  TutorialImageDict = new Dictionary<string,List<string>>();
  /// <summary>
  /// For a factory definition id, the factory types whose presence in a mission makes
  /// CanBuildFactory answer buildchain.
  /// </summary>
  public static Dictionary<string, List<string>>  FactoryBuildPaths = new Dictionary<string, List<string>>();
  
  public static List<MissionData> PlayerMissions;
  public static List<FactoryData> PlayerFactories;
  public static List<ResourceData> PlayerResources;
  public static Dictionary<string, int> PlayerResourceLookup = new Dictionary<string, int>();
  public static MissionData  selectedPlayerMission = null;
  /// <summary>
  /// Player record read by the code below for player_id, player_name, world_clock (boxed int),
  /// preferences (a JSON object as a string), total_points and accumulated_time.
  /// </summary>
  public static Dictionary<string, System.Object> PlayerInfo = new Dictionary<string, System.Object>();
  public static Dictionary<string, System.Object> selectedMissionPlanet = null;
  /// <summary>
  /// Goal definitions keyed by goal id, read for goal_title, goal_summary, image and exp (boxed
  /// int, added to total_points by GC events).
  /// </summary>
  public static Dictionary<string, System.Object> Goals;
  /// <summary>
  /// Requirement nodes keyed by requirement id, each with quantity (boxed float) and resource_id.
  /// MissionRequirementsLookup maps a mission id to the list of these ids.
  /// </summary>
  public static Dictionary<string, System.Object> MissionRequirements = null;
  /// <summary>
  /// Keyed by planet_id + "_" + resource id, each node holding a boxed float quantity used by
  /// resourceExhausted.
  /// </summary>
  public static Dictionary<string, System.Object> MissionLimits       = null;
  public static Dictionary<string, List<string>> PlanetGoalsLookup = new Dictionary<string, List<string>>();
  public static Dictionary<string, List<string>> MissionRequirementsLookup = new Dictionary<string, List<string>>();
  /// <summary>
  /// Read by getSurplusMin, which returns 0 for a resource type with no entry.
  /// </summary>
  public static Dictionary<string, float> MarketMinimums = new Dictionary<string, float>();
  
  public static Dictionary<string, System.Object> PlanetOrder = new Dictionary<string, System.Object>();

  /// <summary>
  /// Queue consumed front first by popNextAchievement.
  /// </summary>
  public static List<Dictionary<string, string>> oAchievementsIncoming = new List<Dictionary<string, string>>();

  public static int nPlayerMissions = 0;
  public static int nPlanets = 0;
  
  /// <summary>
  /// -1 means nothing is selected. nSelectedFactory is the PlayerFactories index that
  /// planetLandingComplete and planetLandingCancel act on.
  /// </summary>
  public static int nSelectedMission = -1;
  public static int nSelectedPlanet = -1;
  public static int nSelectedFactory = -1;
  public static string strSelectedPlanetID = string.Empty;
  public static float fLastCaptureTime = Time.realtimeSinceStartup;
  public static  float NextDisasterTime = 0f;
  public static  float DisasterDelay    = 10f;
 
  public static string player_id = string.Empty;

  public static string player_name = string.Empty;
  /// <summary>
  /// Kept as "1"/"0" strings, the same form written into the preferences JSON; the getters treat
  /// anything but "1" as off.
  /// </summary>
  public static string playerAutoSortPreference = "0"; /* default to no */
  public static string playerDrawLinePreference = "1"; // default to yes

  /// <summary>
  /// -1 means no research in progress, and checkResearchProgress does nothing then.
  /// </summary>
  public static int playerResearchId = -1;
  public static string researchName = string.Empty;
  /// <summary>
  /// Whole percent kept in 0..100 by checkResearchProgress, and reset to 0 when research completes.
  /// </summary>
  public static int researchPercentComplete = 0;
  public static bool allResearchComplete = false;

  public static String EventLog = string.Empty;
    
  public static bool databaseInitReadDone = false;

  public static Vector3 planetPosition = new Vector3(0.0f, 0.0f, 0.0f);
  public static string CurrentScreen = string.Empty;
  public static bool CurrentMissionChangesRotation = false;
  public static float PlanetSlowdownPercent = 0f;

  public static bool WelcomeShown = false;


  // --- per GAME data ------------------------------------------------------------------
  public static string[] NameChoices = { "Adan", "Adele", "Ahmad", "Alba", "Albertha",
    "Allyn", "Anastacia", "Angelic", "Anna", "Arianne",
    "Ariel", "Arlie", "Artie", "Aubrey", "Audrie",
    "Belle", "Bertie", "Bobette", "Brandie", "Carole",
    "Carolee", "Cathy", "Cecila", "Charity", "Charla",
    "Chau", "Chelsey", "Chere", "Cheri", "Cheryll",
    "Ciera", "Cinda", "Clay", "Clement", "Clementina",
    "Cleo", "Contessa", "Corine", "Cornell", "Curt",
    "Damon", "Dane", "Delorse", "Derick", "Domingo",
    "Dominick", "Earle", "Edda", "Edith", "Eldora",
    "Eleonora", "Eliseo", "Elli", "Elton", "Emelda",
    "Emelia", "Emmaline", "Evan", "Felton", "Frances",
    "Frederic", "George", "German", "Gilberto", "Glennie",
    "Glinda", "Grant", "Gretta", "Grisel", "Hassie",
    "Helene", "Holli", "Homer", "Hope", "Hortense",
    "Hyo", "Ila", "Isabell", "Isobel", "Jack",
    "Jacob", "Jacquelyne", "Jamal", "James", "Janna",
    "Jannette", "Jayson", "Jessie", "Joan", "Joey",
    "Joie", "Josephina", "Karyl", "Kathyrn", "Kermit",
    "Kiersten", "Kimi", "Krystal", "Krysten", "Lachelle",
    "Lacie", "Lana", "Lance", "Lashaunda", "Lashon",
    "Lavette", "Lavina", "Lawrence", "Leighann", "Leo",
    "Leroy", "Lester", "Libby", "Luke", "Lura",
    "Lynell", "Lynne", "Magda", "Magnolia", "Malena",
    "Margarita", "Margert", "Marisol", "Marivel", "Marketta",
    "Matilde", "Matt", "Maurice", "Mayola", "Merrill",
    "Miquel", "Monte", "Mora", "Morgan", "Morton",
    "Mozella", "Myrtle", "Natosha", "Nettie", "Nga",
    "Nickole", "Nilsa", "Octavia", "Odilia", "Ofelia",
    "Otha", "Otis", "Pandora", "Pauline", "Ramon",
    "Randy", "Raphael", "Rea", "Riva", "Robbie",
    "Robena", "Robert", "Rodger", "Roni", "Ronny",
    "Roseann", "Royal", "Rozella", "Ruthe", "Sandie",
    "Savannah", "Scotty", "Shae", "Shanice", "Sharika",
    "Siu", "Stacee", "Stevie", "Sue", "Susy",
    "Tamara", "Tanner", "Teressa", "Tianna", "Tom",
    "Tonja", "Tori", "Treasa", "Treva", "Trinh",
    "Tyler", "Venice", "Vonnie", "Wally", "Warren",
    "Willow", "Yasmin", "Yee", "Zora", "Alpha",
    "Beta", "Gamma", "Delta", "Epsilon", "Zeta",
    "Eta", "Theta", "Iota", "Kappa", "Lamda",
    "Mu", "Nu", "Xi", "Omicron", "Pi",
    "Rho", "Sigma", "Tau", "Upsilon", "Phi",
    "Chi", "Psi", "Omega" };
  /// <summary>
  /// Inclusive start/end day pairs read two at a time by GenerateMissionName. Pair n selects the
  /// nth letter of its monthsOfYear array, and the pairs run contiguously from 1 to 365.
  /// </summary>
  public static int[] DateRanges = { 1, 15, 16, 31, 32, 46, 47, 59, 60, 74, 75, 90, 91, 105, 106, 120, 121, 135, 136, 151, 152, 166, 167, 181, 182, 196, 197, 212, 213, 227, 228, 243, 244, 258, 259, 273, 274, 288, 289, 304, 305, 319, 320, 334, 335, 349, 350, 365 };

  public static bool PlanetGrabbable = false;
  public static String MissionFactorySelected = String.Empty;
  public static StarSystem TheStarSystem = null;


  public static List<string> lstLog = new List<string>();
  /// <summary>
  /// Gates both the header row written by init and every row added by logFactory, and is off by
  /// default.
  /// </summary>
  public static bool doLogging = false;

  public static bool bEndTurnRunning = false;

  // State of game: 
  // "build" == ready to add new factory, 
  // "upgrade" == ready to upgrade existing one, 
  // "research" == ready to start research
  public static string WhyVisitPlanet = string.Empty;

  // Other operation variables
  public static float lastSavedPlayerVolume = 1.0f ;

  public static bool showAllConstraints = false; // This is the flag for showing filtered constraints



  // Banking stuff -- puzzles saved temporarily
  public static bool bank_waiting = false; // Flag saying that a bank request to the server is pending
  /// <summary>
  /// init replaces this with an empty list.
  /// </summary>
  public static List<Dictionary<string, System.Object>> levelBankDict = null; // actual puzzle data slurped out during boot
  public static List<Dictionary<string, System.Object>> solvedLevelQueue = new List<Dictionary<string, System.Object>>(); //Combo of dictionary with same keys as Bank dictionary, with solution date, second queue that can be populated while banking is inactive, but depleted later
  public static int bankLimit = 15;
  public static bool firstTimeFuelEventDone = false;
  public static bool newUserWithLocalAnonData = false;

  // ---------------------------------------------------------------------------
  public static void init()
  {
    // The header is added first so its 16 pipe-separated columns label every row logFactory
    // appends later. doLogging is read here, so it must be set before init for the header to
    // appear.
    if(doLogging)
    {
      string sTemp;
      sTemp  = "WorldTime";
      sTemp += "|MissionName";
      sTemp += "|Factory";
      sTemp += "|Status";
      sTemp += "|Action";
      sTemp += "|Build Res";
      sTemp += "|Build Qty";
      sTemp += "|Build Robots";
      sTemp += "|Consume Res";
      sTemp += "|Consume Qty";
      sTemp += "|Consume Robots";
      sTemp += "|Produce Res";
      sTemp += "|Produce Qty";
      sTemp += "|Produce Robots";
      sTemp += "|Shortage Res";
      sTemp += "|Shortage Qty";
      lstLog.Add(sTemp);
    }

    // demoMode is on by default, and both home URLs are then pointed at the same local demo
    // endpoint, replacing the values set in the field initializers.
    if (demoMode)      
    {
      URL_CircuitbotHome = "http://localhost:8089/pellanix_localdemo/demo.php/";
      URL_SyvovioHome  = "http://localhost:8089/pellanix_localdemo/demo.php/";
      // Upper slash at the end is important: it causes Apache to ignore the parameters as a path 
      // and pass them as query parameters, which they already are in this case with the website variable
    }
 
    // Each call creates a new StarSystem and an empty level bank list, so calling init again
    // discards both.
    TheStarSystem = new StarSystem();

    //READING LEVELBANK
    levelBankDict = new List<Dictionary<string, System.Object>>();

  }
  // ---------------------------------------------------------------------------

  public static bool WorldTimeRunning
  {
    get 
    {
      return _bWorldTimeRunning;
    }
    set 
    {
      _bWorldTimeRunning = value;
    }
  }

  // -------------
  public static int WorldTime
  {
    get 
    {
      return _worldTime;
    }
    set 
    {
      // Every change is mirrored into PlayerInfo["world_clock"] as a boxed int, the key and type
      // setupFromPlayerData casts back when loading.
      _worldTime = value;
      PlayerInfo["world_clock"] = _worldTime;
      
    }
  }
  // --------------
  public static void StopTime() 
  {
    GlobalData.WorldTimeRunning = false;
  }
  // --------------
  public static void setPlayerDrawLinePreference(bool bsort)
  {
    // Read-modify-write of the preferences JSON. An absent or empty blob is treated as {}, only
    // the drawline key is replaced so other keys survive, and the reserialized string goes back
    // into PlayerInfo before updatePlayerPrefs saves it. The other preference setters below follow
    // the same pattern.
    if (bsort)
      playerDrawLinePreference = "1";
    else
      playerDrawLinePreference = "0";
    
    string prefs = "{}" ;
    if (PlayerInfo.ContainsKey("preferences"))
    {
      prefs = (string)PlayerInfo["preferences"];
      if (prefs == string.Empty)
      {
        prefs = "{}";
      }
    }
    // The stored preferences must decode to a JSON object; the cast fails for an array or a
    // scalar.
    Dictionary<string, System.Object> jObj = (Dictionary<string, System.Object>)MiniJSON.Json.Deserialize(prefs);
    jObj["drawline"] = playerDrawLinePreference;
    prefs = MiniJSON.Json.Serialize(jObj);
    PlayerInfo["preferences"] = prefs;
    GlobalData.DataBaseHandler.updatePlayerPrefs();
  }
  
  // ---
  public static bool getPlayerDrawLinePreference()
  {
    // Any stored value other than "1" reads as false.
    if (playerDrawLinePreference == "1")
      return true;
    return false;
  }
  // --------------
  public static void setPlayerAutoSort(bool bsort)
  {
    if (bsort)
      playerAutoSortPreference = "1";
    else
      playerAutoSortPreference = "0";
    
    string prefs = "{}" ;
    if (PlayerInfo.ContainsKey("preferences"))
    {
      prefs = (string)PlayerInfo["preferences"];
      if (prefs == string.Empty)
      {
        prefs = "{}";
      }
    }
    Dictionary<string, System.Object> jObj = (Dictionary<string, System.Object>)MiniJSON.Json.Deserialize(prefs);
    
    jObj["autosort"] = playerAutoSortPreference;
    prefs = MiniJSON.Json.Serialize(jObj);
    PlayerInfo["preferences"] = prefs;
    GlobalData.debugIt("[SETPLAYERAUTOSORT] =" + playerAutoSortPreference);

    // The null guard lets setupFromPlayerData restore autosort before a DataBaseHandler exists;
    // the new value still lands in PlayerInfo.
    if (GlobalData.DataBaseHandler != null)
    {
      GlobalData.DataBaseHandler.updatePlayerPrefs();
    } 
  }
  // --- per GAME function -----------------------------------
  public static bool getPlayerAutoSort()
  {
    if (playerAutoSortPreference == "1")
      return true;
    return false;
  }
  // ---
  public static void setPlayerVolume(float invol) 
  { 
    // An exact float comparison with the last saved value returns early, so repeated calls with
    // the same volume change nothing and write nothing. A first call with 1.0 also returns here
    // without touching GameMaster.inGameVolume.
    if (invol == GlobalData.lastSavedPlayerVolume)
      return; 
    GameMaster.inGameVolume = invol;
    
    string prefs = "{}" ;
    if (PlayerInfo.ContainsKey("preferences"))
    {
      prefs = (string)PlayerInfo["preferences"];
      if (prefs == string.Empty)
      {
        prefs = "{}";
      }
    }
    Dictionary<string, System.Object> jObj = (Dictionary<string, System.Object>)MiniJSON.Json.Deserialize(prefs);

    // Saved as a string, e.g. "0.5", like the other preference values.
    jObj["volume"] = invol.ToString();
    prefs = MiniJSON.Json.Serialize(jObj);
    PlayerInfo["preferences"] = prefs;
    // lastSavedPlayerVolume advances only after the new blob is built, keeping the early-return
    // check in step with what was last written.
    GlobalData.lastSavedPlayerVolume = GameMaster.inGameVolume;
    GlobalData.DataBaseHandler.updatePlayerPrefs();
  }
  
  //
  public static float getPlayerVolume()
  {
    return GameMaster.inGameVolume;
  }
  
  // --- per GAME function -----------------------------------
  public static void setPlayerResearchId(int research_id)
  {
    GlobalData.debugIt("[GlobalData.setPlayerResearchId]");
    playerResearchId = research_id;
    // If MasterTechDefs is still null, researchName keeps its old value. When clearing with -1,
    // the name becomes empty unless a tech is keyed "-1".
    if (GlobalData.MasterTechDefs != null)
    {
      if (GlobalData.MasterTechDefs.ContainsKey(research_id.ToString()))
      {
        Dictionary<string, System.Object> technode = (Dictionary<string, System.Object>)GlobalData.MasterTechDefs[research_id.ToString()];
        
        researchName = (string)technode["name"];
      }
      else
      {
        researchName = string.Empty;
      }
    }
    
    string prefs = "{}" ;
    if (PlayerInfo.ContainsKey("preferences"))
    {
      prefs = (string)PlayerInfo["preferences"];
      if (prefs == string.Empty)
      {
        prefs = "{}";
      }
    }
    Dictionary<string, System.Object> jObj = (Dictionary<string, System.Object>)MiniJSON.Json.Deserialize(prefs);
    // The id is saved as a string, and "-1" is written too when research is cleared.
    jObj["research"] = research_id.ToString();
    prefs = MiniJSON.Json.Serialize(jObj);
    PlayerInfo["preferences"] = prefs;
    GlobalData.DataBaseHandler.updatePlayerPrefs();
  }
  
  // ---
  public static int getPlayerResearchId()
  {
    return playerResearchId;
  }
  // ---
  public static void checkResearchProgress()
  {
    // Progress is the Earth Research stock divided by the tech's research cost, floored to a whole
    // percent and capped at 100. For a cost of 200, a stock of 50 gives 25, and a stock of 250
    // gives 125, capped to 100.
    if (GlobalData.playerResearchId != -1)
    {
      Dictionary<string, System.Object> techdef = getTechDef(GlobalData.playerResearchId);
      if (techdef != null)
      {
        
        float earthresearchqty = GlobalData.getResourceQty("Earth", "Research");
        // research must be stored as a boxed int; multiplying by 1f turns it into a float.
        float researchqty      = (1f * (int)techdef["research"]);
        // A zero cost leaves the percentage at 0, but the comparison below still completes the
        // tech at once because any non-negative stock meets a cost of 0.
        if (researchqty > 0f)
        {
          
          float fraction         = (earthresearchqty / researchqty);
          GlobalData.researchPercentComplete = Mathf.FloorToInt(100f * fraction);
          if (GlobalData.researchPercentComplete > 100)
          {
            GlobalData.researchPercentComplete = 100;
          }
        }
        else
        {
          GlobalData.researchPercentComplete = 0;
        }
        
        // Completion spends exactly the cost from Earth Research, so any excess stays. It also
        // credits one unit of the Earth resource TECH_<id>, marks the master node owned, clears
        // the current research and raises an R event.
        if (earthresearchqty >= researchqty)
        {
          // finished
          string work;
          // The row follows init's 16-column header and puts the research cost in the Consume Res
          // and Consume Qty columns.
          work  = GlobalData.WorldTime.ToString();
          work += "|Research";
          work += "|" + (string)techdef["name"];
          work += "|Complete";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          work += "|Research";
          work += "|" + researchqty.ToString();
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          GlobalData.logFactory(work);
          // -------------------------------
          float loseresearchqty = (-1f * researchqty);
          GlobalData.DataBaseHandler.updatePlayerResource("Earth", "Research", loseresearchqty);
          string techkey = "TECH_" + GlobalData.playerResearchId;
          GlobalData.DataBaseHandler.updatePlayerResource("Earth", techkey, 1f);
          // The key is present here because getTechDef just found the same string id; the null
          // check only covers a stored null value.
          Dictionary<string, System.Object> mastertechnode = (Dictionary<string, System.Object>)GlobalData.MasterTechDefs[GlobalData.playerResearchId.ToString()];
          if (mastertechnode != null)
          {
            mastertechnode["owned"] = true;
          }
          // setPlayerResearchId(-1) also writes research "-1" into the preferences and saves.
          // researchPercentComplete is reset afterwards because that setter does not touch it.
          GlobalData.setPlayerResearchId(-1);
          GlobalData.researchPercentComplete = 0;
          // ------- SIGNAL THROUGH GAME EVENT
          Dictionary<string, System.Object> oActorData = new Dictionary<string, System.Object>();
          oActorData["tech_id"] = techdef["tech_id"];
          // An empty icon falls back to the generic L_Research image; otherwise the icon name gets
          // the L_ prefix.
          if (techdef["icon"] != (string.Empty))
          {
            oActorData["image"]  = ("L_" + (string)techdef["icon"]);
          }
          else
          {
            oActorData["image"]  = "L_Research";
          }
          
          oActorData["w_time"] = (string.Empty + GlobalData.WorldTime.ToString());
          // With needsAttention true, addEvent records an R event keyed R_<tech_id>, appends it to
          // ehist and asks GameMaster to show it. The key also blocks a second R event for the
          // same tech.
          GlobalData.addEvent("R", oActorData, true, ("<size=24>Research Complete</size>\n<size=24><color=#67B9FF>" + (string)techdef["name"] + "</color></size>\n\n<size=16>" + (string)techdef["description"] + "</size>"));
          
        }
        else
        {
          // working on it
          string work;
          // The Action column carries the percentage, e.g. 25%, and the eleven pipes after it pad
          // the row out to the 16 header columns.
          work  = GlobalData.WorldTime.ToString();
          work += "|Research";
          work += "|" + (string)techdef["name"];
          work += "|working";
          work += "|" + GlobalData.researchPercentComplete.ToString() + "%";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          work += "|";
          
          GlobalData.logFactory(work);
          // -------------------------------
        }
      }
    }
  }
  
  // This is called by a bunch of legacy scripts to indicate some kind of "event."
  // ---------------------------------
  public static void ReportEvent(string str)
  {
  }
  
  // ------ EVENT HISTORY -------------------------
  public static void addToEventHistory(string str)
  {
    // WELCOME entries are never written to the history.
    if (str == "WELCOME")
      return;
    
    string prefs = "{}";
    
    if (PlayerInfo.ContainsKey("preferences"))
    {
      prefs = (string)PlayerInfo["preferences"];
      if (prefs == string.Empty)
      {
        prefs = "{}";
      }
    }
    Dictionary<string, System.Object> jObj = (Dictionary<string, System.Object>)MiniJSON.Json.Deserialize(prefs);
    
    // ehist is one pipe-joined string, e.g. NG_12_m1_g3_|GC_40_m1_g3_5. A key that is present but
    // empty starts the list without a leading pipe.
    if (jObj.ContainsKey("ehist"))
    {
      // add to existing
      string val = (string)jObj["ehist"];
      if (val.Length > 0)
      {
        val = val + "|" + str;
      }
      else
      {
        val = str;
      }
      jObj["ehist"] = val;
    }
    else
    {
      // add new
      jObj["ehist"] = str;
    }
    prefs = MiniJSON.Json.Serialize(jObj);
    PlayerInfo["preferences"] = prefs;
    // This save is skipped when DataBaseHandler is null, unlike addToDisasterHistory, but the
    // entry still stays in PlayerInfo.
    if (GlobalData.DataBaseHandler != null)
    {
      GlobalData.DataBaseHandler.updatePlayerPrefs(); 
    }
    
  }
  // ------ DISASTER HISTORY -------------------------
  public static void addToDisasterHistory(string str)
  {
    string prefs = "{}";
    
    if (PlayerInfo.ContainsKey("preferences"))
    {
      prefs = (string)PlayerInfo["preferences"];
      if (prefs == string.Empty)
      {
        prefs = "{}";
      }
    }
    Dictionary<string, System.Object> jObj = (Dictionary<string, System.Object>)MiniJSON.Json.Deserialize(prefs);
    
    // dhist is kept in the same pipe-joined form as ehist, and DisasterExist searches it by
    // prefix.
    if (jObj.ContainsKey("dhist"))
    {
      // add to existing
      string val = (string)jObj["dhist"];
      if (val.Length > 0)
      {
        val = val + "|" + str;
      }
      else
      {
        val = str;
      }
      jObj["dhist"] = val;
    }
    else
    {
      // add new
      jObj["dhist"] = str;
    }
    prefs = MiniJSON.Json.Serialize(jObj);
    PlayerInfo["preferences"] = prefs;
    GlobalData.DataBaseHandler.updatePlayerPrefs();
  }
  
  //
  public static Dictionary<string, object> getDisasterProps(string hist)
  {
    // Splits on underscores: the first field becomes disastertype, the second targettype, and the
    // third is parsed with int.Parse into worldtime. int.Parse throws when that field is not an
    // integer, including an empty one.
    string[] estats = hist.Split('_');
    int nstats = estats.Length;
    Dictionary<string, System.Object> props = new Dictionary<string, System.Object>();
    if (nstats > 0)
    {
      props["disastertype"] = estats[0];
    }
    if (nstats > 1)
    {
      props["targettype"] = estats[1];
    }
    if (nstats > 2)
    {
      props["worldtime"] = int.Parse(estats[2]);
    }
    if (nstats > 3)
    {
      props["worldtime"] = int.Parse(estats[2]);
    }
    return props;
  }
  
  //
  public static string CreateHistoryString(Dictionary<string, object> db)
  {
    // Missing keys become empty fields, so a dictionary holding only disastertype D yields
    // "D____". Every present value must be a string, worldtime included, or the cast fails.
    string eventname   = String.Empty; 
    string disastertype = string.Empty;
    string targettype   = string.Empty;
    string missionplanet = string.Empty;
    string worldtime     = string.Empty;
    
    if (db.ContainsKey("disastertype"))
    {
      disastertype = (string)db["disastertype"];
    }
    if (db.ContainsKey("targettype"))
    {
      targettype   = (string)db["targettype"];
    }
    if (db.ContainsKey("missionplanet"))
    {
      missionplanet   = (string)db["missionplanet"];
    }
    if (db.ContainsKey("worldtime"))
    {
      worldtime   = (string)db["worldtime"];
    }
    
    eventname  = disastertype + "_" + targettype +"_"+ missionplanet+"_"+worldtime+"_";
    
    return eventname;
    
  }
  //
  public static bool DisasterExist(string dString)
  {
    // Unlike the setters, a missing or empty preferences blob means there is no history, so the
    // method returns false instead of parsing {}.
    string prefs = "{}";  
    if (PlayerInfo.ContainsKey("preferences"))
    {
      prefs = (string)PlayerInfo["preferences"];
      if (prefs == string.Empty)
      {
        return false;
      }
    }
    else
    {
      return false;
    }
    
    Dictionary<string, System.Object> jObj = (Dictionary<string, System.Object>)MiniJSON.Json.Deserialize(prefs);
    if (jObj.ContainsKey("dhist"))
    {
      string val = (string)jObj["dhist"];
      string[] eventarr = val.Split('|');
      // The search prefix uses at most the first three fields: A_B_C_D becomes A_B_C, A_B becomes
      // A_B_, and A alone becomes A__. A stored entry matches when it begins with that prefix.
      string[] searcharr = dString.Split('_');
      string strsearch = string.Empty;
      if (searcharr.Length > 0)
      {
        strsearch = searcharr[0];
      }
      if (searcharr.Length > 1)
      {
        strsearch = strsearch  +  "_" + searcharr[1];
      }
      else
      {
        strsearch = strsearch + "_";
      }
      
      if (searcharr.Length > 2)
      {
        strsearch = strsearch  +  "_" + searcharr[2];
      }
      else
      {
        strsearch = strsearch + "_";
      }
      
      // losing any other search terms
      int nevents = eventarr.Length;
      for (int ii=0; ii< nevents; ii++)
      {
        // IndexOf(...) == 0 is a starts-with test, and the first matching entry ends the search.
        if (eventarr[ii].IndexOf(strsearch) == 0)
          return true;
      }
    }
    else
    {
      return false;
    }
    return false;
  }

  // -----------------------------------------------------------------------
  public static List<string> getBuildChain(string baseFactDefID)
  {
    // Breadth-first walk from baseFactDefID over each definition's upgradeID, repairID and
    // damageID links. It returns every reachable id except the base, in discovery order.
    string strout = "Chain for["+ baseFactDefID +"]=[";
    string curFactDefID = baseFactDefID;

    List<string> buildChain = new List<string>();
    List<string> toScanList = new List<string>();
    List<string> scannedList = new List<string>();
    bool stillready = true;
    while (stillready)
    {
      // Get the currentMissionFactDef
      Dictionary<string, object> cmfData = null;
      if (GlobalData.MasterFactoryDefs != null)
      {
        if (GlobalData.MasterFactoryDefs.ContainsKey(curFactDefID))
        {
          cmfData = (Dictionary<string, object>)GlobalData.MasterFactoryDefs[curFactDefID];
        }
      }
      
      // capture the possible incoming factories
      scannedList.Add(curFactDefID);
      // scannedList stops revisits, so cycles terminate. An id can still be queued twice before it
      // is scanned, but the Contains check keeps it out of buildChain a second time. Example: A
      // upgrades to B, B to C, and C damages to B gives [B, C].
      if ((baseFactDefID != curFactDefID) && (!(buildChain.Contains(curFactDefID))))
      {
        buildChain.Add(curFactDefID);
        strout += " " + curFactDefID;
      }
      
      // An id missing from MasterFactoryDefs, or a null table, still enters buildChain but adds no
      // further links. Found definitions must carry all three link keys, and an empty string means
      // no link.
      if (cmfData != null)
      {
        string txt = (string)cmfData["upgradeID"];
        if (txt != string.Empty)
        {
          if (!(scannedList.Contains(txt)))
          {
            toScanList.Add(txt);
          }
        }
        
        txt = (string)cmfData["repairID"];
        if (txt != string.Empty)
        {
          if (!(scannedList.Contains(txt)))
          {
            toScanList.Add(txt);
          }
        }
        
        txt = (string)cmfData["damageID"];
        if (txt != string.Empty)
        {
          if (!(scannedList.Contains(txt)))
          {
            toScanList.Add(txt);
          }
        }
      }
      
      if (toScanList.Count == 0)
      {
        stillready = false;
      }
      else
      {
        // Taking from the front keeps the queue first-in first-out, which gives the breadth-first
        // order.
        curFactDefID = toScanList[0];
        toScanList.RemoveAt(0);
      }
    }
    
    strout += "]";
    return buildChain;
  }
  // ----------------------------------------------------
  public static void   setupFromPlayerData()
  {
    // Call after PlayerInfo is loaded; Goals, PlayerMissions, PlanetDefs and MasterTechDefs are
    // needed too when ehist holds NG, GC, MC or R entries. Player fields come first, then the
    // preferences blob drives autosort, drawline and the ehist replay into WorldEventStack.
    if ((PlayerInfo.ContainsKey("player_id")))
    {
      player_id = (string)PlayerInfo["player_id"];
    }
    if ((PlayerInfo.ContainsKey("player_name")))
    {
      player_name = (string)PlayerInfo["player_name"]; 
    }
    else if (player_id != string.Empty)
    {
      
    }
    if ((PlayerInfo.ContainsKey("world_clock")))
    {
      // world_clock must be a boxed int for this cast.
      _worldTime = (int)(PlayerInfo["world_clock"]);
    }
    
    string prefs = "{}" ;
    if (PlayerInfo.ContainsKey("preferences"))
    {
      prefs = (string)PlayerInfo["preferences"];
      if (prefs == string.Empty)
      {
        prefs = "{}";
      }
    }
    Dictionary<string, System.Object> jObj = (Dictionary<string, System.Object>)MiniJSON.Json.Deserialize(prefs);
    
    
    // Restoring through the setters rewrites the same value into the blob and saves again; stored
    // values other than "1" restore as off.
    if (jObj.ContainsKey("autosort"))
    {
      if ("1".Equals(jObj["autosort"]))
        GlobalData.setPlayerAutoSort(true);
      else
        GlobalData.setPlayerAutoSort(false);
    }
    if (jObj.ContainsKey("drawline"))
    {
      if ("1".Equals(jObj["drawline"]))
        GlobalData.setPlayerDrawLinePreference(true);
      else
        GlobalData.setPlayerDrawLinePreference(false);
    }
    if (jObj.ContainsKey("dhist"))
    {
    }
    // Each ehist entry is split on underscores and rebuilt as an EventData with needsAttention
    // false. Restored events therefore sit in WorldEventStack without being announced, and their
    // keys match addEvent's e_keystring so the same event cannot fire again.
    if (jObj.ContainsKey("ehist"))
    {
      string val = (string)jObj["ehist"];
      string[] eventarr = val.Split('|');
      string desc = string.Empty;
      string eventkey = string.Empty;
      int nevents = eventarr.Length;
      for (int ii=0; ii< nevents; ii++)
      {
        Dictionary<string, System.Object> props = new Dictionary<string, object>();
        string[] estats = eventarr[ii].Split('_');
        int nstats = estats.Length;
        
        if (nstats > 0)
        {
          switch (estats[0])
          {
          case "NG":
            // The entry shape is NG_<w_time>_<mission>_<goal>_. Field 1 must parse as an int, and
            // fewer than four fields throws on the index.
            props["w_time"]     = int.Parse(estats[1]);
            props["mission_id"] = estats[2];
            props["goal_id"]    = estats[3];
            
            Dictionary<string, System.Object> goalData = null;
            // An unknown goal still restores, with an empty title, rather than being dropped.
            if (Goals.ContainsKey((string)props["goal_id"]))
            {
              goalData = (Dictionary<string, object>)Goals[(string)props["goal_id"]];
            }
            
            if (goalData != null)
            {
              props["goal_title"] = goalData["goal_title"];
            }
            else
            {
              props["goal_title"] = String.Empty;
            }
            
            MissionData misso = getMissionData((string)props["mission_id"]);
            desc = "<size=24>New Goal: " + props["goal_title"] + "</size>";
            // Same shape as the NG e_keystring built in addEvent, so a restored new goal is not
            // announced again.
            eventkey = "NG_" + props["goal_id"] + "_" + props["mission_id"];
            EventData ev = new EventData("NG", props, false, desc, eventkey);
            
            GlobalData.WorldEventStack.Add(ev);
            break;
            
            // -------------------------------
            
          case "GC":
            
            // The entry shape is GC_<w_time>_<mission>_<goal>_<res_qty>. The mission must be in
            // PlayerMissions and its planet definition must supply icon, which is used as the
            // image unless the goal defines a non-empty one.
            props["w_time"]     = int.Parse(estats[1]);
            props["mission_id"] = estats[2];
            misso               = getMissionData((string)props["mission_id"]);
            Dictionary<string, System.Object> planetDataNode = getPlanetDef((string)misso.getProp("planet_id"));
            string strImage;
            strImage = (string)planetDataNode["icon"];
            props["goal_id"] = estats[3];           
            props["image"]     = strImage;
            goalData = null;
            if (Goals.ContainsKey((string)props["goal_id"]))
            {
              goalData = (Dictionary<string, object>)Goals[(string)props["goal_id"]];
            }
            
            if (goalData != null)
            {
              props["goal_title"] = goalData["goal_title"];
              if ((string)goalData["image"] != string.Empty)
              {
                props["image"]     = (string)goalData["image"];
              }
            }
            else
            {
              props["goal_title"] = String.Empty;
            }
            // Field 4 is parsed with float.Parse, so a GC entry needs all five fields.
            props["res_qty"]   = float.Parse(estats[4]);
            
            desc = "<size=24>Goal achived:\n " + props["goal_title"] + "</size>";
            eventkey = "GC_" + props["goal_id"] + "_" + props["mission_id"];
            
            EventData evgc = new EventData("GC", props, false, desc, eventkey);
            GlobalData.WorldEventStack.Add(evgc);
            break;
            // -------------------------------
          case "MC":
            // The entry shape is MC_<w_time>_<mission>. A mission no longer in PlayerMissions
            // still restores, with a placeholder description.
            props["w_time"]     = int.Parse(estats[1]);
            props["mission_id"] = estats[2];
            misso = getMissionData((string)props["mission_id"]);
            if (misso != null)
            {
              desc =  "Mission '" + (string)misso.getProp("name") +  "' Completed.  ";
              
            }
            else
            {
              GlobalData.debugIt("[GlobalData.SetupFromPlayerData] MC mission data not found for id=" + props["mission_id"]);
              desc = "Mission Complete                                   on: ???";        
            }
            eventkey = "MC_" + props["mission_id"];
            EventData evmc = new EventData("MC", props, false, desc, eventkey);
            GlobalData.WorldEventStack.Add(evmc);
            break;
            // -------------------------------
          case "FT":
            // The entry shape is FT_<w_time>_<type>_<name>. Restoring the key FT_evt_transport
            // sets firstTimeFuelEventDone, so that flag survives a reload.
            props["w_time"] = int.Parse(estats[1]);
            props["type"]   = estats[2];
            props["name"]   = estats[3];
            eventkey = "FT_" + props["type"] + "_" + props["name"];
            EventData evft = new EventData("FT", props, false, string.Empty, eventkey);
            GlobalData.WorldEventStack.Add(evft);
            if (eventkey == "FT_evt_transport")
            {
              GlobalData.firstTimeFuelEventDone = true;
            }
            break;
            // -------------------------------
            
          case "R":
            // The entry shape is R_<w_time>_<tech>_. A tech without a definition still restores,
            // with a placeholder description.
            props["w_time"]   = int.Parse(estats[1]);
            props["tech_id"]  = estats[2];
            
            Dictionary<string, System.Object> techdef = getTechDef((string)props["tech_id"]);
            if (techdef != null)
            {
              desc = "<size=24>Research Complete</size>\n<size=24><color=#67B9FF>" + (string)techdef["name"] + "</color></size>\n\n<size=16>" + (string)techdef["description"] + "</size>";
            }
            else
            {
              GlobalData.debugIt("[GlobalData.SetupFromPlayerData] R techdef data not found for id=" + props["tech_id"]);
              desc = "<size=24>Research Complete on: ???";  
            }
            
            eventkey = "R_" + props["tech_id"];
            EventData evR = new EventData("R", props, false, desc, eventkey);
            GlobalData.WorldEventStack.Add(evR);
            break;
            // -------------------------------
            
          case "H":
            // H_<w_time>_<helpID> restores under the key H_<helpID>, which findGameHelpForEvent
            // and checkForDismissHelp test, so help already shown is not shown again.
            props["w_time"]     = int.Parse(estats[1]);
            props["type"]       = estats[2];
            eventkey = "H_" + props["type"];
            EventData evH = new EventData("H", props, false, string.Empty, eventkey);
            GlobalData.WorldEventStack.Add(evH);
            break;
            
          default:
            // Entries with any other prefix are skipped and add nothing to the stack.
            GlobalData.debugIt("[GlobalData.SetupFromPlayerData] Restored event didn't match other cases:" + eventarr[ii]);
            break;
          }
        }
        
      }
    }
    
    if (jObj.ContainsKey("research"))
    {
    }
    
  }
  
  // ------------
  public static string[] getFactoryBuildReq(string factID, string missionID)
  {
    // Returns [resource id, required quantity, required robots, factory name]. The numbers pass
    // through float.Parse and back, so "10" and "10.0" both come out as 10.
    string[] bResReqPair = new string[4];
    Dictionary<string, object> FactoryDef = getFactoryDef(factID);
    
    string build_req_id   = (string)FactoryDef["build_req_id"];
    float  build_req_qty  = float.Parse(FactoryDef["build_req_qty"].ToString());
    float  build_res_require = float.Parse(FactoryDef["build_r_require"].ToString());
    
    bResReqPair[0] = build_req_id;
    bResReqPair[1] = build_req_qty.ToString();
    bResReqPair[2] = build_res_require.ToString();
    bResReqPair[3] = (string)FactoryDef["name"];
    
    return bResReqPair;
  }
  // --
  public static string CanBuildFactory(string factID, string missionID)
  {
    string debugout = string.Empty; 
    debugout = "CANBUILD=--- FACTID=" + factID;
    string cbstring = string.Empty;
    // Checks run in priority order and the first failure wins: a blocking build path gives
    // buildchain, a missing tech gives "need to research: <name>", then resources, then robots;
    // otherwise the answer is ok.
    Dictionary<string, object> FactoryDef = getFactoryDef(factID);
    
    // -----
    string build_req_id  = (string)FactoryDef["build_req_id"];
    float build_req_qty  = float.Parse(FactoryDef["build_req_qty"].ToString());
    float build_res_require = float.Parse(FactoryDef["build_r_require"].ToString());
    float res_qty        = getResourceQty(missionID, build_req_id);
    
    bool build_path_is_ok = true;
    bool tech_avail = true;

    // Building is blocked when any non-ghost factory of this mission already has a type listed in
    // FactoryBuildPaths[factID]. The inner break and the check after the inner loop stop at the
    // first match.
    if (GlobalData.FactoryBuildPaths.ContainsKey(factID))
    {
      debugout += "|hasbuildpath";
      List<string> bpath = GlobalData.FactoryBuildPaths[factID];
      // Here we have a valid build path
      int blen = bpath.Count;
      
      debugout += "|buildchainlen=" + blen;
      
      if (blen > 0)
      {
        List<FactoryData> plfacs = getMissionFactories(missionID);
        int  nfacs = plfacs.Count;
        
        debugout += "|missionfactorieslen=" + nfacs;
        
        for (int ii=0; ii < blen; ii++)
        {
          string txt = bpath[ii];
          debugout += "|chainfacid=" + txt; 
          for (int jj=0; jj < nfacs; jj++)
          {
            string factypedef = (string)plfacs[jj].getProp("factory_type");
            debugout += "|missionfacid=" + factypedef; 
            if (factypedef == txt)
            {
              debugout += "|MATCH";  
              build_path_is_ok = false;
              break;
            }
            debugout += "|NO MATCH"; 
            
          }
          if (build_path_is_ok == false)
          {
            break;
          }
        }
      }
    }
    // ---------------
    string tech_req  = (string)FactoryDef["tech_req"];
    if (tech_req != string.Empty)
    {
      // The tech counts as available once the Earth resource named by tech_req has a non-zero max
      // quantity.
      float research_earth = GlobalData.getResourceMaxQty("Earth", tech_req);
      if (research_earth == 0f)
      {
        tech_avail = false;
      }
    }
    
    // With no resource requirement, the robots requirement is never examined and the answer is ok.
    if ((build_req_id == string.Empty) && (build_path_is_ok) && (tech_avail))
    {
      cbstring = "ok";
      return cbstring;
    }
    else if (!(build_path_is_ok))
    {
      cbstring = "buildchain";
    }
    else if (!(tech_avail))
    {
      cbstring = "need to research: " + getTechDefName(tech_req);
    }
    else if (res_qty >= build_req_qty)
    {
      // E.g. build_r_require 3 with 1 robot on the mission gives "need 2 of robots".
      float res_qty_robots = getResourceQty(missionID, "Robots");
      if (res_qty_robots >= build_res_require)
      {
        cbstring = "ok";
      }
      else
      {
        float robots_needed = (build_res_require - res_qty_robots);
        cbstring = "need " + robots_needed + " of robots";
      }
    }
    else
    {
      // E.g. 50 required with 30 held gives "need 20 of <id>", with unit_display inserted when
      // defined. If the resource has no definition, cbstring stays empty.
      float res_needed = (build_req_qty - res_qty);
      Dictionary<string, object> resDef = getResourceDef(build_req_id);
      if (resDef != null)
      {
        if ((resDef.ContainsKey("unit_display")))
        {
          cbstring = "need " + res_needed + " " + resDef["unit_display"] + " of " + build_req_id;
        }
        else
        {
          cbstring = "need " + res_needed + " of " + build_req_id;
        }
      }
    }
    return cbstring;
  }
  
  // ----------
  public static bool canStartMission(string missionid)
  {
    // Requirement nodes come from MissionRequirementsLookup[missionid]. Every failing node clears
    // res, and the loop never stops early.
    bool res = true;
    // All of the requirements are ANDED together
    if (GlobalData.MissionRequirementsLookup.ContainsKey(missionid))
    {
      List<string> mreqIDs = GlobalData.MissionRequirementsLookup[missionid];
      int   mreqCount   = mreqIDs.Count;
      for (int ii=0; ii<mreqCount; ii++)
      {
        string mrid = mreqIDs[ii];
        Dictionary<string, System.Object> mreqNode = (Dictionary<string, object>)GlobalData.MissionRequirements[mrid];
        // quantity must be a boxed float; a boxed int or double makes this unboxing cast throw.
        float reqQty     = (float)mreqNode["quantity"];
        string resId     = (string)mreqNode["resource_id"];
        if (resId.StartsWith("GOAL_"))
        {
          string goalID    = resId.Substring(5);
        }
        else if (resId.StartsWith("MISSION_"))
        {
          // MISSION_<x> needs hasMissionTypeBeenCompleted(x), which matches x against the
          // planet_id of each player mission with is_complete 1.
          string m_id    = resId.Substring(8);
          if (!hasMissionTypeBeenCompleted(m_id))
          {
            res = false;
          }
        }
        else
        {
          float curQty = 0f;
          // Research is compared against the Earth max quantity; every other resource is compared
          // against the current Earth quantity.
          if (resId == "Research")
          {
            curQty = GlobalData.getResourceMaxQty("Earth", resId);
          }
          else
          {
            curQty = GlobalData.getResourceQty("Earth", resId);
          }
          if (reqQty > curQty)
          {
            res = false;
          }
        }
      }
      
      // Only missions with requirement entries reach this rule. A player with player_id "-1",
      // outside demo and editor, may start only Tutorial or Roid1 among them, and only when their
      // requirements passed.
      if ((res) && (GlobalData.player_id == "-1") && (!(GlobalData.demoMode)) && (!(GlobalData._isEditor)))
      {
        // FORCING RULE: must be logged in:
        if ((missionid == "Tutorial") || (missionid == "Roid1"))
          return true;
        res = false;
      }
      
    }
    else
    {
      // Missions with no lookup entry can always start.
      GlobalData.debugIt("No requirements this missionid requirements["+missionid +"]");
      res = true;
    }
    return res;
  }
  
  // ---
  public static bool resourceExhausted(string missionid, string resourceid)
  {
    MissionData mData = getMissionData(missionid);
    // The limit key is <planet_id>_<resource>. The resource counts as exhausted once its max
    // quantity on the mission reaches the limit, e.g. limit 100 with max 120 gives true. No limit
    // entry means never exhausted, and the mission must exist in PlayerMissions.
    string missionplanetkey = mData.getProp("planet_id") + "_" + resourceid; 
    if (GlobalData.MissionLimits.ContainsKey(missionplanetkey))
    {
      Dictionary<string, System.Object> mreqNode = (Dictionary<string, object>)GlobalData.MissionLimits[missionplanetkey];
      
      float minQty     = (float)mreqNode["quantity"]; 
      float curQty     = GlobalData.getResourceMaxQty(missionid, resourceid);
      if (curQty >= minQty)
      {
        return true;
      }
      else
      {
        return false;
      } 
    }
    else
    {
      return false;
    }
  }
  
  
  // --- per GAME function ----------------------- 
  public static void updatePlayerMissionCompletion(string missionid, string newval)
  {
    for (int ii=0; ii < GlobalData.PlayerMissions.Count; ii++)
    {
      MissionData missionData = GlobalData.PlayerMissions[ii];
      // Every mission with a matching id is updated, not only the first.
      if (missionid == missionData.getProp("mission_id").ToString())
      {
        missionData.setProp("completion", newval); 
      }
    }
  }
  
  // --- per GAME function ------------------------ 
  public static MissionData getMissionData(string mission_id)
  {
    for (int ii=0; ii < GlobalData.PlayerMissions.Count; ii++)
    {
      // Linear scan that returns the first match, or null when no mission has this id.
      if ((string)GlobalData.PlayerMissions[ii].getProp("mission_id") == mission_id)
      {
        return GlobalData.PlayerMissions[ii];
      }
    }    
    return null;
  }
  
  // 
  public static bool wasPlanetVisited(string planet_id)
  {
    for (int ii=0; ii < GlobalData.PlayerMissions.Count; ii++)
    {
      if ((string)GlobalData.PlayerMissions[ii].getProp("planet_id") == planet_id)
      {
        return true;
      }
    }
    return false;
  }
  // --- per GAME function ------------------------ 
  public static bool hasMissionTypeBeenCompleted(string planet_id)
  {
    // True when any player mission whose planet_id equals the argument has is_complete printing as
    // "1".
    for (int ii=0; ii < GlobalData.PlayerMissions.Count; ii++)
    {
      if ((string)GlobalData.PlayerMissions[ii].getProp("planet_id") == planet_id)
      {
        string cmplt = GlobalData.PlayerMissions[ii].getProp("is_complete").ToString();
        if (cmplt == "1")
        {
          return true;
        }
      }
    }
    return false;
  }
  // --------
  public static MissionData getMissionDataByPlanet(string planet_id)
  {
    for (int ii=0; ii < GlobalData.PlayerMissions.Count; ii++)
    {
      if ((string)GlobalData.PlayerMissions[ii].getProp("planet_id") == planet_id)
      {
        return GlobalData.PlayerMissions[ii];
      }
    }    
    return null;
  }
  // --- per GAME function --------------------------
  public static int getMissionOffset(string mission_id)
  {
    // Returns the index in PlayerMissions, or -1 when the id is absent.
    int nmissions = GlobalData.PlayerMissions.Count;
    int missionNdx = -1;
    for (int ii=0; ii < nmissions; ii++)
    {
      if ((string)GlobalData.PlayerMissions[ii].getProp("mission_id") == mission_id)
      {
        return ii;
      }
    }    
    return missionNdx;
  }
  
  // --------------
  public static float getResourceQty(string mission_id, string resource_id)
  {
    ResourceData rd = getResource(mission_id, resource_id);
    if (rd != null)
    {
      // quantity must be a boxed float, and a resource the mission lacks counts as 0.
      return (float)rd.getProp("quantity");
    }
    else
    {
      return 0f;
    }
  }
  public static float getResourceQtyTotal(string resource_id)
  {
    float val = 0f;
    // Sums the quantity of this resource across all missions.
    foreach (ResourceData pr in GlobalData.PlayerResources)
    {
      if ((string)pr.getProp("resource_definition_id") == resource_id)
      {
        val = val + (float)pr.getProp("quantity");
      }
      
    }
    
    return val;
  }
  // --------------
  public static float getResourceMaxQty(string mission_id, string resource_id)
  {
    ResourceData rd = getResource(mission_id, resource_id);
    if (rd != null)
    {
      return (float)rd.getProp("maxquantity");
    }
    else
    {
      return 0f;
    }
  }
  public static float getResourceMaxQtyTotal(string resource_id)
  {
    float val = 0f;
    foreach (ResourceData pr in GlobalData.PlayerResources)
    {
      if ((string)pr.getProp("resource_definition_id") == resource_id)
      {
        val = val + (float)pr.getProp("maxquantity");
      }
      
    }
    
    return val;
  }
  // --------------
  public static ResourceData getResource(string mission_id, string resource_id)
  {
    // List.Find returns the first resource matching both mission and definition id, or null when
    // none does.
    return GlobalData.PlayerResources.Find
      (delegate(ResourceData matchresource) {
      
      bool missiomatch = ((string)matchresource.getProp("mission_id") == mission_id);
      bool resoucematch = ((string)matchresource.getProp("resource_definition_id") == resource_id);
      return (missiomatch  &&  resoucematch);
    }
    );
  }
  public static ResourceData getResource(string resource_id)
  {
    return GlobalData.PlayerResources.Find
      (delegate(ResourceData matchresource) {
      
      // This overload matches on resource_instance_id rather than on mission and definition.
      bool resoucematch = ((string)matchresource.getProp("resource_instance_id") == resource_id);
      return resoucematch;
    }
    );
  }
  // ---  per GAME function ------------------------
  public static List<ResourceData> getPlayerMissionResources(string mission_id)
  {
    int nres = GlobalData.PlayerResources.Count;
    List<ResourceData> mresources = new List<ResourceData>();
    for (int ii=0; ii < nres; ii++)
    {
      // for each gresource, add to matched resource owned by player
      ResourceData pr = GlobalData.PlayerResources[ii];
      string resMissionId = (string)pr.getProp("mission_id");
      if (resMissionId == mission_id)
      {
        mresources.Add (pr);
      }
    }
    return mresources;
  }
  // --- per GAME function ------------------------
  // ---
  public static List<FactoryData> getMissionFactories(string mission_id)
  {
    // Factories with status "ghost" are left out, and a null PlayerFactories yields an empty list
    // rather than null.
    if (GlobalData.PlayerFactories == null)
    {
      return new List<FactoryData>();
    }

    int nfact = GlobalData.PlayerFactories.Count;
    List<FactoryData> mfacts = new List<FactoryData>();
    for (int ii=0; ii < nfact; ii++)
    {
      string factMissionId = (string)(GlobalData.PlayerFactories[ii].getProp("mission_id"));
      string stat = (string)(GlobalData.PlayerFactories[ii].getProp("status"));
      
      if ((factMissionId == mission_id)  &&  (stat != "ghost"))
      {
        mfacts.Add (GlobalData.PlayerFactories[ii]);
      }
    }
    return mfacts;
  }
  
  // ---
  public static FactoryData getMissionFactory(string mission_id, string factoryType)
  {
    if (GlobalData.PlayerFactories == null)
    {
      return null;
    }
    
    int nfact = GlobalData.PlayerFactories.Count;
    for (int ii=0; ii < nfact; ii++)
    {
      string factMissionId = (string)(GlobalData.PlayerFactories[ii].getProp("mission_id"));
      string ftype = (string)(GlobalData.PlayerFactories[ii].getProp("factory_type"));
      string stat = (string)(GlobalData.PlayerFactories[ii].getProp("status"));
      
      if ((factMissionId == mission_id)  &&  (ftype == factoryType)  &&  (stat != "ghost"))
      {
        return GlobalData.PlayerFactories[ii];
      }
    }
    return null;
  }
  
  // ---
  public static FactoryData getMissionFactoryByName(string mission_id, string factoryName)
  {
    if (GlobalData.PlayerFactories == null)
    {
      return null;
    }
    
    int nfact = GlobalData.PlayerFactories.Count;
    for (int ii=0; ii < nfact; ii++)
    {
      string factMissionId = (string)(GlobalData.PlayerFactories[ii].getProp("mission_id"));
      // Matches on the factory object's myName instead of its factory_type property.
      string ftype = GlobalData.PlayerFactories[ii].myName;
      string stat = (string)(GlobalData.PlayerFactories[ii].getProp("status"));
      
      if ((factMissionId == mission_id)  &&  (factoryName == ftype)  &&  (stat != "ghost"))
      {
        return GlobalData.PlayerFactories[ii];
      }
    }
    return null;
  }
  
  // --- per GAME function ------------------------------------
  public static FactoryData getFactory(string factory_id)
  {
    // Returns the first factory with this factory_id, or null.
    return GlobalData.PlayerFactories.Find(delegate(FactoryData ofact) { return (string)ofact.getProp("factory_id") == factory_id;});
  }
  //
  public static int getFactoryOffset(string factory_id)
  {
    for (int ii=0; ii < GlobalData.PlayerFactories.Count; ii++)
    {
      // The as cast yields null for a non-string factory_id, which never equals a non-null
      // argument.
      if (factory_id == GlobalData.PlayerFactories[ii].getProp("factory_id") as string)
      {
        return ii;
      }
    }
    return -1;
  }
  // -----------------------------------------------------------  
  // ------------------------------------------------------------
  // --- per GAME function -------------------------
  public static void setFactoryDefsForPlanet(string planetid)
  {
    // Replaces FactoryDefs wholesale with the definitions whose planet_id matches;
    // MasterFactoryDefs must already be loaded.
    FactoryDefs = new Dictionary<string, System.Object>();
    foreach(KeyValuePair<string, System.Object> entry in GlobalData.MasterFactoryDefs)
    {
      Dictionary<string, object> fdefn = (Dictionary<string, System.Object>)entry.Value;
      
      if ((string)fdefn["planet_id"] == planetid)
      {
        FactoryDefs.Add(entry.Key, fdefn);
      }
    }
  }
  // -------------------------------------
  public static Dictionary<string, System.Object> getFactoryDefsForPlanet(string planetid)
  {
    // Same filter as setFactoryDefsForPlanet, but returns a new dictionary and leaves FactoryDefs
    // untouched.
    Dictionary<string, System.Object> fdefs = new Dictionary<string, System.Object>();
    foreach(KeyValuePair<string, System.Object> entry in GlobalData.MasterFactoryDefs)
    {
      Dictionary<string, object> fdefn = (Dictionary<string, System.Object>)entry.Value;
      if ((string)fdefn["planet_id"] == planetid)
      {
        fdefs.Add(entry.Key, fdefn);
      }
    }
    return fdefs;
  }
  //
  public static Dictionary<string, System.Object> getFactoryDef(string fdef_id)
  {
    // An unknown id returns an empty dictionary, so callers that index required keys throw
    // KeyNotFoundException. A null table returns null and installs an empty table, so later calls
    // get empty dictionaries instead.
    if (GlobalData.MasterFactoryDefs != null)
    {
      if (GlobalData.MasterFactoryDefs.ContainsKey(fdef_id))
      {
        return (Dictionary<string, object>)GlobalData.MasterFactoryDefs[fdef_id];
      }
      else
      {
        GlobalData.debugIt("[getFactoryDef] Definition not found for id[" + fdef_id + "]");
        return new Dictionary<string, System.Object>();
      }
    }
    else
    {
      GlobalData.debugIt("[getFactoryDef] FactoryDefs is null!");
      MasterFactoryDefs = new Dictionary<string, System.Object>();
      return null;
    }
  }


  // ---------------------------------------
  public static string getFactoryDefIDByPlanetFactName(string planet_id, string factory_name)
  {
    // Returns an empty string when no definition matches; the lookup table must already be
    // assigned.
    string lookupname = planet_id + "_" + factory_name;
    if (GlobalData.MasterFactoryDefsByPlanetFactoryName.ContainsKey(lookupname))
    {
      return GlobalData.MasterFactoryDefsByPlanetFactoryName[lookupname];
    }
    return string.Empty;
  }
  //
  public static void setFactoryDefs(Dictionary<string, System.Object> data)
  {
    GlobalData.FactoryDefs = data;
  }
  //
  public static Dictionary<string, System.Object> getResourceDef(string redef_id)
  {
    // Unlike the factory, award, badge and planet lookups, an unknown id returns null here, and
    // CanBuildFactory's message branch depends on that.
    if (GlobalData.ResourceDefs != null)
    {
      if (GlobalData.ResourceDefs.ContainsKey(redef_id))
      {
        return (Dictionary<string, object>)GlobalData.ResourceDefs[redef_id];
      }
      else
      {
        return null;
      }
    }
    else
    {
      GlobalData.ResourceDefs = new Dictionary<string, System.Object>();
      return null;
    }
  }
  // --- per GAME function ------------------------
  public static void setResourceDefs(Dictionary<string, System.Object> data)
  {
    GlobalData.ResourceDefs = data;
  }
  
  
  
  //
  public static Dictionary<string, System.Object> getAwardDef(string awdef_id)
  {
    // Same contract as getFactoryDef: an empty dictionary for an unknown id, null once when the
    // table is missing. getBadgeDef and getPlanetDef follow it as well.
    if (GlobalData.AwardDefs != null)
    {
      if (GlobalData.AwardDefs.ContainsKey(awdef_id))
      {
        return (Dictionary<string, object>)GlobalData.AwardDefs[awdef_id];
      }
      else
      {
        GlobalData.debugIt("[getAwardDef] Definition not found for id[" + awdef_id + "]");
        return new Dictionary<string, System.Object>();
      }
    }
    else
    {
      GlobalData.AwardDefs = new Dictionary<string, System.Object>();
      return null;
    }
  }
  public static void setAwardDefs(Dictionary<string, System.Object> data)
  {
    GlobalData.AwardDefs = data;
  }
  
  //
  public static Dictionary<string, System.Object> getBadgeDef(string badef_id)
  {
    if (GlobalData.BadgeDefs != null)
    {
      if (GlobalData.BadgeDefs.ContainsKey(badef_id))
      {
        return (Dictionary<string, object>)GlobalData.BadgeDefs[badef_id];
      }
      else
      {
        GlobalData.debugIt("[getBadgeDef] Definition not found for id[" + badef_id + "]");
        return new Dictionary<string, System.Object>();
      }
    }
    else
    {
      GlobalData.BadgeDefs = new Dictionary<string, System.Object>();
      return null;
    }
  }
  public static void setBadgeDefs(Dictionary<string, System.Object> data)
  {
    GlobalData.BadgeDefs = data;
  }
  
  
  public static Dictionary<string, System.Object> getPlanetDef(string pdef_id)
  {
    if (GlobalData.PlanetDefs != null)
    {
      if (GlobalData.PlanetDefs.ContainsKey(pdef_id))
      {
        return (Dictionary<string, object>)GlobalData.PlanetDefs[pdef_id];
      }
      else
      {
        GlobalData.debugIt("[getPlanetDef] Definition not found for id[" + pdef_id + "]");
        return new Dictionary<string, System.Object>();
      }
    }
    else
    {
      GlobalData.PlanetDefs = new Dictionary<string, System.Object>();
      return null;
    }
  }
  public static void setPlanetDefs(Dictionary<string, System.Object> data)
  {
    GlobalData.PlanetDefs = data;
  }
  // ----------------- GAME HELP LOOKUP ------------------------
  public static Dictionary<string, System.Object> getGameHelp(string help_id)
  {
    // Returns null both for an unknown id and when the table was missing; in the second case an
    // empty table is installed.
    if (GlobalData.GameHelp != null)
    {
      if (GlobalData.GameHelp.ContainsKey(help_id))
      {
        return (Dictionary<string, object>)GlobalData.GameHelp[help_id];
      }
      else
      {
        GlobalData.debugIt("[GameHelp] Definition not found for id[" + help_id + "]");
      }
    }
    else
    {
      GlobalData.GameHelp = new Dictionary<string, System.Object>();
    }
    return null;
  }
  // --
  public static List<string> getGameHelpByEvent(string eventKey)
  {
    if (GlobalData.GameHelpByEventID != null)
    {
      if (GlobalData.GameHelpByEventID != null)
      {
        if (GlobalData.GameHelpByEventID.ContainsKey(eventKey))
        {
          return (List<string>)GlobalData.GameHelpByEventID[eventKey];
        }
      }
    }
    return null;
  }
  //
  public static List<string> getGameHelpByScreen(string screenKey)
  {
    // Needs both GameHelp and GameHelpByScreen to be assigned; otherwise it returns null.
    if (GlobalData.GameHelp != null)
    {
      if (GlobalData.GameHelpByScreen != null)
      {
        if (GlobalData.GameHelpByScreen.ContainsKey(screenKey))
        {
          return (List<string>)GlobalData.GameHelpByScreen[screenKey];
        }
      }
    }
    return null;
  }
  // ----------------------
  
  // --- per GAME function ------------------
  public static Dictionary<string, System.Object> getTechDef(string tech_id)
  {
    // An id starting with TECH is looked up by the part after its first underscore, so TECH_12
    // looks up 12 while a bare 12 is used as is.
    if (GlobalData.MasterTechDefs != null)
    {
      string lookupkey = tech_id;
      if (tech_id.StartsWith("TECH"))
      {
        string[] techParts = tech_id.Split('_');
        if (techParts.Length > 1)
        {
          lookupkey = techParts[1];
        }
      }
      
      if (GlobalData.MasterTechDefs.ContainsKey(lookupkey))
      {
        return (Dictionary<string, object>)GlobalData.MasterTechDefs[lookupkey];
      }
      else
      {
        GlobalData.debugIt("[MasterTechDefs] Definition not found for id[" + lookupkey + "]");
        
      }
      
    }
    return null;
  }
  //
  public static Dictionary<string, System.Object> getTechDef(int tech_id)
  {
    // The int overload formats the id and uses the string lookup, so 12 and "12" find the same
    // node.
    return getTechDef(tech_id.ToString());
  }
  //
  public static string getTechDefName(string tech_id)
  {
    Dictionary<string, System.Object> tDef = GlobalData.getTechDef(tech_id);
    if  (tDef != null)
    {
      if (tDef.ContainsKey("name"))
      {
        return (string)tDef["name"];
      }
      return string.Empty;
    }
    return string.Empty;
  }
  //
  public static string getTechDefName(int tech_id)
  {
    return getTechDefName(tech_id.ToString());
  }
  
  // ----------------------------------------------------------
  // Callback framework
  // ----------------------------------------------------------
  public static string newCallbackKey()
  {
    // The counter is incremented before use, so the first key is ckey_1. Dictionary.Add throws if
    // that key is already present.
    nCallBackCounter++;
    string ckey = "ckey_" + nCallBackCounter;
    callBackData.Add(ckey, null);
    return ckey;
  }
  // --------------------------------------------------------
  public static bool addEvent(string eType, System.Object eTarget, bool needsAttention, string description)
  {
    // Records an event once per e_keystring. Events with a history key are also appended to the
    // persisted "ehist". Returns false when the event was already present, or when an NG or GC
    // event names an unknown goal.
    // figure out if this event can happen once only
    // verify need to add to event stack:
    string h_keystring = string.Empty;
    // e_keystring is the dedup key compared against WorldEventStack. h_keystring is the
    // time-stamped form appended to ehist, whose replay in setupFromPlayerData rebuilds the same
    // e_keystring.
    string e_keystring = string.Empty;
    // Only GC sets this, from the goal's exp, so the other event types add nothing to
    // total_points.
    int addToScore     = 0;
    switch (eType)
    {
    // SERVPROBLEM, GUIReady and WELCOME leave both keys empty, so they are never persisted and all
    // share the empty key in the history check below.
    case "SERVPROBLEM":
      if (_GameMaster != null)
      {
        _GameMaster.ShowCriticalError(description);
      }
      break;
    case "GUIReady":
      // don't need to track it
      break;
    case "WELCOME":
      // accumulated_time is parsed as whole seconds and formatted by TimeDisplay.
      if (newUserWithLocalAnonData)
      {
        description = "<size=16>Welcome </size>\n<color=#67B9FF><size=26>" + player_name + "</size></color>\n";
        description = description + "Thanks for Registering!\n";
        if (PlayerInfo.ContainsKey("total_points"))
          description = description + "Points\n<color=#ffff88><size=26>" + PlayerInfo["total_points"].ToString() + "\n\n</size></color>";
        if (PlayerInfo.ContainsKey("accumulated_time"))
          description = description + "Accumulated Time\n<color=#ffff88><size=26>" + GlobalData.TimeDisplay(int.Parse(PlayerInfo["accumulated_time"].ToString())) + "</size></color>\n";
      }
      else
      {
        description = "<size=16>Welcome Back</size>\n<color=#67B9FF><size=26>" + player_name + "</size></color>\n";
        description = description + "\n";
        if (PlayerInfo.ContainsKey("total_points"))
          description = description + "Points\n<color=#ffff88><size=26>" + PlayerInfo["total_points"].ToString() + "\n\n</size></color>";
        if (PlayerInfo.ContainsKey("accumulated_time"))
          description = description + "Accumulated Time\n<color=#ffff88><size=26>" + GlobalData.TimeDisplay(int.Parse(PlayerInfo["accumulated_time"].ToString())) + "</size></color>\n";
      }
      break;
    case "NG":
      // eTarget must be a Dictionary holding goal_id, w_time and mission_id. An unknown goal
      // returns false before anything is recorded.
      string goalid = (string)(((Dictionary<string,object>)eTarget)["goal_id"]);
      Dictionary<string, System.Object> goalData = null;
      if (Goals.ContainsKey(goalid))
      {
        goalData = (Dictionary<string, object>)Goals[goalid];
      }
      string goal_title = String.Empty;
      if (goalData != null)
      {
        goal_title = (string)goalData["goal_title"];
        description = "<size=24>New Goal: " + goal_title + "</size>";
        h_keystring = "NG_";
        // E.g. w_time 12, mission m1 and goal g3 give h_keystring NG_12_m1_g3_ and e_keystring
        // NG_g3_m1.
        h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["w_time"] + "_";
        h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["mission_id"] + "_";
        h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["goal_id"] + "_";
        e_keystring = "NG_" + ((Dictionary<string,object>)eTarget)["goal_id"] + "_" + ((Dictionary<string,object>)eTarget)["mission_id"];
      }
      else
      {
        return false;
      }
      
      break;
      
    case "GC":
      goalid = (string)(((Dictionary<string,object>)eTarget)["goal_id"]);
      Dictionary<string, System.Object> eventdata = (Dictionary<string, object>)eTarget;
      if ((eventdata != null) && (((Dictionary<string,object>)eTarget).ContainsKey("image")))
      {
      }
      
      
      if (Goals.ContainsKey(goalid))
      {
        goalData = (Dictionary<string, object>)Goals[goalid];
        goal_title = string.Empty;
        if (goalData != null)
        {
          goal_title = (string)goalData["goal_title"];
        }
        
        // With a mission_id, the description also names the mission and its planet; that mission
        // and its planet definition must exist.
        if (((Dictionary<string,object>)eTarget).ContainsKey("mission_id"))
        {
          string mission_id = (string)(((Dictionary<string,object>)eTarget)["mission_id"]);
          MissionData mData = getMissionData(mission_id);
          string planet_id = (string)mData.getProp("planet_id");
          string mission_name = (string)mData.getProp("name");
          description = "<size=16>Mission</size>\n<size=22><color=#67B9FF>" + mission_name + "</color></size> : ";
          description = description + "<size=22><color=#67B9FF>" + (string)getPlanetDef(planet_id)["name"] + "</color></size>\n";
          description = description + "<size=16>Goal achieved</size>\n<size=26><color=#67B9FF>" + goal_title + "</color></size>\n";
          description = description + "<size=16><color=#67B9FF>" + (string)goalData["goal_summary"] + "</color></size>";
        }
        else
        {
          description = "<size=16>Goal achived</size>\n<size=26><color=#67B9FF>" + goal_title + "</color></size>";
          
        }
        h_keystring = "GC_";
        h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["w_time"] + "_";
        h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["mission_id"] + "_";
        h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["goal_id"] + "_";
        // E.g. res_qty 5 completes GC_40_m1_g3_5. The h_keystring reads mission_id and res_qty
        // from eTarget on both branches.
        h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["res_qty"];
        e_keystring = "GC_" + ((Dictionary<string,object>)eTarget)["goal_id"] + "_" + ((Dictionary<string,object>)eTarget)["mission_id"];
        // exp must be a boxed int. It reaches total_points only when this GC key is new.
        addToScore  = (int)goalData["exp"];
      }
      else
      {
        return false;
      }
      
      break;
      
    case "MC":
      // The mission must be in PlayerMissions; the keys are MC_<w_time>_<mission> and
      // MC_<mission>.
      MissionData missiondef = getMissionData((string)(((Dictionary<string,object>)eTarget)["mission_id"]));
      string planet_id1 = (string)missiondef.getProp("planet_id");
      description = "<size=24>Mission Completed.</size>\n\n<size=36><color=#67B9FF>" + missiondef.getProp("name") + "</color></size>\n";
      description = description + "<size=24>" + (string)getPlanetDef(planet_id1)["name"] + "</size>";
      h_keystring = "MC_";
      h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["w_time"] + "_";
      h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["mission_id"];
      e_keystring = "MC_" + ((Dictionary<string,object>)eTarget)["mission_id"];
      break;
      
    case "FT":
      h_keystring = "FT_";
      h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["w_time"] + "_";
      h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["type"] + "_";
      h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["name"];
      e_keystring = "FT_" + ((Dictionary<string,object>)eTarget)["type"] + "_" + ((Dictionary<string,object>)eTarget)["name"];
      break;
      
    case "R":
      h_keystring = "R_";
      h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["w_time"] + "_";
      h_keystring = h_keystring + ((Dictionary<string,object>)eTarget)["tech_id"] + "_";
      e_keystring = "R_" + ((Dictionary<string,object>)eTarget)["tech_id"];
      break;

    default:
      // Other types are keyed by type, target ToString and description together. An identical
      // repeat returns false; one with a different description is recorded. They are never
      // persisted.
      e_keystring = eType + "_" + eTarget.ToString() + "_" + description;
      break;
      
    }
    // This check happens before anything is written, so the history entry, log row, score, batch
    // update and stack insert occur only the first time a key is seen.
    bool e_notinhist = (isEventInHistory(e_keystring) == false);
    bool mustBatchChange = false;
    if (h_keystring != string.Empty)
    {
      if (e_notinhist)
      {
        // The ehist entry is written before the stack insert below. Both are guarded by the same
        // check, which keeps the saved history and the live stack in step.
        addToEventHistory(h_keystring);
        if (eType == "GC")
        {
          if (((Dictionary<string,object>)eTarget).ContainsKey("mission_id"))
          {
            string mission_id1 = (string)(((Dictionary<string,object>)eTarget)["mission_id"]);
            MissionData mData = getMissionData(mission_id1);
            string planet_id = (string)mData.getProp("planet_id");
            string mission_name = (string)mData.getProp("name");
            string goalid1 = (string)(((Dictionary<string,object>)eTarget)["goal_id"]);
            Dictionary<string, System.Object> goalData1 = null;
            if (Goals.ContainsKey(goalid1))
            {
              goalData1 = (Dictionary<string, object>)Goals[goalid1];
            }
            string goal_title1 = String.Empty;
            if (goalData1 != null)
            {
              goal_title1 = (string)goalData1["goal_title"];
            }
            string work = String.Empty;
            work  += GlobalData.WorldTime;
            work += "|" + mission_name;
            work += "|Goal:" + goal_title1;
            work += "|complete";
            work += "|";
            work += "|";
            work += "|";
            work += "|";
            work += "|";
            work += "|";
            work += "|";
            work += "|";
            work += "|";
            work += "|";
            work += "|";
            work += "|";
            
            GlobalData.logFactory(work);
          }
          // GC and MC are the only types that force DataBaseHandler to push a batch update after
          // recording.
          mustBatchChange = true;
        }
        else if (eType == "MC")
        {
          MissionData misso = getMissionData((string)(((Dictionary<string,object>)eTarget)["mission_id"]));
          string msg1 = String.Empty;
          msg1  += GlobalData.WorldTime;
          msg1 += "|" + misso.getProp("name");
          msg1 += "|";
          msg1 += "|complete";
          msg1 += "|";
          msg1 += "|";
          msg1 += "|";
          msg1 += "|";
          msg1 += "|";
          msg1 += "|";
          msg1 += "|";
          msg1 += "|";
          msg1 += "|";
          msg1 += "|";
          msg1 += "|";
          msg1 += "|";
          GlobalData.logFactory(msg1);
          mustBatchChange = true;
          
        }
        // The score changes only when PlayerInfo already holds total_points; for example a GC
        // whose goal has exp 50 turns 120 into 170.
        if (PlayerInfo.ContainsKey("total_points"))
        {
          int newscore = int.Parse(PlayerInfo["total_points"].ToString()) + addToScore;
          PlayerInfo["total_points"] = newscore;
        }
      }
    }
    
    if (e_notinhist)
    {
      EventData ev = new EventData(eType, eTarget, needsAttention, description, e_keystring);
      WorldEventStack.Add(ev);
      // The event is shown only when it is flagged for attention and a GameMaster is assigned.
      if (needsAttention)
      {
        if (GlobalData._GameMaster != null)
        {
          _GameMaster.ShowEvent();
        }
      }
    }
    
    if (mustBatchChange)
    {
      GlobalData.debugIt("[GlobalData.addEvent] FORCING BATCH UPDATE");
      // DataBaseHandler must be set here, because the GC and MC paths call it without a check.
      GlobalData.DataBaseHandler.forceBatchUpdate();
    }
    
    // True means the event was newly recorded; false means its key was already in WorldEventStack.
    return e_notinhist;
  }
  
  // ---
  public static bool isEventInHistory(string histkey)
  {
    // A linear scan that includes dismissed events, so dismissing an event does not let the same
    // key fire again.
    int nevents = WorldEventStack.Count;
    for (int ii=0; ii< nevents; ii++)
    {
      EventData curev = WorldEventStack[ii];
      if (curev.eventKey == histkey)
      {
        return true;
      }
      
    }
    
    return false;
  }
  
  // ----
  public static Dictionary<string, System.Object> findGameHelpForEvent(string e_keystring)
  {
    Dictionary<string, System.Object> gameHelpObj = null;
    // Only the first help id mapped to the event key is considered. When H_<id> is absent and
    // prerequisites pass, the help is recorded in the stack and in ehist, then shown through
    // _GameMaster, which must be set. The help dictionary is returned even when prerequisites
    // fail; the result is null when the help was already shown or nothing is mapped.
    List<string> helpIDList = getGameHelpByEvent(e_keystring);
    if (helpIDList != null)
    {
      string helpID = helpIDList[0];
      string h_keystring = "H_" + helpID;
      bool help_notinhist = (isEventInHistory(h_keystring) == false);
      if (help_notinhist)
      {
        gameHelpObj = getGameHelp(helpID);
        if (areHelpPrereqsMet(gameHelpObj))
        {
          Dictionary<string, System.Object> helpValues = new Dictionary<string, System.Object>();
          helpValues["w_time"] = WorldTime;
          helpValues["type"] = helpID;
          string keybuild = "H_" + helpID;
          EventData ev = new EventData("H", helpValues, false, String.Empty, keybuild);
          WorldEventStack.Add(ev);
          
          addToEventHistory("H_" + WorldTime  + "_" + helpID);
          
          _GameMaster.ShowHelp(gameHelpObj);
        }
      }
    }
    return gameHelpObj;
  }
  
  //
  public static List<EventData> getFactoryEvents(FactoryData eTarget)
  {
    List<EventData> efacts = new List<EventData>();
    
    for (int ii=0; ii< WorldEventStack.Count; ii++)
    {
      
      // Matches events whose object's ToString yields FactoryData, and compares their myFactoryDef
      // with eTarget's using ==.
      if (WorldEventStack[ii].eventObject.ToString() == "FactoryData")
      {
        if (((FactoryData)WorldEventStack[ii].eventObject).myFactoryDef == eTarget.myFactoryDef)
        {
          efacts.Add(WorldEventStack[ii]);
        }
        
      }
      
    }
    return efacts;
  }
  
  //
  public static bool areHelpPrereqsMet(Dictionary<string, System.Object> helpObj)
  {
    // Passes when every prereqlist key is in WorldEventStack and no unlesslist key is. E.g.
    // prereqlist [GC_g3_m1] with unlesslist [H_tip] passes after that goal completes and until the
    // tip has been shown. Both lists must be stored as string[], and absent or empty lists impose
    // nothing.
    bool havePrereqs = true;
    bool passUnless  = true;
    bool haveprereqlist = false;
    bool haveunlesslist = false;
    if (helpObj.ContainsKey("help_id"))
    {
    }
    if (helpObj.ContainsKey("prereqlist"))
    {
      string[] prereqlist = (string[])helpObj["prereqlist"];
      int nprereq = prereqlist.Length;
      if (nprereq > 0)
      {
        haveprereqlist = true;
      }
      for (int ii=0; ii < nprereq; ii++) 
      {
        bool onefound = false;
        for (int jj=0; jj < WorldEventStack.Count; jj++)
        {
          EventData ed = WorldEventStack[jj];
          if (ed.eventKey == prereqlist[ii])
          {
            onefound = true;
            break;
          }
        }
        if (!(onefound))
        {
          havePrereqs = false;
        }
      }
    }
    // if held up by prereqs, why bother with an unless list?
    if (helpObj.ContainsKey("unlesslist") && havePrereqs)
    {
      string[] unlesslist = (string[])helpObj["unlesslist"];
      int nunless = unlesslist.Length;
      if (nunless > 0)
      {
        haveunlesslist = true;
      }
      for (int ii=0; ii < nunless; ii++) 
      {
        bool hadNot = true;
        for (int jj=0; jj < WorldEventStack.Count; jj++)
        {
          EventData ed = WorldEventStack[jj];
          if (ed.eventKey == unlesslist[ii])
          {
            hadNot = false;
            break;
          }
        }
        if (hadNot == false)
        {
          passUnless = false;
        }
      }
    }
    if ((havePrereqs) && (passUnless))
    {
      return true;
    }
    return false;
  }
  // Quick little function to return all active events
  // @return - an array of active events
  // -----------------------------------------
  public static List<EventData> getGlobalEvents(bool justActive)
  {
    // Dismissed events are always skipped; justActive further keeps only those whose active flag
    // is true.
    List<EventData> eventList = new List<EventData>();
    for (int x=0; x<WorldEventStack.Count; x++)
    {
      if (WorldEventStack[x].dismissed == false)
      {
        if (justActive)
        {
          if (WorldEventStack[x].active)
          {
            eventList.Add(WorldEventStack[x]);
          }
        }
        else
        {
          eventList.Add(WorldEventStack[x]);
        }
      }
    }
    return eventList;
  }

  // -----------------------------------------
  public static List<EventData> getGlobalEvents_needAttention(bool justActive)
  {
    List<EventData> eventList = new List<EventData>();
    for (int x=0; x<WorldEventStack.Count; x++)
    {
      // Same filter as getGlobalEvents, limited to events flagged needsAttention.
      if ((WorldEventStack[x].dismissed == false) && (WorldEventStack[x].needsAttention == true))
      {
        
        if (justActive)
        {
          if (WorldEventStack[x].active)
          {
            eventList.Add(WorldEventStack[x]);
          }
        }
        else
        {
          eventList.Add(WorldEventStack[x]);
        }
      }
    }
    return eventList;
  }

  // These are all just for custom events
  // ------------
  public static void checkForDismissHelp(string eventKey)
  {
    // For a GC key GC_<goal>_<mission>, this looks up help mapped to DGI_<goal> and shows each
    // entry not yet shown. It records H events and ehist entries as findGameHelpForEvent does, but
    // with no prerequisite check. Other prefixes do nothing, and a GC key needs a second field.
    string[] keys = eventKey.Split('_');
    if (keys.Length > 0)
    {
      switch (keys[0])
      {
      case "GC":
        string event_specefic_key1 = string.Empty;
        event_specefic_key1 = "DGI_" + keys[1];
        List<string> helpIDListGC = getGameHelpByEvent(event_specefic_key1);
        if (helpIDListGC != null)
        {
          int nh = helpIDListGC.Count;
          for (int ii=0; ii < nh; ii++)
          {
            string helpID = helpIDListGC[ii];
            Dictionary<string, System.Object> gameHelpObj = getGameHelp(helpID);
            Dictionary<string, System.Object> helpValues = new Dictionary<string, System.Object>();
            helpValues["w_time"] = WorldTime;
            helpValues["type"] = helpID;
            string keybuild = "H_" + helpID;
            if (!(isEventInHistory(keybuild)))
            {
              EventData ev = new EventData("H", helpValues, false, String.Empty, keybuild);
              WorldEventStack.Add(ev);
              
              addToEventHistory("H_" + WorldTime  + "_" + helpID);
              
              _GameMaster.ShowHelp(gameHelpObj);
            }
          }
        }
        break;
      default:
        break;
        
      }
    }
  }
  
  
  // --------------------------------
  public static string GenerateMissionName(MissionData misso)
  {
    // The name is built as <year><letter> <name>, e.g. "2028C <name>". The year and letter come
    // from the arrival day, and the name is picked from NameChoices by a number derived from the
    // mission id.
    int arrDate = int.Parse(misso.getProp("arrival").ToString());
    int arrYear = (arrDate / 365);
    // arrRem is the 1-based day within the year. Arrival 400 gives arrYear 1 and arrRem 1 + 35 =
    // 36.
    int arrRem  = 1 + (arrDate - (arrYear * 365));
    string[] monthsOfYear = {"A","B","C","D","E","F","G","H","J","K","L","M",
                             "N","O","P","Q","R","S","T","U","V","W","X","Y"}; // I skipped
    string moy = "A";
    int dlen = DateRanges.Length;
    // Day 36 falls in the third pair (32..46), so monthIndex is 2 and the letter is C. A day
    // outside every pair keeps the default A.
    for (int ii=0; ii<dlen; ii+=2)
    {
      int start = DateRanges[ii];
      int end   = DateRanges[ii+1];
      if ((start <= arrRem)  &&  (arrRem <= end))
      {
        int monthIndex = (ii / 2);
        moy = monthsOfYear[monthIndex];
        break;
      }
    }
    
    string mid = (string)misso.getProp("mission_id");
    string[] alphad   = {"0","1","2","3","4","5","6","7","8","9","A","B","C","D","E","F"};
    int nAlpha = alphad.Length;
    int numid = 0;
    int midl = mid.Length;
    // Each hex digit is worth its position in alphad plus one, and every other character is worth
    // 0; each value is weighted by its index, so the first character never counts. "1A" gives 0*2
    // + 1*11 = 11, and "abc" gives 0 + 12 + 2*13 = 38.
    for (int ii=0; ii< midl; ii++)
    {
      string idChar = mid.Substring(ii,1).ToUpper();
      int computeid = 0; // assign value based on alpha definition
      for (int jj=0; jj<nAlpha; jj++)
      {
        if (alphad[jj] == idChar)
        {
          computeid = jj+1;
          break;
        }
      }
      numid = numid + (ii * computeid);
    }
    
    // here we have a pseudo-random-ish id based on mission id
    //   numid is the "offset" from the NameChoices list
    // now I need to divide the idnumber by the range of NameChoices
    int namesz = NameChoices.Length;
    // Together with the next line this computes numid modulo the list length, so 11 stays 11 and a
    // numid equal to the length maps to index 0.
    int wrapCount = (numid / namesz);
    int nameIndex = numid - (wrapCount * namesz);
    string name = NameChoices[nameIndex];
    
    // now we need to check if any others in the existing GlobalData Mission array ends with this name:
    bool okname = false;
    string sname = name.ToUpper();
    // test for collision
    int loops = 0;
    // A collision is another mission, with a different mission_id, whose uppercased name ends with
    // the uppercased candidate. The first retry is nameIndex + 11, and later retries step by one,
    // jumping to index 0 once past the end.
    int nextChoice = nameIndex + 10;
    while (okname == false)
    {
      int nmiss = GlobalData.PlayerMissions.Count;
      okname=true;
      for (int ii=0; ii < nmiss; ii++)
      {
        MissionData cm = GlobalData.PlayerMissions[ii];
        if (mid != (string)cm.getProp("mission_id"))
        {
          string blockname = ((string)cm.getProp("name")).ToUpper();
          if (blockname.EndsWith(sname))
          {
            okname = false;
          }
        }
      }
      if (!okname)
      {
        loops++;
        // After NameChoices.Length failed checks, the last candidate is accepted even if it still
        // collides.
        if (loops >= namesz)
        {
          okname = true; // exiting
        }
        else
        {
          nextChoice++;
          if (nextChoice >= namesz)
          {
            nextChoice = 0;
          }
          name = NameChoices[nextChoice];
          sname = name.ToUpper();
        }
      }
    }
    // A planet_id starting with Tutorial always yields the name Tutorial, whatever the collision
    // loop chose.
    if (misso.getProp("planet_id").ToString().StartsWith("Tutorial"))
    {
      name = "Tutorial";
    }
    // Arrival 400 with numid 11 gives 2028C followed by NameChoices[11].
    string future = (arrYear + 2027).ToString() + moy + " " + name;
    
    return future;
  }
  //
  public static string TestGenerateMissionName(MissionData misso)
  {
    // Same year, letter and name selection as GenerateMissionName, without the collision loop or
    // the Tutorial override. It appends the intermediate numbers, e.g.
    // |nameoffset:11|ldiv:0|nleftover:11.
    int arrDate = int.Parse(misso.getProp("arrival").ToString());
    
    int arrYear = (arrDate / 365);
    int arrRem  = 1 + (arrDate - (arrYear * 365));
    
    string[] monthsOfYear = {"A","B","C","D","E","F","G","H","J","K","L","M",
                             "N","O","P","Q","R","S","T","U","V","W","X","Y"}; // I skipped
    string moy = "A";
    
    int dlen = DateRanges.Length;
    for (int ii=0; ii<dlen; ii+=2)
    {
      int start = DateRanges[ii];
      int end   = DateRanges[ii+1];
      if ((start <= arrRem)  &&  (arrRem <= end))
      {
        int monthIndex = (ii / 2);
        moy = monthsOfYear[monthIndex];
        break;
      }
    }
    
    // --------------
    string mid = (string)misso.getProp("mission_id");
    string[] alphad   = {"0","1","2","3","4","5","6","7","8","9","A","B","C","D","E","F"};
    int nAlpha = alphad.Length;
    int numid = 0;
    int midl = mid.Length;
    for (int ii=0; ii< midl; ii++)
    {
      string idChar = mid.Substring(ii,1).ToUpper();
      int computeid = 0; // assign value based on alpha definition
      for (int jj=0; jj<nAlpha; jj++)
      {
        if (alphad[jj] == idChar)
        {
          computeid = jj+1;
          break;
        }
      }
      numid = numid + (ii * computeid);
    }
    // here we have a pseudo-random-ish id based on mission id
    //   numid is the "offset" from the NameChoices list
    // now I need to divide the idnumber by the range of NameChoices
    int namesz = NameChoices.Length;
    int wrapCount = (numid / namesz);
    int nameIndex = numid - (wrapCount * namesz);
    string name = NameChoices[nameIndex];
    
    string future = (arrYear + 2027).ToString() + moy + " " + name;
    
    string mstring = future+ "|nameoffset:"+ numid +"|ldiv:" +wrapCount + "|nleftover:" + nameIndex;
    return mstring;
  }
  
  // ------ steps to building on the landed planet view
  public static void planetLandingComplete()
  {
    // A build landing needs no further step. An upgrade stamps the selected factory with
    // DataBaseHandler.strLastGameInstanceId under both game_instance and game_instance_id before
    // calling Upgrade, then saves all factories.
    switch (WhyVisitPlanet)
    {
      
    case "build":
      break;
      
    case "upgrade":
      PlayerFactories[nSelectedFactory].setProp("game_instance"   , GlobalData.DataBaseHandler.strLastGameInstanceId);
      PlayerFactories[nSelectedFactory].setProp("game_instance_id", GlobalData.DataBaseHandler.strLastGameInstanceId);
      
      PlayerFactories[nSelectedFactory].Upgrade();
      GlobalData.DataBaseHandler.savePlayerFactories();
      break;
      
    }
  }
  
  // --
  public static void planetLandingCancel()
  {
    switch (WhyVisitPlanet)
    {
      
    case "build":
      // A cancelled build drops the PlayerFactories entry at nSelectedFactory, resets the
      // selection to -1 and saves the shortened list; nSelectedFactory must be a valid index.
      PlayerFactories.RemoveAt(nSelectedFactory);
      nSelectedFactory = -1;
      GlobalData.DataBaseHandler.savePlayerFactories();
      break;
      
    case "upgrade":
      break;
      
    }
  }
  
  // --------------- per GAME function ------------------------ 
  public static float getSurplusMin(string resType)
  {
    // Resource types with no market minimum get 0.
    if (MarketMinimums.ContainsKey(resType))
    {
      return MarketMinimums[resType];
    }
    return 0f;
  }
  // ------------
  public static string createDate(int offset)
  {
    // Offset 400 gives "2024 day 35" and offset 0 gives "2023 day 0"; days count from 0 within
    // each 365-day year.
    int year = 2023 + ((offset) / 365);
    return ""+year+" day "+((offset)%365);
  }
  // ----------
  public static int convert64to32int(long int64)
  {
    // Values beyond the int range are clamped instead of thrown, e.g. 5,000,000,000 becomes
    // int.MaxValue.
    int val = 0;
    try 
    {
      val = Convert.ToInt32(int64);
    }
    catch(OverflowException)
    {
      if(int64 < 0)
      {
        val = int.MinValue;
      }
      else
      {
        val = int.MaxValue;
      }
    }
    return val;
  }

  // ------------

  public static string FormatNumberSTD(int inval)
  {
    // used for Deliver, Extract, Surplus or not diff2
    string outstring = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N1}", inval);

    // N1 always ends in one decimal digit, and a trailing 0 is cut along with the point: 1234
    // becomes "1,234.0", then "1,234". For an int the digit is always 0, so the result never has a
    // decimal part.
    int slen 		= outstring.Length;
    string interm 	= outstring.Substring(slen-1);
    if (interm == "0")
    {
      return outstring.Substring(0,(slen-2));
    }
    return outstring;
  }
  // -------------
  public static string FormatNumberSTD(float inval)
  {
    // used for Deliver, Extract, Surplus or not diff2
    string outstring = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N1}", inval);

    // 2.5 stays "2.5", while 10 formats as "10.0" and is cut to "10".
    int slen = outstring.Length;
    string interm = outstring.Substring(slen-1);
    if (interm == "0")
    {
      return outstring.Substring(0,(slen-2));
    }
    return outstring;
  }
  // -------------
  public static string FormatNumberDol(int inval)
  {
    // used for resources NOT deliver, extract
    string outstring = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N2}", inval);
    // Always two decimals with grouping, e.g. 1234 gives "1,234.00"; unlike the float overload, 0
    // gives "0.00".
    return outstring;
  }
  // -------------
  public static string FormatNumberDol(float inval)
  {
    // used for resources NOT deliver, extract
    if (inval == 0f)
    {
      // An exact zero returns "0" instead of "0.00".
      return "0";
    }
    string outstring = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N2}", inval);
    return outstring;
  }
  
  
  // -------------
  public static string FormatNumber(string numstring)
  {
    return FormatNumber(numstring, "F1");
  }
  // ---
  public static string FormatNumber(string numstring, string whatformat)
  {
    
    // float.Parse throws for text that is not a number. Any format other than F1 just returns the
    // parsed value's default ToString.
    float value = float.Parse(numstring);
    string res=value.ToString();
    switch (whatformat)
    {
    case "F1": // usually 1 decimal
      // Floors to one decimal rather than rounding: 3.27 gives 3.2, and -3.21 gives -3.3 because
      // the floor moves toward negative infinity.
      res = ""+(Mathf.Floor(value*10f)/10d);
      break;
    default:
      res = value.ToString();
      break;
    }
    return res;
  }

  // ------------
  public static void logFactory(string factoryreport)
  {
    // Rows are kept only while doLogging is on; with it off, rows are dropped rather than
    // buffered.
    if (doLogging)
    {
      lstLog.Add(factoryreport);
    }
  }
  // ------------
  public static void logFactoryOutput()
  {
    if (doLogging)
    {
      // Joins every row, header first when init added one, one per line, and passes the text to
      // debugIt and senddiary. The list is not cleared, so each call sends everything again.
      int len = GlobalData.lstLog.Count;
      string res = string.Empty;
      for (int ii=0; ii<len; ii++)
      {
        res = res + GlobalData.lstLog[ii] + "\n";
      }
      GlobalData.debugIt(res);
      
      // output into the diary as well:
      GlobalData.DataBaseHandler.senddiary(res);
    }
  }
  // ------------
  
  public static Dictionary<string, string> popNextAchievement()
  {
    // Returns the oldest queued achievement and removes it, or null when the queue is empty.
    if (oAchievementsIncoming.Count > 0)
    {
      Dictionary<string, string> retval = oAchievementsIncoming[0];
      oAchievementsIncoming.RemoveAt(0);
      return retval;
    }
    return null;
  }
  
  // ---
  public static int[] centeredOffset(int wid, int hei)
  {
    // A 400x200 box on a 1920x1080 screen gets {760, 440}.
    int centerX = (UnityEngine.Screen.width / 2);
    int centerY = (UnityEngine.Screen.height / 2);
    
    int leftpos = centerX - (wid/2);
    
    int toppos  = centerY - (hei/2);
    int[] res = {leftpos, toppos}; 
    return res;
  }
  // ---
  
  public static void GUI_NiceRect(Rect inRect, Texture2D tTexture)
  {
    // style coords
    float width = 8;
    // Nine-slice drawing with a fixed 8-pixel border. widthPos is that border as a fraction of the
    // texture width (0.125 for a 64-pixel texture), and both axes use this width-based fraction.
    float widthPos = width / (float)(tTexture.width);
    
    // corners
    //topLeft
    Rect realPos = new Rect(inRect.x, inRect.y, width, width);
    // Texture coordinates start at the bottom-left, so the screen's top-left corner samples v from
    // 1 - widthPos up to 1.
    Rect pos = new Rect(0, 1 - widthPos, widthPos, widthPos);
    GUI.DrawTextureWithTexCoords(realPos, tTexture, pos);
    
    //topRight
    realPos = new Rect(inRect.x + inRect.width - width, inRect.y, width, width);
    pos = new Rect(1 - widthPos, 1 - widthPos, widthPos, widthPos);
    GUI.DrawTextureWithTexCoords(realPos, tTexture, pos);
    
    //bottomRight
    realPos = new Rect(inRect.x + inRect.width - width, inRect.y + inRect.height - width, width, width);
    pos = new Rect(1 - widthPos, 0, widthPos, widthPos);
    GUI.DrawTextureWithTexCoords(realPos, tTexture, pos);
    
    //bottomLeft
    realPos = new Rect(inRect.x, inRect.y + inRect.height - width, width, width);
    pos = new Rect(0, 0, widthPos, widthPos);
    GUI.DrawTextureWithTexCoords(realPos, tTexture, pos);
    
    //side left
    realPos = new Rect(inRect.x, inRect.y + width, width, inRect.height - 2 * width);
    // Edge pieces stretch the texture's middle strip over the rectangle's length minus both
    // corners.
    pos = new Rect(0, widthPos, widthPos,  1 - 2 * widthPos);
    GUI.DrawTextureWithTexCoords(realPos, tTexture, pos);
    
    //side right
    realPos = new Rect(inRect.x + inRect.width - width, inRect.y + width, width, inRect.height - 2 * width);
    pos = new Rect(1 - widthPos, widthPos,  widthPos,  1 - 2 * widthPos);
    GUI.DrawTextureWithTexCoords(realPos, tTexture, pos);
    
    //side top
    realPos = new Rect(inRect.x + width, inRect.y, inRect.width - 2 * width, width);
    pos = new Rect(widthPos, 1 - widthPos, 1 - 2 * widthPos, widthPos);
    GUI.DrawTextureWithTexCoords(realPos, tTexture, pos);
    
    //side bottom
    realPos = new Rect(inRect.x + width, inRect.y + inRect.height - width, inRect.width - 2 * width, width);
    pos = new Rect(widthPos, 0, 1 - 2 * widthPos, widthPos);
    GUI.DrawTextureWithTexCoords(realPos, tTexture, pos);
    
    //center 
    realPos = new Rect(inRect.x + width, inRect.y + width, inRect.width - width * 2, inRect.height - 2 * width);
    // The centre stretches everything inside the texture's border over the rectangle's interior.
    pos = new Rect(widthPos, widthPos, 1 - 2 * widthPos, 1 - 2 * widthPos);
    GUI.DrawTextureWithTexCoords(realPos, tTexture, pos);
    
  }
  // ---
  
  
  // ---
  public static string TimeDisplay(int intime)
  {
    // 93784 seconds gives 1 day, 2 hours, 3 minutes and 4 seconds, rendered as "1 days" followed
    // by a newline and "02:03:04". 65 seconds gives "01:05", and 0 gives "00:00".
    int days = (intime / 86400);
    intime -= days * 86400;
    int hours  = (intime / 3600);
    intime -= hours * 3600;
    int minutes  = (intime / 60);
    string seconds = "" + (intime - (minutes*60));
    
    string result = string.Empty;
    if (days > 0)
    {
      result += days + " days\n";
    }
    // Hours are padded to two digits and shown only when non-zero; minutes always appear, as "00"
    // when zero.
    if ((hours > 0)  &&  (hours < 10))
    {
      result += "0";
    }
    if (hours >  0)
    {
      result += hours + ":";
    }
    if (minutes > 0)
    {
      if (minutes < 10)
      {
        result += "0" + minutes + ":";
      }
      else
      {
        result += minutes + ":";
      }
    }
    else
    {
      result += "00:";
    }
    if (seconds.Length < 2)
    {
      seconds = "0" + seconds;
    }
    result += seconds;
    return result;
  }
  // ---
  
  public static void debugIt(System.Object message)
  {
  }
  
}
