/*
 * Builds a floating diagram of factory definitions. Start gives each displayed definition from
 * GlobalData.FactoryDefs a textured cube, plus spheres for the resource it consumes and the one it
 * produces, and registers them by name in floaters and factoryResourceConnections. Each Update
 * lines those objects up in two rows near GlobalData.planetPosition, turns them to the camera,
 * rebuilds the mesh ml with one quad per resource-to-factory link, and draws it. A second path
 * queues links with addLine and addArc, and drawSegments turns the queue into named LineRenderer
 * and arrow objects. buildList also feeds the build-button labels and the inventory.
 */
using UnityEngine;
using System.Timers;
using System.Collections.Generic;

/// <summary>
/// Singly linked node holding a position and the next node; the field first refers to it, and
/// clearLineMesh resets that field.
/// </summary>
class Point{
	public Vector3 p;
	public Point next;
}

public class FactoryWeb : MonoBehaviour {

	public GUISkin mySkin;

	GameMaster __gGameMaster;


	// start with stuf just for the new factory window
	private Dictionary<string,System.Object>  objNewFactoryDef;
	private string strSelectionState = string.Empty;
	private string strNewFactoryDefID = string.Empty;
	private string strNewFactoryCallbackKey = string.Empty;
	private string keyBuildCost = "Build Cost";
	private string keyName = "Name";
	private string keyProduces = "Produces"; 
	private bool newFactoryIsADelivery = false;
	private int nDeliveryType;
	private int nRetryCount;
	
	//these 2 are the tap it planet parts
	public GameObject[] planetArray;
	public GameObject actualPlanet;
	public GameObject starShip;
	
	public GameObject[] PlanetFactories;
	private List<FactoryData> missionFactories;
	
	public bool bShowFactoryPanel = true;
	public bool bShowReport = false;
	public string strReportHolder = string.Empty;
	
	private string whatPlanetID = string.Empty;
	private string whatMissionID = string.Empty;
	
	private MissionData currentMissionData;	
	public Vector2 scrollPositionDebug = Vector2.zero;
	public Vector2 scrollPositionFact = Vector2.zero;
	
	private int inTransit = -1;
	
	private Transform myCamera; 
	
	private GameObject MainCamera;

	private string selectedFactoryDefID = string.Empty;
	

	
	public GameObject gameMasterPrefab;
	
	private string strGameInstanceUpdateCallbackKey = string.Empty;
	
	private List<string> buildableFactories = new List<string>();
	private List<string> unbuildableFactories = new List<string>();
	private List<string> runningFactories = new List<string>();
	private List<string> retryingFactories = new List<string>();
	private List<string> idleFactories = new List<string>();
	private List<string> toFromEarthFactories = new List<string>();
	
	private bool autoSort = true;
	
	private int intLastConstraintCount;
	
	private int buildingRetry;
	
	private List<string> sortedFactoryIDs;
	
	private Texture2D[] iconLib;
	private Texture2D missingIcon;
	
	/// <summary>
	/// Display-flagged definitions keyed 0, 1, 2 and so on, in the order Start met them, with every
	/// field turned into a string; calculateBuildOptions and buildOne scan it.
	/// </summary>
	private Dictionary<int,Dictionary<string,string>> buildList = new Dictionary<int,Dictionary<string,string>>();
	
	public Texture2D BlackBackground;
	
	private int inventoryID = 0;
	/// <summary>
	/// Filled by buildOne and keyed by inventoryID; each value is the same dictionary object held
	/// in buildList.
	/// </summary>
	private Dictionary<int,Dictionary<string,string>> inventory = new Dictionary<int,Dictionary<string,string>>();
	
	public GUIStyle panelStyle;
	public GUIStyle panelStyle2;
	public GUIStyle panelStyle3;
	public GUIStyle panelStyle4;
	public GUIStyle panelStyle5;
	
	/// <summary>
	/// Cubes are keyed by factory_def_id and spheres by factory_def_id + "_resource_" + resource;
	/// Update places them in this dictionary's enumeration order.
	/// </summary>
	Dictionary<string,GameObject> floaters = new Dictionary<string, GameObject>();
	
