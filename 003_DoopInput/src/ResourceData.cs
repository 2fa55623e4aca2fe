/*
 * Wraps a data record whose "resource_definition_id" property selects a definition from
 * GlobalData. After the base setup, it caches that definition and copies its "name" into
 * displayName.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResourceData : DataClass
{
	public Dictionary<string, object> myResourceDef = new Dictionary<string, object>();
	public string displayName = "";
	
	public ResourceData ()
	{
	}
		
	public ResourceData(Dictionary<string, object> data)
	{
		setup(data);
	}
	
	public override void setup(Dictionary<string, object> data)
	{
		base.setup(data);
		setupResourceDefinition();
	}
	
	public void setupResourceDefinition()
	{
		myResourceDef = GlobalData.getResourceDef((string)getProp("resource_definition_id"));
		// An unknown id leaves an empty dictionary, so the later key lookups still work; the log
		// is skipped for ids beginning with TECH_, TOEARTH_ or FROMEARTH_.
		if(myResourceDef == null)
		{
			myResourceDef = new Dictionary<string, object>();
			if(!((string)getProp("resource_definition_id")).StartsWith("TECH_") &&
			   !((string)getProp("resource_definition_id")).StartsWith("TOEARTH_") &&
			   !((string)getProp("resource_definition_id")).StartsWith("FROMEARTH_"))
				Debug.Log("!! RESOURCEDATA ERROR GETTING RESOURCE DEF. resource_definition_id=["+(string)getProp("resource_definition_id")+"]");
		}
		
		if(myResourceDef.ContainsKey("name"))
		{
			displayName = myResourceDef["name"].ToString();
		}
	}
	
	public string display()
	{
		// Returns an empty string when the definition has no "display" entry.
		if(myResourceDef.ContainsKey("display"))
		{
			return (string)myResourceDef["display"];
		}
		
		return "";
	}
	
	public override string UpdateTime()
	{
		return "";
	}
	
}
