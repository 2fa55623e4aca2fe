/*
 * Links a symbolic node on the left to a function parameter node on the right and is always typed
 * "alpha". Arc computation is handed to the base class's alphaNodesArcsAdded with both operands.
 * Only the left node counts for involvement, so replacement can swap only that node, and it does
 * so by building a new constraint rather than changing this one.
 */
using System;
using System.Collections.Generic;

public class FiReadConstraint : Constraint, IEquatable<FiReadConstraint> {
		private SymbolicNode left;

		private FunParameterNode right;

		public FiReadConstraint (SymbolicNode l, FunParameterNode r)
		{
				this.left = l;
				this.right = r;
				this.name = "FiRead";
				this.type = "alpha";
		}

		public override string ToString ()
		{
				string text = string.Empty;
				// Produces "type:left$-right", e.g. "alpha:" followed by the two operands' own
				// strings.
				text = text + this.type + ":";
				text += this.left.ToString();
				text += "$-";
				text += this.right.ToString();
				return text;
		}

		public bool Equals (FiReadConstraint other)
		{
				// other must be non-null, because its fields are read directly.
				return this.left.Equals (other.left) && this.right.Equals (other.right);
		}

		public override List<Arc> arcsAdded (List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
		{
				return alphaNodesArcsAdded (this.left, this.right, pointsToGraph, functionIDList, nodeList);
		}

		public override List<Node> getNodesOfLeft (List<Node> nodeList)
		{
				List<Node> list = new List<Node> ();
				list.Add (base.getNode (nodeList, this.left));
				return list;
		}

		public override List<Node> getNodesOfRight (List<Node> nodeList)
		{
				List<Node> list = new List<Node> ();
				list.Add (base.getNode (nodeList, this.right));
				return list;
		}

		public override bool involved (int uid)
		{
				// The right parameter node is never checked, so it is never replaced.
				return this.left.Uid.Equals (uid);
		}

		public override Constraint replaceSymbilicNode (SymbolicNode oldSymbolicNode, SymbolicNode newSymbolicNode)
		{
				Constraint result;
				if (this.involved (oldSymbolicNode.Uid)) {
						result = new FiReadConstraint (newSymbolicNode, this.right);
				} else {
						result = this;
				}
				return result;
		}
}
