/*
 * Loads and saves the player's game state, either through a web server or, for the anonymous
 * player, through PlayerPrefs, and builds the shared GlobalData tables from bundled tab-separated
 * text assets. readData starts loading, and the server or saved-file reply arrives in a coroutine
 * that calls processInternalReadData. That method fills GlobalData.PlayerInfo and the raw factory,
 * mission and resource lists, then calls restoreData, which turns them into MissionData,
 * FactoryData and ResourceData objects. Later changes go through the updatePlayer methods: with a
 * server they only mark IDs in the update buffers, which checkBatchTime sends as one batch;
 * without one they save through saveSomething. Creation calls return a callback key at once and
 * later store a status dictionary under that key in GlobalData.callBackData, and most server
 * failures raise a SERVPROBLEM event and clear ServerActive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

/* 
	
Here is where the database would be called from. I probably will put all database accessor functions here
To use:
	var objDB:DataBase = gameObject.AddComponent(DataBase);
	objDB.methodname	

*/

public class DataBase : MonoBehaviour {
	/// <summary>
	/// Read only by addNewFactoryAuto, which sends it as forceID when it is non-empty. The
	/// bank_serv_getNewLevel overload has a parameter with the same name that hides this field, so
	/// that method never reads it.
	/// </summary>
	private string strForceGameInstance = "";
	/// <summary>
	/// Each of these three keys belongs to the most recent creation request of its kind. The reply
	/// coroutine reads the field when the reply arrives, so it writes its result under whatever key
	/// is current at that moment.
	/// </summary>
	private string strNewMissionCallbackKey;
	private string strNewFactoryCallbackKey;
	private string strNewResourceCallbackKey;
	/// <summary>
	/// Cleared by wait_UpdatePlayerMission; no shown code sets it to anything else.
	/// </summary>
	private string strWait_updatePlayerMission = "";
	/// <summary>
	/// Key under which Wait_GAMEINSTANCEUPDATERequest, or the offline branch of
	/// updateForGameInstance, stores the result of the last game-instance update.
	/// </summary>
	private string strWaitGameInstanceUpdate = "";
	/// <summary>
	/// Instance ID of the factory that an upgrade or retry reuses. addNewFactoryAuto sends it as
	/// reusefactory, and finishNewPlayerFactory uses it to find the factory to overwrite instead of
	/// adding a new one.
	/// </summary>
	private string strFactoryIDForRetry = "";
	/// <summary>
	/// Prefix for every server script address and, in the editor, for the image folder. Start may
	/// derive it from the page address, and readData replaces it in the editor and in demo mode.
	/// </summary>
	public string strServerBase = "";
	
	/// <summary>
	/// Trace of the address parsing done in Start, handed out by getServerBase in front of the
	/// server base.
	/// </summary>
	private string strdebuggy = "";
	private string strEditorServerBase = "http://localhost:8089/pellanix_localdemo/";

	public string strImageFolder = "tutorialimages/";
	public string strLiveFactoryData = "";
	public string strLiveMissionData = "";
	public string strLiveResourceData = "";
	
	private int externalFilesLoading = 0;
	
	/// <summary>
	/// Set to true only by internalReadData when the reply holds the section separator. Failure
	/// handlers set it back to false, and from then on every update method takes its local,
	/// PlayerPrefs-based branch.
	/// </summary>
	public bool ServerActive;
	/// <summary>
	/// Created on first use by addResourceChangeToBuffer. It maps a mission ID to a dictionary of
	/// resource ID to a change history string. Within this class it is read only by
	/// ShowResourceBuffer.
	/// </summary>
	public Dictionary<string, object> dctResourceChangesBuffer;
	/// <summary>
	/// Set by updatePlayerPrefs and cleared by updateWithBatch once the preferences string has been
	/// copied into the player part of the next batch.
	/// </summary>
	public bool bPlayerChanges;
	
	/// <summary>
	/// Raw dictionaries, one per record, taken from the server reply in processInternalReadData.
	/// When there is no server, restoreData refills them from PlayerPrefs. restoreData then turns
	/// every entry into a data object.
	/// </summary>
	public List<object> oRealFactoryData = new List<object>();
	public List<object> oRealMissionData = new List<object>();
	public List<object> oRealResourceData = new List<object>();
	
	/// <summary>
	/// These three dictionaries are used as sets: the key is a factory, mission or resource
	/// instance ID and the value is always "1". updateWithBatch reads each one and replaces it with
	/// a new empty dictionary, so IDs added while a request is in flight go into the next batch.
	/// </summary>
	public Dictionary<string, string> dctResourceUpdateBuffer = new Dictionary<string, string>();
	public Dictionary<string, string> dctFactoryUpdateBuffer = new Dictionary<string, string>();
	public Dictionary<string, string> dctMissionUpdateBuffer = new Dictionary<string, string>();
	
	/// <summary>
	/// Award names already forwarded to GlobalData.oAchievementsIncoming. Nothing clears it, so
	/// each award name is passed on at most once while this component lives.
	/// </summary>
	private Dictionary<string, string> dctAwardsGiven = new Dictionary<string, string>();
	
	/// <summary>
	/// Serialized batch parts built by updateWithBatch. They are cleared only when the reply
	/// arrives in wait_UpdateWithBatch or wait_UpdatePlain, not when the request is sent.
	/// </summary>
	private string strBatchFactoryUpdate = "";
	private string strBatchMissionUpdate = "";
	private string strBatchResourceUpdate = "";
	private string strBatchPlayerUpdate = "";
	
	public float resourceUpdateDelay = 5.0f;
	/// <summary>
	/// Minimum number of real-time seconds between two batch requests started by checkBatchTime.
	/// </summary>
	public float batchUpdateDelay = 15.0f;
	
	public string strServerLog = "";
	
	/// <summary>
	/// Game instance ID from the last factory-creation reply. gameInstanceSatisfied compares it
	/// with the factory's own ID and only logs any difference.
	/// </summary>
	public string strLastGameInstanceId = "";
	public float newFactoryWaitTimeMax = 20.0f;
	/// <summary>
	/// Real time at which the last factory request started; both factory reply handlers subtract it
	/// from the current time only to log how long the wait took.
	/// </summary>
	public float newFactoryStartTime = 0;

	public float newMissionWaitTimeMax = 20.0f;
	public float newMissionStartTime = 0;
	
	/// <summary>
	/// Player JSON saved in PlayerPrefs by an earlier anonymous session. readData reads it before
	/// PlayerPrefs may be wiped, so processInternalReadData can still carry its event history over
	/// to a newly signed-in player.
	/// </summary>
	public string localprefsfromlasttime = "";
	
	/// <summary>
	/// Derives the server base and the tutorial image folder from the address of the hosting page.
	/// DontDestroyOnLoad keeps this component, and with it every running coroutine and buffer,
	/// alive across scene loads.
	/// </summary>
	void Start () {
		DontDestroyOnLoad (this);

		string thisURL = Application.absoluteURL;
		GlobalData.debugIt("Absolutepath[" + thisURL + "]");

		string [] sep = new string[1];
		sep [0] = "/";

		// Splitting on "/" keeps empty parts. For example, a page address with parts "s:", "",
		// "h", "d", "p" gives len 5, sparts[len-2] is the folder "d", and the server base becomes
		// "s:" + "/" + "" + "/" + "h" + "/", which is scheme and host only.
		string [] sparts = thisURL.Split (sep, System.StringSplitOptions.None);
		int len = sparts.Length;
		strdebuggy += "|aurl parts count= " + len;
		// The server base is replaced only when the page sits in the one expected folder;
		// otherwise it keeps its inspector value, which readData may still replace.
		if (len > 1 && thisURL != "") {
			string strFolder = sparts [len-2];
			strdebuggy += "|fold= " + strFolder;
			if(strFolder == "circuitbotgame")
			{	
				strServerBase = sparts [0] + "/" + sparts [1] + "/" + sparts [2] + "/";
				strdebuggy += "|Changed strServerBase to " + strServerBase;
			}
		}

		// Start reads GlobalData._isEditor, which readData sets from Application.isEditor, so the
		// branch taken depends on whatever value the flag holds when Start runs.
		if (GlobalData._isEditor) {
			strImageFolder = strServerBase + strImageFolder;
		} 
		else {
			string newfold = "";
			for(int i=0;i<len-1;i++)
			{
				if(i==0)
					newfold = sparts[i];
				else
					newfold = newfold + "/" + sparts[i];
			}
			// An empty page address gives no parts to join, and then the image folder falls back
			// to the server base, as in the editor.
			if(newfold != "")
			{
				strImageFolder = newfold + "/" + strImageFolder;
			}
			else
			{
				strImageFolder = strServerBase + strImageFolder;
			}
		}

		strdebuggy += "|strServerBase= " + strServerBase ;

		GlobalData.debugIt("------------strServerBase----------");
		GlobalData.debugIt(strServerBase);

		GlobalData.debugIt(" --- image folder[" + strImageFolder + "]");
	}
	
	public bool readDataComplete = false;
	
	/// <summary>
	/// Starts loading player data. It picks the server base, remembers the last anonymous save, and
	/// then reads either locally or from the server; the data itself arrives later through
	/// processInternalReadData, which sets readDataComplete when it is done.
	/// </summary>
	public void readData() {
		if (Application.isEditor) {
			GlobalData._isEditor = true;
		} else {
			GlobalData._isEditor = false;
		}

		if (GlobalData._isEditor) {
			strServerBase = strEditorServerBase;
		} 
		string strLocal_player_id = GlobalData.defaultPlayerID;
		string strLocal_player_name = GlobalData.defaultPlayerName;

		// This must run before the DeleteAll below, because it is the only copy of the earlier
		// anonymous player data that survives the wipe.
		localprefsfromlasttime = PlayerPrefs.GetString("Player");

		if(GlobalData.demoMode)
		{
			GlobalData.debugIt("!!!! DEMO MODE IS SET!!! forcing server base to[http://localhost:8089/pellanix_localdemo/]");
			strServerBase = "http://localhost:8089/pellanix_localdemo/";
		}

		GlobalData.debugIt("=== playerprefs from last time ===:" + localprefsfromlasttime);
		if (localprefsfromlasttime != "") {
			// Only logged here. The actual merge of this data happens in processInternalReadData
			// once the server reply shows an empty preferences field.
			Dictionary<string,object> oldpreflocaldata = nullfix((Dictionary<string,object>)MiniJSON.Json.Deserialize(localprefsfromlasttime));
			foreach(KeyValuePair<string,object> tpair in oldpreflocaldata)
			{
				GlobalData.debugIt("== Key[" + tpair.Key + "]=[" + tpair.Value + "]");
			}
		}

		// In a live build outside demo mode, stored prefs are wiped on every start. The anonymous
		// path then finds an empty "Player" entry and starts a fresh anonymous player.
		if(!GlobalData.demoMode && !GlobalData._isEditor)
		{
			PlayerPrefs.DeleteAll();
		}


		{
			GlobalData.player_id = strLocal_player_id;
			GlobalData.player_name = strLocal_player_name;

			// A player ID of "-1" marks the anonymous player, who never talks to the data server
			// and keeps state in PlayerPrefs only.
			if(strLocal_player_id == "-1")
			{
				// ========================< READ FROM PREFS [anonymous] ===========================
				// anonymous mode - so read local data from playerprefs just like this worked before
				
				GlobalData.debugIt("-----------ANONYMOUS PLAYER--------------------");
				// Forcing this to false makes processInternalReadData take its anonymous branch,
				// whichever of the two paths below calls it.
				ServerActive = false;

				if(GlobalData.demoMode)
				{
					// In demo mode, a saved prefs file is fetched from the server base and copied
					// into PlayerPrefs before the anonymous load runs.
					string commandUrl = strServerBase + "circuitbot_prefs_save.txt";
					GlobalData.debugIt("[ReadData] demo mode, reading saved prefs file[" + commandUrl + "]");
					WWW www = new WWW(commandUrl);
					StartCoroutine(internalReadLocalPrefFile(www));
				}
				else
				{
					processInternalReadData("");
				}
			}
			else
			{
				// ========================< READ FROM SERVER ===========================
				// CONNECT TO THE SERVER AND DOWNLOAD DATA
				string commandUrl = strServerBase + "comm_servercheckanddata.php";
				logServer(commandUrl);
				GlobalData.debugIt("----->>>> readData url[" + commandUrl + "]");
				WWWForm form = new WWWForm();
				form.AddField("player_id", GlobalData.player_id);
				form.AddField("player_name", GlobalData.player_name);
				form.AddField("cookie", GlobalData.w_cookies);

				WWW playerScoreRequest = new WWW(commandUrl, form);
				StartCoroutine(internalReadData(playerScoreRequest));
			}
		}
	}

	/// <summary>
	/// Copies a demo save file into the four PlayerPrefs entries and then runs the anonymous load.
	/// The load runs even when the download fails, and it then uses whatever PlayerPrefs already
	/// hold.
	/// </summary>
	IEnumerator internalReadLocalPrefFile(WWW www)
	{
		yield return www;
		
		if (www.error == null)
		{
			string demo_prefstring = www.data;
			GlobalData.debugIt("[internalReadLocalPrefFile] SUCCESS - read saved prefs file");
			// The file must hold at least four parts joined by "_||_", in the order player,
			// missions, factories, resources; for example "P_||_M_||_F_||_R" stores "P" under
			// "Player". With fewer parts the indexing below throws and the load never happens.
			string [] sparts = demo_prefstring.Split(new string[] {"_||_"}, System.StringSplitOptions.None);
			PlayerPrefs.SetString("Player", sparts[0]);
			PlayerPrefs.SetString("GameMission", sparts[1]);
			PlayerPrefs.SetString("Factory", sparts[2]);
			PlayerPrefs.SetString("Resource", sparts[3]);

			// Refreshed so that a later merge of anonymous data sees the player data from the demo
			// file.
			localprefsfromlasttime = PlayerPrefs.GetString("Player");
		}
		else
		{
			GlobalData.debugIt("[internalReadLocalPrefFile] FAIL - read saved prefs file:" + www.error);
		}
		
		processInternalReadData("");

	}
	
	/// <summary>
	/// Checks the server's answer to the initial data request. Only a reply that contains the
	/// section separator switches the server on and goes on to processInternalReadData.
	/// </summary>
	IEnumerator internalReadData(WWW www) {
		yield return www;

		GlobalData.debugIt("----->>>> player DATAFROMSERVER:" + www.text);

		bool canContinue = true;
		string strError = " [RD ERROR: Read Data Problem]";
		
		if (www.error == null) 
		{
			GlobalData.debugIt("Server said:[" + www.text + "]");
			// A reply of exactly "0", or one that begins with "ERROR", counts as a refusal. The
			// ERROR text itself is carried into the event message.
			if(www.text=="0")
			{
				ServerActive = false;
				canContinue = false;
			}
			else if(www.text.IndexOf("ERROR")==0)				
			{
				ServerActive = false;
				canContinue = false;
				strError = " [RD ERROR:" + www.text + "]";
			}
			else
			{
				// The separator must appear somewhere in the reply, because
				// processInternalReadData splits on it and reads at least four sections.
				int sepoff = www.text.IndexOf("(__GAP__)");
				if(sepoff ==-1)
				{
					canContinue = false;
					ServerActive = false;
					strError = " [RD ERROR: Read Data Problem (formatting)]";
				}
				else
					ServerActive = true;
			}
		} 
		else
		{
			GlobalData.debugIt("ERROR: Server said:[" + www.error + "]" + www.url );
			canContinue = false;
			strError = " [RD ERROR: Communication problem ]";
		}
		
		// On failure no load happens at all: readDataComplete stays false, which also keeps
		// checkBatchTime from ever starting a batch.
		if(canContinue)
		{
			processInternalReadData(www.text);
		}
		else
		{

			Dictionary<string, object> eobj = new Dictionary<string, object>();
			eobj ["w_time"] = GlobalData.WorldTime;
			eobj ["type"] = "evt";
			eobj ["name"] = "servererror";
			GlobalData.addEvent ("SERVPROBLEM", eobj,true,strError);
		}
	}
	
	void Update () {
	}

	public void logServer(string str)
	{
	}
	
