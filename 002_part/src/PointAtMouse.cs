/*
 * Each frame casts a main-camera ray through the mouse; on a hit within 1000 units the object
 * faces that point and its light turns on, and OnGUI draws a ring at the cursor.
 */
using UnityEngine;

#pragma warning disable 109



public class PointAtMouse : MonoBehaviour
{
	public Texture ViewRing;
	private bool goodView;
	
	public virtual void Start()
	{
		goodView = false;
	}
	
	public virtual void Update()
	{
		RaycastHit aims;
		goodView = false;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out aims, (float)1000))
		{
			light.intensity = (float)1;
			transform.LookAt(aims.point);
			goodView = true;
		}
		else
		{
			light.intensity = (float)0;
		}
	}
	
	public virtual void OnGUI()
	{
		if (goodView)
		{
			Vector2 mPos = (Vector2)Input.mousePosition;
			// GUI y runs downward, so mouse y is flipped.
			GUI.DrawTexture(new Rect(mPos.x - (float)50, Screen.height - (float)50 - mPos.y, (float)100, (float)100), ViewRing);
		}
	}
}
