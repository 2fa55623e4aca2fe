/*
 * Draws a centred Marketplace window with Unity's immediate-mode GUI, listing Earth's resources
 * with a buy/sell button row for each. Start loads the icon textures once into a static array
 * shared by every instance, and Update waits for GlobalData.databaseInitReadDone before OnGUI may
 * draw. While the static visible flag is set, the first OnGUI pass builds a sorted key list with
 * setupResourceData, and later passes reuse it until the window is hidden. Each enabled button
 * plays a sound and sends a comma-separated order string through SendMessage("Market").
 */
using UnityEngine;
using System.Collections.Generic;

public class Marketplace : MonoBehaviour
{
	/// <summary>
	/// Assigned to GUI.skin on every OnGUI pass; customStyles indices 3, 4, 6 and 12 are read from
	/// it, so the skin needs at least 13 custom styles or the lookups throw.
	/// </summary>
	public GUISkin mySkin;
	/// <summary>
	/// The 800x510 window area; its x and y are recomputed on every OnGUI pass to keep it centred
	/// on the screen.
	/// </summary>
	private Rect totalRect;
	
	/// <summary>
	/// Returned by BeginScrollView and passed back on the next pass, so the list keeps its scroll
	/// offset between frames.
	/// </summary>
	private Vector2 scrollPos = new Vector2(0, 0);
	/// <summary>
	/// Visible viewport of the list, placed relative to totalRect; its x and y are rebuilt each
	/// pass, so the +5 applied in OnGUI never accumulates.
	/// </summary>
	private Rect scrollRect;
	/// <summary>
	/// Only width and height are used; the height is set each pass to 55 + count*45, so 4 resources
	/// give 235.
	/// </summary>
	private Rect scrollInnerRect;
	public Texture2D backGround;
	
	public Texture windowBkg;
	
	/// <summary>
	/// Latches true once the database read has finished; until then OnGUI draws nothing.
	/// </summary>
	private bool bSetupComplete;
	/// <summary>
	/// Static, so any code can open the window by setting it; the CLOSE button clears it.
	/// </summary>
	public static bool visible;
	
	/// <summary>
	/// Mid-grey tint applied to both content and background colour to make a button look disabled.
	/// </summary>
	private Color dimcolor = new Color(0.5f, 0.5f, 0.5f, 1);
	

	/// <summary>
	/// Resource records for the "Earth" mission, replaced wholesale each time setupResourceData
	/// runs.
	/// </summary>
	private List<ResourceData>EarthRes = new List<ResourceData>();
	/// <summary>
	/// Each entry is a resource id + "(*)" + that record's index in EarthRes, sorted so the rows
	/// show in id order.
	/// </summary>
	private List<string> sortedResourceKeys = new List<string>();
	
	/// <summary>
	/// False means the key list must be rebuilt on the next visible pass; it is cleared whenever
	/// the window is hidden, so each opening reads fresh data.
	/// </summary>
	private bool displayDataReady;
	
	
	
	private static Dictionary<string, int>r;
	
	public Marketplace ()
	{
	}
	
	// Icon library
	public static Texture2D[] iconLib = null;

	// Use this for initialization
	void Start ()
	{
		if (iconLib == null) {
			// Loads every Texture2D under a Resources/icons folder; the static null check means
			// only the first instance pays for the load.
			Object[] lib = Resources.LoadAll ("icons", typeof(Texture2D));
			iconLib = new Texture2D[lib.Length];
			for (var i=0; i<lib.Length; i++) {
				iconLib [i] = (Texture2D)lib [i];
			}
		}

		// Fixed layout: the list sits 10 px in and 50 px down from the window's corner, leaving
		// room for the header above and the credits line below.
		totalRect = new Rect (0, 0, 800, 510);
		scrollRect = new Rect (10, 50, 780, 400);
		scrollInnerRect = new Rect (0, 0, 780, 200);
		
		displayDataReady = false;
		
		
		
		
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		// Never reset, so once the database is read the window stays drawable for the life of this
		// object.
		if (!bSetupComplete && GlobalData.databaseInitReadDone) {
			bSetupComplete = true;	
		}
		
	}
	
	
	/// <summary>
	/// Sorts by id without reordering EarthRes, by adding the record index to each key. For records
	/// [Metal Ore, Fuel, Food], the keys "Metal Ore(*)0", "Fuel(*)1" and "Food(*)2" sort to Food,
	/// Fuel, Metal Ore, and each key still carries its index. The suffix also keeps duplicate ids
	/// as separate keys.
	/// </summary>
	void setupResourceData ()
	{
		EarthRes = GlobalData.getPlayerMissionResources("Earth");
		int resCount = EarthRes.Count;
		
		List<string> KeyList = new List<string> (); 
		for (var i=0; i<resCount; i++) {
			ResourceData resData = EarthRes [i];
			string sortKey = (string)resData.getProp ("resource_definition_id") + "(*)" + i.ToString (); 
			KeyList.Add (sortKey);
		}
		
		
		KeyList.Sort ();
		sortedResourceKeys = KeyList;
		
		// Stops OnGUI from rebuilding the list on every pass while the window stays open.
		displayDataReady = true;
		
	}
	
