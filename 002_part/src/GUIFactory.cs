/*
 * Draws a configurable panel with Unity's immediate-mode GUI. Start loads the shared icon and UI
 * texture sets once, takes the panel rectangle from UIRect[0] and schedules an opening animation
 * after initDelay. InitFactoryDisplay supplies the content array. Its first entry names the
 * background texture, and each later entry is drawn in its UIRect slot as the matching UIConfig
 * code says. Buttons forward their message through SendMessage, and clicking outside the panel
 * sends HideFactoryDetail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class GUIFactory : MonoBehaviour
{
	public string GUIID;
	public float initDelay;
	private float initTime;
	/// <summary>
	/// Content from InitFactoryDisplay: index 0 names the background texture, and indices 1 and up
	/// are the items OnGUI draws.
	/// </summary>
	private string[] ttext;
	public string heading;
	private string[] tdisplay;
	private string[] tappend;
	public Rect[] viewRect;
	public Rect[] UIRect;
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
	private List<Rect> iconPos;
	private List<string[]> iconMessage;
	[NonSerialized]
	private static Texture2D[] iconLib;
	[NonSerialized]
	private static Texture2D[] UITextures;
	private Texture2D displayBkg;
	private float animTime;
	/// <summary>
	/// 1 plays the opening animation and 2 the closing one; at 0 the animation is done and content
	/// is drawn.
	/// </summary>
	private int animMode;
	private int fieldheight;
	public Color[] colorModes;
	private List<Rect> buttonList;
	public List<string> buttonAction;
	private string[] last;
	private Texture2D largeIcon;
	/// <summary>
	/// Draw codes, parallel to ttext and UIRect: the first character picks the item kind; for
	/// labels the second gives alignment and the next two the font size.
	/// </summary>
	public string[] UIConfig;
	public GUIFactory()
	{
		this.GUIID = "Heading";
		this.ttext = new string[]{string.Empty, string.Empty};
		this.heading = string.Empty;
		this.tdisplay = new string[]{string.Empty, string.Empty};
		this.tappend = new string[]{string.Empty, string.Empty};
		this.expandable = true;
		this.framed = true;
		this.redrawDelay = 5;
		this.isOpen = true;
		this.scrollPos = new Vector2(0, 0);
		this.step = new int[2];
		this.drawSpeed = 0.01f;
		this.icons = new List<Texture2D>();
		this.iconPos = new List<Rect>();
		this.iconMessage = new List<string[]>();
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
		// iconLib is static, so both texture sets are loaded only once per run, by whichever
		// instance starts first.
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
		// The rectangle used for drawing and for the click-outside test is UIRect[0].
		this.totalRect = this.UIRect[0];
		this.scrollRect = this.totalRect;
		// The scroll area starts 25 pixels below the top, ends 5 pixels above the bottom and is 17
		// pixels wider.
		this.scrollRect.y = this.scrollRect.y + 25;
		this.scrollRect.height = this.scrollRect.height - 30;
		this.scrollRect.width = this.scrollRect.width + 17;
		this.displayBkg = Resources.Load("UI/FactoryBKGBlank") as Texture2D;
		this.animMode = 1;
		// Both times are offset by initDelay, so OnGUI draws nothing until then, and the animation
		// begins when drawing does.
		this.animTime = Time.time + this.initDelay;
		this.initTime = Time.time + this.initDelay;
	}

	public virtual void SetHeader( string[] @params)
	{
		if (@params[0] == this.GUIID)
		{
			this.heading = @params[1];
		}
	}

	public virtual void SetHidden(string @params)
	{
		if (@params == this.GUIID)
		{
			this.hide = true;
		}
	}

	public virtual void SetShown(string @params)
	{
		if (@params == this.GUIID)
		{
			this.hide = false;
		}
	}

	public virtual void InitFactoryDisplay(string[] @params)
	{
		// params[0] is a texture name under the UI resources folder; it is reloaded only when it
		// differs from the current one.
		if (this.displayBkg.name != @params[0])
		{
			this.displayBkg = Resources.Load("UI/" + @params[0]) as Texture2D;
		}
		this.ttext = @params;
		this.nextRefresh = Time.time;
		this.step[0] = 0;
		this.step[1] = 0;
		this.isOpen = true;
		this.clearAll = true;
		this.last = @params;
	}

	private Texture2D findSmallIcon( string name)
	{
		// Replaces the first character with "S", so "Xabc" becomes "Sabc"; the name must not be
		// empty.
		name = "S" + name.Substring(1, name.Length - 1);
		return this.findIcon(name);
	}

	private Texture2D findIcon( string rawname)
	{
		string iconName = rawname;
		{
			int i = 0;
			int length = iconLib.Length;
			for (; i < length; i++)
			{
				if (iconLib[i].name == iconName)
				{
					return iconLib[i];
				}
			}
		}
		// Unknown names are logged and fall back to the first library texture rather than null.
		Debug.Log("GUIFactory: ICON NOT FOUND NAME=[" + iconName + "] ORIGNAME=[" + rawname + "]");
		return iconLib[0];
	}

	public virtual void OnGUI()
	{
		// Time.time is scaled game time, so a zero time scale also holds back the panel.
		if (Time.time < this.initTime)
		{
			return;
		}
		if (this.hide)
		{
			return;
		}
		GUI.skin = this.skin;
		GUI.depth = -1;
		float t = default(float);
		string alignCode = null;
		int fontSize = default(int);
		// While animating, only the growing or shrinking frame is drawn; the content appears once
		// animMode reaches 0.
		if ((this.animMode > 0 && this.framed))
		{
			if (this.animMode == 1)
			{
				float elapsed = Time.time - this.animTime;
				if (elapsed > 1)
				{
					t = 1;
					this.animMode = 0;
				}
				else
				{
					// The cosine easing is applied twice for a slower start: at 0.25 seconds the
					// first pass gives about 0.146 and the second about 0.052, while at 0.5
					// seconds both give 0.5.
					t = 0.5f - 0.5f * Mathf.Cos(elapsed * Mathf.PI);
					t = 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
				}
			}
			else if (this.animMode == 2)
			{
				float remaining = 1 - (Time.time - this.animTime);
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
			// The frame grows from a 2-pixel strip at the panel's top to the full rectangle as t
			// goes from 0 to 1.
			Rect startRect = new Rect(this.totalRect.x, this.totalRect.y, this.totalRect.width, 2);
			Rect drawnRect = this.RectLerp(startRect, this.totalRect, t);
			GUI_tools.GUI_NiceRect(drawnRect, this.displayBkg);
		}
		else
		{
			if (this.ttext.Length > 0)
			{
				GUI_tools.GUI_NiceRect(this.totalRect, this.displayBkg);
				GUI.skin.label.active.textColor = new Color(255f, 255f, 255f, 255f);
				// Index 0 holds the background name, so items start at 1; UIConfig and UIRect need
				// at least as many entries as ttext.
				int i = 1;
				while (i < this.ttext.Length)
				{
					if ((this.ttext[i] != null && this.ttext[i].Length > 0))
					{
						string itemKind = this.UIConfig[i].Substring(0, 1);
						if (itemKind == "T")
						{
							GUI.DrawTexture(this.UIRect[i], this.findSmallIcon(this.ttext[i]));
						}
						else if (itemKind == "t")
						{
							GUI.DrawTexture(this.UIRect[i], this.findIcon(this.ttext[i]));
						}
						else if (itemKind == "S")
						{
							// "Sr14" draws a right-aligned glow label at size 14, and "sl09" a
							// plain left-aligned one at size 9; other alignment letters centre.
							// The code needs four characters and two digits, or Substring or
							// int.Parse throws.
							alignCode = this.UIConfig[i].Substring(1, 1);
							fontSize = int.Parse(this.UIConfig[i].Substring(2, 2));
							if (alignCode == "r")
							{
								// Alignment and size are written onto the skin's shared custom
								// style 0, so they stay set for later users of that style.
								GUI.skin.customStyles[0].alignment = TextAnchor.UpperRight;
							}
							else
							{
								GUI.skin.customStyles[0].alignment = (!(alignCode == "l") ? TextAnchor.UpperCenter : TextAnchor.UpperLeft);
							}
							GUI.skin.customStyles[0].fontSize = fontSize;
							GUI_tools.GUILabelGlow(this.UIRect[i], this.ttext[i], GUI.skin.customStyles[0]);
						}
						else if (itemKind == "s")
						{
							alignCode = this.UIConfig[i].Substring(1, 1);
							fontSize = int.Parse(this.UIConfig[i].Substring(2, 2));
							if (alignCode == "r")
							{
								GUI.skin.customStyles[0].alignment = TextAnchor.UpperRight;
							}
							else
							{
								GUI.skin.customStyles[0].alignment = (!(alignCode == "l") ? TextAnchor.UpperCenter : TextAnchor.UpperLeft);
							}
							GUI.skin.customStyles[0].fontSize = fontSize;
							GUI.Label(this.UIRect[i], this.ttext[i], GUI.skin.customStyles[0]);
						}
						else if (itemKind == "b")
						{
							// Button text is "label|message": the part before '|' is shown, and
							// the part after names the method SendMessage calls with the whole
							// split array.
							string[] buttonParts = this.ttext[i].Split(new char[]{(char)124});
							// At tutorial step 109 the SIMULATE button's rectangle becomes the
							// tutorial highlight, and a click moves that highlight off screen.
							if (GameMaster.isTutorial && GameMaster.tutorialStep == 109 && buttonParts[0] == "SIMULATE")
							{
								GameMaster.tutorialTarget = this.UIRect[i];
								GameMaster.tutorialText = "Start the simulation";
							}
							// GUI.Button runs first, so a button without a message part is still
							// drawn, but clicking it does nothing.
							if (GUI.Button(this.UIRect[i], buttonParts[0], GUI.skin.customStyles[12]) && buttonParts.Length > 1)
							{
								if (GameMaster.isTutorial && GameMaster.tutorialStep == 109)
								{
									GameMaster.tutorialTarget.x = -1000;
								}
								GameMaster.playSound("button2");
								this.SendMessage(buttonParts[1], buttonParts);
								this.nextRefresh = 0;
							}
						}
					}
					i = i + 1;
				}
			}
			if (Input.GetMouseButton(0))
			{
				// Holding the left button anywhere outside the panel sends the hide message on
				// every frame it stays held.
				if (!GUI_tools.Inside(this.totalRect))
				{
					this.SendMessage("HideFactoryDetail", this.GUIID);
				}
			}
		}
	}

	private Rect RectLerp( Rect rect1,  Rect rect2,  float t)
	{
		// Component-wise linear blend: t = 0 gives rect1 and t = 1 gives rect2.
		return new Rect(rect2.x * t + rect1.x * (1 - t), rect2.y * t + rect1.y * (1 - t), rect2.width * t + rect1.width * (1 - t), rect2.height * t + rect1.height * (1 - t));
	}


	public virtual void InitFactoryButtons(List<string> param)
	{
		this.buttonAction = param;
	}

}
