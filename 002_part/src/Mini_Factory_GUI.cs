using UnityEngine;

[System.Serializable]
public class Mini_Factory_GUI : MonoBehaviour{
	public GUISkin mySkin;
	public string myID;
	public Mini_Factory_GUI(){
		myID = string.Empty;
	}
	
	public void  Start ()
	{
	}
	
	public void  OnGUI (){
		//Set the skin to my graphics
		GUI.skin = mySkin;
		
		// Draws nothing until an ID has been set.
		if (myID != string.Empty){
		// Screen y grows upward while GUI y grows downward, hence Screen.height - screenPos.y.
		var screenPos   = FindCamera().WorldToScreenPoint(transform.position);
		GUI_tools.GUILabelGlow(new Rect(screenPos.x -50 ,Screen.height - screenPos.y - 30, 100, 30),
							myID,					   
							GUI.skin.customStyles[13],
							new Color(255,255,255,255));
		}	
	} //end OnGUI
	
	//Useful for instanced Mini_Tooltips, if you know the player's ID then you can find them in the scene at run-time
	public void setID( string tID){
		myID = tID;
	}
		
	public Camera FindCamera() {
		//utility function to see what camera we are looking through in the scene
		if (GetComponent<Camera>())
			return GetComponent<Camera>();
		else
			return Camera.main;
	}

}
