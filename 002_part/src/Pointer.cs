/*
 * Moves a pointer from a fixed start point toward a destination transform over travelTime seconds
 * after Init, then destroys it. Before Init, myActive is false and FixedUpdate does nothing.
 * Distinct endpoints give an arched path; identical ones give a circular loop.
 */
using UnityEngine;

#pragma warning disable 109



public class Pointer : MonoBehaviour
{
	private Transform source;
	private Transform dest;
	private Vector3 sourcePosition;
	private float startTime;
	private float travelTime = (float)2;
	private bool myActive;
	private float travelheight;
	private Vector3 newPos;
	private float dTime;
	private Vector3[] newVertices;
	
	public virtual void Start()
	{
	}
	
	public virtual void Init(Transform tsrc, Transform tdest, int ID, Vector3 tSPos)
	{
		source = tsrc;
		dest = tdest;
		myActive = true;
		startTime = Time.time;
		travelheight = Vector3.Distance(tsrc.position, tdest.position);
		// Pointers from the focused body are drawn twice as wide and tall.
		if (BotController.focusedObject == source.rigidbody)
		{
			transform.localScale = new Vector3(transform.localScale.x * 2, transform.localScale.y * 2, transform.localScale.z);
		}
		sourcePosition = tSPos;
	}
	
	public virtual void FixedUpdate()
	{
		if (!myActive)
		{
			return;
		}
		// Arc height follows a moving destination: three quarters of the current gap.
		travelheight = Vector3.Distance(sourcePosition, dest.position) * (float)0.75;
		// dTime runs from 0 to 1; after 1 second of the default 2 it is 0.5, the arc's peak.
		dTime = (Time.time - startTime) / travelTime;
		if (dTime > (float)1)
		{
			myActive = false;
			Destroy(rigidbody);
			Destroy(gameObject);
		}
		else
		{
			if (source == dest)
			{
				newPos = source.position;
				// Self-loop: a full circle of radius 2 over one trip, with y rising from the node's
				// height up to 4 above it and back.
				newPos.y += (1 - Mathf.Cos(dTime * (float)2 * (float)3.141593)) * 2;
				newPos.x += Mathf.Sin(dTime * (float)2 * (float)3.141593) * 2;
				transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, (float)0.5);
				transform.LookAt(newPos);
				transform.position = newPos;
			}
			else
			{
				newPos = Vector3.Lerp(sourcePosition, dest.position, dTime);
				newPos.y += (float)0.5 * Mathf.Sin(dTime * (float)3.141593) * travelheight;
				// Stretching z by the step length makes the pointer span the distance it just
				// moved.
				transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, 5 * Vector3.Distance(transform.position, newPos));
				transform.LookAt(newPos);
				transform.position = newPos;
			}
		}
	}
}
