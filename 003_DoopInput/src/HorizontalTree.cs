/*
 * Builds and draws a technology research screen with Unity's immediate-mode GUI. Update turns
 * GlobalData.MasterTechDefs into techTree once, as a list of level groups holding Technology
 * objects with positions and prerequisite links, resolved by FindTech. OnGUI draws only while the
 * static visible flag is set, which ShowTechnology sets. It draws a centred window, a header with
 * research status and buttons, a scroll view of tech boxes joined by connector lines, and a
 * details panel for the hovered or selected tech. The static selectedTech and tempTech are shared
 * with the rest of the game, and pressing START writes the chosen tech id to GlobalData.
 */
using UnityEngine;
using System.Collections.Generic;
public class HorizontalTree : MonoBehaviour{

    public GUISkin mySkin;
    /// <summary>
    /// Scroll offset returned by BeginScrollView each frame; subtracted from box positions so hover
    /// tests use screen coordinates.
    /// </summary>
    Vector2 scrollPos = new Vector2(0,0);
	Rect scrollRect;
	Rect totalRect;
    public static bool visible;
	int treeWidth = 10;
	int treeGirth = 3;
	public bool loadComplete;
	public Texture whiteRect;
	public static Technology selectedTech; // current player research
	public static Technology tempTech;     // the tech plan when first accessing this page  
	public Texture2D windowBkg;
	public Texture2D backGround;
	public Rect backRect;
	/// <summary>
	/// Caches of the details panel, so the icon and the duration text are rebuilt only when the
	/// shown tech changes.
	/// </summary>
	string currentIcon = string.Empty;
	string strHoursFormatted = string.Empty;
	string strLastTechID = string.Empty;
	Texture currentIconTexture;
	/// <summary>
	/// Time until which a hovered tech stays in the details panel after the mouse leaves it.
	/// </summary>
	float lastRoll;
	int testResearch;
	/// <summary>
	/// Tech shown in the details panel: the last hovered one, or selectedTech once the hover has
	/// expired.
	/// </summary>
	Technology techOver;
	#region FORMATTING
	// -------------------------------------
	// START:Formatting for track map
	// a list of levels, into a list of techs.
	public static List<List<Technology>> techTree = null;
	
	/// <summary>
	/// Only scrollRect's height and totalRect's size keep these values; OnGUI recomputes the
	/// positions and widths from the screen size every frame.
	/// </summary>
	void  Start (){
		scrollRect = new Rect(0, 35, Screen.width - 200, 345);
		totalRect = new Rect(0,0,1200,325);
		backRect = new Rect(0,0,900,550);
	}
	
	void  Update (){
		// loadComplete is set before the work, so the tree is built exactly once, on the first
		// frame the definitions exist.
		if(!loadComplete && GlobalData.MasterTechDefs != null){ // checks for load completion
			bool hasUnResearched = false;									// checks possible all complete
			loadComplete = true;												// do once as soon as loaded
			// update values
			SendMessage("updateRes", SendMessageOptions.DontRequireReceiver);	// update current player research resource			
			// lay out tech tree based on requirements (used by tree display)
			// foreach loop returns techs grouped by level
			// splitting them into levels again		
			techTree = new List<List<Technology>>();
			// A new group starts whenever a def's level is higher than the last one seen; a lower
			// or equal level joins the current group, so grouping depends on the dictionary
			// listing defs in ascending level order.
			int currentLevel = -1;
			int levelCount = 4;
			List<Technology> thisLevel = new List<Technology>();
			foreach(KeyValuePair<string,object> pair in GlobalData.MasterTechDefs) {
				// Each def is a string-keyed dictionary whose values are unboxed by direct casts,
				// so a missing key or a wrong type throws here.
				Dictionary<string,object> tDef = (Dictionary<string,object>)GlobalData.MasterTechDefs[pair.Key];
				if(!(bool)tDef["owned"]){ 
					hasUnResearched = true;
				}
				if((int)tDef["level"] > currentLevel){
					if(thisLevel.Count > 0){
						techTree.Add(thisLevel); //add new level
					}
					currentLevel = (int)tDef["level"];
					thisLevel = new List<Technology>();
				}
					
				Technology thisTech = new Technology();
				thisTech.name = (string)tDef["name"];
				thisTech.icon = (string)tDef["icon"];
				thisTech.description = (string)tDef["description"];
				thisTech.tech_id = (int)tDef["tech_id"];
				thisTech.level = (int)tDef["level"];
				thisTech.index = (int)tDef["index"];
				thisTech.research = (int)tDef["research"];
				thisTech.xPos = 150 * thisTech.level;
				// With levelCount fixed at 4, this is 75 * (index + 0.5); for example, index 2
				// gives a yPos of 187.5. xPos is set, but OnGUI places columns by group position i
				// * 150 instead.
				thisTech.yPos = 75 * (thisTech.index + (5 - levelCount) / 2f); 
				// req2 is only read when req1 is positive. FindTech only searches groups already
				// pushed to techTree, so a prerequisite in the group still being filled comes back
				// as a new empty Technology.
				if((int)tDef["req1"] > 0){
					thisTech.required.Add(FindTech((int)tDef["req1"]));
					if((int)tDef["req2"] > 0){
						thisTech.required.Add(FindTech((int)tDef["req2"]));
					}
				}
				// Restores the tech the player is already researching as the selection.
				if(GlobalData.getPlayerResearchId()==thisTech.tech_id){
					selectedTech = thisTech;
				}
				thisLevel.Add(thisTech);
			}
			if(thisLevel.Count > 0){
				techTree.Add(thisLevel);
			}
			// Research counts as complete here when every definition is owned.
			if(!hasUnResearched){
				GlobalData.allResearchComplete = true;
			}

		}
	}
	// END:Formatting for track map
	// -------------------------------------
	#endregion
	
