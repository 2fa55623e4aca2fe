using UnityEngine;

public class failscript : MonoBehaviour
{
	public Transform customer;
	private Vector3 startpos;	
	// Use this for initialization
	void Start ()
	{
		// Spawn point recorded once; customer must be set before Start.
		startpos = customer.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (customer!=null)
		{
			// Below -3 the warning shows; below -30 the object goes back to the start point and
			// the text clears.
			if (customer.position.y<-3)
			{
				guiText.text = "Uh oh!"; 				
			}
		}
	
		if (customer!=null)
		{
			if (customer.position.y<-30)
			{
				guiText.text = "";
				customer.position = startpos;
			}
		}
	}
}