	/// <summary>
	/// Builds GlobalData's player state from raw data. With a server, rawtext holds the separated
	/// sections; without one, rawtext is ignored and the state comes from PlayerPrefs and bundled
	/// assets. Both branches end with restoreData, setupFromPlayerData and a goal check on every
	/// mission.
	/// </summary>
	public void processInternalReadData(string rawtext)
	{
		if (ServerActive) {
			// The server copy is authoritative, so local prefs are cleared and the raw lists
			// restarted before they are filled from this reply.
			PlayerPrefs.DeleteAll();
			oRealFactoryData = new List<object>();
			oRealMissionData = new List<object>();
			oRealResourceData = new List<object>();
			string [] sep = new string[1];
			sep[0] = "(__GAP__)";
			// Sections by index: 0 player JSON, 1 factory list, 2 mission list, 3 resource list,
			// optionally 4 home addresses and 5 a tutorial image table. Indexes 1 to 3 are read
			// without a length check, so the reply needs at least four sections.
			string [] sections = rawtext.Split(sep, System.StringSplitOptions.None);
			
			Dictionary<string, object> PIDic = new Dictionary<string, object>();
			// These defaults are used only when the player section has no "player" object; if the
			// object is present, PIDic is rebuilt from its fields alone.
			PIDic ["player_id"] = GlobalData.defaultPlayerID;
			PIDic ["player_name"] = GlobalData.defaultPlayerName;
			PIDic ["world_clock"] = 0;
			Dictionary<string, object> data = new Dictionary<string, object>();
			object odata = MiniJSON.Json.Deserialize(sections[0]);
			if(odata == null)
				data = new Dictionary<string, object>();
			else
				data = (Dictionary<string, object>) odata;

			if(data.ContainsKey("player"))
			{
				Dictionary<string, object> playerdata = (Dictionary<string, object>) data["player"];
				PIDic = new Dictionary<string, object>();
				foreach(KeyValuePair<string,object> o in playerdata)
				{
					string keyname = o.Key;
					// Counter fields arrive as 64-bit integers from MiniJSON and are narrowed with
					// convert64to32int, with null treated as 0. Every other field is kept as a
					// string, with null stored as "".
					switch(keyname)
					{
					case "total_points":
					case "world_clock":
					case "games_attempted":
					case "accumulated_time":
					case "solutions_found":
					case "first_to_play":
						if(o.Value==null)
						{
							int counter = 0;
							PIDic.Add (keyname,counter);
						}
						else
						{
							int counter =	GlobalData.convert64to32int((System.Int64) o.Value);
							PIDic.Add (keyname,counter);
						}
						break;
					default:
						if(o.Value==null)
						{
							PIDic.Add (keyname,"");
						}
						else
						{
							PIDic.Add (keyname,o.Value.ToString());
						}
						break;
						
					}
				}
				// total_points is added when the server left it out, because later score code
				// reads it as a number.
				if(!PIDic.ContainsKey("total_points"))
				{
					int totalPoints = 0;
					PIDic.Add ("total_points",totalPoints);
				}
			}
			
			
			// note - if the first time preferences have "" as the preferences, then get these.
			// and write them out next time
			// and remove mission data.
			// also set a global flag so that the whice tab largo doesn't show.
			if(PIDic.ContainsKey("preferences") && PIDic["preferences"]=="" && localprefsfromlasttime != "")
			{
				GlobalData.newUserWithLocalAnonData = true;
				Dictionary<string,object> oldpreflocaldata = nullfix((Dictionary<string,object>)MiniJSON.Json.Deserialize(localprefsfromlasttime));
				
				// The earlier anonymous preferences must hold an "ehist" string, because these
				// casts and lookups throw if the key is missing.
				string stringHeader = (string) oldpreflocaldata["preferences"];
				Dictionary<string,object> headerData =  (Dictionary<string,object>)MiniJSON.Json.Deserialize(stringHeader);
				string localEh = (string) headerData["ehist"];
				
				string [] tSeps = new string[] {"|"};
				string [] localEhSep = localEh.Split(tSeps,System.StringSplitOptions.None);
				int localEhSepL = localEhSep.Length;
				string newEh = "";
				for(int i=0;i<localEhSepL;i++)
				{
					// Entries starting with "GC" or "MC" are dropped and the rest are rejoined
					// with "|". For example, "A|GC1|B|MC2" becomes "A|B".
					if(localEhSep[i].IndexOf("GC") !=0 && localEhSep[i].IndexOf("MC") != 0)
					{
						if(newEh=="")
						{
							newEh = localEhSep[i];
						}
						else
						{
							newEh = newEh + "|" + localEhSep[i];
						}
					}
				}


				Dictionary<string,object> objNewHeader = new Dictionary<string, object>();
				objNewHeader["ehist"] = newEh;
				string jStringHeader = MiniJSON.Json.Serialize(objNewHeader);
				PIDic["preferences"] = jStringHeader;

				// The carried-over history means the player has already seen the introduction, so
				// the first-time overview and the tutorial images are switched off.
				GameMaster.showFirstTimeOverview = false;
				GameMaster.sawFirstTimeOverview = true;
				GameMaster.tutorialImagesOpen = false;
			}

			
			GlobalData.PlayerInfo = PIDic;
			if(GlobalData.PlayerInfo.ContainsKey("world_clock"))
				GlobalData.WorldTime = (int) GlobalData.PlayerInfo["world_clock"];
			
			if(GlobalData.PlayerInfo.ContainsKey("preferences"))
			{
				string jstring = (string) GlobalData.PlayerInfo["preferences"];
				// An empty preferences string is treated as an empty JSON object, so none of the
				// optional settings below are applied.
				if(jstring == "") jstring = "{}";
				object odataP = MiniJSON.Json.Deserialize(jstring);
				
				Dictionary<string, object> dataP = new Dictionary<string, object>();
				if(odataP !=null)
					dataP = (Dictionary<string, object>) odataP;
				
				if(dataP.ContainsKey("research"))
				{
					string strResearch = (string) dataP["research"];
					// research must be a plain integer string; int.Parse throws on anything else
					// and the rest of the load stops.
					int researchId = int.Parse(strResearch);
					GlobalData.setPlayerResearchId(researchId);
				}

				if(dataP.ContainsKey("autosort"))
				{
					string autoSort = (string) dataP["autosort"];
					if(autoSort=="1")
					{
						GlobalData.setPlayerAutoSort(true);
					}
					else
					{
						GlobalData.setPlayerAutoSort(false);
					}
				}

				if(dataP.ContainsKey("drawline"))
				{
					string drawLine = (string) dataP["drawline"];
					if(drawLine=="1")
					{
						GlobalData.setPlayerDrawLinePreference(true);
					}
					else
					{
						GlobalData.setPlayerDrawLinePreference(false);
					}
				}


				if(dataP.ContainsKey("volume"))
				{
					string savedVolume = (string) dataP["volume"];
					// An empty saved volume means full volume, 1.0. The value is also remembered
					// as the last saved volume so that an unchanged setting can be recognised
					// later.
					if(savedVolume=="")
					{
						GameMaster.inGameVolume=1.0f;
					}
					else
					{
						GameMaster.inGameVolume=(float) System.Convert.ToDecimal(dataP["volume"]);
					}
					GlobalData.lastSavedPlayerVolume = GameMaster.inGameVolume;
				}
				
			}
			
			// Each list element wraps the record under a key, as {"factory": {...}}. Only the
			// inner record is kept, with its null values replaced by "" through nullfix.
			List<object> factoryData = (List<object>) MiniJSON.Json.Deserialize(sections[1]);
			if(factoryData == null)
				factoryData = new List<object>();
			int entryCount = factoryData.Count;
			strLiveFactoryData = "";
			for(int i=0;i<entryCount;i++)
			{
				Dictionary<string, object> holder = (Dictionary<string, object>) factoryData[i];
				Dictionary<string, object> outdata = (Dictionary<string, object>) holder["factory"];
				outdata = nullfix(outdata);
				oRealFactoryData.Add(outdata);
			}

			List<object> missionData = (List<object>) MiniJSON.Json.Deserialize(sections[2]);
			if(missionData == null)
				missionData = new List<object>();
			entryCount = missionData.Count;
			strLiveMissionData = "";
			for(int i=0;i<entryCount;i++)
			{
				Dictionary<string, object> holder = (Dictionary<string, object>) missionData[i];
				Dictionary<string, object> outdata = (Dictionary<string, object>) holder["mission"];
				outdata = nullfix(outdata);
				oRealMissionData.Add(outdata);
			}

			List<object> resourceData = (List<object>) MiniJSON.Json.Deserialize(sections[3]);
			if(resourceData == null)
				resourceData = new List<object>();
			entryCount = resourceData.Count;
			strLiveResourceData = "";
			for(int i=0;i<entryCount;i++)
			{
				Dictionary<string, object> holder = (Dictionary<string, object>) resourceData[i];
				Dictionary<string, object> outdata = (Dictionary<string, object>) holder["resource"];
				outdata = nullfix(outdata);
				oRealResourceData.Add(outdata);
			}

			// Optional section 4 holds two home addresses under the keys "cbhome" and "vghome"; a
			// missing key leaves that GlobalData address as it was.
			if(sections.Length>4) 
			{
				// there are URLS to save
				Dictionary<string, object> homeUrlsData = nullfix((Dictionary<string, object>) MiniJSON.Json.Deserialize(sections[4]));
				if(homeUrlsData.ContainsKey("cbhome"))
				{
					GlobalData.URL_CircuitbotHome = (string) homeUrlsData["cbhome"];
				}
				if(homeUrlsData.ContainsKey("vghome"))
				{
					GlobalData.URL_SyvovioHome = (string) homeUrlsData["vghome"];
				}
			}

			// Optional section 5 is a table with one row per line and columns separated by
			// "_TAB_". Row 0 is a header and the last piece, after the final newline, is skipped:
			// "h\na\nb\n" splits into four pieces, so nrows is 3 and rows 1 and 2 are read.
			if(sections.Length>5) 
			{
				string rawImageData = sections[5].ToString();
				string [] rowSep = new string[1];
				rowSep[0] = "\n";

				string [] sectionSep = new string[1];
				sectionSep[0] = "_TAB_";

				string [] rows = rawImageData.Split(rowSep, System.StringSplitOptions.None);
				int nrows = rows.Length-1;
				
				for (int row = 1; row < nrows; row++) {
					string [] bits = rows[row].Split(sectionSep, System.StringSplitOptions.None);
					string scene = cleanstring(bits[0]);
					string url = cleanstring(bits[1]);
					// Each scene collects a list of image addresses, and a row for a scene already
					// seen appends to that scene's existing list.
					List<string> oldList = new List<string>();
					if(GlobalData.TutorialImageDict.ContainsKey(scene))
					{
						oldList = GlobalData.TutorialImageDict[scene];
						oldList.Add(url);
						GlobalData.TutorialImageDict[scene] = oldList;
					}
					else
					{
						oldList = new List<string>();
						oldList.Add(url);
						GlobalData.TutorialImageDict.Add(scene,oldList);
					}
				}
			}
			

			// restoreData must run first, because it builds PlayerMissions and the definition
			// tables that setupFromPlayerData and CheckGoals rely on.
			restoreData();
			GlobalData.setupFromPlayerData();
			// now check the goals
			int nlength = GlobalData.PlayerMissions.Count;
			for(int i=0;i<nlength;i++)
			{
				GlobalData.PlayerMissions[i].CheckGoals();
			}

			// The first batch waits a full batchUpdateDelay after loading, so the changes made
			// during setup are collected into one request.
			nextBatchUpdateTime = Time.realtimeSinceStartup + batchUpdateDelay;
			readDataComplete = true;
			GlobalData.databaseInitReadDone = true;
		}
		else // Load from anon data
		{
			// Anonymous path: the player record comes from PlayerPrefs and the tutorial table from
			// a bundled asset, and ServerActive stays false.
			string chkRes = PlayerPrefs.GetString("Player");

			if(chkRes=="")
			{
				// new anonymous player
				PlayerPrefs.DeleteAll();
				// A new anonymous player gets zeroed counters and default preferences written into
				// the existing PlayerInfo dictionary rather than a new one.
				GlobalData.PlayerInfo["player_id"] = GlobalData.defaultPlayerID;
				GlobalData.PlayerInfo["player_name"] = GlobalData.defaultPlayerName;
				GlobalData.PlayerInfo["world_clock"] =  0; 
				GlobalData.PlayerInfo["total_points"] = 0;
				GlobalData.PlayerInfo["games_attempted"] = 0;
				GlobalData.PlayerInfo["accumulated_time"] = 0;
				GlobalData.PlayerInfo["solutions_found"] = 0;
				GlobalData.PlayerInfo["first_to_play"] = 0;
				GlobalData.PlayerInfo["autosort"] = "0";
				GlobalData.PlayerInfo["drawline"] = "1";
				GlobalData.PlayerInfo["preferences"] = "";
			}
			else
			{
				// anon restoration of playerinfo
				Dictionary<string, object> PIDic = nullfix((Dictionary<string,object>) MiniJSON.Json.Deserialize(chkRes));
				Dictionary<string, object> PIDic2 = new Dictionary<string, object>();
				foreach(KeyValuePair<string,object> o in PIDic)
				{
					string keyname = o.Key;
					
					switch(keyname)
					{
					case "total_points":
					case "world_clock":
					case "games_attempted":
					case "accumulated_time":
					case "solutions_found":
					case "first_to_play":
						int counter =	GlobalData.convert64to32int((System.Int64) o.Value);
						PIDic2.Add (keyname,counter);
						break;
						default:
					PIDic2.Add (keyname,o.Value);
						break;
					}
				}
						// A saved record for a different player ID is discarded, and only the ID,
						// name and world clock are reset in PlayerInfo. A record without any
						// player_id key leaves PlayerInfo untouched.
						if (PIDic2.ContainsKey ("player_id")) {
							if ((string)PIDic2 ["player_id"] != GlobalData.defaultPlayerID) {
								PlayerPrefs.DeleteAll();
								GlobalData.PlayerInfo["player_id"] = GlobalData.defaultPlayerID;
								GlobalData.PlayerInfo["player_name"] = GlobalData.defaultPlayerName;
								GlobalData.PlayerInfo["world_clock"] =  0; 
							} else {
								GlobalData.PlayerInfo = PIDic2;
							}
						}
					
				

			}
			
			// The same scene-to-images table as server section 5, but read from the "tutorialdata"
			// asset with real tab separators. Row 0 and the piece after the last newline are
			// skipped in the same way.
			string tutorialTable = ((TextAsset)Resources.Load("tutorialdata")).text;
			string [] rowSep = new string[1];
			rowSep[0] = "\n";
			
			string [] sectionSep = new string[1];
			sectionSep[0] = "\t";
			
			string [] rows = tutorialTable.Split(rowSep, System.StringSplitOptions.None);
			int nrows = rows.Length-1;
			
			for (int row = 1; row < nrows; row++) {
				string [] bits = rows[row].Split(sectionSep, System.StringSplitOptions.None);
				string scene = cleanstring(bits[0]);
				string url = cleanstring(bits[1]);
				List<string> oldList = new List<string>();
				if(GlobalData.TutorialImageDict.ContainsKey(scene))
				{
					oldList = GlobalData.TutorialImageDict[scene];
					oldList.Add(url);
					GlobalData.TutorialImageDict[scene] = oldList;
				}
				else
				{
					oldList = new List<string>();
					oldList.Add(url);
					GlobalData.TutorialImageDict.Add(scene,oldList);
				}
				
			}

			restoreData();
			GlobalData.setupFromPlayerData();
			// now check the goals
			int nlength = GlobalData.PlayerMissions.Count;
			for(int i=0;i<nlength;i++)
			{
				GlobalData.PlayerMissions[i].CheckGoals();
			}
			readDataComplete = true;
			GlobalData.databaseInitReadDone = true;

		}
		// Cached counts for other code; they reflect the lists after restoreData and any resets
		// above.
		GlobalData.nPlayerMissions = GlobalData.PlayerMissions.Count;
		GlobalData.nPlanets = GlobalData.PlanetDefs.Count;
	}	

	void _dbReadData()
	{
	}
	
	/*-=----------FROM SERVER-=------------------------=--===-=--=--======--==- */
	
	public string addNewPlayerMission(string planet_id)
	{
		strNewMissionCallbackKey = GlobalData.newCallbackKey();
		newMissionStartTime = Time.realtimeSinceStartup;
		// Set before either branch, because both the reply handler and the offline path read the
		// planet's name and trip time from it.
		GlobalData.selectedMissionPlanet = GlobalData.getPlanetDef(planet_id);

		if (ServerActive) {
			// While this is true, checkBatchTime starts no batch, so no batch request overlaps the
			// mission creation; the reply handler clears it.
			waitingForServerResponse = true;
			string resids = "";
			string qty = "";
			if (GlobalData.MissionRequirementsLookup.ContainsKey (planet_id)) {
				List<string> reqlist = GlobalData.MissionRequirementsLookup [planet_id];
				int nrreqs = reqlist.Count;
				for (int j = 0; j < nrreqs; j++) {
					string reqid = reqlist [j];
					Dictionary<string, object> mobj = (Dictionary<string, object>)GlobalData.MissionRequirements [reqid];
					string resID = (string)mobj ["resource_id"];
					float resQty = (float)mobj ["quantity"];
					
					// Requirements naming goals or missions are conditions rather than resources,
					// so they are neither charged nor sent.
					if (resID.StartsWith ("GOAL_") || resID.StartsWith ("MISSION_")) {
						continue;
					}
					// The first resource sent starts the lists. resids and qty stay parallel comma
					// lists, for example "Fuel,Robots" with "10,5".
					if (resids == "") {
						resids = resID;
						qty = resQty.ToString ();
					} else {
						resids = resids + "," + resID;
						qty = qty + "," + resQty.ToString ();
					}
				}
			}
			
			
			
			// A fresh key replaces the one made at the top of the method. This is the key returned
			// to the caller and the one wait_createNewPlayerMission later writes under.
			strNewMissionCallbackKey = GlobalData.newCallbackKey ();
			string commandUrl = strServerBase + "comm_newmissionandresources.php";
			
			logServer (commandUrl);
			
			WWWForm form = new WWWForm ();
			
			form.AddField ("player_id", GlobalData.player_id);
			form.AddField ("planet_id", planet_id);
			form.AddField ("completion", "0");
			form.AddField ("is_complete", "0"); // not now, later
			// Arrival is the current world time plus the planet's trip length; for example,
			// WorldTime 40 and a trip of "12" send 52. The trip value must parse as an integer.
			form.AddField ("arrival", GlobalData.WorldTime + int.Parse (GlobalData.selectedMissionPlanet ["trip"].ToString ()));
			form.AddField ("resids", resids);
			form.AddField ("resQty", qty);
			form.AddField ("world_clock", GlobalData.WorldTime);
			
			// A throwaway MissionData with only planet_id set supplies the initial summary string
			// for the request.
			MissionData newmdata = new MissionData ();
			
			newmdata.setProp ("planet_id", planet_id);
			
			form.AddField ("summary", newmdata.getSummary ());
			form.AddField ("cookie", GlobalData.w_cookies);

			WWW newMissionRequest = new WWW (commandUrl, form);
			StartCoroutine (wait_createNewPlayerMission (newMissionRequest, planet_id));
			
			// existing code waits until this returns with a string id and then knows it's complete.
			// but this calls a co-routine to delay that return in this wait_function below.

			return strNewMissionCallbackKey;
		} 
		else 
		{
			StartCoroutine(wait_fakecreateNewPlayerMission(planet_id));
			return strNewMissionCallbackKey;
		}
	}