	public void ShowTechnology(){
		// An id of -1 means nothing is being researched, so both the committed and the staged
		// choice are cleared and the header shows the selection prompt.
		if(GlobalData.getPlayerResearchId()==-1)
		{
			selectedTech = null;
            tempTech = null;
		}
		visible = true;
		GameMaster.clearResearchMessage();
	}
	/// <summary>
	/// Linear search through every group; it never returns null and returns a fresh Technology when
	/// the id is not found.
	/// </summary>
	Technology FindTech(int tech_id){
		for(int i = 0; i < techTree.Count; i++){
			for(int j = 0; j < techTree[i].Count; j++){
				if(techTree[i][j].tech_id == tech_id){
					return techTree[i][j];
				}
			}
		}
		return new Technology();
	}



    void OnGUI()
    {
        GUI.skin = mySkin;
        // A low depth value draws this GUI above GUI scripts that use higher depths.
        GUI.depth = -4000;

        if(visible==true){
			
			bool hasBuildable = false;
			// ----------------------------------
			// Background
			// ----------------------------------
			GUI.DrawTexture( new Rect(0,0,Screen.width,Screen.height) , windowBkg);		// Paper Color
			
			// The window is at least 900 wide and centred, and its height stays 550 from Start.
			// For example, a 1280-wide screen gives a width of 1080 and an x of 100.
			backRect.width = Mathf.Max(900,Screen.width - 200);
			backRect.x = (Screen.width - backRect.width) / 2;
			backRect.y = (Screen.height - backRect.height) / 2;
			GUI.DrawTexture ( backRect, windowBkg);
			
			// ----------------------------------
			// Header
			// ----------------------------------
			float fResearch = Mathf.Floor(float.Parse(GlobalData.getResourceQty("Earth","Research").ToString())*10)/10;
			// With all research complete, the header shows only a CLOSE button.
			if(GlobalData.allResearchComplete)
			{
				if(GUI.Button(new Rect(backRect.xMax-160,backRect.yMax-50,150,40),new GUIContent("CLOSE", "Close window"), GUI.skin.customStyles[0]))
				{
					GameMaster.playSound("bleep1");
					GlobalData.checkResearchProgress();
	            	visible = false;
				}
			}
			else
			{
				string strCurrentResearch = "Nothing";
				// No committed research: a click on a tech stages it in tempTech, and START
				// commits it to selectedTech and to GlobalData.
				if (selectedTech==null){
                    GUI.Label(new Rect(Screen.width / 2 - 250, backRect.y + 10, 500, 50), "<size=24>Select a technology UPGRADE to research.</size>");
                    GUI.Label(new Rect(Screen.width / 2 - 250, backRect.y + 28, 500, 50), "<size=14><color=#FFFF00>(You can't End Turn until you select a technology)</color></size>");
					if(tempTech!=null){
	                    strCurrentResearch = tempTech.name+" (0 %)";
						
						if(GUI.Button(new Rect(backRect.xMax-160,backRect.yMax-100,150,40),new GUIContent("START", "Begin researching this technology"), GUI.skin.customStyles[0]))
						{
							GameMaster.playSound("button");
							selectedTech = tempTech;
							GlobalData.setPlayerResearchId(selectedTech.tech_id);
		            		visible = false;
						}
					}
				}else{
					// Progress text comes from GlobalData rather than from selectedTech.
					strCurrentResearch = GlobalData.researchName + " ("+GlobalData.researchPercentComplete.ToString()+"%)";
				}

                GUI.Label(new Rect(backRect.x + 10, backRect.y + 30, 350, 30), "<size=18>Researching :\n" + strCurrentResearch + "</size>", GUI.skin.customStyles[1]);

	            if(GUI.Button(new Rect(backRect.xMax-160,backRect.yMax-50,150,40),new GUIContent("CLOSE", "Close window"), GUI.skin.customStyles[0]))
	            {
	            	GameMaster.playSound("Null-Placement");
	            	GlobalData.checkResearchProgress();
	            	visible = false;
	            }
			}
			
			// ----------------------------------
			// BODY : Scroll
			// ----------------------------------
            scrollRect.x = 10 + backRect.x;
            // The scroll view sits 10 in from the window sides and 40 below its top, and scrolls a
            // fixed 1200 x 325 content area.
            scrollRect.y = 40 + backRect.y;
            scrollRect.width = backRect.width - 20;
            scrollPos = GUI.BeginScrollView (scrollRect, scrollPos, new Rect(0, 0, totalRect.width, totalRect.height)); // Inside of ScrollView.
			
			// Two seconds after the last hover, the details panel falls back to the current
			// research.
			if(Time.time>lastRoll){
				techOver = selectedTech;
			}
			for(int i = 0; i < techTree.Count; i++){
				List<Technology> lev = techTree[i];
				for(int j = 0; j < lev.Count; j++){
					Technology tech = lev[j];
					
					
					// Definitions are looked up by the tech id as a string key.
					Dictionary<string,object> tDef = (Dictionary<string,object>)GlobalData.MasterTechDefs[tech.tech_id.ToString()];
					if(GlobalData.getPlayerResearchId()==tech.tech_id){ // Update selected tech to global data for update
						selectedTech = tech;
					}
					

					
                    GUI.color = Color.white;
					int lineThickness = 1;
					// Screen-space box used only for the hover test. The mouse y is flipped
					// because Input.mousePosition counts from the bottom of the screen and GUI
					// counts from the top.
					Rect	rect = new Rect(scrollRect.x-scrollPos.x + i*150,scrollRect.y + tech.yPos,100,40);
					Vector2 mPos = Input.mousePosition;
					mPos.y = Screen.height - mPos.y;
					if (rect.Contains(mPos)) { // mouseover  
						techOver = tech;
						lastRoll = Time.time+2;
					} 
					// The hovered tech gets thicker connector lines and a grey tint.
					if(tech==techOver){
						lineThickness = 3;
                        GUI.color = new Color(0.8f, 0.8f, 0.8f);
					}
					else{
						GUI.color = Color.white;
					}
					
					// A tech is buildable only if it is not owned and every prerequisite is owned.
					bool canBuild = !(bool)tDef["owned"];
					if(tech.required.Count > 0){
						for(int k = 0; k < tech.required.Count; k++){
							Technology tReq= tech.required[k];
							Dictionary<string,object> tReqDef = (Dictionary<string,object>)GlobalData.MasterTechDefs[tReq.tech_id.ToString()];
							if(!(bool)tReqDef["owned"]){
								canBuild = false;
							}
							// Each prerequisite link is drawn as three segments: one out of the
							// previous column, one vertical, and one into this box. Offsets by j
							// and k keep links from overlapping. For example, with i=2, j=1, k=0
							// and thickness 1, the first segment spans x 250 to 271, the vertical
							// sits at x 270, and the last runs 30 wide to x 300, the box's left
							// edge.
							GUI.DrawTexture(new Rect(i * 150 - 50, 13 + j * 3 + tReq.yPos + (k * 8), 10 + 10 * j + 3 * k + lineThickness, lineThickness),whiteRect, ScaleMode.StretchToFill);
							
							// The vertical segment's height makes its bottom meet the first
							// segment's y, at 13 + j*3 + tReq.yPos + k*8.
							rect = new Rect((i*150 - 40 + 10*j + (3*k)),13 + tech.yPos + (tReq.index*3) + (k*8),lineThickness,(j*3 + tReq.yPos - (tech.yPos + tReq.index*3)));
							GUI.DrawTexture(rect,whiteRect,ScaleMode.StretchToFill);
							GUI.DrawTexture(new Rect(i*150 - 40 + 10*j + 3*k,13 + tech.yPos + (tReq.index*3) + (k*8),50 - (10 + 10*j + 3*k),lineThickness),whiteRect,ScaleMode.StretchToFill);
						} // end k for tech.required
					} // has required techs tree
					// The box rect is now in scroll-content coordinates, replacing the
					// screen-space one used for hovering.
					rect = new Rect(i*150,tech.yPos,100,40);
					
                    // Owned techs are cyan labels, buildable ones are green or purple, and locked
                    // ones are yellow labels.
                    if ((bool)tDef["owned"])
                    {                        
                        GUI.color = new Color(0.8f, 1, 1);
						GUI.Label(rect,tech.name,GUI.skin.customStyles[0]);
                    }
					else if(canBuild){
						hasBuildable = true;
                        GUI.color = Color.white;   
						// Only in selection mode are the boxes buttons; purple marks the staged
						// tempTech.
						if(selectedTech==null){
							// NO TECH
                            if (tempTech == tech)
                            {
                                GUI.color = new Color(0.85f, 0.53f, 0.98f);
                            }
                            else
                            {
                                GUI.color = new Color(0.5f, 1, 0.5f);
                            }

							if (GUI.Button(rect, new GUIContent(tech.name + "\nRESEARCH" + tech.research,"Select " + tech.name + " as focus for all research facilities"), GUI.skin.customStyles[0]))
							{
                                GameMaster.playSound("detect1");
                                tempTech = tech;
							}
                        }else{
							// Researching some tech
							if(selectedTech==tech){
								GUI.color = new Color(0.85f, 0.53f, 0.98f);
							}else{
								GUI.color = new Color(0, 1, 0);
							}
							GUI.Label(rect,tech.name + "\nRESEARCH"+tech.research,GUI.skin.customStyles[0]);
							if(testResearch >= tech.research && selectedTech==tech){
								techTree[i][j].owned = true;
								testResearch-= tech.research;
								selectedTech = null;
							}
							
						}
                    }
                    else
                    {
                        GUI.color = new Color(1, 1, 0.5f);
                        GUI.Label(rect, tech.name + "\nReseach" + tech.research, GUI.skin.customStyles[0]);
                    }
				}
			}
			// Set after the drawing pass if no tech could be built.
			if(!hasBuildable){
				GlobalData.allResearchComplete = true;
			}
            GUI.EndScrollView();
            GUI.color = Color.white;
			if(techOver!=null)
			{

				// The details panel sits 10 below the scroll view.
				float yOffset = (scrollRect.y + scrollRect.height) + 10;
				// Resources.Load runs only when the icon name changes. A null result is cached and
				// simply not drawn.
				if(currentIcon != techOver.icon){
					currentIcon = techOver.icon;
					Debug.Log("Loading:"+currentIcon);
					currentIconTexture = (Texture) Resources.Load("icons/L_"+currentIcon);
				}
				if(currentIconTexture!=null){
					GUI.DrawTexture(new Rect(backRect.x + 20,yOffset,100,100), currentIconTexture);
				}
				string tName = techOver.name;		
				// Adds a prefix when the shown tech's name matches the one GlobalData reports as
				// being researched.
				if(techOver.name == GlobalData.researchName){
					tName = "Researching: " + tName;
				}
				if(strLastTechID != techOver.tech_id.ToString())
				{
	        		strLastTechID = techOver.tech_id.ToString();
		    		strHoursFormatted = "Research Duration: " + GlobalData.FormatNumberSTD(int.Parse(techOver.research.ToString())) + " hours";
				}

                GUI.Label(new Rect(backRect.x +140, yOffset, 450,30),"<size=24>" + tName + "</size>", GUI.skin.customStyles[1]);
				GUI.Label(new Rect(backRect.x +140, yOffset+35, 450,60), strHoursFormatted, GUI.skin.customStyles[1]);
				GUI.Label(new Rect(backRect.x +140, yOffset+70, 450,60), techOver.description, GUI.skin.customStyles[1]);
			}
			else
			{
					// Clearing the cached id forces the duration text to be rebuilt on the next
					// hover.
					strHoursFormatted = string.Empty;
					strLastTechID = string.Empty;
			}

            // block Run Game click behind window
            if( GUI.Button ( backRect , string.Empty , string.Empty ) ) {
				GameMaster.playSound("bleep2");
			}
        }// end if visible

    }
    /// <summary>
    /// Grows a rect by h on every side; for example, (10,10,100,40) with h=2 becomes (8,8,104,44).
    /// </summary>
    Rect expand(Rect r, int h){
        return new Rect(r.x-h,r.y-h,r.width+h*2,r.height+h*2);
    }
	/// <summary>
	/// Draws the text 24 times in white, at every offset from -2 to 2 except the centre, then draws
	/// it once on top in the original colours. The style's text colour is changed temporarily and
	/// restored.
	/// </summary>
	public void GUILabelGlow(Rect tRect, string tText, GUIStyle tStyle){
	
		int offsetmax = 2;
		// store texts origin color to reset to later.
		Color origCont = GUI.contentColor;
		Color origStyle = tStyle.normal.textColor;
		
		// 1. write white labels around the text to form the glow
		tStyle.normal.textColor = Color.white;
		GUI.contentColor = Color.white;
		
		for ( int xOff = -offsetmax; xOff <= offsetmax; xOff++ )
		{ 
			for ( int yOff = -offsetmax; yOff <= offsetmax; yOff++ )
			{
				if(xOff != 0 || yOff != 0)
				{
					Rect otherRect = new Rect ( tRect.x + xOff, tRect.y + yOff, tRect.width, tRect.height ) ;
					GUI.Label( otherRect, tText, tStyle );
				} 
			}
		}
		// write your text
		tStyle.normal.textColor = origStyle;	
		GUI.contentColor = origCont;
		GUI.Label( tRect, tText, tStyle );	
		
	}
	
