/*
 * Draws a scrolling readout panel with Unity's immediate-mode GUI, timed with real time so it
 * animates even when game time is paused. Start loads shared textures once, sizes the panel around
 * the viewRect boxes plus a 25-pixel heading strip, and schedules the opening after initDelay.
 * InitReadout supplies left and right columns of newline-separated text. DrawFacilities turns them
 * into clickable rows keyed by InitButtons; a row click sends SelectFactory. A click outside sends
 * HideReadoutDetail, and at tutorial step 68 a fixed problem list replaces the rows.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using System.Collections.Generic;

[System.Serializable]
public partial class GUIMission : MonoBehaviour
{
	
	public string GUIID;
	public float initDelay;
	private float initTime;
	/// <summary>
	/// Two columns from InitReadout: [0] is the left text and [1] the right text, padded to the
	/// same line count.
	/// </summary>
	private string[] ttext;
	public string heading;
	private string[] tdisplay;
	private string[] tappend;
	public Rect[] viewRect;
	public int[] displayStyle;
	public bool singleColumn;
	public bool expandable;
	public bool startClosed;
	public bool framed;
	public float redrawDelay;
	private bool isOpen;
	public bool hide;
	public bool scrolling;
	private Vector2 scrollPos;
	private int[] step;
	private int segment;
	private int[] lineNum;
	public GUISkin skin;
	public float drawSpeed;
	private float nextRefresh;
	private bool clearAll;
	private bool newLine;
	private Rect totalRect;
	private Rect scrollRect;
	private List<Texture2D> icons;
	private List<Texture2D> iconsUpgrade;
	private List<Rect> iconPos;
	private List<string[]> iconMessage;
	private List<string> iconColor;
	[NonSerialized]
	private static Texture2D[] iconLib;
	[NonSerialized]
	private static Texture2D[] UITextures;
	private Texture2D displayBkg;
	public Texture2D whiteRect;
	private float animTime;
	private int animMode;
	private int fieldheight;
	public Color[] colorModes;
	/// <summary>
	/// Click rectangles of the rows built in the current OnGUI pass, in row order.
	/// </summary>
	private List<Rect> buttonList;
	/// <summary>
	/// Row keys from InitButtons; entry n is sent for row n.
	/// </summary>
	public List<string> buttonAction;
	/// <summary>
	/// Number of '[' characters in the left text, counted by InitReadout; it bounds the rows of the
	/// tutorial list.
	/// </summary>
	public int itemCount;
	/// <summary>
	/// Previous InitReadout params; it starts as three nulls, so the first call with text always
	/// counts as new.
	/// </summary>
	private string[] last;
	public GUIMission()
	{
		this.GUIID = "Heading";
		this.ttext = new string[]{string.Empty, string.Empty};
		this.heading = string.Empty;
		this.tdisplay = new string[]{string.Empty, string.Empty};
		this.tappend = new string[]{string.Empty, string.Empty};
		this.expandable = true;
		this.framed = true;
		this.redrawDelay = 60;
		this.isOpen = true;
		this.scrollPos = new Vector2(0, 0);
		this.step = new int[2];
		this.drawSpeed = 0.01f;
		this.icons = new List<Texture2D>();
		this.iconsUpgrade = new List<Texture2D>();
		this.iconPos = new List<Rect>();
		this.iconMessage = new List<string[]>();
		this.iconColor = new List<string>();
		this.animTime = -1;
		this.animMode = -1;
		this.buttonList = new List<Rect>();
		this.buttonAction = new List<string>();
		this.last = new string[3];
	}

	public virtual void Start()
	{
		this.nextRefresh = -1;
		this.clearAll = false;
		this.newLine = true;
		this.isOpen = !this.startClosed;
		// Forces redrawDelay to 60, replacing any value set on the component.
		this.redrawDelay = 60;
		if (RuntimeServices.op_Equality(iconLib, (Texture2D[])null))
		{
			UnityEngine.Object[] loadedTextures = Resources.LoadAll("icons", typeof(Texture2D));
			iconLib = new Texture2D[loadedTextures.Length];
			int i = 0;
			while (i < loadedTextures.Length)
			{
				iconLib[i] = loadedTextures[i] as Texture2D;
				i = i + 1;
			}
			loadedTextures = Resources.LoadAll("UI", typeof(Texture2D));
			UITextures = new Texture2D[loadedTextures.Length];
			i = 0;
			while (i < loadedTextures.Length)
			{
				UITextures[i] = loadedTextures[i] as Texture2D;
				i = i + 1;
			}
		}
		// Starts inverted so the first viewRect box always widens it, and each box adds a 3-pixel
		// margin; one box at (100, 200) sized 50 by 40 gives (97, 197) sized 56 by 46.
		this.totalRect = new Rect(2000, 2000, -2000, -2000);
		int viewIndex = 0;
		while (viewIndex < this.viewRect.Length)
		{
			if (this.viewRect[viewIndex].x < this.totalRect.x)
			{
				this.totalRect.width = this.totalRect.width + this.totalRect.x - this.viewRect[viewIndex].x + 3;
				this.totalRect.x = this.viewRect[viewIndex].x - 3;
			}
			if (this.viewRect[viewIndex].y < this.totalRect.y)
			{
				this.totalRect.height = this.totalRect.height + this.totalRect.y - this.viewRect[viewIndex].y + 3;
				this.totalRect.y = this.viewRect[viewIndex].y - 3;
			}
			if (this.viewRect[viewIndex].x + this.viewRect[viewIndex].width > this.totalRect.x + this.totalRect.width)
			{
				this.totalRect.width = this.viewRect[viewIndex].x + this.viewRect[viewIndex].width + 3 - this.totalRect.x;
			}
			if (this.viewRect[viewIndex].y + this.viewRect[viewIndex].height > this.totalRect.y + this.totalRect.height)
			{
				this.totalRect.height = this.viewRect[viewIndex].y + this.viewRect[viewIndex].height + 3 - this.totalRect.y;
			}
			viewIndex = viewIndex + 1;
		}
		// The panel is raised 25 pixels for the heading strip. The scroll area starts under that
		// strip, stops 5 pixels short of the bottom and is 17 pixels wider.
		this.totalRect.y = this.totalRect.y - 25;
		this.totalRect.height = this.totalRect.height + 25;
		this.scrollRect = this.totalRect;
		this.scrollRect.y = this.scrollRect.y + 25;
		this.scrollRect.height = this.scrollRect.height - 30;
		this.scrollRect.width = this.scrollRect.width + 17;
		this.displayBkg = Resources.Load("UI/ReadoutBKGBlack") as Texture2D;
		this.animMode = 1;
		// Real time is used so initDelay and the animation run even while Time.timeScale is 0.
		this.animTime = Time.realtimeSinceStartup + this.initDelay;
		this.initTime = Time.realtimeSinceStartup + this.initDelay;
	}

	public virtual void SetHeader( string[] @params)
	{
		if (@params[0] == this.GUIID)
		{
			this.heading = @params[1];
		}
	}

	public virtual void SetHidden( string @params)
	{
		if (@params == this.GUIID)
		{
			this.hide = true;
		}
	}

	public virtual void SetShown( string @params)
	{
		if (@params == this.GUIID)
		{
			this.hide = false;
		}
	}

	public virtual void InitReadout(string[] @params)
	{
		// Only messages for this GUIID are handled, and the text is rebuilt only when either
		// column differs from the previous call.
		if (@params[0] == this.GUIID)
		{
			if (this.last[1] != @params[1] || this.last[2] != @params[2])
			{
				MonoBehaviour.print("Init GUIMission- Something new - :" + @params[1] + " Time=" + Time.realtimeSinceStartup);
				this.ttext[0] = @params[1];
				this.ttext[1] = @params[2];
				Debug.Log("[GUIMission] text is:" + @params[1]);
				// Splitting on '[' gives one more part than there are '[' characters: "a[x]b[y]"
				// yields three parts, so itemCount is 2.
				string[] itemParts = this.ttext[0].Split(new char[]{(char)91});
				this.itemCount = 0;
				if (itemParts.Length > 0)
				{
					this.itemCount = itemParts.Length - 1;
				}
				this.nextRefresh = -1;
				this.step[0] = 0;
				this.step[1] = 0;
				this.isOpen = true;
				this.clearAll = true;
				// If the left text has 3 lines and the right 1, two newlines are appended so both
				// columns split into 3 lines.
				this.fieldheight = this.ttext[0].Split(new char[]{(char)10}).Length;
				int valueLines = this.ttext[1].Split(new char[]{(char)10}).Length;
				if (valueLines < this.fieldheight)
				{
					string paddedValue = this.ttext[1];
					while (valueLines < this.fieldheight)
					{
						paddedValue = paddedValue + "\n";
						valueLines = valueLines + 1;
					}
					this.ttext[1] = paddedValue;
				}
			}
			// Stored even when nothing changed, so the next comparison is against this call.
			this.last = @params;
		}
	}

	public virtual void forceRefresh( string inguid)
	{
		// Acts only for this panel's GUIID.
		if (inguid == this.GUIID)
		{
			this.nextRefresh = -1;
			this.clearAll = true;
		}
	}

	public virtual void OnGUI()
	{
		if (Time.realtimeSinceStartup >= this.initTime)
		{
			if (this.hide)
			{
				return;
			}
			GUI.skin = this.skin;
			GUI.depth = -1;
			int i = default(int);
			float t = default(float);
			string lineText;
			string rowColor = null;
			// While animating, only the frame is drawn: it grows from a 2-pixel strip to the full
			// panel over one second, eased by applying the cosine curve twice.
			if ((this.animMode > 0 && this.framed))
			{
				if (this.animMode == 1)
				{
					float elapsed = Time.realtimeSinceStartup - this.animTime;
					if (elapsed > 1)
					{
						t = 1;
						this.animMode = 0;
					}
					else
					{
						t = 0.5f - 0.5f * Mathf.Cos(elapsed * Mathf.PI);
						t = 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
					}
				}
				else if (this.animMode == 2)
				{
					float remaining = 1 - (Time.realtimeSinceStartup - this.animTime);
					if (remaining < 0)
					{
						t = 0;
						this.animMode = 0;
					}
					else
					{
						t = 0.5f - 0.5f * Mathf.Cos(remaining * Mathf.PI);
						t = 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
					}
				}
				Rect startRect = new Rect(this.totalRect.x, this.totalRect.y, this.totalRect.width, 2);
				Rect drawnRect = this.RectLerp(startRect, this.totalRect, t);
				GUI_tools.GUI_NiceRect(drawnRect, this.displayBkg);
			}
			else
			{
				// Only tutorial step 68 keeps the old problem rows below; otherwise the facility
				// rows MainGame sends are drawn.
				if (!GameMaster.isTutorial || GameMaster.tutorialStep != 68)
				{
					this.DrawFacilities();
				}
				else
				if (this.ttext.Length > 0)
				{
					GUI.skin.customStyles[0].alignment = TextAnchor.MiddleLeft;
					GUI.skin.customStyles[0].fontSize = 12;
					GUI.skin.customStyles[1].alignment = TextAnchor.MiddleLeft;
					GUI.skin.customStyles[1].fontSize = 12;
					GUI.skin.customStyles[2].fontSize = 12;
					GUI.skin.customStyles[2].alignment = TextAnchor.MiddleLeft;
					GUI.skin.customStyles[3].alignment = TextAnchor.MiddleLeft;
					GUI.skin.customStyles[3].fontSize = 12;
					GUI.skin.customStyles[3].normal.textColor = new Color(1, 1, 1, 1);
					this.buttonList.Clear();
					string rowTitle = string.Empty;
					string rowDescription = string.Empty;
					GUI_tools.GUI_NiceRect(this.totalRect, this.displayBkg);
					lineText = "WELCOME TO PRIMORDIAL SOUP";
					GUI.Label(new Rect(this.totalRect.x + 15, this.totalRect.y + 20, this.totalRect.width - 30, 25), lineText, GUI.skin.customStyles[7]);
					object[] quarterParts = new object[6];
					quarterParts[0] = "QUARTER: ";
					// The quarter is shown one-based: currentStats[0] of 0 reads "QUARTER: 1 of"
					// MaxIterations.
					quarterParts[1] = GameMaster.currentStats[0] + 1;
					quarterParts[2] = " of ";
					quarterParts[3] = GameMaster.MaxIterations;
					quarterParts[4] = " | TREND: ";
					quarterParts[5] = GameMaster.trendString;
					lineText = string.Concat(quarterParts) + " " + GameMaster.trendPercent + "% " + GameMaster.trend;
					GUI.Label(new Rect(this.totalRect.x + 15, (this.totalRect.y + this.totalRect.height) - 30, this.totalRect.width - 30, 25), lineText, GUI.skin.customStyles[7]);
					// Content height is the left text's line count plus four lines, 17 pixels
					// each.
					this.scrollPos = GUI.BeginScrollView(this.scrollRect, this.scrollPos, new Rect(0, 0, this.scrollRect.width - 20, (this.linecount(this.ttext[0]) + 4) * 17));

					i = 0;
					while (i < this.itemCount)
					{
						bool upgradeAvailable = false;
						if (!GameMaster.isTutorial)
						{
							if (i < GameMaster.problemNames.Length)
							{
								rowTitle = GameMaster.problemNames[i];
								rowDescription = GameMaster.properties[GameMaster.problemNames[i]][0];
								upgradeAvailable = (bool)(GameMaster.properties[GameMaster.problemNames[i]][2][0]);
							}
						}
						else
						{
							// Tutorial steps 41 and 68 show fixed titles with the first problem's
							// description; rows past the end of problemNames keep the previous
							// row's description.
							if (GameMaster.tutorialStep == 41)
							{
								rowTitle = "High Water";
								if (i < GameMaster.problemNames.Length)
								{
									rowDescription = GameMaster.properties[GameMaster.problemNames[0]][0];
									upgradeAvailable = (bool)(GameMaster.properties[GameMaster.problemNames[i]][2][0]);
								}
							}
							if (GameMaster.tutorialStep == 68)
							{
								rowTitle = "Robot Death";
								if (i < GameMaster.problemNames.Length)
								{
									rowDescription = GameMaster.properties[GameMaster.problemNames[0]][0];
									upgradeAvailable = (bool)(GameMaster.properties[GameMaster.problemNames[i]][2][0]);
								}
								// Rows are only drawn once rowColor is "red", set only at tutorial
								// step 68; it stays set for later rows in the same pass.
								rowColor = "red";
							}
						}
						if (rowColor == "red")
						{
							if (i > 0)
							{
								GUI.DrawTexture(new Rect(this.scrollRect.x, (this.scrollRect.y + (3 * 17)) + (i - 1) * 25, this.scrollRect.width - 20, 50), this.whiteRect);
							}
							// Row i's title sits at 51 + 25i + 2 and its description 17 pixels
							// lower, so row 2 lands at 103 and 120.
							GUI.Label(new Rect(20, ((3 * 17) + (i * 25)) + 2, this.totalRect.width, 20), rowTitle, GUI.skin.customStyles[3]);
							GUI.Label(new Rect(20, (((3 * 17) + (i * 25)) + 2) + 17, this.totalRect.width, 20), rowDescription, GUI.skin.customStyles[4]);
							if (upgradeAvailable)
							{
								GUI.Label(new Rect(20, ((3 * 17) + (i * 25)) + 8, this.scrollRect.width - 60, 20), "Armament Upgrade Available", GUI.skin.customStyles[8]);
							}
							else
							{
								GUI.Label(new Rect(20, ((3 * 17) + (i * 25)) + 8, this.scrollRect.width - 60, 20), "Generating and supplying content", GUI.skin.customStyles[8]);
							}
						}
						i = i + 1;
					}
					GUI.EndScrollView(true);
				}
				// This click-outside test and the wheel scrolling below apply to both the facility
				// view and the tutorial list.
				if (Input.GetMouseButton(0))
				{
					if (!GUI_tools.Inside(this.totalRect))
					{
						this.SendMessage("HideReadoutDetail", this.GUIID);
					}
				}
				// Each wheel event inside the scroll area moves 10 pixels; scrolling up stops at
				// 0, and scrolling down has no limit here.
				if ((Input.mouseScrollDelta.y > 0 && GUI_tools.Inside(this.scrollRect)))
				{
					this.scrollPos.y = Mathf.Max(this.scrollPos.y - 10, 0);
				}
				if ((Input.mouseScrollDelta.y < 0 && GUI_tools.Inside(this.scrollRect)))
				{
					this.scrollPos.y = this.scrollPos.y + 10;
				}
			}
		}
	}

	/// <summary>
	/// Draws the facility rows of InitReadout, 17 pixels a line: a line starting with "$" begins a
	/// selectable row and "!" an unavailable one, followed by "[type|colour]" for its icon. Rows are
	/// counted in order, so row n's key is buttonAction[n]; clicking a row sends it to SelectFactory,
	/// whose panel shows an unavailable row's missing requirements.
	/// </summary>
	private void DrawFacilities()
	{
		GUI_tools.GUI_NiceRect(this.totalRect, this.displayBkg);
		GUI.Label(new Rect(this.totalRect.x + 10, this.totalRect.y + 3, this.totalRect.width - 20, 22), this.heading, GUI.skin.customStyles[7]);
		string[] left = this.ttext[0].Split(new char[]{'\n'});
		string[] right = this.ttext[1].Split(new char[]{'\n'});
		// style is the skin's shared GUIStyle, so the alignments set below stay on it after this
		// method.
		GUIStyle style = GUI.skin.customStyles[this.displayStyle[0]];
		float x = this.viewRect[0].x - this.scrollRect.x;
		float y = this.viewRect[0].y - this.scrollRect.y;
		this.scrollPos = GUI.BeginScrollView(this.scrollRect, this.scrollPos, new Rect(0, 0, this.scrollRect.width - 20, y + left.Length * 17));
		this.buttonList.Clear();
		int i = 0;
		while (i < left.Length)
		{
			Rect line = new Rect(x, y + i * 17, this.viewRect[0].width, 17);
			string text = left[i];
			// The right column may be shorter; its missing lines count as empty.
			string rightText = i < right.Length ? right[i] : string.Empty;
			if (text.StartsWith("$") || text.StartsWith("!"))
			{
				// A marked line opens a new row whose click area starts as this single line.
				this.buttonList.Add(line);
				text = text.Substring(1);
				// A marker on the matching right-hand line is dropped too, so it is never shown.
				if (rightText.StartsWith("$") || rightText.StartsWith("!"))
				{
					rightText = rightText.Substring(1);
				}
				int close = text.IndexOf(']');
				// "$[abc|green]Name" draws icon abc tinted green and leaves "Name" as the text;
				// other colour words leave GUI.color unchanged.
				if (text.StartsWith("[") && close > 0)
				{
					string[] icon = text.Substring(1, close - 1).Split(new char[]{'|'});
					Texture2D tex = this.findIcon(icon[0]);
					// findIcon returns null for unknown names, so the icon is skipped, but the
					// bracket part is still cut from the text.
					if (tex != null)
					{
						if (icon.Length > 1)
						{
							switch (icon[1])
							{
								case "green": GUI.color = Color.green; break;
								case "blue": GUI.color = Color.blue; break;
								case "red": GUI.color = Color.red; break;
								case "grey": GUI.color = Color.grey; break;
							}
						}
						// The icon is 34 pixels square, two text lines tall, and the text starts
						// 40 pixels to its right.
						GUI.DrawTexture(new Rect(line.x, line.y, 34, 34), tex);
						// Reset so later GUI drawing is not tinted.
						GUI.color = Color.white;
					}
					text = text.Substring(close + 1);
				}
			}
			else if (this.buttonList.Count > 0)
			{
				// Unmarked lines extend the last row's click area by 17 pixels, so a click on any
				// line of a multi-line row selects it; lines before the first marker belong to no
				// row.
				Rect row = this.buttonList[this.buttonList.Count - 1];
				row.height = row.height + 17;
				this.buttonList[this.buttonList.Count - 1] = row;
			}
			if (text.Trim().Length > 0)
			{
				style.alignment = TextAnchor.MiddleLeft;
				GUI.Label(new Rect(line.x + 40, line.y, line.width - 40, 17), text, style);
			}
			if (rightText.Trim().Length > 0)
			{
				style.alignment = TextAnchor.MiddleRight;
				GUI.Label(line, rightText, style);
			}
			i = i + 1;
		}
		i = 0;
		// Invisible buttons cover the rows. Rows beyond the end of buttonAction get no button, and
		// extra keys are ignored.
		while (i < this.buttonList.Count && i < this.buttonAction.Count)
		{
			if (GUI.Button(this.buttonList[i], string.Empty, GUIStyle.none))
			{
				GameMaster.playSound("button2");
				this.SendMessage("SelectFactory", this.buttonAction[i]);
			}
			i = i + 1;
		}
		GUI.EndScrollView(true);
	}

	/// <summary>
	/// Linear search by exact name; returns null when no texture matches.
	/// </summary>
	private Texture2D findIcon( string name)
	{
		int i = 0;
		int j = iconLib.Length;
		for (; i < j; i++)
		{
			if (iconLib[i].name == name)
			{
				return iconLib[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Component-wise linear blend: t = 0 gives rect1 and t = 1 gives rect2.
	/// </summary>
	private Rect RectLerp( Rect rect1,  Rect rect2,  float t)
	{
		return new Rect(rect2.x * t + rect1.x * (1 - t), rect2.y * t + rect1.y * (1 - t), rect2.width * t + rect1.width * (1 - t), rect2.height * t + rect1.height * (1 - t));
	}

	/// <summary>
	/// Keeps the caller's list itself, and its order must match the order of the marked rows in the
	/// left text.
	/// </summary>
	public virtual void InitButtons(List<string> param)
	{
		this.buttonAction = param;
	}

}
