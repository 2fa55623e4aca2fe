/*
 * Shows a centred window that charts one chosen resource across all the player's missions:
 * production, consumption and shipping over ten days, with a net change for each mission. It also
 * has a picker that lists the player's resources with their Earth stock. Update waits for the
 * global database read, then refreshData builds the sorted resource ids, a per-mission list of
 * factory entries for the selected resource, and the mission order by planet rank. OnGUI draws
 * only after that setup and while visible is set, and switches between the "select" and "chart"
 * states. Picking a resource runs refreshData again before the chart shows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResourceViewer : MonoBehaviour
{

	public GUISkin mySkin;
	public Texture2D backGround;
	public Texture windowBkg;
	public static bool visible;
	
	/// <summary>
	/// Loaded once in Start and shared by every instance; findIcon searches it by texture name.
	/// </summary>
	public static Texture2D[] iconLib = null;

	private Rect totalRect;
	private Rect scrollRect;
	private Rect scrollInnerRect;
	private Vector2 scrollPos = new Vector2(0,0);
	private bool bSetupComplete = false;
	
	/// <summary>
	/// Resource definitions keyed by resource_def_id: those of the player's resources, plus those
	/// any non-ghost factory consumes or produces. Only the first group reaches resourceoffsets and
	/// so the picker.
	/// </summary>
	Dictionary<string,object> resourceListData = new Dictionary<string, object>();
	/// <summary>
	/// Maps mission_id to a list of entry dictionaries (qtyprod, qtycons, icon, name, status,
	/// efficiency), one for each factory that touches selectedResourceID.
	/// </summary>
	Dictionary<string,object> MasterData = new Dictionary<string, object>();
	string selectedResourceID = "Fuel";
	string strSelectionState = "select";
	/// <summary>
	/// Entries such as "0003_0012": a planet rank and an index into GlobalData.PlayerMissions, each
	/// padded to four digits.
	/// </summary>
	List<string> planetoffsets = new List<string>();
	List<string> resourceoffsets = new List<string>();
	/// <summary>
	/// Counts missions with entries over every refresh; the scroll area is sized from the mission
	/// list instead.
	/// </summary>
	int rMasterCount = 0;
	int rollID = -1; //the factory offset for rolling text display
	float rolltime;  //when the rolling should happen
	string rollFactoryStr; // description of factory for rolling text display
	Rect rollFactoryRect;  //position of roling text display
	
	private static Dictionary<string,int> planetPopulation;
	private static Dictionary<string,int> planetPopulationCache;

	//ROUTINES---------------------------
	void Start()
	{
		if(iconLib==null)
		{
			UnityEngine.Object[] texarr = Resources.LoadAll("icons",typeof(Texture2D));
			iconLib = new Texture2D[texarr.Length];
			for(int i=0; i<texarr.Length; i++){
				iconLib[i] = (Texture2D)texarr[i];
			}
		}
		// Window size in pixels; x and y are recentred in OnGUI every frame.
		totalRect = new Rect(0, 0, 800, 510);
		scrollRect = new Rect(10, 80, 800, 330);
		// Its height is replaced in OnGUI from the mission count.
		scrollInnerRect = new Rect(0, 0, 780, 300); //Should be same as scrollRect, but without the offset.
	}

	void Update()
	{
		// refreshData needs the database, so it runs on the first frame where GlobalData reports
		// the read as done, and never again from here.
		if(!bSetupComplete){
			if(GlobalData.databaseInitReadDone){
				refreshData();
				bSetupComplete = true;
			}
		}
	}
	
	void refreshData()
	{
		// New containers on each call, so switching resource leaves no entries from the previous
		// one; rMasterCount is not reset.
		MasterData = new Dictionary<string, object>();
		resourceListData = new Dictionary<string, object>();
		resourceoffsets = new List<string>();
		// Rates are multiplied by 10 to cover the ten-day period named in the chart label.
		float detectRate = 10f;

		//used to build resource column headers
		foreach(ResourceData rd in GlobalData.PlayerResources){
			Dictionary<string,object> resDef = GlobalData.getResourceDef((string)rd.getProp("resource_definition_id"));
			if(resDef==null || !resDef.ContainsKey("name"))continue;
			string defID = (string) resDef["resource_def_id"];
			if(defID=="Credits"){
				//skip it, since this in the gui will not be shown
			}else{
				if(!resourceListData.ContainsKey(defID)){
					resourceListData[defID] = resDef;
					resourceoffsets.Add(defID);
				}
			}
		}
		// Sorted so the picker lists resources in string order, whatever the order of
		// PlayerResources.
		resourceoffsets.Sort();

		//build the list of resource objects, keyed by mission_id
		foreach(FactoryData fd in GlobalData.PlayerFactories){
			// Factories with status ghost are left out of both the definitions and the chart.
			if((string)fd.getProp("status")=="ghost")continue;
			string missID = (string)fd.getProp("mission_id");
			float resConsumed = 0f;
			float resProduced = 0f;
			string consID = fd.myConsumeID;
			string prodID = fd.myProductionID;
			if(!resourceListData.ContainsKey(consID)) {
				Dictionary<string,object> tmpres = GlobalData.getResourceDef(consID);
				if(tmpres!=null)resourceListData[consID] = tmpres;
			}
			if(!resourceListData.ContainsKey(prodID)) {
				Dictionary<string,object> tmpres = GlobalData.getResourceDef(prodID);
				if(tmpres!=null)resourceListData[prodID] = tmpres;
			}
			// Only factories that consume or produce the selected resource get an entry; the
			// others only add definitions above.
			if(selectedResourceID==consID || selectedResourceID==prodID){
				float productiontime = fd.myProductiontime;
				// A zero or negative production time is treated as 1, so the division below never
				// divides by it.
				if(productiontime<=0f)productiontime = 1f;
				// Shipping factories are recognised by their production id. FromEarth counts its
				// production quantity as income and ToEarth counts it as negative consumption;
				// neither uses efficiency or consume quantity. Example: quantity 5 and time 2 give
				// 10*5/2 = 25, so +25 or -25.
				if(prodID=="FromEarth"){
					resProduced = detectRate*fd.myProductionQty/productiontime;
				}else if(prodID=="ToEarth"){
					resConsumed = detectRate*(-1)*fd.myProductionQty/productiontime;
				}else{
					// Consumption is negative, and production is scaled by the efficiency property
					// parsed from its string form. Example: consume quantity 3 with time 2 gives
					// -15, and production 4 at efficiency 0.5 gives 10*4*0.5/2 = 10.
					if(consID==selectedResourceID) resConsumed = detectRate*(-1)*fd.myConsumeQty/productiontime;
					if(prodID==selectedResourceID) resProduced = detectRate*fd.myProductionQty*float.Parse(fd.getProp("efficiency").ToString())/productiontime;
				}

				List<System.Object> missRes = new List<System.Object>();
				// Entries accumulate per mission, so several factories on one mission share one
				// list.
				if(MasterData.ContainsKey(missID)){
					missRes = (List<System.Object>) MasterData[missID];
				}else{
					rMasterCount++;
				}
				string statusStr = (string)fd.getProp("status");
				// Any status beginning with retry is reduced to "retry" so OnGUI's switch can
				// match it with one case.
				if(statusStr.StartsWith("retry"))statusStr = "retry";
				
				Dictionary<string,object> resitem = new Dictionary<string, object>();
				// Floors to one decimal, which rounds toward negative infinity: 12.37 becomes
				// 12.3, but a consumption of -12.37 becomes -12.4.
				resitem["qtyprod"] = Mathf.Floor(resProduced * 10f) / 10f;
				resitem["qtycons"] = Mathf.Floor(resConsumed * 10f) / 10f;
				resitem["icon"] = fd.myIcon;
				resitem["name"] = fd.myName;
				resitem["status"] = statusStr;
				resitem["efficiency"] = fd.myEfficiencyString;
				missRes.Add(resitem);
				MasterData[missID] = missRes;
			}
		}
		
		int plcount = GlobalData.PlayerMissions.Count;
		string priorMissionName = string.Empty;
		string curMissionName = string.Empty;
		planetoffsets = new List<string>();
		// One entry per mission in PlayerMissions order; each planet_id must be a key of
		// GlobalData.PlanetOrder.
		for(int i=0;i<plcount;i++)
		{
			MissionData pm_data = GlobalData.PlayerMissions[i];
			string planet_id = (string)pm_data.getProp("planet_id");
	
			#pragma warning disable 168
			int planetRank = (int)GlobalData.PlanetOrder[planet_id];
			#pragma warning restore 168
			
			//build label used to sort the lines by planet
			string strPlanetOrder = planetRank.ToString("D4") + "_" + i.ToString("D4");
			
			//build the new array by adding the planet_offset plus the mission
			planetoffsets.Add(strPlanetOrder);
		}
		// Both numbers are padded to four digits, so the string sort puts "0002_0000" before
		// "0010_0000" and "0001_0002" before "0001_0010".
		planetoffsets.Sort();
	}

	void OnGUI()
	{
		// Nothing is drawn before the first refresh or while hidden; visible is static, so all
		// instances share it.
		if(!bSetupComplete || !visible)return;
		GUI.skin = mySkin;
		// A low depth puts this window in front of GUI drawn with higher depth values.
		GUI.depth = -4000;
		GUI.DrawTexture( new Rect(0,0,Screen.width, Screen.height), windowBkg);

		// Centres the 800x510 window each frame so it follows screen resizes; on a 1024x768 screen
		// it sits at x 112, y 129.
		totalRect.x = (Screen.width - totalRect.width) / 2;
		totalRect.y = (Screen.height - totalRect.height) / 2;
		// Inner scroll height grows 60 px per row: Earth's and one per mission.
		scrollInnerRect.height = 60*(GlobalData.PlayerMissions.Count+1);
		// Recomputed from totalRect every frame, which also undoes the 35 px shift the chart state
		// adds below.
		scrollRect.x = 10 + totalRect.x;
		scrollRect.y = 80 + totalRect.y;
		// Rect is a struct, so this copy can be enlarged for the backdrop without moving the
		// scroll area.
		Rect gleamRect = scrollRect;
		gleamRect.y-=30;
		gleamRect.height+=70;
		gleamRect.width-=20;
		GUI_tools.GUI_NiceRect(gleamRect,backGround);

		//Starting position is the top of the dispaly
		float yCoord = 0;
		
		//Header... 
		GUI.Label( new Rect(scrollRect.x, totalRect.y + 10, scrollRect.width, 30), "Mission Resource Viewer", GUI.skin.customStyles[14]);
		switch(strSelectionState)
		{
		case "chart":
			// Moves the scroll area down to make room for the resource label and the column
			// titles.
			scrollRect.y+=35;
			GUI.Label( new Rect(totalRect.x + 10, totalRect.y + 55, 200, 25), "Resource : " + selectedResourceID, GUI.skin.customStyles[11]);
			if(GUI.Button( new Rect(totalRect.x + 10, totalRect.y + totalRect.height - 45, 80, 30), "<size=14>Change</size>", GUI.skin.customStyles[12]))
			{
				GameMaster.playSound("bleep1");
				strSelectionState = "select";
			}
			GUI.Label( new Rect(totalRect.x + 350, totalRect.y + 55, 450, 25), "Production and Consumption over a 10-day period.", GUI.skin.customStyles[11]);
			//column titles
			yCoord = scrollRect.y - 25;
			GUI.Label( new Rect(10 + scrollRect.x, yCoord, 70, 30), "<size=14>Planet</size>",GUI.skin.customStyles[11]);
			GUI.Label( new Rect(160 + scrollRect.x, yCoord, 70, 30), "<size=14>Total</size>",GUI.skin.customStyles[11]);
			GUI.Label( new Rect(250 + scrollRect.x, yCoord, 70, 30), "<size=14>Production</size>",GUI.skin.customStyles[11]);
			GUI.Label( new Rect(360 + scrollRect.x, yCoord, 90, 30), "<size=14>Consumption</size>",GUI.skin.customStyles[11]);
			GUI.Label( new Rect(550 + scrollRect.x, yCoord, 70, 30), "<size=14>Shipping</size>",GUI.skin.customStyles[11]);
			GUI.Label( new Rect(655 + scrollRect.x, yCoord, 100, 30), "<size=14>Net Change</size>",GUI.skin.customStyles[11]);
			// Inside the scroll view, coordinates are relative to its content, which is why the
			// rows use fixed x values.
			scrollPos = GUI.BeginScrollView( scrollRect, scrollPos, new Rect(0, 0, scrollInnerRect.width, scrollInnerRect.height)); 
				yCoord = 10;
				// The Earth row shows only its stock; it has no factory entries.
				float qty = GlobalData.getResourceQty("Earth", selectedResourceID);
				float xCoord = 10;
				GUI.Label( new Rect(xCoord, yCoord+3, 150, 30), "<size=14>Earth</size>",GUI.skin.customStyles[12]);
				xCoord = 160;
				GUI.Label( new Rect(xCoord, yCoord+15, 70, 30), "<size=14>"+GlobalData.FormatNumberDol(qty)+"</size>",GUI.skin.customStyles[6]);
				GUI_tools.GUILabelGlow( new Rect(250, yCoord+15, 135, 20), "<size=14>None</size>", GUI.skin.customStyles[5]);
				GUI_tools.GUILabelGlow( new Rect(360, yCoord+15, 135, 20), "<size=14>None</size>", GUI.skin.customStyles[5]);
				xCoord = 250;
				yCoord+=40; //Move to the first mission position
				//Loop through the missions...
				for(int i=0,imax=GlobalData.PlayerMissions.Count;i<imax;i++)
				{
					// planetoffsets holds the sorted order, and the number after the underscore
					// picks the mission, so rows appear by planet rank. This needs planetoffsets
					// to hold at least as many entries as the current mission count.
					string missionOrder = planetoffsets[i];
					string[] parts = missionOrder.Split('_');
					int missOffset = int.Parse(parts[1]);
					MissionData pm_data = GlobalData.PlayerMissions[missOffset];
					string mission_id = (string)pm_data.getProp("mission_id");
					qty = GlobalData.getResourceQty(mission_id, selectedResourceID);
					xCoord = 10;
					string planet_id = (string)pm_data.getProp("planet_id");
					string mission_name = (string)pm_data.getProp("name");
					// Clicking a mission name makes it the global selection, hides this viewer and
					// loads the Planetary scene.
					if(GUI.Button( new Rect(xCoord, yCoord+3, 150, 44), "<size=14>"+mission_name+"</size>",GUI.skin.customStyles[12]))
					{
						GameMaster.playSound("bleep2");
						Dictionary<string,object> planetDef = GlobalData.getPlanetDef(planet_id);
						GlobalData.nSelectedMission = GlobalData.getMissionOffset(mission_id);
						GlobalData.selectedPlayerMission = pm_data;
						GlobalData.selectedMissionPlanet = planetDef;
						GlobalData.setFactoryDefsForPlanet(planet_id);
						visible=false;
						Application.LoadLevel("Planetary");
					}
					
					xCoord = 160;
					GUI.Label( new Rect(xCoord, yCoord+15, 70, 30), "<size=14>"+GlobalData.FormatNumberDol(qty)+"</size>",GUI.skin.customStyles[6]);
					xCoord = 250;
					float consumptionX = 360;//initial cons x draw
					float consumptionTotal = 0f;
					float productionTotal = 0f;
					//Get the list of resources that belong to this mission and spin through them
					if(MasterData.ContainsKey(mission_id)){
						List<object>missRes = (List<object>)MasterData[mission_id];
						for(int ires=0,iresmax=missRes.Count;ires<iresmax;ires++){
							Dictionary<string,object>resdata = (Dictionary<string,object>)missRes[ires];
							float resconsval = (float)resdata["qtycons"];
							float resprodval = (float)resdata["qtyprod"];
							//save colors
							Color prior = GUI.backgroundColor;
							// Idle entries count as zero and are tinted yellow, retrying ones red,
							// and all others half-transparent grey, for the controls drawn until
							// the colour is restored.
							switch((string)resdata["status"]){
								case "idle":
									resconsval = 0f;
									resprodval = 0f;
									GUI.backgroundColor = new Color(1f,1f,0f,1f);
									break;
								case "retry":
									GUI.backgroundColor = new Color(1f,0f,0f,1f);
									break;
								default:
									GUI.backgroundColor = new Color(.5f,.5f,.5f,.5f);
									break;
							}
							Texture2D icon = findIcon((string)resdata["icon"]);
							Rect dr;
							//Draw production to/from earth dashboxes
							if("ToEarth"==resdata["icon"].ToString()){
								dr = new Rect(572.5f,yCoord,40,40);
								GUI.DrawTexture(new Rect(dr.x-1,dr.y-1,42,42),(Texture)GUI.skin.customStyles[19].active.background);
								GUI.DrawTexture(dr,(Texture)icon);
								// An empty button over the icon carries the factory name as its
								// tooltip; its click does nothing.
								if(GUI.Button(dr, new GUIContent(string.Empty, (string)resdata["name"]), GUI.skin.customStyles[11])){}
								GUI_tools.GUILabelGlow( new Rect(570, yCoord+35, 45, 30), "<size=14>"+(resconsval).ToString()+"</size>", GUI.skin.customStyles[11]);
							}else if("FromEarth"==resdata["icon"].ToString()){
								dr = new Rect(572.5f,yCoord,40,40);
								GUI.DrawTexture(new Rect(dr.x-1,dr.y-1,42,42),(Texture)GUI.skin.customStyles[19].active.background);
								GUI.DrawTexture(dr,(Texture)icon);
								if(GUI.Button(dr, new GUIContent(string.Empty, (string)resdata["name"]), GUI.skin.customStyles[11])){}
								GUI_tools.GUILabelGlow( new Rect(570, yCoord+35, 45, 30), "<size=14>"+(resprodval).ToString()+"</size>", GUI.skin.customStyles[11]);
							}else if((float)resdata["qtyprod"] > 0f){
								dr = new Rect(xCoord + 2.5f,yCoord,40,40);
								GUI.DrawTexture(new Rect(dr.x-1,dr.y-1,42,42),(Texture)GUI.skin.customStyles[19].active.background);
								GUI.DrawTexture(dr,(Texture)icon);
								if(GUI.Button(dr, new GUIContent(string.Empty, (string)resdata["name"]), GUI.skin.customStyles[11])){}
								GUI_tools.GUILabelGlow( new Rect(xCoord, yCoord+35, 45, 30), "<size=14>+"+(resprodval).ToString()+"</size>", GUI.skin.customStyles[11]);
								xCoord+=50;
							}else{
								dr = new Rect(consumptionX + 2.5f,yCoord,40,40);
								GUI.DrawTexture(new Rect(dr.x-1,dr.y-1,42,42),(Texture)GUI.skin.customStyles[19].active.background);
								GUI.DrawTexture(dr,(Texture)icon);
								if(GUI.Button(dr, new GUIContent(string.Empty, (string)resdata["name"]), GUI.skin.customStyles[11])){}
								GUI_tools.GUILabelGlow( new Rect(consumptionX, yCoord+35, 45, 30), "<size=14>"+(resconsval).ToString()+"</size>", GUI.skin.customStyles[11]);
								consumptionX+=50;
							}
							// Each total feeds the "None" check of its own column below.
							consumptionTotal+=resconsval;
							productionTotal+=resprodval;
							//restore colors
							GUI.backgroundColor = prior;
						}

						//net change value
						float netval = productionTotal + consumptionTotal;
						xCoord = 670; //last column
						if(netval>=0){
							GUI.Label( new Rect(xCoord, yCoord+15, 100, 30), "<color=#66ff00>+"+GlobalData.FormatNumberDol(netval)+"</color>",GUI.skin.customStyles[3]);
						}else{
							GUI.Label( new Rect(xCoord, yCoord+15, 100, 30), "<color=#ff0000>"+GlobalData.FormatNumberDol(netval)+"</color>",GUI.skin.customStyles[3]);
						}
					}
					//blank values
					if(productionTotal==0f){
						GUI_tools.GUILabelGlow( new Rect(250, yCoord+15, 135, 20), "<size=14>None</size>", GUI.skin.customStyles[5]);
					}
					if(consumptionTotal==0f){
						GUI_tools.GUILabelGlow( new Rect(360, yCoord+15, 135, 20), "<size=14>None</size>", GUI.skin.customStyles[5]);
					}
					// The separator sits 55 px below the row top; rows are 60 px apart, matching
					// the 60 px per row used for the inner scroll height.
					GUI.DrawTexture( new Rect(10, yCoord + 55, scrollRect.width - 40, 3),(Texture)GUI.skin.customStyles[19].normal.background);
					yCoord+=60;
				}
			GUI.EndScrollView();
			// The rolling factory text appears only when rollID is zero or more and the current
			// time has passed rolltime.
			if(rollID>=0){
				if(Time.time>rolltime){
					GUI_tools.GUILabelGlow(rollFactoryRect,rollFactoryStr,GUI.skin.customStyles[11]);
				}
			}
			break;
		case "select":
			GUI.Label( new Rect(scrollRect.x, scrollRect.y-20, scrollRect.width, 30), "Select a resource to view production", GUI.skin.customStyles[14]);
			scrollPos = GUI.BeginScrollView( scrollRect, scrollPos, new Rect(0, 0, scrollInnerRect.width - 20, scrollInnerRect.height)); 
				yCoord = 30;
				float xOffset = 60f;
				xCoord = 10+xOffset;
				//Loop throug and locate next resource
				int rescount = resourceoffsets.Count;
				for(int i=0;i<rescount;i++)
				{
					string defID = resourceoffsets[i];
					Dictionary<string,object> statdef = (Dictionary<string,object>) resourceListData[defID];
					// Resources whose name contains Tutor are left out of the picker.
					if(((string)statdef["name"]).IndexOf("Tutor")!=-1)continue;
					GUI.Label( new Rect(xCoord + 350, yCoord, 300, 25), string.Empty+statdef["description"],GUI.skin.customStyles[3]);
					// Picker icons are looked up with an R_ prefix on the definition's icon name.
					Texture2D icon = findIcon("R_" + (string) statdef["icon"]);
					GUI.DrawTexture(new Rect(xCoord-50, yCoord, 25, 25),(Texture)icon);
					float value = GlobalData.getResourceQty("Earth",defID);
					GUI.Label( new Rect(xCoord+160, yCoord, 130, 25), string.Empty+GlobalData.FormatNumberSTD(value)+" "+statdef["unit_display"],GUI.skin.customStyles[3]);
					if(GUI.Button( new Rect(xCoord, yCoord, 150, 25), new GUIContent("<size=14>"+statdef["name"]+"</size>","Select "+statdef["name"]), GUI.skin.customStyles[12]))
					{
						GameMaster.playSound("bleep2");
						// refreshData has to run before the switch to the chart, because
						// MasterData still holds entries only for the previous resource.
						selectedResourceID = defID;
						refreshData();
						strSelectionState = "chart";
					}
					yCoord += 30;
				}
			GUI.EndScrollView();
			if(GUI.Button( new Rect(totalRect.x + 10, totalRect.y + totalRect.height - 45, 80, 30), new GUIContent("<size=14>Cancel</size>", "Cancel new selection"), GUI.skin.customStyles[12]))
			{
				GameMaster.playSound("detect1");
				// Returns to the chart with the earlier selection, whose data is still loaded.
				strSelectionState = "chart";
			}
			break;
		}
		// Closing hides the viewer from either state.
		if(GUI.Button( new Rect(totalRect.x + totalRect.width - 180, totalRect.y + totalRect.height - 50, 170, 50), new GUIContent("CLOSE",string.Empty), GUI.skin.customStyles[12]))
		{
			GameMaster.playSound("button");
			visible = false;
        }
        if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height), string.Empty, string.Empty))
        {
        }
		GUI_tools.ToolTips();
	}

	
	/// <summary>
	/// Linear search by texture name. An unmatched name falls back to the first loaded icon, so the
	/// library must hold at least one texture.
	/// </summary>
	private Texture2D findIcon(string name)
	{
		for(int i=0,imax = iconLib.Length;i<imax;i++){
			if(iconLib[i].name==name){
				return iconLib[i];
			}
		}
		return iconLib[0];
	}

	/// <summary>
	/// Rebuilds the data so the chart reflects the current factories and missions; drawing still
	/// waits for Update to finish setup.
	/// </summary>
	public void ShowResourceViewer()
	{
		visible = true;
		refreshData();
	}
}
