/*
 * Pins the object's local position to a sphere of radius distance around its parent's origin, at
 * Start and every frame.
 */
using UnityEngine;

[System.Serializable]
public class FixToSurface : MonoBehaviour
{
	public float distance = 1;
	public FixToSurface() {
		distance = 1;
	}
	public virtual void Start()
	{
		transform.localPosition = distance * transform.localPosition.normalized;
	}

	// Update is called once per frame
	public virtual void Update()
	{
		transform.localPosition = distance * transform.localPosition.normalized;
	}
}
