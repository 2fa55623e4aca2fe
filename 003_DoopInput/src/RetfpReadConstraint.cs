/*
 * Makes a left symbolic node point at the targets of function return nodes reached through
 * rightPair. The type is "alpha" when the address is a concrete Loc and "beta" otherwise.
 * infoAdded does all the work; arcsAdded and newNodes each call it and keep one half of the
 * result, so asking for both runs it twice. Both replacement methods return a new constraint when
 * they change something and this instance otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class RetfpReadConstraint : Constraint, IEquatable<RetfpReadConstraint> {
		private SymbolicNode left;

		private PointerPair rightPair;

		public RetfpReadConstraint (SymbolicNode l, PointerPair r)
		{
				this.left = l;
				this.rightPair = r;
				this.name = "RetfpRead";
				if (this.rightPair.Address is Loc) {
						this.type = "alpha";
				} else {
						this.type = "beta";
				}
		}

		public override string ToString ()
		{
				string text = string.Empty;
				text = text + this.type + ":";
				text += this.left.ToString();
				text += "$-";
				text += "retfp";
				// The text is "type:left$-retfp" followed directly by the pair's own string.
				text += this.rightPair.ToString();
				return text;
		}

		public bool Equals (RetfpReadConstraint other)
		{
				return this.left.Equals (other.left) && this.rightPair.Equals (other.rightPair);
		}

		public override List<Node> getNodesOfLeft (List<Node> nodeList)
		{
				List<Node> list = new List<Node> ();
				list.Add (base.getNode (nodeList, this.left));
				return list;
		}

		public override List<Node> getNodesOfRight (List<Node> nodeList)
		{
				return base.getNodeList (nodeList, this.rightPair.Address.AddressId);
		}

		public InformationAdded infoAdded (List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
		{
				// If this evaluates to null, the arc-following branch skips every arc, but the
				// branch for a target with no arcs does not check it.
				Interval evaluation = this.rightPair.Offset.getEvaluation (nodeList);
				List<Arc> newArcs = new List<Arc> ();
				List<Node> newNodeList = new List<Node> ();
				int maxNodeID = base.getMaxNodeId (nodeList);
				List<Loc> targets = new List<Loc> ();
				// A concrete Loc is the only target; a symbolic address is resolved to the Locs it
				// points to directly in the graph.
				if (this.rightPair.Address is Loc) {
						targets.Add ((Loc)this.rightPair.Address);
				} else {
						targets = this.rightPair.Address.directLocTargets (pointsToGraph);
				}
				foreach (Loc target in targets) {
						List<Arc> targetArcs = target.directArcs (pointsToGraph);
						// A target with outgoing arcs is read through those arcs; a target with
						// none is itself treated as the possible function location.
						if (targetArcs.Count<Arc> () > 0) {
								foreach (Arc targetArc in targetArcs) {
										// Only arcs whose source offset interval overlaps the read
										// offset are followed, and their destination becomes the
										// candidate function location.
										if (evaluation != null && evaluation.interset (targetArc.Source.Offset.getEvaluation (nodeList))) {
												Loc loc = new Loc (targetArc.Destination.getID ());
												// The location counts only if its id is in
												// functionIDList and a FunReturnNode exists for it;
												// that node's direct targets become targets of the
												// left node.
												if (loc.isInFunctionIDList (functionIDList)) {
														FunReturnNode funNode = base.getFunNode (nodeList, loc.AddressId);
														if (funNode != null) {
																List<Node> funTargets = funNode.directTargets (pointsToGraph);
																foreach (Node funTarget in funTargets) {
																		Node node = base.getNode (nodeList, this.left);
																		Arc item = new Arc (node, funTarget);
																		// Arcs already in the graph or already gathered in
																		// this call are skipped. Each accepted arc also
																		// overwrites the left node's offset in place, so the
																		// last accepted target's offset wins.
																		if (!pointsToGraph.Contains (item) && !newArcs.Contains (item)) {
																				node.setOffset (funTarget.Offset.getEvaluation (nodeList));
																				newArcs.Add (item);
																		}
																}
														}
												}
										}
								}
						} else {
								if (target.isInFunctionIDList (functionIDList)) {
										FunReturnNode funNode = base.getFunNode (nodeList, target.AddressId);
										if (funNode != null) {
												List<Node> funTargets = funNode.directTargets (pointsToGraph);
												foreach (Node funTarget in funTargets) {
														Node node = base.getNode (nodeList, this.left);
														Arc item = new Arc (node, funTarget);
														if (!pointsToGraph.Contains (item) && !newArcs.Contains (item)) {
																node.setOffset (funTarget.Offset.getEvaluation (nodeList));
																newArcs.Add (item);
														}
												}
										}
								}
						}
				}
				// Nothing is ever added to newNodeList, so NewNodes is always empty.
				return new InformationAdded (newArcs, newNodeList);
		}

		public override List<Arc> arcsAdded (List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
		{
				return this.infoAdded (pointsToGraph, functionIDList, nodeList).NewArcs;
		}

		public override List<Node> newNodes (List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
		{
				return this.infoAdded (pointsToGraph, functionIDList, nodeList).NewNodes;
		}

		public override bool involved (int uid)
		{
				// A match on either the right address or the left node counts.
				return this.rightPair.Address.AddressId.Equals (uid) || this.left.Uid.Equals (uid);
		}

		public override Constraint replacedConstraint (Loc oldLoc, Loc newLoc)
		{
				Constraint result;
				// Only the right address is compared with the old Loc; the left node is never
				// replaced here.
				if (this.rightPair.Address.AddressId.Equals (oldLoc.AddressId)) {
						PointerPair newRightPair = new PointerPair (newLoc, this.rightPair.Offset);
						result = new RetfpReadConstraint (this.left, newRightPair);
				} else {
						result = this;
				}
				return result;
		}

		public override Constraint replaceSymbilicNode (SymbolicNode oldSymbolicNode, SymbolicNode newSymbolicNode)
		{
				Constraint result;
				if (!this.involved (oldSymbolicNode.Uid)) {
						result = this;
				} else {
						// The left node is checked first, so if both sides share the old uid, only
						// the left is replaced.
						if (this.left.Uid.Equals (oldSymbolicNode.Uid)) {
								result = new RetfpReadConstraint (newSymbolicNode, this.rightPair);
						} else {
								if (this.rightPair.Address.AddressId.Equals (oldSymbolicNode.Uid)) {
										// The new address is a SymbolicVar carrying the new node's
										// uid, and the offset is kept.
										PointerPair newRightPair = new PointerPair (new SymbolicVar (newSymbolicNode.Uid), this.rightPair.Offset);
										result = new RetfpReadConstraint (this.left, newRightPair);
								} else {
										result = this;
								}
						}
				}
				return result;
		}
}
