using UnityEngine;
using System.Collections.Generic;using System;

/// <summary>
/// Holds no state or behaviour; constructing one has no effect.
/// </summary>
public class Constraint{

		public Constraint ()
		{

		}
}

public class Factory : MonoBehaviour { 
void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