	/// <summary>
	/// Handles the server's answer to a new mission. On success it adds the mission and its
	/// resource records locally, queues the mission for the next batch and stores the index of the
	/// new mission under the callback key.
	/// </summary>
	IEnumerator wait_createNewPlayerMission(WWW www, string planet_id) {
		yield return www;

		waitingForServerResponse = false;
		string strError = " [NM ERROR: Server Problem]";
		bool gooddata = true;

		if (www.error == null) 
		{
			GlobalData.debugIt ("[createNewPlayerMission server returned] [" + www.text + "]");
			// Text starting with "error" is a script error and text starting with "<" is an HTML
			// page; both count as failure. An empty reply without a transport error also ends in
			// the failure branch, because the success branch needs non-empty text.
			if(www.text.StartsWith("error")) 
			{
				gooddata = false;
				strError = " [NM ERROR:" + www.text + "]";
			}
			if(www.text.StartsWith("<"))  // html error
			{
				gooddata = false;
				strError = " [NM ERROR: server error]";
			}
		} 
		else 
		{
			gooddata = false;
		}
		
		int newlen = 0;

		if (gooddata && www.text != "") {
			GlobalData.debugIt("--- Created Server Data ----");
			GlobalData.debugIt (www.text);
			
			Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize (www.text);
			int myCount = data.Count;
			GlobalData.debugIt (" Server returned " + myCount + " objects");
			
			// The reply must be a JSON object holding a "mission" object and a "resources" list,
			// because these casts throw otherwise.
			Dictionary<string, object> missionobj = (Dictionary<string, object>)data ["mission"];
			missionobj = nullfix (missionobj);
			
			string strMissId = (string)missionobj ["mission_id"];
			string strPlanetId = (string)missionobj ["planet_id"];
			string strPlayerId = (string)missionobj ["player_id"];
			GlobalData.debugIt ("  missionid[" + strMissId + "], planet[" + strPlanetId + "], player[" + strPlayerId + "]");
			
			// Since it was just created, we know it's at Earth
			GlobalData.selectedMissionPlanet = GlobalData.getPlanetDef (planet_id);
			MissionData mission = new MissionData ();
			
			mission.setProp ("mission_id", (string)missionobj ["mission_id"]);
			mission.setProp ("game_name", GlobalData.selectedMissionPlanet ["name"]);
			mission.setProp ("planet_id", (string)missionobj ["planet_id"]);
			mission.setProp ("completion", (string)missionobj ["completion"]);
			// arrival and is_complete arrive as 64-bit integers and must be present, because the
			// unboxing casts throw on a missing or null value.
			mission.setProp ("arrival", GlobalData.convert64to32int ((System.Int64)missionobj ["arrival"]));
			mission.setProp ("is_complete", GlobalData.convert64to32int ((System.Int64)missionobj ["is_complete"]));
			mission.setProp ("name", GlobalData.GenerateMissionName (mission));
			mission.setProp ("summary", "");
			
			mission.finishSetup ();
			
			GlobalData.PlayerMissions.Add (mission);
			GlobalData.nPlayerMissions = GlobalData.PlayerMissions.Count;
			newlen = GlobalData.PlayerMissions.Count - 1;
			// With a live server this save writes nothing, because saveSomething writes only for
			// the anonymous player; the mission reaches the server through the batch queued below.
			savePlayerMissions ();

			/* now, parse the resourceobj and create player resource lines */
			List<object> resourceObjList = (List<object>)data ["resources"];
			int nResources = resourceObjList.Count;
			
			for (int j = 0; j < nResources; j++) {
				Dictionary<string, object> resObj = (Dictionary<string, object>)resourceObjList [j];
				string missionid = (string)resObj ["mission_id"];
				string resourceid = (string)resObj ["resource_definition_id"];
				float newqty = (float)System.Convert.ToDecimal (resObj ["quantity"]);
				
				// since it was just created:
				int n = GlobalData.PlayerResources.Count;
				int recordOffset = -1;
				
				ResourceData rr;
				for (int i = 0; i < n; i++) {
					rr = GlobalData.PlayerResources [i];
					string rmissid = (string)rr.getProp ("mission_id");
					string rresid = (string)rr.getProp ("resource_definition_id");
					
					if (rmissid == missionid && rresid == resourceid) {
						recordOffset = i;
						break;
					}
				}
				if (recordOffset > -1) {
					rr = GlobalData.PlayerResources [recordOffset];
					rr.setProp ("quantity", newqty);
					GlobalData.PlayerResources [recordOffset] = rr;
				} else {
					Dictionary<string, object> resource = new Dictionary<string,object>();
					resource["resource_instance_id"] = (string)resObj["resource_instance_id"];
					resource["player_id"] = (string)resObj["player_id"];
					resource["mission_id"] = (string)resObj["mission_id"];
					resource["resource_definition_id"] = (string)resObj["resource_definition_id"];
					float amount = (float)System.Convert.ToDecimal(resObj["quantity"]);
					resource["quantity"] = amount;
					amount = (float)System.Convert.ToDecimal(resObj["maxquantity"]);
					resource["maxquantity"] = amount;
					
					ResourceData resData = new ResourceData(resource);
					GlobalData.PlayerResources.Add(resData);
				}
			}
			
			// Resetting the batch time lets the checkBatchTime call inside updatePlayerMission
			// send at once, since waitingForServerResponse was already cleared when the reply
			// arrived.
			nextBatchUpdateTime = 0.0f;
			updatePlayerMission (mission);
			
			newlen = GlobalData.PlayerMissions.Count - 1;
			Dictionary<string, object> newData = new Dictionary<string, object>();
			newData.Add ("status", "ok");
			newData.Add ("data", newlen);
			// The stored value is the index of the new mission in PlayerMissions, which the caller
			// can use to select it.
			GlobalData.callBackData [strNewMissionCallbackKey] = newData;
		} 
		else 
		{
			Dictionary<string, object> eobj = new Dictionary<string, object> ();
			eobj ["w_time"] = GlobalData.WorldTime;
			eobj ["type"] = "evt";
			eobj ["name"] = "servererror";
			GlobalData.addEvent ("SERVPROBLEM", eobj, true, strError);
			ServerActive = false;
			// No callback data is written on failure, so a caller polling its key never sees an
			// "ok" entry.
			yield break; // because it's done with the problem.
		}
	}

	/// <summary>
	/// Offline version of mission creation, run after a quarter-second delay. It builds the mission
	/// locally with a random ID, charges its resource costs to Earth and stocks the new mission
	/// with them.
	/// </summary>
	IEnumerator wait_fakecreateNewPlayerMission(string planet_id)
	{
		yield return new WaitForSeconds(.25f);

		GlobalData.selectedMissionPlanet = GlobalData.getPlanetDef(planet_id);
		GlobalData.debugIt("PLANET_ID=" + planet_id);
		// Random.Range with integer bounds excludes the upper bound, so the ID is a string from
		// "1" to "9999".
		string newMissionID = "" + Random.Range(1,10000).ToString();
		MissionData mission = new MissionData();
		
		mission.setProp("mission_id", newMissionID);
		mission.setProp("game_name", GlobalData.selectedMissionPlanet["name"]);
		mission.setProp("planet_id", planet_id);
		mission.setProp("completion", "0");
		mission.setProp("arrival", GlobalData.WorldTime + int.Parse(GlobalData.selectedMissionPlanet["trip"].ToString()));
		mission.setProp("is_complete", "0");
		mission.setProp("name", GlobalData.GenerateMissionName(mission));
		mission.setProp("summary", "");
		
		mission.finishSetup();
		
		GlobalData.PlayerMissions.Add(mission);
		GlobalData.nPlayerMissions = GlobalData.PlayerMissions.Count;
		int newlen = GlobalData.PlayerMissions.Count-1;
		
		savePlayerMissions();


		if(GlobalData.MissionRequirementsLookup.ContainsKey(planet_id))
		{
			List<string> reqList = GlobalData.MissionRequirementsLookup[planet_id];
			int nreqs = reqList.Count;
			for(int j=0;j<nreqs;j++)
			{
				string reqid = reqList[j];
				Dictionary<string, object> mobj = (Dictionary<string, object>)GlobalData.MissionRequirements[reqid];
				string resID = (string)mobj["resource_id"];
				float resQty = (float)mobj["quantity"];
				if(resID.StartsWith("GOAL_") || resID.StartsWith("MISSION_"))
				{
					continue;
				}
				
				// subtract resource cost from player mission
				float deductqty = -1*resQty;
				updatePlayerResource("Earth", resID, deductqty);
				if(resID != "Credits")
				{
					createNewPlayerResourceImmediate(newMissionID,resID,resQty);
				}
			}
		}

		Dictionary<string, object> newData = new Dictionary<string, object>();
		newData.Add("status", "ok");
		newData.Add("data", newlen);
		GlobalData.callBackData[strNewMissionCallbackKey] = newData;
	}

	/// <summary>
	/// Adds a resource record straight to PlayerResources with a random instance ID and the given
	/// quantity as its maximum, then saves resources. No server call is made and no callback key is
	/// set.
	/// </summary>
	public void createNewPlayerResourceImmediate(string missionid, string resourceid, float qty)
	{
		GlobalData.debugIt("createNewPlayerResourceImmediate missionid=" + missionid + " resourceid=" + resourceid + " qty=" + qty);
		Dictionary<string, object> resource = new Dictionary<string, object>();
		resource["resource_instance_id"] = Random.Range(1,10000).ToString();
		resource["player_id"] = GlobalData.player_id;
		resource["mission_id"] = missionid;
		resource["resource_definition_id"] = resourceid;
		resource["quantity"] = qty;
		resource["maxquantity"] = qty;
		
		ResourceData res = new ResourceData(resource);
		
		GlobalData.PlayerResources.Add(res);
		
		StartCoroutine(saveSomething("resources"));
	}

	/// <summary>
	/// Upgrade and retry both reuse an existing factory: the factory's instance ID is remembered,
	/// and retryGI is true, which asks the server for a new game instance for that same factory.
	/// </summary>
	public string upgradeFactory(string factory_def_id, string factory_instance_id)
	{
		GlobalData.debugIt("[DataBase.upgradeFactory] factory_def_id[" + factory_def_id + "] factory_instance_id[" + factory_instance_id + "]");
		strFactoryIDForRetry = factory_instance_id;
		return addNewFactoryAuto(factory_def_id, false, true);
	}

	public string retryAddNewFactory(string factory_def_id, string factory_instance_id)
	{
		GlobalData.debugIt("[DataBase.retryAddNewFactory] factory_def_id[" + factory_def_id + "] factory_instance_id[" + factory_instance_id + "]");
		strFactoryIDForRetry = factory_instance_id;
		return addNewFactoryAuto(factory_def_id, false, true);
	}

	/// <summary>
	/// A plain build: no reuse, so finishNewPlayerFactory adds a new FactoryData instead of
	/// updating an existing one.
	/// </summary>
	public string addNewFactory(string factory_def_id)
	{
		return addNewFactoryAuto(factory_def_id, false,false);
	}

	private bool bNewFactoryNewGameInstance = false;
	/// <summary>
	/// Requests a factory of the given definition for the selected mission and returns the callback
	/// key. bNewFactoryNewGameInstance carries the retry choice to finishNewPlayerFactory, which
	/// stores the factory's index in PlayerFactories under the key.
	/// </summary>
	public string addNewFactoryAuto(string factory_def_id, bool autoFlag, bool retryGI)
	{
		strNewFactoryCallbackKey = GlobalData.newCallbackKey();
		GlobalData.debugIt ("[addNewFactoryAuto] factory_def_id[" + factory_def_id + "] autoFlag[" + autoFlag +"] retryGI[" + retryGI +  "]strNewFactoryCallbackKey = " + strNewFactoryCallbackKey);
		newFactoryStartTime = Time.realtimeSinceStartup;
		bNewFactoryNewGameInstance = retryGI;

		if (ServerActive) {
			waitingForServerResponse = true;
			string commandUrl = strServerBase + "comm_newfactory.php";
			
			WWWForm form = new WWWForm ();
			form.AddField ("player_id", GlobalData.player_id);
			form.AddField ("mission_id", (string)GlobalData.selectedPlayerMission.getProp ("mission_id"));
			form.AddField ("factory_type", factory_def_id);
			form.AddField ("cookie", GlobalData.w_cookies);
			
			if (strForceGameInstance != "") {
				GlobalData.debugIt ("[addNewFactoryAuto] FORCING INSTANCE ID TO:" + strForceGameInstance);
				form.AddField ("forceID", strForceGameInstance);
			}
			
			Dictionary<string, object> fobj = GlobalData.getFactoryDef (factory_def_id);
			
			int tutorialFlag = 0;
			// A definition whose planet ID starts with "TUTORIAL", in any case, marks a tutorial
			// factory. Its name is sent with spaces turned into underscores, so "Intro Lab" is
			// sent as "Intro_Lab".
			if (fobj.ContainsKey ("planet_id") && ((string)fobj ["planet_id"]).ToUpper ().StartsWith ("TUTORIAL")) {
				tutorialFlag = 1;
				string tutorialName = ((string)fobj ["name"]).Replace (" ", "_");
				form.AddField ("tutorial", tutorialName);
				GlobalData.debugIt ("NEW TUTORIAL FACTORY: Name[" + tutorialName + "] planet id[" + (string)fobj ["planet_id"] + "]");
			}
			
			
			form.AddField ("location", "");
			form.AddField ("creation_date", GlobalData.WorldTime);
			form.AddField ("world_clock", GlobalData.WorldTime);
			
			// Tutorial factories never ask to reuse a factory, even on retry; the server is sent
			// the tutorial name instead.
			if(bNewFactoryNewGameInstance && tutorialFlag == 0)
			{
				form.AddField("reusefactory",strFactoryIDForRetry);
				GlobalData.debugIt ("[addNewFactoryAuto] strFactoryIDForRetry[" + strFactoryIDForRetry + "]");
			}
			
			WWW newFactoryRequest = new WWW (commandUrl, form);
			StartCoroutine (wait_createNewPlayerFactory (newFactoryRequest,factory_def_id));
			return strNewFactoryCallbackKey;
		} 
		else 
		{
			// NO SERVER - OFFLINE MODE
			finishNewPlayerFactory(false,"",factory_def_id);
			return strNewFactoryCallbackKey;
		}
	}

	/// <summary>
	/// Checks the raw server reply for a new factory and hands the result to
	/// finishNewPlayerFactory, except for a database error, which stops here without any callback
	/// entry.
	/// </summary>
	IEnumerator wait_createNewPlayerFactory(WWW www,string factory_def_id) {
		
		yield return www;
		string strServError = "";
		
		float elapsed = Time.realtimeSinceStartup - newFactoryStartTime;
		GlobalData.debugIt("NEW FACTORY DATA RETURNED AFTER " + elapsed);
		bool gooddata = true;
		string serverString = "";
		
		if (www.error == null) 
		{
			GlobalData.debugIt("wait_createNewPlayerFactory. Data returned[" + www.text + "]");
			// A reply starting with "error (1)" raises the server-problem event with the reply
			// text and switches the server off. No factory is created and no callback is written.
			if(www.text.StartsWith("error (1)")) 
			{
				// This is a mySQL error - probably a deadlock. Just freeze - nothing left behind. Tell player to retry
				Dictionary<string, object> eobj = new Dictionary<string, object> ();
				eobj ["w_time"] = GlobalData.WorldTime;
				eobj ["type"] = "evt";
				eobj ["name"] = "servererror";
				GlobalData.addEvent ("SERVPROBLEM", eobj,true,www.text);
				ServerActive = false;
				yield break; // because it's done with the problem.
			}
			
			// Any other reply must be a JSON object. Otherwise gooddata is false, and for a named
			// player finishNewPlayerFactory then raises a server-problem event.
			if(!www.text.StartsWith("{"))
			{
				GlobalData.debugIt("   return text doesn't start with { (should be), goodata = false");
				strServError = " [NF ERROR: wrong format]";
				gooddata = false;
				serverString = "";
			}
			else
			{
				serverString = www.text;
			}
		} 
		else 
		{
			GlobalData.debugIt("wait_createNewPlayerFactory Error[" + www.error + "]");
			gooddata = false;
		}
		
		finishNewPlayerFactory(gooddata,serverString,factory_def_id,strServError);
		
	}

