/*
 * Models a write into a function's return node: the fixed FunReturnNode on the left receives
 * whatever the right pointer pair refers to. Arc and node computation is delegated to the shared
 * alpha helpers, and only the right side can be renamed or replaced.
 */
using System.Collections.Generic;
public class FrWriteConstraint : Constraint, System.IEquatable<FrWriteConstraint> {
    FunReturnNode left;									// #l-node
    PointerPair rightPair;											// ⟨i_a,e_a⟩

    public FrWriteConstraint(FunReturnNode l, PointerPair r) {
        left = l;
        rightPair = r;
        name = "FrWrite";
        // A concrete right-hand location gives the type "alpha0", and a symbolic one gives
        // "alpha".
        if (rightPair.Address is Loc) {
            type = "alpha0";
        } else {
            type = "alpha";
        }
    }
	
	public override string ToString() {
        return type + ":" + left.ToString() + "<-" + rightPair.ToString();
    }

    public bool Equals(FrWriteConstraint other) {
        return (left.Equals(other.left) && rightPair.Equals(other.rightPair));
    }
	
	public override List<Node> getNodesOfLeft(List<Node> nodeList) {
        List<Node> addedNode = new List<Node>();
        // The left side is one fixed node, so the result holds exactly one entry, whatever getNode
        // returns for it.
        addedNode.Add(getNode(nodeList,left));
        return addedNode;
    }
    
	public override List<Node> getNodesOfRight(List<Node> nodeList) {
        return getNodeList(nodeList,rightPair.Address.AddressId); 
    }

	public override List<Arc> arcsAdded(List<Arc> pointsToGraph, List<int> functionIDList,List<Node> nodeList) {
        // Uses the same fixed left node and right pair for both arcs and nodes.
        return alphaArcsAdded(left,rightPair,pointsToGraph,functionIDList,nodeList);
    }

	public override List<Node> newNodes(List<Arc> pointsToGraph, List<int> functionIDList,  List<Node> nodeList) {
        return alphaNodesAdded(left,rightPair,pointsToGraph,functionIDList,nodeList);
    }

	/// <summary>
	/// Only the right address is checked; the left side is a node rather than an address, so the
	/// replace methods never change it.
	/// </summary>
	public override bool involved(int uid) {
        return (rightPair.Address.AddressId.Equals(uid));
    }

	public override Constraint replacedConstraint(Loc oldLoc, Loc newLoc) {
        if (involved(oldLoc.AddressId)) {
            PointerPair newRightPair=new PointerPair(newLoc,rightPair.Offset);
			return new FrWriteConstraint(left, newRightPair);
        } else {
            return this;
        }
    }
	
	public override Constraint replaceSymbilicNode(SymbolicNode oldSymbolicNode,SymbolicNode newSymbolicNode) {
        if (involved(oldSymbolicNode.Uid)) {
            PointerPair newRightPair=new PointerPair(new SymbolicVar(newSymbolicNode.Uid),rightPair.Offset);
			return new FrWriteConstraint(left, newRightPair);
        } else {
            return this;
        }
    }
}
