/*
 * Holds an ID and lists of constraint, variable and points-to objects; the constructor logs a line
 * and keeps the first constructed instance in _instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SolverCS : MonoBehaviour
{
	public string ID;
	public List<UnityEngine.Object> Constraints;
	public List<UnityEngine.Object> Variables;
	public List<UnityEngine.Object>	Pointsto;
	public static SolverCS _instance;
	public SolverCS ()
	{
		Debug.Log("------------STARTING 1----------------------");
		if(_instance == null)
		{
			_instance = this;
		}
	}
}

public class PointsTo
{
}


public class VarNode
{
	long ID;
}
