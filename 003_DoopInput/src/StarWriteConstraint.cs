using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Constraint that writes through the left pointer pair the locations reached by the right pair.
/// </summary>
public class StarWriteConstraint : Constraint, IEquatable<StarWriteConstraint> {
    private PointerPair leftPair;
    private PointerPair rightPair;

    /// <summary>
    /// Initializes a new instance of the StarWriteConstraint class.
    /// </summary>
    /// 
    /// <param name="l">
    /// A PointerPair.
    /// </param>
    /// <param name="r">
    /// A PointerPair.
    /// </param>
    public StarWriteConstraint (PointerPair l, PointerPair r) {
        this.leftPair = l;
        this.rightPair = r;
        this.name = "StarWrite";
        // Both addresses concrete Locs gives alpha0, exactly one gives alpha, and neither gives
        // gamma. Replacements rebuild the constraint, so the type is recomputed.
        if (this.leftPair.Address is Loc) {
            if (this.rightPair.Address is Loc) {
                this.type = "alpha0";
            } else {
                this.type = "alpha";
            }
        } else if (this.rightPair.Address is Loc) {
            this.type = "alpha";
        } else {
            this.type = "gamma";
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
        return this.type + ":*" + this.leftPair.ToString () + "<-" + this.rightPair.ToString ();
    }

    public override List<Node> getNodesOfLeft (List<Node> nodeList) {
        return this.getNodeList (nodeList, this.leftPair.Address.AddressId);
    }

    public override List<Node> getNodesOfRight (List<Node> nodeList) {
        return this.getNodeList (nodeList, this.rightPair.Address.AddressId);
    }

    public override bool involved (int uid) {
        return (this.rightPair.Address.AddressId.Equals (uid) || this.leftPair.Address.AddressId.Equals (uid));
    }

    public override Constraint replacedConstraint (Loc oldLoc, Loc newLoc) {
        if (this.involved (oldLoc.AddressId)) {
            // The right address is checked first. If both addresses share the id, only the right
            // one is replaced, and a second call replaces the left.
            if (this.rightPair.Address.AddressId.Equals (oldLoc.AddressId)) {
                PointerPair newRightPair = new PointerPair (newLoc, this.rightPair.Offset);
                return new StarWriteConstraint (this.leftPair, newRightPair);
            } else if (this.leftPair.Address.AddressId.Equals (oldLoc.AddressId)) {
                PointerPair newLeftPair = new PointerPair (newLoc, this.leftPair.Offset);
                return new StarWriteConstraint (newLeftPair, this.rightPair);
            }
        }
        return this;
    }
    public override Constraint replaceSymbilicNode (SymbolicNode oldSymbolicNode, SymbolicNode newSymbolicNode) {
        if (this.involved (oldSymbolicNode.Uid)) {
            if (this.rightPair.Address.AddressId.Equals (oldSymbolicNode.Uid)) {
                // The address becomes a SymbolicVar carrying the new uid, and the offset is kept.
                PointerPair newRightPair = new PointerPair (new SymbolicVar(newSymbolicNode.Uid), this.rightPair.Offset);
                return new StarWriteConstraint (this.leftPair, newRightPair);
            } else if (this.leftPair.Address.AddressId.Equals (oldSymbolicNode.Uid)) {
                PointerPair newLeftPair = new PointerPair (new SymbolicVar(newSymbolicNode.Uid), this.leftPair.Offset);
                return new StarWriteConstraint (newLeftPair, this.rightPair);
            }
        }
        return this;
    }
    public bool Equals(StarWriteConstraint other) {
        return this.leftPair.Equals(other.leftPair) && this.rightPair.Equals(other.rightPair);
    }

    /// <summary>
    /// Information added.
    /// </summary>
    /// 
    /// <returns>
    /// Return the InformationAdded List and NodeLit are added.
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
    public InformationAdded infoAdded (List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList) {
        Interval newRightInterval = this.rightPair.Offset.getEvaluation(nodeList);
        Interval newLeftInterval = this.leftPair.Offset.getEvaluation(nodeList);
        List<Arc> newArcs = new List<Arc> ();
        List<Node> newNodeList = new List<Node>();
        // If either offset cannot be evaluated, nothing is added, neither arcs nor nodes.
        if(newLeftInterval == null || newRightInterval == null){
            return new InformationAdded(newArcs, newNodeList);
        }

        // New node ids continue from the highest existing id. For example, with max 7 the new
        // nodes get 8, then 9.
        int maxNodeID = this.getMaxNodeId (nodeList);

        List<Loc> rightTargets = new List<Loc> ();
        List<Loc> leftTargets = new List<Loc> ();
        if (this.rightPair.Address is Loc) {
            rightTargets.Add ((Loc)this.rightPair.Address);
        } else {
            rightTargets = this.rightPair.Address.directLocTargets (pointsToGraph);
        }

        if (this.leftPair.Address is Loc) {
            leftTargets.Add ((Loc)this.leftPair.Address);
        } else {
            leftTargets = this.leftPair.Address.directLocTargets (pointsToGraph);
        }

        foreach (Loc leftTarget in leftTargets) {
            // An existing node for this address and interval, in nodeList or made earlier in this
            // call, is reused. Otherwise a new one is created and reported in NewNodes.
            LocNode newLeftNode = this.getLocNode (nodeList, leftTarget.AddressId, newLeftInterval) ?? this.getLocNode (newNodeList, leftTarget.AddressId, newLeftInterval);
            if (newLeftNode == null) {
                newLeftNode = new LocNode (leftTarget.AddressId, newLeftInterval, ++maxNodeID);
                newNodeList.Add (newLeftNode);
            }

            // Every left target gets an arc to every right target. For example, 2 left and 3 right
            // targets give up to 6 arcs.
            foreach (Loc rightTarget in rightTargets) {
                LocNode newRightNode = this.getLocNode (nodeList, rightTarget.AddressId, newRightInterval) ?? this.getLocNode (newNodeList, rightTarget.AddressId, newRightInterval);
                if (newRightNode == null) {
                    newRightNode = new LocNode (rightTarget.AddressId, newRightInterval, ++maxNodeID);
                    newNodeList.Add (newRightNode);
                }
                Arc arc = new Arc (newLeftNode, newRightNode);
                // Arcs already in the graph or already found in this pass are skipped, so repeated
                // solving does not add duplicates.
                if(!pointsToGraph.Contains(arc) && !newArcs.Contains(arc)){
                    newArcs.Add (arc);
                }
            }
        }
        return new InformationAdded (newArcs, newNodeList);
    }

    /// <summary>
    /// Arcses the added.
    /// </summary>
    /// 
    /// <returns>
    /// Return Arc List which is added.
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
        // Both arcsAdded and newNodes rerun infoAdded. Their results agree only while the graph
        // and nodeList are unchanged between the calls.
        return this.infoAdded (pointsToGraph, functionIDList, nodeList).NewArcs;
    }

    /// <summary>
    /// Find new nodes added.
    /// </summary>
    /// 
    /// <returns>
    /// Return Node List which is added.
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
        return this.infoAdded (pointsToGraph, functionIDList, nodeList).NewNodes;
    }
}
