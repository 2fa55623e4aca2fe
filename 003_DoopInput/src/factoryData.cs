/*
 * Models one mission factory as a state machine driven by a string status held in the property
 * store behind getProp and setProp. Setup loads fixed numbers from the definition that GlobalData
 * returns for factory_type. Actions such as StartBuilding, Upgrade, Repair, Damage and Dismantle
 * either debit stock through GlobalData.DataBaseHandler and store a finish time in
 * production_progress, or set a retry status and record the missing resource in shortageResID.
 * UpdateTime is the periodic tick: it compares GlobalData.WorldTime with that finish time, pays
 * out finished work, re-attempts pending actions and saves the factory when the status changed.
 * getReport turns the same state into a fixed string array for display.
 */
using UnityEngine;
using System.Collections.Generic;

public class FactoryData : DataClass
{
	/// <summary>
	/// Static, so one value is shared by every FactoryData instance.
	/// </summary>
	public static string lastFactory=string.Empty;
	public string Condition = string.Empty;
	/// <summary>
	/// Definition for the current factory_type. setFactoryDefinition replaces it whenever a
	/// finished upgrade, repair or damage switches the type. Upgrade, Repair and Damage read the
	/// next type's id straight from it.
	/// </summary>
	public Dictionary<string,object> myFactoryDef=new Dictionary<string, object>();
	public string myPlanetID = string.Empty;
	public string myMissionID = string.Empty;
	/// <summary>
	/// This default is overwritten by the definition's display value in setFactoryDefinition.
	/// </summary>
	public string myDisplay = "1";
	public string myName = string.Empty;
	public string myDescription = string.Empty;
	public string myIcon = string.Empty;

	/// <summary>
	/// StartBuilding debits build_req_qty of this resource plus build_r_require robots. Unbuild and
	/// a finished dismantle refund both.
	/// </summary>
	public string myBuildReqID = string.Empty;
	public float myBuildReqQty = 0f;
	public float myBuildRobotReqQty = 0f;
	/// <summary>
	/// These robots are credited when building, upgrading, repairing or damaging finishes, and
	/// debited up front when dismantling starts.
	/// </summary>
	public float myBuildRobotReleaseQty = 0f;

	/// <summary>
	/// Durations in world-time units. They are added to GlobalData.WorldTime to get the absolute
	/// finish time stored in production_progress; the report labels them as days.
	/// </summary>
	public int myBuildTime = 0;
	public int myProductiontime = 0;

	/// <summary>
	/// Holds either a produced resource id or one of the markers FromEarth or ToEarth. The markers
	/// turn the factory into a transfer of myConsumeID between Earth and this mission.
	/// </summary>
	public string myProductionID = string.Empty;
	/// <summary>
	/// unit_display of the produced resource or, for transfer factories, of the moved resource. It
	/// is empty when the resource definition has no unit_display.
	/// </summary>
	public string myProductionUnits = string.Empty;
	/// <summary>
	/// Output per ordinary cycle, scaled by efficiency. For FromEarth and ToEarth it is the amount
	/// moved, and it replaces myConsumeQty as the amount that must be in stock.
	/// </summary>
	public float myProductionQty = 0f;
	/// <summary>
	/// Robots credited to the mission at the end of each ordinary production cycle, not scaled by
	/// efficiency.
	/// </summary>
	public float myProductionRobQty = 0f;

	public string myConsumeID = string.Empty;
	public float myConsumeQty = 0f;
	public float myConsumeRobQty = 0f;
	/// <summary>
	/// Earth Credits taken by each FromEarth cycle.
	/// </summary>
	public float myConsumeCredits = 0f;

	/// <summary>
	/// Factory types that replace this one when an upgrade, repair or damage completes. An empty id
	/// means none.
	/// </summary>
	public string myUpgradeID = string.Empty;
	public string myRepairID = string.Empty;
	public string myDamageID = string.Empty;

	/// <summary>
	/// Efficiency as percentage text; a stored efficiency of 0.85 becomes 85 before formatting.
	/// </summary>
	public string myEfficiencyString = string.Empty;
	/// <summary>
	/// Resource id whose lack last blocked an action; "Robots" and "Credits" also occur. Each
	/// attempt clears it first, so it stays empty when nothing is short.
	/// </summary>
	public string shortageResID = string.Empty;

	/// <summary>
	/// While true, StartBuilding, Dismantle and Unbuild return at once and leave status and stock
	/// unchanged.
	/// </summary>
	public bool preventProduction = false;

	// Report string
	string progressString = "--------------------";

	/// <summary>
	/// All work is done by setup, so a factory built here and one reloaded through setup end in the
	/// same state.
	/// </summary>
	public FactoryData (Dictionary<string,object> data)
	{
		setup(data);
	}

	/// <summary>
	/// base.setup runs first because setFactoryDefinition reads factory_type and efficiency through
	/// getProp. A record with an empty status becomes idle. Any other status has its shortage
	/// recomputed, so a factory loaded in a retry status reports what it is missing before the
	/// first tick.
	/// </summary>
	public override void setup (Dictionary<string, object> data)
	{
		base.setup (data);
		setFactoryDefinition ();

		// The mission id comes from the factory record, not the definition; every mission stock
		// lookup and payout below uses it.
		myMissionID = (string)getProp ("mission_id");
		if ((string)getProp ("status") == string.Empty)
		{
			Status = "idle";
		}
		else
		{
			setShortageResource ();
		}

	}

	/// <summary>
	/// Copies definition values into the cached fields. It must run again whenever factory_type
	/// changes, as UpdateTime does after an upgrade, repair or damage. A definition without name is
	/// logged and fetched once more. Each key below is read by direct indexing, so a definition
	/// missing any of them throws KeyNotFoundException.
	/// </summary>
	void setFactoryDefinition ()
	{
		myFactoryDef = GlobalData.getFactoryDef ((string)getProp ("factory_type"));
		if (!myFactoryDef.ContainsKey ("name"))
		{
			Debug.Log ("setFactoryDefinition, myFactoryDef does NOT contain 'name' factory_type is:" + getProp ("factory_type"));
			string  factoryType = (string)getProp ("factory_type");

			myFactoryDef =  GlobalData.getFactoryDef(factoryType);
		}

		myName = (string)myFactoryDef ["name"];		
		myDescription = (string)myFactoryDef ["description"];
		myIcon = (string)myFactoryDef ["icon"];
		myDisplay = (string)myFactoryDef ["display"];

		myPlanetID = (string)myFactoryDef ["planet_id"];
		myProductionID = (string)myFactoryDef ["production_type"];

		myBuildReqID = (string)myFactoryDef ["build_req_id"];
		// Values go through ToString and Parse, so the definition may hold them either as numbers
		// or as numeric strings.
		myBuildReqQty = float.Parse (myFactoryDef ["build_req_qty"].ToString ());
		myBuildRobotReqQty = float.Parse (myFactoryDef ["build_r_require"].ToString ());
		myBuildRobotReleaseQty = float.Parse (myFactoryDef ["build_r_release"].ToString ());

		myBuildTime = int.Parse (myFactoryDef ["build_time"].ToString ());
		myProductiontime = int.Parse (myFactoryDef ["production_time"].ToString ());

		myProductionQty = float.Parse (myFactoryDef ["production_quantity"].ToString ());
		myProductionRobQty = float.Parse (myFactoryDef ["production_rquantity"].ToString ());

		myConsumeID = (string)myFactoryDef ["consumes"];
		myConsumeQty = float.Parse (myFactoryDef ["consume_quantity"].ToString ());
		myConsumeRobQty = float.Parse (myFactoryDef ["consume_rquantity"].ToString ());
		// consume_credits must be a whole number because it is read with int.Parse, then widened
		// to float.
		myConsumeCredits = int.Parse (myFactoryDef ["consume_credits"].ToString ());

		myUpgradeID = (string)myFactoryDef ["upgradeID"];
		myRepairID = (string)myFactoryDef ["repairID"];
		myDamageID = (string)myFactoryDef ["damageID"];

		myEfficiencyString = (100.0f * float.Parse (getProp ("efficiency").ToString ())).ToString ();

		Dictionary<string, object> rdef = null;
		// Transfer factories produce no resource of their own, so their units come from the
		// resource they move.
		if (myProductionID == "FromEarth" || myProductionID == "ToEarth")
		{
			rdef = GlobalData.getResourceDef (myConsumeID);

		}
		else
		{
			rdef = GlobalData.getResourceDef (myProductionID);
		}
		if (rdef.ContainsKey ("unit_display"))
		{
			myProductionUnits = (string)rdef ["unit_display"];
		}
		else
		{
			myProductionUnits = string.Empty;
		}
	}

