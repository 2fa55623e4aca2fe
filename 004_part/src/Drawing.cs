using UnityEngine;



public class Drawing{


	/// <summary>
	/// Created on the first draw and shared by every line; the 1x1 texture is stretched and rotated
	/// by the GUI matrix.
	/// </summary>
	public static Texture2D lineTex; 

	// Line
	public static void DrawLine(Rect rect) { DrawLine(rect, GUI.contentColor, 1.0f); }
	public static void DrawLine(Rect rect, Color color) { DrawLine(rect, color, 1.0f); }
	public static void DrawLine(Rect rect, float width) { DrawLine(rect, GUI.contentColor, width); }
	/// <summary>
	/// Draws the rect's diagonal, from its top-left corner to its bottom-right corner.
	/// </summary>
	public static void DrawLine(Rect rect, Color color, float width) { DrawLine(new Vector2(rect.x, rect.y), new Vector2(rect.x + rect.width, rect.y + rect.height), color, width); }
	
	public static void DrawLine(Vector2 pointA, Vector2 pointB) { DrawLine(pointA, pointB, GUI.contentColor, 1.0f); }
	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color) { DrawLine(pointA, pointB, color, 1.0f); }
	public static void DrawLine(Vector2 pointA, Vector2 pointB, float width) { DrawLine(pointA, pointB, GUI.contentColor, width); }
	/// <summary>
	/// Uses GUI state, so call it only from OnGUI; GUI.matrix and GUI.color are restored before
	/// returning so later GUI calls draw normally.
	/// </summary>
	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float width){
		
		// Save the current GUI matrix, since we're going to make changes to it.
		Matrix4x4 matrix = GUI.matrix;
		
		// Generate a single pixel texture if it doesn't exist
		if (!lineTex) { lineTex = new Texture2D(1, 1); }
		
		// Store current GUI color, so we can switch it back later,
		// and set the GUI color to the color parameter
		Color savedColor = GUI.color;
		GUI.color = color;
		
		// Determine the angle of the line.
		float angle = Vector3.Angle(pointB-pointA, Vector2.right);
		
		// Vector3.Angle always returns a positive number.
		// If pointB is above pointA, then angle needs to be negative.
		if (pointA.y > pointB.y) { angle = -angle; }
		
		// Use ScaleAroundPivot to adjust the size of the line.
		// We could do this when we draw the texture, but by scaling it here we can use
		//  non-integer values for the width and length (such as sub 1 pixel widths).
		// Pivot point is the start of the line
		
		GUIUtility.ScaleAroundPivot(new Vector2((pointB - pointA).magnitude, width), new Vector2(pointA.x, pointA.y + 0.5f));
		
		// Rotate around the pivot point

		GUIUtility.RotateAroundPivot(angle, pointA);
		
		
		// Draw the line.
		GUI.DrawTexture(new Rect(pointA.x, pointA.y, 1, 1), lineTex);
		
		// Restore the original GUI color
		// Restore the original GUI matrix. 
		//  Since we made changes to it, things will be broken if we don't.
		GUI.matrix = matrix;
		GUI.color = savedColor;
	}
	
	
}
