using UnityEngine;
using System.Collections.Generic;using System;

public class Factory : MonoBehaviour { 
void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