	Dictionary<string,int> iconNameLookup = new Dictionary<string, int>();
	
	List<string> buildButtons = new List<string>();

	float updateTime;
	int picCount = 0;

	string strNewMissionCallbackKey = string.Empty;
	
	void Start () {

		MainCamera = GameObject.Find("Main Camera");
		myCamera = Camera.main.transform;

		// ml holds the link quads, tinted red, and ms is tinted green; Draw renders both meshes.
		ml = new Mesh();
		lmat = new Material( BlackLineShader );
		lmat.color = new Color(1,0,0,1);
		ms = new Mesh();
		smat = new Material( BlackLineShader );
		smat.color = new Color(0,1,0,1);

		// Every Texture2D under a Resources folder named icons is indexed by its asset name, and
		// Dictionary.Add throws if a name repeats. A texture named Special replaces the blank
		// 10x10 fallback.
		Object[] txs  = Resources.LoadAll("icons",typeof(Texture2D));
		iconNameLookup = new Dictionary<string,int>();
		missingIcon = new Texture2D(10,10);
		iconLib = new Texture2D[txs.Length];
		for(int x=0;x<txs.Length;x++){
			iconLib[x] = (Texture2D)txs[x];
			iconNameLookup.Add(txs[x].name,x);
			if(txs[x].name == "Special"){
				missingIcon = (Texture2D)txs[x];
			}
		}
		
		//this stuff is for the build Items
		int indexer = 0;
		buildList = new Dictionary<int,Dictionary<string,string>>();

		picCount = 0;
		// Only definitions whose display field is the string "1" get objects, a connection record
		// and a buildList entry, so indexer counts just those and the keys stay contiguous.
		foreach (KeyValuePair<string, object> dc in GlobalData.FactoryDefs) {
			
			string[] strConnections = {string.Empty,string.Empty};
			Dictionary<string,System.Object> dicDefDetails = (Dictionary<string,System.Object>)dc.Value;
			if ((string)dicDefDetails["display"] == "1") {
				Dictionary<string,string> tempDic = new Dictionary<string,string>();
				foreach(KeyValuePair<string,System.Object> dd in dicDefDetails){
					string valueText= string.Empty + dd.Value;
					tempDic.Add(dd.Key,valueText);
				}
						
				// The cube takes factory_def_id as its name, so Update can find it again with
				// GameObject.Find.
				GameObject floater = makeBlock((string)dicDefDetails["factory_def_id"]);
				floater.renderer.material.mainTexture = findIcon((string)dicDefDetails["icon"]);
				floater.transform.LookAt(myCamera.position);
				picCount++;
				floaters.Add((string)dicDefDetails["factory_def_id"],floater);
				goLookup.Add ("factory_"+(string)dicDefDetails["factory_def_id"],floater);

				// An empty consumes or production_type leaves its slot in strConnections empty,
				// which Update reads as no link on that side; resource spheres use icons with an
				// R_ prefix.
				if((string)dicDefDetails["consumes"] != string.Empty){
					GameObject floater2 = makeSphere((string)dicDefDetails["factory_def_id"] +"_resource_"+ (string)dicDefDetails["consumes"]);
					floater2.renderer.material.mainTexture = findIcon("R_" + (string)dicDefDetails["consumes"]);
					floater2.transform.LookAt(myCamera.position);
					floaters.Add((string)dicDefDetails["factory_def_id"] +"_resource_"+ (string)dicDefDetails["consumes"],floater2);
					strConnections[0] = (string)dicDefDetails["factory_def_id"] +"_resource_"+ (string)dicDefDetails["consumes"];
				}
				if((string)dicDefDetails["production_type"] != string.Empty){
					GameObject floater2 = makeSphere((string)dicDefDetails["factory_def_id"]+"_resource_" + (string)dicDefDetails["production_type"]);
					floater2.renderer.material.mainTexture = findIcon("R_" + (string)dicDefDetails["production_type"]);
					floater2.transform.LookAt(myCamera.position);
					floaters.Add((string)dicDefDetails["factory_def_id"]  +"_resource_"+ (string)dicDefDetails["production_type"],floater2);
					strConnections[1] = (string)dicDefDetails["factory_def_id"]  +"_resource_"+ (string)dicDefDetails["production_type"];
				}
				
				factoryResourceConnections.Add((string)dicDefDetails["factory_def_id"],strConnections);
				
				buildList.Add (indexer,tempDic);
				indexer++;
			}
		}

	}