	/// <summary>
	/// Nine-slice drawing: eight-pixel corners and edges are taken from the texture's borders and
	/// the middle is stretched. The border fraction is radius divided by the texture width, used
	/// for both axes; a 64-wide texture gives 0.125.
	/// </summary>
	public void GUI_NiceRect( Rect inRect, Texture2D tTexture ) {
		float radius = 8;
		float percent = radius / tTexture.width;

		// --------------------
		// topLeft
		Rect circle = new Rect ( inRect.x, inRect.y, radius, radius );
		// Texture coordinates start at the bottom-left, so the top-left corner of the screen rect
		// samples v from 1 - percent.
		Rect part = new Rect ( 0, 1 - percent, percent, percent );
		GUI.DrawTextureWithTexCoords( circle, tTexture, part) ;

		// --------------------
		// topRight
		circle = new Rect ( inRect.x + inRect.width - radius, inRect.y, radius, radius );
		part = new Rect ( 1 - percent, 1 - percent, percent, percent );
		GUI.DrawTextureWithTexCoords( circle, tTexture, part) ;

		// --------------------
		// botRight
		circle = new Rect ( inRect.x + inRect.width - radius, inRect.y + inRect.height - radius, radius, radius );
		part = new Rect ( 1 - percent, 0, percent, percent );
		GUI.DrawTextureWithTexCoords( circle, tTexture, part) ;

		// --------------------
		// botLeft
		circle = new Rect ( inRect.x, inRect.y + inRect.height - radius, radius, radius );
		part = new Rect ( 0, 0, percent, percent );
		GUI.DrawTextureWithTexCoords( circle, tTexture, part) ;
		
		// --------------------
		// left
		circle = new Rect ( inRect.x, inRect.y + radius, radius, inRect.height - 2 * radius );
		// The edge and middle pieces sample the band between the corner fractions, 1 - 2 * percent
		// wide, and stretch it to the rect's inner size.
		part = new Rect ( 0, percent, percent, 1 - 2 * percent );
		GUI.DrawTextureWithTexCoords( circle, tTexture, part) ;
		
		// --------------------
		// right
		circle = new Rect ( inRect.x + inRect.width - radius, inRect.y + radius, radius, inRect.height - 2 * radius );
		part = new Rect ( 1 - percent, percent, percent, 1 - 2 * percent );
		GUI.DrawTextureWithTexCoords( circle, tTexture, part) ;
		
		// --------------------
		// top
		circle = new Rect ( inRect.x + radius, inRect.y, inRect.width - 2 * radius, radius );
		part = new Rect ( percent, 1 - percent, 1 - 2 * percent, percent );
		GUI.DrawTextureWithTexCoords( circle, tTexture, part) ;
		
		// --------------------
		// bot
		circle = new Rect ( inRect.x + radius, inRect.y + inRect.height - radius,  inRect.width - 2 * radius, radius );
		part = new Rect ( percent, 0, 1 - 2 * percent, percent );
		GUI.DrawTextureWithTexCoords( circle, tTexture, part) ;
		
		// --------------------
		// middle
		circle = new Rect ( inRect.x + radius, inRect.y + radius, inRect.width - radius * 2, inRect.height - 2 * radius );
		part = new Rect ( percent, percent, 1 - 2 * percent, 1 - 2 * percent );
		GUI.DrawTextureWithTexCoords( circle, tTexture, part) ;
		
	}
}
