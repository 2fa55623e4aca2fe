/*
 * Keeps the state of a points-to-graph puzzle and the steps that change it. The constructor fills
 * the state from three XML strings: a game instance (constraints and nodes), a result (server
 * arcs) and a dictionary (function ids, result anchor ids and location intervals). Constraints are
 * checked and applied against PointsToGraph, NodeList and FunctionIDList. Synergy steps merge a
 * group of all-symbolic or all-location nodes into one representative node, rewrite its arcs and
 * constraints, and record the group in Synergies. solvedPointsToGraph expands those groups back,
 * and the XML writers report anchor results or arcs compared with the arcs first read from the
 * server.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

public class GameModel
{
	/// <summary>
	/// Constraints in play; synergy steps append rewritten copies and remove the ones that mention
	/// merged nodes.
	/// </summary>
	public List<Constraint> ConstraintList;
		
	/// <summary>
	/// Nodes currently in play; a synergy representative replaces its members here, while the
	/// members survive only inside Synergies.
	/// </summary>
	public List<Node> NodeList;
	
	/// <summary>
	/// Arcs of the current points-to graph, with synergy representatives as endpoints where nodes
	/// were merged.
	/// </summary>
	public List<Arc> PointsToGraph;
	
	/// <summary>
	/// Maps each representative node to the nodes it replaced; a member may itself be a
	/// representative, and synergizedNL follows such nesting down to plain nodes.
	/// </summary>
	public Dictionary<Node, List<Node>> Synergies;
	
	// represent for the arcs from server, need for serverArcsAdded and serverArcsDeleted.
	
	private List<Arc>	arcsFromServer;
	
	// make the function id and corresponding id easier to find when parse a xml string and can compare with the case
	// client passed to server
	
	public List<int> 	FunctionIDList;
	
	// same like the above reason, but this time we put the result aid in to the list
	
	public List<int>	ResultAidList;
	
	// same like the above reason, but this time we put the lcation information  into the map
	
	public Dictionary<int, Interval>	locationDictionary;
	/// <summary>
	/// Default node limit; autoSynergy takes its limit as an argument rather than reading this
	/// field.
	/// </summary>
	public int maxNodes = 150;
	
	/// <summary>
	/// All lists must exist before initialGameState runs, because parsing appends to ConstraintList
	/// and NodeList and reads NodeList.
	/// </summary>
	public GameModel (string gameInstanceXml, string	dictionaryXml, string resutlXml)
	{
		this.ConstraintList = new List<Constraint>();
		this.PointsToGraph = new List<Arc>();
		this.FunctionIDList = new List<int>();
		this.NodeList = new List<Node>();
		Synergies = new Dictionary<Node, List<Node>>();
		ResultAidList = new List<int>();
		locationDictionary = new Dictionary<int, Interval>();
		arcsFromServer = new List<Arc>();
		
		#region InitialGame
		// Runs while FunctionIDList is still the empty list created above, so constraint checks
		// made during setup see no function ids; the three dictionary lists are assigned only
		// afterwards.
		initialGameState(gameInstanceXml, resutlXml);
		#endregion
		#region XMLPRASE
		FunctionIDList = getFunctionIDList (dictionaryXml);
		ResultAidList = getResultAidList (dictionaryXml);
		locationDictionary = getLocationDictionary(dictionaryXml);
		#endregion
	}
	
	#region satisfiedConstraints()
	/* used to judge whether 
	 * a constraint is a satuisfied or not 
	 * 
	 */
	
	public List<Arc> satisfied (Constraint C)
	{
		// The returned arcs are the constraint's outstanding work: an empty list means the
		// constraint is met, which is how isSolved, satisfiedConstraints and
		// unSatisfiedConstraints read it.
		return C.satisfied (this.PointsToGraph, this.FunctionIDList, this.NodeList);
		
	}
	
	/// <summary>
	/// True only when every constraint yields an empty list; an empty ConstraintList counts as
	/// solved. The loop does not stop early, so all constraints are always evaluated.
	/// </summary>
	public bool isSolved()
	{
		bool solved = true;
		foreach (Constraint c in ConstraintList)
		{
			if (satisfied(c).Count > 0)
			{
				solved = false;
			}
		}
		return solved;
	}
	#endregion
	#region GetFunctionIDList
	
	/// <summary>
	/// Gets the function ID list.
	/// </summary>
	/// <returns>
	/// The function ID list.
	/// </returns>
	/// <param name='xml'>
	/// Xml.
	/// </param>
	public List<int> getFunctionIDList(String xml)
	{
		XmlParser parser = new XmlParser();
		return parser.getFunctionIDList (xml, string.Empty);
	}
	
	#region MyRegion

	/// <summary>
	/// Parses the result aid set.
	/// </summary>
	public List<int> getResultAidList(String xml)
	{
		XmlParser parser = new XmlParser ();
		return parser.getResultAidList (xml, string.Empty);
	}
	
	#endregion
	
	#region MyRegion
	
	/// <summary>
	/// Gets the location dictionary.
	/// </summary>
	/// <returns>
	/// The location dictionary.
	/// </returns>
	/// <param name='xml'>
	/// Xml.
	/// </param>
	public Dictionary<int, Interval> getLocationDictionary(string xml)
	{
		XmlParser parser = new XmlParser ();
		return parser.getLocationDictionary (xml, string.Empty);
	}
	
	#endregion
	#endregion
	/// <summary>
	/// Gets the constraint list.
	/// </summary>
	/// <returns>
	/// The constraint list.
	/// </returns>
	/// <param name='xml'>
	/// Xml.
	/// </param>
	public void initialConstraintListAndNodeList(String xml)
	{
		// The same parser instance serves both calls, so getNodeList returns nodes gathered by
		// this parseXml call; AddRange appends, so calling this twice would accumulate duplicates.
		XmlParser parser = new XmlParser();
		ConstraintList.AddRange(parser.parseXml(xml, string.Empty));
		NodeList.AddRange (parser.getNodeList ());
	}
	
	/*	 get the node from a arc list
	 * 
	 */
	private List<Node> getNodeFromArcs(List<Arc> arcs)
	{
		// Collects both endpoints of every arc once each, in first-seen order, using Node equality
		// for the duplicate check.
		List<Node> getValue = new List<Node> ();
		foreach (Arc arc in arcs)
		{
			if (!getValue.Contains(arc.Source))
			{
				getValue.Add (arc.Source);
			}
			
			if (!getValue.Contains(arc.Destination))
			{
				getValue.Add(arc.Destination);
			}
		}
		return getValue;
	}
	
	/*	processing the nodes after server solved the setted values, and return a new set of nodes
	 * 
	 */
	public List<Node> nodesAfterMerge(List<Node> serverNL, List<Node> gameNL)
	{
		// Copies each server node's evaluation onto every game node of the same kind and Uid
		// (parameter nodes must also match Parameter). For example, a game LocNode with Uid 5
		// takes on the evaluation of a server LocNode with Uid 5. The result lists the game nodes
		// first, then any server nodes that List.Contains does not find among them.
		List<Node> getValue = new List<Node>();
		foreach (Node nodeGame in gameNL)
		{
			foreach (Node nodeServer in serverNL)
			{
				if (nodeGame is FunParameterNode && nodeServer is FunParameterNode)
				{
					FunParameterNode fpNodeGame = (FunParameterNode)nodeGame;
					FunParameterNode fpNodeServer = (FunParameterNode)nodeServer;
					if (fpNodeGame.Uid == fpNodeServer.Uid && fpNodeServer.Parameter == fpNodeGame.Parameter)
					{
						nodeGame.setOffset(nodeServer.getEvaluation());
					}
				}
				if (nodeGame is LocNode && nodeServer is LocNode && nodeGame.Uid == nodeServer.Uid)
				{
					nodeGame.setOffset(nodeServer.getEvaluation());
				}
				if (nodeGame is SymbolicNode && nodeServer is SymbolicNode && nodeGame.Uid == nodeServer.Uid)
				{
					nodeGame.setOffset(nodeServer.getEvaluation());
				}
				if (nodeGame is FunReturnNode && nodeServer is FunReturnNode && nodeGame.Uid == nodeServer.Uid)
				{
					nodeGame.setOffset(nodeServer.getEvaluation());
				}
				

			}
		}
		
		getValue.AddRange(gameNL);
		foreach (Node node in serverNL)
		{
			if (!getValue.Contains(node))
			{
				getValue.Add (node);
			}
		}
		
		
		return getValue;
	}
	
	/// <summary>
	/// Constraints and nodes must be read first: initialPointsToGraph hands NodeList to the arc
	/// parser and merges server nodes into it.
	/// </summary>
	public void initialGameState (string gameInstanceXml, string	resutlXml)
	{
		initialConstraintListAndNodeList(gameInstanceXml);
		initialPointsToGraph(resutlXml);
	}
	
	#region autoSynergy(int max) 
	/// <summary>
	/// Merges nodes while NodeList exceeds max and at least two symbolic or two location nodes
	/// remain, preferring symbolic ones. A group of k nodes becomes one, so merging Count-max+1
	/// nodes lands on max. For example, 160 nodes with max 150 merges 11 nodes: 160-11+1 = 150. If
	/// fewer nodes of that kind exist, synergyNodes merges all of them, and the loop repeats.
	/// </summary>
	public void autoSynergy(int max)
	{
		while(NodeList.Count() > max &&(allSymbolicNodes(NodeList).Count > 1 ||allLocNodes(NodeList).Count > 1)) 
		{
			int numOfSyngergyNodes = NodeList.Count()-max +1;
			if(allSymbolicNodes(NodeList).Count >1)
			{
			synergyNodes (allSymbolicNodes(NodeList), numOfSyngergyNodes);
			}
			else if (allLocNodes(NodeList).Count > 1)
			{
				synergyNodes(allLocNodes(NodeList), numOfSyngergyNodes);
			}
		
	}
	
	
	}
	/// <summary>
	/// The group is drawn from allSymbolicNodes or allLocNodes and has at least two nodes, so it is
	/// all one kind and synergy returns a representative. Additions are computed before deletions
	/// because both read arcs and constraints that still touch the members, and the members leave
	/// NodeList last.
	/// </summary>
	private void synergyNodes (List<Node> nodelist, int numOfSyngergyNodes)
	{
		if (nodelist.Count < numOfSyngergyNodes)
		{
			numOfSyngergyNodes = nodelist.Count;
		}
		List<Node> mergedNodes = new List<Node>();
		for (int i = 0; i < numOfSyngergyNodes; i ++)
		{
			mergedNodes.Add (nodelist[i]);
		}
		Synergy Syn = synergy (mergedNodes);
		Synergies.Add (Syn.synergyID, Syn.synergyNodes);
		// The representative joins NodeList before arcsAddedSynergize runs, so Except counts it
		// among the outside nodes.
		NodeList.Add (Syn.synergyID);
		foreach (Arc arc in arcsAddedSynergize(Syn))
		{
			PointsToGraph.Add(arc);
		}
		foreach (Constraint cons in consAddedSynergize(Syn))
		{
			ConstraintList.Add(cons);
		}
		foreach (Arc arc in arcsDeletedSynergize(mergedNodes))
		{
			PointsToGraph.Remove(arc);
		}
		foreach (Constraint cons in consDeletedSynergize(mergedNodes))
		{
			ConstraintList.Remove(cons);
		}
		foreach (Node node in Syn.synergyNodes)
		{
			NodeList.Remove(node);
		}
		
	}
	
	/// <summary>
	/// Returns the SymbolicNode entries in input order; the four filters below differ only in the
	/// node kind they keep.
	/// </summary>
	public List<Node> allSymbolicNodes(List<Node> nodeList)
	{
		List<Node> symbolicNodes = new List<Node>();
		foreach (Node node in nodeList)
		{
			if (node is SymbolicNode)
			{
				symbolicNodes.Add(node);
			}
		}
		return symbolicNodes;
	}
	
	public List<Node> allLocNodes(List<Node> nodeList)
	{
		List<Node> locNodes = new List<Node>();
		foreach (Node node in nodeList)
		{
			if (node is LocNode)
			{
				locNodes.Add(node);
			}
		}
		return locNodes;
	} 
	
	/// <summary>
	/// Keeps FunParameterNode entries.
	/// </summary>
	public List<Node> allFiNodes(List<Node> nodeList)
	{
		List<Node> fiNodes = new List<Node>();
		foreach (Node node in nodeList)
		{
			if (node is FunParameterNode)
			{
				fiNodes.Add(node);
			}
		}
		return fiNodes;
	} 
	
	/// <summary>
	/// Keeps FunReturnNode entries.
	/// </summary>
	public List<Node> allFrNodes(List<Node> nodeList)
	{
		List<Node> frNodes = new List<Node>();
		foreach (Node node in nodeList)
		{
			if (node is FunReturnNode)
			{
				frNodes.Add(node);
			}
		}
		return frNodes;
	} 
	#endregion
	
	#region Points-to Graph
	
	/// <summary>
	/// Initials the points to graph. 
	/// This return value used for players, they may care about how many constraints remain
	/// </summary>
	/// <returns>
	/// The points to graph.
	/// </returns>
	/// <param name='xml'>
	/// Xml.
	/// </param>
	public int initialPointsToGraph(string xml)
	{
		List<Arc> serverArcs = pointsToGraphResult(xml);
		arcsFromServer = serverArcs;
		foreach (Arc arc in serverArcs)
		{
			if (!PointsToGraph.Contains (arc))
			{
				PointsToGraph.Add(arc);
			}
			
		}
		List<Node> serverNodeList = getNodeFromArcs (serverArcs);
		// Replaces NodeList with a new list object in which game nodes carry the evaluations the
		// server solved.
		NodeList = nodesAfterMerge(serverNodeList, NodeList);// store the values of nodes server solved before.
		int getValue = 0;
		
		foreach (Constraint C in ConstraintList)
		{
			if (satisfied(C).Count > 0 )
			{
				// if the alpha0, we need add arcs which will not merge.
				if (C.getConstraintType().Equals("alpha0"))
				{
					// Both newNodes and arcsAdded are evaluated against the same NodeList before
					// either result is added.
					List<Node> newNodes = C.newNodes(PointsToGraph, FunctionIDList, NodeList);
					List<Arc> addArcs = C.arcsAdded(PointsToGraph, FunctionIDList, NodeList);
					NodeList.AddRange(newNodes);
					foreach (Arc addedArc in addArcs)
					{
						if (!PointsToGraph.Contains(addedArc))
						{
							PointsToGraph.Add(addedArc);
						}
					}
				}
				else
				{
					getValue += C.satisfied(PointsToGraph, FunctionIDList, NodeList).Count;
				}
			}
		}
			return getValue;		
	}
	#endregion
	
	/// <summary>
	/// Builds a new node object of the same kind with the same Uid, evaluation and id for each
	/// LocNode, SymbolicNode, FunReturnNode or FunParameterNode (keeping Parameter for the last);
	/// nodes of any other kind are left out.
	/// </summary>
	private List<Node> copyNodeList(List<Node> nodeList)
	{
		List<Node> copyList = new List<Node>();
		foreach (Node node in nodeList)
		{
			if (node is LocNode)
			{
				copyList.Add(new LocNode(node.Uid, node.getEvaluation(), node.getID()));
			}
			if (node is SymbolicNode)
			{
				copyList.Add(new SymbolicNode(node.Uid, node.getEvaluation(), node.getID()));
			}
			if (node is FunReturnNode)
			{
				copyList.Add (new FunReturnNode(node.Uid, node.getEvaluation(), node.getID()));
			}
			
			if (node is FunParameterNode)
			{
				FunParameterNode fpnode = (FunParameterNode) node;
				copyList.Add(new FunParameterNode(fpnode.Uid, fpnode.getEvaluation(), fpnode.Parameter, fpnode.getID()));
			}
		}
		return copyList;
	}
	/// <summary>
	/// Previews a constraint's arcs by passing copied lists. The node copies are new objects, but
	/// arcCopies holds the same Arc objects as PointsToGraph, so the model's own lists are not the
	/// ones the constraint receives.
	/// </summary>
	public List<Arc> arcsAdded(Constraint C)
	{	
		List<Node> nodeCopies = copyNodeList(NodeList);
		List<Arc> arcCopies = new List<Arc> ();
		arcCopies.AddRange(PointsToGraph);
		return C.arcsAdded (arcCopies, FunctionIDList, nodeCopies);
	}

	public List<Node> directTargets(Node n)
	{
		return n.directTargets(PointsToGraph);
	}
	public List<Node> inDirectTargets(Node n)
	{
		return n.inDirectTargets(PointsToGraph);
	}
	
	/// <summary>
	/// Follows two steps from n: for every arc n→d, it collects the arcs leaving d. For example,
	/// with arcs a→b, b→c and b→d, the result for a is [b→c, b→d]. A target reached twice
	/// contributes its arcs twice.
	/// </summary>
	public List<Arc> TargsToIndTargs(Node n)
	{
		List<Arc> getValue = new List<Arc>();
		
		List<Arc> directArcs = arcSource (n);
		foreach (Arc arc in directArcs)
		{
			List<Arc> nextArcs = arcSource (arc.Destination);
			
			foreach (Arc nextArc in nextArcs)
			{
				getValue.Add(nextArc);
			}
		}
		
		return getValue;
	}

	/// <summary>
	/// Arcs the source. 
	/// Only find the arcs having this node as the source; used for find indirect targets and see if they are on the 
	/// same location
	/// </summary>
	/// <returns>
	/// The source.
	/// </returns>
	/// <param name='n'>
	/// N.
	/// </param>
	public List<Arc> arcSource (Node n)
	{
		List<Arc> getValue = new List<Arc>();
		foreach (Arc arc in PointsToGraph)
		{
			if (arc.Source.Equals(n))
			{
				getValue.Add(new Arc(n, arc.Destination));
			}
		}
		return getValue;
	}
	
	public string getConstraintType(Constraint C)
	{
		return C.getConstraintType();
	}
	
	#region Satisfied & Unsatisfied Constraint list
	/// <summary>
	/// Satisfieds the constraints. 
	/// Find all the satisfied constraints
	/// </summary>
	/// <returns>
	/// The constraints.
	/// </returns>
	public List<Constraint> satisfiedConstraints ()
	{
		// A constraint counts as satisfied when its outstanding arc list is empty;
		// unSatisfiedConstraints below is the exact complement.
		List<Constraint> satisfiedList = new List<Constraint> ();
		foreach (Constraint C in ConstraintList)
		{
			if (this.satisfied(C).Count == 0)
			{
				satisfiedList.Add (C);
			}
		}
		return satisfiedList;
	}
	
	/// <summary>
	/// Unsatisfieds the constraints. 
	///  Find all the unsatisfied constraints
	/// </summary>
	/// <returns>
	/// The constraints.
	/// </returns>
	public List<Constraint> unSatisfiedConstraints ()
	{
		List<Constraint> unsatisfiedList = new List<Constraint> ();
		foreach (Constraint C in ConstraintList)
		{
			if (this.satisfied(C).Count > 0)
			{
				unsatisfiedList.Add (C);
			}
		}
		return unsatisfiedList;
	}
	#endregion

	/// <summary>
	/// Filters NodeList by the IsHot flag, keeping list order.
	/// </summary>
	public List<Node> hotNodes()
	{
		List<Node> getValue = new List<Node> ();
		foreach (Node node in NodeList)
		{
			if (node.IsHot)
			{
				getValue.Add (node);
			}
		}
		return getValue;
	}
	
	/// <summary>
	/// Same copy-then-ask pattern as arcsAdded, but returns the nodes the constraint would create.
	/// </summary>
	public List<Node> newNodes(Constraint c)
	{
		List<Node> nodeCopies = copyNodeList(NodeList);
		List<Arc> arcCopies = new List<Arc> ();
		arcCopies.AddRange(PointsToGraph);
		return c.newNodes (arcCopies, FunctionIDList, nodeCopies);
	}
	#region MaxNodeID
	/// <summary>
	/// Gets the max node I.
	/// </summary>
	/// <returns>
	/// The max node I.
	/// </returns>
	private int getMaxNodeId ()
	{
		if (NodeList.Count == 0)
		{
			return 0;
		}
		else{
			int[] ids = new int[NodeList.Count];
			int i = 0;
			foreach (Node node in NodeList)
			{
				ids[i] = node.getID ();
				i++;
			}
			return ids.Max ();
		}
		}
	#endregion
	
	/// <summary>
	/// True only when every node in S is symbolic or every node is a location node; any function
	/// node or any mix gives false. An empty list passes, since 0 equals both counts, so synergy
	/// checks emptiness separately.
	/// </summary>
	public bool allowSynergy(List<Node> S)
	{
		int count = S.Count;
		int countSym = 0;
		int countLoc = 0;
		int countFi = 0;
		int countFr = 0;
		foreach (Node node in S)
		{
			if (node is SymbolicNode)
			{
				countSym = countSym + 1;
			}
			if (node is LocNode)
			{
				countLoc = countLoc +1;
			}
			if (node is FunParameterNode)
			{
				countFi = countFi +1;
			}
			if (node is FunReturnNode)
			{
				countFr = countFr +1;
			}
		}
		
		if (countSym == count || countLoc == count)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Gathers the Uids of NodeList, every representative and every group member, then starts one
	/// above the smallest and steps up until a Uid is free. For example, Uids {3, 4, 7} try 4
	/// (taken) and return 5. With no nodes at all, Enumerable.Min throws InvalidOperationException.
	/// </summary>
	public int generateUid()
	{
		int getValue;
		List<int> uids = new List<int>();
		List<Node> allNodes = new List<Node>();
		allNodes.AddRange (NodeList);
		allNodes.AddRange (Synergies.Keys);
		foreach (List<Node> value in Synergies.Values)
		{
			allNodes.AddRange (value);
		}
		
		foreach (Node node in allNodes)
		{
			uids.Add (node.Uid);
		}
		
		getValue = uids.Min() + 1;
		while (uids.Contains(getValue))
		{
			getValue = getValue +1;
		}
		return getValue;
	}
	/// <summary>
	/// Synergy the specified nodelist. 
	/// return synergyd node and its synergy node list
	/// </summary>
	/// <returns>
	/// The synergy.
	/// </returns>		
	/// <param name='node'>
	/// Node.
	/// </param>


	public Synergy synergy(List<Node> S)
	{
		if (!allowSynergy(S) || S.Count == 0)
		{
			return null;
		}
		int syid = getMaxNodeId() + 1;
		int uid = generateUid();
		bool hot = false;
		foreach (Node node in S)
		{
			if (node.IsHot)
			{
				hot = true;
			}
		}
		
	if (S[0] is LocNode)
		{
			LocNode Rep = (LocNode)S[0];
			Interval mergedOffset = Rep.Offset;
			foreach (Node node in S)
			{
				mergedOffset = mergedOffset.convexUnion(node.Offset);
			}
			LocNode synergyNode = new LocNode (uid, mergedOffset, syid);
			return new Synergy(synergyNode, S);
		}
		else if (S[0] is SymbolicNode)
		{
			SymbolicNode Rep = (SymbolicNode) S[0];
			Interval mergedOffset = Rep.Offset;
			foreach (Node node in S)
			{
				mergedOffset = mergedOffset.convexUnion(node.Offset);
			}
			SymbolicNode synergyNode = new SymbolicNode(uid, mergedOffset, syid);
			return new Synergy(synergyNode, S);
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Lists every arc that touches a member at either end. An arc with both ends in S is listed
	/// once per matching endpoint, so it can appear twice. An empty list comes back when
	/// allowSynergy rejects S.
	/// </summary>
	public List<Arc> arcsDeletedSynergize(List<Node> S)
	{
		List<Arc> getValue = new List<Arc>();
		if (!allowSynergy(S))
		{
			return getValue;
		}
		foreach (Arc arc in this.PointsToGraph)
		{
			foreach (Node node in S)
			{
				if ((arc.Source.Equals(node)) || (arc.Destination.Equals(node)))
				{
					getValue.Add (arc);
				}
			}
		}
		return getValue;
	}
	
	/// <summary>
	/// Redirects arcs through the representative: member→outside becomes rep→outside,
	/// outside→member becomes outside→rep, and member→different member becomes one rep→rep loop.
	/// Members {A,B} with arcs A→X, B→X, X→A and A→B give [S→X, X→S, S→S], since B→X repeats S→X. A
	/// member's own self-loop adds nothing, and endpoints not in NodeList are dropped.
	/// </summary>
	public List<Arc> arcsAddedSynergize(Synergy syn)
	{
		if (syn == null)
		{
			return new List<Arc>();
		}
		List<Node> synergyNodes = syn.synergyNodes;
		List<Node> outsideNodes = Except (synergyNodes);
		List<Arc> newList = new List<Arc>();
		foreach (Arc arc in this.PointsToGraph)
		{
			
			if ((synergyNodes.Contains(arc.Source)) && (outsideNodes.Contains(arc.Destination)) && (!newList.Contains(new Arc (syn.synergyID, arc.Destination))))
			{
				newList.Add(new Arc(syn.synergyID, arc.Destination));
			}
			if ((outsideNodes.Contains(arc.Source)) && ((synergyNodes.Contains(arc.Destination))) && (!newList.Contains(new Arc (arc.Source, syn.synergyID))))
			{
				newList.Add(new Arc(arc.Source, syn.synergyID));
			}
			if ((synergyNodes.Contains (arc.Source)) && (synergyNodes.Contains(arc.Destination)) && (!(arc.Destination.Equals(arc.Source))) && (!(newList.Contains(new Arc(syn.synergyID, syn.synergyID)))))
			{
				newList.Add (new Arc(syn.synergyID, syn.synergyID));
			}

		}
		return newList;
	}
	
	/// <summary>
	/// Returns the NodeList entries whose getID matches no node in X; it compares ids, not Node
	/// equality.
	/// </summary>
	private List<Node> Except(List<Node> X)
	{
		List<Node> newList = new List<Node>();
		foreach (Node node in this.NodeList)
		{
			bool found = false;
			foreach (Node excludedNode in X)
			{
				if (excludedNode.getID () == node.getID ())
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				newList.Add (node);
			}
		}
		return newList;
	}
	
	/// <summary>
	/// The foreach casts each member to AddressNode, so every node in S must be one. A constraint
	/// is listed once per member it involves, so it can appear more than once.
	/// </summary>
	public List<Constraint> consDeletedSynergize(List<Node> S)
	{
		List<Constraint> getValue = new List<Constraint>();
		if (!allowSynergy (S))
		{
			return getValue;
		}
		foreach (Constraint cons in this.ConstraintList)
		{
			foreach (AddressNode node in S)
			{
				if (cons.involved(node.Uid))
				{
					getValue.Add (cons);
				}
			}
		}
		return getValue;
	}
	
	/// <summary>
	/// For every constraint that involves a member, adds a copy with that member replaced by the
	/// representative: location members are swapped as Loc values keyed by Uid, symbolic members as
	/// nodes. Copies already present are skipped. syn must be non-null, and the SymbolicNode cast
	/// of the representative is reached only for symbolic members.
	/// </summary>
	public List<Constraint> consAddedSynergize(Synergy syn)
	{
		List<Node> synergyNodes = syn.synergyNodes;
		Node synNode = syn.synergyID;
		Loc Snewlocation = new Loc (synNode.Uid);
		List<Node> dlist = Except (synergyNodes);
		List<Constraint> newCons = new List<Constraint>();
		foreach (Constraint cons in this.ConstraintList)
		{
			foreach (AddressNode node in synergyNodes)
			{
				if (node is LocNode)
				{
					Loc location = new Loc (node.Uid);
					if (cons.involved(node.Uid) && (!newCons.Contains(cons.replacedConstraint(location, Snewlocation))))
					{
						newCons.Add (cons.replacedConstraint(location, Snewlocation));
					}
				}
				if (node is SymbolicNode)
				{
					SymbolicNode snode = (SymbolicNode) node;
					SymbolicNode synnode = (SymbolicNode) synNode; 
					if (cons.involved(node.Uid) && (!newCons.Contains(cons.replaceSymbilicNode(snode, synnode))))
					{
						newCons.Add (cons.replaceSymbilicNode(snode, synnode));
					}
				}
			}
		}
		return newCons;
	}
	
	#region Graph Transformation
	/// <summary>
	/// Solveds the points to graph.
	/// </summary>
	/// <returns>
	/// The points to graph.
	/// Relax the synergy Rule that restore a synergized node and get back a normal points-to graph
	/// </returns>
	public List<Arc> solvedPointsToGraph()
	{
		if (Synergies.Count == 0)
		{
			return this.PointsToGraph;
		}
		List<Arc> getValue = new List<Arc>();
		List<Node> notSynnodelist = notSynergiedNL();
		List<Node> synlist = Synergies.Keys.ToList<Node>();
		foreach (Arc arc in PointsToGraph)
		{
			if (synlist.Contains(arc.Source))
			{
				Interval locInterval = synlist[synlist.IndexOf (arc.Source)].Offset;
				List<Node> lsource = this.synergizedNL(arc.Source);
				if (synlist.Contains(arc.Destination))
				{
					Interval locInterval2 = synlist[synlist.IndexOf (arc.Destination)].Offset;
					List<Node> ldest = this.synergizedNL(arc.Destination);
					foreach (Node s in lsource)
					{
						s.setOffset(locInterval);
						foreach (Node d in ldest)
						{
							d.setOffset(locInterval2);
							Arc newArc = new Arc (s, d);
							if (!getValue.Contains(newArc))
							{
								getValue.Add (newArc);
							}
						}
					}
				}
				else
				{
					foreach (Node s in lsource)
					{
						s.setOffset(locInterval);
						Arc newArc = new Arc (s, arc.Destination);
						if (!getValue.Contains(newArc))
						{
							getValue.Add (newArc);
						}
					}
				}
			}
			else if (synlist.Contains(arc.Destination))
			{
				Interval locInterval = synlist[synlist.IndexOf (arc.Destination)].Offset;
				List<Node> ldest = this.synergizedNL(arc.Destination);
				foreach (Node d in ldest)
				{
					d.setOffset(locInterval);
					Arc newArc = new Arc (arc.Source, d);
					if (!getValue.Contains(newArc))
					{
						getValue.Add (newArc);
					}
				}
			}

			else
			{
				getValue.Add(arc);
			}
			}
		return getValue;
	}
	
	/// <summary>
	/// Collects the destination Uids of expanded arcs whose source has this Uid, so it rebuilds the
	/// solved graph, and resets offsets, on every call.
	/// </summary>
	private List<int> getLocationIdList(int uid)
	{
		List<int> getValue = new List<int>();
		foreach (Arc arc in this.solvedPointsToGraph ())
			{
				if (arc.Source.Uid.Equals (uid))
				{
					getValue.Add (arc.Destination.Uid);
				}
			}
			return getValue;
	}
	
	/// <summary>
	/// Returns the offset of the first non-representative node with this Uid, or null when there is
	/// none.
	/// </summary>
	private Interval getIntervalEvaluation(int uid)
	{
		foreach (Node node in this.notSynergiedNL())
		{
			if (node.Uid == uid)
			{
				return node.Offset;
			}
		}
		return null;
	}
	
	
	
	#region XMLStringSolution()
	
	/// <summary>
	/// Xmls the string solution.
	/// This return is just for MadLibs1 and MadLibs2 because they just got a location as result
	/// </summary>
	/// <returns>
	/// The string solution.
	/// </returns>
	public string xmlStringSolution()
	{
		XDocument xmlDocResult = new XDocument();
				
		xmlDocResult.Declaration = new XDeclaration("1.0", "utf-8", null);
		XElement rootResult = new XElement("pta-results");
		
		string SystemOffsetLowerbound = string.Empty;

		string SystemOffsetUpperbound = string.Empty;
		
		string LocationSizeLowerbound = string.Empty;
		
		string LocationSizeUpperbound = string.Empty;

		foreach (int aid in this.ResultAidList)
		{
			// Starting with lower bound MaxValue and upper bound MinValue gives convexUnion a seed
			// that any real interval replaces; if no target Uid is in locationDictionary the seed
			// survives, and the size is written as 0 to 0.
			Interval dintervalLoc = new Interval(int.MaxValue, int.MinValue);
			if (getLocationIdList(aid).Count ==0)
			{
				
			}
			else
			{
				
				Interval dintervalOffest = getIntervalEvaluation(aid);
		
				if (dintervalOffest.LowerBound == int.MinValue)
				{
					SystemOffsetLowerbound = "-oo";
				}
				else
				{
					SystemOffsetLowerbound = dintervalOffest.LowerBound.ToString();
				}
				
				if (dintervalOffest.UpperBound == int.MaxValue)
				{
					SystemOffsetUpperbound = "+oo";
				}
				else 
				{
					SystemOffsetUpperbound = dintervalOffest.UpperBound.ToString();
				}
				
			
				List<int> locationIdList = getLocationIdList (aid);
				foreach (int locationId in locationIdList)
				{
					if (locationDictionary.Keys.Contains (locationId))
					{
						dintervalLoc = dintervalLoc.convexUnion (locationDictionary[locationId]);

					}
				}
		
				if (dintervalLoc.Equals(new Interval(int.MaxValue, int.MinValue)))
				{
					LocationSizeLowerbound = "0";
					LocationSizeUpperbound = "0";
				}
				else
				{
					if (dintervalLoc.LowerBound == int.MinValue)
					{
						LocationSizeLowerbound = "-oo";
					}
					else
					{
						LocationSizeLowerbound = dintervalLoc.LowerBound.ToString();
					}
				
					if (dintervalLoc.UpperBound == int.MaxValue)
					{
						LocationSizeUpperbound = "+oo";
					}
					else 
					{
						LocationSizeUpperbound = dintervalLoc.UpperBound.ToString();
					}
				}
				
				XElement xmlNode = new XElement("anchor-value", new XAttribute("uid",aid.ToString()),
				                                new XAttribute("offset-lb",SystemOffsetLowerbound.ToString()), new XAttribute("offset-ub", SystemOffsetUpperbound.ToString()),
				                                new XAttribute("size-lb", LocationSizeLowerbound.ToString()), new XAttribute("size-ub", LocationSizeUpperbound.ToString()));

				rootResult.Add(xmlNode);

			}
		}
		
		xmlDocResult.Add(rootResult);
		// The declaration and the root element are joined by hand into a single string.
		return xmlDocResult.Declaration.ToString ()+ Environment.NewLine + xmlDocResult.Root.ToString ();
	}
	/// <summary>
	/// Returns the plain nodes: NodeList entries that are not representatives, plus group members
	/// that are neither listed already nor representatives themselves. With no synergies, the live
	/// NodeList is returned.
	/// </summary>
	private List<Node> notSynergiedNL()
	{
		List<Node> getValue = new List<Node>();
		if (Synergies.Count == 0)
		{
			return NodeList;
		}
		foreach (Node node in NodeList)
		{
			if (!(Synergies.Keys.Contains(node)))
			{
				getValue.Add(node);
			}
		}
		List<Node> memberNodes = new List<Node>();
		foreach (List<Node> members in Synergies.Values)
		{
			memberNodes.AddRange(members);
		}
		foreach (Node node in memberNodes)
		{
			if (!getValue.Contains(node) && (!(Synergies.Keys.Contains(node))))
			{
				
				getValue.Add(node);
			}
		}

		return getValue;
	}
	/// <summary>
	/// Recursively replaces a representative by its members until only plain nodes remain. For
	/// example, S1→[A, S2] with S2→[B, C] yields [A, B, C]; a node that is not a key yields itself.
	/// </summary>
	private List<Node> synergizedNL(Node n)
	{
		List<Node> getValue = new List<Node>();

		if (!(Synergies.Keys.Contains(n)))
		{
			getValue.Add(n);
			return getValue;
		}
		foreach (Node onelayer in Synergies[n])
		{
			getValue.AddRange(synergizedNL(onelayer));
		}
		return getValue;
	}
	#endregion
	#endregion
	
	#region Get Node list of the Constraint
	public List<Node> getNodesOfLeft(Constraint C)
	{
		return C.getNodesOfLeft(NodeList);
	}
	
	public List<Node> getNodesOfRight(Constraint C)
	{
		return C.getNodesOfRight(NodeList);
	}
	#endregion
	#region XML WRITE
	
	
	/// <summary>
	/// Maps the int extremes to the infinity markers used in the XML and prints any other value as
	/// decimal. For example, int.MaxValue gives "+oo" and 12 gives "12".
	/// </summary>
	private string intToString(int value)
	{
		if (value.Equals(int.MinValue))
		{
			return "-oo";
		}
		else if (value.Equals(int.MaxValue))
		{
			return "+oo";
		}
		else 
		{
			return value.ToString();
		}
	}
	/// <summary>
	/// Nodes the xml.
	/// Used for changed function, returns for each Node its corresponding XElement
	/// </summary>
	/// <returns>
	/// The xml.
	/// </returns>
	/// <param name='node'>
	/// Node.
	/// </param>
	private XElement nodeXml (Node node, string side)
	{
		XElement root = new XElement (side);
		if (node is SymbolicNode)
		{
			root.Add (new XElement("var-address", new XAttribute("uid", node.Uid.ToString ())));
		}
		if (node is LocNode)
		{
			root.Add (new XElement("global-memory-location", new XAttribute("uid", node.Uid.ToString ())));
		}
		if (node is FunReturnNode)
		{
			root.Add( new XElement("function-return", new XAttribute("function-uid", node.Uid.ToString ())));
		}
		if (node is FunParameterNode)
		{
			FunParameterNode serverFunParameterNode = (FunParameterNode)node;
			root.Add (new XElement("function-arg", 
			                     new  XAttribute("function-uid", serverFunParameterNode.Uid.ToString()), new XAttribute("argument", serverFunParameterNode.Parameter.ToString ())
			                       ));
		}
		
		root.Add (new XElement ("interval-value", 
				new XAttribute ("lower-bound", intToString(node.getEvaluation ().LowerBound)),
				new XAttribute ("upper-bound", intToString(node.getEvaluation ().UpperBound))
		                       )
		          );
		return root;
		}
	
	/// <summary>
	/// Writes, as arc elements, the arcs serverArcsAdded finds between the server's original arcs
	/// and the expanded current graph.
	/// </summary>
	public string pointsToGraphAddedXml()
	{
		XDocument xmlDocResult = new XDocument(new XDeclaration("1.0", "utf-8", null));
		XElement xmlNode = new XElement ("points-to-graph");
		List<Arc> edgeList = serverArcsAdded(arcsFromServer, solvedPointsToGraph());
		foreach (Arc arc in edgeList)
		{
			XElement Xarc = new XElement ("arc");
			XElement sourceXml = nodeXml (arc.Source, "left");
			XElement destinationXml = nodeXml (arc.Destination, "right");
			Xarc.Add (sourceXml);
			Xarc.Add (destinationXml);
			xmlNode.Add (Xarc);
		}
		xmlDocResult.Add (xmlNode);
		return xmlDocResult.Declaration.ToString () + Environment.NewLine + xmlDocResult.Root.ToString ();
	}
	
	/// <summary>
	/// Same layout as pointsToGraphAddedXml, but lists the server arcs that serverArcsDeleted
	/// reports.
	/// </summary>
	public string pointsToGraphDeletedXml() 
	{
		XDocument xmlDocResult = new XDocument(new XDeclaration("1.0", "utf-8", null));
		XElement xmlNode = new XElement ("points-to-graph");
		List<Arc> edgeList = serverArcsDeleted (arcsFromServer, solvedPointsToGraph());
		foreach (Arc arc in edgeList)
		{
			XElement Xarc = new XElement ("arc");
			XElement sourceXml = nodeXml (arc.Source, "left");
			XElement destinationXml = nodeXml (arc.Destination, "right");
			Xarc.Add (sourceXml);
			Xarc.Add (destinationXml);
			xmlNode.Add (Xarc);
		}
		xmlDocResult.Add (xmlNode);
		return xmlDocResult.Declaration.ToString () + Environment.NewLine + xmlDocResult.Root.ToString ();
	}
	#endregion
	#region READ
	/// <summary>
	/// An empty string is treated as a graph with no arcs. Every arc element anywhere in the
	/// document is read with a parser given the current NodeList, and repeated arcs are kept once.
	/// Malformed XML makes XDocument.Parse throw.
	/// </summary>
	public List<Arc> pointsToGraphResult(String xml)
	{
		if (xml == string.Empty)
		{
			xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?> <points-to-graph />";
		}
		
		XmlParser parser = new XmlParser (this.NodeList);
		List<Arc> arcList = new List<Arc> ();
		XDocument xDoc = XDocument.Parse (xml);
		IEnumerable<XElement> arcDescendants = from i in xDoc.Descendants("arc") select i;
		foreach (var descendant in arcDescendants)
		{
			Arc arc = parser.getArcFrom (descendant);
			if (!arcList.Contains (arc))
			{
				arcList.Add (arc);
			}
		}
		return arcList;
	}
	#endregion
	
	/// <summary>
	/// Takes the source nodes of the game's arcs and returns each server arc whose source is among
	/// them, once. For example, game arcs [a→x] and server arcs [a→y, b→z] give [a→y]; a server arc
	/// that the game graph also contains is listed as well.
	/// </summary>
	public List<Arc> serverArcsDeleted(List<Arc> arcsFromServer, List<Arc> arcsFromGame)
	{
		List<Arc> getValue = new List<Arc>();
		List<Node> nodeFromServer = new List<Node> ();
		
		
		// Get a list of nodes which are serverArcs' source node
		
		foreach (Arc arc in arcsFromGame)
		{
			if (!nodeFromServer.Contains (arc.Source))
			{
				nodeFromServer.Add (arc.Source);
			}
		}
		
		// if arcsFromServer' node is in nodeFromServer, then add it in the delted set, because this set has been 
		// deleted by the local value
		
		foreach (Arc arc in arcsFromServer)
		{
			if (nodeFromServer.Contains (arc.Source) && !getValue.Contains (arc))
			{
				getValue.Add (arc);
			}
		}
		
		return getValue;
	}
	
	
	/// <summary>
	/// not all the arcs added are did by the PointsTo
	/// </summary>
	/// <returns>
	/// The server arcs added.
	/// </returns>
	public List<Arc> serverArcsAdded(List<Arc> arcsFromServer, List<Arc> arcsFromGame)
	{
		List<Arc> getValue = new List<Arc>();
		getValue.AddRange(arcsFromGame);
		
		List<Node> nodeFromServer = new List<Node> ();
		
		// Get a list of nodes which are serverArcs' source node
		
		foreach (Arc arc in arcsFromGame)
		{
			if (!nodeFromServer.Contains (arc.Source))
			{
				nodeFromServer.Add (arc.Source);
			}
		}
		
		foreach (Arc arc in arcsFromServer)
		{
			if (nodeFromServer.Contains (arc.Source))
			{
				Node node = nodeFromServer[nodeFromServer.IndexOf(arc.Source)];
				Arc  newArc = new Arc  (node, arc.Destination); 
				if (!getValue.Contains(newArc))
				{
					getValue.Add (newArc);
				}
			}
		}
		
		return getValue;
		
	}
	
	#region TEST MADLIB2
	/// <summary>
	/// Console trace: reads dictionary.xml, pointstograph_empty.xml and one named game file from
	/// the folder in args[0], builds the model, then repeatedly applies every unmet constraint's
	/// new nodes and arcs to the model's live lists until isSolved is true, and finally prints the
	/// expanded graph and the result XML. With no argument, args[0] throws
	/// IndexOutOfRangeException.
	/// </summary>
	static void Main (string[] args)
	{
		// The folder of the sample files is given on the command line.
		string xmlExamplePath = args[0].TrimEnd('/') + "/";
		string dictionary = "dictionary";
		string dicExamplePath = xmlExamplePath;
		
		// Both queries scan the same folder, since dicExamplePath equals xmlExamplePath; LINQ
		// defers them, so each foreach runs Directory.GetFiles again.
		var files = from filename in Directory.GetFiles (xmlExamplePath, "*.xml")
						select Path.GetFileNameWithoutExtension (filename);
		
		var dicFiles = from dicfilename in Directory.GetFiles (dicExamplePath, "*.xml")
						select Path.GetFileNameWithoutExtension (dicfilename);
		string dicxmlContent = string.Empty;
		string gameXmlContent = string.Empty;
		string resultXmlContent = string.Empty;
		XmlParser xmlDicR = new XmlParser();
		XmlParser xmlGameR = new XmlParser();
		XmlParser xmlResultR = new XmlParser();
		
		foreach (string i in dicFiles)
		{
			if (i.Equals(dictionary))
			{
				dicxmlContent = xmlDicR.getXmlString(i + ".xml", dicExamplePath);
			}
		}
		
		foreach (string i in files)
		{
			if (i.Equals ("pointstograph_empty"))
			{
				resultXmlContent = xmlResultR.getXmlString(i + ".xml", xmlExamplePath);
			}
		}
		
		foreach (string i in files)
		{
			if (i.Equals ("dd377552364c510ba1b1ab96"))
			{
				Console.WriteLine(i);
				gameXmlContent = xmlGameR.getXmlString(i + ".xml", xmlExamplePath);
				GameModel model = new GameModel(gameXmlContent, dicxmlContent,resultXmlContent);
				foreach (Constraint con in model.ConstraintList)
				{
					Console.WriteLine(con.ToString());
				}
				Console.WriteLine("{0},nodes in the list", model.NodeList.Count);
				foreach (Node node in model.NodeList)
				{
					Console.WriteLine("{0},{1}", node.ToString(), node.getID());
				}
				Console.WriteLine("Old Arcs");
				foreach (Arc arc in model.PointsToGraph)
				{
					Console.WriteLine(arc.ToString());
				}
		
				while (!(model.isSolved()))
				{
					foreach (Constraint c in model.ConstraintList)
					{
						if (c.satisfied (model.PointsToGraph, model.FunctionIDList, model.NodeList).Count >0)
						{
							Console.WriteLine("{0},nodes in the list", model.NodeList.Count);
							Console.Write("constraint:");
							Console.WriteLine (model.getConstraintType(c));
							Console.WriteLine(c.ToString ());
							Console.WriteLine("left nodes related to the constraint:");
							foreach (Node node in c.getNodesOfLeft(model.NodeList))
							{
								Console.Write(node.ToString ());
								Console.Write (",");
							}
							Console.WriteLine ();
							Console.WriteLine("right nodes related to the constraint:");
							foreach (Node node in c.getNodesOfRight(model.NodeList))
							{
								Console.Write(node.ToString ());
								Console.Write (",");
							}
							Console.WriteLine ();
							
							// New nodes are added before arcsAdded is called, so the arc
							// computation sees them; added arcs go into PointsToGraph without a
							// duplicate check.
							List<Node> newNodes = c.newNodes(model.PointsToGraph, model.FunctionIDList, model.NodeList);
							model.NodeList.AddRange(newNodes);
							
							List<Arc> addedArcs = c.arcsAdded(model.PointsToGraph, model.FunctionIDList, model.NodeList);
							foreach (Arc addedArc in addedArcs)
							{
								Console.WriteLine("Arcs Added");
								Console.WriteLine(addedArc.ToString ());
								model.PointsToGraph.Add(addedArc);
							}
						}
					}
					Console.WriteLine("New Arcs");
					foreach (Arc arc in model.PointsToGraph)
					{
						Console.WriteLine(arc.ToString ());
					}
				}
				Console.WriteLine("New Arcs");
				foreach (Arc arc in model.solvedPointsToGraph())
				{
					Console.WriteLine(arc.ToString ());
				}
				Console.WriteLine(model.xmlStringSolution());
			}
		}
		Console.WriteLine("Done");
	}
	#endregion
}
