/*
 * Static immediate-mode GUI helpers: a mouse hit test against a screen rectangle, glow outlines
 * for textures and labels, a nine-slice box drawn from one texture, and shared fields for a
 * loading animation and tooltips. A glow is made by drawing a tinted copy of the item at every
 * offset within glowWidth on both axes, then the item itself on top. The overloads that take a
 * Color swap the shared static glowColor for one call and restore it afterwards, so all tint state
 * is static and seen by every caller.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
[Serializable]
public class GUI_tools : MonoBehaviour
{
public static bool Inside(Rect aRect)
{
	Vector2 tempPT = Input.mousePosition;
	// Input.mousePosition counts y up from the bottom while GUI rects count down from the top;
	// with a screen height of 600, a mouse y of 100 becomes 500.
	tempPT.y = Screen.height - tempPT.y;
	return Inside(tempPT, aRect);	
}
public static bool Inside(Vector2 aPT,Rect aRect)
{
	//checks to see if a point is inside a rectangle
	//aPT: a PT you want to know if it's in the rectangle
	//aRect:  A rectangle with all your bounds in it
	//Returns true if it's inside
	bool tempHasFocus = (aPT.x >= aRect.x);
	// All four bounds are inclusive, and each test runs only while the earlier ones passed.
	if(tempHasFocus)
		tempHasFocus = (aPT.x <= aRect.x + aRect.width);
	if(tempHasFocus)
		tempHasFocus = (aPT.y >= aRect.y);
	if(tempHasFocus)
		tempHasFocus = (aPT.y <= aRect.y + aRect.height);
	
	return tempHasFocus;
}
/// <summary>
/// glowTexture is the tinted copy for the texture named in LastGlow, and GlowLibrary maps texture
/// names to tinted copies.
/// </summary>
static Texture2D glowTexture;
static string LastGlow = null;
static Hashtable GlowLibrary = new Hashtable();
/// <summary>
/// The alpha scales the source alpha: a fully opaque pixel (255) becomes 255*45/256 = 44.
/// </summary>
public static Color32 glowColor = new Color32(0,0,0,45);	
/// <summary>
/// A width of 2 gives offsets -2 to 2 on each axis, minus the centre, so 24 extra draws per glow.
/// </summary>
public static int glowWidth = 2;
public static void GUIDrawGlow(Rect tRect,Texture2D tText)
{
	GUIDrawGlow(tRect,tText,ScaleMode.ScaleToFit,true);
}
public static void GUIDrawGlow(Rect tRect,Texture2D tText,ScaleMode tMode,bool useAlpha,Color tColor)
{
	Color32 tempGlowColor = glowColor;
	// Converts 0–1 floats to bytes, with the cast truncating: 0.5 gives 127.
	glowColor =  new Color32( (byte)(255 * tColor.r) , (byte)(255 * tColor.g), (byte)(255 * tColor.b), (byte)(255 * tColor.a) );
	GUIDrawGlow(tRect,tText,tMode,useAlpha);
	glowColor =  tempGlowColor  ;
}

public static void GUIDrawGlow(Rect tRect,Texture2D tText,ScaleMode tMode,bool useAlpha)
{
	Rect tempRect = new Rect();
	// The cache lookup runs only when the name changes, so repeated calls with the same texture
	// reuse glowTexture directly.
	if(LastGlow != tText.name)
	{
		LastGlow = tText.name;
		// The cache is keyed by name alone, and a cached copy keeps the glowColor in effect when
		// it was built; a later colour override does not retint it.
		if(GlowLibrary.ContainsKey(LastGlow))
		{
			glowTexture = GlowLibrary[LastGlow] as Texture2D;
		}
		else
		{
			glowTexture = new Texture2D(tText.width,tText.height,TextureFormat.ARGB32,false);
			Color32[] tempPixels =  tText.GetPixels32();
			for(int i = 0; i < tempPixels.Length; i++)
			{
				tempPixels[i].r = glowColor.r;
				tempPixels[i].g = glowColor.g;
				tempPixels[i].b = glowColor.b;
				// Colour channels are replaced by the glow colour while alpha keeps the source
				// shape, so the copy is a solid-colour silhouette.
				tempPixels[i].a = (byte)((tempPixels[i].a * glowColor.a)/256);
			}
			glowTexture.SetPixels32(tempPixels);
			glowTexture.Apply(false);
			GlowLibrary.Add(LastGlow,glowTexture);
		}
	}
	for(int i = -glowWidth; i <= glowWidth; i++)
	for(int j = -glowWidth; j <= glowWidth; j++)
		if(i != 0 || j != 0)
		{
			tempRect = new Rect(tRect.x + i, tRect.y + j, tRect.width, tRect.height);
			GUI.DrawTexture(tempRect,glowTexture,tMode,useAlpha);
		}					
	// The original is drawn last so it sits on top of the glow copies.
	GUI.DrawTexture(tRect,tText,tMode,useAlpha);

	
}

public static void GUILabelGlow(Rect tRect, string tText)
{
	GUILabelGlow(tRect, tText, new GUIStyle());
}
public static void GUILabelGlow( Rect tRect, string tText,Color tColor)
{
	Color32 tempGlowColor = glowColor;
	// The Color is converted implicitly to Color32 by the engine.
	glowColor = (tColor);
	GUILabelGlow(tRect, tText, new GUIStyle());
	glowColor =  tempGlowColor  ;
}
public static void GUILabelGlow( Rect tRect, string tText, GUIStyle tStyle,Color tColor)
{
	Color32 tempGlowColor = glowColor;
	glowColor = (tColor);
	GUILabelGlow(tRect,tText,tStyle);
	glowColor =  tempGlowColor  ;
}

public static void GUILabelGlow( Rect tRect, GUIContent tText, GUIStyle tStyle,Color tColor)
{
	Color32 tempGlowColor = glowColor;
	glowColor = (tColor);
	GUILabelGlow(tRect, tText, tStyle);
	glowColor =  tempGlowColor  ;
	
}
public static void GUILabelGlow( Rect tRect, string tText, GUIStyle tStyle)
{
	
	Color tempContentColor  = GUI.contentColor;
	Color tempNormalColor = tStyle.normal.textColor;
	// Setting the style text to white lets GUI.contentColor alone set the glow tint; the caller's
	// style is changed during the call and restored at the end.
	tStyle.normal.textColor = Color.white;
	
	Rect tempRect  =new Rect();
	GUI.contentColor = glowColor;
	for(int i = -glowWidth; i <= glowWidth; i++)
		for(int j = -glowWidth; j <= glowWidth; j++)
			if(i != 0 || j != 0)
		{
				tempRect = new Rect(tRect.x + i, tRect.y + j, tRect.width, tRect.height);
				GUI.Label(tempRect,tText,tStyle);	
		}
	// Both colours are restored before the final draw, so the main label uses the caller's own
	// colours.
	tStyle.normal.textColor = tempNormalColor;
	GUI.contentColor =  tempContentColor;
	GUI.Label(tRect,tText,tStyle);
}
public static void GUILabelGlow( Rect tRect, GUIContent tText, GUIStyle tStyle)
{
	Color tempContentColor  = GUI.contentColor;
	Color tempNormalColor = tStyle.normal.textColor;
	tStyle.normal.textColor = Color.white;
	
	Rect tempRect  =new Rect();
	GUI.contentColor = glowColor;
	for(int i = -glowWidth; i <= glowWidth; i++)
		for(int j = -glowWidth; j <= glowWidth; j++)
			if(i != 0 || j != 0)
		{
				tempRect = new Rect(tRect.x + i, tRect.y + j, tRect.width, tRect.height);
				GUI.Label(tempRect,tText,tStyle);
		}
	
	tStyle.normal.textColor = tempNormalColor;
	GUI.contentColor =  tempContentColor;
	GUI.Label(tRect,tText,tStyle);
}
public static void GUI_NiceRect(Rect inRect, Texture2D tTexture)
{
	// The border is 8 pixels on screen, and tempTextureEdge is that size as a fraction of texture
	// width, used for both axes: a 64-wide texture gives 0.125.
	float tempEdge = 8;
	float tempTextureEdge = tempEdge / tTexture.width; 
	
	
	Rect tRect = new Rect(inRect.x, inRect.y, tempEdge, tempEdge);
	// Texture coordinates start at the bottom-left, so the top-left corner is sampled at v = 1 -
	// tempTextureEdge.
	Rect tTRect = new Rect(0.0f , 1.0f - tempTextureEdge, tempTextureEdge, tempTextureEdge);
	GUI.DrawTextureWithTexCoords(tRect,tTexture,tTRect);
	
	tRect = new Rect(inRect.x + inRect.width - tempEdge, inRect.y, tempEdge, tempEdge);
	tTRect = new Rect(1.0f - tempTextureEdge, 1.0f - tempTextureEdge, tempTextureEdge, tempTextureEdge);
	GUI.DrawTextureWithTexCoords(tRect,tTexture,tTRect);	
	
	tRect = new Rect(inRect.x + inRect.width - tempEdge, inRect.y + inRect.height  - tempEdge, tempEdge, tempEdge);
	tTRect = new Rect(1.0f - tempTextureEdge, 0.0f, tempTextureEdge, tempTextureEdge);
	GUI.DrawTextureWithTexCoords(tRect,tTexture,tTRect);
	
	tRect = new Rect(inRect.x, inRect.y + inRect.height  - tempEdge, tempEdge, tempEdge);
	tTRect = new Rect(0.0f, 0.0f, tempTextureEdge, tempTextureEdge);
	GUI.DrawTextureWithTexCoords(tRect,tTexture,tTRect);
	

	
	// The side strips and the centre are stretched to fill the space between the fixed 8-pixel
	// corners.
	tRect = new Rect(inRect.x , inRect.y + tempEdge, tempEdge, inRect.height - 2 * tempEdge);
	tTRect = new Rect(0.0f ,tempTextureEdge, tempTextureEdge,  1.0f - 2 * tempTextureEdge);
	GUI.DrawTextureWithTexCoords(tRect,tTexture,tTRect);
	
	tRect = new Rect(inRect.x + inRect.width - tempEdge, inRect.y + tempEdge, tempEdge, inRect.height - 2 * tempEdge);
	tTRect = new Rect(1.0f - tempTextureEdge ,tempTextureEdge, tempTextureEdge,  1.0f - 2 * tempTextureEdge);
	GUI.DrawTextureWithTexCoords(tRect,tTexture,tTRect);
	

	tRect = new Rect(inRect.x + tempEdge, inRect.y, inRect.width - 2 * tempEdge, tempEdge);
	tTRect = new Rect(tempTextureEdge ,1.0f - tempTextureEdge , 1.0f - 2 * tempTextureEdge, tempTextureEdge);
	GUI.DrawTextureWithTexCoords(tRect,tTexture,tTRect);
	
	tRect = new Rect(inRect.x + tempEdge, inRect.y + inRect.height  - tempEdge,inRect.width - 2 * tempEdge, tempEdge);
	tTRect = new Rect(tempTextureEdge ,0.0f , 1.0f - 2 * tempTextureEdge, tempTextureEdge);
	GUI.DrawTextureWithTexCoords(tRect,tTexture,tTRect);
	

	tRect = new Rect(inRect.x + tempEdge, inRect.y + tempEdge, inRect.width - tempEdge * 2,inRect.height - 2 * tempEdge);
	tTRect = new Rect(tempTextureEdge ,tempTextureEdge , 1.0f - 2 * tempTextureEdge,  1.0f - 2 * tempTextureEdge);
	GUI.DrawTextureWithTexCoords(tRect,tTexture,tTRect);
}
public static Texture loaderScreen;
public static Dictionary<int,Texture> loadAnimLib;
/// <summary>
/// The four loadAnim arrays line up by index, one entry per animated item.
/// </summary>
public static int[] loadAnimPlaces = new int[]{0,2,4,6};
public static int[] loadAnimChange = new int[4];
public static Vector2[] loadAnimPos =new Vector2[]{new Vector2(10,350),new Vector2(160,250),new Vector2(310,350),new Vector2(460,250)};
public static int[] loadAnimYdir =new int[]{-1,1,-1,1};
public static string toolTipStorage ="";
public static string RobotToolTipStorage = "";
public static void ToolTips()
{
	// A non-empty robot tooltip always wins; otherwise GUI.tooltip is captured only while
	// toolTipStorage is empty, and the stored value is kept until a caller resets it to empty.
	if( RobotToolTipStorage != "")
		toolTipStorage = RobotToolTipStorage;
	else if( toolTipStorage == "")
		toolTipStorage = GUI.tooltip;
}
}
