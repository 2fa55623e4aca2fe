/*
 * Holds the plain data of one technology: id, display text, icon, tree position, ownership, and
 * its prerequisite technologies; research defaults to 50.
 */
using System.Collections.Generic;

public class Technology 
{
		public string name = "";
		public string description = "Description of Technology";
		public int tech_id;
		public string icon = "";
		public int research = 50;
		public int level;
		public int index;
		public float xPos;
		public float yPos;
		public bool owned;
		public List<Technology> required = new List<Technology>();
}
