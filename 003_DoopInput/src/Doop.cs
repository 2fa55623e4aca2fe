/*
 * Three constraint kinds read a value into a left symbolic node: from an address plus offset pair,
 * from dereferencing such a pair, and from a function return node. Each kind reports the arcs and
 * nodes it adds to the points-to graph and whether a uid takes part in it. Each kind also rebuilds
 * itself when a location or symbolic node is replaced. Every replace method shown builds a new
 * constraint when something matches and returns the same instance when nothing does.
 * PointerPairRead and FrRead pass arc computation to base-class helpers, while DerefRead computes
 * its own result in infoAdded.
 */
using System;
using System.Collections.Generic;

public class PointerPairReadConstraint : Constraint, IEquatable<PointerPairReadConstraint>
{
	private SymbolicNode left;
	private PointerPair rightPair;
	
	public PointerPairReadConstraint(SymbolicNode l, PointerPair r)
	{
		left = l;
		rightPair = r;
		name = "PointerPairRead";
		
		// A concrete Loc address is labelled alpha0 and any other address alpha; ToString prints
		// this label at the front.
		if (rightPair.Address is Loc)
			type = "alpha0";
		else
			type = "alpha";
	}
	
	public override List<Arc> arcsAdded(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
	{
		return alphaArcsAdded(left, rightPair, pointsToGraph, functionIDList, nodeList);
	}
	
	public override String ToString()
	{
		return type + ":" + left.ToString() + "$-" + rightPair.ToString();
	}
	
	public bool Equals(PointerPairReadConstraint other)
	{
		return left.Equals(other.left) && rightPair.Equals(other.rightPair);
	}

	public override List<Node> newNodes(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
	{
		// This recomputes through alphaInfoAdded on its own, apart from the arcsAdded call.
		return alphaInfoAdded(left, rightPair, pointsToGraph, functionIDList, nodeList).NewNodes;
	}

	public override bool involved(int uid)
	{
		// The same uid is compared against both the address id and the left node's uid.
		return rightPair.Address.AddressId.Equals(uid) || left.Uid.Equals(uid);
	}

	/// <summary>
	/// Only the address is swapped for newLoc; the offset and the left node are kept. Returns this
	/// when oldLoc is not the address.
	/// </summary>
	public override Constraint replacedConstraint(Loc oldLoc, Loc newLoc)
	{
		if (rightPair.Address.AddressId.Equals(oldLoc.AddressId))
		{
			PointerPair newPair = new PointerPair(newLoc, rightPair.Offset);
			return new PointerPairReadConstraint(left, newPair);
		}
		return this;
	}

	public override Constraint replaceSymbilicNode(SymbolicNode oldSymbolicNode, SymbolicNode newSymbolicNode)
	{
		if (involved(oldSymbolicNode.Uid))
		{
			// The address is tested first, so when the address and the left node share the uid,
			// only the address is swapped.
			if (rightPair.Address.AddressId.Equals(oldSymbolicNode.Uid))
			{
				PointerPair newPair = new PointerPair(new SymbolicVar(newSymbolicNode.Uid), rightPair.Offset);
				return new PointerPairReadConstraint(left, newPair);
			}
			else if (left.Uid.Equals(oldSymbolicNode.Uid))
				return new PointerPairReadConstraint(newSymbolicNode, rightPair);
		}
		return this;
	}

	public override List<Node> getNodesOfLeft(List<Node> nodeList)
	{
		List<Node> retList = new List<Node>();
		retList.Add(getNode(nodeList, left));
		return retList;
	}

	public override List<Node> getNodesOfRight(List<Node> nodeList)
	{
		return getNodeList(nodeList, rightPair.Address.AddressId);
	}
}

public class DerefReadConstraint : Constraint, IEquatable<DerefReadConstraint>
{
	private SymbolicNode left;
	private PointerPair rightPair;
		
	public DerefReadConstraint(SymbolicNode l, PointerPair r)
	{
		left = l;
		rightPair = r;
		name = "DerefRead";
		
		// The labels sit one step above PointerPairReadConstraint's: alpha for a concrete Loc
		// address, beta otherwise.
		if (rightPair.Address is Loc)
			type = "alpha";
		else
			type = "beta";
	}
	
	public override String ToString()
	{
		String str = String.Empty;
		str += type + ":";
		str += left.ToString();
		str += "$-";
		str += "deref";
		str += rightPair.ToString();
		
		return str;
	}
	
	public bool Equals(DerefReadConstraint other)
	{
		return left.Equals(other.left) && rightPair.Equals(other.rightPair);
	}

	public override List<Node> getNodesOfLeft(List<Node> nodeList)
	{
		List<Node> retList = new List<Node>();
		retList.Add(getNode(nodeList, left));
		return retList;
	}

	public override List<Node> getNodesOfRight(List<Node> nodeList)
	{
		return getNodeList(nodeList, rightPair.Address.AddressId);
	}

	public InformationAdded infoAdded(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
	{
		// A null offset interval means targets outside the function list contribute nothing.
		Interval offsetInterval = rightPair.Offset.getEvaluation(nodeList);
		List<Arc> newArcs = new List<Arc>();
		List<Node> newNodes = new List<Node>();
		// New LocNodes take ids after the largest existing one; with a maximum of 7, two created
		// nodes get 8 and 9.
		int nodeId = getMaxNodeId(nodeList);
		List<Loc> targets = new List<Loc>();
		// A concrete Loc is its own single target; otherwise the targets are the locations the
		// address points to in the graph.
		if (rightPair.Address is Loc)
			targets.Add((Loc)rightPair.Address);
		else
			targets = rightPair.Address.directLocTargets(pointsToGraph);
		
		foreach (Loc target in targets)
		{
			// For targets in the function list, the left node points at a LocNode spanning the
			// full Int32 range. An existing node with that interval is reused before a new one is
			// created.
			if (target.isInFunctionIDList(functionIDList))
			{
				Interval newInterval = new Interval(Int32.MinValue, Int32.MaxValue);
				LocNode lNode = getLocNode(nodeList, target.AddressId, newInterval);
				if (lNode == null)
				{
					lNode = new LocNode(target.AddressId, newInterval, ++nodeId);
					newNodes.Add(lNode);
				}

				Node thisNode = getNode(nodeList, left);
				Arc newArc = new Arc(thisNode, lNode);
				// Arcs already in the graph or produced earlier in this call are skipped, and the
				// left node's offset changes only when an arc is new.
				if (!pointsToGraph.Contains(newArc) && !newArcs.Contains(newArc))
				{
					thisNode.setOffset(newInterval);
					newArcs.Add(newArc);
				}
			}
			else
			{
				if (offsetInterval != null)
				{
					foreach (Arc arc in target.directArcs(pointsToGraph))
					{
						// For other targets, each arc whose source offset overlaps the requested
						// interval is copied. The copy points from the left node to the same
						// destination, and the left node takes that destination's offset.
						if (offsetInterval.interset(arc.Source.Offset.getEvaluation(nodeList)))
						{
							Node thisNode = getNode(nodeList, left);
							Arc newArc = new Arc(thisNode, arc.Destination);
							if (!pointsToGraph.Contains(newArc) && !newArcs.Contains(newArc))
							{
								thisNode.setOffset(arc.Destination.Offset.getEvaluation(nodeList));
								newArcs.Add(newArc);
							}
						}
					}
				}
			}
		}
		return new InformationAdded(newArcs, newNodes);
	}

	public override List<Arc> arcsAdded(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
	{
		// arcsAdded and newNodes each run the whole infoAdded pass, so calling both runs it twice.
		return infoAdded(pointsToGraph, functionIDList, nodeList).NewArcs;
	}

	public override List<Node> newNodes(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
	{
		return infoAdded(pointsToGraph, functionIDList, nodeList).NewNodes;
	}

	public override bool involved(int uid)
	{
		return rightPair.Address.AddressId.Equals(uid) || left.Uid.Equals(uid);
	}

	public override Constraint replacedConstraint(Loc oldLoc, Loc newLoc)
	{
		if (rightPair.Address.AddressId.Equals(oldLoc.AddressId))
		{
			PointerPair newPair = new PointerPair(newLoc, rightPair.Offset);
			return new DerefReadConstraint(left, newPair);
		}
		return this;
	}

	public override Constraint replaceSymbilicNode(SymbolicNode oldSymbolicNode, SymbolicNode newSymbolicNode)
	{
		if (involved(oldSymbolicNode.Uid))
		{
			// The left node is tested before the address here, the reverse of
			// PointerPairReadConstraint.
			if (left.Uid.Equals(oldSymbolicNode.Uid))
				return new DerefReadConstraint(newSymbolicNode, rightPair);
			else if (rightPair.Address.AddressId.Equals(oldSymbolicNode.Uid))
			{
				PointerPair newPair = new PointerPair(new SymbolicVar(newSymbolicNode.Uid), rightPair.Offset);
				return new DerefReadConstraint(left, newPair);
			}
		}
		return this;
	}
}

public class FrReadConstraint : Constraint, IEquatable<FrReadConstraint>
{
	private SymbolicNode left;
	private FunReturnNode right;
	
	public FrReadConstraint(SymbolicNode l, FunReturnNode r)
	{
		left = l;
		right = r;
		name = "FrRead";
		type = "alpha";
	}
	
	public override String ToString()
	{
		String str = String.Empty;
		str += type + ":" + left.ToString();
		str += "$-";
		str += right.ToString();
		
		return str;
	}

	public bool Equals(FrReadConstraint other)
	{
		return left.Equals(other.left) && right.Equals(other.right);
	}

	public override List<Arc> arcsAdded(List<Arc> pointsToGraph, List<int> functionIDList, List<Node> nodeList)
	{
		return alphaNodesArcsAdded(left, right, pointsToGraph, functionIDList, nodeList);
	}

	public override List<Node> getNodesOfLeft(List<Node> nodeList)
	{
		List<Node> retList = new List<Node>();
		retList.Add(getNode(nodeList, left));
		return retList;
	}

	public override List<Node> getNodesOfRight(List<Node> nodeList)
	{
		List<Node> retList = new List<Node>();
		retList.Add(getNode(nodeList, right));
		return retList;
	}

	public override bool involved(int uid)
	{
		// Only the left uid counts, so replaceSymbilicNode can swap the left node but never the
		// function return node.
		return left.Uid.Equals(uid);
	}

	public override Constraint replaceSymbilicNode(SymbolicNode oldSymbolicNode, SymbolicNode newSymbolicNode)
	{
		if (involved(oldSymbolicNode.Uid))
			return new FrReadConstraint(newSymbolicNode, right);
		return this;
	}
}