	/// <summary>
	/// Creates or refreshes the factory from a server reply, or builds an offline factory for the
	/// anonymous player, then stores {status ok, data: factory index} under the factory callback
	/// key. A named player with no good data gets a server-problem event instead.
	/// </summary>
	public void finishNewPlayerFactory(bool gooddata, string serverString, string factory_def_id, string strServError = ""){
		
		waitingForServerResponse = false;
		string emptyArcsXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><arcs />";
		string strError = " [NF ERROR: server error]";
		if(strServError != "")strError = strServError;
		
		float elapsed = Time.realtimeSinceStartup - newFactoryStartTime;
		GlobalData.debugIt("NEW FACTORY WAIT TIME WAS " + elapsed);
		
		// The fallback index is the last factory; each branch below replaces it with the index
		// found by factory ID.
		int factoryOffset = GlobalData.PlayerFactories.Count-1;
		if(gooddata) 
		{
			GlobalData.debugIt ("wait_createNewPlayerFactory Ok!: " + serverString);
			Dictionary<string, object> data = (Dictionary<string, object>) MiniJSON.Json.Deserialize(serverString);
			
			if(((string)data["game_instance_data"]).IndexOf("null") > -1)
			{
				GlobalData.debugIt("GAME INSTANCE CONTAINS NULL------------");
				GlobalData.debugIt(serverString);
			}
			
			// played_count, complexity and constraint_count arrive as 64-bit integers and must be
			// present, because the unboxing casts throw otherwise.
			int played_count = GlobalData.convert64to32int((System.Int64) data["played_count"]);
			GlobalData.debugIt(">>>> PLAYED COUNT IS " + played_count);

			strLastGameInstanceId = (string)data["game_instance_id"];
			// Retry or upgrade: the existing factory keeps its ID and only its game-instance
			// fields are overwritten. Its points-to graph starts from the empty XML document
			// unless the reply carries a non-null one.
			if(bNewFactoryNewGameInstance) {
				// Change the data in that factory
				// server should have returned newgid if there wasn't a tutorial

				FactoryData curFactory = GlobalData.getFactory(strFactoryIDForRetry);
				// The new game instance ID, when the server sends one, becomes both the factory's
				// game_instance and game_instance_id and also the last known instance ID.
				if(data.ContainsKey("newgid"))
				{
					strLastGameInstanceId =(string) data["newgid"];
					curFactory.setProp("game_instance", strLastGameInstanceId);
					curFactory.setProp("game_instance_id", strLastGameInstanceId);
				}
				else
				{
					//tutorial, so use already given instance ID because it'll already be the same as the server's
				}
				
				curFactory.setProp("played_count", played_count);
				curFactory.setProp("game_instance_data", (string) data["game_instance_data"]);
				curFactory.setProp("complexity", GlobalData.convert64to32int((System.Int64) data["complexity"]));
				curFactory.setProp("constraint_count", GlobalData.convert64to32int((System.Int64) data["constraint_count"]));
				curFactory.setProp("game_dictionary", "");
				if(data.ContainsKey("game_dictionary"))
					curFactory.setProp("game_dictionary", (string) data["game_dictionary"]);
				curFactory.setProp("points_to_graph", emptyArcsXml);
				if(data.ContainsKey("points_to_graph"))
				{
					GlobalData.debugIt ("wait_createNewPlayerFactory - Points-to-graph sent in[" + (string) data["points_to_graph"]  + "]");
					if(data["points_to_graph"] != null)
					{
						curFactory.setProp("points_to_graph", (string) data["points_to_graph"]);
					}
				}
				
				factoryOffset = GlobalData.getFactoryOffset(strFactoryIDForRetry);

				GlobalData.debugIt("wait_createNewPlayerFactory - bNewFactoryNewgameInstance section. factoryid[" + strFactoryIDForRetry + "] factoryGID[" + curFactory.getProp("game_instance") + "] Reseting g_instanceid with new[" + strLastGameInstanceId + "]");
			}
			else
			{
				// New factory: every field is copied from the reply, so each key read here must
				// exist in it. Numbers are narrowed from 64-bit, and efficiency goes through
				// decimal to become a float.
				Dictionary<string, object> holder = new Dictionary<string, object>();
				holder ["factory_id"] = (string)data ["factory_id"];
				holder ["mission_id"] = (string)data ["mission_id"];
				holder ["player_id"] = (string)data ["player_id"];
				holder ["mission_id"] = (string)data ["mission_id"];
				holder ["factory_type"] = (string)data ["factory_type"];
				holder ["location"] = (string)data ["location"];
				holder ["efficiency"] = (float) System.Convert.ToDecimal (data ["efficiency"]);
				holder ["creation_date"] = GlobalData.convert64to32int ((System.Int64)data ["creation_date"]);
				holder ["production_progress"] = GlobalData.convert64to32int ((System.Int64)data ["production_progress"]);
				// satisfied arrives as a JSON boolean and is stored as 1 or 0, the form the batch
				// code and restoreData use.
				if ((bool)data ["satisfied"])
					holder ["satisfied"] = 1;
				else
					holder ["satisfied"] = 0;
				
				holder ["condition"] = (string)data ["condition"];
				holder ["status"] = (string)data ["status"];
				int auto = GlobalData.convert64to32int ((System.Int64)data ["auto"]); //1 for true, else is an uuid for game sensor data (aaargh)
				holder ["auto"] = auto;
				holder ["game_instance"] = (string)data ["game_instance_id"];
				holder ["game_instance_id"] = (string)data ["game_instance_id"];
				holder ["game_instance_data"] = (string)data ["game_instance_data"];
				
				holder ["game_dictionary"] = emptyArcsXml;
				if (data.ContainsKey ("game_dictionary"))
					holder ["game_dictionary"] = (string)data ["game_dictionary"];
				
				holder ["points_to_graph"] = "";
				if (data.ContainsKey ("points_to_graph")) {
					GlobalData.debugIt ("wait_createNewPlayerFactory - Points-to-graph sent in[" + (string)data ["points_to_graph"] + "]");
					if (data ["points_to_graph"] != null) {
						holder ["points_to_graph"] = (string)data ["points_to_graph"];
					}
				}
				
				holder ["complexity"] = GlobalData.convert64to32int ((System.Int64)data ["complexity"]);
				holder ["constraint_count"] = GlobalData.convert64to32int ((System.Int64)data ["constraint_count"]);
				holder ["played_count"] = played_count;
				
				FactoryData nFactory = new FactoryData (holder);
				GlobalData.PlayerFactories.Add (nFactory);
				// The index is looked up by factory ID after the add rather than taken from the
				// list count.
				factoryOffset = GlobalData.getFactoryOffset (holder ["factory_id"].ToString ());
			}
			
			
			
			
			Dictionary<string, object> newData = new Dictionary<string, object>();
			newData.Add ("status", "ok");
			newData.Add ("data", factoryOffset);
			// The save happens before the callback entry is written, so a caller that sees "ok"
			// finds the factory already saved to prefs for the anonymous player.
			savePlayerFactories ();
			GlobalData.callBackData [strNewFactoryCallbackKey] = newData;

			GlobalData.debugIt ("Wait_createNewPlayerFactory - key used to write globalData[" + strNewFactoryCallbackKey + "] factory offset=" + factoryOffset);
		} 
		else if (GlobalData.player_id == "-1") 
		{
			// offline: build the factory from the static game instance data in XML.01
			
			GlobalData.debugIt("wait_createNewPlayerFactory - using XML_Static.txt");
			// Offline factory: random ID, fixed complexity and counts, and the placeholder
			// instance ID "FAKE_12345". The level data is the text of the bundled "XML.01" asset.
			Dictionary<string, object> holder = new Dictionary<string, object>();
			holder ["factory_id"] = "" + Random.Range(1,10000).ToString();
			holder ["player_id"] = GlobalData.player_id;
			holder ["mission_id"] = (string)GlobalData.selectedPlayerMission.getProp ("mission_id");
			holder ["factory_type"] = factory_def_id;
			holder ["location"] = "";
			holder ["efficiency"] = 1.0f;
			holder ["creation_date"] = GlobalData.WorldTime;
			holder ["production_progress"] = 0;
			holder ["satisfied"] = 0;
			holder ["condition"] = "";
			holder ["status"] = "";
			holder ["complexity"] = 18;
			holder ["constraint_count"] = 18;
			holder ["auto"] = 1;
			holder ["played_count"] = 0;
			holder ["game_instance"] = "FAKE_12345";
			holder ["game_instance_id"] = "FAKE_12345";


			TextAsset ta = (TextAsset) Resources.Load("XML.01");
			holder ["game_instance_data"] = ta.text;
			

			holder ["game_dictionary"] = "";

			// A retry or upgrade reuses the factory it names, as the server branch does.
			if (bNewFactoryNewGameInstance)
			{
				GlobalData.getFactory(strFactoryIDForRetry).setProp("game_instance_data", ta.text);
				factoryOffset = GlobalData.getFactoryOffset(strFactoryIDForRetry);
			}
			else
			{
				FactoryData nFactory = new FactoryData (holder);
				GlobalData.PlayerFactories.Add (nFactory);
				factoryOffset = GlobalData.getFactoryOffset (holder ["factory_id"].ToString ());
			}

			Dictionary<string, object> newData = new Dictionary<string, object>();
			newData.Add ("status", "ok");
			newData.Add ("data", factoryOffset);
			savePlayerFactories ();
			GlobalData.callBackData [strNewFactoryCallbackKey] = newData;
		}
		else
		{
			// A named player without a good reply ends here. The error text is replaced by a fixed
			// message, the server is switched off and no callback entry is written.
			Dictionary<string, object> eobj = new Dictionary<string, object> ();
			eobj ["w_time"] = GlobalData.WorldTime;
			eobj ["type"] = "evt";
			eobj ["name"] = "servererror";
			strError = " [NF ERROR: server error 2]";
			GlobalData.addEvent ("SERVPROBLEM", eobj,true,strError);
			ServerActive = false;
		}
	}

	/// <summary>
	/// Saves the player record locally through saveSomething with an empty kind, which writes only
	/// PlayerInfo, and marks the preferences for the next batch.
	/// </summary>
	public void updatePlayerPrefs()
	{
		GlobalData.debugIt ("[updatePlayerPrefs step 1 - starting]");
		StartCoroutine (saveSomething (""));

		bPlayerChanges = true;
	}

	
	/// <summary>
	/// Reads a reply as JSON and forwards any "achievements" list to handleAchievements; a reply
	/// that does not parse is only logged.
	/// </summary>
	IEnumerator wait_UpdatePlayerPrefs(WWW www) {
		yield return www;
		if (www.error == null) 
		{
			GlobalData.debugIt ("??????? wait_UpdatePlayerPrefs Ok: " + www.text);
			Dictionary<string, object> updata = (Dictionary<string, object>) MiniJSON.Json.Deserialize(www.text);
			if(updata == null)
			{
				GlobalData.debugIt ("??????? 2: Couldn't deserialize");
			}
			else
			{
				if(updata.ContainsKey("achievements"))
				{
					List<object> achlist = (List<object>) updata["achievements"];
					handleAchievements(achlist);
					
				}
			}
			
			GlobalData.debugIt(" %%%%%%%%%%%%%%%%%%%%% GlobalData.oAchievementsIncoming.Count=" + GlobalData.oAchievementsIncoming.Count);
			
		} 
		else 
		{
			GlobalData.debugIt("??????? wait_UpdatePlayerPrefs Error: " + www.error);
		}
	}
	


	/// <summary>
	/// Each achievement must be a dictionary with a "name" string. All its values are turned into
	/// strings and queued once in GlobalData.oAchievementsIncoming; later copies with the same name
	/// are ignored.
	/// </summary>
	public void handleAchievements(List<object> achlist) {
		
		int numA = achlist.Count;
		GlobalData.debugIt ("!!! ACHIEVEMENTS RECIEVED !! count=" + numA);
		// check for new achievements
		
		for (int j = 0; j < numA; j++) {
			Dictionary<string, object> oBit = (Dictionary<string, object>)achlist [j];
			string strAwardName =  (string)oBit["name"];
			
			if (!dctAwardsGiven.ContainsKey(strAwardName)){
				dctAwardsGiven[strAwardName] = "1";
				Dictionary<string, string> incomingAwd = new Dictionary<string, string>();
				foreach(KeyValuePair<string, object> o in oBit)
				{
					incomingAwd[o.Key] = o.Value.ToString();
					GlobalData.debugIt("       (" + j + ") [" + incomingAwd[o.Key] + "]");
				}
				GlobalData.oAchievementsIncoming.Add(incomingAwd);
			} 
		}
	}
	/// <summary>
	/// Saves locally first and then, with a server, sends the world clock directly instead of
	/// waiting for a batch.
	/// </summary>
	public void updatePlayerWorldClock()
	{
		StartCoroutine (saveSomething (""));
		if(ServerActive) {
			string commandUrl = strServerBase + "comm_updateplayerworldclock.php";
			logServer(commandUrl);
			WWWForm form = new WWWForm();
			form.AddField("player_id", GlobalData.player_id);
			form.AddField("world_clock", GlobalData.WorldTime);
			form.AddField ("cookie", GlobalData.w_cookies);
			WWW updatePlayerRequest = new WWW(commandUrl, form);
			StartCoroutine(wait_UpdatePlayerWorldClock(updatePlayerRequest));
		}
	}

	IEnumerator wait_UpdatePlayerWorldClock(WWW www) {
		yield return www;
		if (www.error == null) {
		}
	}
	
	// Local changes are buffered here and sent in bulk by updateWithBatch.
	public void updatePlayerFactory(FactoryData objfactory)
	{
		if (ServerActive) {
			string objfactoryid = (string)objfactory.getProp ("factory_id");
			if (!dctFactoryUpdateBuffer.ContainsKey (objfactoryid)) {
				dctFactoryUpdateBuffer.Add (objfactoryid, "1");
			}
						checkBatchTime ();
		} else {
						savePlayerFactories ();
		}
	}
	
	IEnumerator wait_UpdatePlayerFactory(WWW www) {
		yield return www;
		if (www.error == null) {
		} 
	}

	/// <summary>
	/// True from the moment a batch starts until its reply is handled successfully. While it is
	/// set, checkBatchTime starts no new batch.
	/// </summary>
	private bool bProcessingBatch = false;
	public int batchUpdateCounter = 0;
	public bool resourceUpdatesWaiting = false;
	public float nextResourceTransmissionTime = 0;
	/// <summary>
	/// Real time before which checkBatchTime will not start a batch. Setting it to 0 lets the next
	/// check through.
	/// </summary>
	private float nextBatchUpdateTime = 0;
	public bool waitingForServerResponse = false;
	public bool gameIsClosing = false;

	/// <summary>
	/// Starts a batch only when no end turn is running, the first load has finished and the delay
	/// has passed. For example, with a delay of 15 and a check at 100 s, the next one can run at
	/// 115 s. The slot is used up even when a batch is still in flight, and then the buffered IDs
	/// wait for a later call.
	/// </summary>
	public void checkBatchTime() {
		if (GlobalData.bEndTurnRunning == false) {
			if (readDataComplete && Time.realtimeSinceStartup >= nextBatchUpdateTime) {
				nextBatchUpdateTime = Time.realtimeSinceStartup + batchUpdateDelay;
			
				if (bProcessingBatch == false && waitingForServerResponse == false) {
					bProcessingBatch = true;
					updateWithBatch ();
					return;
					
				}
			}
		}
	}
	/**
	 * This forces a batch update on the server, but is only used when the game
	 * is landing to return to earth. This is so that the new data is in the database
	 * just in case the user quits now.
	 */
	public void forceBatchUpdate(){
		GlobalData.debugIt("[Database.forceBatchUpdate]");
	   	nextBatchUpdateTime = 0.0f;
		checkBatchTime();
	}
	
