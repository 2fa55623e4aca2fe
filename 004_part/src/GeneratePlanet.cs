using UnityEngine;

/// <summary>
/// Every callback is empty, so the component changes nothing.
/// </summary>
public class GeneratePlanet : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnGUI(){

		
		

	}
	
}
