using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GUIMissionList : MonoBehaviour {
	public string GUIID = "Heading"; //this helps us coorelate the messages
	//Timing Tools
	public float initDelay;
	private float initTime;

	//Actual Text
	private string[] ttext = new string[] { string.Empty, string.Empty };
	public string heading = string.Empty;
	private string[] tdisplay = new string[] { string.Empty, string.Empty };
	private string[] tappend = new string[] { string.Empty, string.Empty };

	//The Final Screen Rects for this GUI
	public Rect[] viewRect;
	public int[] displayStyle;
	public bool singleColumn;
	public bool expandable = true;
	public bool startClosed;
	public bool framed = true;
	public float redrawDelay = 5;
	private bool isOpen = false;
	public bool hide;
	public bool scrolling;
	private Vector2 scrollPos = new Vector2(0, 0);
	private int[] step = new int[2];
	private int segment;
	private int[] lineNum;
	public GUISkin skin;
	public float drawSpeed = 0.01f;
	private float nextRefresh;
	private bool clearAll;
	private bool newLine;
	private Rect totalRect;
	private Rect scrollRect;
	private List<Texture2D> icons = new List<Texture2D>(); //should be in order of animation
	private List<Rect> iconPos = new List<Rect>(); //possibly make this Vector2 in future for position of text insert
	private List<string[]> iconMessage = new List<string[]>(); //The strings to display
	[System.NonSerialized]
	private static Texture2D[] iconLib = null; //This contains a list of all the icons
	[System.NonSerialized]
	private static Texture2D[] UITextures = null; //This contains a list of all the interface textures
	private Texture2D displayBkg;
	private float animTime = -1;
	private int animMode = -1;
	private int fieldheight;
	private List<Rect> buttonList = new List<Rect>();
	public List<string> buttonAction = new List<string>();
	public Color[] colorModes;
	public int itemCount; // length of base mission list
	private string[] last = new string[3];

	public void Start() {
		nextRefresh = -1;
		clearAll = false;
		newLine = true;
		isOpen = false;

		//Load all of the icons
		if (iconLib == null) { //Only Load them if this is the first GUIListScreen to exist on this level
			// The icon and UI texture arrays are static, so only the first instance in a scene
			// loads them and later ones reuse them.
			Object[] loaded = Resources.LoadAll("icons", typeof(Texture2D));
			iconLib = new Texture2D[loaded.Length];
			for (int i = 0; i < loaded.Length; i++) {
				iconLib[i] = loaded[i] as Texture2D;
			}
			loaded = Resources.LoadAll("UI", typeof(Texture2D));
			UITextures = new Texture2D[loaded.Length];
			for (int i = 0; i < loaded.Length; i++) {
				UITextures[i] = loaded[i] as Texture2D;
			}
		}
		//Calculate the total Rect
		totalRect = new Rect(2000, 2000, -2000, -2000);
		// Each rect widens the running bounds by 3 pixels of margin per side; the 2000/-2000 start
		// means the first rect always replaces it. With an empty viewRect the bounds stay at that
		// start.
		for (int i = 0; i < viewRect.Length; i++) { //0(width/height) then 1(x/y)
			if (viewRect[i].x < totalRect.x) { //0
				// Moving the left edge left keeps the old right edge fixed, so the width grows by
				// the same amount the x shrinks.
				totalRect.width = totalRect.width + totalRect.x - viewRect[i].x + 3;
				totalRect.x = viewRect[i].x - 3;
			}
			if (viewRect[i].y < totalRect.y) { //1
				totalRect.height = totalRect.height + totalRect.y - viewRect[i].y + 3;
				totalRect.y = viewRect[i].y - 3;
			}
			if (viewRect[i].x + viewRect[i].width > totalRect.x + totalRect.width) { //0
				totalRect.width = viewRect[i].x + viewRect[i].width + 3 - totalRect.x;
			}
			if (viewRect[i].y + viewRect[i].height > totalRect.y + totalRect.height) { //1
				totalRect.height = viewRect[i].y + viewRect[i].height + 3 - totalRect.y;
			}
		}

		//Add the top and bottom area, set up the scroll window
		totalRect.y = totalRect.y - 25;
		// The bounds grow 25 pixels upward for the heading strip; the scroll area then starts
		// below it and leaves 5 pixels at the bottom.
		totalRect.height = totalRect.height + 25;
		scrollRect = totalRect;
		scrollRect.y += 25;
		scrollRect.height -= 30;
		// Extra 17 pixels of width leave room for the vertical scrollbar.
		scrollRect.width += 17;

		displayBkg = Resources.Load("UI/ReadoutBKGBlack") as Texture2D;
		animMode = 1;
		animTime = Time.time + initDelay;
		initTime = Time.time + initDelay;
	}

	public void SetHeader(string[] @params) {
		if (@params[0] == GUIID) {
			heading = @params[1];
		}
	}
	public void SetHidden(string @params) { //GUIID or category
		if (@params == GUIID) {
			hide = true;
		}
	}
	public void SetShown(string @params) {
		if (@params == GUIID) {
			hide = false;
		}
	}
	public void InitReadout(string[] @params) {

		if (@params[0] == GUIID) { //if this message is for this gui

			// A message whose text matches the last one received is ignored, so repeated sends do
			// not restart the reveal animation.
			if (last[1] != @params[1] || last[2] != @params[2]) {
				ttext[0] = @params[1];
				Debug.Log("(GUIMissionlist) length = " + ttext[0].Length);
				ttext[1] = @params[2];
				// Each '[' in the first column counts as one mission item, so "a[b[c" gives
				// itemCount 2; with no '[' the count is 0.
				string[] itemParts = ttext[0].Split('[');
				itemCount = 0;
				if (itemParts.Length > 0) {
					itemCount = itemParts.Length - 1;
				}
				nextRefresh = Time.time;
				bool hasText = ttext[0].Length > 3;
				step[0] = 0;
				step[1] = 0;
				// Text of 3 characters or fewer is treated as empty, which hides and closes the
				// panel.
				hide = (ttext[0].Length <= 3); //Relies on an empty screen having a screen length of 3
				isOpen = hasText;
				animTime = Time.time + initDelay;
				print("isOpen:" + isOpen);
				clearAll = true;
				fieldheight = ttext[0].Split('\n').Length;

				// The second column is padded with newlines until it has as many lines as the
				// first, e.g. 5 lines against 2 gets 3 more, so both columns line up row by row.
				int valueLines = ttext[1].Split('\n').Length;
				if (valueLines < fieldheight) {
					string s = ttext[1];
					for (; valueLines < fieldheight; valueLines++) {
						s += "\n";
					}
					ttext[1] = s;
				}
				// The message array itself is stored, so later changes to it by the sender also
				// change this comparison.
				last = @params;
			}
		}
	}

	public void OnGUI() {
		if (Time.time < initTime) {
			return;
		}
		//Stays closed until InitReadout brings a list
		if (hide || !isOpen) {
			return;
		}
		GUI.skin = skin;
		GUI.depth = -1;
		if (animMode > 0 && framed) {
			//Open the frame from a 2 pixel strip over one second, then draw the list
			float t = 1;
			float elapsed = Time.time - animTime;
			if (elapsed > 1) {
				animMode = 0;
			} else {
				t = 0.5f - 0.5f * Mathf.Cos(elapsed * Mathf.PI);
				t = 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
			}
			GUI_tools.GUI_NiceRect(RectLerp(new Rect(totalRect.x, totalRect.y, totalRect.width, 2), totalRect, t), displayBkg);
			return;
		}
		if (framed) {
			GUI_tools.GUI_NiceRect(totalRect, displayBkg);
		}
		GUI.Label(new Rect(totalRect.x + 10, totalRect.y + 3, totalRect.width - 20, 22), heading, GUI.skin.customStyles[7]);
		string[] left = ttext[0].Split('\n');
		string[] right = ttext[1].Split('\n');
		GUIStyle style = GUI.skin.customStyles[displayStyle[0]];
		//Lines are 17 pixels apart, placed in the scroll area's own coordinates
		float x = viewRect[0].x - scrollRect.x;
		float y = viewRect[0].y - scrollRect.y;
		scrollPos = GUI.BeginScrollView(scrollRect, scrollPos, new Rect(0, 0, scrollRect.width - 20, y + left.Length * 17));
		buttonList.Clear();
		for (int i = 0; i < left.Length; i++) {
			Rect line = new Rect(x, y + i * 17, viewRect[0].width, 17);
			string text = left[i];
			int close = text.IndexOf(']');
			//An entry starts at its "$[icon|method|id]" line and runs to the next entry
			if (text.StartsWith("$[") && close > 0) {
				buttonList.Add(line);
				Texture2D icon = findIcon(text.Substring(2, close - 2).Split('|')[0]);
				if (icon != null) {
					GUI.DrawTexture(new Rect(line.x, line.y, 34, 34), icon);
				}
				text = text.Substring(close + 1);
			} else if (buttonList.Count > 0) {
				Rect entry = buttonList[buttonList.Count - 1];
				entry.height += 17;
				buttonList[buttonList.Count - 1] = entry;
			}
			if (text.Trim().Length > 0) {
				style.alignment = TextAnchor.MiddleLeft;
				GUI.Label(new Rect(line.x + 40, line.y, line.width - 40, 17), text, style);
			}
			if (i < right.Length && right[i].Trim().Length > 0) {
				style.alignment = TextAnchor.MiddleRight;
				GUI.Label(line, right[i], style);
			}
		}
		//Clicking an entry sends its buttonAction split on '|' to the method it names, e.g. playermission reads the id at index 2
		for (int b = 0; b < buttonList.Count && b < buttonAction.Count; b++) {
			string[] parts = buttonAction[b].Split('|');
			if (GUI.Button(buttonList[b], string.Empty, GUIStyle.none) && parts.Length > 1) {
				GameMaster.playSound("button2");
				SendMessage(parts[1], parts);
			}
		}
		GUI.EndScrollView(true);
	}

	private Texture2D findIcon(string name) {
		// Linear search by texture name; returns null when no icon matches.
		for (int i = 0; i < iconLib.Length; i++) {
			if (iconLib[i].name == name) {
				return iconLib[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Linear blend of every field; t above 1 or below 0 goes past either rect.
	/// </summary>
	private Rect RectLerp(Rect rect1, Rect rect2, float t) { //0=rect1, 1 = rect2
		return new Rect(rect2.x * t + rect1.x * (1 - t), rect2.y * t + rect1.y * (1 - t), rect2.width * t + rect1.width * (1 - t), rect2.height * t + rect1.height * (1 - t));
	}
	public void InitButtons(List<string> param) {
		buttonAction = param;
	}
}
