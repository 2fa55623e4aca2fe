/*
 * Models a write of a pointer into a numbered parameter of a function reached through the left
 * pointer pair. infoAdded finds that function's parameter node and links it to a location node for
 * each target of the right pair, returning the new arcs together with any location nodes it had to
 * create. arcsAdded and newNodes each rerun infoAdded on the same inputs and keep one half of its
 * result. The replace methods build a new constraint with one side swapped and leave this one's
 * fields unchanged.
 */
using System.Collections.Generic;


public class FpWriteConstraint : Constraint, System.IEquatable<FpWriteConstraint> {
	/// <summary>
	/// Pointer pair whose address leads, either directly or through its points-to arcs, to the
	/// function whose parameter is written.
	/// </summary>
	PointerPair leftPair;
	PointerPair rightPair;											// ⟨i_a,e_a⟩
    /// <summary>
    /// Index of the parameter being written; getFiNode uses it to pick the parameter node, and
    /// ToString shows it after "fp".
    /// </summary>
    int parameter;
	
	public FpWriteConstraint(PointerPair l, PointerPair r,int parameter) {
		leftPair = l;
        rightPair = r;
        this.parameter=parameter;
        name = "FpWrite";
        type = "gamma";
    }
	
	public override string ToString() {
        // With parameter 2 the text reads "gamma:fp2", then the left pair, then "<-", then the
        // right pair.
        return type+":fp"+parameter.ToString()+ leftPair.ToString() + "<-" + rightPair.ToString();
    }
    
    public override List<Node> getNodesOfLeft(List<Node> nodeList){
    	return getNodeList(nodeList,leftPair.Address.AddressId);
    }
    public override List<Node> getNodesOfRight(List<Node> nodeList) {
        return getNodeList(nodeList,rightPair.Address.AddressId);
	}
    
    
    /// <summary>
    /// Two constraints differing only in parameter write different parameters, so they differ.
    /// </summary>
    public bool Equals(FpWriteConstraint other) {
        return (leftPair.Equals(other.leftPair) && rightPair.Equals(other.rightPair) && parameter == other.parameter);
    }
	
	/// <summary>
	/// Resolves both sides to concrete locations, finds the parameter node of each function the
	/// left side reaches, and pairs it with a node for every right location at the right offset.
	/// </summary>
	public InformationAdded infoAdded(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList) {
		Interval offLeft=leftPair.Offset.getEvaluation(nodeList);
		Interval offRight=rightPair.Offset.getEvaluation(nodeList);
		List<Arc> retPGraph=new List<Arc>();
		List<Node> newNodeList=new List<Node>();
		// New LocNodes take IDs counting up from the largest existing ID, so they do not collide
		// with IDs in nodeList.
		int maxNodeId=getMaxNodeId(nodeList);
		List<Loc> leftLocs=new List<Loc>();
		// A concrete location stands for itself; a symbolic address is resolved to the locations
		// it points to in the current graph.
		if(leftPair.Address is Loc) {
			leftLocs.Add((Loc)leftPair.Address);
		} else {
			leftLocs=leftPair.Address.directLocTargets(pointsToGraph);
		}
		List<Loc> rightLocs=new List<Loc>();
		if(rightPair.Address is Loc) {
			rightLocs.Add((Loc)rightPair.Address);
		} else {
			rightLocs=rightPair.Address.directLocTargets(pointsToGraph);
		}
		foreach (Loc leftLoc in leftLocs) {
			List<Arc> arcLeftList=leftLoc.directArcs(pointsToGraph);
			// A left location with outgoing arcs acts as a pointer: each arc whose source offset
			// overlaps the left offset leads to a candidate function, and a null left offset
			// matches no arc.
			if(arcLeftList.Count>0){
				foreach (Arc arcLeft in arcLeftList) {
					if (offLeft!=null && offLeft.interset(arcLeft.Source.Offset.getEvaluation(nodeList))) {
						Loc locAfter=new Loc(arcLeft.Destination.getID());
						// Only destinations listed as functions can have parameter nodes; any
						// other destination is skipped.
						if (locAfter.isInFunctionIDList(functionIDList)) {
							Interval offset=new Interval(0,0);
							FunParameterNode left=getFiNode(nodeList,locAfter.AddressId,offset,parameter);
							if (left!=null) {
								foreach (Loc rightLoc in rightLocs) {
									// The right node is looked up among existing nodes first and
									// then among nodes made earlier in this call, so each location
									// and offset pair gets a single node even when several left
									// targets reach it.
									LocNode right=getLocNode(nodeList,rightLoc.AddressId,offRight) ?? getLocNode(newNodeList,rightLoc.AddressId,offRight);
									if(right==null) {
										right=new LocNode(rightLoc.AddressId,offRight,++maxNodeId);
										newNodeList.Add(right);
									}
									Arc newArc=new Arc(left,right);
									// An arc already in the graph or already collected is not
									// added again, and the parameter node's offset is set to the
									// right offset only when the arc is new.
									if (!pointsToGraph.Contains(newArc)&&!retPGraph.Contains(newArc)) {
				                		left.setOffset(offRight);
										retPGraph.Add(newArc);
									}
								}
							}
						}
					}
				}
			} else if(leftLoc.isInFunctionIDList(functionIDList)) {
				Interval offset=new Interval(0,0);
				FunParameterNode left=getFiNode(nodeList,leftLoc.AddressId,offset,parameter);
				if (left!=null) {
					foreach (Loc rightLoc in rightLocs) {
						LocNode right=getLocNode(nodeList,rightLoc.AddressId,offRight) ?? getLocNode(newNodeList,rightLoc.AddressId,offRight);
						if(right==null) {
							right=new LocNode(rightLoc.AddressId,offRight,++maxNodeId);
							newNodeList.Add(right);
						}
						Arc newArc=new Arc(left,right);
						if (!pointsToGraph.Contains(newArc)&&!retPGraph.Contains(newArc)) {
	                		left.setOffset(offRight);
							retPGraph.Add(newArc);
						}
					}
				}
			}
		}
		return new InformationAdded(retPGraph,newNodeList);
	}
    
