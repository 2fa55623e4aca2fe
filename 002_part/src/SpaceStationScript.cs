/*
 * Plays the "Space Station" animation clip at a tenth of its normal speed.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
[System.Serializable]
public class SpaceStationScript : MonoBehaviour
{
	public SpaceStationScript()
	{
	}

	public virtual void Start()
	{
        this.animation["Space Station"].speed = 0.1f;
	}

	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}
}
