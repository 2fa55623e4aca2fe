/*
 * Base class for pointer-analysis constraints. Subclasses override arcsAdded, newNodes and the
 * left/right node getters, and this class supplies the lookup and arc-building helpers they call.
 * satisfied is the entry point: it runs arcsAdded on a copied node list and a fresh arc list, so
 * offsets set during inference land on the copies. Equality goes by the name field first and then
 * by the matching subclass's own Equals. New location nodes get IDs counting up from the current
 * maximum ID in the node list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/** Every constraint has a left and a right computational element. From the set of already existing pointer 
 * relations, the constraints infer new ones.
**/
public class Constraint : System.IEquatable<Constraint>
{
    /// <summary>
    /// Set only by subclasses; it is returned by both Type and the overridable getConstraintType.
    /// </summary>
    protected string type;
	/// <summary>
	/// Picks which subclass cast Equals performs, so a constraint with one of the listed names must
	/// be an instance of the matching subclass.
	/// </summary>
	protected string name;
	
	public Constraint()
	{
	}

    public string Name
    {
        get { return this.name; }
    }

    public string Type
    {
        get { return this.type; }
    }

    public virtual string getConstraintType()
    {
        return this.type;
    }

    public bool Equals(Constraint other)
    {
        // If parameter is null, return false.
        if (object.ReferenceEquals(other, null))
        {
            return false;
        }
        // Different names mean different constraint kinds and are unequal; with equal names, the
        // name chooses which subclass comparison runs.
        if (this.name.Equals(other.name))
        {
            if (this.name.Equals("PointerPairRead"))
            {
                return ((PointerPairReadConstraint)this).Equals((PointerPairReadConstraint) other);
            }
            else if (this.name.Equals("DerefRead"))
            {
                return ((DerefReadConstraint)this).Equals((DerefReadConstraint)other);
            }
            else if (this.name.Equals("FrRead"))
            {
                return ((FrReadConstraint)this).Equals((FrReadConstraint) other);
            }
            else if (this.name.Equals("FiRead"))
            {
                return ((FiReadConstraint) this).Equals((FiReadConstraint) other);
            }
            else if (this.name.Equals("StarWrite"))
            {
                return ((StarWriteConstraint) this).Equals((StarWriteConstraint) other);
            }
            else if (this.name.Equals("FiWrite"))
            {
                return ((FiWriteConstraint) this).Equals((FiWriteConstraint) other);
            }
            else if (this.name.Equals("FrWrite"))
            {
                return ((FrWriteConstraint) this).Equals((FrWriteConstraint) other);
            }
            else if (this.name.Equals("MemcpyWrite"))
            {
                return ((MemcpyWriteConstraint) this).Equals((MemcpyWriteConstraint) other);
            }
            else if (this.name.Equals("FpWrite"))
            {
                return ((FpWriteConstraint) this).Equals((FpWriteConstraint) other);
            }
            else if (this.name.Equals("RetfpRead"))
            {
                return ((RetfpReadConstraint) this).Equals((RetfpReadConstraint) other);
            }
        }
        else
        {
            return false;
        }
        // Two constraints that share a name outside the listed kinds reach this line and are
        // treated as unequal.
        return false;
    }

    public override bool Equals(object obj)
    {
        // If parameter is null, return false.
        if (obj == null)
        {
            return false;
        }

        // If parameter cannot be cast to Constraint, return false.
        Constraint p = obj as Constraint;
        if ((object)p == null)
        {
            return false;
        }

        return this.Equals(p);
    }

    /// <summary>
    /// Builds new node objects with the same Uid, evaluation and ID. FunParameterNode also keeps
    /// its Parameter. Each type test runs on its own, and nodes matching none of the four are left
    /// out of the copy.
    /// </summary>
    private List<Node> copyNodeList(List<Node> nodeList)
    {
        List<Node> newNodes = new List<Node>();
        foreach (Node n in nodeList)
        {
            if (n is LocNode)
            {
                newNodes.Add(new LocNode(n.Uid, n.getEvaluation(), n.getID()));
            }
            if (n is SymbolicNode)
            {
                newNodes.Add(new SymbolicNode(n.Uid, n.getEvaluation(), n.getID()));
            }
            if (n is FunReturnNode)
            {
                newNodes.Add(new FunReturnNode(n.Uid, n.getEvaluation(), n.getID()));
            }
            if (n is FunParameterNode)
            {
                FunParameterNode funParam = (FunParameterNode) n;
                newNodes.Add(new FunParameterNode(funParam.Uid, funParam.getEvaluation(), funParam.Parameter, funParam.getID()));
            }
        }
        return newNodes;
    }

