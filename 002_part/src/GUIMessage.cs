/*
 * A component whose constructor, Start and Update all do nothing.
 */
using UnityEngine;
[System.Serializable]
public class GUIMessage : MonoBehaviour
{
	public GUIMessage()
	{

	}
	public virtual void Start()
	{
		
	}
	
	public virtual void Update()
	{
		
	}
}
