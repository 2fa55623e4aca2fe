/*
 * Declares a component whose Start and Update methods do nothing.
 */
using UnityEngine;

[System.Serializable]
public class NewBehaviourScript1 : MonoBehaviour{

	public void Start () 
	{
	
	}
	
	public void Update () 
	{
	
	}
	
}
