/// <summary>
/// Builds a directed graph of integer nodes from a JSON-style dictionary, then adds edges until the
/// listed constraints report nothing missing. The constructor calls Start, which reads the lists
/// and calls Init. Init places every memory node through makeBot, findRelated and addPointsto, then
/// lastBotHasLanded turns the remaining constraints into numbered steps and runs autoComplete. All
/// of this shares pointsToGraph, a flat array of edge pairs: calculateStep reads it to work out
/// which pairs each step lacks, and synergyUpdate and autoComplete append to it. autoComplete keeps
/// adding the links of the step with the most missing values until no step reports any or more than
/// 1000 additions have been made.
/// </summary>
[System.Serializable]
public class AutoRoomInstance  {
	
	private bool _inited;
	public  string ID ;				
	/// <summary>
	/// Constraint records from the "Evidence" key. Each is a dictionary whose "Constraints" list
	/// holds two node ids and a type name at index 2, with the text "null" marking a missing end.
	/// addPointsto removes completed alpha entries, so this list shrinks during Init.
	/// </summary>
	public  System.Collections.Generic.List<object>Constraints ;				
	/// <summary>
	/// Node ids from the "Memory" key, kept as objects and parsed from their text. Each findRelated
	/// call removes one of them, so Init leaves this list empty.
	/// </summary>
	public  System.Collections.Generic.List<object>Variables ;				
	public  System.Collections.Generic.List<object>Pointsto ;				
	/// <summary>
	/// Groups of nodes listed under a "Nodes" key. Start puts an empty list here when the lookup
	/// yields no list, so synergyUpdate can take its Count directly.
	/// </summary>
	public  System.Collections.Generic.List<object>Synergy ;				
	public  UnityEngine.Transform[] node ;			
	public  UnityEngine.Transform pointer ;			
	public  UnityEngine.Transform pather ;			
	public  UnityEngine.Transform arrow ;			
	private  UnityEngine.Rigidbody[] nodeObjectList ;			
	public  UnityEngine.Transform arrowPath ;			
	[System.NonSerialized]
	public static  UnityEngine.Transform currentSelection;			
	public  UnityEngine.Texture[] signList ;			
	private  UnityEngine.Vector3 cameraFocus ;			
	public  UnityEngine.GUISkin mySkin ;			
	public  UnityEngine.Shader BlackLineShader ;			
	private  UnityEngine.Vector2  panViewPoint = new UnityEngine.Vector2(-1000.0f, 0.0f);			
	private  UnityEngine.Vector2  nullPoint = new UnityEngine.Vector2(-1000.0f, 0.0f);			
	private  UnityEngine.GUIStyle blankStyle ;			
	public  UnityEngine.Transform[] resources ;			
	private  System.Collections.Generic.List<UnityEngine.Transform> resList =  new System.Collections.Generic.List<UnityEngine.Transform>() ;			
	private  UnityEngine.Rigidbody lastBotToLand ;			
	public  UnityEngine.Texture sliderZone ;			
	public  UnityScript.Lang.Array _arDrawnObjects =  new UnityScript.Lang.Array() ;			
	public  UnityScript.Lang.Array _arLinestoDraw =  new UnityScript.Lang.Array() ;			
	public  UnityScript.Lang.Array _arArcstoDraw =  new UnityScript.Lang.Array() ;			
	public  int _canvasIndex ;			
	private  int numArcSteps = 16 ;			
	private  float loopRadius = 4 ;	// in meters	
	public  UnityEngine.Color[] colorList ;			
	private  float calibratedDist = 18.3f ;			
	private  UnityEngine.Vector2 constraintScrollPos =  new UnityEngine.Vector2(0.0f, 0.0f) ;			
	/// <summary>
	/// Mirrors nodeList.Length. findRelated and memoryNodeUsed loop only up to this count, so it
	/// must be refreshed after every push.
	/// </summary>
	private  int nodeCount ;			
	/// <summary>
	/// Node ids in placement order; findRelated scans it newest first.
	/// </summary>
	private  int[] nodeList ;			
	/// <summary>
	/// Each even index holds a source and the following odd index its target, so edge k sits at 2k
	/// and 2k+1. This class only ever appends to it.
	/// </summary>
	private  int[] pointsToGraph ;			// [node,nodeconnectedto,node,nodeconnected to], 0 is not connected												
	private  float  pitchTime ;			
	private  float  pitchfrequency = 0.05f ;			
	private  float  forceVector ;			
	public  UnityEngine.Texture[] colors ;			
	private  float  viewang = 1.5707964f ;			
	[System.NonSerialized]
	public static float actualdDist = 18.3f;
	/// <summary>
	/// Both tables are keyed by the boxed step index. newLinks holds the int pairs a step still
	/// needs, and newReasons holds a table of that step's intermediate link lists.
	/// </summary>
	private  System.Collections.Hashtable newLinks ;			
	private  System.Collections.Hashtable newReasons ;			
	/// <summary>
	/// Not assigned in this class, so lastBotHasLanded calculates step 0.
	/// </summary>
	private  int  stepNum ;			
	/// <summary>
	/// Set to the constraint count after Init has placed every node. getCount loops this many
	/// times, and calculateStep returns early for indexes past contType.
	/// </summary>
	private  int maxSteps ;			
	[System.NonSerialized]
	public static  AutoRoomInstance _instance;			
	private  bool helpMode ;			
	private  float  helpScroll ;			
	private  float  heartbeat ;			
	/// <summary>
	/// contType[s] is the type of step s, and contmembers[2s] and contmembers[2s+1] are its two
	/// nodes. Only constraints with both ends set become steps, so a step index need not match a
	/// Constraints index.
	/// </summary>
	private  string[] contType ;			
	private  int [] contmembers ;			
	/// <summary>
	/// The four keys that calculateStep stores in each reasons table.
	/// </summary>
	private  string [] linkHiliteList = new string[] { "vstep1", "vstep2", "wstep1", "wstep2" } ;			
	/// <summary>
	/// For each step, the length of its newLinks array. That length counts integers, so one missing
	/// edge gives 2. getCount overwrites an entry only when the step has a newLinks entry it treats
	/// as true.
	/// </summary>
	private  int [] errNum ;			
	private  int pointstep ;			
	private  float  clickTime ;			
	private  bool buttonDown ;			
	/// <summary>
	/// The number of rounds in which autoComplete appended a step's links; howManySteps returns it.
	/// </summary>
	private  int  numAdditions ;			
	/// <summary>
	/// The total integer count over all steps' newLinks arrays, rebuilt by every getCount call.
	/// </summary>
	private  int  remaining ;			
	private  bool showAllPoints = true ;			
	private  float  rotationRate ;			
	public  int gameMode ;			
	private  string statusMessage = "Right click on terrain to select a landing location for your robotic team." ;			
	/// <summary>
	/// Set by findRelated: 0 for the fallback pick, 1 or 2 at random when it follows an existing
	/// edge, and 2 when it follows an alpha constraint.
	/// </summary>
	private  int  nextBotType ;			
	private  int [] botTypeCount =  new int[3] ;			
	private  UnityScript.Lang.Array resOccupied =  new UnityScript.Lang.Array() ;			
	private  bool landingComplete ;			
	private  float  zoomRate ;			
	public  float  factoryEfficiency = 0.8f ;
	public AutoRoomInstance ( System.Collections.IDictionary jsonDict) { //file is an array of jsons each of which is a data element
		Start(jsonDict);
	}
	
