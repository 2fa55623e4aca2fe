/*
 * Keeps a marker on RoomInstance.currentSelection each frame. When a downward ray within 100 units
 * hits an object named "Plane", the marker sits one unit above the hit point, turned along the
 * surface normal and spinning 90 degrees per second; with no selection it drops to y = -20000.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
[System.Serializable]
public class SelectionCursor : MonoBehaviour
{
	public SelectionCursor()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		RaycastHit hit = default(RaycastHit);
		if (RoomInstance.currentSelection)
		{
			this.transform.position = RoomInstance.currentSelection.position;
			if (Physics.Raycast(this.transform.position, Vector3.down, out hit, 100.0f) && hit.transform.name == "Plane")
			{
				this.transform.position = hit.point;
				this.transform.LookAt(hit.point + hit.normal);
				this.transform.Rotate(Vector3.left, (-90f));
				this.transform.Rotate(Vector3.up, Time.time * 90f);
				float newY = (this.transform.position.y + 1);
				Vector3 position = transform.position;
				position.y = newY;
				this.transform.position = position;
			}
		}
		else
		{
			int newY = (-20000);
			Vector3 position = transform.position;
			position.y = newY;
			this.transform.position = position;
		}
	}

	public virtual Camera FindCamera()
	{
        // Falls back to Camera.main when no camera is attached.
        return this.camera == null ? Camera.main : this.camera;
	}

	public virtual void Main()
	{
	}
}