	/// <summary>
	/// Serializes every buffered factory, mission and resource from its current in-memory state and
	/// sends them all in one request. The player part is built before the server check, so the
	/// anonymous path can send it too.
	/// </summary>
	public void updateWithBatch() {
		GlobalData.debugIt ("[updateWithBatch] ==========================================");

		string strLogTypes = "";

		if(bPlayerChanges) {
			strBatchPlayerUpdate = "{}";
			if(GlobalData.PlayerInfo.ContainsKey("preferences"))
			{
				strBatchPlayerUpdate = (string) GlobalData.PlayerInfo["preferences"];
				if(strBatchPlayerUpdate == "") strBatchPlayerUpdate = "{}";
			}
			strLogTypes += "p ";
			bPlayerChanges = false;
		}

		if (ServerActive) {
			// Each record becomes "key:::value" pairs joined by "###", and records are joined by
			// "_f_", "_m_" or "_r_". For example, two factories give
			// "factory_id:::12###factory_type:::A..._f_factory_id:::13###...".
			foreach (KeyValuePair<string, string> kvp in dctFactoryUpdateBuffer)
			{
				string strkvp = "";
				string strFactoryID = kvp.Key;
				FactoryData objFactory = GlobalData.getFactory(strFactoryID);
				// An ID whose object no longer exists is skipped and is lost when the buffer is
				// replaced below.
				if(objFactory == null)
				{
					continue;
				}
				
				strkvp = "factory_id" + ":::" + strFactoryID;
				strkvp = strkvp + "###" + "factory_type" + ":::" + (string) objFactory.getProp("factory_type");
				strkvp = strkvp + "###" + "production_progress" + ":::" + objFactory.getProp("production_progress").ToString();
				strkvp = strkvp + "###" + "creation_date" + ":::" + objFactory.getProp("creation_date").ToString();
				strkvp = strkvp + "###" + "satisfied" + ":::" + objFactory.getProp("satisfied").ToString();
				strkvp = strkvp + "###" + "condition" + ":::" + (string) objFactory.getProp("condition");
				strkvp = strkvp + "###" + "status" + ":::" + (string) objFactory.getProp("status");
				strkvp = strkvp + "###" + "auto" + ":::" + objFactory.getProp("auto").ToString();
				strkvp = strkvp + "###" + "efficiency" + ":::" + objFactory.getProp("efficiency").ToString();
				
				// factory stuff
				if(strBatchFactoryUpdate == "")
				{
					strBatchFactoryUpdate = strkvp;
				}
				else
				{
					strBatchFactoryUpdate = strBatchFactoryUpdate + "_f_" + strkvp;
				}
			}
			
			// Replacing the dictionaries instead of clearing them means IDs marked during the
			// request land in the next batch.
			dctFactoryUpdateBuffer = new Dictionary<string, string>();
			
			
			foreach(KeyValuePair<string, string> kvp in dctMissionUpdateBuffer)
			{
				string strkvp = "";
				
				string strMissionID = kvp.Key;
				MissionData objMission = GlobalData.getMissionData(strMissionID);
				if(objMission == null)
				{
					continue;
				}
				
				strkvp = "mission_id" + ":::" + (string) objMission.getProp("mission_id");
				strkvp = strkvp + "###" + "name" + ":::" + (string) objMission.getProp("name");
				strkvp = strkvp + "###" + "completion" + ":::" + (string) objMission.getProp("completion");
				strkvp = strkvp + "###" + "arrival" + ":::" + objMission.getProp("arrival").ToString();
				strkvp = strkvp + "###" + "is_complete" + ":::" + objMission.getProp("is_complete").ToString();
				strkvp = strkvp + "###" + "summary" + ":::" + objMission.getSummary();
				
				// mission stuff
				if(strBatchMissionUpdate == "")
				{
					strBatchMissionUpdate = strkvp;
				}
				else
				{
					strBatchMissionUpdate = strBatchMissionUpdate + "_m_" + strkvp;
				}
			}
			
			dctMissionUpdateBuffer = new Dictionary<string, string>();
			
			foreach(KeyValuePair<string, string> kvp in dctResourceUpdateBuffer)
			{
				string strkvp = "";
				
				string strResourceInstanceID = kvp.Key;
				ResourceData objRes = GlobalData.getResource(strResourceInstanceID);
				if(objRes == null)
				{
					continue;
				}
				
				strkvp = "resource_instance_id" + ":::" + (string) objRes.getProp("resource_instance_id");
				strkvp = strkvp + "###" + "quantity" + ":::" + objRes.getProp("quantity").ToString();
				strkvp = strkvp + "###" + "maxquantity" + ":::" + objRes.getProp("maxquantity").ToString();
				
				if(strBatchResourceUpdate == "")
				{
					strBatchResourceUpdate = strkvp;
				}
				else
				{
					strBatchResourceUpdate = strBatchResourceUpdate + "_r_" + strkvp;
				}
			}
			
			dctResourceUpdateBuffer = new Dictionary<string, string>();
			
			// With nothing to send, the batch flag is released at once and no request is made.
			if(strBatchFactoryUpdate == "" 
			   &&  strBatchMissionUpdate == "" 
			   && strBatchResourceUpdate == "" 
			   && strBatchPlayerUpdate == "") 
			{
				bProcessingBatch = false;
				return;
			}

			if(strBatchFactoryUpdate != "")
			{
				strLogTypes += "f ";
			}
			if(strBatchMissionUpdate != "")
			{
				strLogTypes += "m ";
			}
			if(strBatchResourceUpdate != "")
			{
				strLogTypes += "r ";
			}


			GlobalData.debugIt("BATCH UPDATE DATA (" + batchUpdateCounter + ")(" + strLogTypes + ") worldtimerunning[" + GlobalData.WorldTimeRunning + "] FACT [" + strBatchFactoryUpdate +"] MISS[" + strBatchMissionUpdate + "] RES[" + strBatchResourceUpdate + "] player[" + strBatchPlayerUpdate + "]");
			string commandUrl = strServerBase + "comm_batchupdate.php";
			
			logServer(commandUrl);
			
			WWWForm form = new WWWForm();
			
			form.AddField("player_id", GlobalData.player_id);
			form.AddField("factory_data", strBatchFactoryUpdate);
			form.AddField("mission_data", strBatchMissionUpdate);
			form.AddField("resource_data", strBatchResourceUpdate);
			form.AddField("world_clock", GlobalData.WorldTime);
			form.AddField("player_data", strBatchPlayerUpdate);
			// The counter goes with each request and is raised afterwards, so the server can tell
			// consecutive batches apart.
			form.AddField("counter",batchUpdateCounter.ToString());
			form.AddField ("cookie", GlobalData.w_cookies);
			
			batchUpdateCounter++;
			
			WWW updatePlayerRequest = new WWW(commandUrl, form);
			
			StartCoroutine(wait_UpdateWithBatch(updatePlayerRequest));
		} else {
			GlobalData.debugIt ("UpdateWithBatch : Server not active");
			// The anonymous player only sends the player preferences, and only when
			// updatePlayerPrefs flagged them. For a named player with no server neither branch
			// runs, and bProcessingBatch is left set.
			if(GlobalData.defaultPlayerID == "-1"){
				GlobalData.debugIt ("UpdateWithBatch : Anonymous");
				// this is the anonymous player - so just update:
				// - player prefs
				// and nothing else since nobody is saving it.

				if(strLogTypes != "") // something had to be changed, so try it
				{
					GlobalData.debugIt ("UpdateWithBatch : calling server comm_plainupdate");
					batchUpdateCounter++;
						WWWForm form = new WWWForm();
						form.AddField("player_data", strBatchPlayerUpdate);
						WWW plainBatch = new WWW(strServerBase + "comm_plainupdate.php", form);
						StartCoroutine(wait_UpdatePlain(plainBatch));
					
				}
				else
				{
					GlobalData.debugIt ("UpdateWithBatch : no player data, so just ending");
					bProcessingBatch = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Checks a batch reply. Success needs a JSON object whose status equals the one accepted
	/// string; achievements in the reply are forwarded either way. Any failure raises a
	/// server-problem event and switches the server off.
	/// </summary>
	IEnumerator wait_UpdateWithBatch(WWW www) {
		yield return www;
		string strError = " [UB ERROR: Server Problem]";

		// clear this out now, because the updates can still mingle - as long as the SQL statment is formed correctly:
		//  prevent duplicate data.

		strBatchMissionUpdate = "";
		strBatchFactoryUpdate = "";
		strBatchResourceUpdate = "";
		strBatchPlayerUpdate = "";
	

		bool updateEndedOkay = true;
		
		if (www.error == null) 
		{
			GlobalData.debugIt ("UpdateWithBatch Ok!: " + www.text);
			if(www.text.StartsWith("{"))
			{
				Dictionary<string, object> updata = (Dictionary<string, object>) MiniJSON.Json.Deserialize(www.text);
				if(updata == null)
				{
					GlobalData.debugIt ("??????? 2: Couldn't deserialize. Unknown problem - stopping");
					updateEndedOkay = false;
					strError = " [UB ERROR: Data Format]";
				}
				else
				{
					if(updata.ContainsKey("achievements"))
					{
						List<object> achlist = (List<object>) updata["achievements"];
						handleAchievements(achlist);
						
					}
					
					if(updata.ContainsKey("status"))
					{

						GlobalData.debugIt("BATCH UPDATE RETURN STATUS:" + updata["status"].ToString());
						string strStatus = updata["status"].ToString();
						// Any status string other than the accepted one is a failure, and the
						// received status is put into the error message.
						if(strStatus != "1111")
						{
							strError = " [UB ERROR: server status:" + strStatus + "]";
							updateEndedOkay = false;
						}
					}
					else
					{
						updateEndedOkay = false;
						strError = " [UB ERROR: no server status]";
					}
				}

			}
			else
			{
				strError = " [UB ERROR: wrong data]";
				updateEndedOkay = false;
			}

		} 
		else 
		{
			strError = " [UB ERROR: error[" + www.error + "]]";
			updateEndedOkay = false;
		}

		// After a failure bProcessingBatch stays true, so no further batch starts, and with
		// ServerActive false later updates take the local path.
		if(updateEndedOkay)
		{
			bProcessingBatch = false;
		}
		else
		{
			GlobalData.debugIt("UpdateWithBatch Error: " + www.error);
			Dictionary<string, object> eobj = new Dictionary<string, object> ();
			eobj ["w_time"] = GlobalData.WorldTime;
			eobj ["type"] = "evt";
			eobj ["name"] = "servererror";
			GlobalData.addEvent ("SERVPROBLEM", eobj,true,strError);
			ServerActive = false;

		}
	}


	/**
	 * This is the callback for when there is a local update:
	 */
	IEnumerator wait_UpdatePlain(WWW www) {
		GlobalData.debugIt("wait_UpdatePlain called");
		yield return www;
		
		// clear this out now, because the updates can still mingle - as long as the SQL statment is formed correctly:
		//  prevent duplicate data.

		strBatchPlayerUpdate = "";
		
		if (www.error == null) 
		{
			GlobalData.debugIt ("wait_UpdatePlain Ok!: " + www.text);
		}
		else
		{
			GlobalData.debugIt ("wait_UpdatePlain error!: " + www.error);
		}
		
		
		bProcessingBatch = false;
		
	}

	// this gets the game instance ready for play, saves the new state
	// as having been satisfied. and returns the instance. Factory status changes to building. Mission status does not change
	public string gameInstanceSatisfied(FactoryData objFactory, string pointsto, int timeElapsed, string metrics,string pointstographAdded, string pointstographDeleted) {
		// A game instance ID different from the last one handed out is only logged.
		// updateForGameInstance runs first because it changes the factory's satisfied and status
		// fields, which updatePlayerFactory then queues for the next batch.
		if (objFactory.getProp ("game_instance").ToString () != strLastGameInstanceId) {
			GlobalData.debugIt ("FACTORY instanceID[" + objFactory.getProp ("game_instance").ToString () + "] doesn't match last instance ID[" + strLastGameInstanceId + "] from newfactory");
		}
		string strInstanceID = updateForGameInstance(objFactory, pointsto, true, timeElapsed, metrics,pointstographAdded,pointstographDeleted);
		updatePlayerFactory (objFactory);
		return strInstanceID;
		
	}
	
	
	/// <summary>
	/// Marks the factory satisfied, starts building or completes the tutorial, adds the elapsed
	/// time and score to PlayerInfo, and reports the result to the server. It returns a key under
	/// which an "ok" status appears once the report is done, or at once offline.
	/// </summary>
	public string updateForGameInstance(FactoryData factory, string pointsto, bool satisfied, int timeElapsed, string pmetrics,string pointstographAdded, string pointstographDeleted)
	{
		factory.setProp("satisfied", 1); // this is all there is to do with this - this is a normal thing. production progress indicates bad cancel.

		// StartBuilding will set to 0 also if it's a legit start (production time > 0)
		
		int IsATutorial = 0;
		// Upgrading factories are left as they are locally; any other factory whose name starts
		// with "TUTORIAL" completes its tutorial instead of building.
		if((string)factory.getProp("status") == "upgrading" || (string)factory.getProp("status") == "retryupgrading")
		{
			// upgrading should be handled on server side, don't bother locally
		}
		else if(factory.myName.ToUpper().StartsWith("TUTORIAL"))
		{
			IsATutorial = 1;
			factory.TutorialComplete();
		}
		else
		{
			factory.StartBuilding() ;// not upgrading or tutorial, so start the build
		}
		

		string strInstanceID = (string)factory.getProp("game_instance");
		GlobalData.debugIt("[updateForGameInstance] strInstanceID[" + strInstanceID + "] LAST newFactory instance id = " + strLastGameInstanceId);

		string perf = "0";
		bool autoDone = false;
		int score_total = 0;
		int edges = 0;
		// pmetrics is optional JSON; "edges" and "score" must be integer strings, and the mere
		// presence of "autosolved" sets the auto flag.
		if(pmetrics != "")
		{
			Dictionary<string, object> metrics = (Dictionary<string, object>) MiniJSON.Json.Deserialize(pmetrics);
			if(metrics != null)
			{
				
				if(metrics.ContainsKey("performance"))
					perf = metrics["performance"].ToString();
				if(metrics.ContainsKey("edges"))
					edges = int.Parse(metrics["edges"].ToString());
				if(metrics.ContainsKey("score"))
					score_total = int.Parse (metrics["score"].ToString());
				if(metrics.ContainsKey("autosolved"))
					autoDone = true;
			}
		}
		
		bool firstTime = false;
		// played_count must be stored as an int, because unboxing a long or float here throws. A
		// count of 0 means this player is the first to finish this game instance.
		if((int) factory.getProp("played_count") == 0) 
		{
			firstTime = true;
		}

		// note - if already ended, WorldTimeRunning will be false, so this won't recalc,
		// and the fLastCaptureTime will still just be removed down below. catch it while running

		float captureTime = Time.realtimeSinceStartup;
		float tdiff = captureTime - GlobalData.fLastCaptureTime;
		int tsecdiff = (int) tdiff;

		if (GlobalData.PlayerInfo.ContainsKey ("accumulated_time")) {
						int newseconds = int.Parse (GlobalData.PlayerInfo ["accumulated_time"].ToString ()) + tsecdiff;
						GlobalData.PlayerInfo ["accumulated_time"] = newseconds;
		} else {
						GlobalData.PlayerInfo ["accumulated_time"] = tsecdiff;
		}
		
		if (GlobalData.PlayerInfo.ContainsKey ("total_points")) {
						int newscoretotal = int.Parse (GlobalData.PlayerInfo ["total_points"].ToString ()) + score_total;
						GlobalData.PlayerInfo ["total_points"] = newscoretotal;
		} else {
			GlobalData.PlayerInfo ["total_points"] = score_total;
		}
		
		GlobalData.fLastCaptureTime = captureTime;

		if (ServerActive) {
			string commandUrl = strServerBase + "comm_updategameinstance.php";
			logServer(commandUrl);
			// factory updated elsewhere
			
			// upadate these if the game instance is stable
			int satint = 0;
			if(satisfied)
				satint = 1;
			
			WWWForm form = new WWWForm();
			
			form.AddField("instance_id", strInstanceID);
			form.AddField("player_id", GlobalData.player_id);
			form.AddField("performance", perf);
			form.AddField("satisfied", satint.ToString());
			form.AddField("edges", edges.ToString());
			form.AddField("games", "1"); /* number of times you played is initialized to 1. first time there's no restart, so 1 */
			form.AddField("points", score_total.ToString());
			form.AddField("time", tsecdiff.ToString());
			form.AddField("points_to", pointsto);
			form.AddField("points_to_graph_added", pointstographAdded);
			form.AddField("points_to_graph_deleted", pointstographDeleted);
			GlobalData.debugIt("------------POINTS TO SENT BACK ----------------------");
			GlobalData.debugIt(pointsto);
			GlobalData.debugIt("------------POINTS TO GRAPH SENT BACK ----------------------");
			GlobalData.debugIt(pointstographAdded);
			GlobalData.debugIt(pointstographDeleted);
			if(IsATutorial == 1)
			{
				form.AddField("tutorial","1");
			}

			if(autoDone)
			{
				form.AddField("autocompleted","1");
			}
			if(firstTime)
			{
				GlobalData.debugIt("FIRST TO PLAY");
				form.AddField("firsttoplay","1"); /* this only happens once per instance */
			}
			//NOTE - THIS IS WORLD *TIME* not world *CLOCK*. NOT THE SAME THING
			form.AddField("instance_time", timeElapsed); /* this is the amount of real time that passed while doing the mission */
			if(GlobalData.PlayerInfo.ContainsKey("level"))
				form.AddField("level", GlobalData.PlayerInfo["level"].ToString());
			else
				form.AddField("level","");
			
			form.AddField("options", "");
			form.AddField("player_metrics", pmetrics); /* things like factories lit up, blah, and a list of factories built */


			GlobalData.debugIt ("updateForGameInstance: instance_id[" + strInstanceID +  "] edges[" + edges.ToString () + "] points[" + score_total.ToString ()  + "] time[" + tsecdiff.ToString () + "]");

			form.AddField ("cookie", GlobalData.w_cookies);
			WWW updatePlayerRequest = new WWW(commandUrl, form);
			// The coroutine runs only up to its first yield here, so the key assigned on the next
			// line is in place before the reply handler reads it.
			StartCoroutine(Wait_GAMEINSTANCEUPDATERequest(updatePlayerRequest));
			strWaitGameInstanceUpdate = GlobalData.newCallbackKey();
			return strWaitGameInstanceUpdate;
		} else {
			// Without a server the result is stored at once, so the caller finds "ok" under the
			// returned key immediately.
			strWaitGameInstanceUpdate = GlobalData.newCallbackKey();
			Dictionary<string, object> newData = new Dictionary<string, object>();
			newData.Add ("status", "ok");
			GlobalData.callBackData [strWaitGameInstanceUpdate] = newData;
			return strWaitGameInstanceUpdate;
		}
	}
	
	/// <summary>
	/// Stores "ok" under the current key even when the request failed; errors are only logged.
	/// </summary>
	IEnumerator Wait_GAMEINSTANCEUPDATERequest(WWW www) {
		//	first update the values in memory, THEN register success
		yield return www;
		if (www.error == null) {
			GlobalData.debugIt("Wait_GAMEINSTANCEUPDATERequest Ok!: " + www.text);
			
		} else {
			GlobalData.debugIt("Wait_GAMEINSTANCEUPDATERequest Error: " + www.error);
		}
		Dictionary<string, object> newData = new Dictionary<string, object>();
		newData.Add ("status", "ok");
		GlobalData.callBackData [strWaitGameInstanceUpdate] = newData;
		
	}
	
	
	/// <summary>
	/// Tells the server that a landing was cancelled for the factory's game instance, marking
	/// tutorials. It returns an empty string in both branches, so there is no callback to wait for.
	/// </summary>
	public string updateForGameInstance_landingCanceled(FactoryData factory)
	{
		
		GlobalData.debugIt ("[Landing Cancelled - updateForGameInstance_landingCanceled");
		string strInstanceID = (string)factory.getProp("game_instance");
		
		int IsATutorial = 0;
		if(factory.myName.ToUpper().StartsWith("TUTORIAL"))
		{
			IsATutorial = 1;
		}
		
		if (ServerActive) {
			string commandUrl = strServerBase + "comm_updategameinstanceplaycanceled.php";
			
			WWWForm form = new WWWForm();
			form.AddField("instance_id", strInstanceID);
			form.AddField("player_id", GlobalData.player_id);
			
			form.AddField ("cookie", GlobalData.w_cookies);
			if(IsATutorial == 1)
			{
				form.AddField("tutorial","1");
			}
			
			WWW updatePlayerRequest = new WWW(commandUrl, form);

			StartCoroutine(wait_landingCanceled(updatePlayerRequest));

			return "";
			
		} else {
			return "";
		}
	}
	
	IEnumerator wait_landingCanceled(WWW www) {
		yield return www;
		if (www.error == null) {
			GlobalData.debugIt("wait_landingCanceled Ok!: " + www.text);
			
		} else {
			GlobalData.debugIt("wait_landingCanceled Error: " + www.error);
		}
	}

	/// <summary>
	/// With a server the mission ID is marked for the next batch; without one every mission is
	/// saved locally. It always returns an empty string.
	/// </summary>
	public string updatePlayerMission(MissionData mission)
	{
		if(!ServerActive)
		{
			savePlayerMissions();
		}
		else
		{
			if(!dctMissionUpdateBuffer.ContainsKey((string)mission.getProp("mission_id"))){
				                dctMissionUpdateBuffer.Add((string)mission.getProp("mission_id"), "1");
			}
			// checkBatchTime() now updates on its own:
			checkBatchTime();
		}
		return string.Empty;
	}
	
	IEnumerator wait_UpdatePlayerMission(WWW www) {
		yield return www;
		if (www.error == null) {
		}
		strWait_updatePlayerMission = "";
	}

	/// <summary>
	/// Adding and changing a resource are the same operation: a positive qty adds and a negative
	/// one subtracts.
	/// </summary>
	public string addPlayerResource(string missionid, string resourceid, float qty)
	{
		return updatePlayerResource(missionid, resourceid,qty);
	}


	/// <summary>
	/// A reply counts as good only when it does not start with "error" and parses to a JSON object;
	/// in every case processNewPlayerResourceFromServer settles the record.
	/// </summary>
	IEnumerator wait_createNewPlayerResource(WWW www, string missionid, string resourceid, float qty) {
		
		yield return www;
		bool gooddata = true;
		string www_string = "";
		if (www.error == null) 
		{
			www_string = www.text;
			GlobalData.debugIt (www.text);
			if(www.text.StartsWith("error") || !(MiniJSON.Json.Deserialize(www.text) is Dictionary<string, object>)) 
			{
				gooddata = false;
			}
		}
		else
		{
			gooddata = false;
		}
		processNewPlayerResourceFromServer(www_string, missionid, resourceid, qty, gooddata);
	}
	
	/// <summary>
	/// Gives the resource record a real instance ID. The first record matching the mission and
	/// resource, normally the TEMPORARY one added by dbTemporaryResourceRecord, gets the server's
	/// ID, or a random one when the reply is bad or the server is off. If no record matches, a new
	/// one is added.
	/// </summary>
	public void processNewPlayerResourceFromServer(string www_text, string missionid, string resourceid, float qty, bool gooddata){
		
		GlobalData.debugIt ("NewPlayerResource from server: gooddata=" + gooddata);
		
		if (ServerActive == false) {
			gooddata = false;
		}
		
		Dictionary<string, object> resource = new Dictionary<string, object>();
		
		int n = GlobalData.PlayerResources.Count;
		int recordOffset = -1;
		ResourceData rr;
		for(int i=0;i<n;i++)
		{
			rr = GlobalData.PlayerResources[i];
			string rmissid = (string) rr.getProp("mission_id");
			string rresid = (string) rr.getProp("resource_definition_id");
			
			if(rmissid == missionid && rresid == resourceid)
			{
				recordOffset = i;
				break;
			}
		}
		
		if (gooddata) {
			Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize (www_text);
			if (recordOffset > -1) {
				rr = GlobalData.PlayerResources [recordOffset];
				// Both branches only log when the record still carries the TEMPORARY marker; the
				// ID is replaced either way.
				if ((string)rr.getProp ("resource_instance_id") == "TEMPORARY") {
					GlobalData.debugIt ("[UPDATING TEMPORARY RESOURCE RECORD");
				}
				rr = GlobalData.PlayerResources [recordOffset];
				rr.setProp ("resource_instance_id", (string)data ["resource_instance_id"]);
				GlobalData.PlayerResources [recordOffset] = rr;
			} else {
				data = nullfix (data);
				resource ["resource_instance_id"] = (string)data ["resource_instance_id"];
				resource ["player_id"] = (string)data ["player_id"];
				resource ["mission_id"] = (string)data ["mission_id"];
				resource ["resource_definition_id"] = (string)data ["resource_definition_id"];
				float amount = (float)System.Convert.ToDecimal (data ["quantity"]);
				resource ["quantity"] = amount;
				amount = (float)System.Convert.ToDecimal (data ["maxquantity"]);
				resource ["maxquantity"] = amount;
				
				ResourceData res = new ResourceData (resource);
				
				GlobalData.PlayerResources.Add (res);
			}
		} 
		else 
		{
			if (recordOffset > -1) 
			{
				rr = GlobalData.PlayerResources[recordOffset];
				if((string)rr.getProp("resource_instance_id") == "TEMPORARY")
				{
					GlobalData.debugIt("[UPDATING TEMPORARY RESOURCE RECORD");
				}
				
				rr.setProp("resource_instance_id", Random.Range(1,10000).ToString());
				GlobalData.PlayerResources[recordOffset] = rr;
			}
			else
			{
				resource = new Dictionary<string, object>();
				resource["resource_instance_id"] = Random.Range(1,10000).ToString();
				resource["player_id"] = GlobalData.player_id;
				resource["mission_id"] = missionid;
				resource["resource_definition_id"] = resourceid;
				resource["quantity"] = qty;
				resource["maxquantity"] = qty;

				ResourceData res = new ResourceData(resource);
				
				GlobalData.PlayerResources.Add(res);
			}
		}
		
		Dictionary<string, object> newData = new Dictionary<string, object>();
		newData.Add("status", "ok");
		// The stored index is that of the last record in the list, which is the matched record
		// only when it is also the last one.
		int lastIndex = GlobalData.PlayerResources.Count-1;
		newData.Add("data", lastIndex);
		
		savePlayerResources();
		GlobalData.callBackData[strNewResourceCallbackKey] = newData;
	}

	/// <summary>
	/// Research earned on a mission is credited to Earth. The mission record only gains maximum
	/// capacity, while Earth gains both quantity and maximum. For example, qty 3 with a mission
	/// maximum of 5 and Earth quantity 10 gives a mission maximum of 8 and an Earth quantity of 13.
	/// </summary>
	public string updatePlayerResourceDirectToEarth(string missionid, string resourceid, float qty) {

				int n = GlobalData.PlayerResources.Count;
				int recordOffset = -1;
				ResourceData rr;
				for(int i=0;i<n;i++)
				{
					rr = GlobalData.PlayerResources[i];
					string rmissid = (string) rr.getProp("mission_id");
					string rresid = (string) rr.getProp("resource_definition_id");
					
					if(rmissid == missionid && rresid == resourceid)
					{
						recordOffset = i;
						break;
					}
				}
				
				if(recordOffset > -1)
				{
					rr = GlobalData.PlayerResources[recordOffset];

					if(qty > 0)
					{
						float newmaxqty = qty + (float) rr.getProp("maxquantity");
						rr.setProp("maxquantity",newmaxqty);
					}

					GlobalData.PlayerResources[recordOffset] = rr;
					addResourceChangeToBuffer(missionid, resourceid, qty,false);
					dbUpdatePlayerResource(missionid, resourceid, (string) rr.getProp("resource_instance_id"));

				}
				else
				{					
					// A missing mission record is created with quantity 0 and maximum qty, so the
					// mission shows what it produced without holding it.
					dbTemporaryResourceRecord(missionid, resourceid, 0, qty);
				}

						recordOffset = -1;
						// The second search reuses the count n taken before the first step, so
						// only the records that existed then are searched for Earth's entry.
						for(int i=0;i<n;i++)
						{
				rr = GlobalData.PlayerResources[i];
				string rmissid = (string) rr.getProp("mission_id");
				string rresid = (string) rr.getProp("resource_definition_id");

				if(rmissid == "Earth" && rresid == resourceid)
				{
					recordOffset = i;
					break;
				}
			}

			if(recordOffset > -1)
			{
				rr = GlobalData.PlayerResources[recordOffset];
				float newqty = qty + (float) rr.getProp("quantity");
				rr.setProp("quantity", newqty);

				if(qty > 0)
				{
					float newmaxqty = qty + (float) rr.getProp("maxquantity");
					rr.setProp("maxquantity",newmaxqty);
				}

				GlobalData.PlayerResources[recordOffset] = rr;
				addResourceChangeToBuffer(missionid, resourceid, qty,false);
				dbUpdatePlayerResource("Earth", resourceid, (string) rr.getProp("resource_instance_id"));
				
			}
			else
			{	
				// Earth has no Research record yet, so this is the first research ever earned; a
				// first-time research event is raised before the record is created.
				if(resourceid == "Research")
				{
					Dictionary<string, object> eobj = new Dictionary<string, object> ();
					eobj ["w_time"] = GlobalData.WorldTime;
					eobj ["type"] = "evt";
					eobj ["name"] = "research";
					
					GlobalData.addEvent ("FT", eobj, true, "");
				}
				dbTemporaryResourceRecord("Earth", resourceid, qty);
			}

						return string.Empty;

	}

	/// <summary>
	/// Adds qty to the record for the mission and resource, or creates a temporary record when
	/// there is none. Empty resource IDs and a zero qty are ignored, and Research outside Earth is
	/// redirected to updatePlayerResourceDirectToEarth.
	/// </summary>
	public string updatePlayerResource (string missionid, string resourceid, float qty)
	{
		if (resourceid == "") {
			return string.Empty;
		}
		if (qty == 0) {
			return string.Empty;
				}
				if (resourceid == "Research" && missionid != "Earth") {
					return updatePlayerResourceDirectToEarth (missionid, resourceid, qty);
				}
		// don't have to write these to the player record - it's done when
		// the new resource record is created
		int n = GlobalData.PlayerResources.Count;
		int recordOffset = -1;
		
		ResourceData rr;
		for(int i=0;i<n;i++)
		{
			rr = GlobalData.PlayerResources[i];
			string rmissid = (string) rr.getProp("mission_id");
			string rresid = (string) rr.getProp("resource_definition_id");
			
			if(rmissid == missionid && rresid == resourceid)
			{
				recordOffset = i;
				break;
			}
		}
		
		if(recordOffset > -1)
		{
			rr = GlobalData.PlayerResources[recordOffset];
			// A positive qty raises both quantity and maximum, while a negative one lowers only
			// the quantity, so the maximum records the most ever gathered.
			float newqty = qty + (float) rr.getProp("quantity");
			rr.setProp("quantity", newqty);
						if (qty > 0) {

								float newmaxqty = qty + (float)rr.getProp ("maxquantity");
								rr.setProp ("maxquantity", newmaxqty);
				if(GlobalData.firstTimeFuelEventDone == false)
				{
					// The transport event fires once, when Fuel first reaches 100 through a gain
					// and it is not already in the event history. For example, 95 plus 10 gives
					// 105 and raises it.
					if(resourceid=="Fuel" && newqty >= 100 && GlobalData.isEventInHistory("FT_evt_transport")==false)
					{
						GlobalData.firstTimeFuelEventDone = true;
						Dictionary<string, object> eobj = new Dictionary<string, object> ();
						eobj ["w_time"] = GlobalData.WorldTime;
						eobj ["type"] = "evt";
						eobj ["name"] = "transport";
						
						GlobalData.addEvent ("FT", eobj, true, "");
					}
				}
		}
		GlobalData.PlayerResources[recordOffset] = rr;
		addResourceChangeToBuffer(missionid, resourceid, qty,false);
		return dbUpdatePlayerResource(missionid, resourceid, (string) rr.getProp("resource_instance_id"));
	}
	
	// have to find resource record for mission id:
	return dbTemporaryResourceRecord(missionid, resourceid, qty);
	}
	
	IEnumerator wait_updatePlayerResource(WWW www) {
		
		yield return www;
		if (www.error == null) {
			GlobalData.debugIt("wait_updatePlayerResource Ok!: " + www.text);
		} 
		else 
		{
			GlobalData.debugIt("wait_updatePlayerResource Error: " + www.error);
		}
	}
	
	/// <summary>
	/// Marks a resource for the next batch, or saves resources locally, but only for the record
	/// that matches all three IDs. A record still marked TEMPORARY is skipped until the server's ID
	/// arrives. It always returns an empty string.
	/// </summary>
	private string dbUpdatePlayerResource(string missionid, string resourceid, string resInstanceID)
	{
		int n = GlobalData.PlayerResources.Count;
		int recordOffset = -1;
		
		ResourceData rr;
		for(int i=0;i<n;i++)
		{
			rr = GlobalData.PlayerResources[i];

			if((string)rr.getProp("mission_id") == missionid && (string)rr.getProp("resource_definition_id") == resourceid && (string)rr.getProp("resource_instance_id") == resInstanceID)
			{
				recordOffset = i;
				break;
			}
		}
		if(recordOffset >-1)
		{
			rr = GlobalData.PlayerResources[recordOffset];
			
			if((string) rr.getProp("resource_instance_id") == "TEMPORARY")
			{
				// don't do anything. this is here temporarily til we hear back from the server on this resource record, 
				// which will create an REAL resource instance id. Then it can be updated here.
			}
			else
			{
				
				if (ServerActive) {
					if(!dctResourceUpdateBuffer.ContainsKey(resInstanceID))
					{
						dctResourceUpdateBuffer.Add(resInstanceID, "1");
					}
					checkBatchTime();
				} else {
					// doesn't return the number of records created, so we can't set the callback key properly.
					savePlayerResources ();
				}
			}
		}
		return string.Empty;
	}
	
	/// <summary>
	/// A new record's maximum starts at qty only when qty is positive. For example, -5 gives
	/// quantity -5 with maximum 0.
	/// </summary>
	private string dbTemporaryResourceRecord(string missionid, string resourceid, float qty)
	{
		float aQty = 0;
		if(qty > 0)
		{
			aQty = qty;
		}
		return dbTemporaryResourceRecord(missionid, resourceid, qty, aQty);
	}

	/// <summary>
	/// Adds a record marked TEMPORARY and asks the server for a real instance ID. Without a server
	/// the record is settled within this call, so the callback entry exists before the key is
	/// returned.
	/// </summary>
	private string dbTemporaryResourceRecord(string missionid, string resourceid, float qty, float mqty)
	{
		Dictionary<string, object> resource = new Dictionary<string, object>();
		resource.Add("resource_instance_id","TEMPORARY");
		resource.Add("player_id", GlobalData.player_id);
		resource.Add("mission_id", missionid);
		resource.Add("resource_definition_id", resourceid);
		resource.Add("quantity", qty);
		resource.Add("maxquantity", mqty);
		
		ResourceData res = new ResourceData(resource);
		
		GlobalData.PlayerResources.Add(res);
		GlobalData.debugIt("[updatePlayerResource]ADD NEW RESOURCE[" + resourceid + "]");
		
		
		strNewResourceCallbackKey = GlobalData.newCallbackKey();
		if (ServerActive) {

			string commandUrl = strServerBase + "comm_newresource.php";
			
			logServer(commandUrl);
			WWWForm form = new WWWForm();
			
			form.AddField("player_id", GlobalData.player_id);
			form.AddField("mission_id", missionid);
			form.AddField("resource_definition_id", resourceid);
			form.AddField("quantity", qty.ToString());
			form.AddField("world_clock", GlobalData.WorldTime);
			form.AddField("maxquantity", mqty.ToString());
			form.AddField ("cookie", GlobalData.w_cookies);
			
			WWW newResourceRequest = new WWW(commandUrl, form);
			StartCoroutine(wait_createNewPlayerResource(newResourceRequest, missionid, resourceid,qty));
		} else {
			processNewPlayerResourceFromServer("", missionid, resourceid,qty, false);
		}
		
		
		return strNewResourceCallbackKey;
	}
	
	/*-=----------to LOCAL MEMORY-=------------------------=--===-=--=--======--==- */

	public void savePlayerMissions () {
		     StartCoroutine (saveSomething ("missions"));
	}
	public void savePlayerFactories () {
		StartCoroutine (saveSomething ("factories"));
	}
	public void savePlayerResources () {
		StartCoroutine (saveSomething ("resources"));
	}

	/// <summary>
	/// Writes the chosen list, and always the player record, to PlayerPrefs as JSON, but only for
	/// the anonymous player outside demo mode; otherwise it writes nothing. All the work happens
	/// before the single yield, so it finishes within the StartCoroutine call.
	/// </summary>
	IEnumerator saveSomething (string saveWhat) {

		if (GlobalData.defaultPlayerID == "-1" && GlobalData.demoMode == false) {

						if (saveWhat == "missions") {
								int nn = GlobalData.PlayerMissions.Count;
								List<object> outob = new List<object> ();

								for (int i = 0; i < nn; i++)
										outob.Add (GlobalData.PlayerMissions [i].getData ());

								string strMout = MiniJSON.Json.Serialize (outob);
								GlobalData.debugIt ("GAMEMISSION:" + strMout);
								PlayerPrefs.SetString ("GameMission", strMout);
						}

						if (saveWhat == "factories") {
								int nn = GlobalData.PlayerFactories.Count;
								List<object> ffoutdata = new List<object> ();
								for (int i = 0; i < nn; i++)
										ffoutdata.Add (GlobalData.PlayerFactories [i].getData ());

								string strFout = MiniJSON.Json.Serialize (ffoutdata);
								GlobalData.debugIt ("FACTORY:" + strFout);
								PlayerPrefs.SetString ("Factory", strFout);
						}

						if (saveWhat == "resources") {
								int nn = GlobalData.PlayerResources.Count;
								List<object> rroutdata = new List<object> ();
								for (int i = 0; i < nn; i++)
										rroutdata.Add (GlobalData.PlayerResources [i].getData ());

								string strOut = MiniJSON.Json.Serialize (rroutdata);
								GlobalData.debugIt ("RESOURCE:" + strOut);
								PlayerPrefs.SetString ("Resource", strOut);
						}


						string pOut = MiniJSON.Json.Serialize (GlobalData.PlayerInfo);
			
						GlobalData.debugIt ("WRITE OUT PLAYERPREFS------------------------");
						GlobalData.debugIt ("PLAYERINFO:" + pOut);
						PlayerPrefs.SetString ("Player", pOut);
				}

		// The yield only makes the method a coroutine; the value yielded has no effect on timing.
		yield return saveWhat;
}
/* custom deserialization into data objects */
	private void restoreData ()  {
		GlobalData.debugIt ("Database.restoreData");
			
		string sPlanets = ((TextAsset)Resources.Load("PlanetDefs")).text;
		string sGoals = ((TextAsset)Resources.Load("Goals")).text;
		string sMissionRequirements = ((TextAsset)Resources.Load("MissionRequirements")).text;
		string sResourceDefs = ((TextAsset)Resources.Load("ResourceDefs")).text;
		string sFactoryDefs = ((TextAsset)Resources.Load("FactoryDefs")).text;
		string sTechTreeDefs = ((TextAsset)Resources.Load("TechTree")).text;
		string sGameHelp = ((TextAsset)Resources.Load("GameHelp")).text;
		string sMissionLimits = ((TextAsset)Resources.Load("MissionLimits")).text;

				
		GlobalData.Goals = new Dictionary<string, object>();
		Dictionary<string, object> holder = new Dictionary<string, object>();
		// Goals: quantity is stored as a float and copied to maxquantity, exp as an int, and
		// everything else as a cleaned string. Each goal ID is also appended to its planet's list
		// in PlanetGoalsLookup.
		string [] rowSep2 = new string[1];rowSep2[0] = "\n";
		string [] sectionSep2 = new string[1];sectionSep2[0] = "\t";
		string [] rows2 = sGoals.Split(rowSep2, System.StringSplitOptions.None);
		string [] headerstuff2 = rows2[0].Split(sectionSep2, System.StringSplitOptions.None);
		int nrows2 = rows2.Length-1;
		int ncols2 = headerstuff2.Length;
				
		for (int row = 1; row < nrows2; row++) {
						string [] bits = rows2[row].Split(sectionSep2, System.StringSplitOptions.None);
						for (int col = 0; col < ncols2; col++) {
								string headerKey = cleanstring(headerstuff2[col]);
								switch(headerKey)
								{
									case "quantity":
										float goalQty = float.Parse(cleanstring(bits[col]));
										holder.Add(headerKey,goalQty);
										holder.Add("maxquantity",goalQty);
										break;
									case "exp":
										int expValue = int.Parse(cleanstring(bits[col]));
									holder.Add(headerKey, expValue);
									break;
									default:
										string value = cleanstring(bits[col]);
										holder.Add(headerKey, value);
										break;
								}
						}
			string goalId = (string) holder["goal_id"];
						GlobalData.Goals.Add(goalId, holder);
			string planetId = (string) holder["planet_id"];
			GlobalData.debugIt("GOAL: planetid = " + planetId);
			List<string> listPlanetGoals;
			if(GlobalData.PlanetGoalsLookup.ContainsKey(planetId) == false)
			{
				listPlanetGoals = new List<string>();
			}
			else
			{
				listPlanetGoals = GlobalData.PlanetGoalsLookup[planetId];
			}
			listPlanetGoals.Add(goalId);
			GlobalData.PlanetGoalsLookup[(string)holder["planet_id"]] = listPlanetGoals;
			
			holder = new Dictionary<string, object>();
		}
		
				
		GlobalData.PlanetDefs = new Dictionary<string, object>();
		GlobalData.PlanetOrder = new Dictionary<string, object>();
		holder = new Dictionary<string, object>();
		string [] rowSep = new string[1];rowSep[0] = "\n";string [] sectionSep = new string[1];sectionSep[0] = "\t";string [] rows = sPlanets.Split(rowSep, System.StringSplitOptions.None);string [] headerstuff = rows[0].Split(sectionSep, System.StringSplitOptions.None);
		int nrows = rows.Length-1;
		int ncols = headerstuff.Length;
		for (int row = 1; row < nrows; row++) {
						string [] bits = rows[row].Split(sectionSep, System.StringSplitOptions.None);
						for (int col = 0; col < ncols; col++) {
								string headerKey = cleanstring(headerstuff[col]);
								string value = cleanstring(bits[col]);
								holder.Add(headerKey, value);
						}
						string pid = (string) holder["planet_id"];
						GlobalData.PlanetDefs.Add(pid, holder);
						// PlanetOrder records each planet's position in the file, counting from 0
						// for the first data row.
						int off = row - 1;
						GlobalData.PlanetOrder.Add(pid, off);
						holder = new Dictionary<string, object>();

						
				}

		GlobalData.MissionRequirements = new Dictionary<string, object>();
				GlobalData.debugIt("Mission Requirements - reading");
				holder = new Dictionary<string, object>();
				string [] rowSep3 = new string[1];rowSep3[0] = "\n";string [] sectionSep3 = new string[1];sectionSep3[0] = "\t";string [] rows3 = sMissionRequirements.Split(rowSep3, System.StringSplitOptions.None);string [] headerstuff3 = rows3[0].Split(sectionSep3, System.StringSplitOptions.None);
				int nrows3 = rows3.Length-1;
				int ncols3 = headerstuff3.Length;
				// Requirements are indexed by ID and by planet. MarketMinimums keeps the largest
				// requirement quantity seen for each resource; for example, Fuel rows of 10 and 25
				// leave 25. A row without a quantity column counts as 0.
				for (int row = 1; row < nrows3; row++) {
						string [] bits = rows3[row].Split(sectionSep3, System.StringSplitOptions.None);
			float newQty = 0;
						for (int col = 0; col < ncols3; col++) {
								string headerKey = cleanstring(headerstuff3[col]);
								if(headerKey=="quantity")
								{
									newQty= float.Parse(cleanstring(bits[col]));
									holder.Add(headerKey, newQty);
									holder.Add("maxquantity",newQty);
								}
								else
								{
									string value = cleanstring(bits[col]);
									holder.Add(headerKey, value);
								}
						}
						string reqid = (string) holder["requirement_id"];
						GlobalData.MissionRequirements.Add(reqid, holder);
						string planetId = (string) holder["planet_id"];
						List<string> listPlanetReqs;
						if(GlobalData.MissionRequirementsLookup.ContainsKey(planetId) == false)
						{
							listPlanetReqs = new List<string>();
						}
						else
						{
							listPlanetReqs = GlobalData.MissionRequirementsLookup[planetId];
						}
						listPlanetReqs.Add((string)holder["requirement_id"]);
						GlobalData.MissionRequirementsLookup[(string)holder["planet_id"]] = listPlanetReqs;
			
						string resId = (string) holder["resource_id"];
						if(GlobalData.MarketMinimums.ContainsKey(resId))
						{
							float storedQty = GlobalData.MarketMinimums[resId];
							if(newQty > storedQty)
							{
								GlobalData.MarketMinimums[resId] = newQty;
							}
						}
						else
						{
							GlobalData.MarketMinimums.Add(resId,newQty);
			}
			
						holder = new Dictionary<string, object>();
				}
				


				GlobalData.MissionLimits = new Dictionary<string, object>();
				GlobalData.debugIt("Mission Limits - reading");
				holder = new Dictionary<string, object>();
				string [] rowSep5 = new string[1];rowSep5[0] = "\n";string [] sectionSep5 = new string[1];sectionSep5[0] = "\t";string [] rows5 = sMissionLimits.Split(rowSep5, System.StringSplitOptions.None);string [] headerstuff5 = rows5[0].Split(sectionSep5, System.StringSplitOptions.None);
				int nrows5 = rows5.Length-1;
				int ncols5 = headerstuff5.Length;
				for (int row5 = 1; row5 < nrows5; row5++) {
						string [] bits = rows5[row5].Split(sectionSep5, System.StringSplitOptions.None);
						for (int col = 0; col < ncols5; col++) {
								string headerKey = cleanstring(headerstuff5[col]);
								if(headerKey=="quantity")
								{
									float limitQty = float.Parse(cleanstring(bits[col]));
									holder.Add(headerKey, limitQty);
									GlobalData.debugIt("LIMIT:[" + headerKey + "]=[" + limitQty + "]");
								}
								else
								{
									string value = cleanstring(bits[col]);
									holder.Add(headerKey, value);
									GlobalData.debugIt("LIMIT:[" + headerKey + "]=[" + value+ "]");
								}
						}
						// Limits are keyed by planet and resource joined with "_"; for example,
						// planet P1 and resource Fuel give the key "P1_Fuel".
						string limitKey = (string) holder["planet_id"] + "_" + (string) holder["resource_id"];
						GlobalData.MissionLimits.Add(limitKey,holder);
						
						holder = new Dictionary<string, object>();
				}

		GlobalData.GameHelp = new Dictionary<string, object>();
		GlobalData.GameHelpByScreen = new Dictionary<string, object>();
		GlobalData.GameHelpByEventID = new Dictionary<string, object>();
		holder = new Dictionary<string, object>();
		rowSep5 = new string[1];rowSep5[0] = "\n";sectionSep5 = new string[1];sectionSep5[0] = "\t";rows5 = sGameHelp.Split(rowSep5, System.StringSplitOptions.None);headerstuff5 = rows5[0].Split(sectionSep5, System.StringSplitOptions.None);
		nrows5 = rows5.Length-1;
		ncols5 = headerstuff5.Length;
		Dictionary<string,object> sidBkt = new Dictionary<string, object>();
		Dictionary<string,object> eidBkt = new Dictionary<string, object>();
		// Help rows are indexed by ID, by screen and by trigger event, with each ID listed at most
		// once per screen or event.
		for (int row5 = 1; row5 < nrows5; row5++) {
						string [] bits = rows5[row5].Split(sectionSep5, System.StringSplitOptions.None);
						for (int col = 0; col < ncols5; col++) {
								string headerKey = cleanstring(headerstuff5[col]);
								string value = cleanstring(bits[col]);
								if(headerKey=="message")
								{
									// A message that starts with a double quote loses its first
									// and last characters, so "\"Hi\"" becomes Hi. The two
									// characters backslash and n are then turned into real
									// newlines.
									if(value.IndexOf('\"')==0)
									{
										value = value.Substring(1,value.Length-2);
									}
									value = value.Replace("\\n","\n");
								}
								holder.Add(headerKey,value);

								if(headerKey=="prereq")
								{
									// split it
									if(value == "")
									{
										string [] ids = new string[0];
										holder.Add("prereqlist",ids);
									}
									else
									{
										// Prerequisite and unless lists are split on commas and
										// prefixed with "H_"; for example, "3,7" becomes "H_3" and
										// "H_7". An empty cell gives an empty array.
										string [] ids = value.Split(new char[]{','});
										int idCount = ids.Length;
										for(int k = 0; k < idCount;k++)
											ids[k] = "H_" + ids[k];
										holder.Add("prereqlist",ids);
									}
								}
								if(headerKey=="unless")
								{
									// split it
									if(value == "")
									{
										string [] ids = new string[0];
										holder.Add("unlesslist",ids);
									}
									else
									{
										string [] ids = value.Split(new char[]{','});
										int idCount = ids.Length;
										for(int k = 0; k < idCount;k++)
											ids[k] = "H_" + ids[k];
										holder.Add("unlesslist",ids);
									}
								}
						}
			string helpId = (string) holder["help_id"];
						GlobalData.GameHelp.Add(helpId,holder);
			
			// make a secondary lookup like the other one for game help. 
			// take screen, look up the list
			// if found, add or change our list so we can find it, 
			// if not found, set a helpid list of our one
			if(holder.ContainsKey("screen"))
			{
				string screenKey = (string) holder["screen"];
				if(screenKey!="")
				{
					if(sidBkt.ContainsKey(screenKey))
					{
						List<string> helpIds = (List<string>) sidBkt[screenKey];
						int helpIdCount = helpIds.Count;
						bool foundit = false;
						for(int k = 0;k < helpIdCount; k++)
						{
							if(helpIds[k]==helpId)
							{
								foundit = true;
							}
						}
						if(foundit == false)
						{
							helpIds.Add(helpId);
							sidBkt[screenKey] = helpIds;
						}
					}
					else
					{
						List<string> helpIds = new List<string>();
						helpIds.Add(helpId);
						sidBkt[screenKey] = helpIds;
					}
				}
			}
			if(holder.ContainsKey("trigger_event"))
			{
				string eventKey = (string) holder["trigger_event"];
				if(eventKey!="")
				{
					if(eidBkt.ContainsKey(eventKey))
					{
						List<string> helpIds = (List<string>) eidBkt[eventKey];
						int helpIdCount = helpIds.Count;
						bool foundit = false;
						for(int k = 0;k < helpIdCount; k++)
						{
							if(helpIds[k]==helpId)
							{
								foundit = true;
							}
						}
						if(foundit == false)
						{
							helpIds.Add(helpId);
							eidBkt[eventKey] = helpIds;
						}
					}
					else
					{
						List<string> helpIds = new List<string>();
						helpIds.Add(helpId);
						eidBkt[eventKey] = helpIds;
					}
				}
			}


						holder = new Dictionary<string, object>();
				}

		GlobalData.GameHelpByScreen = sidBkt;
		GlobalData.GameHelpByEventID = eidBkt;


		GlobalData.ResourceDefs = new Dictionary<string, object>();
		Dictionary<string, object> resObj = new Dictionary<string, object>();
		Dictionary<string, object> resPlayer = new Dictionary<string, object>();
		rowSep = new string[1];rowSep[0] = "\n";sectionSep = new string[1];sectionSep[0] = "\t";rows = sResourceDefs.Split(rowSep, System.StringSplitOptions.None);headerstuff = rows[0].Split(sectionSep, System.StringSplitOptions.None);
		nrows = rows.Length-1;
		ncols = headerstuff.Length;
		for (int row = 1; row < nrows; row++) {
						string [] vals = rows[row].Split(sectionSep, System.StringSplitOptions.None);
						for (int col = 0; col < ncols; col++) {
								string headerKey = cleanstring(headerstuff[col]);
								string value = cleanstring(vals[col]);
								resObj.Add(headerKey, value);
						}
						string resDefId = (string) resObj["resource_def_id"];
						GlobalData.ResourceDefs.Add(resDefId, resObj);
						resObj = new Dictionary<string, object>();
				}


		// With a server, the resource list comes from the reply already stored in
		// oRealResourceData; without one, it comes from the "Resource" pref, and an empty pref
		// keeps the current list.
		GlobalData.PlayerResources = new List<ResourceData>();
		resObj = new Dictionary<string, object>();
		resPlayer = new Dictionary<string, object>();
		if (ServerActive == true) {
						// in this case, Earth resources are given to the player. Server doesn't know about them at all
						// all other resources are set once donated.
						
				} else {
						// in this case, the player doesn't have a server, which means player resources was restored
						// from player prefs, and the player mission list was restored from player prefs
			
						// restore the list of all mission resources directly from the player structures:
						GlobalData.PlayerResources = new List<ResourceData>();
						string stringout = PlayerPrefs.GetString("Resource");
						GlobalData.debugIt ("[RESTORE PLAYER RESOURCES FROM PREFS] [" + stringout +"]");
						if (stringout != "") {
								oRealResourceData = (List<object>)MiniJSON.Json.Deserialize (stringout);
						}

				}
			
		int nr = oRealResourceData.Count;
		GlobalData.debugIt ("-----PROCESSING Resources: count=" + nr);
		for (int i = 0; i < nr; i++)
		{
		resObj = (Dictionary <string, object>) oRealResourceData[i];
		resPlayer = new Dictionary<string, object>();
		resObj = nullfix (resObj);
		foreach(KeyValuePair<string,object> o in resObj)
		{
								// quantity and maxquantity are converted to float through decimal;
								// every other value must already be a string, because the cast
								// throws on anything else.
								if (o.Key == "quantity" || o.Key == "maxquantity") {
										float amount = (float)System.Convert.ToDecimal (o.Value);
										resPlayer.Add (o.Key, amount);
								} else {
										resPlayer.Add (o.Key, (string)o.Value);
								}
		}
		ResourceData tmpRes = new ResourceData(resPlayer);
		GlobalData.PlayerResources.Add(tmpRes);
		}

		// now send new data along for earth resources, since they're missing, or the server won't find them
		List<ResourceData> earthRes = GlobalData.getPlayerMissionResources("Earth");
		int nEarthRes = earthRes.Count;
		// A player with no Earth resources at all receives the starting stock: 100 Credits, 50
		// Robots, 50 Fuel and 20 Engines.
		if(nEarthRes == 0)
		{
			// first time - add resources:
			GlobalData.debugIt ("[fakedata] ADDING EARTH RESOURCES");
			addPlayerResource("Earth", "Credits", 100);
			addPlayerResource("Earth", "Robots", 50);
			addPlayerResource("Earth", "Fuel", 50);
			addPlayerResource("Earth", "Engines", 20);
		}
		savePlayerResources ();

		GlobalData.MasterTechDefs = new Dictionary<string, object>();
		holder = new Dictionary<string, object>();
		string [] trowseps = sTechTreeDefs.Split(new string[1]{"\n"},System.StringSplitOptions.None);
		string [] tsectionseps = new string[1];tsectionseps[0] = "\t";
		string [] headerstuff4 = trowseps[0].Split(tsectionseps,System.StringSplitOptions.None);
		int ntcols = headerstuff4.Length;
		int ntrows = trowseps.Length - 1;
		// Tech tree: numeric columns are parsed as int and production_quantity as float, with
		// empty cells counted as 0. Columns without a header name are skipped.
		for (int row4 = 1; row4 < ntrows; row4++) {
			string [] bits = trowseps[row4].Split(tsectionseps, System.StringSplitOptions.None);
			for (int col4 = 0; col4 < ntcols; col4++) {
				string headerKey = cleanstring(headerstuff4[col4]);

				switch (headerKey)
				{
				case "tech_id":
				case "level":
				case "research":
				case "req1":
				case "req2":
				case "index":
				case "x":
				case "y":
					string intText = cleanstring(bits[col4]);
					int intValue;
					if(intText != "")
						intValue = int.Parse(intText);
					else
						intValue = 0;
					holder.Add(headerKey, intValue);
					break;
					case "production_quantity":
					string floatText = cleanstring(bits[col4]);
					float floatValue = 0;
					if(floatText != "")
						floatValue = float.Parse(floatText);
					holder.Add(headerKey, floatValue);
					break;
				default:
					string cellText = cleanstring(bits[col4]);
					if(headerKey != "")
					{
						holder.Add(headerKey, cellText);
					}
					break;
				}
			}
			string techId = "" + holder["tech_id"];
			// A tech counts as owned when Earth holds a positive quantity of the resource "TECH_"
			// plus its ID, which is why resources are restored before this loop.
			if(GlobalData.getResourceQty("Earth","TECH_" + holder["tech_id"].ToString()) > 0)
			{
				holder["owned"] = true;
			}
			else
			{
				holder["owned"] = false;
			}
			GlobalData.MasterTechDefs.Add(techId, holder);
			holder = new Dictionary<string, object>();
			
		} // loop til there are no more rows to parse.

		// A stored research ID of -1 means no research is set; any other ID must exist in the tech
		// table, because the lookup throws otherwise.
		if(GlobalData.playerResearchId != -1)
		{
			Dictionary<string, object> researchDef = (Dictionary<string, object>) GlobalData.MasterTechDefs[GlobalData.playerResearchId.ToString()];
			GlobalData.researchName = (string) researchDef["name"];
		}

		GlobalData.FactoryDefs = new Dictionary<string, object>();
		GlobalData.MasterFactoryDefs = new Dictionary<string, object>();
		GlobalData.MasterFactoryDefsByPlanetFactoryName = new Dictionary<string, string>();
		holder = new Dictionary<string, object>();
		trowseps = sFactoryDefs.Split(new string[1]{"\n"},System.StringSplitOptions.None);
		headerstuff4 = trowseps[0].Split(tsectionseps,System.StringSplitOptions.None);
		ntcols = headerstuff4.Length;
		ntrows = trowseps.Length - 1;
		for (int row4 = 1; row4 < ntrows; row4++) {
						string [] bits = trowseps[row4].Split(tsectionseps, System.StringSplitOptions.None);
						for (int col4 = 0; col4 < ntcols; col4++) {
								string headerKey = cleanstring(headerstuff4[col4]);
				switch(headerKey)
				{
					case "production_time":
					case "build_time":
					case "consume_credits":
						string intText = cleanstring(bits[col4]);
						int intValue;
						if(intText != "")
							intValue = int.Parse(intText);
						else
							intValue = 0;
							holder.Add(headerKey, intValue);
						break;
					case "production_quantity":
					case "production_rquantity":
					case "consume_quantity":
					case "consume_rquantity":
					case "level_up_quantity":
					case "level_up_consume_rquantity":
					case "level_up_produce_rquantity":
					case "build_req_qty":
					case "build_r_require":
					case "build_r_release":
						string floatText = cleanstring(bits[col4]);
						float floatValue = 0;
						if(floatText != "")
							floatValue = float.Parse(floatText);
								holder.Add(headerKey, floatValue);
						break;
				default:
					string cellText = cleanstring(bits[col4]);
					if(headerKey != "")
						holder.Add(headerKey, cellText);
					break;
				}
			}
						string factDefId = (string) holder["factory_def_id"];
			GlobalData.MasterFactoryDefs.Add(factDefId, holder);

			// The planet and name key points to the first definition with that pair; later
			// duplicates are ignored.
			string planetNameKey = holder["planet_id"].ToString()  + "_" + holder["name"].ToString();
			if(!GlobalData.MasterFactoryDefsByPlanetFactoryName.ContainsKey(planetNameKey))
				GlobalData.MasterFactoryDefsByPlanetFactoryName.Add(planetNameKey,factDefId);
						holder = new Dictionary<string, object>();
				}

		// Build chains are computed for each factory definition with a non-empty chain, and
		// computed again after checkResearchProgress below.
		foreach (KeyValuePair<string, object> kvp in GlobalData.MasterFactoryDefs)
		{
			string fid = kvp.Key;
			List<string> buildpath = GlobalData.getBuildChain(fid);
			if(buildpath.Count > 0)
			{
				GlobalData.FactoryBuildPaths[fid] = buildpath;
			}
		}


		GlobalData.PlayerMissions = new List<MissionData>();
		Dictionary<string, object> missionholder = new Dictionary<string, object>();
		Dictionary<string, object> missionObj = new Dictionary<string, object>();
		if (ServerActive == true) {



		} else {
						// restore the LIST from memory - not the individual stats.
						string stringout = PlayerPrefs.GetString("GameMission");
						if(stringout != "")
						{
							GlobalData.debugIt("[player mission data prefs]:" + stringout);
							oRealMissionData = (List<object>)MiniJSON.Json.Deserialize(stringout);
						}
		}

		// arrival and is_complete are narrowed to int through their text form, and every other
		// field must be a string. nullfix has already turned null values into "", so the ToString
		// call in the debug line never meets a null.
		nr = oRealMissionData.Count;
		for (int i = 0; i < nr; i++)
		{
			missionObj = (Dictionary <string, object>) oRealMissionData[i];
			missionholder = new Dictionary<string, object>();
			missionObj = nullfix (missionObj);
			foreach(KeyValuePair<string,object> field in missionObj)
			{
				GlobalData.debugIt("[converting player mission data] [" + field.Key + "]=[" + field.Value.ToString() + "] type=" + field.Value.GetType());
				switch(field.Key)
				{
				case "arrival":
				case "is_complete":
					GlobalData.debugIt(field.Value);
					int intValue = GlobalData.convert64to32int(long.Parse(field.Value.ToString()));
					missionholder.Add(field.Key,intValue);
					break;
				default:
					missionholder.Add(field.Key,(string)field.Value);
					break;
				}

			}
			MissionData mission = new MissionData(missionholder);
			GlobalData.PlayerMissions.Add(mission);

		}


		// readLocalMissions:

		savePlayerMissions ();
		
		GlobalData.PlayerFactories = new List<FactoryData>();
		holder = new Dictionary<string, object>();
		resPlayer = new Dictionary<string, object>();
		if (ServerActive) {
			} else {
						// restore the LIST from memory - not the individual stats.
						GlobalData.PlayerFactories = new List<FactoryData>();
						string stringout = PlayerPrefs.GetString("Factory");
			GlobalData.debugIt ("[RESTORE PLAYER FACTORIES FROM PREFS] [" + stringout +"]");
						if(stringout != "")
						{

							oRealFactoryData = (List<object>)MiniJSON.Json.Deserialize(stringout);
						}
		}
		nr = oRealFactoryData.Count;
		for (int j = 0; j < nr; j++)
		{
			resObj = (Dictionary <string, object>) oRealFactoryData[j];
			holder = new Dictionary<string, object>();
			resObj = nullfix (resObj);
			foreach(KeyValuePair<string,object> pair in resObj)
			{
				string key = pair.Key;
				// Factory fields are normalised to ints, floats or strings; satisfied may arrive
				// as a JSON boolean or as a number and ends up as 1 or 0.
				switch(key)
				{
					case "creation_date":					
					case "production_progress":
					case "auto":
						int intValue = GlobalData.convert64to32int((System.Int64) pair.Value);
						holder.Add(key,intValue);
						break;
					case "satisfied":
					if(pair.Value.GetType() == typeof(bool))
					{
						if((bool) pair.Value == true)
						{
							holder.Add(key,1);
						}
						else
						{
							holder.Add (key,0);
						}
					}
					else
					{
						int satisfiedValue = GlobalData.convert64to32int((System.Int64) pair.Value);
						holder.Add(key,satisfiedValue);
					}
						break;
				case "efficiency":
				case "quantity":
						float amount = (float) System.Convert.ToDecimal(pair.Value);
						holder.Add(key,amount);
						break;
					default:
						if(pair.Value.GetType() == typeof(System.Int64))
						{
							holder.Add(key,GlobalData.convert64to32int((System.Int64) pair.Value));
						}
						else if(pair.Value.GetType() == typeof(double))
						{
							holder.Add(key,(float)(double) pair.Value);
						}
						else
						{
							holder.Add(key,(string)pair.Value);
						}
						break;
				}
				// Older records stored only game_instance_id, so game_instance is filled from it
				// when missing.
				if(!holder.ContainsKey("game_instance") && holder.ContainsKey("game_instance_id")) 
				{
					holder.Add ("game_instance",holder["game_instance_id"]);
				}
				
				
			}

			
			// A factory is kept only when its mission exists and its status is present and
			// non-empty; every other factory is dropped, and the save below removes it from prefs.
			string missionId = string.Empty;
			missionId = (string) holder["mission_id"];
			MissionData factMission = GlobalData.getMissionData(missionId);
			if(factMission != null)
			{
				if(holder.ContainsKey("status"))
				{
					string status = (string) holder["status"];
					if (status == "") 
					{
						// if status is empty, there was an error server-side, so this factory is void or somehow screwed-up
						// so don't load it - don't keep it.
						continue;
					}
					// load then repair
					GlobalData.setFactoryDefsForPlanet((string)factMission.getProp("planet_id"));
					FactoryData tmpFact = new FactoryData(holder);
					GlobalData.PlayerFactories.Add(tmpFact);
				}
			}
			else
			{
				GlobalData.debugIt("!![RESTORE FACTORY] Factory mission id doesn't exist [" + missionId + "], dropping factory. Old data?");
			}
		}

		// should do this back at savelocalfactories, but since this is out of sync. 
		savePlayerFactories ();
		GlobalData.checkResearchProgress();

		// quick test due to research change
		foreach (KeyValuePair<string, object> kvp in GlobalData.MasterFactoryDefs)
		{
			string fid = kvp.Key;
			List<string> buildpath = GlobalData.getBuildChain(fid);
			if(buildpath.Count > 0)
			{
				GlobalData.FactoryBuildPaths[fid] = buildpath;
			}
		}

		// For the anonymous offline player, updatePlayerPrefs writes the player record and flags
		// preferences for the next update.
		if (ServerActive == false && GlobalData.player_id == "-1") {
						updatePlayerPrefs ();
				}
		}

	/// <summary>
	/// Appends a change to the buffer as "reset,qty", with entries for the same mission and
	/// resource joined by "|". For example, +5 and then -2 give "0,5|0,-2".
	/// </summary>
	private void addResourceChangeToBuffer(string missionid, string resourceid, float qty, bool resetflag)
	{
		if(dctResourceChangesBuffer == null)
		{
			dctResourceChangesBuffer = new Dictionary<string, object>();
		}
		int resetval = 0;
		if(resetflag)
		{
			resetval = 1;
		}
		Dictionary<string, string> missionChanges = new Dictionary<string, string>();
		if(dctResourceChangesBuffer.ContainsKey(missionid))
		{
			missionChanges = (Dictionary<string, string>) dctResourceChangesBuffer[missionid];
		}
		string changes = "";
		if(missionChanges.ContainsKey(resourceid))
		{
			changes = missionChanges[resourceid] + "|" + resetval + "," + qty.ToString();
			missionChanges[resourceid] = changes;
		}
		else
		{
			missionChanges[resourceid] = resetval + "," + qty.ToString();
		}
		dctResourceChangesBuffer[missionid] = missionChanges;
		resourceUpdatesWaiting = true;
	}

	/// <summary>
	/// Logs each mission's buffered change strings, and does nothing when no change has been
	/// buffered yet.
	/// </summary>
	public void ShowResourceBuffer()
	{
		string strOut = "";
		if(dctResourceChangesBuffer == null)
		{
			return;
		}
		foreach(KeyValuePair<string, object> kvp in dctResourceChangesBuffer)
		{
			string missionid = kvp.Key;
			strOut = strOut + "\n Missionid[" + missionid + "]";
			Dictionary<string, string> missionChanges = (Dictionary<string, string>) kvp.Value;
			foreach(KeyValuePair<string, string> change in missionChanges)
			{
				strOut = strOut + "\n       resid[" + change.Key + "] data[" + change.Value + "]";
			}
		}
		GlobalData.debugIt("----RESOURCE BUFFER-----");
		GlobalData.debugIt(strOut);
	}

	/// <summary>
	/// Strips every newline and carriage return, so a cell read from a file with CRLF line ends,
	/// such as "abc\r", becomes "abc".
	/// </summary>
	public string cleanstring(string s)
	{
		string noNewlines = Regex.Replace(s, "\n", "");
		string cleaned = Regex.Replace(noNewlines, "\r", "");
		return cleaned;
	}

	/// <summary>
	/// Replaces every null value with "" in the given dictionary and returns that same dictionary.
	/// The keys are collected first because assigning to a dictionary while enumerating it throws.
	/// A null dictionary throws at the foreach.
	/// </summary>
	public Dictionary<string, object> nullfix(Dictionary<string, object> inDict)
	{
		List<string> nullKeys = new List<string>();
		foreach(KeyValuePair<string, object> kvp in inDict)
		{
			if(kvp.Value == null)
			{
				nullKeys.Add(kvp.Key);
			}
		}
		int n = nullKeys.Count;
		for(int i=0;i<n;i++)
		{
			inDict[nullKeys[i]] = "";
		}
		return inDict;
	}

	/// <summary>
	/// Sends the diary text to the server except in the editor; the reply is awaited but ignored.
	/// </summary>
	public void senddiary(string indata)
	{
		if (GlobalData._isEditor == false) {
			WWWForm form = new WWWForm(); 
			form.AddField("history",indata);
			form.AddField("player_id",GlobalData.player_id);
			WWW www = new WWW (strServerBase + "savediary.php", form);
			StartCoroutine (Wait_diaryupdate (www));
		}
	}
	
	IEnumerator Wait_diaryupdate(WWW www) {
		yield return www;
	}
	
	/// <summary>
	/// Flushes buffered changes with forceBatchUpdate and then, with a server, reports the game as
	/// closed; neither reply is waited for here.
	/// </summary>
	public void closeGame() {
		GlobalData.debugIt("[DataBase.closeGame]");

		gameIsClosing = true;
		forceBatchUpdate();

		if (ServerActive) {
			WWWForm form = new WWWForm(); 
						form.AddField("player_id",GlobalData.player_id);
						form.AddField("player_name",GlobalData.player_name);
			form.AddField ("cookie", GlobalData.w_cookies);
			WWW www = new WWW (strServerBase + "comm_closegame.php", form);
			StartCoroutine (Wait_closegame (www));
		} 
	}
	
	
	IEnumerator Wait_closegame(WWW www) {
		yield return www;
		if (www.error == null) {
			GlobalData.debugIt("[Wait_closegame] okay. result[" + www.text + "]");
		} else {
			GlobalData.debugIt("[Wait_closegame] error. result[" + www.error + "]");
		}
	}

	/// <summary>
	/// Returns the address-parsing trace and the server base joined by "+++".
	/// </summary>
	public string getServerBase()
	{
		return strdebuggy  + "+++" + strServerBase;
	}

	/// <summary>
	/// The texture is set to Repeat while loading and to Clamp once the download ends, whether or
	/// not the image loaded.
	/// </summary>
	public void loadExternalImage(string surl, Texture2D targetTexture)
	{
		targetTexture.wrapMode = TextureWrapMode.Repeat;
		WWW request = new WWW(surl);
		StartCoroutine(wait_loadExternalImage(request, targetTexture));
	}

	IEnumerator wait_loadExternalImage(WWW www, Texture2D targetTexture) 
	{
		targetTexture.wrapMode = TextureWrapMode.Repeat;
		yield return www;
		targetTexture.wrapMode = TextureWrapMode.Clamp;
		if (www.error == null)
		{
			www.LoadImageIntoTexture(targetTexture);
		}
		else
		{
			GlobalData.debugIt("Couldn't load image from[" + www.url + "] error[" + www.error + "]");
		}
	}

	/// <summary>
	/// Overload with no forced instance ID.
	/// </summary>
	public void bank_serv_getNewLevel()
	{
		bank_serv_getNewLevel("");
	}

	/// <summary>
	/// Asks the server for a level for the level bank and sets GlobalData.bank_waiting until the
	/// reply is handled. The parameter, when non-empty, is sent as forceID. Without a server
	/// nothing happens and bank_waiting is not set.
	/// </summary>
	public void bank_serv_getNewLevel(string strForceGameInstance)
	{
		/* The difference between this and createnewlevel is the callback value in the globaldata dictionary */
		if (ServerActive) {
			GlobalData.bank_waiting = true;
			string commandUrl = strServerBase + "comm_getlevel.php";
			
			WWWForm form = new WWWForm ();
			form.AddField ("player_id", GlobalData.player_id);
			form.AddField ("cookie", GlobalData.w_cookies);

			if(strForceGameInstance != "")
			{
				form.AddField("forceID",strForceGameInstance);
			}

			
			WWW createInstanceRequest = new WWW (commandUrl, form);
			StartCoroutine (wait_serv_getNewBankLevel (createInstanceRequest));
						return;

		} 

	}

	/// <summary>
	/// Adds the returned level to GlobalData.levelBankDict unless an entry with the same game
	/// instance ID is already there. bank_waiting is cleared at the end whatever the reply was.
	/// </summary>
	IEnumerator wait_serv_getNewBankLevel(WWW www) {
		
		yield return www;
		// will be run asynchronously - NOT RIGHT AWAY.
		if (www.error == null) 
		{
			if(www.text.StartsWith("error (1)")) 
			{
				// This is a mySQL error - probably a deadlock. Just freeze - nothing left behind. Tell player to retry
			}
			else if(www.text.StartsWith("{"))
			{
				Dictionary<string, object> reply = (Dictionary<string, object>) MiniJSON.Json.Deserialize(www.text);
				
				// move to a Dictionary called dctFactoryInstancesRead[GI_ID]
				Dictionary<string, object> newdata = new Dictionary<string, object>();
				newdata["game_instance_id"]		    = (string) reply["game_instance_id"];
				string findit = (string) newdata["game_instance_id"];
				
				// The predicate also clears bank_waiting for each entry it examines, and the flag
				// is cleared again after the reply either way.
				Dictionary<string, object> alreadyThere = GlobalData.levelBankDict.Find(delegate(Dictionary<string, object> oRes) {
					bool matches = ((string) oRes["game_instance_id"]) == findit;
					GlobalData.bank_waiting = false;
					return matches;
				});
				
				if (alreadyThere == null) {
					newdata ["game_instance_data"] = (string)reply ["game_instance_data"];
					newdata ["constraint_count"] = GlobalData.convert64to32int ((System.Int64)reply ["constraint_count"]);
					newdata ["complexity"] = GlobalData.convert64to32int ((System.Int64)reply ["complexity"]);
					newdata ["played_count"] = GlobalData.convert64to32int ((System.Int64)reply ["played_count"]);
					newdata ["game_dictionary"] = "";
					if (reply.ContainsKey ("game_dictionary"))
						newdata ["game_dictionary"] = (string)reply ["game_dictionary"];
					newdata ["points_to"] = "";
					if (reply.ContainsKey ("points_to"))
						newdata ["points_to"] = (string)reply ["points_to"];
					newdata ["points_to_graph"] = "";
					if (reply.ContainsKey ("points_to_graph"))
						newdata ["points_to_graph"] = (string)reply ["points_to_graph"];
					GlobalData.levelBankDict.Add (newdata);
				}
			}
		}

		GlobalData.bank_waiting = false;
	}
	/// <summary>
	/// Reports the result of a bank level to the server with the options field "auto", and sets
	/// bank_waiting until wait_serv_updateBankLevel sees the reply. Without a server nothing is
	/// sent.
	/// </summary>
	public void bank_serv_updateLevel(string strInstanceID, string pointsto, string pointstographAdded, string pointstographDeleted, int performance, int edgesAdded)
	{
		/* The difference between this and createnewlevel is the callback value in the globaldata dictionary */
		if (ServerActive) {
			GlobalData.bank_waiting = true;
			string commandUrl = strServerBase + "comm_updatelevel.php";
			
			WWWForm form = new WWWForm ();
			form.AddField ("instance_id", strInstanceID);
			form.AddField ("player_id", GlobalData.player_id);
			form.AddField ("performance", performance.ToString());
			form.AddField ("points_to", pointsto);
			form.AddField ("points_to_graph_added", pointstographAdded);
			form.AddField ("points_to_graph_deleted", pointstographDeleted);
			form.AddField("options","auto");
			form.AddField ("edges",edgesAdded);
			if(GlobalData.PlayerInfo.ContainsKey("level"))
				form.AddField("level", GlobalData.PlayerInfo["level"].ToString());
			else
				form.AddField("level","");
			
			form.AddField ("cookie", GlobalData.w_cookies);
		
			WWW updateInstanceRequest = new WWW (commandUrl, form);
			StartCoroutine (wait_serv_updateBankLevel (updateInstanceRequest));
			return;
			
		} 
	}
	
	/// <summary>
	/// The reply content is ignored; only the waiting flag is cleared.
	/// </summary>
	IEnumerator wait_serv_updateBankLevel(WWW www) {
		yield return www;
		if (www.error == null) {
						
		}
		GlobalData.bank_waiting = false;
	}

}
