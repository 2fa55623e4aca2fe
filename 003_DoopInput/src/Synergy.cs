using UnityEngine;
using System.Collections.Generic;

/** A synergy groups a list of nodes under one representative node.
*/
public class Synergy : System.IEquatable<Synergy>
{
	public Node synergyID;
    public List<Node> synergyNodes;

	public Synergy(Node sid, List<Node> snodes)
	{
		synergyID = sid;
        synergyNodes = snodes;
	}

    public Node SynergyID
    {
        get { return this.synergyID; }
    }

    public bool Equals(Synergy other)
    {
        if (other == null)
        {
            return false;
        }
        // Two synergies with the same representative are equal even when their node lists differ.
        if (this.synergyID.Equals(other.synergyID))
        {
            return true;
        }
        return false;
    }

    public override bool Equals(object obj)
    {
        // If parameter is null, return false.
        if (obj == null)
        {
            return false;
        }

        // If parameter cannot be cast to Synergy, return false.
        Synergy p = obj as Synergy;
        if ((object)p == null)
        {
            return false;
        }

        return this.Equals(p);
    }

    public override int GetHashCode()
    {
        return this.synergyID.GetHashCode();
    }

}
