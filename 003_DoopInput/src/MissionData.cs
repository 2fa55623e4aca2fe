using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionData : DataClass
{
	public bool goalsCheckedFirsttime = false;
	public bool MissionComplete = false;
	public int GoalCount = 0;			// just those with a display text
	public int GoalsCompleted = 0;
	public int AllGoalCount;			// all goals
	public int AllGoalsCompleted;
	public bool GoalsChecked = false;
	public bool isTutorial = false;
	public Dictionary<string, object> myFactoryDefs = new Dictionary<string, object>();
	public List<string> toEarthGoals = new List<string>();
	public bool needsAttention = false;
	public List<string> attentionString = new List<string>();
	public List<string> attentionIcon = new List<string>();
	public string missionString = String.Empty;
	
	public MissionData()
	{
	}
	
	public MissionData(Dictionary<string, object> data)
	{
		setup(data);
		finishSetup();
	}
	
	public void finishSetup()
	{
		if ((string)getProp("name") == String.Empty)
		{
			setProp("name", GlobalData.GenerateMissionName(this));
		}
		
		if (((string)getProp("planet_id")).StartsWith("Tutorial"))
		{
			isTutorial = true;
		} else {
			isTutorial = false;
			myFactoryDefs = GlobalData.getFactoryDefsForPlanet((string)getProp("planet_id"));
		}
	} // finishSetup
	
	public override string UpdateTime()
	{
		return UpdateTime(false);
	} // UpdateTime
	
	public string UpdateTime(bool returnStatus)
	{
		// Attention state is reset on every call, even when no time has passed.
		needsAttention = false;
		attentionString = new List<string>();
		attentionIcon = new List<string>();

		
		int deltaTime = checkAndUpdateClock();
		
		string missionId = (string)getProp("mission_id");
		String retVal = String.Empty;
		String factString = String.Empty;
		bool prevComplete = MissionComplete;
		
		// When no time has passed, facilities and goals are left untouched, and with returnStatus
		// the result still carries the mission id and an empty facility part.
		if (deltaTime != 0)		// only perform the update if some time's passed
		{
			// A finished tutorial mission is never re-updated or re-checked.
			if ((isTutorial) && (MissionComplete))
			{
				// blank for now
			} else {
				missionString = String.Empty;
				
				List<FactoryData>missionFactories = GlobalData.getMissionFactories(missionId);
							
				if (returnStatus)
				{
					foreach (FactoryData missionFact in missionFactories)
					{
						string myStat = missionFact.UpdateTime();
						factString = factString + myStat + "_FF_";
					}
					
					if (factString.Length > 0)
					{
						// Strips the trailing "_FF_" separator (4 chars) left after the last
						// facility, so "a_FF_b_FF_" becomes "a_FF_b".
						factString = factString.Substring(0, factString.Length - 4);
					}
				} else {
					foreach(FactoryData missionFact in missionFactories)
					{
						missionFact.UpdateTime();
					} // foreach
				}
				
				CheckGoals();
			}
		} // non-zero deltatime
		
		
		if (returnStatus)
		{
			// Status format is missionId_MD_prevComplete_MD_nowComplete_MD_facilities, e.g.
			// "M1_MD_False_MD_True_MD_a_FF_b"; prevComplete is captured before CheckGoals can flip
			// MissionComplete.
			retVal = missionId + "_MD_" + prevComplete + "_MD_" + MissionComplete + "_MD_" + factString;
		}
		
		return retVal;
	} // UpdateTime
	
	public void RefreshInfo()
	{
		attentionString = new List<string>();
		attentionIcon = new List<string>();
	}
	
	public bool DoesToEarthGoalExist(string inString)
	{
		return(toEarthGoals.Contains(inString));
	} // DoesToEarthGoalExist
	
	public void CheckGoals()
	{
		goalsCheckedFirsttime = true;
		int deltaTime = checkAndUpdateClock();
		
		string missionId = (string)getProp("mission_id");
		string planetId = (string)getProp("planet_id");
		
		missionString = String.Empty;
		int goalCount = 0;							// those that can be displayed
		int goalsCompl = 0;
		int allGoalCount = 0;							// all goals
		int allGoalsCompl = 0;
		List<string>goalRefGoals =  GlobalData.PlanetGoalsLookup[planetId];
		toEarthGoals = new List<string>();
		
		int numGoalRefGoals = goalRefGoals.Count;
		
		string resId = String.Empty;
		
		for (int gGoal = 0; gGoal < numGoalRefGoals; gGoal++)
		{
			Dictionary<string, object>goal = (Dictionary<string, object>)GlobalData.Goals[goalRefGoals[gGoal]];
			
			bool doDisplay = false;
			if ((string)goal["display"] != String.Empty)
			{
				goalCount++;
				doDisplay = true;
			}
			allGoalCount++;		// goal exists... add to count

			float maxNeeded = (float) goal["maxquantity"];			
			float currStatus = GlobalData.getResourceMaxQty(missionId, (string)goal["resource_id"]);	// current resource
			
			resId = (string)goal["resource_id"];
			// Only ids that begin with "TOEARTH" count; the part after the first underscore is
			// kept, so "TOEARTH_X_Y" adds "X". An id with no underscore would throw here.
			if (resId.IndexOf("TOEARTH") == 0)
			{
				string[]rSplit = resId.Split('_');
				toEarthGoals.Add(rSplit[1]);
			}
			
			// Goal=${ resource_id = BUILT_FACT_ENGINEERING, maxquantity = 1, prereq = BASE_PLANET, planet_id = NEWJACK, image = gfx_modu_station, 
			//			display = Build the Engineering Dept., goal_id = NEWJACK_1, goal_title = Exisiting Goal}$
			
			if (resId.StartsWith("BUILT_"))		// Part of a Goal.... there's a built string  BUILT_FACT_ENGINEERING
			{
				// this particular building must have been built.. get the facility name
				string factoryName = resId.Substring(6);		// XXXXXX_, 6 char
				FactoryData thisFact = GlobalData.getMissionFactoryByName(missionId, factoryName);
				
				if (thisFact != null)
				{
			
					if (!thisFact.isBuilding())
					{
						// A finished building counts as quantity 1, so a goal with maxquantity 1
						// is met once it is built.
						currStatus = 1;		// it's built, so status is 1
					}
				} else {
					// This factory doesn't exist..  maybe it's an upgrade, and the user doesn't have the target factory at all,
					// so get the path of this particular factory in PlanetFactories->records->FACT_NAME->build_path
					// for a match, since PlanetFactories is the master list of factories for the planet, and FACT_NAME will be the name 
					// of the most root factory.... like "Research Lab" or "Industrial Works"

					string factoryDefID = GlobalData.getFactoryDefIDByPlanetFactName(planetId, factoryName);
					
					List<string>shortPath = GlobalData.FactoryBuildPaths[factoryDefID];			// has the full path ordered in list of the shortned names
					
					// The first factory found along the build path decides the status; later steps
					// are not looked at, even if built.
					for (int g = 0, gl = shortPath.Count; g < gl; g++)		// just go in order.. we assume that each step is done before the next one starts
					{
						thisFact = GlobalData.getMissionFactory(missionId, shortPath[g]);				// get the full-path factory; we start at lowest level and move up
						if (thisFact != null)
						{
							if (!thisFact.isBuilding())
							{
								currStatus = 1;
							}
							break;
						}
					}
					
				}

			} // builtstring
			
			bool prereqMet = true;
			bool checkedPrereq = false;
			
			if ((string)goal["prereq"] != String.Empty)
			{		// there are prereqs.. go back up the chain to get all prereqs on this goal
				checkedPrereq = true;
				
				Dictionary<string, string>prereqList = new Dictionary<string, string>();		// goalid, met
				List<string>goalsToCheck = new List<string>();
				goalsToCheck.Add((string)goal["prereq"]);

				bool keepChecking = true;
				
				while(keepChecking)
				{
					// Prereqs are walked one per step along the chain; each goal names at most one
					// prereq, so the list never holds more than one entry.
					string cGoal = goalsToCheck[0];		// get first prereq goal id
					goalsToCheck.RemoveAt(0);			// remove the first entry
					
					// A goal seen twice means the chain loops; the goal is treated as unmet
					// instead of spinning forever.
					if (prereqList.ContainsKey(cGoal))
					{	// can't go any further, so set both everything to false :(   and break out of here
						prereqMet = false;
						keepChecking = false;
						GlobalData.debugIt("[MissionData.CheckGoals] circular reference through prereqs, goalid=" + cGoal);
					} else {
						Dictionary<string, object>pGoal = (Dictionary<string, object>)GlobalData.Goals[cGoal];
						float pMax = (float)pGoal["maxquantity"];
						string pLoc = (string)pGoal["planet_id"];
						
						float pResQty = GlobalData.getResourceMaxQty(missionId, (string)pGoal["resource_id"]);
						
						// Prereqs use the resource max quantity only; a BUILT_ prereq is not
						// resolved through factories as the goal itself is.
						if (pResQty >= pMax)			// prereq goal was met
						{
							prereqList[cGoal] = "1";
						} else {					// prereq not met, so flag it
							prereqList[cGoal] = "0";
							
							prereqMet = false;			// flag this goal as incomplete
							keepChecking = false;								// DO NOT check any more of the goals
						} // goal not met
						
						if ((string)pGoal["prereq"] != String.Empty)			// there are more
						{
							goalsToCheck.Add((string)pGoal["prereq"]);
						}
						
					}
					
					if (goalsToCheck.Count == 0)		// nothing left to check, and all prereqs were met
					{
						keepChecking = false;
					}
					
				}
		
			} // there were prereqs
			
			
			
			// Goals with unmet prereqs are skipped entirely: no text, no event, not counted as
			// completed, though still counted in GoalCount.
			if (prereqMet)			// if the prereq was null, then also true
			{
				
				// The "NG" event is posted on every check while prereqs stay met, not only on the
				// first time.
				if (checkedPrereq)			// there was an unmet prereq, now met
				{
					Dictionary<string, object>prereqDict = new Dictionary<string, object>();
					prereqDict["mission_id"] = missionId;
					prereqDict["goal_id"] = (string)goal["goal_id"];
					prereqDict["w_time"] = String.Empty + GlobalData.WorldTime.ToString();
					
					GlobalData.addEvent("NG", prereqDict, true, "<size=24>New Goal: " + (string)goal["goal_title"] + "</size>");
				} // goal prereqs were just now met
				
				
				if (currStatus >= maxNeeded)		// currStatus is how much has been accumulated
				{	// goal has been met
					if (doDisplay) { goalsCompl++; }
					allGoalsCompl++;
					
					Dictionary<string, object>newGoal = new Dictionary<string, object>();
					newGoal["mission_id"] = missionId;
					
					
					
					MissionData ml = GlobalData.getMissionData(missionId);
					Dictionary<string, object>pData = GlobalData.getPlanetDef((string)ml.getProp("planet_id"));
					string planetIcon = (string)pData["icon"];
					
					if ((string)goal["image"] != String.Empty)
					{
						newGoal["image"] = (string)goal["image"];
					}
					newGoal["goal_id"] = (string)goal["goal_id"];
					newGoal["w_time"] = String.Empty + GlobalData.WorldTime.ToString();
					newGoal["res_qty"] = currStatus.ToString();
					
					
					bool doStatement = true;
					if ((string)goal["display"] == String.Empty)
					{
						doStatement = false;		// don't display a statement
					} else {
						if (isTutorial)
						{
							missionString += "*B*" + (string)goal["goal_id"] + "*B*<color=#88ffffff>Goal " + (string)goal["goal_title"] + "</color>\n";
						} else {
							missionString += "*B*" + (string)goal["goal_id"] + "*B*<color=#88ffffff>Goal " + (string)goal["goal_title"] + " " + GlobalData.FormatNumberSTD(currStatus) + "/" + maxNeeded.ToString() + "</color>\n";
						}
					}
					
					// "GC" is posted on every check for each met goal; doStatement only hides the
					// message for goals without display text.
					GlobalData.addEvent("GC", newGoal, doStatement, "<size=24>Goal Achieved : " + (string)goal["goal_title"] + "</size>");
					
					// Save only while the mission is still open, so completed missions are not
					// rewritten on each check.
					if (!MissionComplete)
					{
						GlobalData.DataBaseHandler.updatePlayerMission(this);
					}
				} else {
					if ((string)goal["display"] != String.Empty)
					{
						if (isTutorial)
						{
							missionString += "*B*" + (string)goal["goal_id"] + "*B*<color=#ff0000ff>Goal " + (string)goal["goal_title"] + "</color>\n";
						} else {
							missionString += "*B*" + (string)goal["goal_id"] + "*B*<color=#ff0000ff>Goal " + (string)goal["goal_title"] + " " + GlobalData.FormatNumberSTD(currStatus) + "/" + maxNeeded.ToString() + "</color>\n";
						}
					}
				} // check goal

			
			} // cheched for prereqs
		} // loop through goalrefgoals
		
		// sets this mission's number of goals that have a display prop, not null 
		// that are done, and those that have a display prop that are done
		
		AllGoalCount = allGoalCount;
		AllGoalsCompleted = allGoalsCompl;
		GoalCount = goalCount;
		GoalsCompleted = goalsCompl;
		GoalsChecked = true;
		
		
		// Compares displayable goals only; with no displayable goals (0 == 0) the mission
		// completes at once.
		if( goalsCompl == goalCount)
		{
			missionString += "MISSION COMPLETE\n";
			setProp("completion", "100%");
			setProp("is_complete", 1);
			
			Dictionary<string, object>missionComplete = new Dictionary<string, object>();
			missionComplete["mission_id"] = missionId;
			missionComplete["game_name"] = (string)getProp("name");
			missionComplete["w_time"] = String.Empty + GlobalData.WorldTime.ToString();
			
			// "MC" is posted on every check once complete, while the save and batch flush below
			// run only on the first completion.
			GlobalData.addEvent("MC", missionComplete, true, "Mission Complete on: " + missionComplete["game_name"]);
			if (!MissionComplete)				// previous mission complete value was false!
			{
				MissionComplete = true;
				GlobalData.DataBaseHandler.updatePlayerMission(this);
				GlobalData.DataBaseHandler.forceBatchUpdate();
			}
				
			// Kept true on all later checks so the save above runs once.
			MissionComplete = true;
		}
		missionString +="   ";
	} // CheckGoals
	
	
	/// <summary>
	/// Format is name|description|done|total, e.g. "Mars||2|5" when the description repeats the
	/// name.
	/// </summary>
	public string getSummary()		// returns name, desc, and mission complete
	{
		Dictionary<string, object>curPlanetDef = GlobalData.getPlanetDef((string)getProp("planet_id"));
		string pName = (string)curPlanetDef["name"];
		string pDesc = (string)curPlanetDef["description"];
		
		if (pName == pDesc)
		{
			pDesc = String.Empty;
		}
		
		String retString = pName + "|" + pDesc + "|" + GoalsCompleted.ToString() + "|" + GoalCount.ToString();
		
		return retString;
	} // getSumary
	
}
