/*
 * Builds a small directed graph of numbered nodes in the scene, checks three constraints against
 * it and animates the result. Start finds or creates one rigidbody per node id. Then getCount and
 * calculateStep fill newLinks with the pairs a constraint requires but the edge list lacks, and
 * fill newReasons with the edge sets that justify them. On each tick, FixedUpdate reads those
 * tables for the selected step and spawns short-lived Pointer and Pather markers along graph
 * edges, fixed paths and missing links. OnGUI drives the camera and switches steps; on CONNECT it
 * appends the missing pairs to the edge list and recomputes everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



[System.Serializable]
public class Manager : MonoBehaviour{
	public  Transform node;
	public Transform pointer;
	public Transform pather;
	public Transform arrow;
	public Transform arrowPath;


	private int nodeCount; //number of nodes in our graph
	/// <summary>
	/// The Rigidbody for nodeList[i] is stored at nodeObjectList[i], which is how getBody maps an
	/// id to a body.
	/// </summary>
	private int[] nodeList; // node designations
	private Rigidbody[] nodeObjectList; //reference pointer to rigidbody
	/// <summary>
	/// Flat list of directed edges: entries 2k and 2k+1 are the source and destination ids of edge
	/// k. CONNECT replaces it with a longer array.
	/// </summary>
	private int[] pointsToGraph;

	private float pitchTime;
	private float pitchfrequency = 0.05f;
	private float forceVector;	
	
	public Texture[ ] colors;
	/// <summary>
	/// Orbit angle of the camera in radians, starting at π/2, which places the camera at (25, 23.5,
	/// 0) in OnGUI.
	/// </summary>
	private float viewang= 1.5707964f;
	[System.NonSerialized]
	public static Transform currentSelection;

	/// <summary>
	/// Both are keyed by step index. newLinks holds that step's missing pairs as an int[], and
	/// newReasons holds a Hashtable mapping each linkHiliteList key to the int[] pairs behind it.
	/// </summary>
	private Hashtable newLinks;
	private Hashtable newReasons;
	public Transform[ ] ConstraintObjs;
	
	private int stepNum;
	private int maxSteps;
	[System.NonSerialized]
	public static Manager _instance;	
	private bool helpMode;
	private float helpScroll;
	public Transform[ ] particles;
	public Texture[ ] signList;
	private float heartbeat;
	
	/// <summary>
	/// Constraint i is defined by contType[i] and the pair contmembers[2i], contmembers[2i+1],
	/// which give its kind, its node A and its node B.
	/// </summary>
	private string[ ] contType; 
	private int[ ] contmembers;
	/// <summary>
	/// These are the keys stored in each newReasons entry; findPairHilite tests them in this order,
	/// so the first list containing an edge decides how its marker looks.
	/// </summary>
	private string[ ] linkHiliteList = new string[4] {"vstep1", "vstep2", "wstep1", "wstep2"};
	/// <summary>
	/// Missing-link count per step, counted in array entries rather than pairs, so OnGUI halves it
	/// for display.
	/// </summary>
	private int[ ] errNum = new int[3];
	public Transform[ ] paths;
	
	private Vector3 cameraFocus;
	public GUISkin mySkin;
	private int pointstep;
	
	private int numAdditions;
	private int remaining;
	
	private bool showAllPoints = true;
	
	public void  Start (){
		_instance = this;
		nodeList = new int[12] {190, 204, 205, 206, 194, 198, 189, 181, 182, 183, 185, 195 };
		pointsToGraph = new int[30] {190, 204, 190, 205, 190, 206, 194, 181, 194, 182, 198, 181, 198, 182,189, 181,189, 182,189,183, 
									181, 182, 182, 183, 195, 182, 195, 183, 183, 181};
		contType = new string[3] {"beta", "delta", "gamma"}; //what type of constraint are we finding
		contmembers = new int[8] {198, 185, 195, 194, 190, 189, 198, 185};
		maxSteps = 3;

		nodeCount = nodeList.Length;
		nodeObjectList = new Rigidbody[nodeCount];
		List<Vector3> locationList = new List<Vector3>();
		for ( int i = 0; i < nodeList.Length; i++){
			// Existing scene objects named "Node" plus the id are reused; only absent ones are
			// instantiated from the node prefab.
			var  nodeObject = GameObject.Find("Node"+nodeList[i]);	
			//if we don't have this pre-created we need to create it now
			if (nodeObject == null){
				nodeObject = ( Instantiate(node, findEmpty(locationList), Quaternion.identity) as Transform).gameObject;
				nodeObject.name = "Node"+nodeList[i];
	    	}		
			locationList.Add(nodeObject.transform.position);
			nodeObjectList[i] = nodeObject.rigidbody; //save our Rigidbody reference pointer		
		}
		// The camera focus and the initial selection come from the scene object named Plane;
		// FixedUpdate also draws any edge touching currentSelection.
		currentSelection = GameObject.Find("Plane").transform;
		cameraFocus = currentSelection.position;
		newLinks = new Hashtable();
		newReasons = new Hashtable();
		camera.transform.LookAt(cameraFocus);


		// getCount evaluates every step and then resets all node textures, so calculateStep(0)
		// must run afterwards to recolor nodes for the selected step.
		getCount();
		calculateStep(0);
	}//end start
	
	private Vector3 findEmpty( List<Vector3> locList){
		// Returns the zero vector whatever locList holds, so every created node starts at the
		// origin.
		return new Vector3();
	}

	/// <summary>
	/// Returns the linkHiliteList key of the first reason list for the current step that contains
	/// the directed pair (srcID, destID). It returns "nan" when no list does or the step has no
	/// reasons yet. Direction matters: (181,182) does not match a stored (182,181).
	/// </summary>
	private string findPairHilite( int srcID, int destID){
		if (newReasons.ContainsKey(stepNum)){
			var stepReasons = newReasons[stepNum] as Hashtable;
			for (int i = 0; i < linkHiliteList.Length; i++){					
				var hilitePairs = stepReasons[linkHiliteList[i]] as int[];
				if (hilitePairs != null)
					for (int j = 0; j < hilitePairs.Length; j+=2)
						if (hilitePairs[j] == srcID && hilitePairs[j+1] == destID){//found
							return linkHiliteList[i];
						}
			}
		}
		return "nan";
	}
	
	
	public void  FixedUpdate (){		
		bool bUpdatePosition = false;
		var newScale = 0.2f;
		
		// A tick runs once pitchfrequency seconds have passed. The first tick after each
		// half-second heartbeat sets pointstep to 0 and draws nothing. The next tick (pointstep 1)
		// spawns large arrows at scale 1, and later ticks spawn smaller pointer or pather markers
		// at scale 0.2.
		if (Time.time > pitchTime){		
			if (Time.time > heartbeat){
				heartbeat = Time.time+0.5f;
				pointstep = -1;	
				bUpdatePosition = false;
			}				
			pointstep++;
			pitchTime = Time.time+pitchfrequency;
			if (pointstep > 0){
				bUpdatePosition = true;
				if (pointstep < 2)
					newScale = 1;
			}		
		}


		
		// Walks the edge list two entries at a time. Both ends get a force toward the world
		// origin, scaled by their position and forceVector, once for every edge they appear in.
		for ( int i = 0; i < pointsToGraph.Length; i+=2){					
	        var src = getBody(pointsToGraph[i]);
			var dest = getBody(pointsToGraph[i+1]);

			var pairHilite = findPairHilite(pointsToGraph[i], pointsToGraph[i+1]);

	        src.AddForce(-src.transform.position*forceVector);
	        dest.AddForce(-dest.transform.position*forceVector);	
			if (bUpdatePosition){
				// An edge gets a marker when it is in the current step's reasons, when the graph
				// is shown, or when either end is the current selection.
				if (pairHilite != "nan" || showAllPoints || src.transform == currentSelection || dest.transform == currentSelection){		
					Transform marker;
					if (pointstep > 1)
						marker = (Instantiate(pointer , src.position,Quaternion.identity)as Transform);
					else
						marker = (Instantiate(arrow , src.position,Quaternion.identity)as Transform);

					Vector3 scale = marker.localScale;
					scale.x = newScale;
					scale.y = newScale;
					marker.localScale = scale;
								
					// Reason edges get their own texture, and vstep2 and wstep2 markers are
					// shifted half a unit (up and sideways) so they do not overlap other markers
					// on the same edge. All other edges use colors[4] at 60% of the tick's scale.
					switch (pairHilite){
						case "vstep1":
							marker.renderer.material.mainTexture = colors[0];
							break;
						case "vstep2":
							marker.renderer.material.mainTexture = colors[1];
							marker.position += new Vector3(0, 0.5f, 0);	
							break;
						case "wstep1":
							marker.renderer.material.mainTexture = colors[3];
							break;
						case "wstep2":
							marker.renderer.material.mainTexture = colors[5];
							marker.position += new Vector3(0.5f, 0, 0);	
							break;
						default:
							marker.renderer.material.mainTexture = colors[4];
							scale = marker.localScale;
							scale.x = newScale*0.6f;
							scale.y = newScale*0.6f;
							marker.localScale = scale;		
							break;
					}	
					var myPointer = marker.GetComponent(typeof(Pointer )) as Pointer;
					myPointer.Init(src.transform,dest.transform,pointsToGraph[i+1],marker.position);
				}
			}
		}

		Pather path = null;
		// The fixed paths are read as six source/destination pairs, so paths must hold at least 12
		// transforms.
		for (int i = 0; i < 12;i+=2){
			var src = paths[i];
			var dest = paths[i+1];
			if (bUpdatePosition){
				Transform marker;
				if (pointstep > 1)
					marker = (Instantiate(pather , src.position,Quaternion.identity)as Transform);
				else
					marker = (Instantiate(arrowPath , src.position,Quaternion.identity)as Transform);
				
				Vector3 scale = marker.localScale;
				// i/4 is integer division: pairs 0 and 2 map to constraint 0, 4 and 6 to 1, 8
				// and 10 to 2; the pairs of the selected constraint are drawn larger.
				if (Mathf.Ceil(i/4) == stepNum){
					scale.x = 0.3f;
					scale.y = 0.3f;
				}else{
					scale.x = 0.1f;
					scale.y = 0.1f;				
				}
				marker.localScale = scale;
				
				marker.renderer.material.mainTexture = colors[2];
				path = marker.GetComponent(typeof(Pather )) as Pather;
				path.Init(src,dest);
			}
		}
		
		// These are the selected step's missing pairs from the last calculateStep. Their markers
		// start half a unit above the source and travel to the destination as Pather markers.
		var missingLinks = newLinks[stepNum] as int[];
		for (int i = 0; i < missingLinks.Length;i+=2){
			var src = getBody(missingLinks[i]);
			var dest = getBody(missingLinks[i+1]);
			if (bUpdatePosition){
				var start = src.position;
				start.y+=0.5f;
				Transform marker;
				if (pointstep > 1)
					marker = (Instantiate(pather , start ,Quaternion.identity)as Transform);
				else
					marker = (Instantiate(arrowPath , start ,Quaternion.identity)as Transform);

				Vector3 scale = marker.localScale;
				scale.x = newScale;
				scale.y = newScale;
				marker.localScale = scale;				

				path = marker.GetComponent(typeof(Pather )) as Pather;
				path.Init(src.transform,dest.transform);
			}
		}
		
	}//end fixedupdate
	

	
	/// <summary>
	/// Recomputes every step's missing pairs, totals their entries into remaining and stores each
	/// step's count in errNum. After the loop, newLinks and newReasons hold an entry for every
	/// step. Every scene rigidbody with a renderer is then reset to colors[6], undoing the node
	/// colors the loop set. Always returns 0.
	/// </summary>
	private int getCount(){
		remaining = 0;
		for ( int i = 0; i < maxSteps; i++){
			calculateStep(i);	
			if (newLinks[i] != null){
				remaining+=(newLinks[i] as int[]).Length;
				errNum[i] = (newLinks[i] as int[]).Length;
			}		
		}
		
		//set color of all nodes back to standard
		var bodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];	
		for (int i = 0; i < bodies.Length; i++){
			if (bodies[i].renderer)
				bodies[i].renderer.material.mainTexture = colors[6];		
		}
		
		return 0;
	}

	public void OnGUI(){
		GUI.skin = mySkin;
		camera.fieldOfView = GUI.HorizontalSlider(new Rect(225, 5,300,30),camera.fieldOfView,20,70);
		viewang = GUI.HorizontalSlider(new Rect(225, 35,300,30),viewang,0,Mathf.PI*2);
		// The camera rides a circle of radius 25 at height 23.5 around the origin, then turns to
		// the focus point taken in Start.
		camera.transform.position = new Vector3(25*Mathf.Sin(viewang),23.5f,25*Mathf.Cos(viewang));
		camera.transform.LookAt(cameraFocus);
		// remaining counts array entries, so halving it gives the number of missing pairs across
		// all steps.
		GUI.Label(new Rect(Screen.width-130, 5, 120,60) , "Steps: "+numAdditions+ "\nUnlinked: "+(remaining/2));
		if (GUI.Button(new Rect(Screen.width-95, 75, 90, 70), (showAllPoints == false) ? "SHOW\nGRAPH" : "HIDE\nGRAPH"))
			showAllPoints = !showAllPoints;
		
		bool connectShown = false;
		for ( int i = 0; i < maxSteps; i++){
			// A constraint panel is drawn with colors[5] when it has no missing links and
			// colors[7] otherwise.
			GUI.DrawTexture(new Rect(5, 5+i*95, 100, 90), (errNum[i] <= 0) ? colors[5] : colors[7]);			
			if (GUI.Button(new Rect(5, 5+i*95, 100, 90), "CONSTRAINT \n"+contType[i]+"\n"+contmembers[i*2]+"->"+contmembers[1+i*2]+"\nUNLINKED:"+(errNum[i]/2))){
				stepNum = i;				
				particles[3].position = particles[stepNum].position;
				getCount();
				calculateStep(stepNum);
			}
			// CONNECT is offered only on the selected step, and only while that step still has
			// missing links.
			if (i == stepNum)
			if (connectShown == false) 	
			if (errNum[i] > 0) {
				connectShown = true;
				if (GUI.Button(new Rect(105, 25+i*95, 100, 30),"CONNECT")){
					print("Connect");
					numAdditions++;
					string repStr = "";
					var newlist = newLinks[stepNum] as int[];
					// The new edge array holds the old edges first, then the step's missing pairs,
					// so the pair layout is kept; with 15 edges and 2 missing pairs, 30 entries
					// grow to 34.
					var addlist = new int[pointsToGraph.Length+ newlist.Length];
						
					for (int j = 0; j < pointsToGraph.Length;j++){	
						addlist[j] = pointsToGraph[j];
						repStr += addlist[j]+",";
					}
						
					for (int j = 0; j < newlist.Length;j++){
						addlist[j+pointsToGraph.Length] = newlist[j];
						repStr += newlist[j]+",";
					}
					print(pointsToGraph.Length+"->"+addlist.Length);
					pointsToGraph = addlist;
					particles[3].position = particles[stepNum].position;
					// The appended pairs are now in the edge list, so recomputing moves them from
					// missing to present; the new edges can also change which candidates other
					// steps produce.
					getCount();
					calculateStep(stepNum);
				}
			}
		}	
		GUI.DrawTexture(new Rect(Screen.width-220, Screen.height-160, 220,160), signList[stepNum] );
}
	/// <summary>
	/// findLinks and connectLinks read only the second entry of each pair, which is why the start
	/// nodes are wrapped as {0, A}. For beta, B must link to every node two edges past A. For
	/// delta, each node one edge past B must link to each node two edges past A. For gamma, each
	/// node one edge past B must link to each node one edge past A.
	/// </summary>
	private void calculateStep (int tstepNum){

		var constType = contType[tstepNum];
		var constA = contmembers[tstepNum*2];
		var constB = contmembers[1+tstepNum*2];
		
		var useHashTable = new Hashtable();
		int[] candidates = null;
			
		List<int> missingLinks = new List<int>();
		List<int> presentLinks = new List<int>();
			
		useHashTable.Add("vstep1",findLinks(new int[] {0,constA}));

		if (constType == "beta"){
			useHashTable.Add("vstep2",findLinks(useHashTable["vstep1"] as int[]));
			useHashTable.Add("wstep1",new int[0]);
			candidates = connectLinks(new int[] {0,constB}, useHashTable["vstep2"] as int[]);
		
		}else if (constType == "delta"){
			useHashTable.Add("vstep2",findLinks(useHashTable["vstep1"] as int[])); //only generate answers from the source matches
			useHashTable.Add("wstep1",findLinks(new int[] {0,constB}));
			candidates = connectLinks(useHashTable["wstep1"] as int[], useHashTable["vstep2"] as int[]);
			
		}
		else if (constType == "gamma"){
			useHashTable.Add("vstep2",new int[0]);
			useHashTable.Add("wstep1",findLinks(new int[] {0,constB}));
			candidates = connectLinks(useHashTable["wstep1"] as int[], useHashTable["vstep1"] as int[]);
		}
		//split into links already in the graph and links that are not
		for (int i = 0; i < candidates.Length;i+=2){
			var bFound = false;
			for (int j = 0; j < pointsToGraph.Length;j+=2){				
				if (pointsToGraph[j] == candidates[i] && pointsToGraph[j+1] == candidates[i+1]){
					bFound = true;
					break;
				}
			}
			if (bFound){
				presentLinks.Add(candidates[i]);
				presentLinks.Add(candidates[i+1]);
			}else{
				missingLinks.Add(candidates[i]);
				missingLinks.Add(candidates[i+1]);
			}
		}
		// Missing pairs feed the CONNECT button and the travelling markers, while present pairs
		// become the wstep2 reasons that FixedUpdate highlights.
		newLinks[tstepNum] = missingLinks.ToArray();
		useHashTable.Add("wstep2",presentLinks.ToArray());		
		newReasons[tstepNum] = useHashTable;
		
		//color our constraint points
		getBody(constB).renderer.material.mainTexture = colors[3];
		getBody(constA).renderer.material.mainTexture = colors[0];
		if ((useHashTable["vstep1"] as int[]).Length != 0)
			colorTexture(useHashTable["vstep1"] as int[],colors[2]);
		colorTexture(useHashTable["wstep1"] as int[],colors[1]);
		if ((newLinks[tstepNum] as int[]).Length > 0)
			colorTexture(newLinks[tstepNum] as int[],colors[7]);
		if ((useHashTable["wstep2"] as int[]).Length != 0)
			colorTexture(useHashTable["wstep2"] as int[],colors[7]);	
	}

	/// <summary>
	/// Colors only the destination (second entry) of each pair.
	/// </summary>
	private void colorTexture( int[] aList, Texture aColor ){
		for (int i = 0; i < aList.Length; i+=2)
			getBody(aList[i+1]).renderer.material.mainTexture = aColor;
	}
	
	/// <summary>
	/// Pairs the second entry of every pair in lista with the second entry of every pair in listb,
	/// dropping duplicates; gives an empty array when either list is empty.
	/// </summary>
	private int[] connectLinks ( int[] lista, int[] listb) {
		int[] value = new int[0];
		for (int i = 0; i < lista.Length; i+=2){
			for (int j = 0; j < listb.Length; j+=2)
				value = addif(new int[] {lista[i+1],listb[j+1]},value);
		}	
		return value;	
	}
	
	/// <summary>
	/// Collects every edge leaving the destination of each pair in srcLink, without duplicates, and
	/// returns null rather than an empty array when no edge matches.
	/// </summary>
	private int[] findLinks ( int[] srcLink) {
		//traverse our default list to find outgoing links
		int[] value = null;
		for (int i = 0; i < srcLink.Length; i+=2)
			for (int j = 0; j < pointsToGraph.Length; j+=2)
				if (srcLink[i+1] == pointsToGraph[j])
					value = addif(new int[] {srcLink[i+1],pointsToGraph[j+1]},value);
	
		return value;	
			
	}
	
	/// <summary>
	/// Appends a two-entry pair to a flat pair list unless the same ordered pair is already there.
	/// A null list yields a copy of pair, and a duplicate returns the list itself. For example,
	/// addif({5,6}, {1,2}) gives {1,2,5,6}, while addif({1,2}, {1,2,3,4}) returns the input list.
	/// </summary>
	public int[] addif( int[] pair, int[] list) {		
		if (list == null)
			return (int[])pair.Clone();
		for (int j = 0; j < list.Length; j+=2)
			if (pair[0] == list[j])
				if (pair[1] == list[j+1])
					return list; //list already contains input pair
		var extended = new int[list.Length + pair.Length];
		list.CopyTo(extended, 0);
		pair.CopyTo(extended, list.Length);
		
		return extended;
	}//end add if
		
	/// <summary>
	/// Linear search of nodeList that returns null for any id not set up in Start.
	/// </summary>
	public Rigidbody getBody ( int ind ){
		//retrieve the references to rigidbodies we've already precalculated when starting
		for (int i = 0; i < nodeCount; i++){
			if (ind == nodeList[i])
				return nodeObjectList[i];
		}
		return null;
	}

}//end class