	void Update () {

		// Read again each frame, so the billboards face whichever camera is currently main.
		myCamera = Camera.main.transform;
		
		//make those reports always face us!
		int indFloater = 0;
		float firstFloaterLocAdjust = -10;
		// Floaters are spaced 3 apart along x starting at -10, so index 0 sits at x=-10 and index
		// 4 at x=2. Any key containing resource goes 3 below the planet's y and the others 3 above
		// it, both 10 past its z.
		foreach (KeyValuePair<string,GameObject> kvp in floaters) {
			GameObject floatItem = kvp.Value;
			floatItem.transform.LookAt(myCamera.position);
			if(kvp.Key.Contains ("resource")){
				floatItem.transform.position = new Vector3(firstFloaterLocAdjust + indFloater*3, GlobalData.planetPosition.y-3, GlobalData.planetPosition.z+10);
			}else
			{
				floatItem.transform.position = new Vector3(firstFloaterLocAdjust + indFloater*3, GlobalData.planetPosition.y+3, GlobalData.planetPosition.z+10);
			}
			indFloater ++;
		}
	

		// The link mesh is rebuilt from scratch each frame because the floaters are repositioned
		// every Update.
		clearLineMesh();
		// Each factory gets one quad from its consumed resource to the machine and one from the
		// machine to its produced resource, appended with tmp false.
		foreach(KeyValuePair<string,string[]>kvp in factoryResourceConnections){
			string fkey = kvp.Key;
			string first = kvp.Value[0];
			string second = kvp.Value[1];
			
			GameObject findMachine = GameObject.Find (fkey);
			if(findMachine != null){
				findMachine.name = fkey;
				if(first != string.Empty){
					GameObject findResource = GameObject.Find(first);
					findResource.name = first;
					if(findResource != null){
						AddLine(ml,MakeQuad(findResource.transform.position,findMachine.transform.position,lineSize),false);
					}
				}
				if(second != string.Empty){
					GameObject findResource = GameObject.Find(second);
					findResource.name = second;
					if(findResource != null){
						AddLine(ml,MakeQuad(findMachine.transform.position,findResource.transform.position,lineSize),false);
					}
				}
			}
		}
		
		// Graphics.DrawMesh renders only for the current frame, so it has to run after every
		// rebuild.
		Draw();

	}




	
	Mesh ml;
	Material lmat;
	Mesh ms;
	Material smat;
	
	void clearLineMesh(){
		ml.Clear();
		ms.Clear();
		first = null;
	}
	
	GameObject makeSphere(string name){
		return makeBlockAll(name, "sphere");
	}
	GameObject makeBlock(string name){
		return makeBlockAll(name, "cube");
	}
	/// <summary>
	/// Any type other than cube or sphere falls back to a cube, and the name set here is what
	/// GameObject.Find matches in Update.
	/// </summary>
	GameObject makeBlockAll(string name, string type){
		GameObject block;
		switch(type){
			case "cube":
				block = GameObject.CreatePrimitive(PrimitiveType.Cube);
			break;
			case "sphere":
				block = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			break;
			default:
				block = GameObject.CreatePrimitive(PrimitiveType.Cube);
			break;
		}
		
		
		block.name = name;
		return block;			
	}

	void OnGUI(){
		GUI.skin = mySkin;
	}

