/*
 * Moves a marker from a source to a destination transform over travelTime seconds, then destroys
 * it. Init must run first, because FixedUpdate does nothing until it sets myActive.
 */
using UnityEngine;

[System.Serializable]
public class Pather : MonoBehaviour
{
	private Transform source;
	private Transform dest;
	private float startTime;
	private float travelTime = 2;
	private bool myActive;
	private float travelheight;
	private Vector3 newPos;
	
	public void Start ()
	{
	}
	
	/// <summary>
	/// Markers whose source body is BotController.focusedObject are drawn twice as wide and tall.
	/// </summary>
	public void Init ( Transform tsrc, Transform tdest ){
		source = tsrc;
		dest = tdest;
		myActive = true;
		startTime = Time.time;
		travelheight = Vector3.Distance(tsrc.position,tdest.position);
		if (BotController.focusedObject == source.rigidbody){
			Vector3 scale = transform.localScale;
			scale.x*=2;
			scale.y*=2;
			transform.localScale = scale;
		}
	}
	
	private float dTime;
	
	public void  FixedUpdate ()
	{
		if (!myActive) return;
		travelheight = Vector3.Distance(source.position,dest.position);
		dTime = ((Time.time - startTime)/travelTime);
		if (dTime > 1){ //we're done here
			myActive = false;
			Destroy(rigidbody);
			Destroy(gameObject);
		} else{
			newPos = Vector3.Lerp(source.position,dest.position,dTime); //let's have it travel to us
			// When both ends are the same transform, the marker loops around it instead; at dTime
			// 0.25 it sits 4 units along x and 2 along z from the source.
			if (source == dest){ //only one point to focus on
				// Over the last 5% of the trip, x and y shrink from 0.5 to 0.
				if (dTime > 0.95f){
					Vector3 scale = transform.localScale;
					scale.x = 10*(1-dTime);
					scale.y = 10*(1-dTime);
					transform.localScale = scale;
				}
				newPos = source.position;
				newPos.z+= (1-Mathf.Cos(dTime*2*Mathf.PI))*2;
				newPos.x+= Mathf.Sin(dTime*2*Mathf.PI)*4;
				// The z length is four times this tick's movement, and LookAt runs before the move
				// so the stretched marker points along its path.
				var stretchLength = 4 * Vector3.Distance(transform.position,newPos);
				Vector3 stretch = transform.localScale;
				stretch.z = stretchLength;
				transform.localScale = stretch;
		    	transform.LookAt(newPos);
		   		transform.position = newPos;
			}else{
			  if (dTime > 0.95f){
			  	Vector3 scale = transform.localScale;
			  	scale.x = 10*(1-dTime);
			  	scale.y = 10*(1-dTime);			//polish, let's have them shrink and disappear when they connect
			  	transform.localScale = scale;
			  }
			var stretchLength = 4 * Vector3.Distance(transform.position,newPos);
			Vector3 stretch = transform.localScale;
			stretch.z = stretchLength;
			transform.localScale = stretch;
	        transform.LookAt(newPos);
    	    transform.position = newPos;
		    }
		}
	}
}
