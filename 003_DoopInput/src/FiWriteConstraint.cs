using System;
using System.Collections.Generic;

/// <summary>
/// Constraint where a function parameter node takes the locations reached by a pointer pair.
/// </summary>
public class FiWriteConstraint : Constraint, IEquatable<FiWriteConstraint> {
    private FunParameterNode left;
    private PointerPair rightPair;

    /// <summary>
    /// Initializes a new instance of the FiWriteConstraint class.
    /// </summary>
    /// 
    /// <param name="l">
    /// Fun Node.
    /// </param>
    /// <param name="r">
    /// A PointerPair.
    /// </param>
    public FiWriteConstraint (FunParameterNode l, PointerPair r) {
        this.left = l;
        this.rightPair = r;
        this.name = "FiWrite";
        // A concrete Loc address gives alpha0 and a symbolic one gives alpha. Replacing the
        // address through the constructor recomputes this.
        if (this.rightPair.Address is Loc) {
            this.type = "alpha0";
        } else {
            this.type = "alpha";
        }
    }

    /// <summary>
    /// Get the string representation of this instance.
    /// </summary>
    /// 
    /// <returns>
    /// Return the string.
    /// </returns>
    public override string ToString () {
        return this.type + ":" + this.left.ToString () + "<-" + this.rightPair.ToString ();
    }
    public bool Equals(FiWriteConstraint other) {
        return this.left.Equals(other.left) && this.rightPair.Equals(other.rightPair);
    }

    public override List<Node> getNodesOfLeft (List<Node> nodeList) {
        List<Node> retList = new List<Node> ();
        // The left side is always exactly one node, taken from nodeList.
        retList.Add (this.getNode (nodeList, this.left));
        return retList;
    }

    public override List<Node> getNodesOfRight (List<Node> nodeList) {
        return this.getNodeList (nodeList, this.rightPair.Address.AddressId);
    }

    /// <summary>
    /// Arcses the added.
    /// </summary>
    /// 
    /// <returns>
    /// Return list which the new arc is added.
    /// </returns>
    /// 
    /// <param name="pointsToGraph">
    /// Points to graph.
    /// </param>
    /// <param name="functionIDList">
    /// Function IDList.
    /// </param>
    /// <param name="nodeList">
    /// Node list.
    /// </param>
    public override List<Arc> arcsAdded (List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList) {
        // Arc creation is done by the shared alpha helper in the base class.
        return this.alphaArcsAdded (this.left, this.rightPair, pointsToGraph, functionIDList, nodeList);
    }

    /// <summary>
    /// Find new nodes added.
    /// </summary>
    /// 
    /// <returns>
    /// Return list which the new node is added.
    /// </returns>
    /// 
    /// <param name="pointsToGraph">
    /// Points to graph.
    /// </param>
    /// <param name="functionIDList">
    /// Function IDList.
    /// </param>
    /// <param name="nodeList">
    /// Node list.
    /// </param>
    public override List<Node> newNodes (List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList) {
        // Node creation is done by the shared alpha helper in the base class.
        return this.alphaNodesAdded (this.left, this.rightPair, pointsToGraph, functionIDList, nodeList);
    }

    public override bool involved (int uid) {
        // Only the right address counts, so the left parameter node is never replaced by either
        // replace method.
        return this.rightPair.Address.AddressId.Equals (uid);
    }

    public override Constraint replacedConstraint (Loc oldLoc, Loc newLoc) {
        if (this.involved (oldLoc.AddressId)) {
            // The offset is kept. A symbolic address replaced by a Loc becomes alpha0.
            PointerPair newPointerPair = new PointerPair (newLoc, this.rightPair.Offset);
            return new FiWriteConstraint (this.left, newPointerPair);
        } else {
            return this;
        }
    }
    
    public override Constraint replaceSymbilicNode (SymbolicNode oldSymbolicNode, SymbolicNode newSymbolicNode) {
        if (this.involved (oldSymbolicNode.Uid)) {
            // The address becomes a SymbolicVar carrying the new uid, and the offset is kept.
            PointerPair newRightPair = new PointerPair (new SymbolicVar(newSymbolicNode.Uid), this.rightPair.Offset);
            return new FiWriteConstraint (this.left, newRightPair);
        } else {
            return this;
        }
    }
}