	/// <summary>
	/// An unknown name is logged and answered with missingIcon, which is the Special texture if one
	/// was loaded and otherwise the blank one.
	/// </summary>
	Texture2D findIcon(string name){
		if(iconNameLookup.ContainsKey(name)){
			return iconLib[iconNameLookup[name]];
		}
		Debug.Log ("ICON NOT FOUND FOR:"+name);
		return missingIcon;
	}

	public Shader BlackLineShader;
    public GameObject arrow;
	public GameObject arrowPath;
	void Draw () 
    {
		Transform c = Camera.main.transform;
		Graphics.DrawMesh(ml, transform.localToWorldMatrix, lmat, 31);// doaing this cuz we don't want these in the game space
		Graphics.DrawMesh(ms, transform.localToWorldMatrix, smat, 31);
		
	}

	private Vector3 s;
	/// <summary>
	/// The cross of s and e is normal to the plane through both points and the origin, and crossing
	/// it with e - s gives a direction across the segment inside that plane. Corners sit w/2 to
	/// each side of both ends, so lineSize 5.5 puts them 2.75 away, and they are returned in the
	/// main camera's local space. The order start+, start-, end+, end- is what AddLine's triangles
	/// rely on. If s and e are parallel, the cross is zero and the quad collapses.
	/// </summary>
	Vector3[] MakeQuad(Vector3 s,Vector3 e,float w){
		Transform aCam = Camera.main.transform;
		w = w/2;
		Vector3[] q = new Vector3[4];
		
		Vector3 cpn = Vector3.Cross(s,e);
		Vector3 wv = Vector3.Cross(cpn, e-s);
		wv.Normalize();
		
		
		q[0] = aCam.InverseTransformPoint(s + wv*w);
		q[1] = aCam.InverseTransformPoint(s + wv*-w);
		q[2] = aCam.InverseTransformPoint(e + wv*w);
		q[3] = aCam.InverseTransformPoint(e + wv*-w);
		return q;

	}
	Point first;
	/// <summary>
	/// Appends a quad, or, when tmp is true and the mesh is not empty, overwrites the last quad in
	/// place. With 8 existing vertices the new indices are 8 to 11 and the triangles are 8,9,10 and
	/// 9,11,10.
	/// </summary>
	void AddLine(Mesh m, Vector3[] quad,bool tmp){
		
		int vCount = m.vertices.Length;
		
		Vector3[] vs = m.vertices;
		if(!tmp || vCount == 0){
			vs = resizeVertices(vs,4);
		}else{
			vCount -= 4; 
		}
		vs[vCount+0] = quad[0];
		vs[vCount+1] = quad[1];
		vs[vCount+2] = quad[2];
		vs[vCount+3] = quad[3];
			
		int tCount = m.triangles.Length;
		int[] ts = m.triangles;
		if(!tmp || tCount == 0){
			ts = resizeTraingles(ts,6);
		}else{
			tCount -= 6;
		}
		ts[tCount+0] = vCount+0;
		ts[tCount+1] = vCount+1;
		ts[tCount+2] = vCount+2;
		ts[tCount+3] = vCount+1;
		ts[tCount+4] = vCount+3;
		ts[tCount+5] = vCount+2;
		
		//no UVs because the materials suck
		
		m.vertices = vs;
		m.triangles = ts;
		
		m.RecalculateBounds();
		
		
	}
	
	/// <summary>
	/// Returns an array ns entries longer, with the old entries copied to the front and a zeroed
	/// tail that AddLine then fills.
	/// </summary>
	Vector3[] resizeVertices(Vector3[] ovs,int ns){
		Vector3[] nvs = new Vector3[ovs.Length+ns];
		for(int i=0;i<ovs.Length;i++){
			nvs[i] = ovs[i];
		}
		return nvs;
	}
	
	int[] resizeTraingles(int[] ovs,int ns){
		int[] nvs = new int[ovs.Length+ns];
		for(int i=0;i<ovs.Length;i++){
			nvs[i] = ovs[i];
		}
		return nvs;
	}
	
