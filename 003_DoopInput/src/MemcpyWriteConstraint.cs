/*
 * Models copying a range of memory from the right pointer pair's targets to the left pair's
 * targets, with the copied length given as an offset expression. infoAdded evaluates the offsets
 * and the length, then copies every points-to arc that starts inside the source range into an arc
 * starting at the matching shifted offset in the destination. It creates destination location
 * nodes as needed. arcsAdded and newNodes each rerun infoAdded and keep one half of its result.
 * The type tag records which sides are concrete locations.
 */
using System.Collections.Generic;

public class MemcpyWriteConstraint : Constraint, System.IEquatable<MemcpyWriteConstraint> {
    PointerPair leftPair;											// ⟨i_a,e_a⟩
	PointerPair rightPair;											// ⟨i_a,e_a⟩
	OffsetExpr leftOffset;
	/// <summary>
	/// Expression for how many offset units are copied; it is evaluated against the node list in
	/// infoAdded.
	/// </summary>
	OffsetExpr lenth;
	
	public MemcpyWriteConstraint(PointerPair l, PointerPair r, OffsetExpr i) {
		leftPair = l;
        rightPair = r;
		lenth = i;
        name = "MemcpyWrite";
		// Type reflects which sides are concrete: both gives alpha, only the left gives beta, only
		// the right gives gamma, and neither gives delta.
		if (leftPair.Address is Loc) {
			if (rightPair.Address is Loc) {
				type = "alpha";
			} else {
				type = "beta";
			}
		} else {
			if (rightPair.Address is Loc) {
				type = "gamma";
			} else {
				type = "delta";
			}
		}
    }
    
    public OffsetExpr Lenth{
    	get{
			return lenth;
    	}
    }
	
	public override string ToString() {
        string str=string.Empty;
        // Pairs and length are joined with no separator between them inside "memcpy(...)".
        str+=type+":memcpy("+leftPair.ToString()+rightPair.ToString()+lenth.ToString()+")";
        return str;
    }
    
    public bool Equals(MemcpyWriteConstraint other) {
        return (leftPair.Equals(other.leftPair)&&rightPair.Equals(other.rightPair)&&lenth.Equals(other.lenth));
    }

	public override bool involved(int uid) {
        return (rightPair.Address.AddressId.Equals(uid))||(leftPair.Address.AddressId.Equals(uid));
    }

	public override List<Node> getNodesOfLeft(List<Node> nodeList) {
        return getNodeList(nodeList,leftPair.Address.AddressId);
    }
    
	public override List<Node> getNodesOfRight(List<Node> nodeList) {
        return getNodeList(nodeList,rightPair.Address.AddressId);
    }
	
	public override Constraint replacedConstraint(Loc oldLoc, Loc newLoc) {
        if (involved(oldLoc.AddressId)) {
			// The right side is checked first, so a constraint whose two sides share the old
			// location gets only its right side replaced.
			if (rightPair.Address.AddressId.Equals(oldLoc.AddressId)) {
				PointerPair newRightPair=new PointerPair(newLoc,rightPair.Offset);
				return new MemcpyWriteConstraint(leftPair, newRightPair,lenth);
			} else if (leftPair.Address.AddressId.Equals(oldLoc.AddressId)) {
				PointerPair newLeftPair=new PointerPair(newLoc,leftPair.Offset);
				return new MemcpyWriteConstraint(newLeftPair, rightPair,lenth);
			} else {
				return this;
			}
        } else {
            return this;
        }
    }
    
    public override Constraint replaceSymbilicNode(SymbolicNode oldSymbolicNode,SymbolicNode newSymbolicNode) {
        if (involved(oldSymbolicNode.Uid)) {
			if (rightPair.Address.AddressId.Equals(oldSymbolicNode.Uid)) {
				PointerPair newRightPair=new PointerPair(new SymbolicVar(newSymbolicNode.Uid),rightPair.Offset);
				return new MemcpyWriteConstraint(leftPair, newRightPair,lenth);
			} else if (leftPair.Address.AddressId.Equals(oldSymbolicNode.Uid)) {
				PointerPair newLeftPair=new PointerPair(new SymbolicVar(newSymbolicNode.Uid),leftPair.Offset);
				return new MemcpyWriteConstraint(newLeftPair, rightPair,lenth);
			} else {
				return this;
			}
        } else {
            return this;
        }
    }
    
