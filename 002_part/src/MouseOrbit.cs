/*
 * Orbits this object around target while the left mouse button is held and
 * GlobalData.PlanetGrabbable is set. A drag only takes effect if the press began over a collider;
 * that check runs once per press and resets on release.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Camera-Control/Mouse Orbit")]
public class MouseOrbit : MonoBehaviour{

	public Transform target;
	public float distance = 1.7f;
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;

	public int yMinLimit = -20;
	public int yMaxLimit = 80;

	public int distanceMin = 1;
	public float distanceMax = 2.5f;

	private float x = 0.0f;
	private float y = 0.0f;
	private float bX = 0.0f;
	private float bY = 0.0f;
	private bool bFirstCycle =true;
	private bool bAllowgrab = false;	
	/// <summary>
	/// Starting from the current angles makes the first drag continue from the existing view.
	/// </summary>
	public void  Start () {
	    var angles = transform.eulerAngles;
	    x = angles.y;
	    y = angles.x;
		
		// Make the rigid body not change rotation
		if (rigidbody)
			rigidbody.freezeRotation = true;			
	}

	public void  LateUpdate () {
		if (GlobalData.PlanetGrabbable){
		    if (target && Input.GetMouseButton(0))
		    {
				if (bFirstCycle){
					bFirstCycle = false;
					Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition); 
	
					if (Physics.Raycast(ray))
						bAllowgrab = true;	
				}
				if (bAllowgrab){
			        // Yaw is unclamped and scales with distance; pitch is clamped to
			        // yMinLimit..yMaxLimit.
			        x += Input.GetAxis("Mouse X") * xSpeed *distance* 0.02f;
		    	    y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
		       	 	y = ClampAngle(y, yMinLimit, yMaxLimit);
			
		       	 	Quaternion rotation = Quaternion.Euler(y, x, 0);
					RaycastHit hit;
	
						if (Physics.Linecast (target.position, transform.position, out hit)) {
						}
									
			        var position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
		
	 				transform.rotation = rotation;
					transform.position = position;
				}	
		    }
		    
		    if (target && !Input.GetMouseButton(0)){
		    	bAllowgrab = false;
				bFirstCycle = true;
		    }
	    }
	}

	/// <summary>
	/// Wraps once by 360, then clamps: 370 becomes 10, while -400 becomes -40 and is clamped to -20
	/// with the default limits.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max) {
		if (angle < -360) {
		 angle += 360;
		}
		if (angle > 360) {
		 angle -= 360;
		}
		return Mathf.Clamp (angle, min, max);
	}
}