	/// <summary>
	/// Each queued link is a list of [from Transform, to Transform, width float, Color], and
	/// drawSegments casts the items by that position.
	/// </summary>
	List<GameObject> _arDrawnObjects = new List<GameObject>();
	List<List<System.Object>> _arLinestoDraw = new List<List<System.Object>>();
	List<List<System.Object>> _arArcstoDraw = new List<List<System.Object>>();
	
	/// <summary>
	/// Destroys the objects for every queued link by the line_, arc_ and arrow_ names that
	/// createLine and createArc gave them, then empties both queues.
	/// </summary>
	void clearLines(){
		int ln = _arLinestoDraw.Count;
		if(ln > 0){
			for(int i=0;i<ln;i++){
				List<System.Object> oo = _arLinestoDraw[i];
				string ext = "line_"+((Transform)oo[0]).name+"_"+((Transform)oo[1]).name;
				Object.Destroy (GameObject.Find (ext));
				ext = "arrow_"+((Transform)oo[0]).name+"_"+((Transform)oo[1]).name;
				Object.Destroy (GameObject.Find (ext));

			}
		}
		
		ln = _arArcstoDraw.Count;
		if(ln > 0){
			for(int i=0;i<ln;i++){
				List<System.Object> oo = _arArcstoDraw[i];
				string ext = "arc_"+((Transform)oo[0]).name+"_"+((Transform)oo[1]).name;
				Object.Destroy (GameObject.Find (ext));
				ext = "arrow_"+((Transform)oo[0]).name+"_"+((Transform)oo[1]).name;
				Object.Destroy (GameObject.Find (ext));
			}
		}
		_arLinestoDraw = new List<List<System.Object>>();
		_arArcstoDraw = new List<List<System.Object>>();
	}
	
	/// <summary>
	/// Index 2 must be a float and index 3 a Color, because drawSegments unboxes them as exactly
	/// those types.
	/// </summary>
	void addLine(Transform fromMachine, Transform toMachine, float lineSize, Color lineColor){
		List<System.Object> myLine = new List<System.Object>();
		myLine.Add(fromMachine);
		myLine.Add(toMachine);
		myLine.Add(lineSize);
		myLine.Add(lineColor);
		_arLinestoDraw.Add(myLine);
	}
	
	void addArc(Transform fromMachine, Transform toMachine, float lineSize, Color lineColor){
		List<System.Object> myLine = new List<System.Object>();
		myLine.Add(fromMachine);
		myLine.Add(toMachine);
		myLine.Add(lineSize);
		myLine.Add(lineColor);
		_arArcstoDraw.Add(myLine);
	}
	
	
	int numArcSteps = 16;// each one of these is just 3 points out, so higher number means better curves, but more GPU cost
	float loopRadius = 4;//bigger loop means more opportunity for segmentation..
	
	/// <summary>
	/// Every queued arc is built or refreshed first, then every queued line.
	/// </summary>
	void drawSegments(){
		
		int ln = _arArcstoDraw.Count;
		for(int i=0;i<ln;i++){
			List<System.Object> oo = _arArcstoDraw[i];
			Color lineColor = (Color)oo[3];
			createArc((Transform)oo[0],(Transform)oo[1],(float)oo[2],lineColor);
		}
		
		ln = _arLinestoDraw.Count;
		for(int i=0;i<ln;i++){
			List<System.Object> oo = _arLinestoDraw[i];
			
			Color lineColor = (Color)oo[3];
			createLine((Transform)oo[0],(Transform)oo[1],(float)oo[2],lineColor);
		}	
	}
	
