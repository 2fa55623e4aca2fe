/*
 * Loading screen shown while the Planetary and MissionSelection levels stream in. Update switches
 * to MissionSelection once Planetary can be loaded. OnGUI draws a skyline that sinks as the
 * combined progress rises, a four-frame rocket that moves toward the top-left, and a percentage
 * for each level.
 */
using UnityEngine;

public class LoaderSegment : MonoBehaviour {

	public GUISkin mySkin;
	public Texture skyline;
	public Texture[] rocket;
	
	
	private float scale = 1;

	private float curpercent;
	private int animStep;
	
	private Rect scaleRect;
	
	void Start(){
	
	}
	
	void Update() {
		
			if(Application.CanStreamedLevelBeLoaded("Planetary") && !Application.isLoadingLevel){
				Application.LoadLevel("MissionSelection"); 
			}
			// Integer arithmetic, so a screen width of 1000 gives 500.
			scale = (512*Screen.width/1024);
			
			animStep += 1;
			if(animStep > 3){
				animStep = 0;	
			}
	}

	void OnGUI(){
		
		GUI.skin = mySkin;
		
		float percent;
			percent = Application.GetStreamProgressForLevel("Planetary") * Application.GetStreamProgressForLevel("MissionSelection");
		
		// The smoothed value moves 10% of the way toward the target on each call: going from 0
		// toward 1 it reads 0.1, then 0.19.
		curpercent = Mathf.Lerp(percent, curpercent, 0.9f);
		if(curpercent > 1){
			curpercent = 1;
		}
		
		scaleRect = new Rect(0,Screen.height - (scale*(1-(curpercent*0.5f))),Screen.width,scale);
		GUI.DrawTexture(scaleRect, skyline);
	    
		GUI.DrawTexture(new Rect(0.5f+0.5f*(1-curpercent)*Screen.height,
		                         0.5f+0.5f*(1-curpercent)*Screen.height,
		                         256,
		                         256), rocket[animStep]);
		
		
		
		
		GUI.Label(new Rect(Screen.width/2-200, 10, 400, 120),
		          "<color=#ffffff><size=24>UPLINKING TO SOURCE</size></color>");
		
		int stationLinkPercent = (int)(100.0F * Application.GetStreamProgressForLevel("MissionSelection"));
		int missionLinkPercent = (int)(100.0F * Application.GetStreamProgressForLevel("Planetary"));
		GUI.Label(new Rect(Screen.width/2-200, 40, 400, 150),
		          "<color=#ffffff><size=24>Station Link="+stationLinkPercent+"%\nMission Link="+missionLinkPercent+"%</size></color>");

	}
}
