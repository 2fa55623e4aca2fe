/*
 * Passes time updates and info refreshes to each mission in GlobalData.PlayerMissions, doing
 * nothing while that list is null. SystemTime reads and writes GlobalData.WorldTime directly.
 */
using UnityEngine;

public class StarSystem
{
	public string Status = "";

	public static int SystemTime
	{
		get
		{
			return GlobalData.WorldTime;
		}
		set
		{
			GlobalData.WorldTime = value;
		}
	}
	
	public void UpdateTime()
	{
		if(GlobalData.PlayerMissions != null)
		foreach (MissionData dMission in GlobalData.PlayerMissions)
		{
			dMission.UpdateTime();
		}
	}
	
	public void RefreshInfo()
	{
		if(GlobalData.PlayerMissions != null)
		foreach (MissionData dMission in GlobalData.PlayerMissions)
		{
			dMission.RefreshInfo();
		}
	}
}