	/// <summary>
	/// Finds the object named line_start_end, or creates it under this transform with an arrow
	/// prefab instance placed 90% of the way along. When the object is reused, only its color and
	/// width change, so it keeps the vertex count chosen at creation: 2, or numArcSteps for a
	/// self-link.
	/// </summary>
	void createLine(Transform start, Transform end, float lineSize, Color c){
	
		string rn = "line_"+start.name+"_"+end.name;
		GameObject me = GameObject.Find(rn);
		
		LineRenderer lr;
		GameObject arrowPathIcon;
		if(!me){
			me = new GameObject(rn);
			me.transform.parent = transform;
			me.transform.rotation = transform.rotation;
			lr = me.AddComponent<LineRenderer>();
			lr.material = new Material( BlackLineShader );
			lr.material.color = c;
			lr.castShadows = false;
			lr.useWorldSpace = true;
			lr.SetWidth(lineSize, lineSize); //thickness of line
			
			if(start == end){
				lr.SetVertexCount(numArcSteps);//MORE CURVY
			}else{
				lr.SetVertexCount(2); //two corners on the line
			}
		
			arrowPathIcon = (GameObject)Instantiate(arrow,Vector3.Lerp(start.position,end.position,.9f),Quaternion.identity);
			arrowPathIcon.transform.name = "arrow_"+start.name+"_"+end.name;
			arrowPathIcon.transform.localScale = new Vector3(1,1,1);
			arrowPathIcon.renderer.material.color = c;
		}else{
		
			lr = me.GetComponent("LineRenderer") as LineRenderer;
			lr.material.color = c;
			lr.SetWidth(lineSize, lineSize);
			
			arrowPathIcon = GameObject.Find("arrow_"+start.name+"_"+end.name).gameObject;
			arrowPathIcon.renderer.material.color = c;
		}
		
		// Both ends are shifted 0.5 in x and y, and the arrow moves to the shifted end, facing
		// end.position.
		if(start != end){
			Vector3 l = start.position;
			l.y += .5f;
			l.x += .5f;
			lr.SetPosition (0, l);
		
			l = end.position;
			l.y += .5f;
			l.x += .5f;
			lr.SetPosition (1, l);
		
			arrowPathIcon.transform.position = l;
		
			arrowPathIcon.transform.LookAt(end.position);
		}else{
			// A self-link draws a vertical circle of radius loopRadius that starts and ends at
			// y+0.5, since the angle runs from 0 to 2π over numArcSteps-1 steps. With radius 4 the
			// top of the circle is 8.5 above the object. The arrow keeps its creation position.
			for(int x=0;x<numArcSteps;x++){
				float angle = (2.0F * Mathf.PI * x) / (numArcSteps-1); //*2*PI is because it circles around, otherwise it'd be significantly smaller
				Vector3 p = start.position;
				p.y += .5f + loopRadius - (Mathf.Cos(angle) * loopRadius);
				p.x += Mathf.Sin(angle) * loopRadius; 
				lr.SetPosition (x, p);
			}
		}
		// _arDrawnObjects gains the object on every call, including reuse, so it can hold the same
		// object more than once.
		_canvasIndex++;
		_arDrawnObjects.Add(me);
	}
	
	
	