    public List<Arc> satisfied(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
    {
        // arcsAdded helpers call setOffset on nodes found in this list, so working on copies keeps
        // those offset changes out of the caller's nodes.
        List<Node> newNodes = copyNodeList(nodeList);
        // A new list holding the same Arc objects, so an override that changes the list does not
        // change the caller's graph list.
        List<Arc> newPointsToGraph = new List<Arc>();
        foreach (Arc a in pointsToGraph)
        {
            newPointsToGraph.Add(a);
        }
        return this.arcsAdded(newPointsToGraph, functionIDList, newNodes);
    }

    /// <summary>
    /// Default for constraints that involve no node; subclasses override it to test a uid.
    /// </summary>
    public virtual bool involved(int uid)
    {
        return false;
    }

    /// <summary>
    /// Defaults return the constraint unchanged, so subclasses without these location or symbolic
    /// references need no override.
    /// </summary>
    public virtual Constraint replacedConstraint(Loc oldLoc, Loc newLoc)
    {
        return this;
    }

    public virtual Constraint replaceSymbilicNode(SymbolicNode oldSymbolicNode, SymbolicNode newSymbolicNode)
    {
        return this;
    }

#region methodImplementedinConstraints
    /** Yields the arcs that the constraint adds to the pointsToGraph.
    */
    public virtual List<Arc> arcsAdded(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
    {
        return new List<Arc>();
    }

    /** Checks whether a Node with uid id is included in nodeList.
    */
    public bool containsId(List<Node> nodeList, int id)
    {
        // Linear scan comparing Uid, not the numeric ID from getID.
        foreach (Node n in nodeList)
        {
            if (n.Uid == id)
            {
                return true;
            }
        }
        return false;
    }

    /** Auxiliary method that yields the elements at the left of the constraint
     */
    public virtual List<Node> getNodesOfLeft(List<Node> nodeList)
    {
        return new List<Node>();
    }

    /** Auxiliary method that yields the elements at the right of the constraint
     */
    public virtual List<Node> getNodesOfRight(List<Node> nodeList)
    {
        return new List<Node>();
    }

    public int getMaxNodeId(List<Node> nodeList)
    {
        // An empty list gives 0, so the first node created there gets ID 1.
        if (nodeList.Count == 0)
        {
            return 0;
        }
        else
        {
            int[] allnumbers = new int[nodeList.Count];
            int cnt = 0;
            foreach (Node n in nodeList)
            {
                allnumbers[cnt] = n.getID();
                cnt++;
            }
            // For IDs 3, 7 and 5 this returns 7, and alphaInfoAdded numbers the next new node 8.
            return allnumbers.Max();
        }
    }
    /** Auxiliary method that yields nodes from nodeList
     */
    public Node getNode(List<Node> nodeList, Node node)
    {
        // FunParameterNode and LocNode are matched through Equals via Contains/IndexOf. If a
        // FunParameterNode is not found, control goes on to the LocNode test below.
        if (node is FunParameterNode)
        {
            FunParameterNode funParamNode = (FunParameterNode)node;
            if (nodeList.Contains(funParamNode))
            {
                return nodeList[nodeList.IndexOf(funParamNode)];
            }
        }
        if (node is LocNode)
        {
            LocNode locNode = (LocNode)node;
            if (nodeList.Contains(locNode))
            {
                return nodeList[nodeList.IndexOf(locNode)];
            }
        }
        else
        {
            // Nodes that are not LocNode are matched by Uid alone, and the first match wins.
            foreach (Node n in nodeList)
            {
                if (n.Uid == node.Uid)
                {
                    return n;
                }
            }
        }
        // Null means no node in the list matched.
        return null;
    }

    /** Auxiliary method that yields ReturnNode with id in nodeList
     */
    public FunReturnNode getFunNode(List<Node> nodeList, int id)
    {
        foreach (Node n in nodeList)
        {
            // Matches on getID, not Uid, and only among FunReturnNode entries.
            if (n is FunReturnNode)
            {
                int thisNodeId = n.getID();
                if (thisNodeId.Equals(id)) {
                    return (FunReturnNode) n;
                }
            }
        }
        return null;
    }

    /** Auxiliary method that yields ParameterNode with id, e and p in the nodeList.
     */
    public FunParameterNode getFiNode(List<Node> nodeList, int id, Interval e, int p)
    {
        // The probe's last argument is 0. The stored list entry is returned rather than the probe,
        // so the caller gets that node's real ID.
        FunParameterNode tempfiNode = new FunParameterNode(id, e, p, 0);
        if (nodeList.Contains(tempfiNode))
        {
            return (FunParameterNode) nodeList[nodeList.IndexOf(tempfiNode)];
        }
        return null;
    }

    /** Auxiliary method that yields LocNode with id and e.
     */
    public LocNode getLocNode(List<Node> nodeList, int id, Interval e)
    {
        // Same probe-and-return approach as getFiNode: the node already in the list is returned,
        // carrying its real ID.
        LocNode temploc = new LocNode(id, e, 0);
        if (nodeList.Contains(temploc))
        {
            return (LocNode) nodeList[nodeList.IndexOf(temploc)];
        }
        return null;

    }

    /** Auxiliary method that yields all the nodes from the Nodelist with Uid == id.
     */
    public List<Node> getNodeList(List<Node> nodeList, int id)
    {
        List<Node> newNodeList = new List<Node>();
        foreach (Node n in nodeList)
        {
            if (n.Uid == id)
            {
                newNodeList.Add(n);
            }
        }
        return newNodeList;
    }
#endregion

#region helpMethodsofArcsAdded
    public InformationAdded alphaInfoAdded(Node left, PointerPair rightPair, List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
    {
        // A null evaluation makes the loop below add nothing, so the result holds two empty lists.
        Interval intervalEval = rightPair.Offset.getEvaluation(nodeList);
        List<Arc> newArcs = new List<Arc>();
        List<Node> newNodes = new List<Node>();
        // New nodes are numbered from this maximum upward, one per node created in this call.
        int maxNumber = this.getMaxNodeId(nodeList);
        List<Loc> locList = new List<Loc>();
        // A Loc address is its own target. Any other address is resolved to the Loc nodes it
        // points to directly in the current graph.
        if (rightPair.Address is Loc)
        {
            locList.Add((Loc) rightPair.Address);
        }
        else
        {
            locList = rightPair.Address.directLocTargets(pointsToGraph);
        }

        foreach (Loc l in locList)
        {
            if (intervalEval != null) {
                LocNode rightNode = this.getLocNode(nodeList, l.AddressId, intervalEval);
                // Reuses an existing LocNode with this address and interval; otherwise it creates
                // one with the next free ID and reports it in NewNodes.
                if (rightNode == null)
                {
                    maxNumber = maxNumber + 1;
                    rightNode = new LocNode(l.AddressId, intervalEval, maxNumber);
                    newNodes.Add(rightNode);
                }
                

                Node thisLeft = this.getNode(nodeList, left);
                Arc thisArc = new Arc(thisLeft, rightNode);
                // Skips arcs already in the graph or already collected, so each arc is reported at
                // most once. The left node's offset is only updated when an arc is actually added.
                if (!pointsToGraph.Contains(thisArc) && !newArcs.Contains(thisArc))
                {
                    thisLeft.setOffset(intervalEval);
                    newArcs.Add(thisArc);
                }
            }

        }
        return new InformationAdded(newArcs, newNodes);

    }

    public List<Arc> alphaNodesArcsAdded(Node left, Node right, List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
    {
        List<Arc> newArcs = new List<Arc>();
        // Copies every direct target of right onto left, giving left the offset of each target
        // added. With several targets, the last new arc decides the final offset.
        List<Node> rightTargets = right.directTargets(pointsToGraph);
        foreach (Node rightTarget in rightTargets)
        {
            Node thisLeft = this.getNode(nodeList, left);
            Node thisRightNode = this.getNode(nodeList, rightTarget);
            Arc thisArc = new Arc(thisLeft, thisRightNode);
            if (!pointsToGraph.Contains(thisArc) && !newArcs.Contains(thisArc))
            {
                thisLeft.setOffset(thisRightNode.Offset);
                newArcs.Add(thisArc);
            }
        }
        return newArcs;
    }

    /// <summary>
    /// Each of these two wrappers reruns alphaInfoAdded. While nodeList stays the same, both runs
    /// give new nodes the same IDs.
    /// </summary>
    public List<Arc> alphaArcsAdded(Node left, PointerPair rightPair, List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
    {
        return this.alphaInfoAdded(left, rightPair, pointsToGraph, functionIDList, nodeList).NewArcs;
    }

    public List<Node> alphaNodesAdded(Node left, PointerPair rightPair, List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
    {
        return this.alphaInfoAdded(left, rightPair, pointsToGraph, functionIDList, nodeList).NewNodes;
    }

    public List<Arc> gammaArcsAddes(Node left, Node right, List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
    {
        List<Arc> newArcs = new List<Arc>();
        // Adds an arc from every target of left to every target of right, the cross product minus
        // arcs already present. If either side has no targets, nothing is added.
        List<Node> leftTargets = left.directTargets(pointsToGraph);
        List<Node> rightTargets = right.directTargets(pointsToGraph);
        foreach (Node leftTarget in leftTargets)
        {
            foreach (Node rightTarget in rightTargets)
            {
                Arc thisArc = new Arc(leftTarget, rightTarget);
                if (!pointsToGraph.Contains(thisArc) && !newArcs.Contains(thisArc))
                {
                    newArcs.Add(thisArc);
                }
            }
        }

        return newArcs;
    }
#endregion

    /// <summary>
    /// Default reports no new nodes; subclasses that create nodes override it.
    /// </summary>
    public virtual List<Node> newNodes(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
    {
        return new List<Node>();
    }
}
