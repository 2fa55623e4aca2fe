using System;
using System.Collections.Generic;

/** A PointerPair is a composite of a left address and an offset expression.
 */
public class PointerPair : System.IEquatable<PointerPair>
{
	Address address;
	OffsetExpr offset;

	/** Construct a new pointer pair with Address a and Offset e.
	 */
	public PointerPair (Address a, OffsetExpr e)
	{
		this.address = a;
		this.offset = e;
	}

    public Address Address
    {
        get { return this.address; }
    }

    public OffsetExpr Offset
    {
        get { return this.offset; }
    }

    /// <summary>
    /// Both lookups go to the address; the offset plays no part in which nodes are found.
    /// </summary>
    public Node getNode(List<Node> nodeList)
    {
        return this.address.getNode(nodeList);
    }

    public List<Node> getNodeList(List<Node> nodeList)
    {
        return this.address.getNodeList(nodeList);
    }

    public override string ToString()
    {
        string ret = string.Empty;
        ret += "(";
        ret += this.address.ToString() + "," + this.offset.ToString();
        ret += ")";
        return ret;
    }

    /// <summary>
    /// Throws when other is null, unlike the object overload, which yields false for null.
    /// </summary>
    public bool Equals(PointerPair other)
    {
        if (this.address.Equals(other.address) && this.offset.Equals(other.offset))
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

        // If parameter cannot be cast to PointerPair, return false.
        PointerPair p = obj as PointerPair;
        if ((object)p == null)
        {
            return false;
        }

        // Return true if the fields match:
        return this.Equals(p);
    }

    /// <summary>
    /// Equal pairs have equal addresses, so the address hash keeps hashing consistent with Equals.
    /// </summary>
    public override int GetHashCode()
    {
        return this.address.GetHashCode();
    }
}