    /// <summary>
    /// Returns 0 for an empty list; new nodes take IDs from this value upward, so existing IDs 3
    /// and 7 give a first new ID of 8.
    /// </summary>
    private int getMaxNodeId(List<Node> nodeList) {
    	int maxId=0;
		foreach(Node node in nodeList) {
			if(node.getID()>maxId) {
				maxId=node.getID();
			}
		}
		return maxId;
	}

	public override List<Arc> arcsAdded(List<Arc> pointsToGraph, List<int> functionIDList,List<Node> nodeList) {
        return infoAdded(pointsToGraph,functionIDList,nodeList).NewArcs;
    }
    
	public override List<Node> newNodes(List<Arc> pointsToGraph, List<int> functionIDList,  List<Node> nodeList) {
        return infoAdded(pointsToGraph,functionIDList,nodeList).NewNodes;
    }
    
	public InformationAdded infoAdded(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList) {
    	Interval evaRight=rightPair.Offset.getEvaluation(nodeList);
    	Interval evaLeft=leftPair.Offset.getEvaluation(nodeList);
    	Interval evaLen= lenth.getEvaluation(nodeList);
        List<Arc> retPGraph=new List<Arc>();
		List<Node> newNodeList=new List<Node>();
		// If either offset or the length cannot be evaluated, no arcs or nodes are produced.
		if(evaLeft==null||evaRight==null||evaLen==null) {
			return new InformationAdded(retPGraph,newNodeList);
		}
		int maxNodeId=getMaxNodeId(nodeList);
		List<Loc> rightLocs=new List<Loc>();
		List<Loc> leftLocs=new List<Loc>();
		if(rightPair.Address is Loc) {
			rightLocs.Add((Loc)rightPair.Address);
		} else {
			rightLocs=rightPair.Address.directLocTargets(pointsToGraph);
		}
		if(leftPair.Address is Loc) {
			leftLocs.Add((Loc)leftPair.Address);
		} else {
			leftLocs=leftPair.Address.directLocTargets(pointsToGraph);
		}
		foreach(Loc leftLoc in leftLocs) {
			foreach(Loc rightLoc in rightLocs) {
				// Every pairing of destination and source location is tried, and every arc leaving
				// the source location is a candidate for copying.
				foreach(Arc arcRight in rightLoc.directArcs(pointsToGraph)) {
					// The source range runs from the right offset to the right offset plus the
					// length, with [0,0] joined into the length so the range always includes the
					// start; e.g. right offset [4,4] and length [8,8] give length [0,8] and range
					// [4,12], so an arc leaving offset 8 is copied.
					if ((evaRight+evaLen.convexUnion(new Interval(0,0))).interset(arcRight.Source.Offset.getEvaluation(nodeList))) {
						// The arc's position relative to the source start is moved onto the
						// destination start: continuing the example with left offset [0,0], 8
						// minus 4 plus 0 gives [4,4].
						Interval offset=arcRight.Source.Offset.getEvaluation(nodeList)-evaRight+evaLeft;
						// Existing nodes are searched before nodes made earlier in this call, so
						// each destination location and offset gets a single node.
						LocNode left=getLocNode(nodeList,leftLoc.AddressId,offset) ?? getLocNode(newNodeList,leftLoc.AddressId,offset);
						if(left==null) {
							left=new LocNode(leftLoc.AddressId,offset,++maxNodeId);
							newNodeList.Add(left);
						}
						Arc newArc;
						// Both branches point the new arc at the same node the copied arc points
						// to.
						if (arcRight.Destination is LocNode) {
							LocNode right=(LocNode)arcRight.Destination;
							newArc=new Arc(left,right);
						} else {
							Node right=arcRight.Destination;
							newArc=new Arc(left,right);
						}
						// Arcs already in the graph or already collected in this call are skipped,
						// so each arc appears once in the result.
						if (!pointsToGraph.Contains(newArc)&&!retPGraph.Contains(newArc)) {
							retPGraph.Add(newArc);
						}
					}
				}
			}
		}
		return new InformationAdded(retPGraph,newNodeList);
    }
}
