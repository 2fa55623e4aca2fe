using UnityEngine;

/// <summary>
/// Has no behaviour yet; it attaches to an object without effect.
/// </summary>
public class GameSetup : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