	/// <summary>
	/// The lists are taken by reference, so the removals made by findRelated and addPointsto also
	/// change the lists inside the caller's dictionary.
	/// </summary>
	public virtual void  Start ( System.Collections.IDictionary jsonDict) {
		this.ID = jsonDict[ "ID"] as string;
		this.Constraints = jsonDict[ "Evidence"] as System.Collections.Generic.List<object>;
		this.Variables = jsonDict[ "Memory"] as System.Collections.Generic.List<object> ;
		this.Pointsto = jsonDict[ "Pointsto"] as System.Collections.Generic.List<object> ;
		this.Synergy = jsonDict[ "Synergy"] as System.Collections.Generic.List<object> ;
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(Synergy, null)) {
			Synergy = new System.Collections.Generic.List<object>();
		}		
		Init ();
	}
	
	public virtual float efficiency {
		get { return factoryEfficiency; }
	}
	
	public virtual int[] pointsTo {
		get { return pointsToGraph; }
	}
	
	/// <summary>
	/// Formats the pairs. For example, [3,7,3,8] gives "[[3,7],[3,8]]". It reads index i+1, so it
	/// relies on the array having an even length.
	/// </summary>
	public virtual string pointsToString {
		get {
			int l = pointsToGraph.Length;
			string strRes = string.Empty;
			for (int i = 0; i < l; i += 2) {
				if (i==0)  {
					strRes = Boo.Lang.Runtime.RuntimeServices.op_Addition(strRes, Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("[", pointsToGraph[i]), ","), pointsToGraph[i+1]), "]"));
				} else {
					strRes = Boo.Lang.Runtime.RuntimeServices.op_Addition(strRes, Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(",[", pointsToGraph[i]), ","), pointsToGraph[i+1]), "]"));
				}
			}
			// The outer brackets are added after the loop, so an empty graph still yields "[]".
			strRes = Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("[", strRes), "]");
			return strRes;
		}
	}
	
	public virtual int howManySteps () {
		return numAdditions;
	}
	
	/// <summary>
	/// The order is: clear state, place every memory node, then build the steps. The getCount call
	/// here sees maxSteps as 0 and does nothing.
	/// </summary>
	public virtual void    Init () {
		_inited = true;
		numAdditions = 0;
		nodeList =  new int[0] ;
		pointsToGraph = new int[0] ;
		contType = new string[0] ;
		contmembers =  new int[0] ;
		errNum = new int[0] ;
		maxSteps = 0;
		nodeCount = nodeList.Length;
		newLinks = new System.Collections.Hashtable();
		newReasons = new System.Collections.Hashtable();
		getCount();
		// The count is read before the loop because each makeBot call removes one entry from
		// Variables; reading Count on every pass would stop halfway.
		int l1 = Variables.Count;
		for (int i = 0; i < l1; i++) {
			makeBot();
		}
		lastBotHasLanded();
	}
	
	/// <summary>
	/// The new node goes into nodeList and nodeCount before addPointsto runs, because addPointsto's
	/// memoryNodeUsed check must already see it as placed.
	/// </summary>
	private void  makeBot () {
		int tdest = findRelated();
		nodeList = pushInt(nodeList, tdest);
		nodeCount = nodeList.Length;
		addPointsto(tdest);
		outArray(new UnityScript.Lang.Array(nodeList));
	}
	
	public virtual void    lastBotHasLanded () {
		gameMode = 1;
		System.Collections.Generic.Dictionary<string,object> constraint = null;
		System.Collections.Generic.List<object> conar = null;
		maxSteps = Constraints.Count;
		errNum = new int[Constraints.Count];
		UnityScript.Lang.Array trType =  new UnityScript.Lang.Array() ;
		UnityScript.Lang.Array members =  new UnityScript.Lang.Array() ;
		int i;
		for (i = 0; i<Constraints.Count; i++) {
			constraint = Constraints[i] as System.Collections.Generic.Dictionary<string,object>;
			conar = constraint["Constraints"] as System.Collections.Generic.List<object>;
			// Members are stored as conar[1] then conar[0], so calculateStep's dest1 is the
			// constraint's second end and dest2 its first. A constraint with a "null" end makes no
			// step but still counts toward maxSteps.
			if (conar[0].ToString()!="null" && conar[1].ToString()!="null") {
				trType.Add(conar[2].ToString());
				members.Add(UnityScript.Lang.UnityBuiltins.parseInt(conar[1].ToString()));
				members.Add(UnityScript.Lang.UnityBuiltins.parseInt(conar[0].ToString()));
			}
		}
		contType = (trType.ToBuiltin(typeof(string)) as string[]);
		contmembers = (members.ToBuiltin(typeof(int)) as int[]);
		outArray(trType);
		outArray(members);
		// getCount fills newLinks and errNum for every step before autoComplete looks for the
		// largest.
		getCount();
		calculateStep(stepNum);
		autoComplete();
	}
	
	/// <summary>
	/// Greedy fill. Each round picks the first step with the largest errNum; ties go to the lower
	/// index because the comparison is strict. For example, errNum [2,4,4] picks step 1.
	/// </summary>
	public virtual void    autoComplete () {
		numAdditions = 0;
		int keepFilling = 1;
		while (keepFilling == 1)  {
			// Starting at -1 means an empty errNum array leaves maxMissing below 1, which ends the
			// loop at once.
			int maxMissing = -1;
			int maxStep = 0;
			for (int i = 0; i<errNum.Length; i++) {
				if (errNum[i]>maxMissing) {
					maxMissing = errNum[i];
					maxStep = i;
				}
			}
			if (maxMissing>0) {
				bool newLinksPlaced = false;
				if (errNum[maxStep]>0) {
					numAdditions++;
					int[] stepLinks = newLinks[maxStep] as int[];
					// Builds a new array of the existing pairs followed by the chosen step's
					// pairs.
					int[] tres = new int[pointsToGraph.Length + stepLinks.Length];
					int j = 0;
					for (; j<pointsToGraph.Length; j++ ) {
						tres[j] = pointsToGraph[j];
					}
					j = 0;
					for (; j<stepLinks.Length; j++ ) {
						tres[j + pointsToGraph.Length] = stepLinks[j];
					}
					pointsToGraph = tres;
					// Every step is recomputed against the larger graph, because one added edge
					// can change what other steps lack.
					getCount();
					calculateStep(maxStep);
				}
				if (numAdditions>1000) keepFilling = 0;//if we've entered a doomed branch set keepFilling = 0 , but note we are failing right now...
			} else keepFilling = 0;
		}
	}
	
	/// <summary>
	/// Returns a new array one element longer. For example, [3] with 7 gives [3,7].
	/// </summary>
	private int[] pushInt (int[] inList, int newInt ) {
		UnityScript.Lang.Array tempList =  new UnityScript.Lang.Array(inList) ;
		tempList.Add(newInt);
		return tempList.ToBuiltin(typeof(int)) as int[];
	}
	
	/// <summary>
	/// Picks the next node to place and removes it from Variables. Worked case: Variables
	/// ["3","5","7"] and an alpha constraint [3,7]. The first call has no placed nodes and returns
	/// 3. The second follows the edge 3→7 that addPointsto added and returns 7. The third falls
	/// back to 5.
	/// </summary>
	private int findRelated () {
		nextBotType = 0;
		int i;
		int j;
		int k;
		System.Collections.Generic.Dictionary<string,object> constraint;
		System.Collections.Generic.List<object> conar;
		for (i = nodeCount-1; i>=0 ; i--) {
			for (j = 0; j<pointsToGraph.Length; j+=2) if (pointsToGraph[j]==nodeList[i]) {
				for (k = 0; k<nodeCount ; k++ ) if (pointsToGraph[j+1]==nodeList[k]) {
					break;
				}
				// If an edge target is still waiting in Variables, it is taken next, so nodes
				// linked to recently placed ones are placed before unrelated ones.
				for (k = 0; k<Variables.Count ; k++ ) if (UnityScript.Lang.UnityBuiltins.parseInt(Variables[k].ToString())==pointsToGraph[j+1]) {
					Variables.RemoveRange(k,1);
					nextBotType = UnityEngine.Random.Range(1,3);
					return pointsToGraph[j+1];
				}
			}
			for (j = 0; j<Constraints.Count; j++) {
				constraint = Constraints[j] as System.Collections.Generic.Dictionary<string,object>;
				conar = constraint["Constraints"] as System.Collections.Generic.List<object>;
				// Only alpha constraints whose first end is this placed node are followed, and
				// only toward their second end.
				if (conar[2].ToString()=="alpha" && conar[0].ToString()!="null" && conar[1].ToString()!="null") if ((UnityScript.Lang.UnityBuiltins.parseInt(conar[0].ToString())==nodeList[i])) {
					for (k = 0; k<nodeCount ; k++ ) if (UnityScript.Lang.UnityBuiltins.parseInt(conar[1].ToString())==nodeList[k]) {
						break;
					}
					for (k = 0; k<Variables.Count ; k++ ) if (UnityScript.Lang.UnityBuiltins.parseInt(Variables[k].ToString())==UnityScript.Lang.UnityBuiltins.parseInt(conar[1].ToString())) {
						Variables.RemoveRange(k,1);
						nextBotType = 2;
						return UnityScript.Lang.UnityBuiltins.parseInt(conar[1].ToString());
					}
				}
			}
		}
		// Fallback. Variables[0] must exist, and Init's loop count ensures it does, since each
		// call removes exactly one entry.
		int tdest = UnityScript.Lang.UnityBuiltins.parseInt(Variables[0].ToString());
		Variables.RemoveRange(0,1);
		return tdest;
	}
	
	/// <summary>
	/// Adds the alpha constraint edges that touch the newly placed node aPT. A constraint is
	/// removed from Constraints once both of its ends are placed, so later steps see fewer
	/// constraints. The counter openAlphaCount ends as the number of alpha constraints still open, and
	/// landingComplete is set when it is zero.
	/// </summary>
	private void  addPointsto (int aPT ) {
		int openAlphaCount = 0;
		for (int i = 0; i<Constraints.Count; i++) {
			System.Collections.Generic.Dictionary<string,object> constraint = Constraints[i] as System.Collections.Generic.Dictionary<string,object>;
			System.Collections.Generic.List<object> conar = constraint["Constraints"] as System.Collections.Generic.List<object>;
			if (conar[2].ToString()=="alpha" && conar[0].ToString()!="null" && conar[1].ToString()!="null") {
				openAlphaCount++;
				if ((UnityScript.Lang.UnityBuiltins.parseInt(conar[0].ToString())==aPT) || (UnityScript.Lang.UnityBuiltins.parseInt(conar[1].ToString())==aPT)) {
					int[] temp = new int[2];
					temp[0] = UnityScript.Lang.UnityBuiltins.parseInt(conar[0].ToString());
					temp[1] = UnityScript.Lang.UnityBuiltins.parseInt(conar[1].ToString());
					// addif skips a pair that is already present, so seeing a constraint again for
					// its second node adds no duplicate edge.
					pointsToGraph = addif(temp, pointsToGraph);
					if (memoryNodeUsed(UnityScript.Lang.UnityBuiltins.parseInt(conar[0].ToString())) && memoryNodeUsed(UnityScript.Lang.UnityBuiltins.parseInt(conar[1].ToString()))) {
						// RemoveAt shifts later items down one place, so i-- makes the loop look
						// at the same index again.
						Constraints.RemoveAt(i);
						i--;
						openAlphaCount--;
					}
					if (Constraints.Count == 0) {
						break;
					}
				}
			}
		}
		if (openAlphaCount == 0) landingComplete = true;
	}
	
	private void  outArray (UnityScript.Lang.Array a ) {
		string result = string.Empty;
		for (int i = 0; i<a.length; i++) {
			if (i>0) result = Boo.Lang.Runtime.RuntimeServices.op_Addition(result, ",");
			result = Boo.Lang.Runtime.RuntimeServices.op_Addition(result, a[i]);
		}
	}
	
	/// <summary>
	/// Recomputes every step and copies the length of its newLinks entry into errNum and remaining.
	/// It always returns 0. Each calculateStep call also runs synergyUpdate, so the graph can grow
	/// while the count is being made.
	/// </summary>
	private int getCount () {
		remaining = 0;
		for (int i = 0; i<maxSteps; i++) {
			calculateStep( i);
			if (Boo.Lang.Runtime.RuntimeServices.ToBool(newLinks[i])) {
				remaining += (newLinks[i] as int[]).Length;
				errNum[i] = (newLinks[i] as int[]).Length;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Shares edges within each synergy group: every member gets the incoming and outgoing edges
	/// found on any member. For example, group {4,5} with edge 2→4 gains 2→5. Sources and targets
	/// are read one node at a time, so edges added for earlier members are visible to later ones.
	/// </summary>
	private void  synergyUpdate () {
		int l = Synergy.Count;
		UnityScript.Lang.Array synNodeList =  new UnityScript.Lang.Array() ;
		for (int i = 0; i<l; i++) {
			System.Collections.Generic.Dictionary<string,object> synergyItem = Synergy[i] as System.Collections.Generic.Dictionary<string,object>;//get at one of the member hash
			System.Collections.Generic.List<object> sNodeList = synergyItem["Nodes"] as System.Collections.Generic.List<object>;
			int synListCount = sNodeList.Count;
			for (int j = 0; j<synListCount; j++) {
				int node = UnityScript.Lang.UnityBuiltins.parseInt(sNodeList[j] as string);
				int[] sources = findFromOtherNodes(node);
				int sourceCount = sources.Length;
				int[] targets = findToOtherNodes(node);
				int targetCount = targets.Length;
				string linkText = string.Empty;
				for (int olist = 0; olist<synListCount; olist++) {
					int onode = UnityScript.Lang.UnityBuiltins.parseInt(sNodeList[olist] as string);
					// A source equal to the member itself is skipped, so this copying never adds a
					// self-edge; the same check applies to targets below.
					for (int ilist = 0; ilist<sourceCount; ilist++ ) if ((sources[ilist])!=onode) {
						synNodeList.Add(sources[ilist]);
						synNodeList.Add(onode);
						pointsToGraph = addif(new int[]{sources[ilist], onode}, pointsToGraph);
						linkText = Boo.Lang.Runtime.RuntimeServices.op_Addition(linkText, Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("[", (sources[ilist])), ", "), onode), "],"));
					}
					linkText = string.Empty;
					for (int ilist = 0; ilist<targetCount; ilist++ ) if ((targets[ilist])!=onode) {
						synNodeList.Add(onode);
						synNodeList.Add(targets[ilist]);
						pointsToGraph = addif(new int[]{onode, targets[ilist]}, pointsToGraph);
						linkText = Boo.Lang.Runtime.RuntimeServices.op_Addition(linkText, Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("[", onode), ", "), (targets[ilist])), "],"));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// For step t, looks for the edge pairs that its type requires. With dest1 = A and dest2 = B:
	/// beta pairs B with each node two hops from A; delta pairs each node one hop from B with each
	/// node two hops from A; gamma pairs each node one hop from B with each node one hop from A.
	/// Any other type gets an empty newLinks entry.
	/// </summary>
	private void  calculateStep (int tstepNum ) {
		// Steps whose constraint had a "null" end have no entry in contType, and this guard keeps
		// such indexes from reading past the arrays.
		if ((tstepNum+1)>contType.Length) return;
		string tcontainsType = contType[tstepNum];
		int dest1 = contmembers[tstepNum*2];
		int dest2 = contmembers[1+tstepNum*2];
		System.Collections.Hashtable tReasons = newReasons[tstepNum] as System.Collections.Hashtable;
		tReasons = new System.Collections.Hashtable();
		int[] legintersect = new int[0];
		UnityScript.Lang.Array newPointsToList =  new UnityScript.Lang.Array() ;
		UnityScript.Lang.Array alreadyPointsToList =  new UnityScript.Lang.Array() ;
		// synergyUpdate runs first, so group edges are in the graph before links are searched.
		synergyUpdate();
		// findLinks reads only the second value of each pair, so [0,dest1] yields the edges that
		// leave dest1, and its leading 0 is ignored.
		tReasons.Add("vstep1", findLinks(new int[]{0,dest1}));
		if ((tReasons["vstep1"] as int[]).Length>0) {
			if (tcontainsType=="beta") {
				tReasons.Add("vstep2",findLinks(tReasons["vstep1"] as int[]));
				tReasons.Add("wstep1", new int[0]);
				if ((tReasons["vstep2"] as int[]).Length>0) legintersect = connectLinks(new int[]{0,dest2}, tReasons["vstep2"] as int[]);
			}
			if (tcontainsType=="delta") {
				tReasons.Add("vstep2",findLinks(tReasons["vstep1"] as int[]));
				tReasons.Add("wstep1", findLinks(new int[]{0,dest2}));
				if ((tReasons["vstep2"] as int[]).Length>0 && (tReasons["wstep1"] as int[]).Length>0) legintersect = connectLinks(tReasons["wstep1"] as int[], tReasons["vstep2"] as int[]);
			}
			if (tcontainsType=="gamma") {
				tReasons.Add("vstep2", new int[0]);
				tReasons.Add("wstep1", findLinks(new int[]{0,dest2}));
				if ((tReasons["wstep1"] as int[]).Length>0) legintersect = connectLinks(tReasons["wstep1"] as int[], tReasons["vstep1"] as int[]);
			}
			// Sorts each candidate pair by whether it is already an edge: existing pairs go to
			// "wstep2", and absent ones become the step's newLinks.
			for (int i = 0; i<legintersect.Length; i += 2) {
				bool repeat = false;
				for( int j = 0; j<pointsToGraph.Length; j += 2) if (pointsToGraph[j]==legintersect[i]&&pointsToGraph[j + 1]==legintersect[i + 1])  {
					repeat = true;
					break;
				}
				if (repeat) {
					alreadyPointsToList.Add(legintersect[i]);
					alreadyPointsToList.Add(legintersect[i + 1]);
				} else {
					newPointsToList.Add(legintersect[i]);
					newPointsToList.Add(legintersect[i + 1]);
				}
			}
			// When vstep1 is empty, this block is skipped, and the step keeps whatever newLinks
			// and newReasons it had before.
			newLinks[tstepNum] = newPointsToList.ToBuiltin(typeof(int));
			tReasons.Add("wstep2", alreadyPointsToList.ToBuiltin(typeof(int)));
			newReasons[tstepNum] = tReasons;
			if ((newLinks[tstepNum] as int[]).Length>0 ) {
			}
		}
	}
	
	/// <summary>
	/// Pairs every second value of lista with every second value of listb, without duplicates. For
	/// example, lista [0,4] and listb [2,5,2,6] give [4,5,4,6].
	/// </summary>
	private int[] connectLinks (int[] lista, int[] listb) {
		int[] res = new int[0] ;
		for (int i = 0; i<lista.Length; i+=2 ) {
			for (int j = 0; j<listb.Length; j+=2 ) res = addif(new int[]{lista[i+1],listb[j+1]}, res);
		}
		return res;
	}
	
	/// <summary>
	/// For each pair, uses its second value as a source and collects that node's outgoing edges,
	/// without duplicates. For example, [0,3] over the graph [3,7,3,8,7,9] gives [3,7,3,8], and
	/// passing that result back in gives [7,9].
	/// </summary>
	private int[] findLinks (int[] srcLink) {
		int[] res = new int[0] ;
		for (int i = 0; i<srcLink.Length; i+=2 ) {
			for (int j = 0; j<pointsToGraph.Length; j+=2 ) if (srcLink[i+1]==pointsToGraph[j]) res = addif(new int[]{srcLink[i+1],pointsToGraph[j+1]}, res);
		}
		return res;
	}
	
	/// <summary>
	/// Returns the distinct sources of edges into srcNode, in the order they are first found.
	/// </summary>
	private int[] findFromOtherNodes (int srcNode) {
		UnityScript.Lang.Array res =  new UnityScript.Lang.Array() ;
		for (int i = 0; i<pointsToGraph.Length; i+=2 ) if ((srcNode==pointsToGraph[i+1])) {
			bool alreadyListed = false;
			int l = res.length;
			for (int j = 0;(j<l); ++j) {
				if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(res[j], pointsToGraph[i])) {
					alreadyListed = true;
					break;
				}
			}
			if (!(alreadyListed)) {
				res.Add(pointsToGraph[i]);
			}
		}
		return res.ToBuiltin(typeof(int)) as int[];
	}
	
	/// <summary>
	/// Returns the distinct targets of edges leaving srcNode, in the order they are first found.
	/// </summary>
	private int[] findToOtherNodes (int srcNode) {
		UnityScript.Lang.Array res =  new UnityScript.Lang.Array() ;
		for (int i = 0; i<pointsToGraph.Length; i+=2 ) if ((srcNode==pointsToGraph[i])) {
			bool alreadyListed = false;
			int l = res.length;
			for (int j = 0;(j<l); ++j) {
				if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(res[j], pointsToGraph[i + 1])) {
					alreadyListed = true;
					break;
				}
			}
			if (!(alreadyListed)) {
				res.Add(pointsToGraph[i + 1]);
			}
		}
		return res.ToBuiltin(typeof(int)) as int[];
	}
	
	/// <summary>
	/// Joins the values with ", ". For example, [1,2] gives "1, 2", and an empty array gives an
	/// empty string.
	/// </summary>
	public virtual string  arToString (int[] values) {
		string results = string.Empty;
		int l = UnityScript.Lang.Extensions.get_length(values);
		for (int i = 0; i < l; ++i) {
			if (i==0) results = Boo.Lang.Runtime.RuntimeServices.op_Addition(string.Empty, values[i]);
			else results = Boo.Lang.Runtime.RuntimeServices.op_Addition(results, Boo.Lang.Runtime.RuntimeServices.op_Addition(", ", values[i]));
		}
		return results;
	}
	
	/// <summary>
	/// With a null list it returns a copy of pair. If pair already appears at an aligned even
	/// index, the same list instance comes back; otherwise the result is a new array with pair
	/// appended. For example, list [3,7] with pair [7,3] gives [3,7,7,3].
	/// </summary>
	public virtual int[] addif (int[] pair, int[] list) {
		int[] results;
		if (Boo.Lang.Runtime.RuntimeServices.op_Equality(list, null))
			results = new UnityScript.Lang.Array(pair).ToBuiltin(typeof(int)) as int[];
		else {
			UnityScript.Lang.Array tres =  new UnityScript.Lang.Array() ;
			int i = 0;
			int j;
			for (j = 0; j < list.Length; j+=2) {
				if ((pair[i] == list[j]) && (pair[i + 1] == list[j + 1])) {
					return list;
				}
			}
			UnityScript.Lang.Array tlist =  new UnityScript.Lang.Array(list) ;
			UnityScript.Lang.Array tpair =  new UnityScript.Lang.Array(pair) ;
			UnityScript.Lang.Array joined = tlist.Concat(tpair);
			results = joined.ToBuiltin(typeof(int)) as int[];
		}
		return results;
	}
	
	/// <summary>
	/// Checks only the first nodeCount entries of nodeList, so nodeCount must be updated before
	/// this is called for a newly added node.
	/// </summary>
	public virtual bool memoryNodeUsed (int ind ) {
		for (int i = 0; i<nodeCount; i++ ) if(ind==nodeList[i]) return true;
		return false;
	}
}