    public override List<Arc> arcsAdded(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList) {
		return infoAdded(pointsToGraph,functionIDList,nodeList).NewArcs;
    }

    public override List<Node> newNodes(List<Arc> pointsToGraph,  List<int> functionIDList,List<Node> nodeList) {
        return infoAdded(pointsToGraph,functionIDList,nodeList).NewNodes;
    }

    /// <summary>
    /// True when uid matches the address ID of either side.
    /// </summary>
    public override bool involved(int uid) {
        return (rightPair.Address.AddressId.Equals(uid))||(leftPair.Address.AddressId.Equals(uid));
    }

    public override Constraint replacedConstraint(Loc oldLoc, Loc newLoc) {
        // The right side is checked first, so when both sides match oldLoc only the right one is
        // replaced; the offsets and the parameter carry over.
        if (involved(oldLoc.AddressId)) {
			if (rightPair.Address.AddressId.Equals(oldLoc.AddressId)) {
				PointerPair newRightPair=new PointerPair(newLoc,rightPair.Offset);
				return new FpWriteConstraint(leftPair, newRightPair,parameter);
			} else if (leftPair.Address.AddressId.Equals(oldLoc.AddressId)) {
				PointerPair newLeftPair=new PointerPair(newLoc,leftPair.Offset);
				return new FpWriteConstraint(newLeftPair, rightPair,parameter);
			} else {
				return this;
			}
        } else {
            return this;
        }
    }
    
    /// <summary>
    /// Works like replacedConstraint, but the new address is a symbolic variable carrying the new
    /// node's Uid.
    /// </summary>
    public override Constraint replaceSymbilicNode(SymbolicNode oldSymbolicNode,SymbolicNode newSymbolicNode) {
        if (involved(oldSymbolicNode.Uid)) {
			if (rightPair.Address.AddressId.Equals(oldSymbolicNode.Uid)) {
				PointerPair newRightPair=new PointerPair(new SymbolicVar(newSymbolicNode.Uid),rightPair.Offset);
				return new FpWriteConstraint(leftPair, newRightPair,parameter);
			} else if (leftPair.Address.AddressId.Equals(oldSymbolicNode.Uid)) {
				PointerPair newLeftPair=new PointerPair(new SymbolicVar(newSymbolicNode.Uid),leftPair.Offset);
				return new FpWriteConstraint(newLeftPair, rightPair,parameter);
			} else {
				return this;
			}
        } else {
            return this;
        }
    }
}
