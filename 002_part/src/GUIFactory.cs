using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

/// <summary>
/// Draws a factory panel whose items are described by UIConfig and UIRect, indexed the same as the
/// text array passed to InitFactoryDisplay.
/// </summary>
[System.Serializable]
public class GUIFactory : MonoBehaviour
{
	public string GUIID;
	public float initDelay;
	private float initTime;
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
	private int animMode;
	private int fieldheight;
	public Color[] colorModes;
	private List<Rect> buttonList;
	public List<string> buttonAction;
	private string[] last;
	private Texture2D largeIcon;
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
		// Icon and UI textures are loaded once and shared by every instance.
		if (RuntimeServices.op_Equality(iconLib, (Texture2D[])null))
		{
			UnityEngine.Object[] objArray1 = Resources.LoadAll("icons", typeof(Texture2D));
			iconLib = (Texture2D[])new Texture2D[objArray1.Length];
			int num1 = 0;
			while (num1 < objArray1.Length)
			{
				iconLib[num1] = objArray1[num1] as Texture2D;
				num1 = num1 + 1;
			}
			objArray1 = Resources.LoadAll("UI", typeof(Texture2D));
			UITextures = (Texture2D[])new Texture2D[objArray1.Length];
			num1 = 0;
			while (num1 < objArray1.Length)
			{
				UITextures[num1] = objArray1[num1] as Texture2D;
				num1 = num1 + 1;
			}
		}
		// The bounds of viewRect are accumulated with a 3-pixel margin, but the result is replaced
		// by UIRect[0] right after the loop.
		this.totalRect = new Rect(2000, 2000, -2000, -2000);
		int num2 = 0;
		while (num2 < this.viewRect.Length)
		{
			if (this.viewRect[num2].x < this.totalRect.x)
			{
				this.totalRect.width = this.totalRect.width + this.totalRect.x - this.viewRect[num2].x + 3;
				this.totalRect.x = this.viewRect[num2].x - 3;
			}
			if (this.viewRect[num2].y < this.totalRect.y)
			{
				this.totalRect.height = this.totalRect.height + this.totalRect.y - this.viewRect[num2].y + 3;
				this.totalRect.y = this.viewRect[num2].y - 3;
			}
			if (this.viewRect[num2].x + this.viewRect[num2].width > this.totalRect.x + this.totalRect.width)
			{
				this.totalRect.width = this.viewRect[num2].x + this.viewRect[num2].width + 3 - this.totalRect.x;
			}
			if (this.viewRect[num2].y + this.viewRect[num2].height > this.totalRect.y + this.totalRect.height)
			{
				this.totalRect.height = this.viewRect[num2].y + this.viewRect[num2].height + 3 - this.totalRect.y;
			}
			num2 = num2 + 1;
		}
		// UIRect[0] is the panel frame, so UIRect must hold at least one element.
		this.totalRect = this.UIRect[0];
		this.scrollRect = this.totalRect;
		// The scroll area starts 25 pixels below the frame top, ends 5 pixels above its bottom,
		// and is 17 pixels wider for the scrollbar.
		this.scrollRect.y = this.scrollRect.y + 25;
		this.scrollRect.height = this.scrollRect.height - 30;
		this.scrollRect.width = this.scrollRect.width + 17;
		this.displayBkg = Resources.Load("UI/FactoryBKGBlank") as Texture2D;
		this.animMode = 1;
		// The open animation starts after initDelay, at the same moment drawing begins.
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

	/// <summary>
	/// params[0] names the background texture under UI and is skipped when drawing, so item drawing
	/// starts at index 1.
	/// </summary>
	public virtual void InitFactoryDisplay(string[] @params)
	{
		// Reloads the background only when its name changes.
		if (this.displayBkg.name != @params[0])
		{
			this.displayBkg = Resources.Load("UI/" + @params[0]) as Texture2D;
		}
		this.ttext = @params;
		this.nextRefresh = Time.time;
		bool flag1 = true;
		bool flag2 = true;
		this.step[0] = 0;
		this.step[1] = 0;
		this.isOpen = flag2;
		this.clearAll = flag1;
		// The array is kept by reference, so later changes the caller makes to it show up here.
		this.last = @params;
	}

	private Texture2D findSmallIcon( string name)
	{
		// Swaps the first character for S, so name must be at least one character long.
		name = "S" + name.Substring(1, name.Length - 1);
		return this.findIcon(name);
	}

	private Texture2D findIcon( string rawname)
	{
		string text1 = rawname;
		{
			int i = 0;
			int length = iconLib.Length;
			for (; i < length; i++)
			{
				if (iconLib[i].name == text1)
				{
					return iconLib[i];
				}
			}
		}
		Debug.Log("GUIFactory: ICON NOT FOUND NAME=[" + text1 + "] ORIGNAME=[" + rawname + "]");
		// A missing icon falls back to the first library texture, so the icons folder must not be
		// empty.
		return iconLib[0];
	}

