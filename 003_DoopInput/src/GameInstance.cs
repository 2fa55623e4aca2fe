/*
 * Holds one playable points-to puzzle as a GameModel of nodes, points-to arcs and constraints, and
 * answers the UI's questions about it by constraint index (CID) and node id. The three-argument
 * constructor removes duplicate constraints and gives unevaluated symbolic nodes a default offset.
 * It then counts the remaining points, swaps in the banked level when there are none, and pads the
 * graph with random arcs when there are few. Static methods collect XML strings and model lists
 * from earlier levels into a bank that robBank consumes once. Per-constraint state lives in
 * NonAlphaConstraints and NewReasons, which resetConstraintStatus rebuilds. CalculateStep fills
 * one reasons entry, and ActivateStep or activateSilent apply a constraint's new nodes and arcs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;
using System.Xml.XPath;
using System;


/// <summary>
/// Ids cross this class's public surface as longs, and arc lists as flat arrays of source and
/// destination id pairs.
/// </summary>
public class GameInstance : GameModel
{
	/// <summary>
	/// Set only by the three-argument constructor, so it refers to the latest instance built that
	/// way.
	/// </summary>
	public static GameInstance _instance;
	public List<Arc> existingArcs;
	public bool wasAutoSolved = false;
	/// <summary>
	/// Set to NodeList.Count at construction and in restoreData, and reported by
	/// UnallocatedVariables.
	/// </summary>
	private int NodeDeliveryRemaining;
	/// <summary>
	/// Rebuilt by resetConstraintStatus, and indexed by CID in every per-constraint method;
	/// NonAlpha0Constraints returns ConstraintList itself, so the two names refer to the same list.
	/// </summary>
	public List<Constraint> NonAlphaConstraints;
	private System.Random rnd;
	public int tutorialNumber=10;
	public List<Arc> SynRemoveArcs,SynAddArcs;
	public List<Constraint> SynRemoveCons,SynAddCons;
	/// <summary>
	/// Parallel to NonAlphaConstraints, one dictionary per CID. CalculateStep fills it with the
	/// keys wstep1, vstep1, vstep2, wstep2 and newLinks, each holding a flat id-pair array.
	/// </summary>
	private List<Dictionary<string, long []>> NewReasons;
	/// <summary>
	/// Static snapshot written by backupData and read by restoreData; being static, it outlives the
	/// instance that made it.
	/// </summary>
	public static List<Constraint> ConstraintListRestore;
	public static List<Node> NodeListRestore;
	public static List<Arc> PointsToGraphRestore;
	public static Dictionary<Node,List<Node>> SynergiesRestore;
	public static List<int> FunctionIDListRestore;
	public static List<int> ResultAidListRestore;
	public static Dictionary<int,Interval> locationDictionaryRestore;
	/// <summary>
	/// Reset by bankGameStrings when a new bank starts; only its count is used here, in a log line.
	/// </summary>
	private static List<string> functionrefs;
	private static Dictionary<string, int> bk;
	/// <summary>
	/// Filled only when the constructor finds fewer than 5 remaining points, and captured before
	/// any padding arcs are added.
	/// </summary>
	public string AutoSolveSolution=string.Empty,AutoSolvePTGraphAdd=string.Empty,AutoSolvePTGraphDelete=string.Empty;
	/// <summary>
	/// FindActiveNodes fills this with ids named in other constraints' reasons, and ImmediateNodes
	/// with ids tied to the queried constraint; both lists are sorted.
	/// </summary>
	public List<long> ActiveNodes = new List<long>();
	public List<long> ImmediateNodes = new List<long>();
	/// <summary>
	/// Filled by findSimilarNodes with flat id pairs for the selected node's incoming arcs,
	/// outgoing arcs and indirect targets.
	/// </summary>
	public long[] sourceSelectedArcs = new long[0];
	public long[] destSelectedArcs = new long[0];
	public long[] destSelectedIndArcs = new long[0];
	
	/// <summary>
	/// Any exception during setup is caught and the current Unity level is reloaded, so this
	/// instance is dropped rather than left half built.
	/// </summary>
	public GameInstance (string gameXML, string dictionary, string resultsXML) : base (gameXML, dictionary, resultsXML)
	
	{
		_instance = this;
		try
		{
			// Duplicates are detected with List.Contains, so two constraints count as one only
			// when Constraint equality says they are equal; the first occurrence keeps its
			// position.
			List<Constraint> uniqueConstraints = new List<Constraint>();
			foreach (Constraint D in ConstraintList) {
				string description = D.ToString()+"  "+D.GetType();
				
				if (!(uniqueConstraints.Contains(D))) {
					uniqueConstraints.Add(D);
					Debug.Log("+ "+description);
				}
			}
			ConstraintList=uniqueConstraints;

			for (int nodeIndex = 0; nodeIndex < NodeList.Count; nodeIndex++) {
				// A symbolic node whose offset evaluates to null against the node list gets the
				// interval 0 to 100.
				if(NodeList[nodeIndex] is SymbolicNode && NodeList[nodeIndex].Offset.getEvaluation(NodeList)==null){
					NodeList[nodeIndex].setOffset(new Interval(0,100));
				}
				Debug.Log(NodeList[nodeIndex].getID()+"="+NodeList[nodeIndex].ToString());
			}
			// The count from initialPointsToGraph steers what follows: below 1 the banked level
			// replaces this one, and below 5 random padding arcs are added.
			int remainingPts=initialPointsToGraph(string.Empty);
			Debug.Log("remainingPts="+remainingPts);
			wasAutoSolved=false;
			// robBank does nothing when the bank is empty, so the recount can return the same
			// value.
			if(remainingPts<1){
				robBank();
				remainingPts=initialPointsToGraph(string.Empty);
			}
			// The padding target defaults to 15. With factories loaded it becomes the smaller of
			// the constraint count and 10 plus a quarter of the factory count; for example, 40
			// factories and 30 constraints give min(30, 20) = 20.
			int MaxRandoms=15;
			if(GlobalData.PlayerFactories!=null){
				MaxRandoms=Mathf.Min(ConstraintList.Count, 10+GlobalData.PlayerFactories.Count/4);
			}
			if(remainingPts<5){
				wasAutoSolved=true;
				AutoSolveSolution=xmlStringSolution();
				AutoSolvePTGraphAdd=pointsToGraphAddedXml();
				AutoSolvePTGraphDelete=pointsToGraphDeletedXml();
				// Bounds the padding loop at four passes per target point, for example 60 passes
				// for a target of 15, even if the count never reaches the target.
				int tryLimit=MaxRandoms*4;
				int constIndex=UnityEngine.Random.Range(0,ConstraintList.Count);
				while (tryLimit > 0&&  remainingPts < MaxRandoms) {
					constIndex=UnityEngine.Random.Range(0,ConstraintList.Count);
					int breathLimit=10;
					Constraint pickedConstraint=ConstraintList[constIndex];
					// Walks forward from the random index, wrapping to 0, past alpha0 and alpha
					// constraints for at most 10 steps; if only those are found, the last one
					// checked is used anyway.
					while (breathLimit > 0 && (pickedConstraint.getConstraintType().Equals("alpha0") || pickedConstraint.getConstraintType().Equals("alpha"))) {
						breathLimit--;
						constIndex++;
						if (constIndex >= ConstraintList.Count) {
							constIndex=0;
						}
						pickedConstraint=ConstraintList[constIndex];
					}
					// The index is moved on after picking; the type tests below read
					// pickedConstraint itself.
					constIndex++;
					if(constIndex>=ConstraintList.Count){
						constIndex=0;
					}
					int tLimit = 10;
					// The first right-side node gets an arc to a random other node. After 10
					// failed draws the loop stops, and the destination may then equal the source.
					if(pickedConstraint.getNodesOfRight(NodeList).Count > 0){
						Node sourceNode=pickedConstraint.getNodesOfRight(NodeList)[0];
						Node destinationNode = NodeList[UnityEngine.Random.Range(0, NodeList.Count)];
						while (destinationNode == sourceNode) {
							destinationNode = NodeList[UnityEngine.Random.Range(0, NodeList.Count)];
							tLimit--;
							if (tLimit < 1) {
								break;
							}
						}
						Arc paddingArc=new Arc(sourceNode,destinationNode);
						if(!(PointsToGraph.Contains(paddingArc))){
							PointsToGraph.Add(paddingArc);
						}
						// For beta and delta, a second hop is added from that random destination
						// to a random LocNode, sharing what is left of the same retry budget.
						if(pickedConstraint.getConstraintType()=="beta"||pickedConstraint.getConstraintType()=="delta"){
							sourceNode=destinationNode;
							destinationNode = NodeList[UnityEngine.Random.Range(0, NodeList.Count)];
							while (destinationNode == sourceNode || !(destinationNode is LocNode)) {
								destinationNode = NodeList[UnityEngine.Random.Range(0, NodeList.Count)];
								tLimit--;
								if (tLimit < 1) {
									break;
								}
							}
							paddingArc=new Arc(sourceNode,destinationNode);
							if(!(PointsToGraph.Contains(paddingArc))){
								PointsToGraph.Add(paddingArc);
							}
						}

					}
					// For gamma and delta, the first right-side node also gets an arc to a random
					// LocNode, with a fresh budget of 10 draws.
					if(pickedConstraint.getConstraintType()=="gamma"||pickedConstraint.getConstraintType()=="delta"){
						if(pickedConstraint.getNodesOfRight(NodeList).Count > 0){
							Node sourceNode=pickedConstraint.getNodesOfRight(NodeList)[0];
							Node destinationNode = NodeList[UnityEngine.Random.Range(0, NodeList.Count)];
							tLimit = 10;
							while (destinationNode == sourceNode || !(destinationNode is LocNode)) {
								destinationNode = NodeList[UnityEngine.Random.Range(0, NodeList.Count)];
								tLimit--;
								if (tLimit < 1) {
									break;
								}
							}
							Arc paddingArc=new Arc(sourceNode,destinationNode);
							if(!(PointsToGraph.Contains(paddingArc))){
								PointsToGraph.Add(paddingArc);
							}
						}
					}
					// For gamma and delta, the first left-side node gets an arc to a random node;
					// this draw repeats until it differs from the source and has no retry cap.
					if(pickedConstraint.getConstraintType()=="gamma"||pickedConstraint.getConstraintType()=="delta"){
						if(pickedConstraint.getNodesOfLeft(NodeList).Count > 0){
							Node sourceNode=pickedConstraint.getNodesOfLeft(NodeList)[0];
							Node destinationNode = NodeList[UnityEngine.Random.Range(0, NodeList.Count)];
							while (destinationNode == sourceNode ) {
								destinationNode = NodeList[UnityEngine.Random.Range(0, NodeList.Count)];
							}
							Arc paddingArc=new Arc(sourceNode,destinationNode);
							if(!(PointsToGraph.Contains(paddingArc))){
								PointsToGraph.Add(paddingArc);
							}
						}
					}
					tryLimit--;
					// Recounting after every pass lets the loop end as soon as the padded graph
					// reaches the target.
					remainingPts=initialPointsToGraph(string.Empty);
				}
			}
			// Per-constraint state is built only after padding, so it sees the final graph and
			// constraint list.
			NodeDeliveryRemaining = NodeList.Count;
			resetConstraintStatus();
			
		} catch(Exception e) {
			FactoryData selectedFactory=GlobalData.PlayerFactories[GlobalData.nSelectedFactory];
			string instanceXml=selectedFactory.getProp("game_instance").ToString();
			Application.LoadLevel(Application.loadedLevelName);
		}


	}

	/// <summary>
	/// Builds from game XML alone with empty dictionary and results strings and an empty Synergies
	/// map. It skips deduplication and padding, and it leaves _instance unchanged.
	/// </summary>
	public GameInstance(string gameXML) : base(gameXML, string.Empty, string.Empty)
	{
		Synergies = new Dictionary<Node, List<Node>>();
		NodeDeliveryRemaining = NodeList.Count;
		resetConstraintStatus();
	}
	/// <summary>
	/// Static bank lists filled by bankGameInstance; they accept models only while fewer than 150
	/// nodes are banked.
	/// </summary>
	static List<Node> bNodes=new List<Node>();
	static List<Arc> bPTG=new List<Arc>();
	static List<Constraint> bConst=new List<Constraint>();
	static Dictionary<Node,List<Node>> bSynergies=new Dictionary<Node,List<Node>>();
	static List<int> bFunctionIDList=new List<int>();
	static List<int> bResultAidList=new List<int>();
	static Dictionary<int,Interval> blocationDictionary=new Dictionary<int,Interval>();
	/// <summary>
	/// Built up by bankGameStrings and consumed, then cleared, by robBank.
	/// </summary>
	public static string bankGameInstanceXml=string.Empty,bankDictionaryXml=string.Empty,bankResultXml=string.Empty;

	/// <summary>
	/// Reset to 8 whenever a new bank is started; it appears in the merge log line.
	/// </summary>
	private static int pickyness=8;
	/// <summary>
	/// Returns true for every input, so each call after the first one into an empty bank goes on to
	/// merge.
	/// </summary>
	public static bool getFunctionUID(string gameInstanceXml, string dictionaryXml){
		return true;
	}

	/// <summary>
	/// Each &lt;write&gt; element is renamed: lhs becomes target, rhs becomes source and write
	/// becomes memcpy. A &lt;length&gt; element with an unbounded interval is inserted just before
	/// the 9-character closing tag. Searching again from the same start works because the rewritten
	/// text begins with &lt;memcpy&gt;, not &lt;write&gt;.
	/// </summary>
	public static string convertWriteToMemcpy(string inStr){
		int start=0;
		int writeCount=0;
		while((start=inStr.IndexOf("<write>",start))>-1){
			writeCount++;
			// The end tag is searched from the beginning of the string, not from start.
			int end=inStr.IndexOf("</write>")+8;
			string writeText=inStr.Substring(start,end-start);
			string memcpyText=writeText;
			memcpyText=memcpyText.Replace("lhs","target");
			memcpyText=memcpyText.Replace("rhs","source");
			memcpyText=memcpyText.Replace("write","memcpy");
			memcpyText=memcpyText.Insert(memcpyText.Length-9,"<length> <interval-value lower-bound=\"-oo\" upper-bound=\"+oo\"/> </length>");
			// Replace swaps every identical copy of this element in the string at once.
			inStr=inStr.Replace(writeText,memcpyText);
		}
		if(writeCount>0){
			Debug.Log("*********************************** write:"+writeCount);
		}
		return inStr;
	}

	/// <summary>
	/// Applies only while the banked game XML is under 50000 characters. The first call stores all
	/// three strings; each later call splices the body of the new strings into the bank, just after
	/// the opening line of the matching section.
	/// </summary>
	public static void bankGameStrings(string gameInstanceXml, string dictionaryXml, string resutlXml)
	{
		if(functionrefs==null){
			functionrefs=new List<string>();
		}
		if(bankGameInstanceXml.Length<50000){
			if (bankGameInstanceXml==string.Empty)
			{
				bankGameInstanceXml=gameInstanceXml;
				bankDictionaryXml=dictionaryXml;
				bankResultXml=resutlXml;
				functionrefs=new List<string>();
				pickyness=8;
				getFunctionUID(gameInstanceXml,dictionaryXml);
			}
			else if(getFunctionUID(gameInstanceXml,dictionaryXml)){
				Debug.Log("Bank Function Count "+functionrefs.Count + "  " + pickyness);
				// The body runs from just after the first ">\n" that follows "constraints" up to "
				// </upsio". It starts with that newline and is inserted after the same ">" in the
				// bank.
				int openTagEnd = gameInstanceXml.IndexOf("constraints");
				openTagEnd = gameInstanceXml.IndexOf(">\n", openTagEnd);
				int end=gameInstanceXml.IndexOf(" </upsio");
				gameInstanceXml=gameInstanceXml.Substring(openTagEnd+1,end-openTagEnd-1);
				int bankOpenTagEnd = bankGameInstanceXml.IndexOf("constraints");
				bankOpenTagEnd = bankGameInstanceXml.IndexOf(">\n", bankOpenTagEnd);
				bankGameInstanceXml=bankGameInstanceXml.Insert(bankOpenTagEnd+1,gameInstanceXml);


				// Same splice for the dictionary: the body ends before "</uid-dict" and goes in
				// after the bank's dictionary opening tag.
				openTagEnd = dictionaryXml.IndexOf("dictionary");
				openTagEnd = dictionaryXml.IndexOf(">\n", openTagEnd);
				end=dictionaryXml.IndexOf("</uid-dict");
				dictionaryXml=dictionaryXml.Substring(openTagEnd+1,end-openTagEnd-1);
				bankOpenTagEnd = bankDictionaryXml.IndexOf("dictionary");
				bankOpenTagEnd = bankDictionaryXml.IndexOf(">\n", bankOpenTagEnd);
				bankDictionaryXml=bankDictionaryXml.Insert(bankOpenTagEnd+1,dictionaryXml);

				// Result content is merged only when both the result and the bank hold a
				// points-to-graph with content (an empty tag has none).
				if(resutlXml.IndexOf("</points")>0 && bankResultXml.IndexOf("</points")>0){
					openTagEnd = resutlXml.IndexOf("graph");
					openTagEnd = resutlXml.IndexOf(">\n", openTagEnd);
					end=resutlXml.IndexOf("</points");
					resutlXml=resutlXml.Substring(openTagEnd+1,end-openTagEnd-1);
					bankOpenTagEnd = bankResultXml.IndexOf("graph");
					bankOpenTagEnd = bankResultXml.IndexOf(">\n", bankOpenTagEnd);
					bankResultXml=bankResultXml.Insert(bankOpenTagEnd+1,resutlXml);
				}
			}
		}
	}

	/// <summary>
	/// The 150-node limit is checked before adding, so one large model can carry the bank past it.
	/// Synergy and location entries keep the first value stored for each key.
	/// </summary>
	public static void bankGameInstance(GameModel model)
	{
		if(bNodes.Count<150){
			bNodes.AddRange(model.NodeList);
			bPTG.AddRange(model.PointsToGraph);
			bConst.AddRange(model.ConstraintList);
			bFunctionIDList.AddRange(model.FunctionIDList);
			bResultAidList.AddRange(model.ResultAidList);
			foreach(KeyValuePair<Node,List<Node>> kp in model.Synergies){
				if(!bSynergies.ContainsKey(kp.Key)){
					bSynergies.Add(kp.Key,kp.Value);
				}
			}
			foreach(KeyValuePair<int,Interval> kp in model.locationDictionary) {
				if (!blocationDictionary.ContainsKey(kp.Key)) {
					blocationDictionary.Add(kp.Key,kp.Value);
				}
			}
		}
	}
	/// <summary>
	/// Replaces all seven model collections with those parsed from the banked XML, then empties the
	/// bank, so each filled bank is used once. With an empty bank, nothing changes.
	/// </summary>
	public void robBank()
	{
		if(bankGameInstanceXml.Length>0){
			GameModel bankModel=new GameModel(bankGameInstanceXml,bankDictionaryXml,bankResultXml);
			NodeList=bankModel.NodeList;
			PointsToGraph=bankModel.PointsToGraph;
			ConstraintList=bankModel.ConstraintList;
			Synergies=bankModel.Synergies;
			FunctionIDList=bankModel.FunctionIDList;
			ResultAidList=bankModel.ResultAidList;
			locationDictionary=bankModel.locationDictionary;
			bankGameInstanceXml=string.Empty;
			bankDictionaryXml=string.Empty;
			bankResultXml=string.Empty;

		}
	}

	/// <summary>
	/// ImmediateNodes collects the constraint's left and right node ids plus the resolvable ids in
	/// NewReasons[CID]; ActiveNodes collects the resolvable ids from every other constraint's
	/// reasons. Both lists are rebuilt, sorted, and only ActiveNodes is returned. Ids that FindNode
	/// cannot resolve are skipped.
	/// </summary>
	public long[] FindActiveNodes (int CID)
	{
		ActiveNodes = new List<long>();
		ImmediateNodes = new List<long>();
		int reasonIndex = 0;
		List<Node> sideNodes = NonAlphaConstraints[CID].getNodesOfLeft(NodeList);
		foreach (Node e in sideNodes) {
			ImmediateNodes.Add(MakeNodeID(e));
		}
		sideNodes = NonAlphaConstraints[CID].getNodesOfRight(NodeList);
		foreach (Node e in sideNodes) {
			if (!ImmediateNodes.Contains(MakeNodeID(e))) {
				ImmediateNodes.Add(MakeNodeID(e));
			}
		}
		foreach(Dictionary<string,long []> reasons in NewReasons){
			foreach (KeyValuePair<string,long []> entry in reasons) {
				long [] ids=entry.Value;
				for (int j = 0; j < ids.Length; j++) {
					if(FindNode(ids[j])!=null){
						// reasonIndex tracks the constraint index of the current reasons entry.
						if(CID==reasonIndex){
							if(!ImmediateNodes.Contains(ids[j])){
								ImmediateNodes.Add(ids[j]);
							}
						}else{
							if(!ActiveNodes.Contains(ids[j])){
								ActiveNodes.Add(ids[j]);
							}
						}
					}
				}
			}
			reasonIndex++;
		}
		ActiveNodes.Sort();
		ImmediateNodes.Sort();
		return ActiveNodes.ToArray();

	}

	/// <summary>
	/// Makes one pass over all constraints, adding their new arcs and nodes without duplicates.
	/// Each constraint sees the graph already extended by the earlier ones in the same pass.
	/// </summary>
	public int AutoPlay ()
	{
		int ChangeCount=0;
		foreach (Constraint r in ConstraintList)
		{
			List<Node> newNodeL = r.newNodes(PointsToGraph , FunctionIDList , NodeList);
			List<Arc> newArcL = r.arcsAdded(PointsToGraph , FunctionIDList , NodeList);
			foreach (Arc e in newArcL)
			{
				if (!PointsToGraph.Contains(e))
					PointsToGraph.Add(e);
			}
			foreach (Node e in newNodeL)
			{
				if (!NodeList.Contains(e))
				{
					NodeList.Add(e);
				}
			}
		}
		return ChangeCount;
	}

	/// <summary>
	/// Lists are copied into new lists and dictionaries entry by entry, but the nodes, arcs,
	/// constraints and synergy lists inside are shared with the live model.
	/// </summary>
	public void backupData ()
	{
		ConstraintListRestore = new List<Constraint>();
		NodeListRestore = new List<Node>();
		PointsToGraphRestore = new List<Arc>();
		ConstraintListRestore.AddRange(ConstraintList);
		NodeListRestore.AddRange(NodeList);
		PointsToGraphRestore.AddRange(PointsToGraph);
		FunctionIDListRestore = new List<int>();
		FunctionIDListRestore.AddRange(FunctionIDList);
		ResultAidListRestore = new List<int>();
		ResultAidListRestore.AddRange(ResultAidList);
		SynergiesRestore = new Dictionary<Node, List<Node>>();
		foreach (KeyValuePair<Node, List<Node>> kp in Synergies)
		{
			if (!SynergiesRestore.ContainsKey(kp.Key))
			{
				SynergiesRestore.Add(kp.Key, kp.Value);
			}
		}
		locationDictionaryRestore = new Dictionary<int, Interval>();
		foreach (KeyValuePair<int, Interval> kp in locationDictionary)
		{
			if (!locationDictionaryRestore.ContainsKey(kp.Key))
			{
				locationDictionaryRestore.Add(kp.Key, kp.Value);
			}
		}
	}

	/// <summary>
	/// Must follow a backupData call, because AddRange throws ArgumentNullException on a null
	/// snapshot list. Constraints, nodes and arcs get fresh lists, while Synergies, FunctionIDList,
	/// ResultAidList and locationDictionary become the snapshot objects themselves, so later edits
	/// to them also change the snapshot.
	/// </summary>
	public void restoreData()
	{
		ConstraintList = new List<Constraint>();
		NodeList = new List<Node>();
		PointsToGraph = new List<Arc>();
		Synergies = new Dictionary<Node, List<Node>>();
		ConstraintList.AddRange(ConstraintListRestore);
		NodeList.AddRange(NodeListRestore);
		PointsToGraph.AddRange(PointsToGraphRestore);
		NodeDeliveryRemaining = NodeList.Count;
		Synergies = SynergiesRestore;
		FunctionIDList = FunctionIDListRestore;
		ResultAidList = ResultAidListRestore;
		locationDictionary = locationDictionaryRestore;
	}

	public void Initialize (List<int> N, List<string> C)
	{
	}


	/// <summary>
	/// Run this after any change to ConstraintList or PointsToGraph so that CID indexes and
	/// NewReasons line up; it clears all reasons and drops duplicate arcs.
	/// </summary>
	public void resetConstraintStatus ()
	{
		NonAlphaConstraints = NonAlpha0Constraints();
		NewReasons = new List<Dictionary<string,long []>>();
		for (int j = 0; j < NonAlphaConstraints.Count; j++) {
			NewReasons.Add (new Dictionary<string,long[]>());
		}
		CleanPT();
	}


	/// <summary>
	/// Returns the ConstraintList object itself with all types kept, so a CID is also an index into
	/// ConstraintList.
	/// </summary>
	public List<Constraint> NonAlpha0Constraints () {

		return ConstraintList;
	}
	
	/// <summary>
	/// Arc j goes to slots 2j and 2j+1; for example, arcs 3→7 and 5→2 give [3, 7, 5, 2], and an
	/// empty list gives an empty array.
	/// </summary>
	public long [] ArcListToInt (List<Arc> arcList) {
		long [] outList = new long [arcList.Count*2];
		for (int j = 0; j < arcList.Count; j++) {
			outList[j*2] = arcList[j].Source.getID ();
			outList[1 + j * 2] = arcList[j].Destination.getID ();
		}
		return outList;
	}

	/// <summary>
	/// Returns the nodes of N whose id is not found in X.
	/// </summary>
	private List<Node> Except (List<Node> N, List<Node> X) {
		
		// Matching is by getID, so a distinct object carrying the same id counts as found.
		List<Node> Result = new List<Node> ();
		
		foreach (Node e in N) {
			bool found = false;
			foreach (Node d in X) {
				if (d.getID () == e.getID ()) {
					found = true;
					break;
				}
			}
			if (!found) {
				Result.Add (e);
			}
		}
		return Result;
	}

	/// <summary>
	/// Returns the id of the first node, in NodeList order, whose id is absent from eNodes, or 0
	/// when every node is listed.
	/// </summary>
	public long GetNode (List<long> eNodes) {
		
		foreach (Node e in NodeList) {
			if (!eNodes.Contains (MakeNodeID (e))) {
				return MakeNodeID (e);
			}
		}
		return 0;

	}

	/// <summary>
	/// Maps LocNode to 0, SymbolicNode to 1, FunParameterNode to 2 and FunReturnNode to 3; any
	/// other node, or an id with no node, also gives 0.
	/// </summary>
	public int NodeType (long NID) {
		Node N = FindNode (NID);
		if (N is LocNode) {
			return 0;
		}
		if (N is SymbolicNode) {
			return 1;
		}
		if (N is FunParameterNode) {
			return 2;
		}
		if (N is FunReturnNode) {
			return 3;
		}
		return 0;
	}

	public int UnallocatedVariables() {
		return NodeDeliveryRemaining;
	}
	
	/// <summary>
	/// Counts the list captured at the last resetConstraintStatus call.
	/// </summary>
	public int TotalConstraints () {
		
		return NonAlphaConstraints.Count;
	}

	public long [] PointsTo() {
		
		return ArcListToInt(PointsToGraph);
	}

	/// <summary>
	/// Replaces the graph with the pairs in a, skipping pairs whose ids do not resolve and dropping
	/// duplicates. An odd-length array throws IndexOutOfRangeException when it reads the missing
	/// last partner.
	/// </summary>
	public void SetPointsTo (long [] a) {
		PointsToGraph = new List<Arc>();
		for (int j = 0; j < a.Length; j+=2) {
			Node SourceNode = FindNode(a[j]);
			Node DestinationNode = FindNode(a[j + 1]);
			if (SourceNode != null && DestinationNode != null) {
				Arc e = new Arc(SourceNode, DestinationNode);
				if (!PointsToGraph.Contains (e)) {
					PointsToGraph.Add (e);
				}
			}
		}
		resetConstraintStatus ();
	}

	/// <summary>
	/// Returns 0, 1 or 2: one for each side of the constraint that resolves to no nodes.
	/// </summary>
	public int findMissingNodes (int CID) {
		int result = 0;
		if (NonAlphaConstraints[CID].getNodesOfLeft(NodeList).Count == 0) {
			result++;
		}
		if (NonAlphaConstraints[CID].getNodesOfRight(NodeList).Count == 0) {
			result++;
		}
		return result;
	}

	/// <summary>
	/// Linear scan; the long id is cast to int before comparison, and null is returned when nothing
	/// matches.
	/// </summary>
	public Node FindNode (long id) {
		foreach (Node e in NodeList) {
			if (e.getID()==(int)(id)) {
				return e;
			}
		}
		return null;
	}
	
	/// <summary>
	/// A CID at or beyond the list length returns without changing anything. Otherwise the
	/// constraint's reasons are rebuilt from scratch.
	/// </summary>
	public void CalculateStep(int CID) {
		if (NonAlphaConstraints.Count == 0 || CID >= NonAlphaConstraints.Count) {
			return;
		}
		List<Arc> befPT = satisfied(NonAlphaConstraints[CID]);
		// The result of satisfied for this constraint is stored as newLinks, and it decides
		// whether the alpha0 direct arc is already present.
		List<Arc> prePT = satisfied(NonAlphaConstraints[CID]);
		
		NewReasons[CID] = new Dictionary<string, long[]>();
		Constraint C = NonAlphaConstraints[CID];
		List<Node> leftNodes = C.getNodesOfLeft(NodeList);
		List<Node> rightNodes = C.getNodesOfRight(NodeList);
		// Step1 holds the arcs leaving the left nodes, Step2 those leaving the right nodes, and
		// vStep2 the indirect target arcs of the right nodes.
		List<Arc> Step1 = new List<Arc>();
		if (leftNodes.Count > 0) {
			Step1 = directTargetArcs(leftNodes);
		}
		List<Arc> Step2 = new List<Arc>();
		List<Arc> vStep2 = new List<Arc>();
		if (rightNodes.Count > 0) {
			Step2 = directTargetArcs(rightNodes);
			vStep2 = inDirectTargetArcs(rightNodes);
		}
		List<Arc> Step3;
		// Step3 keeps the left side's arcs whose destination matches a right-side destination:
		// direct against direct for alpha, direct against indirect for beta, indirect against
		// direct for gamma, indirect against indirect for delta. Lists a type does not use are
		// emptied, so its reasons show only the relevant ones.
		switch (C.getConstraintType()) {
		case "alpha0":
			Step2 = new List<Arc>();
			vStep2 = new List<Arc>();
			
			Step1 = new List<Arc>();
			Step3 = new List<Arc>();
			if(C.getNodesOfLeft(NodeList).Count>0){
				cullArcs(directTargetArcs(leftNodes),Step2);
			}
			break;
		case "alpha":
			vStep2 = new List<Arc>();
			Step1 = new List<Arc>();
			Step3 = new List<Arc>();
			if(C.getNodesOfLeft(NodeList).Count>0){
				Step3 =cullArcs(directTargetArcs(leftNodes),Step2);
			}
			break;
		case "beta":
			Step1 = new List<Arc>();
			Step3 = new List<Arc>();
			if(C.getNodesOfLeft(NodeList).Count>0){
				Step3 =cullArcs(directTargetArcs(leftNodes),vStep2);
			}
			break;
		case "gamma":
			vStep2 = new List<Arc>();
			Step3 = new List<Arc>();
			if(C.getNodesOfLeft(NodeList).Count>0){
				Step3 =cullArcs(inDirectTargetArcs(leftNodes),Step2);
			}
			break;
		case "delta":
			Step3 = new List<Arc>();
			if(C.getNodesOfLeft(NodeList).Count>0){
				Step3 =cullArcs(inDirectTargetArcs(leftNodes),vStep2);
			}
			break;
		default:
			Step3 = new List<Arc>();
			break;
		}
		
		// For alpha0, a direct arc from the first left node to the first right node is proposed in
		// Step3 when satisfied does not already list it.
		if (ConAlpha0(CID) && leftNodes.Count > 0 && rightNodes.Count > 0) {
			Arc directArc = new Arc(leftNodes[0], rightNodes[0]);
			if (!prePT.Contains(directArc)) {
				Step3.Add(directArc);
			}
		}
		// The dictionary is new for this call, so these five Add calls cannot collide on a key.
		NewReasons[CID].Add("wstep1", ArcListToInt(Step1));
		NewReasons[CID].Add("vstep1", ArcListToInt(Step2));
		NewReasons[CID].Add("vstep2", ArcListToInt(vStep2));
		NewReasons[CID].Add("wstep2", ArcListToInt(Step3));
		NewReasons[CID].Add("newLinks", ArcListToInt(prePT));
	}
	/// <summary>
	/// Joins the arcs' ToString values with commas and returns an empty string for an empty list.
	/// </summary>
	private string outList(List<Arc> inList){
		string outStr=string.Empty;
		for(int i=0;i<inList.Count;i++){
			if(i>0){
				outStr+=",";
			}
			outStr+=inList[i].ToString();
		}
		return outStr;
	}
	/// <summary>
	/// Keeps each potential arc, once and in its original order, whose Destination equals (==) the
	/// Destination of some arc in the second list. For example, potential a→x and a→y against b→y
	/// give [a→y].
	/// </summary>
	public List<Arc> cullArcs(List<Arc> potential, List<Arc> destination){
		List<Arc> rtnList = new List<Arc> ();
		foreach (Arc p in potential) {
			foreach(Arc d in destination){
				if(p.Destination==d.Destination&&!rtnList.Contains(p)){
					rtnList.Add(p);
				}
			}
		}
		return rtnList;
	}

	/// <summary>
	/// After a reset the entry is an empty dictionary rather than null, so this returns an empty
	/// array until CalculateStep has run for the CID.
	/// </summary>
	public long [] GetNewLinks (int CID) {
		if (NewReasons[CID] == null) {
			CalculateStep(CID);
		}
		if (NewReasons[CID].ContainsKey("newLinks")) {
			return NewReasons[CID]["newLinks"];
		}
		return new long[0];
	}

	/// <summary>
	/// Only reports the constraint's new nodes; nothing is added to the model.
	/// </summary>
	public List<Node> GetNewNodes (int CID) {
		
		return newNodes(NonAlphaConstraints[CID]);
	}

	public Dictionary<string, long []> GetNewReasons (int CID) {
		return NewReasons[CID];
	}

	/// <summary>
	/// Tests the constraint's Type property, while CalculateStep switches on getConstraintType().
	/// </summary>
	public bool ConAlpha0 (int CID) {
		Constraint eConstraint = NonAlphaConstraints[CID];
		return eConstraint.Type == "alpha0";
	}

	/// <summary>
	/// Returns the ids of the new nodes, which are appended to NodeList without a duplicate check.
	/// Arcs with a null end are skipped, and the closing resetConstraintStatus clears the reasons
	/// of every constraint.
	/// </summary>
	public long [] ActivateStep (int CID) {
		long[] result = new long[0];
		CalculateStep(CID);
		List<Node> Nodes = newNodes(NonAlphaConstraints[CID]);
		List<Arc> Arcs = arcsAdded(NonAlphaConstraints[CID]);
		
		if (Nodes.Count > 0) {
			result = new long [Nodes.Count];
			for (int e = 0; e < Nodes.Count; e++) {
				result[e] = Nodes[e].getID();
				NodeList.Add(Nodes[e]);
			}
		}
		for (int e = 0; e < Arcs.Count; e++) {
			Node SourceNode = Arcs[e].Source;
			Node DestinationNode = Arcs [e].Destination;
			if (SourceNode != null && DestinationNode != null) {
				Arc v = new Arc(SourceNode, DestinationNode);
				if (!PointsToGraph.Contains(v)) {
					PointsToGraph.Add(v);
				}
			}
		}
		CalculateStep(CID);
		resetConstraintStatus();
		return result;
	}

	public string ConstType(int CID) {
		return NonAlphaConstraints [CID].getConstraintType ();
	}	
	/// <summary>
	/// Gives the ids of the first left and first right node, with -1 for a side that has no nodes.
	/// </summary>
	public long [] ConstNodes(int CID) {
		long[] result = new long[2];
		result [0] = NonAlphaConstraints [CID].getNodesOfLeft (NodeList).Count > 0 ? MakeNodeID (NonAlphaConstraints [CID].getNodesOfLeft (NodeList)[0]) : -1;
		result [1] = NonAlphaConstraints [CID].getNodesOfRight (NodeList).Count > 0 ? MakeNodeID (NonAlphaConstraints [CID].getNodesOfRight (NodeList)[0]) : -1;


		return result;
	}
	
	/// <summary>
	/// Applies the constraint like ActivateStep but computes no reasons and does no reset; its
	/// nodes are appended even if already present.
	/// </summary>
	public void activateSilent (int CID) {
		Constraint eConstraint = NonAlphaConstraints [CID];
		List<Node> Nodes = newNodes (eConstraint);
		List<Arc> Arcs = arcsAdded (eConstraint);
		foreach (Arc e in Arcs) {
			if (!PointsToGraph.Contains(e)) {
				PointsToGraph.Add(e);
			}
		}
		NodeList.AddRange (Nodes);
	}
	/// <summary>
	/// Scores nodes by how many incoming sources and outgoing destinations they share with nodeID,
	/// as a percentage of all arcs counted. For example, 2 shared out of 4 gives 50. Only types 0
	/// and 1 are scored, and candidates must be of the selected node's kind (location or symbolic). The
	/// selected node's arcs are also saved in the Selected arrays.
	/// </summary>
	public Dictionary<long, int> findSimilarNodes(long nodeID, int similarity) 
	{
		Dictionary<long, int> matches = new Dictionary<long, int>();
		List<long> sNodes = new List<long>();
		List<Arc> sArcs = new List<Arc>();
		List<Arc> destArcs = new List<Arc>();
		Node selected = FindNode(nodeID);
		int selectedType = NodeType(nodeID);
		// Only location and symbolic nodes are scored; other types yield an empty map.
		if (selectedType < 2)
		{
			foreach (Arc arc in PointsToGraph)
			{
				if (arc.Destination == selected)
				{
					sArcs.Add(arc);
				}
				if (arc.Source == selected)
				{
					destArcs.Add(arc);
				}
			}
			if (sArcs.Count > 0 || destArcs.Count > 0)
			{
				destSelectedArcs=new long[destArcs.Count*2];
				for (int j = 0; j < destArcs.Count; j++) {
					destSelectedArcs[j*2]=destArcs[j].Source.getID();
					destSelectedArcs[j*2+1]=destArcs[j].Destination.getID();
				}
				
				sourceSelectedArcs=new long[sArcs.Count*2];
				for (int j = 0; j < sArcs.Count; j++) {
					sourceSelectedArcs[j*2]=sArcs[j].Source.getID();
					sourceSelectedArcs[j*2+1]=sArcs[j].Destination.getID();
				}
				
				// The indirect targets come from TargsToIndTargs for the selected node.
				List<Arc> indirDestArcs=TargsToIndTargs(selected);
				destSelectedIndArcs=new long[indirDestArcs.Count*2];
				for (int j = 0; j < indirDestArcs.Count; j++) {
					destSelectedIndArcs[j*2]=indirDestArcs[j].Source.getID();
					destSelectedIndArcs[j*2+1]=indirDestArcs[j].Destination.getID();
				}
				bool match;
				
				bool selectedIsLoc=selected is LocNode;
				bool sameKind=false;
				foreach (Node n in NodeList)
				{
									if(selectedIsLoc){
						sameKind=n is LocNode;
					}else{
						sameKind=n is SymbolicNode;
					}
					if (n != selected && sameKind)
					{
						int found_match = 0;
						int found_total = 0;
						// Starts as all of the selected node's incoming arcs, and each matched one
						// is removed. The leftovers are then added to the total as unshared; for
						// example, selected sources A and B against candidate sources A and C give
						// 1 match out of 3.
						List<Arc> clean_sources = new List<Arc>();
						clean_sources.AddRange(sArcs);
						foreach (Arc a in PointsToGraph)
						{
							if (n == a.Destination)
							{
								match=false;
								foreach (Arc s in sArcs)
								{
									if (a.Source == s.Source)
									{
										match=true;
										found_total++;
										found_match++;
										clean_sources.Remove(s);
										break;
									}
								}
								if(!match){
									found_total++;
								}
							}
						}
						found_total += clean_sources.Count;

						clean_sources = new List<Arc>();
						clean_sources.AddRange(destArcs);
						foreach (Arc a in PointsToGraph)
						{
							if (n == a.Source)
							{
								match=false;
								foreach (Arc d in destArcs)
								{
									if (a.Destination == d.Destination)
									{
										match=true;
										found_total++;
										found_match++;
										clean_sources.Remove(d);
										break;
									}
								}
								if(!match){
									found_total++;
								}
							}
						}
						found_total += clean_sources.Count;
						if (found_match > 0)
						{
							// Only candidates with at least one shared endpoint get an entry, and
							// the integer division rounds down, so 1 out of 3 scores 33.
							matches.Add(MakeNodeID(n), (100 * found_match / found_total));
						}
					}
				}
			}
		}
		return matches;
	}
	/// <summary>
	/// All node ids handed out by this class come from here or straight from getID.
	/// </summary>
	public long MakeNodeID(Node tNode)
	{
		return tNode.getID();
	}
	/// <summary>
	/// Counts arcs of every listed node whose other end is not among the first node's out-targets
	/// or in-sources. The first node's own arcs therefore add nothing. For example, N=[a,b] with
	/// a→x, b→x and b→y scores 1, for b→y. An empty list scores 0.
	/// </summary>
	public int SynergizePointValue (List<long> N)
	{
		List<Node> Nodes = new List<Node>();
		List<Node> inputSources=new List<Node>();
		List<Node> outputTargets=new List<Node>();
		if (N.Count < 1) {
			return 0;
		}
		Node synergyNode = FindNode(N[0]);
		foreach (Arc e in PointsToGraph) {
			if (e.Source == synergyNode) {
				outputTargets.Add (e.Destination);
			}
			if (e.Destination == synergyNode) {
				inputSources.Add (e.Source);
			}
		}
		int inputChangeCount = 0;
		int outputChangeCount = 0;
		foreach(long nodeId in N) {
			Node tNode=FindNode(nodeId);
			Nodes.Add (FindNode (nodeId));
			foreach (Arc e in PointsToGraph) {
				if (e.Source == tNode) {
					if(!outputTargets.Contains(e.Destination)){
						outputChangeCount++;
					}
				}
				if (e.Destination == tNode) {
					if(!inputSources.Contains(e.Source)){
						inputChangeCount++;
					}
				}
			}
		}
		return outputChangeCount + inputChangeCount;
	}

	/// <summary>
	/// Order matters: the synergy node and its arcs are added before the merged nodes' arcs,
	/// constraints and nodes are removed, and the closing reset rebuilds CID indexes for the
	/// changed constraint list. The Syn* fields keep the arcs and constraints of this latest merge.
	/// </summary>
	public long SynergizeInt(List<long> N) {
		List<Node> Nodes = new List<Node>();
		foreach(long nodeId in N) {
			Nodes.Add (FindNode (nodeId));
		}
		Synergy syn = synergy(Nodes);
		NodeList.Add(syn.SynergyID);
		SynAddArcs = arcsAddedSynergize (syn);
		foreach (Arc e in SynAddArcs) {
			if(!PointsToGraph.Contains(e)){
				PointsToGraph.Add (e);
			}
		}
		SynRemoveArcs = arcsDeletedSynergize (Nodes);
		foreach (Arc e in SynRemoveArcs) {
			// List.Remove drops only the first equal arc.
			PointsToGraph.Remove(e);
		}
		SynAddCons = consAddedSynergize (syn);
		foreach (Constraint e in SynAddCons) {
			ConstraintList.Add (e);
		}
		SynRemoveCons = consDeletedSynergize (Nodes);
		foreach (Constraint e in SynRemoveCons) {
			ConstraintList.Remove(e);
		}
		foreach (Node e in Nodes) {
			NodeList.Remove(e);
		}
		resetConstraintStatus();
		return syn.SynergyID.getID();
	}
	
	/// <summary>
	/// Each arc is written as "src-&gt;dst, ", so the result ends with a trailing separator.
	/// </summary>
	public string outPT () {
		string outStr = string.Empty;
		foreach (Arc a in PointsToGraph) {
			outStr += a.Source.getID () + "->" + a.Destination.getID () + ", "; 
		}
		return outStr;
	}

	/// <summary>
	/// Unknown ids report false.
	/// </summary>
	public bool isHotNode (long nodeID)
	{
		Node T = FindNode (nodeID);
		if (T != null) {		
			return T.IsHot;
		}
		return false;
	}

	/// <summary>
	/// A constraint counts as hot when newNodes would create at least one node for it.
	/// </summary>
	public bool isHotConstraint (int CID)
	{
		Constraint T = NonAlphaConstraints [CID];
		if (newNodes (T).Count > 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Merges each node's outgoing arcs (arcSource) into one list without duplicates, in first-seen
	/// order.
	/// </summary>
	public List<Arc> directTargetArcs (List<Node> n) {
		List<Arc> arcs = new List<Arc> ();
		foreach (Node nn in n) {
			List<Arc> d = directTargetArcs (nn);
			foreach (Arc q in d) {
				if (!arcs.Contains (q)) {
					arcs.Add (q);
				}
			}
		}
		return arcs;
	}
	
	public List<Arc> directTargetArcs (Node n) {
		return arcSource (n);
	
	}

	/// <summary>
	/// Despite the name, it collects the arcs arriving at the node, matching on id. An unknown id
	/// throws NullReferenceException at selNode.getID().
	/// </summary>
	public long[] DirectTargetingToArcs (long nodeID) {
		Node selNode = FindNode (nodeID);
		List<Arc> sArcs = new List<Arc> ();
		foreach (Arc arc in PointsToGraph) {
			if (arc.Destination.getID () == selNode.getID ()) {
				sArcs.Add (arc);
			}
		}
		long[] Arcs = new long[sArcs.Count * 2];
		
		for (int j = 0; j < sArcs.Count; j++) {
			Arcs [j * 2] = sArcs [j].Source.getID ();
			Arcs [j * 2 + 1] = sArcs [j].Destination.getID ();
		}
		return Arcs;
	}
	/// <summary>
	/// Flattens the node's TargsToIndTargs arcs into id pairs.
	/// </summary>
	public long[] IndirectTargetingToArcs (long nodeID) {
		
		Node selNode = FindNode (nodeID);
		
		List<Arc> IndirectArcs =  TargsToIndTargs(selNode);
		
		long[] Arcs = new long[IndirectArcs.Count * 2];
		
		for (int j = 0; j < IndirectArcs.Count; j++) {
			Arcs [j * 2] = IndirectArcs [j].Source.getID ();
			Arcs [j * 2 + 1] = IndirectArcs [j].Destination.getID ();
		}
		return Arcs;
	}
	/// <summary>
	/// Collects the same incoming arcs, with the same id pairs, as DirectTargetingToArcs.
	/// </summary>
	public long[] DirectTargetingArcs (long nodeID) {
		Node selNode = FindNode (nodeID);
		List<Arc> sArcs = new List<Arc>();
		foreach (Arc arc in PointsToGraph) {
			if (arc.Destination.getID() == selNode.getID()) {
				sArcs.Add(arc);
			}
		}
		long[] Arcs = new long[sArcs.Count * 2];

		for (int j = 0; j < sArcs.Count; j++) {
			Arcs [j * 2] = sArcs [j].Source.getID();
			Arcs [j * 2 + 1] = sArcs [j].Destination.getID();
		}	
		return Arcs;
	}
	
	/// <summary>
	/// Merges each node's TargsToIndTargs arcs without duplicates, in first-seen order.
	/// </summary>
	public List<Arc> inDirectTargetArcs (List<Node> n) {
		List<Arc> arcs = new List<Arc> ();
		foreach (Node nn in n) {
			List<Arc> d = inDirectTargetArcs (nn);
			foreach (Arc q in d) {
				if (!arcs.Contains (q)) {
					arcs.Add (q);
				}
			}
		}
		return arcs;
	}
	
	public List<Arc> inDirectTargetArcs (Node n) {
		return TargsToIndTargs(n);
	
	}

	/// <summary>
	/// Keeps the first of each set of equal arcs in order and installs a new list object, so any
	/// outside reference to the old list no longer follows the model.
	/// </summary>
	public void CleanPT () {
		List<Arc> PTGraph = new List<Arc> ();
		foreach (Arc a in PointsToGraph) {
			if (!PTGraph.Contains (a)) {
				PTGraph.Add (a);
			}
		}
		PointsToGraph = PTGraph;
	}



	/// <summary>
	/// Both methods return a new empty list whatever nodes are passed in.
	/// </summary>
	public List<Arc> newArcs(List<Node> newNodes) {
		return new List<Arc>();
	}
	public List<Constraint> newConstraints (List<Node> newNodes) {
		return new List<Constraint>();
	}
}