	/// <summary>
	/// Thin wrapper over the status property. Setting it does not save; callers rely on UpdateTime
	/// or an explicit updatePlayerFactory.
	/// </summary>
	public string Status
	{
		get
		{
			return (string)getProp ("status");
		}
		set
		{
			setProp ("status", value);
		}
	}

	/// <summary>
	/// production_progress holds the absolute world time at which the running action ends. With
	/// progress 120 and WorldTime 100 this returns 20. The value goes negative once the time has
	/// passed but before UpdateTime has processed it. dismantling, damaging and all request or
	/// retry statuses fall to default and return 0.
	/// </summary>
	public int DaysRemaining()
	{
		string stat = (string)getProp ("status");

		switch (stat)
		{
			case "building":
			case "producing":
			case "upgrading":
			case "repairing":
				int myWorldTime = GlobalData.WorldTime;
				// Unboxed as int, so production_progress must be stored as a boxed int, as every
				// setProp call in this class does.
				int productionTime = (int)getProp ("production_progress");
				return (productionTime - myWorldTime);
			default:
				return 0;
		}
	}
	/// <summary>
	/// Fraction of myProductiontime already elapsed: with a time of 20 and 5 remaining, (20 - 5) /
	/// 20 = 0.75. The denominator is myProductiontime whatever action is running. When it is 0 the
	/// result is 100, which QuickProgress clamps to a full bar.
	/// </summary>
	public float PercentComplete()
	{
		float pct = 100f;
		if (myProductiontime != 0)
		{
			pct = (float)(myProductiontime - DaysRemaining ()) / (float)myProductiontime;
		}

		return pct;
	}