	void OnGUI ()
	{
		if (!bSetupComplete) {
			return;
		}
		// When hidden, clearing displayDataReady forces setupResourceData to run again the next
		// time the window is shown.
		if (!visible) {
			if (displayDataReady)
				displayDataReady = false;
			return;
		}
		
		bool AtEarth = false;
		
		// AtEarth is true whenever the player has any mission at all; every buy button requires
		// it.
		if (GlobalData.PlayerMissions.Count > 0)
			AtEarth = true;
		
		GUI.skin = mySkin;
		
		
		// Lower depth values draw on top of other OnGUI scripts, so this window covers GUIs drawn
		// with a higher depth.
		GUI.depth = -4000;
		
		
		// Shade background
		GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), windowBkg);
		
		
		// recenter
		totalRect.x = (Screen.width-totalRect.width)/2;
		// Centring example: on a 1920x1080 screen x = (1920-800)/2 = 560 and y = (1080-510)/2 =
		// 285.
		totalRect.y = (Screen.height-totalRect.height)/2;
		
		
		// Planet resources
		float credit = GlobalData.getResourceQty ("Earth", "Credits");
		
		// Header
		GUI.Label (new Rect (totalRect.x+totalRect.width/2 - 200, totalRect.y + 5, 400, 30), "<size=24>Marketplace</size>", GUI.skin.customStyles [4]);
		
		// setup data once each time the window is shown
		if (!displayDataReady) {
			// Runs only on the first visible pass after the flag was cleared, so EarthRes and
			// sortedResourceKeys are filled before the loop below uses them.
			setupResourceData();
		}
		
		ResourceData SelectedRes;
		// Also bounds the loop over sortedResourceKeys, which setupResourceData builds with
		// exactly one key per EarthRes record.
		int ResourceCount = EarthRes.Count; // cache our loop value
		
		
		// housekeeping
		scrollInnerRect.height = 55+ResourceCount*45;
		
		// Display resources - scrollable list
		scrollRect.x = 10+totalRect.x;
		scrollRect.y = 50+totalRect.y;
		// The background is drawn over the full viewport before the list is shifted down 5 px.
		GUI_tools.GUI_NiceRect (scrollRect, backGround);
		
		scrollRect.y += 5; // fill scrollrect with list
		
		// Content coordinates below are relative to the scroll view, not to the screen.
		scrollPos = GUI.BeginScrollView (scrollRect, scrollPos, new Rect (0, 0, scrollInnerRect.width, scrollInnerRect.height));
		
		
		
		// The header takes content y 15, and rows start at 55 and step by 45, matching the 55 +
		// count*45 height. Skipped records still count toward that height, so each one leaves 45
		// px of blank space at the bottom.
		float hpos = 15;
		GUI.Label (new Rect (25, hpos, 150, 30), "<size=22>Resource</size>", GUI.skin.customStyles [3]);
		GUI.Label (new Rect (190, hpos, 150, 30), "<size=22>Quantity</size>", GUI.skin.customStyles [3]);
		GUI.Label (new Rect (360, hpos, 150, 30), "<size=22>Price</size>", GUI.skin.customStyles [3]);
		GUI.Label (new Rect (510, hpos, 150, 30), "<size=22>BUY / SELL</size>", GUI.skin.customStyles [3]);
		
		
		hpos = 55;
		
		string[] separator = new string[]{"(*)"};
		for (int i=0; i<ResourceCount; i++) {
			string key = sortedResourceKeys [i];
			// get our original index
			string[] keyParts = key.Split (separator, System.StringSplitOptions.None);
			
			
			// The part after "(*)" is the index into EarthRes; this relies on resource ids never
			// containing "(*)" themselves, or keyParts[1] would be the wrong piece.
			SelectedRes = EarthRes [int.Parse (keyParts [1])];
			
			
			// The id serves as the definition lookup key, the button label text and the switch
			// selector below.
			string name = (string)SelectedRes.getProp ("resource_definition_id");
			// Ids with no definition, plus Credits and Research, get no row, and hpos is not
			// advanced for them.
			if (GlobalData.ResourceDefs.ContainsKey (name)) {
				if (name != "Credits" && name != "Research") {
				
					System.Collections.Generic.Dictionary<string, object> ResDef = GlobalData.getResourceDef (name);
					// Both values go through ToString and float.Parse, so they work whether the
					// stored object is a number or a numeric string.
					float price = float.Parse (ResDef ["price"].ToString ());
					float held = float.Parse (SelectedRes.getProp ("quantity").ToString ());
					string qtyText = " " + GlobalData.FormatNumberSTD ((float)SelectedRes.getProp ("quantity"));
					
				
					// Icon textures are named "R_" plus the definition's icon field; findIcon
					// falls back to the first loaded texture when none matches.
					GUI.DrawTexture (new Rect (35, hpos, 40, 40), findIcon ("R_" + ResDef ["icon"]));
					GUI.Label (new Rect (90, hpos + 10, 150, 30), (string)SelectedRes.getProp ("resource_definition_id"), GUI.skin.customStyles [3]);
					GUI.Label (new Rect (180, hpos + 10, 50, 30), qtyText, GUI.skin.customStyles [6]);
					
					
					GUI.Label (new Rect (240, hpos+10, 100, 30), (string)ResDef["unit_display"], GUI.skin.customStyles [3]);
					
					GUI.Label (new Rect (320, hpos + 10, 70, 30), price.ToString (), GUI.skin.customStyles [6]);
					
					GUI.Label (new Rect (390, hpos + 10, 150, 30), " m $", GUI.skin.customStyles [3]);
					
					
					// buttons...
					
					float buttonX = 395;
					
					// Each button advances buttonX by 90 before drawing, so the first button lands at
					// x 485 and the next at 575; a dimmed branch must also advance it to keep the
					// columns lined up.
					switch (name) {
					
					
					case "Fuel":
						// sell buttons
						if (held >= 100) {
	
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 100", "Sell 100 tons of Fuel"), GUI.skin.customStyles [12])) {
								GameMaster.playSound ("bleep1");
								// Order format is action,Market,resource,signed amount, with sells
								// negative. Unity's SendMessage calls a method named Market on
								// every component of this GameObject.
								this.SendMessage ("Market", "Sell_100,Market," + name + ",-100");
							}		
						} else {
							
							// The current colours are saved and restored afterwards, so the dim
							// tint applies only to this one button.
							Color pc1 = GUI.contentColor;
							Color pc2 = GUI.backgroundColor;
								
							GUI.contentColor = dimcolor;
							GUI.backgroundColor = dimcolor;
							
							// A dimmed button is still a live control so its tooltip can explain
							// why it is disabled, but its click result is ignored.
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 100", "Need to ship fuel to earth"), GUI.skin.customStyles [12])) {
							}
						
							GUI.contentColor = pc1;
							GUI.backgroundColor = pc2;
						}
						// sell buttons
						if (held >= 1000) {
	
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 1000", "Sell 1000 tons of Fuel"), GUI.skin.customStyles [12])) {
								GameMaster.playSound ("bleep1");
								this.SendMessage ("Market", "Sell_1000,Market," + name + ",-1000");
							}
						}
						
						
						
						
						
						
						
						
						// Buy buttons
						if (credit >= price * 25 && AtEarth) {
							// Enabled only if credits cover the whole lot and a mission exists;
							// for example, price 2 needs 50 credits, so a balance of 40 leaves it
							// dimmed.
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("BUY 25", "Purchase 25 tons of Fuel"), GUI.skin.customStyles [12])) {
								GameMaster.playSound ("bleep1");
								this.SendMessage ("Market", "Buy_25,Market," + name + ",25");
							}
						
						} else {
							
							Color c1 = GUI.contentColor;
							Color c2 = GUI.backgroundColor;
								
							GUI.contentColor = dimcolor;
							GUI.backgroundColor = dimcolor;
							
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("BUY 25", "Need more currency"), GUI.skin.customStyles [12])) {
							}
						
							GUI.contentColor = c1;
							GUI.backgroundColor = c2;
						}
						
						
						
						break;
						
						
					// Fissionables offers SELL 10, SELL 100 and BUY 5; each of them always draws,
					// dimmed or not, so it fills the three button columns.
					case "Fissionables":
						// sell buttons
						if (held >= 10) {
	
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 10", "Sell 10 tons of Fissionables"), GUI.skin.customStyles [12])) {
								GameMaster.playSound ("bleep1");
								this.SendMessage ("Market", "Sell_10,Market," + name + ",-10");
							}
						} else {
							
							Color pc1 = GUI.contentColor;
							Color pc2 = GUI.backgroundColor;
								
							GUI.contentColor = dimcolor;
							GUI.backgroundColor = dimcolor;
							
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 10", "Need to ship Fissionables to Earth"), GUI.skin.customStyles [12])) {
							}
						
							GUI.contentColor = pc1;
							GUI.backgroundColor = pc2;
						}
						// sell buttons
						if (held >= 100) {
	
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 100", "Sell 100 tons of Fissionables"), GUI.skin.customStyles [12])) {
								GameMaster.playSound ("bleep1");
								this.SendMessage ("Market", "Sell_100,Market," + name + ",-100");
							}
						} else {
							
							Color pc1 = GUI.contentColor;
							Color pc2 = GUI.backgroundColor;
								
							GUI.contentColor = dimcolor;
							GUI.backgroundColor = dimcolor;
							
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 100", "Need to ship Fissionables to Earth"), GUI.skin.customStyles [12])) {
							}
						
							GUI.contentColor = pc1;
							GUI.backgroundColor = pc2;
						}
						
						
						
						
						
						// Buy buttons
						if (credit >= price * 5 && AtEarth) {
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("BUY 5", "Buy 5 tons of Fissionables"), GUI.skin.customStyles [12])) {
								GameMaster.playSound ("bleep1");
								this.SendMessage ("Market", "Buy_5,Market," + name + ",5");
							}
						
						} else {
							
							Color c1 = GUI.contentColor;
							Color c2 = GUI.backgroundColor;
								
							GUI.contentColor = dimcolor;
							GUI.backgroundColor = dimcolor;
							
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("BUY 5", "Not enough currency"), GUI.skin.customStyles [12])) {
							}
						
							GUI.contentColor = c1;
							GUI.backgroundColor = c2;
						}
						break;
						
						
					// Bulk goods offer SELL 25 and, when any quantity is held, a SELL SURPLUS
					// button; none of these resources has a buy button.
					case "Nanotubes":
					case "Components":
					case "Metal Ore":
					case "Food":
					case "HRS Systems":
					case "Repair Robots":
					case "Exotic Particles":
						// sell buttons
						if (held >= 25) {
	
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 25", "Sell 25 " + (string)ResDef ["unit_display"] + " of " + name), GUI.skin.customStyles [12])) {
								GameMaster.playSound ("bleep1");
								this.SendMessage ("Market", "Sell_25,Market," + name + ",-25");
							}
						} else {
							
							Color pc1 = GUI.contentColor;
							Color pc2 = GUI.backgroundColor;
								
							GUI.contentColor = dimcolor;
							GUI.backgroundColor = dimcolor;
							
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 25", "Not enough " + name + " available"), GUI.skin.customStyles [12])) {
							}
						
							GUI.contentColor = pc1;
							GUI.backgroundColor = pc2;
						}
						
						if (held>0) {
							// if it can be surplussed, don't sell below surplus amount
							if (held>GlobalData.getSurplusMin(name)) {
								if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("<size=12>SELL SURPLUS</size>", "Sell Surplus of " + name), GUI.skin.customStyles [12])) {
									GameMaster.playSound ("bleep1");
									this.SendMessage ("Market", "Sell_All,Market," + name + ",All");
								}
							} else {
								
								Color pc1 = GUI.contentColor;
								Color pc2 = GUI.backgroundColor;
									
								GUI.contentColor = dimcolor;
								GUI.backgroundColor = dimcolor;
								
								if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("<size=12>SELL SURPLUS</size>", "Not enough " + name + " available"), GUI.skin.customStyles [12])) {
								}
							
								GUI.contentColor = pc1;
								GUI.backgroundColor = pc2;
							}
						}
						
						
						break;
					// Robots and Engines offer SELL 5, BUY 5 and BUY 25, with buy 5 costing
					// price*5 and buy 25 costing price*25 in credits.
					case "Robots":
					case "Engines":
						// sell buttons
						if (held >= 5) {
							
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 5", "Sell 5 " + (string)ResDef ["unit_display"] + " of " + name), GUI.skin.customStyles [12])) {
								GameMaster.playSound ("bleep1");
								this.SendMessage ("Market", "Sell_5,Market," + name + ",-5");
							}
						} else {
							
							Color pc1 = GUI.contentColor;
							Color pc2 = GUI.backgroundColor;
								
							GUI.contentColor = dimcolor;
							GUI.backgroundColor = dimcolor;
							
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("SELL 5", "Not enough " + name + " available"), GUI.skin.customStyles [12])) {
							}
						
							GUI.contentColor = pc1;
							GUI.backgroundColor = pc2;
						}
						
						
						
						// Buy buttons
						if (credit >= price * 5 && AtEarth) {
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("BUY 5", "Buy 5 " + name + " " + (string)ResDef ["unit_display"] + "s"), GUI.skin.customStyles [12])) {
								GameMaster.playSound ("bleep1");
								this.SendMessage ("Market", "Buy_5,Market," + name + ",5");
							}
						
						} else {
							
							Color pc1 = GUI.contentColor;
							Color pc2 = GUI.backgroundColor;
								
							GUI.contentColor = dimcolor;
							GUI.backgroundColor = dimcolor;
							
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("BUY 5", "Not enough currency"), GUI.skin.customStyles [12])) {
							}
						
							GUI.contentColor = pc1;
							GUI.backgroundColor = pc2;
						}
						
						// Buy buttons
						if (credit >= price * 25 && AtEarth) {
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("BUY 25", "Buy 25 " + name + " " + (string)ResDef ["unit_display"] + "s"), GUI.skin.customStyles [12])) {
								GameMaster.playSound ("bleep1");
								this.SendMessage ("Market", "Buy_25,Market," + name + ",25");
							}
						
						} else {
							
							Color pc1 = GUI.contentColor;
							Color pc2 = GUI.backgroundColor;
								
							GUI.contentColor = dimcolor;
							GUI.backgroundColor = dimcolor;
							
							if (GUI.Button (new Rect (buttonX = buttonX + 90, hpos + 5, 75, 30), new GUIContent ("BUY 25", "Not enough currency"), GUI.skin.customStyles [12])) {
							}
						
							GUI.contentColor = pc1;
							GUI.backgroundColor = pc2;
						}
						
						break;
						
						
					// Any other defined resource still gets its icon, quantity and price row, but
					// no buttons.
					default:
						
						break;
					}
					
					
					
					
					// Advances only for drawn rows, so visible rows stay packed 45 px apart.
					hpos += 45;
				}
			}
		}
		
		// Submenu End
		GUI.EndScrollView ();
		
		// Credits display
		GUI.Label (new Rect (totalRect.x + 10, totalRect.y + totalRect.height - 40, 300, 30), "<size=24>Credits : " + GlobalData.FormatNumberSTD (credit) + " m $</size>", GUI.skin.customStyles [4]);
		
		
		// Clearing visible makes the next OnGUI pass take the hidden branch, which also clears
		// displayDataReady.
		if (GUI.Button (new Rect (totalRect.x + totalRect.width - 180, totalRect.y + totalRect.height - 50, 170, 50), new GUIContent ("CLOSE", "Close window"), GUI.skin.customStyles [12])) {
			GameMaster.playSound ("detect3");
			visible = false;	
		}
		
		
		// Block any clicks from passing through to the MainGUI element
		if (GUI.Button (new Rect (0, 0, Screen.width, Screen.height), string.Empty, string.Empty)) {
		}
		

		
		
		// Called after every control of the window has been drawn.
		GUI_tools.ToolTips ();
	
	
	}
	
	// Fetch an icon by name
	Texture2D findIcon (string name)
	{
		// Linear scan by texture name in which the first match wins; with no match, the first
		// loaded icon is returned.
		for (int i=0; i<iconLib.Length; i++) {
			if (iconLib [i].name == name) {
				return iconLib [i];	
			}
		
		}
		return iconLib [0];
		
	}
}
