/*
 * Runs the planetary mission screen. Start makes sure a persistent GameMaster exists and a mission
 * is selected, reloading the scene until both are true, and then StartSequence builds either an
 * in-transit ship view or the planet with its built facility nodes. Update eases the camera in
 * and, on a timer held in updateTime, rebuilds the mission list, location, resource and factory
 * readouts, which go to sibling components through SendMessage. Button handlers act on FactoryData
 * objects and force the next refresh. OnGUI draws the headers and tabs and steps a string state
 * machine (strSelectionState) that waits for database callbacks after a build or upgrade and then
 * loads the planet's game level.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainGame : MonoBehaviour {
	/// <summary>
	/// Holds the screen's mode. "choosing" accepts button actions, the wait states poll
	/// GlobalData.callBackData, "gotoplanet" and "ZombieAssault" load the planet level, and
	/// "showgoals" shows a goal popup. Most action handlers do nothing unless the mode is
	/// "choosing".
	/// </summary>
	string strSelectionState = string.Empty; //to track state
	public GUISkin mySkin;
	/// <summary>
	/// Definition id of the factory being built or upgraded, which is resent when a failed build
	/// callback is retried.
	/// </summary>
	string strNewFactoryDefID = string.Empty;//track new factoryDef chosen
	Dictionary<string, object> objNewFactoryDef;
	/// <summary>
	/// OnGUI reads the GlobalData.callBackData entry under this key each frame until it is
	/// non-null.
	/// </summary>
	string strNewFactoryCallbackKey = string.Empty; //key return from newfactory database call
	GameMaster __gGameMaster;
	/// <summary>
	/// Chooses the delivery texture over the robot landing texture in the wait and autosolve states
	/// of OnGUI.
	/// </summary>
	bool newFactoryIsADelivery = false;
	/// <summary>
	/// Set by BuildFactory: 2 for a FromEarth definition, 1 for ToEarth, 0 for any other production
	/// type.
	/// </summary>
	int nDeliveryType = 0;
	
	public Texture2D RobotLandingMessage;
	public Texture2D RobotAutoLandingMessage;
	public Texture2D FromEarthStartMessage;
	public Texture2D ToEarthStartMessage;
	/// <summary>
	/// Swapped by BuildFactory to FromEarthStartMessage or ToEarthStartMessage before OnGUI draws
	/// it.
	/// </summary>
	public Texture2D CurrentDeliveryMessage;
	public Texture2D BlackBackground;
	public Texture2D BlackBackgroundOpaque;
	public Texture2D CBHomeButton;
	public Texture2D SyvovioButton;
	public Texture2D VolumeBackground;
	public Texture2D VolumeBackerTexture;
	public Texture2D creditsImage;
	
	public bool bShowReport = false;
	public bool bShowFactoryPanel = true;
	/// <summary>
	/// Counts failed build callbacks. When it reaches 10 the state becomes "toomanyerrors" and no
	/// more requests are sent. Only StartSequence resets it.
	/// </summary>
	int nRetryCount = 0;
	
	public GUIStyle panelStyle;
	public GUIStyle panelStyle2;
	public GUIStyle panelStyle3;
	public GUIStyle panelStyle4;
	public GUIStyle panelStyle5;
	
	public GameObject[] planetArray;
	public GameObject actualPlanet;
	public GameObject starShip;
	public GameObject[] PlanetFactories;
	public GameObject gameMasterPrefab;
	/// <summary>
	/// Factories of the current mission. The handlers that take a numeric param[2] index into this
	/// list, so that number must match its order.
	/// </summary>
	List<FactoryData> missionFactories = null;
	MissionData currentMissionData;
	string currentMissionName;
	/// <summary>
	/// -1 while on the planet. Otherwise it is the world day of arrival, and both Update and OnGUI
	/// take their transit branch while it is 0 or more.
	/// </summary>
	int inTransit = -1;
	/// <summary>
	/// Stays empty in transit because StartSequence sets it only on the planetary path, so
	/// getMissionFactories then gets an empty mission id.
	/// </summary>
	string whatPlanetID = string.Empty;
	string whatMissionID = string.Empty;
	
	public string strReportHolder = string.Empty;
	
	public Vector2 scrollPositionDebug = Vector2.zero;
	public Vector2 scrollPositionFact = Vector2.zero;
	public Vector2 scrollPositionGoals = Vector2.zero;

	
	Transform myCamera;
	/// <summary>
	/// Holds whatever id SelectFactory last received: a factory_id for a built facility, or "-"
	/// followed by the definition id for one not built yet.
	/// </summary>
	string selectedFactoryDefID = string.Empty;
	/// <summary>
	/// When this is empty, the "waitforautosolveupdate" state finishes on its first pass.
	/// </summary>
	string strGameInstanceUpdateCallbackKey = string.Empty;
	/// <summary>
	/// Constraint count read from the new factory's data and printed in the retry states.
	/// </summary>
	int intLastConstraintCount = 0;
	int buildingRetry = 0;

	
	/// <summary>
	/// When true, UpdateMission orders rows by status group and records the order in
	/// sortedFactoryIDs. When false, it replays that recorded order by definition id.
	/// </summary>
	bool autoSort = true;
	List<string> buildableFactories		     = new List<string>();
	List<string> unbuildableFactories		 = new List<string>();
	List<string> runningFactories  			 = new List<string>();
	List<string> retryingFactories      	 = new List<string>();
	List<string> idleFactories   		 	 = new List<string>();
	List<string> toFromEarthFactories 		 = new List<string>();
	List<string> buildableFactories_shipping = new List<string>();
	List<string> unbuildableFactories_shipping = new List<string>();
	List<string> runningFactories_shipping	 = new List<string>();
	List<string> retryingFactories_shipping      = new List<string>();
	List<string> idleFactories_shipping   		 = new List<string>();
	List<string> sortedFactoryIDs;
	/// <summary>
	/// Keyed 0 to n-1 in GlobalData.FactoryDefs enumeration order. Each value is that definition's
	/// columns converted to strings.
	/// </summary>
	Dictionary<int, Dictionary<string, string>> buildList = new Dictionary<int, Dictionary<string, string>>();
	/// <summary>
	/// Filled by buildOne and emptied after an autosolve finishes. calculateBuildOptionsOLD checks
	/// what it produces.
	/// </summary>
	Dictionary<int, Dictionary<string, string>> inventory = new Dictionary<int, Dictionary<string, string>>();
	List<string> buildButtons = new List<string>();
	List<GameObject> factoryGameObjects = new List<GameObject>();
	int inventoryID = 0;
	/// <summary>
	/// Twenty characters, so QuickProgress draws the bar in 5% steps.
	/// </summary>
	string progressString = "--------------------";

	/// <summary>
	/// These three keys are replaced in StartSequence with the column names build_req_id, name and
	/// production_type.
	/// </summary>
	string keyBuildCost = "Build Cost";
	string keyName = "Name";
	string keyProduces = "Produces";
	string strNewMissionCallbackKey = string.Empty;
	
	/// <summary>
	/// One of "all", "ship", "idle", "prod" or "retry". It picks which status groups UpdateMission
	/// shows.
	/// </summary>
	string activeTab = "all";
	/// <summary>
	/// -1 means the ambient sound has not started yet, and OnGUI starts it on its first call.
	/// </summary>
	public float ambientPlayTime = -1.0f;
	string strcolor_blue = "#D886FBFF";
	string strcolor_yellow = "#FFFF00FF";
	/// <summary>
	/// Mode saved when the goal popup opens, so that CLOSE can put it back.
	/// </summary>
	string stateBeforeGoalDetails = string.Empty;
	
	string missionTitle = string.Empty;
	string missionSubTitle1 = string.Empty;
	string missionSubTitle2 = string.Empty;
	
	bool bShowGoalsDetail = false;
	string strGoalIDClicked = string.Empty;
	bool isTutorialLesson = false;
	
	/// <summary>
	/// The scene may load several times before play. With no GameMaster, one is made, kept across
	/// loads and the scene reloaded. With no mission, either the reload repeats until the database
	/// read is done or a new mission is requested, and Update picks up the result.
	/// </summary>
	void Start()
	{
		if(GlobalData._GameMaster == null)
		{
			GameObject masterObject;
			// The prefab must carry a GameMaster component, because the result of GetComponent is
			// stored globally and used without a null check.
			masterObject = (GameObject)Instantiate(gameMasterPrefab, new Vector3(0, 0, 0), Quaternion.identity);
			GlobalData._GameMaster = (GameMaster)masterObject.GetComponent("GameMaster");
			// Keeps the manager alive through the reload on the next line, so the next Start takes
			// the else branch.
			DontDestroyOnLoad(GlobalData._GameMaster);
			Application.LoadLevel(Application.loadedLevel);
		}else{
			//first initiate mission
			if(GlobalData.nSelectedMission == -1){
				if(!GlobalData.databaseInitReadDone) //if not set up yet, wing it
				{
					// Reloading restarts Start, which checks again. Meanwhile Update returns at
					// once because the database flag is still false.
					Application.LoadLevel(Application.loadedLevel);
				}else{
					string whichPlanet = "Europa";
					//this is the actual "start from scratch" path
					strNewMissionCallbackKey = GlobalData.DataBaseHandler.addNewPlayerMission(whichPlanet); //init one planet
				}
			}else{
				// A mission is already chosen, so the screen can be built now.
				StartSequence();
			}
		}
	}
	
	
	/// <summary>
	/// Set once a planet level stream load starts, so the fade-and-go coroutine starts only once
	/// and later frames show download progress.
	/// </summary>
	bool alreadyLoading = false;
	/// <summary>
	/// Time after which Update runs its next refresh. Handlers set it to Time.time - 1 or 0 to
	/// force a refresh on the next frame.
	/// </summary>
	float updateTime;
	/// <summary>
	/// Clears the tutorial flag on the shared GameMaster so the next scene does not inherit it from
	/// this screen.
	/// </summary>
	void OnDisable()
	{
		GlobalData._GameMaster.currentMissionIsTutorial = false;
	}
	
	/// <summary>
	/// Builds the scene for the selected mission. The ship or planet is instantiated first, because
	/// the factory nodes made at the end are searched for under actualPlanet. In between, buildList
	/// is rebuilt from every factory definition and the buildable options are worked out.
	/// </summary>
	void StartSequence()
	{
		GlobalData.debugIt("MainGame.StartSequence");
		GlobalData.debugIt("MainGame.StartSequence: GameMaster.isTutorial="+GameMaster.isTutorial + " GameMaster.tutorialStep ="+GameMaster.tutorialStep);
		GUI_tools.toolTipStorage = string.Empty ; //gotta reset each frame
		GUI_tools.RobotToolTipStorage = string.Empty; //gotta reset each frame
		
		GlobalData._GameMaster.hidelongWaitMessage(); //just to be sure
		
		// A mission counts as a tutorial when its planet id begins with "Tutorial".
		isTutorialLesson = ( ((string)GlobalData.selectedPlayerMission.getProp("planet_id")).ToString().StartsWith("Tutorial"));
		GlobalData._GameMaster.currentMissionIsTutorial = isTutorialLesson;
		
		GlobalData.CurrentScreen = "planetary";
		GlobalData.PlanetGrabbable = false;
		
		bShowReport = false;
		bShowFactoryPanel = true;
		nRetryCount = 0;
		strSelectionState = "choosing";
		//custom styles
		panelStyle = new GUIStyle(mySkin.customStyles[4]);
		panelStyle.alignment = TextAnchor.UpperLeft;
		
		panelStyle2 = new GUIStyle(mySkin.customStyles[4]);
		panelStyle2.alignment = TextAnchor.UpperCenter;
		
		panelStyle3 = new GUIStyle();
		panelStyle3.fontSize = 14;
		panelStyle3.normal.textColor = new Color(1,1,1);
		panelStyle3.wordWrap = true;
		panelStyle3.alignment = TextAnchor.MiddleLeft;
		
	
		panelStyle4 = new GUIStyle();
		panelStyle4.fontSize = 14;
		panelStyle4.normal.textColor = new Color(1,0,0);
		panelStyle4.wordWrap = true;
		panelStyle4.alignment = TextAnchor.MiddleCenter;
		
		panelStyle5 = new GUIStyle();
		panelStyle5.fontSize = 14;
		panelStyle5.normal.textColor = new Color(1,1,0);
		panelStyle5.wordWrap = true;
		panelStyle5.alignment = TextAnchor.MiddleCenter;
		
		
		//where is the factory
		GlobalData.MissionFactorySelected = selectedFactoryDefID;
		
		// The scene must contain an object named "Main Camera". Its transform is used for the rest
		// of the screen's life.
		myCamera = GameObject.Find("Main Camera").transform;
		//mission info
		if(GlobalData.nSelectedMission > -1)
		{
			currentMissionData = GlobalData.PlayerMissions[GlobalData.nSelectedMission];
			currentMissionName = (string)currentMissionData.getProp("name");
			//which planet
			whatPlanetID = (string) currentMissionData.getProp("planet_id");
			// The camera spotlight stays only for the three asteroid ids and is destroyed for
			// every other planet.
			if(whatPlanetID != "Roid1" && whatPlanetID != "Roid2" && whatPlanetID != "Roid3")
			{
				Transform spotlight = myCamera.transform.FindChild("Spotlight");
		        Destroy(spotlight.gameObject);
			}
			
			// An arrival day later than the current world day means the mission is still
			// travelling. For example, arrival 120 with WorldTime 100 takes this branch and sets
			// inTransit to 120.
			if(int.Parse(currentMissionData.getProp("arrival").ToString()) > GlobalData.WorldTime) //NOT EVEN BEGUN
			{
				GlobalData.CurrentScreen = "transit";
				actualPlanet = (GameObject) Instantiate(starShip, new Vector3(0, 0, 0), Quaternion.identity);
				inTransit = int.Parse((currentMissionData.getProp("arrival").ToString()));
				
				
				myCamera.parent = actualPlanet.transform;
				Vector3 moveCam = actualPlanet.transform.position;
				// Puts the camera 40 units to the left of, 12 above and 15 behind the ship,
				// looking at it. The camera is now a child of the ship.
				moveCam = moveCam +  new Vector3(-40f, 12f, -15f);
				myCamera.position = moveCam;
				myCamera.LookAt(actualPlanet.transform.position);
					
				// Freezes the ship's own animation. Update moves the ship and orbits the camera in
				// code instead.
				actualPlanet.animation.Stop();
				
				Transform lightTrans = GameObject.Find("Directional light").transform;
				lightTrans.localEulerAngles = new Vector3(27,0,0);
				
				//mask roids while in transit
				if(whatPlanetID == "Roid1" || whatPlanetID == "Roid2")
				{
					lightTrans = actualPlanet.transform.FindChild("Roid2");
		       		Destroy(lightTrans.gameObject);
				}
				if(whatPlanetID == "Roid1")
				{
					lightTrans = actualPlanet.transform.FindChild("Roid1");
		       		Destroy(lightTrans.gameObject);	
				}
				
				//set to transit screen
				Dictionary<string, object> objParams = new Dictionary<string, object>();
				objParams["w_time"] = GlobalData.WorldTime;
				objParams["type"] = "scr";
				objParams["name"] = "transit";
				// addEvent's result gates the tutorial switch. When it returns true, tutorial mode
				// is set at step 200.
				if(GlobalData.addEvent("FT",objParams,true,"") ){
					GameMaster.isTutorial = true;
					GameMaster.tutorialStep = 200;
				}
			
			}else{//REAL GOOD NEWS
				GlobalData.CurrentScreen = "planetary";
				
				whatPlanetID = (string) currentMissionData.getProp("planet_id");
				whatMissionID = (string) currentMissionData.getProp("mission_id");
				// Picks the planet prefab by fixed slot in planetArray. Unknown ids get slot 2,
				// the same as Roid3, so the array needs at least 9 entries.
				switch(whatPlanetID)
				{
					case "Mars" :
						actualPlanet = (GameObject) Instantiate(this.planetArray[4], new Vector3(0, 0, 0), Quaternion.identity);
						break;
					case "Moon" :
						actualPlanet = (GameObject) Instantiate(this.planetArray[3], new Vector3(0, 0, 0), Quaternion.identity);
						break;
					case "Roid1" :
						actualPlanet = (GameObject) Instantiate(this.planetArray[0], new Vector3(0, 0, 0), Quaternion.identity);
						break;
					case "Roid2" :
						actualPlanet = (GameObject) Instantiate(this.planetArray[1], new Vector3(0, 0, 0), Quaternion.identity);
						break;
					case "Roid3" :
						actualPlanet = (GameObject) Instantiate(this.planetArray[2], new Vector3(0, 0, 0), Quaternion.identity);
						break;
					case "Ceres" :
						actualPlanet = (GameObject) Instantiate(this.planetArray[5], new Vector3(0, 0, 0), Quaternion.identity);
						break;
					case "Ganymede" :
						actualPlanet = (GameObject) Instantiate(this.planetArray[6], new Vector3(0, 0, 0), Quaternion.identity);
						break;
					case "Europa" :
						actualPlanet = (GameObject) Instantiate(this.planetArray[7], new Vector3(0, 0, 0), Quaternion.identity);
						break;
					case "Tutorial" :
						actualPlanet = (GameObject) Instantiate(this.planetArray[8], new Vector3(0, 0, 0), Quaternion.identity);
						break;
					default :
						actualPlanet = (GameObject) Instantiate(this.planetArray[2], new Vector3(0, 0, 0), Quaternion.identity);
						break;
				}
				Dictionary<string, object> objParams = new Dictionary<string, object>();
				objParams["w_time"] = GlobalData.WorldTime;
				objParams["type"] = "scr";
				// Tutorial missions report a different screen name so the event log can tell them
				// apart.
				if(isTutorialLesson)
				{
					objParams["name"] = "missiontutorial";
				}else{
					objParams["name"] = "mission";
				}
				GlobalData.addEvent("FT",objParams,true,"");
				//are you done with orbital tutorial and back here?
				int activeMissionCount = GlobalData.PlayerMissions.Count;
				int factoryCount = GlobalData.PlayerFactories.Count;
				// Reached when the player has exactly one mission and one factory and is in the
				// tutorial, and then a "tut1done" event is logged.
				if(activeMissionCount == 1 && factoryCount == 1 && isTutorialLesson)
				{
					objParams = new Dictionary<string, object>();
					objParams["w_time"] = GlobalData.WorldTime;
					objParams["type"] = "scr";
					objParams["name"] = "tut1done";
					GlobalData.addEvent("FT",objParams,true,"");
				}
				
				//main game messages
				Dictionary<string, object> planetDef = GlobalData.getPlanetDef(whatPlanetID);
				
				// The completion event is logged only when a "tutcomplete" help entry exists.
				if(isTutorialLesson && currentMissionData.MissionComplete)
				{
					Dictionary<string, object> gameHelp = GlobalData.getGameHelp("tutcomplete");
					if(gameHelp != null)
					{
						//yes - new message
						objParams = new Dictionary<string, object>();
						objParams["w_time"] = GlobalData.WorldTime;
						objParams["type"] = "scr";
						objParams["name"] = "tutcomplete";
						GlobalData.addEvent("FT",objParams,true,"");
						GlobalData.debugIt("TUTORIAL COMPLETED :GameMaster.tutorialStep="+GameMaster.tutorialStep);
					}
				}
				
				// The inventory readout is hidden during tutorials. UpdateResources also skips
				// sending it then.
				if(isTutorialLesson)
				{
					SendMessage("SetHidden","Inv");
				}else{
					SendMessage("SetShown","Inv");
				}
				SendMessage("SetShown","Mission");
				
				// Pushes the camera 220 units further back. Update then eases it toward z = -1.7,
				// which gives the fly-in.
				Vector3 campos = myCamera.position;
				campos.z = campos.z - (220.0f);
				myCamera.position = campos;
			}
		}
		// Done after both branches. In transit whatMissionID is still empty at this point.
		missionFactories = GlobalData.getMissionFactories(whatMissionID);
		// Sets the planet slowdown figures before the first frame.
		checkRotationChange();
		
		//get factory types and if they do exist, show them

		int count = 0;
		buildList = new Dictionary<int, Dictionary<string, string>>();
		foreach(KeyValuePair<string,object> item in GlobalData.FactoryDefs)
		{
			Dictionary<string, object> fac = (Dictionary<string, object>) item.Value;
			Dictionary<string, string> facCols = new Dictionary<string, string>();
			foreach(KeyValuePair<string,object> col in fac)
			{
				// Each column value is turned into a string by concatenation, so a null value
				// gives an empty string.
				string newVal = "" + col.Value; 
				facCols.Add(col.Key, newVal);
			}
			buildList.Add(count, facCols);
			count++;
		}

		keyBuildCost = "build_req_id";
		keyName = "name";
		keyProduces = "production_type";
		
		// The world clock is held paused while this screen starts. The handlers below pause it
		// again after each action.
		GlobalData.WorldTimeRunning = false;
		//this one initiates the buildable factories
		calculateBuildOptions();
		// Cleared so UpdateFactory draws no panel until a factory is selected.
		FactoryData.lastFactory = string.Empty;
		foreach(KeyValuePair<int, Dictionary<string, string>> item in buildList) //vertify this is valid factoryDef for this planet (default is all)
		{
			// Only definitions that have a factory in this mission get their node switched on in
			// the 3D model.
			if(GlobalData.getMissionFactory(whatMissionID,item.Value["factory_def_id"]) != null){
				//is this already built? if so add the green glow to world
				Dictionary<string, object> fDef = GlobalData.getFactoryDef(item.Value["factory_def_id"]);
				string strFacName = (string)fDef["name"];
				makeFactoryNode(strFacName);
			}
		}
	}
	
	/// <summary>
	/// Looks for the first goal of this planet whose resource is "Maneuvering" and sets the
	/// slowdown from its progress. For example, maxquantity 200 with 50 reached gives 0.25 done and
	/// a PlanetSlowdownPercent of 0.75. With no such goal, rotation is unchanged and slowdown is 0.
	/// </summary>
	void checkRotationChange()
	{
		//is factory status impacted - do not do this when new factory being built
		GlobalData.CurrentMissionChangesRotation = false;
		GlobalData.PlanetSlowdownPercent = 0f;
		//if so show the extra indicator --- must do this, all messed up by small back and forth atm
		if(GlobalData.PlanetGoalsLookup.ContainsKey(whatPlanetID))
		{
			List<string> goalsComplete = GlobalData.PlanetGoalsLookup[whatPlanetID];
			int goalsCompleteCount = goalsComplete.Count;
			for(int goalsLoop = 0; goalsLoop < goalsCompleteCount; goalsLoop++)
			{
				string strID = goalsComplete[goalsLoop];
				Dictionary<string, object> curGoal = (Dictionary<string, object>) GlobalData.Goals[strID];

				if((string)curGoal["resource_id"] == "Maneuvering")
				{
					GlobalData.CurrentMissionChangesRotation = true;
					float maxQty = (float)curGoal["maxquantity"];
					float curQty = GlobalData.getResourceMaxQty(whatMissionID,"Maneuvering");
					float perCompleteToAdd = 0f;
					if(maxQty != 0)//safeguard for divide by zero crash
					{
						perCompleteToAdd = curQty/maxQty;
						// The progress is capped at 1, so slowdown never goes below 0 even when
						// more than the goal has been produced.
						if(perCompleteToAdd>1){perCompleteToAdd = 1;}
					}
					GlobalData.PlanetSlowdownPercent = 1f - perCompleteToAdd;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Message target for hiding the factory panel. At tutorial step 109 the request is ignored and
	/// the panel stays open.
	/// </summary>
	public void HideFactoryDetail(string parms)
	{
		if(GameMaster.tutorialStep != 109)
		{
			GlobalData.MissionFactorySelected = string.Empty;
			SendMessage("SetHidden","Factory");
		}
	}
	
	/// <summary>
	/// Switches on the scene node named after a factory. A name ending in "2", such as "Base 2",
	/// drops its last two characters to find "Base", and that node's scale is doubled. The node is
	/// looked for as a direct child of the planet, then under a child named "planet". Only an
	/// inactive node is activated and recorded, so a repeat call for the same node adds no second
	/// label.
	/// </summary>
	void makeFactoryNode(string facType)
	{
		bool doubleFac = false;
		// facType must have at least one character, or Substring throws.
		if(facType.Substring(facType.Length-1,1) == "2")
		{
			facType = facType.Substring(0,facType.Length-2);
			doubleFac = true;
		}
		Transform factory = actualPlanet.transform.Find(facType);
		if(factory == null && actualPlanet.transform.Find("planet")!=null){
			factory = actualPlanet.transform.Find("planet").Find(facType);
		}
		if(factory != null && factory.gameObject.activeInHierarchy == false)
		{
			factory.gameObject.SetActive(true);
			if(doubleFac)
			{
				factory.localScale = factory.localScale * 2;
			}
			factoryGameObjects.Add(factory.gameObject);
		}
	}
	
	/// <summary>
	/// Builds two aligned text columns, names and amounts, for the inventory readout. Rows are
	/// sorted by display name and need display() == "1" and a known resource definition. Credits
	/// are left out. Other amounts under 5 are red, amounts of 50 or less are yellow, and Research
	/// shows its maximum instead of its quantity.
	/// </summary>
	public void UpdateResources()
	{
		//send message to resource display so will rebuild
	
		string labelOneString = string.Empty;
		string labelTwoString = string.Empty;
				
		List<ResourceData> resList = GlobalData.getPlayerMissionResources(whatMissionID);
		// The rows are sorted by displayName, while the text shown is the resource definition id,
		// so the visible list may not read alphabetically.
		resList.Sort((x, y) => x.displayName.CompareTo(y.displayName));
		int innerLoops = resList.Count;
		for(int innerLoop = 0; innerLoop < innerLoops; innerLoop++)
		{
			ResourceData curRes = resList[innerLoop];
						
			if(curRes.display()=="1"){ 
			//so some plants produce, but do not actually consume
			if(GlobalData.ResourceDefs.ContainsKey((string)curRes.getProp("resource_definition_id")))
			{
				Dictionary<string, object> resDef = GlobalData.getResourceDef((string)curRes.getProp("resource_definition_id"));
				
				string displayName = "" + curRes.getProp("resource_definition_id");
				if(displayName != "Credits"){
					int displayNameLength = displayName.Length;
					// Long names are cut to 15 characters plus "...", so they stay inside the
					// readout column.
					if(displayNameLength > 15){ displayName = displayName.Substring(0,15) + "...";}
					
					string leftColFormatter = string.Empty;
					string leftColFormatter2 = string.Empty;
					if(displayName != "Research")
					{
						float qty = (float)curRes.getProp("quantity");
						if(qty <=50)
						{
							leftColFormatter2 = "</color>";
							// For example, quantity 3 is red, 30 is yellow, and 60 gets no colour
							// tags.
							if(qty < 5){leftColFormatter = "<color=#ff3333>";}else{leftColFormatter = "<color=#ffff33>";}
						}					
					}
					labelOneString = labelOneString + leftColFormatter + displayName + leftColFormatter2 + "\n";
					if(displayName == "Research")
					{
						labelTwoString = labelTwoString + GlobalData.FormatNumberSTD((float)curRes.getProp("maxquantity")) + " " + resDef["unit_display"] + "\n";
					}else{
						labelTwoString = labelTwoString + leftColFormatter + GlobalData.FormatNumberSTD((float)curRes.getProp("quantity")) + " " + resDef["unit_display"]  + leftColFormatter2 + "\n";
					}
				}
			}
			}
		}
		
		if(!isTutorialLesson){
			// The trailing " - " lines are added to both columns, so their row counts stay equal.
			string[] readout = new string[3] {"Inv",labelOneString + " - \n",labelTwoString+ " - \n"};
			SendMessage("InitReadout",readout);
		}
	}
	
	
	/// <summary>
	/// Fills the three header strings OnGUI draws. The second subtitle is blanked when the planet's
	/// description equals its name, so the same text is not shown twice.
	/// </summary>
	public void UpdateLocation()
	{
		string strPlanetOfMission = (string)currentMissionData.getProp("planet_id");
		Dictionary<string, object> planetDef = GlobalData.getPlanetDef(strPlanetOfMission);
		string strMyName = (string)currentMissionData.getProp("name");
		missionTitle = strMyName;
		missionSubTitle1 = (string)planetDef["name"];
		missionSubTitle2 = (string)planetDef["description"];
		if(missionSubTitle2	== missionSubTitle1)
		{
			missionSubTitle2 = string.Empty;
		}
	}
	
	
	/// <summary>
	/// Called from OnGUI, because it draws GUI controls directly. It works out calendar and
	/// mission-age text from world days, using 365-day years. For example, WorldTime 800 gives
	/// "Year 2 Day 70", and arrival 400 gives a mission time of "1 years, 35 days".
	/// </summary>
	public void UpdateTime()
	{
		// Nothing is drawn before a mission has been loaded.
		if(currentMissionData == null){return;}
		string labelString = string.Empty;
		int world_year = (GlobalData.WorldTime) / 365;
		
		if(world_year > 0)
		{
			labelString += "Year " + world_year + " ";
		}
		int durration = GlobalData.WorldTime - int.Parse(currentMissionData.getProp("arrival").ToString());
		int MissionYears = durration / 365;
		int MissionDays = durration - (MissionYears * 365);
		string strStarted = MissionYears.ToString() + " years, " + MissionDays.ToString() + " days";
		// Under one year only the day count is shown.
		if(MissionYears == 0)
		{
			strStarted = MissionDays.ToString() + " days";
		}
		labelString += "Day " + (GlobalData.WorldTime%365);
				
		string strTarget = "<size=18>Arrived : " + GlobalData.createDate(int.Parse(currentMissionData.getProp("arrival").ToString())).ToString() + "\nMission Time: " + strStarted;
		strTarget += "</size>\n";
		
		string strDevel = string.Empty;
		if(GlobalData.getPlayerResearchId() != -1)
		{
			string strResearchToDisplay = GlobalData.researchName;
			int strDevelLength = strResearchToDisplay.Length;
			// Research names longer than 25 characters break at their last space. The name must
			// fit in the 275-pixel column.
			if(strDevelLength > 25)
			{
				int spacer = GlobalData.researchName.LastIndexOf(" ");
				if(spacer > -1 )
				{
					strResearchToDisplay = strResearchToDisplay.Substring(0,spacer)+"      \n" + strResearchToDisplay.Substring(spacer+1);
				}
			}
			
			strDevel += "\nResearching: " + strResearchToDisplay + "  " + GlobalData.researchPercentComplete + "%";
		}
		else
		{
			strDevel += "\nResearching: No research";
		}
		int xPos = Screen.width-285;
		int yPos = 90;		
		
		int labWidth = 275;
		
		GlobalData.GUI_NiceRect(new Rect(Screen.width-300,50, 299, 250), BlackBackgroundOpaque);
		GUI.Label(new Rect(Screen.width-295,55, 250, 40), "MISSION STATUS", mySkin.customStyles[3]);
		GUI.Label(new Rect(xPos,65,labWidth,110),strTarget, mySkin.customStyles[5]);
		GUI.Label(new Rect(xPos,yPos,labWidth,110),strDevel, mySkin.customStyles[5]);
		
		// Each line of missionString becomes a 16-pixel row starting at y = 140. Lines beginning
		// with "*B*" become buttons that open the goal popup.
		string[] messagesSplit = currentMissionData.missionString.Split('\n');
		int messagesCount = messagesSplit.Length;
		int yPosMsg = 140;
		int yHeightMsg = 16;
		string strLastGoal = string.Empty;
		string[] breakstrings = new string[1] {"*B*"};
		for(int messages = 0; messages < messagesCount; messages++)
		{
			string curMessage = messagesSplit[messages];
			if(curMessage.StartsWith("*B*"))
			{
				//this is a link
				string[] linkParts = curMessage.Split(breakstrings, System.StringSplitOptions.None);
				// A message line of the form "*B*id*B*title" is split on "*B*" into an empty first
				// part, linkParts[1] (the goal id) and linkParts[2] (the text shown). A line missing
				// either marker would index past the array.
				if(GUI.Button(new Rect(xPos,yPosMsg,labWidth,yHeightMsg),new GUIContent(linkParts[2],"View Mission Goal"),mySkin.customStyles[5]))
				{
					GameMaster.playSound("bleep1");
					strGoalIDClicked = linkParts[1];
					// Clicking a second link while the popup is open only changes which goal it
					// shows and keeps the originally saved mode.
					if(strSelectionState != "showgoals")
					{
						stateBeforeGoalDetails = strSelectionState;
						bShowGoalsDetail = true;
						strSelectionState = "showgoals";
						transform.SendMessage("SetHidden", "Factory", SendMessageOptions.DontRequireReceiver);
					}
				}
			}else{
				GUI.Label(new Rect(xPos,yPosMsg, labWidth, yHeightMsg), curMessage,mySkin.customStyles[5]);
			}
			yPosMsg = yPosMsg + yHeightMsg;
		}
	}
	
	/// <summary>
	/// Refreshes the detail panel for the factory last selected, if there is one.
	/// </summary>
	public void UpdateFactory()
	{
		//send message to initialize the panel with appropriate buttons
		//is mission done? is factory running? button setups..etc..
		if(FactoryData.lastFactory != string.Empty)
		{
			UpdateFactoryDetails(FactoryData.lastFactory);
		}
	}
	
	/// <summary>
	/// Rebuilds the factory list readout. For each definition in buildList it finds the first
	/// non-ghost factory of that type in the mission, writes a status line and sorts the row into a
	/// status group. Each row is packed as "left text &lt;BREAKHERE&gt; right text
	/// &lt;BREAKHERE&gt; button id &lt;BREAKHERE&gt; definition id". It then joins the groups the
	/// active tab shows and sends the columns and button ids to sibling components.
	/// </summary>
	public void UpdateMission()
	{
		string leftColMain = string.Empty;
		string rightColMain = string.Empty;

		
		// Row prefixes. "$" rows are built or ready to build, and "!" rows cannot be built yet.
		string pTag = "!";
		string pTagR = "!";
		string pTagSort = "$";
		string pTagSortR = "$";
		
		string szS = "<size=14>";
		
		
		// Nothing is rebuilt in transit or before the first mission data arrives.
		if(missionFactories == null){return;}
		int factories = missionFactories.Count;
		List<string> buttonsDef = new List<string>();
		buildableFactories		= new List<string>();
		unbuildableFactories	= new List<string>();
		runningFactories  		= new List<string>();
		retryingFactories  		= new List<string>();
		idleFactories   		= new List<string>();
		toFromEarthFactories	= new List<string>();
		buildableFactories_shipping = new List<string>();
		unbuildableFactories_shipping = new List<string>();
		runningFactories_shipping	= new List<string>();
		retryingFactories_shipping  = new List<string>();
		idleFactories_shipping   	= new List<string>();
		string isNodeBuilt = "no";
		// Starts true for this pass and is cleared below if any facility that is not for shipping
		// can be built.
		GameMaster.endTurnFlash = true; //set during this pass
		
		//build new list of labels or sort old?
		foreach(KeyValuePair<int, Dictionary<string, string>> curEquip in buildList)
		{	
			Dictionary<string, object> optBuildDef = GlobalData.getFactoryDef(curEquip.Value["factory_def_id"]);
			bool hideButton = false;
			
			string buttonType = optBuildDef["icon"].ToString();
			// Definitions whose names begin with "TUTORIAL" keep their row but are labelled
			// "Activate Simulation" or "Completed" instead of the usual status.
			if(((string) optBuildDef["name"]).ToUpper().StartsWith("TUTORIAL"))
			{
				hideButton = true;
			}
			if(buttonType.ToString() == string.Empty)
			{
				buttonType = "Special";
			}
			
			string button_color = string.Empty;
			
			
			string options = string.Empty;
			string statsInfo = string.Empty;
					
			
			options = options + "<b>" + ((string)optBuildDef["name"]).ToUpper() + "</b>\n";
			statsInfo = statsInfo + optBuildDef["summary"] + "\n";
			
			
			string[] pdBuildReq = GlobalData.getFactoryBuildReq(curEquip.Value["factory_def_id"],whatMissionID);
						
			string strSortIDP = curEquip.Value["factory_def_id"];
			// Default button id for an unbuilt row. The leading "-" tells generateFactoryDetails
			// to make a placeholder from the definition.
			string strSortIDN = "-" + curEquip.Value["factory_def_id"];
			
				bool shouldSetupShow = false;
				bool couldUpgrade = false;
				string status = "other";
				string myStatus = "none";
				string myStatusLow = "none";
				isNodeBuilt = "no";
				bool buildReqMet = true;
				for(int factory = 0; factory < factories; factory++)
				{
					FactoryData curFac = missionFactories[factory];
					// Ghost factories are skipped. The break at the end of this block means one
					// row per definition, however many factories share it.
					if(curEquip.Value["factory_def_id"] == (string) curFac.getProp("factory_type") && curFac.Status != "ghost")
					{
						shouldSetupShow = true;
						
						//special upgrade check
						string strUpgadePossible = curFac.CanUpgrade();
						if(strUpgadePossible == "okay"){
							couldUpgrade = true;
						}
						
						myStatus = curFac.Status;

						// Capitalises each word of the status, so "retry ore" becomes "Retry Ore".
						string[] statusWords = myStatus.Split(' ');
						int wordCount = statusWords.Length;
						for(int wordIndex = 0; wordIndex < wordCount; wordIndex++)
						{
							string strConFirst = statusWords[wordIndex].ToString().Substring(0,1).ToUpper()+statusWords[wordIndex].ToString().Substring(1); 
							statusWords[wordIndex] = strConFirst;
						}
						myStatus = string.Join(" ", statusWords);
						myStatusLow = myStatus.ToLower();
						
						// The raw status "produce" is shown as "Producing".
						if(myStatusLow == "produce")
						{
							myStatus = "Producing";
							myStatusLow = "producing";
						}
						// Statuses beginning "retry" mean a resource shortage. They colour the row
						// red and name the short resource.
						bool shortResRetry = myStatusLow.StartsWith("retry");
						
						isNodeBuilt = "built";
						strSortIDN = (string)curFac.getProp("factory_id");
						Dictionary<string, object> pDef = GlobalData.getResourceDef(curFac.myFactoryDef["production_type"].ToString());
						if(shortResRetry)
						{
							button_color = "red";
							options = options + szS + "<color=#ff0000ff>" + curFac.shortageResID + " Shortage</color></size>\n";
						}else if(myStatusLow == "idle"){
							button_color = "blue";
			
							if((string) optBuildDef["production_type"] == "FromEarth" || (string) optBuildDef["production_type"] == "ToEarth")
							{
								options = options + szS + "<color=" + strcolor_yellow + ">" + myStatus + " " +curFac.myConsumeID+ " transportation</color></size>\n";
							}else{
								options = options + szS + "<color=" + strcolor_yellow + ">" + myStatus + " " +curFac.myConsumeID+ " consumption</color></size>\n";
							}

						}else{
							button_color = "blue";
							if((string) optBuildDef["production_type"] == "FromEarth" || (string) optBuildDef["production_type"] == "ToEarth")
							{
								if(myStatusLow == "building"){
									options = options + szS + "<color=" + strcolor_blue + ">" + myStatus + "</color></size>\n";
								}else{
									options = options + szS + "<color=" + strcolor_blue + ">Transporting</color></size>\n";
								}
							}else if(! hideButton){
							if(myStatusLow == "producing")
							{
								// The amount shown is production quantity times efficiency, cut to
								// a whole number. For example, 40 units at 0.75 efficiency shows
								// 30.
								options = options + szS + "<color=" + strcolor_blue + ">Producing " + ((int)(curFac.myProductionQty * ((float)curFac.getProp("efficiency")))) + " " + curFac.myProductionUnits + " " + curFac.myProductionID + "</color></size>\n";
							}else{
								options = options + szS + "<color=" + strcolor_blue + ">" + myStatus + "</color></size>\n";
							}
							}
							else
							{
								options = options + szS + "<color=" + strcolor_blue + ">Completed</color></size>\n";
							}
						}
						
						// After the text is written, the status is reduced to idle, producing or
						// other, with retrying overriding all three. Only these values feed the
						// group switches below.
						switch(myStatusLow)
						{
							case "idle" : 
								break;
							case "producing" : 
								break;
							default :
								myStatus = "Other";
								myStatusLow = "other";
								break;
						}
						if(shortResRetry)
						{
							myStatus = "Retrying";
							myStatusLow = "retrying";
						}

						statsInfo = statsInfo + " \n";
						options = options + "\n\n";	
						statsInfo = statsInfo + "\n\n";
						break;
					}
				}
				
				//Can you build factory or is it already built
				string shippingOrNot = "none";
				// ToEarth and FromEarth definitions are shipping facilities and also fill the
				// "_shipping" lists for the SHIP tab.
				switch((string)optBuildDef["production_type"])
				{
					case "ToEarth" : 
						shippingOrNot = "TOEARTH";
						status = "shipping";
						break;
					case "FromEarth" :
						status = "shipping";
						shippingOrNot = "FROMEARTH";
						break;
					default : 
						status = "nonshipping";
						break;
				}
				
				
				string canBuild = "NONE";
				// Buildability is asked only when nothing of this type is built yet.
				if(! shouldSetupShow)
				{
				
				canBuild = GlobalData.CanBuildFactory(curEquip.Value["factory_def_id"],whatMissionID);
				
				
					
				if(canBuild == "ok")
				{
					isNodeBuilt = "yes";
					button_color = "green";
					if(!hideButton){
						options = options + szS + "<color=#00ff00ff>Ready to Build</color></size>\n";
					}else{
						options = options + szS + "<color=#00ff00ff>Activate Simulation</color></size>\n";
					}
					statsInfo = statsInfo + "\n";
					// A green "$" button shows a definition that can be built now. The bracket
					// holds the icon name and colour the button code reads.
					options = pTagSort + "[" + buttonType + "|" + button_color + "]" + options;
					statsInfo = pTagSort + statsInfo;
					options = options + "\n\n";	
					statsInfo = statsInfo + "\n\n";
				}else if(canBuild == "buildchain")
				{
					// "buildchain" leaves the definition out of every list, so it gets no row at
					// all.
					buildReqMet = false;
				}
				else{
					isNodeBuilt = "no";
					button_color = "grey";
					options = pTag + "[" + buttonType + "|" + button_color + "]" + options;
					statsInfo = pTagR + statsInfo;
					options = options + "\n\n";	
					statsInfo = statsInfo + "\n\n";
				}		
				}else{
						// A built factory that can be upgraded gets a third "|1" field in its
						// button tag.
						if(couldUpgrade)
						{
							options = string.Empty + pTagSort + "[" + buttonType + "|" + button_color + "|1]" + options;
						}else{
							options = string.Empty + pTagSort + "[" + buttonType + "|" + button_color + "]" + options;
						}
						statsInfo = string.Empty + pTagSortR + statsInfo;
				}
				if(canBuild != "ok")
				{
					options = options + string.Empty;
					statsInfo = statsInfo + string.Empty;
				}
				if(buildReqMet)
				{
					// Rows appear when the definition is set to display or when one of its
					// facilities is built.
					if(optBuildDef["display"].ToString() == "1" || shouldSetupShow)
					{
						if(status == "shipping")
						{
							if(isNodeBuilt == "built")
							{
								switch(myStatusLow)
								{
									case "idle" :  	idleFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
													idleFactories_shipping.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
										break;
									case "producing" : 
									case "building" : 
									case "upgrading" :
									case "repairing" :
									case "other" :  runningFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
													runningFactories_shipping.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
										break;
									case "retrying" :  retryingFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
													retryingFactories_shipping.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
										break;
								}
							}else if(isNodeBuilt == "yes"){
								// A buildable ToEarth facility goes to the main buildable group
								// only on the ALL tab and only if a goal needs its consumed
								// resource. Otherwise it appears with the other shipping options.
								if(shippingOrNot == "TOEARTH" && activeTab == "all" && currentMissionData.DoesToEarthGoalExist((string) optBuildDef["consumes"]))
								{
									buildableFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
								}else{
									buildableFactories_shipping.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
									toFromEarthFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
								}
							}else{
								unbuildableFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);					
								unbuildableFactories_shipping.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
							}
							//if built show where it is....
						}else{						
							if(isNodeBuilt == "built")
							{
								switch(myStatusLow)
								{
									case "idle" :  idleFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
										break;
									case "producing" : 
									case "building" : 
									case "upgrading" :
									case "repairing" :
									case "other" :  runningFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
										break;
									case "retrying" :  retryingFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
										break;
								}
							}else if(isNodeBuilt == "yes"){
								if(status != "shipping")
								{
									GameMaster.endTurnFlash = false; //build stuff does not require
								}
								buildableFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);
							}else{
								unbuildableFactories.Add(options + "\n<BREAKHERE>" + statsInfo + "\n<BREAKHERE>" + strSortIDN + "<BREAKHERE>" + strSortIDP);					
								
							}
						}
						
						
					}
				}
				
		
		}
		
		
		string[] breakstrings = new string[1] {"<BREAKHERE>"};
		
	
		
		// The non-automatic path looks up each row by definition id (field 3) in the order from
		// the last automatic pass. When two groups hold the same id, the group copied later wins.
		if(!autoSort)
		{
			Dictionary<string, string> factoryIDLookup = new Dictionary<string, string>();
			buildableFactories.ForEach(delegate(string stringline)
			{
				string[] st = stringline.Split(breakstrings, System.StringSplitOptions.None);
				factoryIDLookup[st[3]] = stringline;
			});
			retryingFactories.ForEach(delegate(string stringline)
			{
				string[] st = stringline.Split(breakstrings, System.StringSplitOptions.None);
				factoryIDLookup[st[3]] = stringline;
			});
			idleFactories.ForEach(delegate(string stringline)
			{
				string[] st = stringline.Split(breakstrings, System.StringSplitOptions.None);
				factoryIDLookup[st[3]] = stringline;
			});
			runningFactories.ForEach(delegate(string stringline)
			{
				string[] st = stringline.Split(breakstrings, System.StringSplitOptions.None);
				factoryIDLookup[st[3]] = stringline;
			});
			toFromEarthFactories.ForEach(delegate(string stringline)
			{
				string[] st = stringline.Split(breakstrings, System.StringSplitOptions.None);
				factoryIDLookup[st[3]] = stringline;
			});
			unbuildableFactories.ForEach(delegate(string stringline)
			{
				string[] st = stringline.Split(breakstrings, System.StringSplitOptions.None);
				factoryIDLookup[st[3]] = stringline;
			});
			
			int sortedListCount = sortedFactoryIDs.Count;
			for(int mapSort = 0; mapSort < sortedListCount; mapSort++)
			{
				string strThisID = sortedFactoryIDs[mapSort];
				string strStatName = factoryIDLookup[strThisID];
				
				string[] spl = strStatName.Split(breakstrings, System.StringSplitOptions.None);
				
				leftColMain += spl[0];
				rightColMain += spl[1];
				buttonsDef.Add(spl[2]);
			}
		}else{
			// The order written here is what the non-automatic path replays later.
			sortedFactoryIDs = new List<string>();
			// On ALL, rows run: buildable, shortages, idle, running, to and from Earth, then
			// unbuildable.
			if(activeTab=="all"){
				buildableFactories.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
			}
			if(activeTab=="all"){
				retryingFactories.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
			}
			if(activeTab=="all" || activeTab=="idle"){
				idleFactories.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
			}
			if(activeTab=="all" || activeTab=="prod"){
				runningFactories.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
			}
			if(activeTab=="all"){
				toFromEarthFactories.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
			}
			if(activeTab=="all"){
				unbuildableFactories.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
			}

			if(activeTab == "ship")
			{
				buildableFactories_shipping.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
				
				retryingFactories_shipping.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
				idleFactories_shipping.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
			
				runningFactories_shipping.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
							
				unbuildableFactories_shipping.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
			}
			
			if(activeTab == "retry")
			{
				retryingFactories.ForEach(delegate(string stringline)
				{
					string[] spl = stringline.Split(breakstrings, System.StringSplitOptions.None);
					
					leftColMain += spl[0];
					rightColMain += spl[1];
					buttonsDef.Add(spl[2]);
					sortedFactoryIDs.Add(spl[3]);
				});
			}
		}
		
		// An empty list shows a single message row suited to the tab instead of a blank panel.
		if(leftColMain == string.Empty)
		{
			string messageHere = "Nothing to show";
			switch(activeTab)
			{
			case "retry" :
				messageHere = "No current shortages";
				break;
			case "idle" :
				messageHere = "All systems working";
				break;
			case "prod" :
				messageHere = "No production at this";
				break;
			}
			
			leftColMain = pTagSort + szS + "<color=#ffffffff>" + messageHere +  "</color></size>\n";
			rightColMain = pTagSortR + "\n";
		}
		// buttonsDef holds one id per row in row order, so the button component can line ids up
		// with the text lines.
		SendMessage("InitButtons",buttonsDef); 
		string useID = string.Empty;
		// The factory panel stays open only while bShowFactoryPanel is set, as selecting a row
		// leaves it. The tab buttons and most actions clear it, so the panel is hidden on the next
		// rebuild.
		if(bShowFactoryPanel)
		{
			useID = selectedFactoryDefID; //if doing from a button
		}else{
			GlobalData.MissionFactorySelected = string.Empty;
			SendMessage("SetHidden","Factory");
		}
		string[] readout = new string[3] {"Mission",leftColMain,rightColMain};
		SendMessage("InitReadout",readout);
		// A selected factory is always refreshed, even after the panel was hidden above, so its
		// data stays current.
		if(selectedFactoryDefID!=string.Empty)
		{
			
			FactoryData.lastFactory = selectedFactoryDefID;
			UpdateFactoryDetails(selectedFactoryDefID); //setup factory display or not
		}
	}
		
	/// <summary>
	/// Draws a coloured dash bar for a fraction clamped to 0 to 1. For example, 0.35 fills floor(20
	/// × 0.35) = 7 green dashes and 13 red ones. Values above 1 or below 0 give a full or empty
	/// bar.
	/// </summary>
	string QuickProgress(float percentraw)
	{
		float percent = Mathf.Min(1,percentraw);
		percent = Mathf.Max(0,percent);
		int fillCount = (int) Mathf.Floor(progressString.Length * percent);
		return "<color=#88ff88ff>" + progressString.Substring(0, fillCount) + "</color><color=#ff0000ff>" + progressString.Substring(0, progressString.Length-fillCount) + "</color>";
	}
	
	//Control functions from GUI WINDOW BUTTONS - Panel 1
		public void BuildFactory(string[] param) //start new building process
	{
		if(strSelectionState == "choosing")//do not accept build if a constrctor already firing
		{
			buildOne(param[2]);
			buildingRetry = 0;
			strSelectionState = "waitfornewfactory";
			GlobalData.WhyVisitPlanet = "build";
			SendMessage("SetHidden","Factory");
			bShowFactoryPanel = false;
			GlobalData.MissionFactorySelected = string.Empty;
			// Kept so a failed callback can resend the same request.
			strNewFactoryDefID = param[2]; // will add new factory of this type
			
			//prepare for a landing by getting the defintion
			objNewFactoryDef = GlobalData.getFactoryDef(strNewFactoryDefID);
			makeFactoryNode((string)objNewFactoryDef["name"]);
			newFactoryIsADelivery = false;
			if(objNewFactoryDef.ContainsKey("production_type"))
			{
				nDeliveryType = 0;
				// Both checks run in turn. A ToEarth definition overwrites the values a FromEarth
				// check would set.
				if((objNewFactoryDef["production_type"] as string) == "FromEarth")
				{
					newFactoryIsADelivery = true;
					nDeliveryType = 2;
					CurrentDeliveryMessage = FromEarthStartMessage;
					 
				} if((objNewFactoryDef["production_type"] as string) == "ToEarth")
				{
					newFactoryIsADelivery = true;
					nDeliveryType = 1;
					CurrentDeliveryMessage = ToEarthStartMessage;
				}
			}
			
			strNewFactoryCallbackKey = GlobalData.DataBaseHandler.addNewFactory(strNewFactoryDefID);
			
			GlobalData.WorldTimeRunning = false;
			// Makes Time.time greater than updateTime, so Update refreshes on the next frame.
			updateTime = Time.time-1;//refresh screen
		}
	}
	
	/// <summary>
	/// param[2] is an index into missionFactories. The ID variant below looks the factory up by
	/// factory_id instead.
	/// </summary>
	public void StartProduction(string[] param) //start new factory running
	{
		if(strSelectionState == "choosing")
		{
			int whatFactory = int.Parse(param[2]);
			FactoryData curFac = missionFactories[whatFactory];
			if(curFac != null)
			{
				bShowFactoryPanel = false;
				// The build options are worked out again after the change, because starting
				// production can change which factories can be built.
				curFac.StartProduction();
				calculateBuildOptions();
				GlobalData.WorldTimeRunning = false;
				updateTime = Time.time-1;//refresh screen
			}
		}
	}
	
	public void StartProductionID(string[] param) //start new factory running
	{
		if(strSelectionState == "choosing")
		{
			string whichFactory = param[2];
			FactoryData curFac = GlobalData.getFactory(whichFactory);
			if(curFac != null)
			{
				bShowFactoryPanel = false;
				curFac.StartProduction();
				calculateBuildOptions();
				GlobalData.WorldTimeRunning = false;
				updateTime = Time.time-1;//refresh screen
			}
		}
	}
	
	/// <summary>
	/// Unlike the start handlers, stopping leaves the world clock running state unchanged.
	/// </summary>
	public void StopProduction(string[] param) //idle this factory
	{
		if(strSelectionState == "choosing")
		{
			int whatFactory = int.Parse(param[2]);
			FactoryData curFac = missionFactories[whatFactory];
			if(curFac != null)
			{
				bShowFactoryPanel = false;
				curFac.GoIdle();
				calculateBuildOptions();
				updateTime = Time.time-1;//refresh screen
			}
		}
	}
	
	public void StopProductionID(string[] param) //idle this factory
	{
		if(strSelectionState == "choosing")
		{
			string whichFactory = param[2];
			FactoryData curFac = GlobalData.getFactory(whichFactory);
			if(curFac != null)
			{
				bShowFactoryPanel = false;
				curFac.GoIdle();
				calculateBuildOptions();
				updateTime = Time.time-1;//refresh screen
			}
		}
	}
	
	public void DismantleID(string[] param) //dismantle this factory
	{
		if(strSelectionState == "choosing")
		{
			string whichFactory = param[2];
			FactoryData curFac = GlobalData.getFactory(whichFactory);
			if(curFac != null)
			{
				bShowFactoryPanel = false;
				curFac.Dismantle();
				calculateBuildOptions();
				updateTime = Time.time-1;//refresh screen
			}
		}
	}
	
	/// <summary>
	/// Cancels a factory still being built and closes its detail panel, because the panel refers to
	/// a factory that is being removed.
	/// </summary>
	public void StopBuildingID(string[] param) //stop building this factory
	{
		if(strSelectionState == "choosing")
		{
			string whichFactory = param[2];
			FactoryData curFac = GlobalData.getFactory(whichFactory);
			if(curFac != null)
			{
				curFac.Unbuild();
				SendMessage("SetHidden","Factory");
				bShowFactoryPanel = false;
				GlobalData.MissionFactorySelected = string.Empty;
				calculateBuildOptions();
				updateTime = Time.time-1;//refresh screen
			}
		}
	}
	
	//upgrade facilities
		public void UpgradeFactory(string[] param) //upgrade a given factory
	{
		if(strSelectionState == "choosing")
		{
			int whatFactory = int.Parse(param[2]);
			//is this factory a valid one for the current mission
			FactoryData curFac = missionFactories[whatFactory];
			if(curFac != null)
			{
				int curFactoryPos = GlobalData.getFactoryOffset((string)curFac.getProp("factory_id"));
				if(curFactoryPos > -1)
				{
					
					strNewFactoryDefID = (string) curFac.getProp("factory_type");
					Dictionary<string, object> myFactoryDef = curFac.UpgradeAvailable();
					if(myFactoryDef != null)
					{
						SendMessage("SetHidden","Factory");
						bShowFactoryPanel = false;
						GlobalData.WhyVisitPlanet = "upgrade";
						intLastConstraintCount=0;
						strSelectionState = "waitfornewfactory";
						GlobalData.nSelectedFactory = curFactoryPos; //knowing where to upgrade
						strNewFactoryCallbackKey = GlobalData.DataBaseHandler.upgradeFactory(strNewFactoryDefID,(string)curFac.getProp("factory_id"));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Same as UpgradeFactory, but param[2] is a factory_id looked up through
	/// GlobalData.getFactory.
	/// </summary>
	public void UpgradeFactoryID(string[] param) //upgrade a given factory
	{
		if(strSelectionState == "choosing")
		{
			string whatFactory = param[2];
			//is this factory a valid one for the current mission
			FactoryData curFac = GlobalData.getFactory(whatFactory);
			if(curFac != null)
			{
				int curFactoryPos = GlobalData.getFactoryOffset((string)curFac.getProp("factory_id"));
				if(curFactoryPos > -1)
				{
					
					strNewFactoryDefID = (string) curFac.getProp("factory_type");
					Dictionary<string, object> myFactoryDef = curFac.UpgradeAvailable();
					if(myFactoryDef != null)
					{
						SendMessage("SetHidden","Factory");
						bShowFactoryPanel = false;
						GlobalData.WhyVisitPlanet = "upgrade";
						intLastConstraintCount=0;
						strSelectionState = "waitfornewfactory";
						GlobalData.nSelectedFactory = curFactoryPos; //knowing where to upgrade
						strNewFactoryCallbackKey = GlobalData.DataBaseHandler.upgradeFactory(strNewFactoryDefID,(string)curFac.getProp("factory_id"));
					}
				}
			}
		}
	}
	
	//this one no longer user controled, but instead automated by factory processes
	public void UpgradeFactoryOld(string[] param) //upgrade a given factory
	{
		if(strSelectionState == "choosing")
		{
			int whatFactory = int.Parse(param[2]);
			//is this factory a valid one for the current mission
			FactoryData curFac = missionFactories[whatFactory];
			if(curFac != null)
			{
				//if so then do the upgrade - reusing from GlobalData.PlayerFactories
				curFac.Upgrade();
				calculateBuildOptions();
				updateTime = Time.time-1;//refresh screen
			}
		}
	}
	
	public void UpgradeFactoryIDOld(string[] param) //upgrade a given factory
	{
		if(strSelectionState == "choosing")
		{
			string whatFactory = param[2];
			//is this factory a valid one for the current mission
			FactoryData curFac = GlobalData.getFactory(whatFactory);
			if(curFac != null)
			{
				//if so then do the upgrade - reusing from GlobalData.PlayerFactories
				curFac.Upgrade();
				calculateBuildOptions();
				updateTime = Time.time-1;//refresh screen
			}
		}
	}
		
	//repair options - exact same as upgrade, but one time cost
	public void RepairFactory(string[] param) //repair a given factory
	{
		if(strSelectionState == "choosing")
		{
			int whatFactory = int.Parse(param[2]);
			//is this factory a valid one for the current mission
			FactoryData curFac = missionFactories[whatFactory];
			if(curFac != null)
			{
				curFac.Repair();
				calculateBuildOptions();
				updateTime = Time.time-1;//refresh screen
			}
		}
	}
	
	public void RepairFactoryID(string[] param) //repair a given factory
	{
		if(strSelectionState == "choosing")
		{
			string whatFactory = param[2];
			//is this factory a valid one for the current mission
			FactoryData curFac = GlobalData.getFactory(whatFactory);
			if(curFac != null)
			{
				curFac.Repair();
				calculateBuildOptions();
				updateTime = Time.time-1;//refresh screen
			}
		}
	}
	
	
	
	// Update is called once per frame
	void Update () {
		if(!GlobalData.databaseInitReadDone)
		{
			return;
		}
		
		//intial and only run the first time - only added if nothing there when entering subscreen
		if(GlobalData.nSelectedMission == -1 && GlobalData.callBackData.ContainsKey(strNewMissionCallbackKey) && GlobalData.callBackData[strNewMissionCallbackKey] != null)
		{
			int whichMission = 0; //first mission
			MissionData mis = GlobalData.PlayerMissions[whichMission]; //get mission data object
			string whichPlanet = (string)mis.getProp("planet_id"); //planet type
			Dictionary<string, object> pDef = GlobalData.getPlanetDef(whichPlanet); //planet definition
			GlobalData.setFactoryDefsForPlanet(whichPlanet); //set the factory defs needed to allow factory building on that planet
			//static data
			GlobalData.nSelectedMission = whichMission;
			GlobalData.selectedPlayerMission = mis;
			GlobalData.selectedMissionPlanet = pDef;
			
			//reload level now ready
			Application.LoadLevel(Application.loadedLevel);
			return;
		}

		// The transit branch loads the "Planetary" scene once the world day reaches the arrival
		// day.
		if(inTransit >= 0)
		{
			if(GlobalData.WorldTime >= inTransit)
			{
				GlobalData.CurrentScreen = "planetary";
				StartCoroutine(GameMaster.fadeSoundsNoWait());
				Application.LoadLevel("Planetary");
			}else{
				//drift towards planet
				GlobalData.CurrentScreen = "transit";
				Vector3 cpos = actualPlanet.transform.position;
				// The ship moves 1 unit along z each frame, so its speed depends on frame rate.
				cpos.z += 1;
				actualPlanet.transform.position = cpos;
				GlobalData.planetPosition = cpos;
				
				float seconds = Time.time/10;
				// The camera circles the ship on an ellipse 50 by 40 units, at one radian every 10
				// seconds, which is about 63 seconds per lap.
				myCamera.localPosition = new Vector3(50*Mathf.Cos(seconds), 40*Mathf.Sin(seconds), -240);
				
				myCamera.LookAt(actualPlanet.transform.position);
			
				if(Time.time > updateTime)
				{
					// In transit the event display refreshes every 30 seconds, or sooner when a
					// handler resets updateTime.
					updateTime = Time.time + 30f; //refresh screen
					GameMaster.EventGUI();
				}
			}
		}else{
			GlobalData.CurrentScreen = "planetary";
			//has a proper mission been loaded
			if(currentMissionData!=null){
				GlobalData.planetPosition = actualPlanet.transform.position;
				
				//lerp camera from current position to set position
				Vector3 camPos = myCamera.position;
				
				//move planet into readiness mode
				if(!GlobalData.PlanetGrabbable)
				{
					// Each frame closes 5% of the gap between the camera and z = -1.7. A 220-unit
					// gap drops below the 0.001 threshold after about 240 frames, and then the
					// planet can be grabbed.
					camPos.z = 0.95f*(camPos.z + 1.7f) - 1.7f;
					myCamera.position = camPos;
					float distanceFromTarget = Mathf.Abs(-1.7f - (camPos.z));
					if(distanceFromTarget < 0.001)
					{
						
						GlobalData.PlanetGrabbable = true;
					}
				}
				// While the left mouse button is held the camera keeps its rotation. Otherwise
				// each frame it turns 95% of the way toward facing the origin.
				if(! Input.GetMouseButton(0))
				{
					Quaternion startRotation = myCamera.localRotation;
					myCamera.LookAt(new Vector3(0f,0f,0f));
				
	
					Quaternion endRotation = myCamera.localRotation;
			
					endRotation = Quaternion.Lerp(startRotation, endRotation, 0.95f);
					myCamera.localRotation = endRotation;
				}
				
				//refresh screen
				if(Time.time > updateTime)
				{
					// The planet readouts refresh every 15 seconds, or at once when a handler sets
					// updateTime back. strErrs collects how long each step took.
					updateTime = Time.time + 15f; //refresh screen
					string strErrs = string.Empty;
					float mCurTime2 = Time.realtimeSinceStartup;
					GameMaster.EventGUI();
					
					strErrs = strErrs + "EventGUI:" + (Time.realtimeSinceStartup - mCurTime2);
					mCurTime2 = Time.realtimeSinceStartup;
					UpdateMission();
						strErrs = strErrs +" UpdateMission:" + (Time.realtimeSinceStartup - mCurTime2);
					mCurTime2 = Time.realtimeSinceStartup;
					UpdateLocation();
					
					strErrs = strErrs +" UpdateLocation:" + (Time.realtimeSinceStartup - mCurTime2);
					mCurTime2 = Time.realtimeSinceStartup;
					UpdateResources();
					
					strErrs = strErrs +" UpdateResources:" + (Time.realtimeSinceStartup - mCurTime2);
					mCurTime2 = Time.realtimeSinceStartup;
					UpdateFactory();
					
					strErrs = strErrs +" UpdateFactory:" + (Time.realtimeSinceStartup - mCurTime2);
					
					// Slowdown is checked again only when a Maneuvering goal was found, since only
					// those missions change rotation.
					if(GlobalData.CurrentMissionChangesRotation) //refresh this when inside is shown
					{
						checkRotationChange(); //recheck for slowdown setting
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Saves the world clock and leaves for mission selection, but only in "choosing" mode, so a
	/// pending build cannot be abandoned.
	/// </summary>
	public void ReturnHome()
	{
		if(strSelectionState == "choosing")
		{
			GlobalData.DataBaseHandler.updatePlayerWorldClock();
			StartCoroutine(GameMaster.fadeSoundsNoWait());
			Application.LoadLevel("MissionSelection");
		}
	}
	
	public void startTime(string[] param) //start time for painfully slow testing clock
	{
		// Time runs exactly when param[2] is the text "False". Any other value stops it.
		GlobalData.WorldTimeRunning = (param[2] == "False");
	}
	
	/// <summary>
	/// The panel is closed and the refresh forced even when the jump itself is refused because the
	/// mode is not "choosing".
	/// </summary>
	public void TimeJump(string[] param) //forward time n days
	{
		updateTime = 0;
		bShowFactoryPanel = false;
		GlobalData.MissionFactorySelected = string.Empty; //do not show when rebuilding
		if(strSelectionState == "choosing")
		{
			int dayJump = int.Parse(param[2]);
			if(inTransit >= 0)
			{
				// In transit the requested day count is replaced by the days left, so the jump
				// lands on arrival. For example, arrival 120 at day 100 jumps 20.
				dayJump = (inTransit - GlobalData.WorldTime); //jump directly to landing point
			}
			
			GameMaster.accelerateTime(dayJump);
			
			UpdateMission();
		}
	}
	
	
	/// <summary>
	/// Each call plays ambient sound, labels visible facility nodes and draws the headers. In
	/// transit it shows the arrival countdown and returns early. On the planet it draws the tab
	/// buttons and then steps strSelectionState, which runs the build and upgrade wait, the level
	/// load and the goal popup.
	/// </summary>
	void OnGUI () {

		if(ambientPlayTime == -1)
		{
			// The first call starts the ambient loop. Later calls only move the timer forward 13
			// seconds.
			ambientPlayTime = Time.time + 1.0f;
			GameMaster.playSoundBackground("ambiencePlanetary");
		}else if(Time.time > ambientPlayTime)
		{
			ambientPlayTime = Time.time + 13.0f;
		}
		
		GUI_tools.toolTipStorage = string.Empty ; //gotta reset each frame
		GUI.skin = mySkin;
		//guest warning
		if(GlobalData.player_id == "-1" && !GlobalData.demoMode)
		{
			GUI.Label(new Rect((Screen.width / 2)-250,(Screen.height - 40),500,50),"<size=14><color=#FFFF00>(Anonymous player - no data is saved)</color></size>");
		}
		
		GUI.depth = -3000;
		if(GlobalData.PlanetGrabbable) //if planet positioned - do not report on the way in
		{
			// For each facility, a ray from the screen centre at the near plane toward the node
			// checks whether the node is in view. If the hit lands within 0.25 units of the node
			// it glows. Otherwise something, usually the planet, is in the way and the label is
			// drawn at 30% opacity.
			for(int factory = 0; factory < factoryGameObjects.Count; factory++)
			{
			//hit test
			Vector3 origin = UnityEngine.Camera.main.ScreenToWorldPoint( 
				                       new Vector3( UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2, UnityEngine.Camera.main.nearClipPlane ) );
		
			Vector3 direction = factoryGameObjects[factory].transform.position - origin;
			
			// Trace ray through scene
			UnityEngine.Ray ray = new Ray(origin,direction);
			
			// Cast ray to hit the colliders, return object into 'hit' structure
			UnityEngine.RaycastHit hit;
			
			if( UnityEngine.Physics.Raycast( ray, out hit ) )
			{ 
				// Screen points have y running upward while GUI rects have it running downward,
				// hence Screen.height - labelPos.y below.
				Vector3 labelPos = Camera.main.WorldToScreenPoint(factoryGameObjects[factory].transform.position);
				GUIContent labelContent = new GUIContent(factoryGameObjects[factory].name,"Robots have built and maintain this facility");
				if(Vector3.Distance(hit.transform.position, factoryGameObjects[factory].transform.position)<(0.25))
				{
					GUI_tools.GUILabelGlow(new Rect(labelPos.x-50,Screen.height-labelPos.y-30,100,30), labelContent,UnityEngine.GUI.skin.customStyles[13],new Color32(200, 210, 255, 255));
				}else{
					Color curColor = GUI.color;
					curColor.a = 0.3f;
					GUI.color = curColor;
					GUI.Label(new Rect(labelPos.x-50,Screen.height-labelPos.y-30,100,30), labelContent,UnityEngine.GUI.skin.customStyles[13]);
					GUI.color = Color.white;
				}
			}
				
			}
		}
		
		

		
		
		
		GUI.depth = 50;
		// The header area is the screen width minus 636, but never under 250 pixels.
		int w = Screen.width - 636;
		w = Mathf.Max(250, w);
		int xpos =270 ;
		float eHeight;
		int ypos = 5;
		if(inTransit >= 0)
		{
			int untilArrival = (inTransit - GlobalData.WorldTime);
			// Days left are never shown below zero, and "day" is used for exactly one.
			if(untilArrival < 0){untilArrival = 0;}
			string word = "days";
			
			if(untilArrival == 1){word ="day";}
			GUI_tools.GUILabelGlow(new Rect(xpos,ypos,w,30), "<size=28>MISSION '" + currentMissionName +"'\nIN TRANSIT.\nArrival in " + untilArrival + " " + word + ".</size>",mySkin.customStyles[4],new Color(0, 0, 0));
		
			eHeight = mySkin.customStyles[4].CalcHeight(new GUIContent("<size=28>MISSION '" + currentMissionName +"'\nIN TRANSIT.\nArrival in " + untilArrival + " " + word + ".</size>"), w);
			ypos = ypos + Mathf.RoundToInt(eHeight) - 10;
	
		GUI_tools.GUILabelGlow(new Rect(xpos,ypos,w,30), "<size=14>Select END TURN to step time forward.</size>",mySkin.customStyles[4],new Color(0, 0, 0));
		eHeight = mySkin.customStyles[4].CalcHeight(new GUIContent("<size=14>Select END TURN to step time forward.</size>"), w);
		ypos = ypos + Mathf.RoundToInt(eHeight) - 10;
		
		GUI_tools.GUILabelGlow(new Rect(xpos,ypos,w,30), "<size=14>or HOME switch view to earth.</size>",mySkin.customStyles[4],new Color(0, 0, 0));
		
			if(GameMaster.isTutorial && GameMaster.tutorialStep == 201)
			{
				GameMaster.tutorialTarget = new Rect(xpos,5,(float)w, (float)(ypos + 30));
				GameMaster.tutorialText = "Your mission information.";
				GameMaster.nextButton = true;
			}
		
			GameMaster._instance.TimeGUI(new Rect(Screen.width-375, 0, 50, 50));
			
			// Returning here skips the tabs and the state machine while in transit.
			return;
		}
		//basic mission stats
		UpdateTime();
		
		GUI.Label(new Rect(xpos,ypos,w,30), "<size=28>Mission: " + missionTitle.ToUpper() + "</size>",panelStyle2);
		eHeight = panelStyle2.CalcHeight(new GUIContent("<size=28>Mission: " + missionTitle.ToUpper() + "</size>"), w);
		ypos = ypos + Mathf.RoundToInt(eHeight) - 10;

		GUI.Label(new Rect(xpos,ypos,w,30), "<size=20>" + missionSubTitle1.ToUpper()+ "</size>",panelStyle2);
		eHeight = panelStyle2.CalcHeight(new GUIContent("<size=20>" + missionSubTitle1.ToUpper()+ "</size>"), w);
		ypos = ypos + 20;
	
		GUI.Label(new Rect(xpos,ypos,w,30), "<size=20>" + missionSubTitle2.ToUpper()+ "</size>",panelStyle2);
	
		if(isTutorialLesson)
		{
			GUI_tools.GUILabelGlow(new Rect(0,Screen.height-30,Screen.width, 30), "<size=20>MISSION SIMULATOR</size>",panelStyle);
		}
			// The tabs and state machine need a selected mission and its factory list.
			if(GlobalData.nSelectedMission == -1 || missionFactories == null) //only complete missions
			{
				return;
			}
		
		Color ideCol_ba = GUI.backgroundColor;
		Color ideCol_co = GUI.color;
		Color ideCol_cco = GUI.contentColor;
		
		Color ideCol_Green = new Color(0,1,0,1);
		Color ideCol_GrayM = new Color(0.5f,0.5f,0.5f,1);
		int buttonYpos = 70;
		
		if(activeTab=="all"){GUI.backgroundColor = ideCol_Green;}else{GUI.backgroundColor = ideCol_ba;}
		// In tutorials the tabs are drawn grey and clicks are ignored. Each accepted click closes
		// the factory panel and rebuilds the list at once.
		if(GUI.Button(new Rect(5,buttonYpos,50,30),new GUIContent("ALL","View all mission tasks, sorting new tasks at top"),mySkin.customStyles[12]) && ! isTutorialLesson)
		{
			GameMaster.playSound("bleep1");
			activeTab = "all";
			GlobalData.MissionFactorySelected = string.Empty;
			bShowFactoryPanel = false;
			UpdateMission();
		}
		
		if(isTutorialLesson)
		{
			GUI.contentColor = ideCol_GrayM;
			GUI.color = ideCol_GrayM;
		}
		
			if(activeTab == "ship" && ! isTutorialLesson){GUI.backgroundColor = ideCol_Green;}else{GUI.backgroundColor = ideCol_ba;}
			if(GUI.Button(new Rect(55,buttonYpos,50,30),new GUIContent("SHIP","View options for shipping resources"),mySkin.customStyles[12]) && ! isTutorialLesson)
			{
				GameMaster.playSound("bleep1");
				activeTab = "ship";
				GlobalData.MissionFactorySelected = string.Empty;
				bShowFactoryPanel = false;
				UpdateMission();
			}
		
			if(activeTab=="idle" && ! isTutorialLesson){GUI.backgroundColor = ideCol_Green;}else{GUI.backgroundColor = ideCol_ba;}
			if(GUI.Button(new Rect(155,buttonYpos,50,30),new GUIContent("IDLE","View all idle facilities"),mySkin.customStyles[12]) && ! isTutorialLesson)
			{
				GameMaster.playSound("bleep1");
				activeTab = "idle";
				GlobalData.MissionFactorySelected = string.Empty;
				bShowFactoryPanel = false;
				UpdateMission();
			}
			
			if(activeTab=="prod" && ! isTutorialLesson){GUI.backgroundColor = ideCol_Green;}else{GUI.backgroundColor = ideCol_ba;}
			if(GUI.Button(new Rect(105,buttonYpos,50,30),new GUIContent("PROD","View facilities which are active"),mySkin.customStyles[12])  && ! isTutorialLesson)
			{
				GameMaster.playSound("bleep1");
				activeTab = "prod";
				GlobalData.MissionFactorySelected = string.Empty;
				bShowFactoryPanel = false;
				UpdateMission();
			}
			
			if(activeTab=="retry" && ! isTutorialLesson){GUI.backgroundColor = ideCol_Green;}else{GUI.backgroundColor = ideCol_ba;}
			if(GUI.Button(new Rect(205,buttonYpos,50,30),new GUIContent("SHORT","View facilities which are idle due to resource shortage"),mySkin.customStyles[12])  && ! isTutorialLesson)
			{
				GameMaster.playSound("bleep1");
				activeTab = "retry";
				GlobalData.MissionFactorySelected = string.Empty;
				bShowFactoryPanel = false;
				UpdateMission();
			}
		
		GUI.backgroundColor = ideCol_ba;
		GUI.color = ideCol_co;
		GUI.contentColor = ideCol_cco;
			
			
		
		switch(strSelectionState)
		{
		case "choosing" : 
				stateBeforeGoalDetails = string.Empty;
				bShowGoalsDetail = false;
				break;
		case "waitfornewfactory" :
				stateBeforeGoalDetails = string.Empty;
				bShowGoalsDetail = false;
				GUI.depth = -2;
				
				if(! newFactoryIsADelivery)
				{
					int[] centPos = GlobalData.centeredOffset(RobotLandingMessage.width,RobotLandingMessage.height);
					GUI.DrawTexture(new Rect(centPos[0],centPos[1],RobotLandingMessage.width,RobotLandingMessage.height), RobotLandingMessage);
					GUI.Label(new Rect(centPos[0]+50,centPos[1]+10,185,110),"... Launch Sequence Started...", mySkin.customStyles[2]);
				}else{
					int[] centPos = GlobalData.centeredOffset(CurrentDeliveryMessage.width,CurrentDeliveryMessage.height);
					GUI.DrawTexture(new Rect(centPos[0],centPos[1],CurrentDeliveryMessage.width,CurrentDeliveryMessage.height), CurrentDeliveryMessage);
					GUI.Label(new Rect(centPos[0]+50,centPos[1]+10,185,110),"... Launch Sequence Started...", mySkin.customStyles[2]);
				}
				// The entry for this key must already exist in callBackData, because the indexer
				// is read directly. Success leads to "gotoplanet". A failure sends the same build
				// again until 10 failures have been counted.
				if( GlobalData.callBackData[strNewFactoryCallbackKey] != null)
				{
					//am done with call
					Dictionary<string, object> CallResults = (Dictionary<string, object>)( GlobalData.callBackData[strNewFactoryCallbackKey] ); //call results
					string CallStatus = CallResults["status"] as string; //note that this one comes back without brackets
	
					if(CallStatus == "ok") //good!
					{
						GlobalData._GameMaster.hidelongWaitMessage();
						// data holds the factory's position in GlobalData.PlayerFactories, which
						// the planet level uses through nSelectedFactory.
						int nPos = (int)CallResults["data"]; //id of factory is returned on construction value
						GlobalData.nSelectedFactory = nPos;
						FactoryData curFac = GlobalData.PlayerFactories[nPos];
							
						intLastConstraintCount = 0;
						if(((DataClass)curFac).myData.ContainsKey("constraint_count"))
						{
							intLastConstraintCount = (int)( curFac.getProp("constraint_count"));
						}
						curFac.preventProduction = false; //start running again
						if(strSelectionState == "waitfornewfactory")
						{
							strSelectionState = "gotoplanet";
						}else{
							strSelectionState = "autosolve";
						}
					}else{
						nRetryCount++;
						if(nRetryCount >= 10)
						{
							strSelectionState = "toomanyerrors";
						}else{
							strNewFactoryCallbackKey = GlobalData.DataBaseHandler.addNewFactory(strNewFactoryDefID);
						}
					}
				}else{
					// After newFactoryWaitTimeMax seconds without an answer, the long-wait message
					// is shown, and the request keeps waiting.
					float diffTime = Time.realtimeSinceStartup - GlobalData.DataBaseHandler.newFactoryStartTime;
					if(diffTime >= GlobalData.DataBaseHandler.newFactoryWaitTimeMax)
					{
						GlobalData._GameMaster.showlongWaitMessage();
					}
				}
				break;
			// Drawn with the automatic landing texture. Within this case the mode is never
			// "waitfornewfactory", so success always leads to "autosolve" instead of the planet
			// level.
			case "waitfornewfactoryauto" :
			stateBeforeGoalDetails = string.Empty;
				bShowGoalsDetail = false;
				GUI.depth = -2;
				
				if(! newFactoryIsADelivery)
				{
					int[] centPos = GlobalData.centeredOffset(RobotAutoLandingMessage.width,RobotAutoLandingMessage.height);
					GUI.DrawTexture(new Rect(centPos[0],centPos[1],RobotAutoLandingMessage.width,RobotAutoLandingMessage.height), RobotAutoLandingMessage);
				}else{
					int[] centPos = GlobalData.centeredOffset(CurrentDeliveryMessage.width,CurrentDeliveryMessage.height);
					GUI.DrawTexture(new Rect(centPos[0],centPos[1],CurrentDeliveryMessage.width,CurrentDeliveryMessage.height), CurrentDeliveryMessage);
				}
				if( GlobalData.callBackData[strNewFactoryCallbackKey] != null)
				{
					//am done with call
					Dictionary<string, object> CallResults = (Dictionary<string, object>)( GlobalData.callBackData[strNewFactoryCallbackKey] ); //call results
					string CallStatus = CallResults["status"] as string; //note that this one comes back without brackets
	
					if(CallStatus == "ok") //good!
					{
						int nPos = (int)CallResults["data"]; //id of factory is returned on construction value
						GlobalData.nSelectedFactory = nPos;
						if(strSelectionState == "waitfornewfactory")
						{
							strSelectionState = "gotoplanet";
						}else{
							strSelectionState = "autosolve";
						}
						SendMessage("SetHidden","Factory");
						updateTime = 0;
					}else{
						nRetryCount++;
						if(nRetryCount >= 10)
						{
							strSelectionState = "toomanyerrors";
						}else{
							strNewFactoryCallbackKey = GlobalData.DataBaseHandler.addNewFactory(strNewFactoryDefID);
						}
					}
				}
				break;
			// Shows the constraint count, runs autoSolve and moves on to waiting for the update
			// callback.
			case "retrynewfactory" : 
				stateBeforeGoalDetails = string.Empty;
				bShowGoalsDetail = false;
				GUI.depth = -2;
				int[] globalCentPos = GlobalData.centeredOffset(RobotLandingMessage.width,RobotLandingMessage.height);
				GUI.DrawTexture(new Rect(globalCentPos[0],globalCentPos[1],RobotLandingMessage.width,RobotLandingMessage.height), RobotLandingMessage);
				GUI.Label(new Rect(230,120,185,110), intLastConstraintCount.ToString(), mySkin.customStyles[2]);
					autoSolve();
					strSelectionState = "waitforautosolveupdateretryfactory";
					
				break;
			case "waitforautosolveupdateretryfactory" : 
				stateBeforeGoalDetails = string.Empty;
				bShowGoalsDetail = false;
				GUI.depth = -2;
				globalCentPos = GlobalData.centeredOffset(RobotLandingMessage.width,RobotLandingMessage.height);
				GUI.DrawTexture(new Rect(globalCentPos[0],globalCentPos[1],RobotLandingMessage.width,RobotLandingMessage.height), RobotLandingMessage);
				GUI.Label(new Rect(230,120,185,110), intLastConstraintCount.ToString() + "...", mySkin.customStyles[2]);
				// When the update answers, the build for the selected factory is retried with its
				// factory_id. The mode returns to the normal build wait, and buildingRetry goes up
				// by one.
				if( GlobalData.callBackData[strGameInstanceUpdateCallbackKey] != null)
				{
						buildingRetry = buildingRetry + 1;
						FactoryData curFac = GlobalData.PlayerFactories[GlobalData.nSelectedFactory];
						strSelectionState = "waitfornewfactory";
						strNewFactoryCallbackKey = GlobalData.DataBaseHandler.retryAddNewFactory(strNewFactoryDefID,(string)curFac.getProp("factory_id"));
					
						
						GlobalData.WorldTimeRunning = false;
						updateTime = Time.time-1;//refresh screen
				}
				break;
			case "ZombieAssault":
				stateBeforeGoalDetails = string.Empty;
				bShowGoalsDetail = false;
				GlobalData.WorldTimeRunning = false;
				//show building message
				GUI.depth = -2;
				globalCentPos = GlobalData.centeredOffset(RobotLandingMessage.width,RobotLandingMessage.height);
				GUI.DrawTexture(new Rect(globalCentPos[0],globalCentPos[1],RobotLandingMessage.width,RobotLandingMessage.height), RobotLandingMessage);
				GUI.Label(new Rect(globalCentPos[0]+50,globalCentPos[1]+10,185,110),"... Beginning Landing Sequence ...", mySkin.customStyles[2]);
				
				string strLoadLevel2;
	// Tutorial missions load "tutorialGame". Other missions load the planet id plus "Game", so
	// "Mars" loads "MarsGame".
	if(((string)GlobalData.selectedPlayerMission.getProp("planet_id")).ToString().StartsWith("Tutorial"))
	{
		strLoadLevel2 = "tutorialGame";
	}else{
		strLoadLevel2 = ((string)GlobalData.selectedPlayerMission.getProp("planet_id")).ToString() + "Game";
	}
	if(! alreadyLoading)
	{
		// If the streamed level is not ready yet, nothing starts and the check runs again on the
		// next OnGUI call.
		if(Application.CanStreamedLevelBeLoaded(strLoadLevel2))
		{
			alreadyLoading = true;
			StartCoroutine(GameMaster.fadeSoundsAndGo(strLoadLevel2));
		}
	}else{
		int prog = (int) (100 * Application.GetStreamProgressForLevel(strLoadLevel2));
		GUI.Label(new Rect(globalCentPos[0]+300,globalCentPos[1]+10,185,110),"Downloading: " + prog +"% Complete", mySkin.customStyles[2]);
	}
					
				break;
			case "gotoplanet" :
				stateBeforeGoalDetails = string.Empty;
				bShowGoalsDetail = false;
				GlobalData.WorldTimeRunning = false;
				
				//show building message
				GUI.depth = -2;
				globalCentPos = GlobalData.centeredOffset(RobotLandingMessage.width,RobotLandingMessage.height);
				GUI.DrawTexture(new Rect(globalCentPos[0],globalCentPos[1],RobotLandingMessage.width,RobotLandingMessage.height), RobotLandingMessage);
				GUI.Label(new Rect(globalCentPos[0]+50,globalCentPos[1]+10,185,110),"... Beginning Landing Sequence ...", mySkin.customStyles[2]);
					
					
	// Same level choice as in "ZombieAssault" above.
	string strLoadLevel;
	if(((string)GlobalData.selectedPlayerMission.getProp("planet_id")).ToString().StartsWith("Tutorial"))
	{
		strLoadLevel = "tutorialGame";
	}else{
		strLoadLevel = ((string)GlobalData.selectedPlayerMission.getProp("planet_id")).ToString() + "Game";
	}
	if(! alreadyLoading)
	{
		if(Application.CanStreamedLevelBeLoaded(strLoadLevel))
		{
			alreadyLoading = true;
			StartCoroutine(GameMaster.fadeSoundsAndGo(strLoadLevel));
		}
	}else{
		int prog = (int) (100 * Application.GetStreamProgressForLevel(strLoadLevel));
		GUI.Label(new Rect(globalCentPos[0]+300,globalCentPos[1]+10,185,110),"Downloading: " + prog +"% Complete", mySkin.customStyles[2]);
	}
					
				break;
		case "autosolve" :
			//show building message
				if(! newFactoryIsADelivery)
				{
				globalCentPos = GlobalData.centeredOffset(RobotAutoLandingMessage.width,RobotAutoLandingMessage.height);
				GUI.DrawTexture(new Rect(globalCentPos[0],globalCentPos[1],RobotAutoLandingMessage.width,RobotAutoLandingMessage.height), RobotAutoLandingMessage);
				}else{
				globalCentPos = GlobalData.centeredOffset(CurrentDeliveryMessage.width,CurrentDeliveryMessage.height);
				GUI.DrawTexture(new Rect(globalCentPos[0],globalCentPos[1],CurrentDeliveryMessage.width,CurrentDeliveryMessage.height), CurrentDeliveryMessage);
				}
				stateBeforeGoalDetails = string.Empty;
				bShowGoalsDetail = false;
			// autoSolve runs once, and the next frame moves on to waiting.
			autoSolve();
			strSelectionState = "waitforautosolveupdate";
			break;
		case "waitforautosolveupdate" : 
			stateBeforeGoalDetails = string.Empty;
				bShowGoalsDetail = false;
				//update with current numbers we what we estimated
				if(! newFactoryIsADelivery)
				{
				globalCentPos = GlobalData.centeredOffset(RobotAutoLandingMessage.width,RobotAutoLandingMessage.height);
				GUI.DrawTexture(new Rect(globalCentPos[0],globalCentPos[1],RobotAutoLandingMessage.width,RobotAutoLandingMessage.height), RobotAutoLandingMessage);
				}else{
				globalCentPos = GlobalData.centeredOffset(CurrentDeliveryMessage.width,CurrentDeliveryMessage.height);
				GUI.DrawTexture(new Rect(globalCentPos[0],globalCentPos[1],CurrentDeliveryMessage.width,CurrentDeliveryMessage.height), CurrentDeliveryMessage);
				}
				// When done, the mission factory list is reloaded, inventory cleared, build
				// options recomputed, the panel hidden and the list rebuilt, and the mode is back
				// to "choosing".
				if(strGameInstanceUpdateCallbackKey == string.Empty || GlobalData.callBackData[strGameInstanceUpdateCallbackKey] != null)
				{
					strSelectionState = "choosing";
					missionFactories = GlobalData.getMissionFactories(whatMissionID);
					inventory = new Dictionary<int, Dictionary<string, string>>();
					inventoryID = 0;
					//that is the end of Loading Dialog - can remove it from interface
					calculateBuildOptions();
					strSelectionState = "choosing";
					SendMessage("SetHidden","Factory");
					updateTime = 0;
					UpdateMission();
				}
		break;
		case "showgoals" : 
			// The popup shows the title and summary of the goal whose id matches the clicked link,
			// searched among this planet's goals. It needs an entry for the planet in
			// PlanetGoalsLookup.
			string strPlanetOfMission = (string)GlobalData.selectedMissionPlanet["planet_id"];
			if(strPlanetOfMission!=string.Empty)
			{
				
				List<string> goalsComplete = GlobalData.PlanetGoalsLookup[strPlanetOfMission];
				int yTop = 50;
				
				
				int xPosGoals = Screen.width - 600;
				int widthGoals = 300;
				int heightGoals = 250;
				int labHeight = 20;
				int scrolloffsetY = 50;
				int scrolloffsetX = 70;
				int goalRating = 60;
				string windowText = string.Empty;
				
				int goalsCompleteCount = goalsComplete.Count;
				GUI_tools.GUI_NiceRect(new Rect(xPosGoals,yTop,widthGoals, heightGoals),BlackBackgroundOpaque);
				GUI.Label(new Rect(xPosGoals, yTop+4, widthGoals-5, 50), "GOALS",mySkin.customStyles[5]);
				
					scrollPositionGoals = GUI.BeginScrollView(new Rect(xPosGoals+labHeight, yTop+scrolloffsetY, widthGoals-labHeight, heightGoals - (scrolloffsetY+50)), scrollPositionGoals, new Rect(0,0,widthGoals - scrolloffsetX, 130));
					int goalsPosition = 0; //y pos loop
					for(int goalsLoop = 0; goalsLoop < goalsCompleteCount; goalsLoop++)
					{
						string strID = goalsComplete[goalsLoop];
						Dictionary<string, object> curGoal = (Dictionary<string, object>) GlobalData.Goals[strID];

						if(curGoal["goal_id"].ToString() == strGoalIDClicked)
						{
							windowText = (string)curGoal["goal_title"] + ":\n" + curGoal["goal_summary"];
						}
					}
					
					// The label height is 75 pixels per goal, but the scroll view's content area
					// is fixed at 130 pixels high.
					UnityEngine.GUI.Label(new Rect(0,0, widthGoals - 45, goalsCompleteCount*75),windowText,mySkin.customStyles[3]);
					GUI.EndScrollView();
					if(GUI.Button(new Rect(xPosGoals+(widthGoals/2)-(50),yTop+heightGoals-40,105,36),new GUIContent("CLOSE","Close window"),mySkin.customStyles[12]))
					{
						GameMaster.playSound("button");
						// Restores the mode saved when the link was clicked, so a popup opened
						// during "choosing" returns to it.
						strSelectionState = stateBeforeGoalDetails;
						stateBeforeGoalDetails = string.Empty;
						bShowGoalsDetail = false;
					}
					
					
					
			}
			break;
		}

		// The time controls and tooltips are drawn after everything else so they sit on top.
		GameMaster._instance.TimeGUI(new Rect(Screen.width-375, 0, 50, 50));
		
		GUI_tools.ToolTips();
	}
	
	/// <summary>
	/// Lists a button label for each definition that CanBuildFactory says can be built, as
	/// "name@requirements". For example, a requirement array of {"Ore","40","2"} gives "(40) Ore,
	/// (2) Robots", one of {"","","3"} gives "(3) Robots", and no requirement gives just "name@".
	/// </summary>
	void calculateBuildOptions()
	{
		//update based on task to slim down buttons
		buildButtons = new List<string>();
		
		foreach(KeyValuePair<int, Dictionary<string, string>> item in buildList)
		{
			string strDefID = item.Value["factory_def_id"];// "are you allowed to build at all?"
			string ableToBuild = GlobalData.CanBuildFactory(strDefID,whatMissionID);
			if(ableToBuild == "ok")
			{
				string[] pRequired = GlobalData.getFactoryBuildReq(strDefID,whatMissionID);
				
				string addIn = string.Empty;
				if(pRequired[0] != string.Empty)
				{
					addIn = "(" + pRequired[1]+ ") " + pRequired[0];
				}
				if(pRequired[2] != string.Empty)
				{
					if(addIn == string.Empty)
					{
						addIn = "(" + pRequired[2] + ") Robots";
						
					}else{
						addIn = addIn + ", (" + pRequired[2] + ") Robots";
					}
				}
				
				string strBName = item.Value[keyName] + "@" + addIn;
				
				buildButtons.Add(strBName);
			}else{
				//cannot build b/c building something else
			}
		} 
	}
	
	/// <summary>
	/// Builds labels from buildList and inventory. A definition with no cost or cost "0" is listed
	/// if CanBuildFactory allows it. One with a cost is listed when any inventory item produces
	/// that resource.
	/// </summary>
	void calculateBuildOptionsOLD()
	{
		//update based on task to slim down buttons
		buildButtons = new List<string>();
		
		foreach(KeyValuePair<int, Dictionary<string, string>> item in buildList)
		{
			if(item.Value[keyBuildCost] == string.Empty || item.Value[keyBuildCost] == "0")
			{
				string ableToBuild = GlobalData.CanBuildFactory(item.Value["factory_def_id"],whatMissionID);
				if(ableToBuild == "ok"){
					buildButtons.Add(item.Value[keyName]);
				}else{
					//cannot build b/c building something else
				}
			}else{ // has a build requirement - look at inventory for it
				foreach(KeyValuePair<int, Dictionary<string, string>> invUnit in inventory)
				{
					if(invUnit.Value[keyProduces] == item.Value[keyBuildCost] || item.Value[keyBuildCost] == string.Empty)
					{
						buildButtons.Add(item.Value[keyName]);
					break;
					}
				}
			} 
		}
	}
	
	/// <summary>
	/// Adds to inventory every buildList entry whose name column equals the argument, all under the
	/// same inventoryID, then moves to the next id and recomputes build options.
	/// </summary>
	void buildOne(string aStr)
	{
		//run through list of build options, add "name" to the inventory list
		foreach(KeyValuePair<int, Dictionary<string, string>> item in buildList)
		{
			if(item.Value[keyName] == aStr)
			{
				inventory.Add(inventoryID, item.Value);
			}
		}
		
		//increment id
		inventoryID++;
		
		//redo button options
		calculateBuildOptions();
	}
	
	void autoSolve()
	{
	}
	
	/// <summary>
	/// Builds a plain-text report with a completion line, the planet's shown goals, this mission's
	/// factories with status and days left, and then mission and Earth resource quantities.
	/// </summary>
	string reportGen()
	{
		//is mission done?
		if(currentMissionData == null)
		{
			return string.Empty;
		}
		string reportRet = string.Empty;
		if(currentMissionData.MissionComplete)
		{
			reportRet = reportRet + "MISSION COMPLETE\n";
		}
		
		// The planet must have an entry in PlanetGoalsLookup, because it is read without a check.
		List<string> goalsComplete = GlobalData.PlanetGoalsLookup[whatPlanetID];
		int goalsCompleteCount = goalsComplete.Count;
		for(int goalsLoop = 0; goalsLoop < goalsCompleteCount; goalsLoop++)
		{
			Dictionary<string, object> curGoal = (Dictionary<string, object>) GlobalData.Goals[goalsComplete[goalsLoop]];
			if((string)curGoal["display"] != string.Empty)
			{
				reportRet = reportRet + "GOAL:" + curGoal["goal_title"] + " (" + curGoal["resource_id"] + " qty>= " + curGoal["quantity"] +")\n"; 
			}
		}
		
		
		int factories = GlobalData.PlayerFactories.Count;
		for(int factory = 0; factory < factories; factory++)
		{
			string strMID = (string)GlobalData.PlayerFactories[factory].getProp("mission_id");
			// Only factories belonging to the current mission are listed.
			if(strMID ==whatMissionID){
			//active mission only
				Dictionary<string, object> pDef = GlobalData.PlayerFactories[factory].myFactoryDef;
				reportRet = reportRet + "FACTORY:" + (string) pDef["name"] + " (" + ((string) GlobalData.PlayerFactories[factory].getProp("status")) + ") (days left=" + GlobalData.PlayerFactories[factory].DaysRemaining() + ")\n"; 
			}
		}
		
		List<ResourceData> res = GlobalData.getPlayerMissionResources(whatMissionID);
		factories = res.Count;
		for(int factory = 0; factory < factories; factory++)
		{
			ResourceData curRes = res[factory];
			reportRet = reportRet + "RESOURCE:" + curRes.getProp("resource_definition_id") + " : qty=" + curRes.getProp("quantity") + "\n"; 
		}
		
		res = GlobalData.getPlayerMissionResources("Earth");
		factories = res.Count;
		for(int factory = 0; factory < factories; factory++)
		{
			ResourceData curRes = res[factory];
			reportRet = reportRet + "EARTH RESOURCE:" + curRes.getProp("resource_definition_id") + " : qty=" + curRes.getProp("quantity") + "\n"; 
		}

		return reportRet;
	}
	
	// Panel 2 support - Actual Mission Display
	
	public void SelectFactory(string tStr)
	{
		//once shown, new data
		if(strSelectionState == "choosing")
		{
			bShowGoalsDetail = false;
			stateBeforeGoalDetails = string.Empty;
			selectedFactoryDefID = tStr;
			bShowFactoryPanel = true;
			GlobalData.MissionFactorySelected = tStr;
			FactoryData.lastFactory = selectedFactoryDefID;
			string[] st = generateFactoryDetails(selectedFactoryDefID);
			SendMessage("SetShown","Factory");
			SendMessage("InitFactoryDisplay",st); //setup factory display or not
		}
	}	
	
	/// <summary>
	/// Refreshes the panel contents without changing which factory is selected or whether the panel
	/// shows.
	/// </summary>
	public void UpdateFactoryDetails(string selectedFactoryDefID)
	{
		//send message to initialize the panel with appropriate buttons
		//is mission done? is factory running? button setups..etc..
		SendMessage("InitFactoryDisplay",generateFactoryDetails(selectedFactoryDefID)); //setup factory display or not
	}   
	
	
	
	/// <summary>
	/// Gets the panel text from FactoryData.getReport. A "-" prefix, or an id with no factory
	/// found, leads to a temporary unbuilt FactoryData with the definition type, the current
	/// mission and efficiency 1.0, so the report code can work as it does for a built one.
	/// </summary>
	public string[] generateFactoryDetails(string tStr)
	{
		//are they currently made?
		//which are okay to make?
		
		string id = tStr;
		
		FactoryData curFac = null;
		if(!id.StartsWith("-"))
		{
			curFac = GlobalData.getFactory(id);
		}else{
			id = tStr.Substring(1);
		}
		
		
		//info box
		if(curFac == null) //not built yet
		{
			Dictionary<string, object> worker = GlobalData.getFactoryDef(id);
			
			//send a blank build factory to give callehandling aaccess
			Dictionary<string, object> newWorker = new Dictionary<string, object>();
			
			newWorker["factory_type"] = id;
			newWorker["UNBUILT"] = 1; // is this unbuilt?
			newWorker["status"] = "unbuilt";
			//basic crutial items
			newWorker["mission_id"] = (string) ((DataClass)GlobalData.selectedPlayerMission).getProp(  "mission_id");
			newWorker["efficiency"] = 1.0f;
			curFac = new FactoryData(newWorker);
		}
		
		//refactored for GlobalData access
		return curFac.getReport();
	}
	
	/// <summary>
	/// Lets other components ask whether the current mission is a tutorial.
	/// </summary>
	public bool isTutorial()
	{
		return isTutorialLesson;
	}
}