	public virtual void OnGUI()
	{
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
		int i = default(int);
		float t = default(float);
		string text1 = null;
		int num1 = default(int);
		// While animating, only the background is drawn, growing from a 2-pixel strip to full
		// size; items appear once the animation ends.
		if ((this.animMode > 0 && this.framed))
		{
			int num2 = this.animMode;
			if (num2 == 1)
			{
				float num3 = Time.time - this.animTime;
				if (num3 > 1)
				{
					t = 1;
					this.animMode = 0;
				}
				else
				{
					// Easing is applied twice for a sharper ease in and out; halfway through, t is
					// 0.5 after each pass.
					t = 0.5f - 0.5f * Mathf.Cos(num3 * Mathf.PI);
					t = 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
				}
			}
			else if (num2 == 2)
			{
				// Mode 2 runs the same curve backwards, from 1 down to 0, over one second.
				float num3 = 1 - (Time.time - this.animTime);
				if (num3 < 0)
				{
					t = 0;
					this.animMode = 0;
				}
				else
				{
					t = 0.5f - 0.5f * Mathf.Cos(num3 * Mathf.PI);
					t = 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
				}
			}
			Rect rect1 = new Rect(this.totalRect.x, this.totalRect.y, this.totalRect.width, 2);
			Rect rect2 = this.RectLerp(rect1, this.totalRect, t);
			GUI_tools.GUI_NiceRect(rect2, this.displayBkg);
		}
		else
		{
			if (this.ttext.Length > 0)
			{
				GUI_tools.GUI_NiceRect(this.totalRect, this.displayBkg);
				GUI.skin.label.active.textColor = new Color(255f, 255f, 255f, 255f);
				int num4 = 1;
				while (num4 < this.ttext.Length)
				{
					if ((this.ttext[num4] != null && this.ttext[num4].Length > 0))
					{
						// The first character of UIConfig picks how the item is drawn: T small
						// icon, t icon, S glowing label, s plain label, b button.
						string text2 = this.UIConfig[num4].Substring(0, 1);
						if (text2 == "T")
						{
							GUI.DrawTexture(this.UIRect[num4], this.findSmallIcon(this.ttext[num4]));
						}
						else if (text2 == "t")
						{
							GUI.DrawTexture(this.UIRect[num4], this.findIcon(this.ttext[num4]));
						}
						else if (text2 == "S")
						{
							text1 = this.UIConfig[num4].Substring(1, 1);
							// Characters 1 and 2 to 3 give alignment (r, l, or anything else for
							// centre) and a two-digit font size, so "Sr14" is right-aligned at 14.
							num1 = int.Parse(this.UIConfig[num4].Substring(2, 2));
							if (text1 == "r")
							{
								// customStyles[0] is shared by the whole skin, so its alignment
								// and size stay changed for later users.
								GUI.skin.customStyles[0].alignment = TextAnchor.UpperRight;
							}
							else
							{
								GUI.skin.customStyles[0].alignment = (!(text1 == "l") ? TextAnchor.UpperCenter : TextAnchor.UpperLeft);
							}
							GUI.skin.customStyles[0].fontSize = num1;
							GUI_tools.GUILabelGlow(this.UIRect[num4], this.ttext[num4], GUI.skin.customStyles[0]);
						}
						else if (text2 == "s")
						{
							text1 = this.UIConfig[num4].Substring(1, 1);
							num1 = int.Parse(this.UIConfig[num4].Substring(2, 2));
							if (text1 == "r")
							{
								GUI.skin.customStyles[0].alignment = TextAnchor.UpperRight;
							}
							else
							{
								GUI.skin.customStyles[0].alignment = (!(text1 == "l") ? TextAnchor.UpperCenter : TextAnchor.UpperLeft);
							}
							GUI.skin.customStyles[0].fontSize = num1;
							GUI.Label(this.UIRect[num4], this.ttext[num4], GUI.skin.customStyles[0]);
						}
						else if (text2 == "b")
						{
							// Button text is "label|message"; a button without a message draws but
							// does nothing when clicked.
							string[] text3 = this.ttext[num4].Split(new char[]{(char)124});
							if (GameMaster.isTutorial && GameMaster.tutorialStep == 109 && text3[0] == "SIMULATE")
							{
								GameMaster.tutorialTarget = this.UIRect[num4];
								GameMaster.tutorialText = "Start the simulation";
							}
							if (GUI.Button(this.UIRect[num4], text3[0], GUI.skin.customStyles[12]) && text3.Length > 1)
							{
								if (GameMaster.isTutorial && GameMaster.tutorialStep == 109)
								{
									GameMaster.tutorialTarget.x = -1000;
								}
								GameMaster.playSound("button2");
								// The whole split array goes to the handler, so it receives the
								// label at index 0.
								this.SendMessage(text3[1], text3);
								this.nextRefresh = 0;
							}
						}
					}
					num4 = num4 + 1;
				}
			}
			if (Input.GetMouseButton(0))
			{
				// Any left-button hold outside the frame asks for the detail view to close, every
				// frame the button is down.
				if (!GUI_tools.Inside(this.totalRect))
				{
					this.SendMessage("HideFactoryDetail", this.GUIID);
				}
			}
		}
	}

	/// <summary>
	/// Straight linear blend per field: t=0 gives rect1 and t=1 gives rect2.
	/// </summary>
	private Rect RectLerp( Rect rect1,  Rect rect2,  float t)
	{
		return new Rect(rect2.x * t + rect1.x * (1 - t), rect2.y * t + rect1.y * (1 - t), rect2.width * t + rect1.width * (1 - t), rect2.height * t + rect1.height * (1 - t));
	}


	public virtual void InitFactoryButtons(List<string> param)
	{
		this.buttonAction = param;
	}

}