	void createArc(Transform start, Transform end, float lineSize, Color c){
		string rn = "arc_"+start.name+"_"+end.name;
		GameObject me = GameObject.Find(rn);
		LineRenderer lr;
		GameObject arrowPathIcon;
		if(!me){
			me = new GameObject(rn);
			me.transform.parent = transform;
			me.transform.rotation = transform.rotation;
			lr = me.AddComponent<LineRenderer>();
			lr.material = new Material( BlackLineShader );
			lr.material.color = c;
			lr.castShadows = false;
			lr.useWorldSpace = true;
			lr.SetWidth(lineSize, lineSize); //thickness of line
			lr.SetVertexCount(numArcSteps);
			
			Debug.Log ("arrow is "+arrow.ToString());
			arrowPathIcon = (GameObject)Instantiate(arrow,Vector3.Lerp(start.position,end.position,.9f),Quaternion.identity);
			arrowPathIcon.transform.name = "arrow_"+start.name+"_"+end.name;
			arrowPathIcon.transform.localScale = new Vector3(1,1,1);
			arrowPathIcon.renderer.material.color = c;
		}else{
			
			lr = me.GetComponent("LineRenderer") as LineRenderer;
			lr.material.color = c;
			lr.SetWidth(lineSize, lineSize);
			
			arrowPathIcon = GameObject.Find("arrow_"+start.name+"_"+end.name).gameObject;
			arrowPathIcon.renderer.material.color = c;
		}
		// Arc height is a quarter of the distance, capped at 5: points 12 apart give 3, and points
		// 40 apart give 5.
		float arcAmount = Mathf.Min (5,Vector3.Distance(start.position, end.position)/4);//the higher this number, the nicer the graph lines/height
		Vector3 newPosition = new Vector3(0,0,0);
		if(start != end){
			// Point i lies at fraction i/numArcSteps along the chord and is raised by
			// sin(fraction·π)·arcAmount, so the curve peaks midway. With 16 steps the last point
			// sits at 15/16, short of end, and the arrow is placed there.
			for(int i = 0; i < numArcSteps; i++)
			{
				newPosition = Vector3.Lerp (start.position,end.position,(0.0F + i)/(numArcSteps));
				newPosition.y += Mathf.Sin((0.0F + i)/(numArcSteps)*3.14f)*arcAmount;//y is never traveled via the lerp, so this sets the curvyness of the line
				lr.SetPosition(i,newPosition);
			}
		
			arrowPathIcon.transform.position = newPosition;
			arrowPathIcon.transform.LookAt(end.position);
		}else
		{
			for(int x=0;x<numArcSteps;x++){
				float angle = (2.0F * Mathf.PI * x) / (numArcSteps-1); //*2*PI is because it circles around, otherwise it'd be significantly smaller
				newPosition = start.position;
				newPosition.y += .5f + loopRadius - (Mathf.Cos(angle) * loopRadius);
				newPosition.x += Mathf.Sin(angle) * loopRadius; 
				lr.SetPosition (x, newPosition);
			}
		}
		_canvasIndex++;
		_arDrawnObjects.Add(me);
	}

	private float lineSize = 5.5f;
	private float speed = 5;
	
	int _canvasIndex;
	Dictionary<string,GameObject> goLookup = new Dictionary<string, GameObject>();
	
	/// <summary>
	/// Keeps only definitions for which CanBuildFactory answers ok for whatMissionID. The
	/// requirements {X, 3, 2} give the label Name@(3) X, (2) Robots, and all-empty requirements
	/// give Name@.
	/// </summary>
	void calculateBuildOptions(){

		buildButtons = new List<string>();
		foreach(KeyValuePair<int,Dictionary<string,string>> gd in buildList){
			string buildStatus = GlobalData.CanBuildFactory(gd.Value["factory_def_id"],whatMissionID);
			if(buildStatus == "ok"){
				string[] required = GlobalData.getFactoryBuildReq(gd.Value["factory_def_id"],whatMissionID);		
				string strCanBuild = string.Empty;
				if(required[0] != string.Empty){
					strCanBuild = "("+required[1]+") "+ required[0];
				}
				if(required[2] != string.Empty){
					if(strCanBuild == string.Empty){
						strCanBuild = "("+required[2]+") Robots";
					}else
					{
						strCanBuild = strCanBuild+", ("+required[2]+") Robots";
					}
				}
				string thebutton = gd.Value[keyName]+"@"+strCanBuild;
				buildButtons.Add(thebutton);
			}
		}
	}
	
	/// <summary>
	/// Stores every buildList entry whose Name equals aStr under the current inventoryID. The id
	/// advances once per call even if nothing matched, and the buttons are then recomputed.
	/// </summary>
	void buildOne(string aStr){
		///inventory is an immedate build, so outpost or something won't be there if it's not die...
		foreach(KeyValuePair<int,Dictionary<string,string>> gd in buildList){
			if(gd.Value[keyName] == aStr){
				inventory.Add(inventoryID,gd.Value);
			}
		}		
		inventoryID ++;
		calculateBuildOptions();
	}
	
	/// <summary>
	/// For each factory id, holds the consumed-resource sphere name first and the produced one
	/// second, with an empty string where there is none.
	/// </summary>
	Dictionary<string,string[]> factoryResourceConnections = new Dictionary<string, string[]>();
	
}
