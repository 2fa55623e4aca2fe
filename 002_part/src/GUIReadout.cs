using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GUIReadout : MonoBehaviour {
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
	private bool isOpen = true;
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
	public static Texture2D[] iconLib = null; //This contains a list of all the icons
	[System.NonSerialized]
	private static Texture2D[] UITextures = null; //This contains a list of all the interface textures
	private Texture2D displayBkg;
	private float animTime = -1;
	private int animMode = -1;
	private int fieldheight;
	private int ScreenAnchorX = 0;
	private int ScreenAnchorY = 0;

	private Vector2 lastScreenSize = new Vector2(0, 0);
	private string[] last = new string[3];

	public void Start() {
		nextRefresh = -1;
		clearAll = false;
		newLine = true;
		isOpen = !startClosed;

		//Load all of the icons
		if (iconLib == null) { //Only Load them if this is the first GUIListScreen to exist on this level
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
		// Bounds include a 3 pixel margin around every view rect; with no rects the 2000/-2000
		// start stays in place.
		for (int i = 0; i < viewRect.Length; i++) { //0(width/height) then 1(x/y)
			if (viewRect[i].x < totalRect.x) { //0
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

		// Layout is authored for a 900x550 screen; autoAnchor shifts it from that size to the real
		// one.
		lastScreenSize = new Vector2(900, 550);
		// Anchoring runs before the heading strip is added below, so the quarter and two-thirds
		// tests use the bare view bounds.
		autoAnchor();

		totalRect.y -= 25;
		totalRect.height += 25;
		scrollRect = totalRect;
		scrollRect.y += 25;
		// The scroll area starts below the heading strip and leaves 5 pixels at the bottom, as
		// autoAnchor rebuilds it after a resize.
		scrollRect.height -= 30;
		scrollRect.width += 0;

		displayBkg = Resources.Load("UI/ReadoutBKGBlack") as Texture2D;
		animMode = 1;
		animTime = Time.time + initDelay;
		initTime = Time.time + initDelay;
	}

	public void autoAnchor() {
		// Nothing moves when the screen size is unchanged, so calling this every frame costs only
		// the comparison.
		if (Screen.width == lastScreenSize.x && Screen.height == lastScreenSize.y) {
			return;
		}
		float x = 0;
		float y = 0;
		// Panels starting in the left quarter stay put. Others ending within two-thirds of the
		// width are centred and move by half the growth; the rest stick to the right edge. E.g.
		// from 900 to 1300 wide a centred panel moves 200, a right-hand one 400.
		if (totalRect.x > lastScreenSize.x / 4) { //if outside left 25%
			if (totalRect.x + totalRect.width <= 2 * lastScreenSize.x / 3) {
				x = (Screen.width - lastScreenSize.x) / 2;
			} else {
				x = Screen.width - lastScreenSize.x;
			}
		}
		if (totalRect.y > lastScreenSize.y / 4) {
			if (totalRect.y + totalRect.height <= 2 * lastScreenSize.y / 3) {
				y = (Screen.height - lastScreenSize.y) / 2;
			} else {
				y = Screen.height - lastScreenSize.y;
			}
		}
		totalRect.x += x;
		totalRect.y += y;
		// View rects, icon positions and bounds all get the same offset, so their layout relative
		// to each other is kept.
		for (int i = 0; i < viewRect.Length; i++) { //0(width/height) then 1(x/y)
			viewRect[i].x += x;
			viewRect[i].y += y;
		}
		if (icons.Count > 0) { //remember that iconPos is simply the amount tocenter of screen
			for (int i = 0; i < icons.Count; i++) {
				Rect shifted = iconPos[i];
				shifted.x += x;
				shifted.y += y;
				iconPos[i] = shifted;
			}
		}

		scrollRect = totalRect;
		scrollRect.y += 25;
		scrollRect.height -= 30;
		scrollRect.width += 0;
		// Storing the new size makes each later shift relative to the last one, not to the
		// authored size.
		lastScreenSize = new Vector2(Screen.width, Screen.height);
		// Forces a redraw right away at the new position.
		nextRefresh = Time.time;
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
			if (last[1] != @params[1] || last[2] != @params[2]) {
				ttext[0] = @params[1];
				ttext[1] = @params[2];
				nextRefresh = Time.time;
				bool hasText = ttext[0].Length > 3;
				step[0] = 0;
				step[1] = 0;
				// Text of 3 characters or fewer counts as empty and hides the panel.
				hide = (ttext[0].Length <= 3); //Relies on an empty screen having a screen length of 3
				isOpen = hasText;
				clearAll = true;
				fieldheight = ttext[0].Split('\n').Length;

				// The second column is padded with newlines to the first column's line count so
				// rows stay aligned.
				int valueLines = ttext[1].Split('\n').Length;
				if (valueLines < fieldheight) {
					string s = ttext[1];
					for (; valueLines < fieldheight; valueLines++) {
						s += "\n";
					}
					ttext[1] = s;
				}
				last = @params;
			}
		}
	}

	public void OnGUI() {
		if (Time.time < initTime) {
			return;
		}
		//Like InitReadout, text of 3 characters or fewer (or none yet) counts as an empty screen
		if (hide || ttext[0].Length <= 3) {
			return;
		}
		autoAnchor();
		GUI.skin = skin;
		GUI.depth = -1;
		if (animMode > 0 && framed) {
			//Open the frame from a 2 pixel strip over one second, then draw the text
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
		//Each column of InitReadout goes in its own view rect, one line every 17 pixels; a line starting with "[icon]" shows that icon before its text
		for (int c = 0; c < ttext.Length && c < viewRect.Length; c++) {
			GUIStyle style = GUI.skin.customStyles[displayStyle[Mathf.Min(c, displayStyle.Length - 1)]];
			string[] lines = ttext[c].Split('\n');
			for (int i = 0; i < lines.Length; i++) {
				Rect line = new Rect(viewRect[c].x, viewRect[c].y + i * 17, viewRect[c].width, 17);
				string text = lines[i];
				int close = text.IndexOf(']');
				if (text.StartsWith("[") && close > 0) {
					Texture2D icon = findIcon(text.Substring(1, close - 1).Split('|')[0]);
					if (icon != null) {
						GUI.DrawTexture(new Rect(line.x, line.y, 17, 17), icon);
					}
					text = text.Substring(close + 1);
					line.x += 20;
					line.width -= 20;
				}
				if (text.Trim().Length > 0) {
					GUI.Label(line, text, style);
				}
			}
		}
	}

	private Texture2D findIcon(string name) {
		for (int i = 0; i < iconLib.Length; i++) {
			if (iconLib[i].name == name) {
				return iconLib[i];
			}
		}
		return null;
	}
	private Rect RectLerp(Rect rect1, Rect rect2, float t) { //0=rect1, 1 = rect2
		return new Rect(rect2.x * t + rect1.x * (1 - t), rect2.y * t + rect1.y * (1 - t), rect2.width * t + rect1.width * (1 - t), rect2.height * t + rect1.height * (1 - t));
	}
}