	/// <summary>
	/// Recomputes shortageResID from current stock without changing status or stock. It applies the
	/// same checks as the action behind each retry status, so the result matches what the next
	/// retry would report.
	/// </summary>
	public void setShortageResource()
	{
		shortageResID = string.Empty;
		switch ((string)getProp ("status"))
		{
			case "retrybuilding":
				float bld_qty = GlobalData.getResourceQty (myMissionID, myBuildReqID);
				// An empty build requirement counts as zero, so the comparison below passes. The
				// field itself is changed, so later refunds also use zero.
				if (myBuildReqID == string.Empty)
				{
					myBuildReqQty = 0.0f;
				}
				// Material is checked before robots, so when both are short the material id is
				// recorded.
				if (bld_qty < myBuildReqQty)
				{
					this.shortageResID = myBuildReqID;
				}
				else
				{
					float bld_rqty = GlobalData.getResourceQty (myMissionID, "Robots");

					if (bld_rqty < myBuildRobotReqQty)
					{
						this.shortageResID = "Robots";
					}
				}

				// The build case goes on into the consumption checks, so a consumption shortage
				// overwrites any build shortage found above. For example, robots short for
				// building but the consumed resource also short ends as myConsumeID.
				float cons_qty = myConsumeQty;
				bld_qty = GlobalData.getResourceQty (myMissionID, myConsumeID);
				// FromEarth takes the moved resource from Earth's stock, which must cover
				// myProductionQty. Earth Credits must then cover myConsumeCredits.
				if (myProductionID == "FromEarth")
				{
					bld_qty = GlobalData.getResourceQty ("Earth", myConsumeID);
					cons_qty = myProductionQty;
					if (bld_qty >= cons_qty)
					{
						float Ecred = GlobalData.getResourceQty ("Earth", "Credits");
						if (Ecred < myConsumeCredits)
						{
							this.shortageResID = "Credits";
						}
					}
					else
					{
						this.shortageResID = myConsumeID;
					}
				}
				else if (myProductionID == "ToEarth")
				{
					cons_qty = myProductionQty;
					if (bld_qty < cons_qty)
					{
						this.shortageResID = myConsumeID;
					}
				}

				else if (bld_qty >= myConsumeQty)
				{
					float robotStock = GlobalData.getResourceQty (myMissionID, "Robots");
					if (robotStock < myConsumeRobQty)
					{
						this.shortageResID = "Robots";
					}
				}
				else
				{
					this.shortageResID = myConsumeID;
				}
				break;
			// The same checks as internal_StartProduction except the exhaustion test, which does
			// not report a shortage.
			case "retryproducing":
				bld_qty = GlobalData.getResourceQty (myMissionID, myConsumeID);
				cons_qty = myConsumeQty;
				if (myProductionID == "FromEarth")
				{
					bld_qty = GlobalData.getResourceQty ("Earth", myConsumeID);
					cons_qty = myProductionQty;
					if (bld_qty >= cons_qty)
					{
						float Ecred = GlobalData.getResourceQty ("Earth", "Credits");
						if (Ecred < myConsumeCredits)
						{
							this.shortageResID = "Credits";
						}
					}
					else
					{
						this.shortageResID = myConsumeID;
					}
				}
				else if (myProductionID == "ToEarth")
				{
					cons_qty = myProductionQty;
					if (bld_qty < cons_qty)
					{
						this.shortageResID = myConsumeID;
					}
				}

				else if (bld_qty >= myConsumeQty)
				{
					float robotStock = GlobalData.getResourceQty (myMissionID, "Robots");
					if (robotStock < myConsumeRobQty)
					{
						this.shortageResID = "Robots";
					}
				}
				else
				{
					this.shortageResID = myConsumeID;
				}
				break;
			// Dismantle debits build_r_release robots up front, so that many must be in stock.
			case "retrydismantling":
				float robotsHeld= GlobalData.getResourceQty (myMissionID, "Robots");
				if (robotsHeld < myBuildRobotReleaseQty)
				{
					this.shortageResID = "Robots";
				}
				break;
			// Upgrade costs come from the target type's definition and are parsed as whole
			// numbers.
			case "retryupgrading":
				Dictionary<string,object> updef = GlobalData.getFactoryDef ((string)myFactoryDef ["upgradeID"]);
				int up_r_qty = int.Parse (updef ["build_req_qty"].ToString ());
				int up_r_r_qty = int.Parse (updef ["build_r_require"].ToString ());
				bld_qty = GlobalData.getResourceQty (myMissionID, updef ["build_req_id"].ToString ());
				if (bld_qty >= up_r_qty)
				{
					robotsHeld = GlobalData.getResourceQty (myMissionID, "Robots");
					if (robotsHeld < up_r_r_qty)
					{
						this.shortageResID = "Robots";
					}
				}
				else
				{
					this.shortageResID = updef ["build_req_id"].ToString ();
				}
				break;
			// Repair and damage record no shortage here, so shortageResID stays empty for these
			// statuses.
			case "retryrepairing":

				break;
			case "retrydamaging":
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Tick entry point from the base class; it discards the result string.
	/// </summary>
	public override string UpdateTime()
	{
		return UpdateTime (false);
	}

	/// <summary>
	/// Timed statuses (producing, building, upgrading, repairing, damaging, dismantling) wait until
	/// WorldTime reaches production_progress. Request and retry statuses re-attempt their action on
	/// every tick. With returnStatus, factory "F7" going from producing to idle returns
	/// "F7_FD_change_FD_producing_FD_idle"; otherwise the result is empty.
	/// </summary>
	public string UpdateTime(bool returnStatus)
	{
		string stat = (string)getProp ("status");

		int myWorldTime = GlobalData.WorldTime;
		int productionTime = (int)getProp ("production_progress");

		switch (stat)
		{
			case "producing":
				if (myWorldTime >= productionTime)
				{
					// The moved amount was taken from the mission when the cycle started; here it
					// is credited to Earth, and a TOEARTH_ counter on the mission grows by the
					// same amount.
					if (myProductionID == "ToEarth")
					{
						GlobalData.DataBaseHandler.updatePlayerResource ("Earth", myConsumeID, myProductionQty);
						GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "TOEARTH_" + myConsumeID, myProductionQty);
					}
					else if (myProductionID == "FromEarth")
					{
						// Earth stock and credits were taken at cycle start; the mission now
						// receives the resource, and a FROMEARTH_ counter records it.
						GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, myConsumeID, myProductionQty);
						GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "FROMEARTH_" + myConsumeID, myProductionQty);
					}
					else
					{
						// Output is scaled by efficiency, so 10 units at 0.8 gives 8. Robots come
						// back unscaled. efficiency must be stored as a boxed float for this cast.
						float prod = myProductionQty * (float)getProp ("efficiency");
						GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, myProductionID, prod);
						GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", myProductionRobQty);
					}
					// auto must be stored as a boxed int. A value of 1 chains straight into the
					// next cycle in the same tick, which may instead end in retryproducing.
					if ((int)getProp ("auto") == 1)
					{
						internal_StartProduction();
					}
					else
					{
						GoIdle ();
					}
				}
				break;
			case "building":
				if (myWorldTime >= productionTime)
				{
					// Only the released robots come back; the build material stays consumed.
					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", myBuildRobotReleaseQty);

					if ((int)getProp ("auto") == 1)
					{
						internal_StartProduction();
					}
					else
					{
						// The status is set directly, and the status-change check below saves the
						// factory.
						setProp ("status", "idle");
					}
				}
				break;
			case "upgrading":
				if (myWorldTime >= productionTime)
				{
					// factory_type is switched before the definition reloads, so the robot release
					// and every cached field below come from the new type.
					setProp ("factory_type", myUpgradeID);
					setFactoryDefinition ();

					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", myBuildRobotReleaseQty);

					if ((int)getProp ("auto") == 1)
					{
						internal_StartProduction();
					}
					else
					{
						GoIdle ();
					}
				}
				break;
			// produce is the request state set by StartProduction; the attempt itself happens here
			// on the tick.
			case "produce":
			case "retryproducing":
				internal_StartProduction();
				break;
			case "idle":
				break;
			case "build":
			case "retrybuilding":
				StartBuilding();
				break;
			case "retryupgrading":
				Upgrade();
				break;
			case "dismantling":
				// When the timer ends, the original build material and required robots are
				// refunded, and the factory becomes a ghost with no finish time.
				if (myWorldTime >= productionTime)
				{
					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, myBuildReqID, myBuildReqQty);
					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", myBuildRobotReqQty);
					setProp ("production_progress", -1);
					setProp ("status", "ghost");
					GlobalData.DataBaseHandler.savePlayerResources ();
					GlobalData.DataBaseHandler.updatePlayerFactory (this);
				}
				break;
			case "retrydismantling":
				Dismantle();
				break;
			case "retryrepairing":
				Repair();
				break;
			case "retrydamaging":
				Damage();
				break;
			case "repairing":
				if (myWorldTime >= productionTime)
				{
					setProp ("factory_type", myRepairID);
					setFactoryDefinition ();

					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", myBuildRobotReleaseQty);


					if ((int)getProp ("auto") == 1)
					{
						internal_StartProduction();
					}
					else
					{
						GoIdle ();
					}
				}
				break;
			case "damaging":
				if (myWorldTime >= productionTime)
				{
					setProp ("factory_type", myDamageID);
					setFactoryDefinition ();

					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", myBuildRobotReleaseQty);


					if ((int)getProp ("auto") == 1)
					{
						internal_StartProduction();
					}
					else
					{
						GoIdle ();
					}
				}
				break;
			default:
				break;

		}

		string updateResult = string.Empty;

		// Only a status change triggers a save, so a timed action still running writes nothing on
		// this tick.
		if (stat != (string)getProp ("status"))
		{
			updateResult = "change_FD_" + stat + "_FD_" + (string)getProp ("status");
			GlobalData.DataBaseHandler.updatePlayerFactory (this);
		}
		else
		{
			updateResult = "same_FD_" + stat;
		}

		if (returnStatus)
		{
			return (string)getProp ("factory_id") + "_FD_" + updateResult;
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Checks material, then robots. On success it debits both and sets the finish time to
	/// WorldTime plus myBuildTime. Otherwise it sets retrybuilding, which UpdateTime re-attempts
	/// each tick. For example, needing 50 of a resource while holding 40 records that resource as
	/// the shortage.
	/// </summary>
	public void StartBuilding()
	{
		shortageResID = string.Empty;

		if (preventProduction)
		{
			return;
		}
	
		float lastres = GlobalData.getResourceQty (myMissionID, myBuildReqID);

		if (myBuildReqID == string.Empty)
		{
			myBuildReqQty = 0.0f;
		}
		if (lastres >= myBuildReqQty)
		{
			lastres = GlobalData.getResourceQty (myMissionID, "Robots");

			if (lastres >= myBuildRobotReqQty)
			{
				setProp ("status", "building");
				// updatePlayerResource takes signed deltas, so a cost of 50 becomes -50 here,
				// while payouts elsewhere pass positive amounts.
				float q = (-1 * myBuildReqQty);
				float qm = (-1 * myBuildRobotReqQty);

				GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, myBuildReqID, q);
				GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", qm);
				int newProgress = (GlobalData.WorldTime + myBuildTime);
				setProp ("production_progress", newProgress);
				// Stock is saved before the factory record, after both deltas are applied.
				GlobalData.DataBaseHandler.savePlayerResources ();
				GlobalData.DataBaseHandler.updatePlayerFactory (this);
			}
			else
			{
				this.shortageResID = "Robots";
				setProp ("status", "retrybuilding");
			}
		}
		else
		{
			this.shortageResID = myBuildReqID;
			setProp ("status", "retrybuilding");
		}

	}
	/// <summary>
	/// Dismantling debits build_r_release robots at the start and runs for myBuildTime. The refund
	/// of the build cost happens when UpdateTime sees the timer expire.
	/// </summary>
	public void Dismantle()
	{
		shortageResID = string.Empty;

		if (preventProduction)
		{
			return;
		}
		// Zeroing here also makes the later dismantle refund add 0 for an empty build resource.
		if (myBuildReqID == string.Empty)
		{
			myBuildReqQty = 0.0f;
		}
		float lastres = GlobalData.getResourceQty (myMissionID, "Robots");
			
		if (lastres >= myBuildRobotReleaseQty)
		{
			setProp ("status", "dismantling");
			float qm = (-1 * myBuildRobotReleaseQty);

			GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", qm);
			int newProgress = (GlobalData.WorldTime + myBuildTime);
			setProp ("production_progress", newProgress);
			GlobalData.DataBaseHandler.savePlayerResources ();
			GlobalData.DataBaseHandler.updatePlayerFactory (this);
		}
		else
		{
			this.shortageResID = "Robots";
			setProp ("status", "retrydismantling");
		}
	}

	/// <summary>
	/// Refunds the full build cost at once, with no timer and no robot check, and marks the factory
	/// ghost whatever its current status.
	/// </summary>
	public void Unbuild()
	{
		if (preventProduction)
		{
			return;
		}
		if (myBuildReqID == string.Empty)
		{
			myBuildReqQty = 0.0f;
		}

		GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, myBuildReqID, myBuildReqQty);
		GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", myBuildRobotReqQty);
		setProp ("production_progress", -1);
		setProp ("status", "ghost");
		GlobalData.DataBaseHandler.savePlayerResources ();
		GlobalData.DataBaseHandler.updatePlayerFactory (this);
	}

	/// <summary>
	/// Only records the request; the real start is made by internal_StartProduction on the next
	/// UpdateTime tick.
	/// </summary>
	public void StartProduction()
	{
		setProp ("status", "produce");
	}

	/// <summary>
	/// Chooses one of three paths from myProductionID. Each success sets producing, debits inputs
	/// and robots, and sets the finish time to WorldTime plus myProductiontime. Each failure sets
	/// retryproducing and records the missing id.
	/// </summary>
	void internal_StartProduction()
	{
	
		float cons_qty = myConsumeQty;

		if (myConsumeID == string.Empty)
		{
			cons_qty = 0.0f;
		}



		float lastres = GlobalData.getResourceQty (myMissionID, myConsumeID);
		this.shortageResID = string.Empty;

		// Earth supplies myProductionQty of myConsumeID and pays myConsumeCredits. The robots come
		// from the mission.
		if (myProductionID == "FromEarth")
		{
			lastres = GlobalData.getResourceQty ("Earth", myConsumeID);
			cons_qty = myProductionQty;

			if (lastres >= cons_qty)
			{
				float Ecred = GlobalData.getResourceQty ("Earth", "Credits");
				if (Ecred >= myConsumeCredits)
				{
					setProp ("status", "producing");

					float creditChange = (-1 * myConsumeCredits);
					float consumeChange = (-1 * cons_qty);
					float robotChange = -1 * myConsumeRobQty;
					GlobalData.DataBaseHandler.updatePlayerResource ("Earth", myConsumeID, consumeChange);
					GlobalData.DataBaseHandler.updatePlayerResource ("Earth", "Credits", creditChange);
					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", robotChange);
					int newProgress = (GlobalData.WorldTime + myProductiontime);
					setProp ("production_progress", newProgress);
					GlobalData.DataBaseHandler.savePlayerResources ();
					GlobalData.DataBaseHandler.updatePlayerFactory (this);
				}
				else
				{

					this.shortageResID = "Credits";
					setProp ("status", "retryproducing");
				}
			}
			else
			{
				this.shortageResID = myConsumeID;
				setProp ("status", "retryproducing");
			}
		}
		else if (myProductionID == "ToEarth")
		{
			cons_qty = myProductionQty;
			if (lastres >= cons_qty)
			{
				setProp ("status", "producing");

				float q = (-1 * cons_qty);
				float qm = -1 * myConsumeRobQty;
				GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, myConsumeID, q);
				GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", qm);
				int newProgress = (GlobalData.WorldTime + myProductiontime);
				setProp ("production_progress", newProgress);
				// Like the other branches, this one saves the factory here, since a cycle that
				// restarts in the same tick leaves the status unchanged for UpdateTime.
				GlobalData.DataBaseHandler.savePlayerResources ();
				GlobalData.DataBaseHandler.updatePlayerFactory (this);
			}
			else
			{
				this.shortageResID = myConsumeID;
				setProp ("status", "retryproducing");
			}
		}

		else if (lastres >= myConsumeQty)
		{
			float robotStock = GlobalData.getResourceQty (myMissionID, "Robots");
			if (robotStock >= myConsumeRobQty)
			{
				// Exhaustion is only tested once inputs are confirmed. An exhausted resource
				// raises an event and leaves the factory idle without debiting anything.
				bool exhaust = GlobalData.resourceExhausted (myMissionID, myProductionID);
				if (exhaust)
				{			
					Dictionary<string, object> e_data = new Dictionary<string, object> ();
					e_data.Add ("w_time", GlobalData.WorldTime);
					e_data.Add ("type", "evt");
					e_data.Add ("name", "exhausted");
					e_data.Add ("missionid", myMissionID);
					e_data.Add ("resourceid", myProductionID);
					MissionData mission = GlobalData.getMissionData (myMissionID);
					string evntMsg = "Mission:" + mission.getProp ("name") + " Exhausted " + myProductionID; 
					GlobalData.addEvent ("REX", e_data, true, evntMsg);

					setProp ("status", "exhausted");
					setProp ("status", "idle");
				}
				else
				{
					setProp ("status", "producing");
					float q = (-1 * myConsumeQty);
					float qm = -1 * myConsumeRobQty;
					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, myConsumeID, q);
					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", qm);
					int newProgress = (GlobalData.WorldTime + myProductiontime);
					setProp ("production_progress", newProgress);
					GlobalData.DataBaseHandler.savePlayerResources ();
					GlobalData.DataBaseHandler.updatePlayerFactory (this);
				}
			}
			else
			{
				this.shortageResID = "Robots";
				setProp ("status", "retryproducing");
			}
		}
		else
		{
			this.shortageResID = myConsumeID;
			setProp ("status", "retryproducing");
		}
	}

	/// <summary>
	/// True only when an upgrade id is set and its definition has a name.
	/// </summary>
	public bool UpgradeExists()
	{
		if (myUpgradeID != string.Empty)
		{
			Dictionary<string,object> updef = GlobalData.getFactoryDef (myUpgradeID);
			if (updef.ContainsKey ("name"))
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

	/// <summary>
	/// Returns "okay", "noupgrade" or a readable reason; getReport tests for the "okay" prefix.
	/// Checks run in order: unbuilt flag, running upgrade or build, material, robots, then
	/// research. Stock here is read from GlobalData.selectedPlayerMission's mission_id rather than
	/// myMissionID.
	/// </summary>
	public string CanUpgrade()
	{
		string canres = string.Empty;
		if (UpgradeExists () == false)
		{
			canres = "noupgrade";
		}
		else
		{
			// UNBUILT is compared as text, so both a stored 1 and "1" block the upgrade.
			if (getProp ("UNBUILT").ToString () == "1")
			{
				return "Need to build first.";
			}
			string stat = (string)getProp ("status");
			if (stat == "upgrading" || stat == "retryupgrading")
			{
				return "Upgrade in progress.";
			}
			if (stat == "building")
			{
				return "Building in progress.";
			}
			Dictionary<string,object> updef = GlobalData.getFactoryDef (myUpgradeID);

			int up_r_qty = int.Parse (updef ["build_req_qty"].ToString ());
			int up_r_r_qty = int.Parse (updef ["build_r_require"].ToString ());

			float lastres = GlobalData.getResourceQty ((string)GlobalData.selectedPlayerMission.getProp ("mission_id"), updef ["build_req_id"].ToString ());

			// An upgrade with no build resource needs zero of it.
			if (updef ["build_req_id"].ToString () == string.Empty)
			{
				up_r_qty = 0;
			}

			if (lastres >= up_r_qty)
			{
				float robotStock = GlobalData.getResourceQty ((string)GlobalData.selectedPlayerMission.getProp ("mission_id"), "Robots");
				if (robotStock >= up_r_r_qty)
				{

					string tr = (string)updef ["tech_req"];
					if (tr != string.Empty)
					{
						string tech_resid = tr;
						// Research ids are normalised to a TECH prefix: "Fusion" becomes
						// "TECH_Fusion", while anything already starting with TECH is kept. Any
						// positive Earth stock of that id counts as researched.
						if (!tech_resid.StartsWith ("TECH"))
						{
							tech_resid = "TECH_" + tech_resid;
						}
						float techqty = GlobalData.getResourceQty ("Earth", tech_resid);
						if (techqty > 0)
						{
							canres = "okay";
						}
						else
						{
							canres = "Need to research: " + GlobalData.getTechDefName (tr);

						}
					}
					else
					{
						canres = "okay";
					}
				}
				else
				{
					// Holding 3 robots against a need of 5 gives "Need 2 robots".
					float rneed = up_r_r_qty - robotStock;
					canres = "Need " + rneed + " robots";
				}
			}
			else
			{
				// The message combines the missing amount with the resource's units and name, for
				// example "Need 20 tons of Steel".
				float qneed = up_r_qty - lastres;
				Dictionary<string, object> res_info = GlobalData.getResourceDef (updef ["build_req_id"].ToString ());
				canres = "Need " + qneed + " " + res_info ["unit_display"] + " of " + res_info ["name"];
			}
		}
		return canres;
	}
	/// <summary>
	/// Returns the upgrade definition when this mission's stock covers its material and robots,
	/// otherwise null. Unlike CanUpgrade it checks neither research nor status.
	/// </summary>
	public Dictionary<string, object> UpgradeAvailable()
	{
		if (myUpgradeID != string.Empty)
		{
			Dictionary<string,object> updef = GlobalData.getFactoryDef (myUpgradeID);
			int up_r_qty = int.Parse (updef ["build_req_qty"].ToString ());
			int up_r_r_qty = int.Parse (updef ["build_r_require"].ToString ());


			float lastres = GlobalData.getResourceQty (myMissionID, updef ["build_req_id"].ToString ());

			if (updef ["build_req_id"].ToString () == string.Empty)
			{
				up_r_qty = 0;
			}

			if (lastres >= up_r_qty)
			{

				float robotStock = GlobalData.getResourceQty (myMissionID, "Robots");
				if (robotStock >= up_r_r_qty)
				{
				
					return updef;
				}
			}
			return null;
		}
		return null;
	}

	public Dictionary<string, object> GetProduction()
	{
		return null;
	}

	/// <summary>
	/// Mirrors StartBuilding but takes its costs and duration from the target definition. Success
	/// sets upgrading until WorldTime plus build_time; a shortage sets retryupgrading. With no
	/// upgrade id the status is left unchanged.
	/// </summary>
	public void Upgrade()
	{
		shortageResID = string.Empty;

		if ((string)myFactoryDef ["upgradeID"] != string.Empty)
		{
			Dictionary<string,object> updef = GlobalData.getFactoryDef ((string)myFactoryDef ["upgradeID"]);
			int up_r_qty = int.Parse (updef ["build_req_qty"].ToString ());
			int up_r_r_qty = int.Parse (updef ["build_r_require"].ToString ());
			float lastres = GlobalData.getResourceQty (myMissionID, updef ["build_req_id"].ToString ());
			if (lastres >= up_r_qty)
			{

				float robotStock = GlobalData.getResourceQty (myMissionID, "Robots");
				if (robotStock >= up_r_r_qty)
				{
					setProp ("status", "upgrading");

					float q = ((-1 * up_r_qty));
					float qm = ((-1 * up_r_r_qty));
					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, updef ["build_req_id"].ToString (), q);

					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", qm);

					int newProgress = (GlobalData.WorldTime + int.Parse (updef ["build_time"].ToString ()));
					setProp ("production_progress", newProgress);
					GlobalData.DataBaseHandler.savePlayerResources ();
					GlobalData.DataBaseHandler.updatePlayerFactory (this);
				}
				else
				{
					this.shortageResID = "Robots";
					setProp ("status", "retryupgrading");
				}
			}
			else
			{
				this.shortageResID = updef ["build_req_id"].ToString ();
				setProp ("status", "retryupgrading");
			}
		}
	}


	/// <summary>
	/// Cancels only a running upgrade and refunds its full material and robot cost. factory_type is
	/// unchanged because the switch happens only when the timer completes.
	/// </summary>
	public void unUpgrade()
	{


		if ((string)getProp ("status") != "upgrading")
		{
			return;
		}

		if ((string)myFactoryDef ["upgradeID"] != string.Empty)
		{
			Dictionary<string,object> updef = GlobalData.getFactoryDef ((string)myFactoryDef ["upgradeID"]);
			int up_r_qty = int.Parse (updef ["build_req_qty"].ToString ());
			int up_r_r_qty = int.Parse (updef ["build_r_require"].ToString ());
			setProp ("status", "idle");

			float q = ((up_r_qty));
			float qm = ((up_r_r_qty));
			GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, updef ["build_req_id"].ToString (), q);

			GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", qm);
			setProp ("production_progress", -1);
			GlobalData.DataBaseHandler.savePlayerResources ();
			GlobalData.DataBaseHandler.updatePlayerFactory (this);
		}
	}

	/// <summary>
	/// Same test as UpgradeAvailable, applied to the repair target.
	/// </summary>
	public Dictionary<string, object> RepairAvailable()
	{
		if (myRepairID != string.Empty)
		{
			Dictionary<string,object> repdef = GlobalData.getFactoryDef (myRepairID);
			int up_r_qty = int.Parse (repdef ["build_req_qty"].ToString ());
			int up_r_r_qty = int.Parse (repdef ["build_r_require"].ToString ());


			float lastres = GlobalData.getResourceQty (myMissionID, repdef ["build_req_id"].ToString ());

			if (repdef ["build_req_id"].ToString () == string.Empty)
			{
				up_r_qty = 0;
			}

			if (lastres >= up_r_qty)
			{
				float robotStock = GlobalData.getResourceQty (myMissionID, "Robots");
				if (robotStock >= up_r_r_qty)
				{
					return repdef;
				}
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Same flow as Upgrade, using the repair target and the repairing and retryrepairing statuses.
	/// </summary>
	public void Repair()
	{
		shortageResID = string.Empty;

		if ((string)myFactoryDef ["repairID"] != string.Empty)
		{
			Dictionary<string,object> repdef = GlobalData.getFactoryDef ((string)myFactoryDef ["repairID"]);
			int up_r_qty = int.Parse (repdef ["build_req_qty"].ToString ());
			int up_r_r_qty = int.Parse (repdef ["build_r_require"].ToString ());
			float lastres = GlobalData.getResourceQty (myMissionID, repdef ["build_req_id"].ToString ());
			if (lastres >= up_r_qty)
			{
				float robotStock = GlobalData.getResourceQty (myMissionID, "Robots");
				if (robotStock >= up_r_r_qty)
				{
					setProp ("status", "repairing");

					float q = ((-1 * up_r_qty));
					float qm = ((-1 * up_r_r_qty));
					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, repdef ["build_req_id"].ToString (), q);

					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", qm);

					int newProgress = (GlobalData.WorldTime + int.Parse (repdef ["build_time"].ToString ()));
					setProp ("production_progress", newProgress);
					GlobalData.DataBaseHandler.savePlayerResources ();
					GlobalData.DataBaseHandler.updatePlayerFactory (this);
				}
				else
				{
					this.shortageResID = "Robots";
					setProp ("status", "retryrepairing");
				}
			}
			else
			{
				this.shortageResID = repdef ["build_req_id"].ToString ();
				setProp ("status", "retryrepairing");
			}
		}
	}

	/// <summary>
	/// Same test as UpgradeAvailable, applied to the damage target.
	/// </summary>
	public Dictionary<string, object> DamageAvailable()
	{
		if (myDamageID != string.Empty)
		{
			Dictionary<string,object> dmgdef = GlobalData.getFactoryDef (myDamageID);
			int up_r_qty = int.Parse (dmgdef ["build_req_qty"].ToString ());
			int up_r_r_qty = int.Parse (dmgdef ["build_r_require"].ToString ());


			float lastres = GlobalData.getResourceQty (myMissionID, dmgdef ["build_req_id"].ToString ());

			if (dmgdef ["build_req_id"].ToString () == string.Empty)
			{
				up_r_qty = 0;
			}

			if (lastres >= up_r_qty)
			{
				float robotStock = GlobalData.getResourceQty (myMissionID, "Robots");
				if (robotStock >= up_r_r_qty)
				{
					return dmgdef;
				}
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Same flow as Upgrade, using the damage target and the damaging and retrydamaging statuses.
	/// </summary>
	public void Damage()
	{
		shortageResID = string.Empty;

		if ((string)myFactoryDef ["damageID"] != string.Empty)
		{
			Dictionary<string,object> dmgdef = GlobalData.getFactoryDef ((string)myFactoryDef ["damageID"]);
			int up_r_qty = int.Parse (dmgdef ["build_req_qty"].ToString ());
			int up_r_r_qty = int.Parse (dmgdef ["build_r_require"].ToString ());
			float lastres = GlobalData.getResourceQty (myMissionID, dmgdef ["build_req_id"].ToString ());
			if (lastres >= up_r_qty)
			{
				float robotStock = GlobalData.getResourceQty (myMissionID, "Robots");
				if (robotStock >= up_r_r_qty)
				{
					setProp ("status", "damaging");

					float q = ((-1 * up_r_qty));
					float qm = ((-1 * up_r_r_qty));
					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, dmgdef ["build_req_id"].ToString (), q);

					GlobalData.DataBaseHandler.updatePlayerResource (myMissionID, "Robots", qm);

					int newProgress = (GlobalData.WorldTime + int.Parse (dmgdef ["build_time"].ToString ()));
					setProp ("production_progress", newProgress);
					GlobalData.DataBaseHandler.savePlayerResources ();
					GlobalData.DataBaseHandler.updatePlayerFactory (this);
				}
				else
				{
					this.shortageResID = "Robots";
					setProp ("status", "retrydamaging");
				}
			}
			else
			{
				this.shortageResID = dmgdef ["build_req_id"].ToString ();
				setProp ("status", "retrydamaging");
			}
		}
	}
	/// <summary>
	/// Saves only when the status actually changes, so calling it on an idle factory writes
	/// nothing.
	/// </summary>
	public void GoIdle()
	{

		string oldStatus = (string)getProp ("status");
		setProp ("status", "idle");
		if (oldStatus != "idle")
		{
			GlobalData.DataBaseHandler.updatePlayerFactory (this);
		}
	}

	/// <summary>
	/// Forces a cycle that ended one unit ago, so the UpdateTime call finishes it at once: at
	/// WorldTime 50 the progress is 49 and 50 &gt;= 49. The output is credited, and then the
	/// mission's goals are rechecked.
	/// </summary>
	public void TutorialComplete()
	{
		setProp ("status", "producing");
		setProp ("production_progress", (GlobalData.WorldTime - 1));
		UpdateTime ();

		MissionData mission = GlobalData.getMissionData (myMissionID);
		mission.CheckGoals ();
	}

	/// <summary>
	/// True for the request, timed and retry build statuses.
	/// </summary>
	public bool isBuilding()
	{
		bool bldResult = false;

		switch ((string)getProp ("status"))
		{
			case "build":
			case "building":
			case "retrybuilding":
				bldResult = true;
				break;

		}

		return bldResult;
	}

	/// <summary>
	/// Fills a fixed 50-slot array whose indexes are positional slots for the display, and leaves
	/// unused slots null. Slot 1 holds the large icon, 4 the title, 6 the status text, 7 the
	/// primary action as "LABEL|Command|argument", and 29 the dismantle action. Tutorial factories
	/// take an early return.
	/// </summary>
	public string[] getReport()
	{
		string[] res = new string[50];
		string fid = (string)getProp ("factory_id");
		string fType = (string)getProp ("factory_type");

		string mission_id = myMissionID;

		Dictionary<string, object> fdef = GlobalData.getFactoryDef (fType);
		if (fdef == null || !fdef.ContainsKey ("icon"))
		{
      string[] tmpstrs = new string[5];
      tmpstrs[0] = "Trouble with factory def. Using this thisfactorytype[";
      
      tmpstrs[1] = fType;
      
      tmpstrs[2] = "] thisfactoryid[";
      
      tmpstrs[3] = fid;
      
      tmpstrs[4] = "]";
      Debug.Log (tmpstrs [0] + tmpstrs [1] + tmpstrs [2] + tmpstrs [3] + tmpstrs [4]);
		}

		string icon = fdef ["icon"].ToString ();
		// An empty icon falls back to "Special", giving "L_Special".
		if (icon == string.Empty)
		{
			icon = "Special";
		}

		res [1] = "L_" + icon;
		res [9] = string.Empty;

		res [2] = string.Empty;
		res [3] = string.Empty;

		string title = fdef ["name"].ToString ().ToUpper ();
		string descript = fdef ["description"].ToString ();

		res [4] = title;

		res [0] = "FactoryBKGBlank";

		// The title is already upper case, so any casing of "tutorial" in the name selects the
		// tutorial layout, which returns before the production slots are filled.
		if (title.IndexOf ("TUTORIAL") > -1)
		{
			res [0] = "TutorialBKGBlank";

			res [6] = "ACTIVATE SIMULATION";
			res [5] = string.Empty;
			res [35] = descript;

			res [32] = fdef ["location_req"].ToString ();

			res [34] = "L_Tutorial";


			if (Status == "unbuilt")
			{
				string cResult = GlobalData.CanBuildFactory (fType, (string)GlobalData.selectedPlayerMission.getProp ("mission_id"));

				if (cResult == "ok")
				{
					res [7] = "SIMULATE|BuildFactory|" + fType;
				}
				else
				{
					res [7] = string.Empty;
				}
			}
			else
			{
				res [7] = "SIMULATE|BuildFactory|" + fType;
			}

			return res;
		}


		// The title has been uppercased, so the description is hidden only when it matches that
		// uppercase text exactly.
		if (title != descript)
		{
			res [33] = descript;
		}
		else
		{
			res [33] = string.Empty;
		}
		res [9] = "PRODUCTION";

		// Transfer factories always show READY, whatever their status.
		if ((string)fdef ["production_type"] == "FromEarth" || (string)fdef ["production_type"] == "ToEarth")
		{
			res [6] = "READY";
		}
		else if (Status == "unbuilt")
		{
			res [6] = "READY TO BUILD";
		}
		else
		{
			res [6] = Status.ToUpper ();
		}

		// The cast truncates, so 0.8 shows "80%" and 0.999 shows "99%".
		int efficiencyVal = (int)(((float)getProp ("efficiency")) * 100); 
		res [12] = efficiencyVal.ToString () + "%";
		res [13] = string.Empty;
		Dictionary<string, object> rdef;

		string pluralDisplay;
		float curQty;

		if (myConsumeID != string.Empty)
		{
			rdef = GlobalData.getResourceDef (myConsumeID);

			pluralDisplay = rdef ["unit_display"].ToString (); 
			curQty = GlobalData.getResourceQty (mission_id, myConsumeID) - myConsumeQty;

			if (Status == "unbuilt")
			{
				curQty = 1f;
			}

			res [10] = "S_" + rdef ["icon"].ToString ();
			if (curQty >= 0.0f)
			{
				res [13] += rdef ["name"] + " " + myConsumeQty + " " + pluralDisplay + "\n";
			}
			else
			{
				res [13] += rdef ["name"] + " " + myConsumeQty.ToString () + " " + pluralDisplay + "\n";
			}
		}
		else
		{
			res [10] = "S_Solar";
			res [13] = "Consumes Nothing" + "\n";
		}

		// The robot line is added only when the amount does not format as "0".
		if (myConsumeRobQty.ToString () != string.Empty && myConsumeRobQty.ToString () != "0")
		{
			res [13] += "Use " + myConsumeRobQty.ToString () + " Robots";
		}

	
		if (myProductionID == "FromEarth" || myProductionID == "ToEarth")
		{
			rdef = GlobalData.getResourceDef (myConsumeID);
		}
		else
		{
			rdef = GlobalData.getResourceDef (myProductionID);
		}
		pluralDisplay = rdef ["unit_display"].ToString ();


		res [11] = "S_" + rdef ["icon"];

		// Truncated to a whole number: 10 units at 0.85 shows 8.
		int prdQty = (int)(myProductionQty * (float)getProp ("efficiency"));
		res [14] = rdef ["name"] + "\n" + prdQty + " " + myProductionUnits;

		if (myProductionRobQty.ToString () != string.Empty && myProductionRobQty.ToString () != "0")
		{
			res [14] += "Release " + myProductionRobQty.ToString () + " Robots";
		}
		res [15] = myProductiontime.ToString () + " days";

		float pctComp = PercentComplete ();

		res [7] = string.Empty;
		res [8] = string.Empty;

		res [29] = string.Empty;

		// Chooses the action buttons by status. retrydismantling is tested before the general
		// retry prefix, so it gets no buttons while other retry states get STOP and DISMANTLE.
		if (Status == "idle")
		{
			res [7] = "ACTIVATE|StartProductionID|" + fid;

			res [29] = "DISMANTLE|DismantleID|" + fid;
		}
		else if (Status == "dismantling")
		{
			res [7] = string.Empty;
			res [29] = string.Empty;
			res [15] += "\n" + QuickProgress (pctComp);


		}
		else if (Status.StartsWith ("retrydismantling"))
		{
			res [7] = string.Empty;
			res [29] = string.Empty;
		}
		else if (Status.StartsWith ("retry"))
		{
			res [7] = "STOP|StopProductionID|" + fid;
			res [29] = "DISMANTLE|DismantleID|" + fid;
		}
		else if (Status == "producing" || Status == "produce")
		{
			res [7] = "STOP|StopProductionID|" + fid;
			res [29] = "DISMANTLE|DismantleID|" + fid;
			res [15] += "\n" + QuickProgress (pctComp);
		}
		else if (Status == "unbuilt")
		{
			// Unbuilt factories get a build-cost layout in slots 36 to 42, with red markup on
			// costs the mission cannot yet cover.
			res [37] = "ProductionPlus";
			res [38] = "ProductionArrow";
			res [39] = "ProductionArrow";
			res [41] = icon;
			res [42] = string.Empty + myBuildTime + " days";
			string cResult = GlobalData.CanBuildFactory (fType, (string)GlobalData.selectedPlayerMission.getProp ("mission_id"));

			if (myBuildReqID != string.Empty)
			{
				rdef = GlobalData.getResourceDef (myBuildReqID);

				pluralDisplay = rdef ["unit_display"].ToString (); 
				curQty = GlobalData.getResourceQty (mission_id, myBuildReqID);

				if (curQty >= myBuildReqQty)
				{
					res [3] = rdef ["name"] + "\n" + myBuildReqQty + " " + pluralDisplay + ""; 
				}
				else
				{
					res [3] = "<color=#ff0000ff>" + rdef ["name"] + "\n" + myBuildReqQty + " " + pluralDisplay + "</color>"; 
				}


				Dictionary<string, object> reqres = GlobalData.getResourceDef (myBuildReqID);
				res [20] = "S_" + (string)reqres ["icon"];
			}
			else
			{
				res [20] = string.Empty;
				res [37] = string.Empty;
				res [3] = string.Empty;
			}

			if (myBuildRobotReqQty > 0)
			{
				float robotStock = GlobalData.getResourceQty (mission_id, "Robots");
				res [36] = "S_Robots";
				
				res [40] = string.Empty + myBuildRobotReqQty + " " + "Bots";

				// When robots cover the requirement, the net gain after building is shown.
				// Otherwise the net loss is shown: require 5 and release 3 gives "-2 Bots".
				if (robotStock >= myBuildRobotReqQty)
				{
					res [30] = "S_Robots";
					res [2] = "+" + myBuildRobotReleaseQty + " " + "Bots";
				}
				else if (robotStock != myBuildRobotReqQty)
				{
					res [30] = "S_Robots";
					res [2] = "<color=#ff0000ff>-" + (myBuildRobotReqQty - myBuildRobotReleaseQty) + " " + "Bots</color>";
				}
			}

			if (cResult == "ok")
			{
				res [7] = "BUILD|BuildFactory|" + fType;
				res [8] = string.Empty;
			}
		}
		else if (Status == "building")
		{
			res [7] = "STOP|StopBuildingID|" + fid;
			res [15] += "\n" + QuickProgress (pctComp);
		}



		// The upgrade panel uses slots 16 to 28, and slot 18 carries the UPGRADE action when
		// CanUpgrade allows it.
		if (UpgradeExists ())
		{

			string canStat = CanUpgrade ();

			if (canStat.StartsWith ("okay"))
			{

				res [27] = "CONSTRUCTION COST";
				res [28] = "PRODUCTION";
				Dictionary<string,object> updef = UpgradeAvailable ();
				res [18] = "UPGRADE|UpgradeFactoryID|" + (string)getProp ("factory_id");
				Dictionary<string, object> upgradeResDef = GlobalData.getResourceDef (updef ["build_req_id"].ToString ());

				if (updef.ContainsKey ("name"))
				{
					res [17] = (string)updef ["name"];
				}
				if (upgradeResDef != null)
				{
					if (updef ["build_req_id"].ToString () != string.Empty)
					{
						float upgradeResStock = GlobalData.getResourceQty (mission_id, updef ["build_req_id"].ToString ());
						float upgradeResQty = float.Parse (updef ["build_req_qty"].ToString ());

						if (upgradeResStock >= upgradeResQty)
						{
							res [16] = upgradeResDef ["name"].ToString () + " " + upgradeResQty + " " + upgradeResDef ["unit_display"].ToString ();
						}
						else
						{
							res [16] = "<color=#ff0000ff>" + upgradeResQty + " " + upgradeResDef ["unit_display"].ToString () + " of " + upgradeResDef ["name"].ToString () + "</color>";
						}

					}
					res [21] = "S_" + (string)upgradeResDef ["icon"];
				}
				else
				{
					res [21] = string.Empty;
				}


				res [19] = "L_" + updef ["icon"].ToString ();
				res [24] = updef ["build_r_require"] + " Robots in\n" + updef ["build_r_release"] + " Robots out";
				res [31] = "S_Robots";


				upgradeResDef = GlobalData.getResourceDef (updef ["consumes"].ToString ());

				if (upgradeResDef != null)
				{
					res [25] = "Consumes:\n" + upgradeResDef ["name"].ToString () + " " + updef ["consume_quantity"] + " " + upgradeResDef ["unit_display"].ToString ();
					res [22] = "S_" + (string)upgradeResDef ["icon"];
				}
				else
				{
					res [22] = "S_Solar";
					res [25] = "Consumes: Nothing\n";
				}

				if (float.Parse (updef ["consume_rquantity"].ToString ()) > 0)
				{
					res [25] += "Uses " + updef ["consume_rquantity"] + " Robots";
				}

				upgradeResDef = GlobalData.getResourceDef (updef ["production_type"].ToString ());

				if (upgradeResDef != null)
				{
					res [23] = "S_" + (string)upgradeResDef ["icon"];
					res [26] = "Produces: " + upgradeResDef ["name"].ToString () + " " + updef ["production_quantity"] + " " + upgradeResDef ["unit_display"].ToString () + " in " + updef ["production_time"] + "days";
				}
				else
				{
					res [26] = "Produces: Nothing\n";
				}

				if (float.Parse (updef ["production_rquantity"].ToString ()) > 0)
				{
					res [26] += "Returns " + updef ["production_rquantity"] + " Robots";
				}
			}
			else
			{
				res [17] = "Can't upgrade." + "  " + canStat;
			}

		}
		else
		{
			res [17] = "Factory has no additional upgrades.";
		}
		// The repair panel runs after the upgrade panel and overwrites slots 16 to 19, so an
		// affordable repair replaces the upgrade text and action.
		Dictionary<string,object> repdef = RepairAvailable ();

		if (repdef != null)
		{


			res [18] = "REPAIR|RepairFactoryID|" + (string)getProp ("factory_id");

			res [16] = string.Empty;
			Dictionary<string, object> repairResDef = GlobalData.getResourceDef (repdef ["build_req_id"].ToString ());


			if (repairResDef != null && repdef.ContainsKey ("name"))
			{
				res [17] = "Repair to " + repdef ["name"];
				res [16] += repairResDef ["name"].ToString () + ":" + repdef ["build_req_qty"] + " " + repairResDef ["unit_display"].ToString () + "\n";

				res [19] = repairResDef ["icon"].ToString ();
			}

			res [16] += "Repair requires " + repdef ["build_r_require"] + " Robots";

		}


		return res;
	}

	/// <summary>
	/// Draws a 20-character bar: floor(20 × fraction) green characters followed by red ones. A
	/// fraction of 0.35 gives 7 green and 13 red. Values above 1, including the 100 from
	/// PercentComplete, give a full bar, and negative values are clamped to an empty one.
	/// </summary>
	string QuickProgress(float percentraw)
	{
		float percentage = Mathf.Min (1.0f, percentraw);
		int pct =  (int)Mathf.Floor (progressString.Length * percentage);
		if (pct > progressString.Length)
		{
			pct = progressString.Length;
		}
		if (pct < 0)
		{
			pct = 0;
		}
		return "<color=#88ff88ff>" + 
			progressString.Substring (0, pct) + 
			"</color><color=#ff0000ff>" +
			progressString.Substring (0, progressString.Length - pct) +
			"</color>";

	}

	/// <summary>
	/// Only acts when GlobalData.doLogging is set. It builds one pipe-separated line of world time,
	/// mission name, factory name and current status, followed by the arguments in order, and
	/// passes it to GlobalData.logFactory.
	/// </summary>
	void logdata(string inAction, string buildres, string buildqty, string buildrob, string consumeres, string consumeqty, string consumerob, string produceres, string produceqty, string producerob,string shortres, string shortqty)
	{

		if (GlobalData.doLogging)
		{
			string logstring = string.Empty;
			//wtime
			logstring += GlobalData.WorldTime.ToString ();

			//misname
			MissionData mission = GlobalData.getMissionData (myMissionID);
			logstring = logstring + "|" + mission.getProp ("name");

			//name
			logstring = logstring + "|" + myName;
			//status
			logstring = logstring + "|" + (string)getProp ("status");
			//inaction - BUILD, PRODUCE, UPGRADE, p_START, p_STOP, p_d_FINISH,p_d_shortage, DISMANTLE
			logstring = logstring + "|" + inAction;
			//build res type,
			logstring = logstring + "|" + buildres;
			//build res qty,
			logstring = logstring + "|" + buildqty;
			//build robot qty,
			logstring = logstring + "|" + buildrob;
			//consume res type,
			logstring = logstring + "|" + consumeres;
			//consume res qty,
			logstring = logstring + "|" + consumeqty;
			//consume robot qty,
			logstring = logstring + "|" + consumerob;
			//produce res type,
			logstring = logstring + "|" + produceres;
			//produce res qty,
			logstring = logstring + "|" + produceqty;
			//produce robot qty,
			logstring = logstring + "|" + producerob;
			//shortage res_type
			logstring = logstring + "|" + shortres;

			logstring = logstring + "|" + shortqty;

			GlobalData.logFactory (logstring);
		}
	}
}
