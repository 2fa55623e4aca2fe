/*
 * Each frame copies position and rotation from RoomInstance.currentSelection onto this object; a
 * cleared selection keeps following the last target.
 */
using UnityEngine;

[System.Serializable]
public class FloatCamera : MonoBehaviour
{
	private Transform target;
	public FloatCamera() {
	}
	public virtual void Start()
	{
	}

	// Update is called once per frame
	public virtual void Update()
	{
		if ( RoomInstance.currentSelection != null && target != RoomInstance.currentSelection)
		target = RoomInstance.currentSelection;
		
		if (target != null)
		{
			transform.position = target.position;
			transform.rotation = target.rotation;
		}
		
	}
}
