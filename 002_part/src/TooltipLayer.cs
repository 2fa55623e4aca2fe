/*
 * Draws two immediate-mode GUI overlays each frame. A hover tooltip from GUI_tools.toolTipStorage
 * appears after a delay, grows in, and shrinks away when the text clears; it is not shown while
 * GameMaster.isTutorial is set. In tutorial mode, unless tutorial images are open, a spotlight
 * eases toward GameMaster.tutorialTarget, darkens the rest of the screen, shows
 * GameMaster.tutorialText in a caption, and either waits for a click to advance
 * GameMaster.tutorialStep or catches clicks outside the lit area. Start builds the textures OnGUI
 * draws.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
[System.Serializable]
public class TooltipLayer : MonoBehaviour
{
	public GUISkin mySkin;
	private string lastTip;
	private float lastTipTime;
	private float lastHideTime;
	/// <summary>
	/// Seconds a tip must stay set before it is drawn.
	/// </summary>
	private float timeout;
	private Rect tipRect;
	[System.NonSerialized]
	public static bool isTutorial;
	[System.NonSerialized]
	public static int tutorialStep;
	[System.NonSerialized]
	public static Rect tutorialTarget = new Rect(-10, 0, 10, 10);
	[System.NonSerialized]
	public static string tutorialText = string.Empty;
	/// <summary>
	/// Spotlight rectangle currently drawn; a negative x marks it as reset, so the next tutorial
	/// frame starts from the full screen.
	/// </summary>
	private Rect scaledRect;
	[System.NonSerialized]
	public static bool nextButton;
	[System.NonSerialized]
	public static bool threeDObject;
	private Texture2D blackBox;
	private Texture2D glowBox;
	private Texture2D roundMask;
	private Texture2D HideCommands;
	[System.NonSerialized]
	public static float lastMaskClick = (-1);
	private float scaleRate;

	public TooltipLayer()
	{
		lastTipTime = (-1);
		lastHideTime = (-1);
		timeout = 1;
		scaledRect = new Rect(-10, 0, 10, 10);
		scaleRate = 0.2f;
	}

	public virtual void Start()
	{
		Color32 fillColor = new Color32(0, 0, 0, 128);
		Color32 glowColor = new Color32(255, 255, 255, 255);
		// blackBox is half-transparent black; glowBox is a 64x64 frame whose outer two pixels are
		// opaque white and whose inside is clear.
		blackBox = new Texture2D(16,16,TextureFormat.ARGB32,false);
		glowBox = new Texture2D(64,64,TextureFormat.ARGB32,false);
		roundMask = new Texture2D(128,128,TextureFormat.ARGB32,false);
		HideCommands = Resources.Load("HideCommands") as Texture2D;
		Color32[] cols = blackBox.GetPixels32();
		for (int i = 0; i < cols.Length; i++)
		{
			cols[i] = fillColor;
		}
		blackBox.SetPixels32(cols);
		blackBox.Apply(false);
		cols = glowBox.GetPixels32();
		for (int i = 0; i < 64; i++)
		{
			for (int j = 0; j < 64; j++)
			{
				int pixelIndex = j * 64 + i;
				int glowVal = 0;
				if ((i < 2 || ((i > 62 || (j < 2 || j > 62)))))
					glowVal = 255;
				glowColor.a = (byte)glowVal;
				cols[pixelIndex] = glowColor;
			}
		}
		glowBox.SetPixels32(cols);
		glowBox.Apply(false);
		cols = roundMask.GetPixels32();
		// In roundMask, pixels 60 to 63 from the centre form an opaque white ring, those further
		// out are half-transparent black, and the inside is clear; glowColor is still opaque here
		// because the last glowBox pixel lies on the border.
		for (int i = 0; i < 128; i++)
		{
			for (int j = 0; j < 128; j++)
			{
				int pixelIndex = j * 128 + i;
				float d = Mathf.Sqrt(Mathf.Pow(i-64,2) + Mathf.Pow(j-64,2));
				if (d < 63 && d >= 60)
				{
					cols[pixelIndex] = glowColor;
				}
				else
				{
					int glowVal = d >= 62 ? 128 : 0;
					fillColor.a = (byte)glowVal;
					cols[pixelIndex] = fillColor;
					
				}
			}
		}
		roundMask.SetPixels32(cols);
		roundMask.Apply(false);

		// A negative target x keeps the spotlight off until a target is assigned.
		GameMaster.tutorialTarget.x = -1000;
	}


	
	public virtual void OnGUI()
	{
		GUI.skin = mySkin;
		GUI.depth = (-5000);
		if (GUI_tools.toolTipStorage != String.Empty && GameMaster.isTutorial == false)
		{
			// The first frame with a tip records its start; drawing begins once timeout has
			// passed.
			if ((lastTipTime == (-1)))
			{
				lastTipTime = Time.time;
			}
			else
			{
				if (!((Time.time <= (lastTipTime + timeout))))
				{
					GUI.depth = (-2000);
					lastHideTime = Time.time;
					GUIContent guiContent = new GUIContent(GUI_tools.toolTipStorage);
					tipRect = new Rect((Input.mousePosition.x - 100), (Screen.height - Input.mousePosition.y + 30), 200, 25);
					tipRect.height = (10 + GUI.skin.customStyles[1].CalcHeight(guiContent, 200));
					// Tips that would start left of x = 200 are pinned there and, if lower than
					// 50, moved to 15 pixels above the cursor; other tips are kept inside the
					// right edge.
					if (!((tipRect.x >= 200)))
					{
						tipRect.x = 200;
						if ((tipRect.y > 50))
							tipRect.y = Mathf.Max(0, (Screen.height - Input.mousePosition.y - 15));
					}
					else
					{
						if ((tipRect.x > (Screen.width - tipRect.width)))
							tipRect.x = (Screen.width - tipRect.width);
					}
					if ((tipRect.y > (Screen.height - 30 - tipRect.height)))
						tipRect.y = (Screen.height - Input.mousePosition.y - 10 - tipRect.height);
					// v rises from 0 to 1 over a third of a second; at 0.5 a 200-wide tip is drawn
					// 100 wide and shifted 50 right, so it grows from its centre.
					float v = (((Time.time - (lastTipTime + timeout)) * 3));
					if (v < 1)
					{
						tipRect.x = (tipRect.x + (1 - v) * (((tipRect.width / 2f))));
						tipRect.y = (tipRect.y + (1 - v) * (((tipRect.height / 2f))));
						tipRect.width = (tipRect.width * v);
						tipRect.height = (tipRect.height * v);
						GUI_tools.GUI_NiceRect(tipRect, GUI.skin.customStyles[20].normal.background);
					}
					else
					{
						GUI_tools.GUI_NiceRect(tipRect, GUI.skin.customStyles[20].normal.background);
						GUI_tools.GUILabelGlow(tipRect, GUI_tools.toolTipStorage, GUI.skin.customStyles[1]);
					}
				}
			}
		}
		else
		{
			// After the text clears, the last rect loses 6 pixels of width per call and height in
			// proportion; timestamps reset after 0.25 seconds so the next tip waits its full delay
			// again.
			if ((lastHideTime != (-1)))
			{
				if ((tipRect.width > 6))
				{
					tipRect.x = (tipRect.x + 3);
					tipRect.y = (tipRect.y + ((3 * tipRect.height / tipRect.width)));
					tipRect.width -= 6;
					tipRect.height -= ((6 * tipRect.height / tipRect.width));
					GUI_tools.GUI_NiceRect(tipRect, GUI.skin.customStyles[20].normal.background);
				}
				if ((Time.time - lastHideTime) > 0.25f)
				{
					lastHideTime = (-1);
					lastTipTime = (-1);
				}
			}
		}
		if (GameMaster.isTutorial && GameMaster.tutorialImagesOpen == false) 
		if (GameMaster.tutorialTarget.x >= 0)
		{
			if (scaledRect.x < 0)
			{
				scaledRect = new Rect(0,0,Screen.width, Screen.height);
			}
			// Each call moves every edge 20 percent of the remaining way, so from x = 0 toward a
			// target at x = 100 it goes 20, 36, 48.8.
			scaledRect.x = scaledRect.x * (1 - scaleRate) + GameMaster.tutorialTarget.x * scaleRate;
			scaledRect.y = scaledRect.y * (1 - scaleRate) + GameMaster.tutorialTarget.y * scaleRate;
			scaledRect.width = scaledRect.width * (1 - scaleRate) + GameMaster.tutorialTarget.width * scaleRate;
			scaledRect.height = scaledRect.height * (1 - scaleRate) + GameMaster.tutorialTarget.height * scaleRate;
			
			// Four blackBox strips cover left, top, bottom and right of the spotlight with a
			// one-pixel margin, leaving it lit.
			GUI.DrawTexture(new Rect(0, 0, scaledRect.x-1, Screen.height), blackBox);
			GUI.DrawTexture(new Rect(scaledRect.x-1, 0, scaledRect.width+2, scaledRect.y-1), blackBox);
			GUI.DrawTexture(new Rect(scaledRect.x-1, scaledRect.y + scaledRect.height +1, scaledRect.width+2, Screen.height - (scaledRect.y + scaledRect.height)), blackBox);
			GUI.DrawTexture(new Rect(scaledRect.x + scaledRect.width + 1, 0, Screen.width, Screen.height), blackBox);

			if (GameMaster.threeDObject)
				GUI.DrawTexture(GameMaster.tutorialTarget, roundMask);

			// The 200-wide caption is centred 25 pixels below the target, flips to 75 above it
			// when within 55 pixels of the bottom, and is kept 5 pixels inside the screen edges.
			Vector2 cornerLine = new Vector2(GameMaster.tutorialTarget.x +0.5f*GameMaster.tutorialTarget.width-100,GameMaster.tutorialTarget.y+GameMaster.tutorialTarget.height + 25);
			bool flipped = false;
			float flipAnchor = cornerLine.x;
			if (cornerLine.y < 5)
				cornerLine.y = 5;
            if (cornerLine.y > Screen.height - 55)
			{
				flipped = true;
				cornerLine.y = GameMaster.tutorialTarget.y-75;
			}
			
			if (cornerLine.x < 5)
				cornerLine.x = 5;
			if (cornerLine.x > Screen.width - 205)
				cornerLine.x = (Screen.width - 205);
			GUI.DrawTexture(new Rect(cornerLine.x, cornerLine.y, 200, 50), blackBox);
			GUI.Label(new Rect(cornerLine.x, cornerLine.y, 200, 50),"<size=16><color=#ffff00>"+GameMaster.tutorialText+"</color></size>");
			if (GameMaster.nextButton)
			{
				GUI.Label(new Rect(cornerLine.x, cornerLine.y + 40, 200, 50),"<color=#ffff00>Click to Continue</color>");
				// The invisible full-screen button ignores clicks within half a second of the last
				// one, so one click advances only one step.
				if (Time.time - lastMaskClick > .5f)
					if (GUI.Button(new Rect(0,0,Screen.width,Screen.height),String.Empty,new GUIStyle()))
					{
						GameMaster.nextButton=false;
						GameMaster.tutorialStep++;
						lastMaskClick = Time.time;
					}
			}
			else	
			{
				// Without a continue prompt, only clicks outside the spotlight are caught by the
				// invisible full-screen button.
				if (!GUI_tools.Inside(scaledRect))
				if (GUI.Button(new Rect(0,0,Screen.width,Screen.height),String.Empty,new GUIStyle()))
				{
					Debug.Log("Blocked");
					lastMaskClick = Time.time;
				}
			}
			// f swings between 0 and 1 at eight radians per second, fading the glow frames between
			// magenta at 0 and yellow at 1.
			float f = (Mathf.Sin(Time.time * 8) * 0.5f + 0.5f);
			GUI.color = new Color(1, f, 1 - f, 1);
			GUI_tools.GUI_NiceRect(new Rect(cornerLine.x-5, cornerLine.y-5, 210, 60), glowBox);
			if (GameMaster.threeDObject == false)
			GUI_tools.GUI_NiceRect(new Rect(Mathf.Max(0,scaledRect.x-5), Mathf.Max(0,scaledRect.y-5), scaledRect.width+10, scaledRect.height+10), glowBox);
			GUI.color = Color.white;
			// The HideCommands icon is centred on the target's centre before clamping, above the
			// caption, or below it when flipped.
			if (!flipped)
				GUI.DrawTexture(new Rect(flipAnchor-17+100, cornerLine.y - 34, 34,34), HideCommands);
			else
				GUI.DrawTexture(new Rect(flipAnchor-17+100, cornerLine.y + 34, 34,34), HideCommands);
		}
		else 
		{
			scaledRect = new Rect(-10,0,10,10);	
		}
	}

	public virtual void Main()
	{
	}
}
