/*
 * Runs one puzzle round in a Unity scene where each robot stands for a node of the Solver's graph,
 * and each row in the left panel stands for one of its constraints. Start loads the level data
 * into Solver and Init builds the landing queue, so robots drop one at a time onto scattered
 * markers. Once every robot rests on the surface, lastBotHasLanded opens the configuring mode,
 * where OnGUI lets the player select and activate constraint rows and merge robots through
 * synergy. When no links remain, a report is shown and the score is saved. The same refresh
 * sequence recurs after every change: clearLines, resetMissingLinkCount, getCount, CalculateStep,
 * makeTimings, makeConnections, computeFutureMoves, arrange and changeGuard. Static helpers reach
 * the scene through _instance, and getBody depends on nodeList and nodeObjectList staying
 * index-aligned.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class RoomInstance : MonoBehaviour
{
	/// <summary>
	/// Set by Init; FixedUpdate only reloads the level for an empty or null nodeList after this is
	/// true, so a scene that has not initialised yet is left alone.
	/// </summary>
	private bool _inited;

	/// <summary>
	/// Caps both the landing queue built in Init and the number of markers sprinkleRes places. For
	/// example, 35 solver nodes still give only 20 queued drops and 20 markers.
	/// </summary>
	private int maxRobotCount = 20;

	/// <summary>
	/// Robot prefabs indexed by the node type that Solver's NodeType returns, so the list needs an
	/// entry for every type the solver can report.
	/// </summary>
	public System.Collections.Generic.List<Transform> node;

	public Transform pointer;

	public Transform pather;

	public Transform arrow;

	public Transform arrowPath;

	private int nodeCount;

	/// <summary>
	/// Parallel to nodeObjectList: entry i here is the node ID of the robot whose Rigidbody sits at
	/// entry i there. Every add or remove must touch both lists, or getBody returns the wrong
	/// robot.
	/// </summary>
	private System.Collections.Generic.List<long> nodeList;

	/// <summary>
	/// Rigidbodies of the robots in the scene, kept in the same order as nodeList.
	/// </summary>
	private System.Collections.Generic.List<Rigidbody> nodeObjectList;

	/// <summary>
	/// Flat list of from/to ID pairs read by findChild and synergyUpdate; Init resets it to empty.
	/// </summary>
	private long[] pointsToGraph;

	private float pitchTime;

	private float pitchfrequency = 0.05f;

	private float forceVector;

	public Texture[] colors;

	[NonSerialized]
	public static float listBottom;

	/// <summary>
	/// Camera yaw in radians (a quarter turn at start). Init jitters it by up to ±0.2 and Update
	/// uses it to turn a mouse drag into a world-space pan.
	/// </summary>
	private float viewang = 1.5707964f;

	/// <summary>
	/// ID of the robot chosen in command view, or -1 for none; makeConnections draws the
	/// selection's own arcs only while this is above -1.
	/// </summary>
	[NonSerialized]
	public static long currentSelectionID = -1L;

	[NonSerialized]
	public static Transform currentSelection;

	/// <summary>
	/// Layer mask handed to the downward raycast in flewAway.
	/// </summary>
	[NonSerialized]
	private static int terrainLayer = 256;

	[NonSerialized]
	public static long selectedID = -1L;

	/// <summary>
	/// Level id read from the factory's game_instance property; the LINKS button shows it as its
	/// tooltip while Shift is held.
	/// </summary>
	[NonSerialized]
	public static string currLevelId = string.Empty;

	private System.Collections.Hashtable newLinks;

	private System.Collections.Generic.Dictionary<string, long[]> newReasons;

	/// <summary>
	/// Index of the constraint row now selected; CalculateStep, makeTimings, arrange and the V/W
	/// indicators all work from it.
	/// </summary>
	private int stepNum;

	/// <summary>
	/// Number of constraints as last counted by getCount or lastBotHasLanded; it sets the length of
	/// errNum, newNodeNum and futureMoves.
	/// </summary>
	private int maxSteps;

	/// <summary>
	/// Activation count the player is measured against in getPlayerMetrics. It starts as the
	/// constraint count once landing ends and is raised to 1.2 times the new count when an
	/// activation adds constraints.
	/// </summary>
	private int userClickGoal;

	/// <summary>
	/// Count of constraint activations the player has made; it feeds computeEfficency and the INPUT
	/// display.
	/// </summary>
	private int userClicks;

	/// <summary>
	/// Subtracted from the PointsTo length before halving for the LINKS counter and the saved edge
	/// count; Start and lastBotHasLanded set it to zero.
	/// </summary>
	private int startingLinkCount;

	/// <summary>
	/// Height above a marker at which an auto-dropped robot starts. It is also divided by
	/// calibratedDist to scale panning speed, and since both are 18.3 by default that ratio is 1.
	/// </summary>
	[NonSerialized]
	public static float actualdDist = 18.3f;

	[NonSerialized]
	public static RoomInstance _instance;

	private bool helpMode;

	private float helpScroll;

	public Texture[] signList;

	public Texture[] constList;

	private float heartbeat;

	private string[] contType;

	private long[] contmembers;

	/// <summary>
	/// Reason keys makeConnections draws for the selected step, in this order; each key has its own
	/// colour and stepTiming delay.
	/// </summary>
	private string[] linkHiliteList = new string[4]
	{
		"vstep1",
		"vstep2",
		"wstep1",
		"wstep2"
	};

	/// <summary>
	/// Maps a solver constraint type to the label shown on its row. OnGUI indexes it directly, so
	/// ConstType must return one of the five keys added in Start.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, string> ConstraintNames = new System.Collections.Generic.Dictionary<string, string>();

	/// <summary>
	/// Per-step length of the flat array from GetNewLinks, filled by getCount. Since the array
	/// holds from/to pairs, a row's link count is errNum[j] / 2.
	/// </summary>
	private int[] errNum;

	/// <summary>
	/// Per-step count added to errNum when a row's workload is shown, tested and coloured.
	/// </summary>
	private int[] newNodeNum;

	private Vector3 cameraFocus;

	public GUISkin mySkin;

	public Shader BlackLineShader;

	private int pointstep;

	/// <summary>
	/// Mouse position at the last pan update; it equals nullPoint when no drag is in progress.
	/// </summary>
	private Vector2 panViewPoint = new Vector2(-1000f, 0f);

	/// <summary>
	/// Mouse position where the current press began; a release within 10 pixels of it counts as a
	/// click rather than a drag.
	/// </summary>
	private Vector2 panStartPoint = new Vector2(-1000f, 0f);

	/// <summary>
	/// Off-screen sentinel that marks "no press recorded" for the two pan points above.
	/// </summary>
	private Vector2 nullPoint = new Vector2(-1000f, 0f);

	private bool showAllPoints = true;

	private float clickTime;

	private bool buttonDown;

	private int numAdditions;

	private int remaining;

	private float rotationRate;

	/// <summary>
	/// Row workload at or above which a row shows "Synergize!" in place of Activate. The activate
	/// button also needs errNum below this.
	/// </summary>
	private int newArcLimit = 80;

	/// <summary>
	/// Holds the previous GUI pass's total because calcMovePoints is reset at the start of each
	/// OnGUI call; activation reports this stored value.
	/// </summary>
	private int lastCalcMovePoints;

	private int calcMovePoints;

	/// <summary>
	/// Drives Update and OnGUI: 0 landing, 1 configuring, 2 task complete. lastBotHasLanded sets 1
	/// and each completion path sets 2.
	/// </summary>
	public int gameMode = -1;

	private string statusMessage = "Right click on terrain to select a landing location for your robotic team.";

	private GUIStyle blankStyle;

	private int nextBotType;

	private int[] botTypeCount = new int[3];

	public Transform[] resources;

	/// <summary>
	/// Landing markers still unclaimed. Auto drops take them in order through iAutoClickOffset, and
	/// findNear and killRes remove them.
	/// </summary>
	private System.Collections.Generic.List<Transform> resList = new System.Collections.Generic.List<Transform>();

	private UnityScript.Lang.Array resOccupied = new UnityScript.Lang.Array();

	private bool landingComplete;

	private Rigidbody lastBotToLand;

	private float zoomRate;

	private float zoomStop = 50f;

	public Texture[] sliderZone;

	/// <summary>
	/// One entry per robot still to be dropped (1 for a hot node, 0 otherwise). findRelated removes
	/// the head entry on each drop, and an empty queue ends dropping.
	/// </summary>
	public UnityScript.Lang.Array botOnDeck = new UnityScript.Lang.Array();

	public int slidingOff;

	private float initialZoom;

	/// <summary>
	/// Time of the latest drop, driving the sliding sign in OnGUI; 0 means no slide is running.
	/// </summary>
	private float deploying;

	public Texture FinalMessage;

	public FactoryData currFactory;

	/// <summary>
	/// Used on two scales: computeEfficency leaves a fraction such as 1.04, while addEfficiency
	/// treats it as a percentage clamped to 100.
	/// </summary>
	public float factoryEfficiency;

	public float stage1Efficiency = 1f;

	public float stage2Efficiency;

	public int initialRemaining;

	public bool allRobotsLanded;

	public bool bLastRobotFalling;

	/// <summary>
	/// For each row, how many links its workload would change by if the selected row were activated
	/// now; computed by computeFutureMoves.
	/// </summary>
	private int[] futureMoves;

	private GUIStyle futureMoveBiggerStyle;

	private GUIStyle futureMoveSmallerStyle;

	private float startTime;

	private int finalElapsedTimeInt;

	/// <summary>
	/// Seconds between auto drops, set in Init from the robot count.
	/// </summary>
	private float autoClickFreq = 2f;

	private float nextAutoDropTime;

	/// <summary>
	/// Index of the next marker in resList for an auto drop. After the queue empties, Update keeps
	/// raising it once per frame until it passes nBotCount.
	/// </summary>
	private int iAutoClickOffset;

	private int nBotCount;

	private bool AutoFall = true;

	private bool bSolvedAtStart;

	private Transform targetTransform;

	/// <summary>
	/// Time the current step's arcs began growing, or -1 when no reveal is running. FixedUpdate
	/// clears it after 10 seconds.
	/// </summary>
	private float constRevealTime = -1f;

	/// <summary>
	/// Delay in seconds before each reveal group starts drawing, one slot per group. makeTimings
	/// sets it by constraint type, and arrange then overwrites it with its own running times.
	/// </summary>
	private float[] stepTiming = new float[5]
	{
		0f,
		1.5f,
		3f,
		4.5f,
		6f
	};

	public bool SynergyMode;

	/// <summary>
	/// Node IDs chosen to be merged; the first entry decides SynergyNodeType.
	/// </summary>
	public System.Collections.Generic.List<long> SynergyList = new System.Collections.Generic.List<long>();

	/// <summary>
	/// Similarity percentage per node ID, measured against the selected robot and filled from
	/// findSimilarNodes.
	/// </summary>
	public System.Collections.Generic.Dictionary<long, int> sampleSynergies = new System.Collections.Generic.Dictionary<long, int>();

	public Transform currentSelectedSynergy;

	/// <summary>
	/// Robots that a layout pass has already put into the grid.
	/// </summary>
	private System.Collections.Generic.List<long> usedNodes = new System.Collections.Generic.List<long>();

	/// <summary>
	/// Layout grid for arrange and ArrangeForSynergy. The key is CoordToInt(x, y) and the value is
	/// a node ID, or -1 for a cell that was emptied.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, long> grid = new System.Collections.Generic.Dictionary<int, long>();

	/// <summary>
	/// Robots not yet placed by the current layout pass; they end up in the overflow block.
	/// </summary>
	public System.Collections.Generic.List<long> openNodes;

	public string factoryName;

	private bool arrangeOn;

	private bool ArrowConnectionsOn = true;

	public Transform V_indicator;

	public Transform W_indicator;

	private GameObject V_indicatorObject;

	private GameObject W_indicatorObject;

	private bool isTutorial;

	private bool roomIsClosing;

	private Color dimcolor = new Color(0.5f, 0.5f, 0.5f, 1f);

	private bool isRandomLevel;

	private string HiddenLevelxmlString = string.Empty;

	private int HiddenLeveledgeCount;

	public bool isPanningView;

	/// <summary>
	/// Start time of the floating score text, or -1 when none is showing.
	/// </summary>
	public float pointGainedTime = -1f;

	public string pointGainedString = string.Empty;

	public bool showAllConstraints;

	private System.Collections.Generic.Dictionary<string, long[]> SynLinks = new System.Collections.Generic.Dictionary<string, long[]>();

	private Vector3 viewOffset = new Vector3(0f, 0f, 0f);

	private float finalTallyTime = -1f;

	private int finalTallyPhase;

	private int tallySynergy;

	private int tallyBotsAdded;

	private int repeatActivation;

	/// <summary>
	/// Half the change in PointsTo length caused by synergy, summed over merges; a merge that
	/// removes links makes it negative.
	/// </summary>
	private int synergyMinus;

	private int unstableMinus;

	/// <summary>
	/// Sum of the positive futureMoves values at each activation; it is added to the final score.
	/// </summary>
	private int linkBonus;

	private int computedEfficiency = 100;

	/// <summary>
	/// Static, so it survives Application.LoadLevel. When set, Start restores the solver backup
	/// taken on the previous entry instead of taking a new one.
	/// </summary>
	[NonSerialized]
	private static bool reloadGame;

	/// <summary>
	/// Similarity threshold in percent, set by the synergy slider; robots at or above it count as
	/// similar.
	/// </summary>
	private int similarity = 100;

	private int similarCount;

	private Texture[] CommandButton;

	private bool scrollingToSelection;

	/// <summary>
	/// Added to the point under the screen centre to pick where markers, new robots and layouts are
	/// centred.
	/// </summary>
	private Vector3 standardviewOffset = new Vector3(4f, 0f, -4f);

	/// <summary>
	/// Queue of node IDs that should be in the scene but are not. findRelated spawns its head
	/// before asking the solver, and changeGuard moves urgent IDs to the front.
	/// </summary>
	private System.Collections.Generic.List<long> robotsNotPresent = new System.Collections.Generic.List<long>();

	private float calibratedDist = 18.3f;

	private float nextOrganize;

	/// <summary>
	/// Starts at -2 so the first FixedUpdate always sees a change from any rollID, including -1.
	/// </summary>
	private long lastRollID = -2L;

	private float rollNodeIDTime;

	/// <summary>
	/// Seconds between frame-rate samples that Update uses to raise or lower the quality level.
	/// </summary>
	private float FPSupdateInterval = 0.5f;

	private float FPSaccum;

	private int FPSframes;

	private float FPStimeleft;

	private float FPSfps = 20f;

	private Vector2 constraintScrollPos = new Vector2(0f, 0f);

	public UnityScript.Lang.Array _arDrawnObjects = new UnityScript.Lang.Array();

	public UnityScript.Lang.Array _arLinestoDraw = new UnityScript.Lang.Array();

	/// <summary>
	/// Arcs queued for drawing, each an array of [from, to, width, colour, timing]; makeConnections
	/// rebuilds it and drawSegments reads it.
	/// </summary>
	public UnityScript.Lang.Array _arArcstoDraw = new UnityScript.Lang.Array();

	public int _canvasIndex;

	/// <summary>
	/// Vertices per arc between two robots; a self-loop uses three times as many.
	/// </summary>
	private int numArcSteps = 5;

	private float loopRadius = 4f;

	/// <summary>
	/// Arc objects keyed "arc_&lt;from&gt;_&lt;to&gt;", reused from one draw to the next so that
	/// only their shape is updated.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, GameObject> drawCanvas = new System.Collections.Generic.Dictionary<string, GameObject>();

	/// <summary>
	/// Arrow heads keyed "arrow_&lt;from&gt;_&lt;to&gt;", shared by createArc and createLine.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, GameObject> arrowCanvas = new System.Collections.Generic.Dictionary<string, GameObject>();

	public Color[] colorList;

	private System.Collections.Generic.List<Transform> lastRollDraw = new System.Collections.Generic.List<Transform>();

	private int lastConnectStepNum = -1;

	/// <summary>
	/// Offset added to every grid cell's world position in the two layout methods.
	/// </summary>
	private Vector2 tweakViewPosition = new Vector2(-6f, -5f);

	/// <summary>
	/// Linear search: removes the first matching ID and returns false, or appends the ID and
	/// returns true when it was absent.
	/// </summary>
	public virtual bool ToggleSynergy(long id)
	{
		for (int i = 0; i < SynergyList.Count; i++)
		{
			if (SynergyList[i] == id)
			{
				SynergyList.Remove(id);
				return false;
			}
		}
		SynergyList.Add(id);
		return true;
	}

	public virtual bool IsInSynergy(long id)
	{
		for (int i = 0; i < SynergyList.Count; i++)
		{
			if (SynergyList[i] == id)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Creates the colours, GUI styles and constraint labels, then loads the level into Solver
	/// before Init runs. Without finished database data, Solver.Load supplies local data; otherwise
	/// the selected factory's properties go to Solver.SetData.
	/// </summary>
	public virtual void Start()
	{
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("RoomInstance.Start: GameMaster.isTutorial=", GameMaster.isTutorial), " GameMaster.tutorialStep ="), GameMaster.tutorialStep));
		robotsNotPresent = new System.Collections.Generic.List<long>();
		colorList = new Color[8];
		colorList[0] = new Color(1f, 0.91f, 0f);
		colorList[1] = new Color(1f, 0.34f, 0f);
		colorList[2] = new Color(0.6f, 0f, 0.8f);
		colorList[3] = new Color(0f, 0.297f, 1f);
		colorList[4] = new Color(0f, 0f, 0f);
		colorList[5] = new Color(0.373f, 0.992f, 0.502f);
		colorList[6] = new Color(0.798f, 0.787f, 0.822f);
		colorList[7] = new Color(1f, 0f, 0f);
		GlobalData.CurrentScreen = "surface";
		blankStyle = new GUIStyle();
		blankStyle.fontSize = 16;
		blankStyle.normal.textColor = new Color(1f, 1f, 1f);
		blankStyle.wordWrap = true;
		blankStyle.alignment = TextAnchor.UpperLeft;
		futureMoveBiggerStyle = new GUIStyle();
		futureMoveBiggerStyle.fontSize = 14;
		futureMoveBiggerStyle.normal.textColor = new Color(1f, 1f, 1f);
		futureMoveBiggerStyle.wordWrap = true;
		futureMoveBiggerStyle.alignment = TextAnchor.UpperLeft;
		futureMoveSmallerStyle = new GUIStyle();
		futureMoveSmallerStyle.fontSize = 14;
		futureMoveSmallerStyle.normal.textColor = new Color(1f, 1f, 1f);
		futureMoveSmallerStyle.wordWrap = true;
		futureMoveSmallerStyle.alignment = TextAnchor.UpperLeft;
		ConstraintNames.Add("alpha0", "Comlink");
		ConstraintNames.Add("alpha", "Comlink");
		ConstraintNames.Add("beta", "Linkage");
		ConstraintNames.Add("gamma", "Crosslink");
		ConstraintNames.Add("delta", "Conduit");
		showAllConstraints = GlobalData.showAllConstraints;
		// Set before the solver is built or loaded, because static helpers and Solver.Load reach
		// this object through it.
		_instance = this;
		new Solver();
		if (!GlobalData.databaseInitReadDone)
		{
			Debug.Log("RoomInstance.Start - Databaseinit is NOT done. Use local data");
			factoryName = "Task: Crosslinking".ToUpper();
			Solver.Load(this);
		}
		else
		{
			arrangeOn = GlobalData.getPlayerAutoSort();
			ArrowConnectionsOn = GlobalData.getPlayerDrawLinePreference();
			currFactory = GlobalData.PlayerFactories[GlobalData.nSelectedFactory];
			if (GlobalData.WhyVisitPlanet == "upgrade")
			{
				factoryName = RuntimeServices.op_Addition("Upgrading: ", currFactory.myName).ToUpper();
			}
			else
			{
				factoryName = RuntimeServices.op_Addition("Configuring: ", currFactory.myName).ToUpper();
			}
			// Non-string property values are coerced so currLevelId always receives a string.
			object prop = currFactory.getProp("game_instance");
			if (!(prop is string))
			{
				prop = RuntimeServices.Coerce(prop, typeof(string));
			}
			currLevelId = (string)prop;
			string ga_data = currFactory.getProp("game_instance_data") as string;
			string ga_dictionary = currFactory.getProp("game_dictionary") as string;
			string ga_points_to_graph = currFactory.getProp("points_to_graph") as string;
			Debug.Log(RuntimeServices.op_Addition("[RoomInstance] ga_data:", ga_data));
			Debug.Log(RuntimeServices.op_Addition("[RoomInstance] ga_dictionary:", ga_dictionary));
			Debug.Log(RuntimeServices.op_Addition("[RoomInstance] ga_points_to_graph:", ga_points_to_graph));
			Solver.SetData(this, ga_data, ga_dictionary, ga_points_to_graph);
			if (currFactory.myName.IndexOf("Tutorial") != 0)
			{
				isRandomLevel = false;
			}
			// A restart or retry sets reloadGame, so the solver is rolled back to the backup taken
			// on first entry; otherwise a fresh backup is made for a later restart.
			if (reloadGame)
			{
				Solver._instance.newGameInstance.restoreData();
			}
			else
			{
				Solver._instance.newGameInstance.backupData();
			}
		}
		// Cleared so that the next ordinary entry takes a new backup.
		reloadGame = false;
		startingLinkCount = 0;
		initialZoom = Time.time;
		CommandButton = new Texture[2];
		CommandButton[0] = Resources.Load("ShowCommands") as Texture;
		CommandButton[1] = Resources.Load("HideCommands") as Texture;
		Init();
		FPStimeleft = FPSupdateInterval;
	}

	/// <summary>
	/// Returns 0 when no robot is picked for synergy, otherwise the type of the first one picked.
	/// </summary>
	public static int SynergyNodeType()
	{
		return (_instance.SynergyList.Count <= 0) ? 0 : Solver._instance.newGameInstance.NodeType(_instance.SynergyList[0]);
	}

	/// <summary>
	/// Resets the per-round arrays and counters, then parks the V/W indicator copies out of view at
	/// z -200 and queues one drop per node up to maxRobotCount. After that it jitters the camera,
	/// places the markers, computes the first futures and starts the first drop.
	/// </summary>
	public virtual void Init()
	{
		Debug.Log("----INIT");
		_inited = true;
		nodeList = new System.Collections.Generic.List<long>();
		pointsToGraph = new long[0];
		contType = new string[0];
		contmembers = new long[0];
		errNum = new int[0];
		newNodeNum = new int[0];
		maxSteps = 0;
		userClickGoal = 0;
		userClicks = 0;
		stepNum = 0;
		nodeCount = nodeList.Count;
		nodeObjectList = new System.Collections.Generic.List<Rigidbody>();
		if (V_indicator != null)
		{
			V_indicatorObject = ((Transform)UnityEngine.Object.Instantiate(V_indicator, new Vector3(0f, 0f, -200f), Quaternion.identity)).gameObject;
		}
		if (W_indicator != null)
		{
			W_indicatorObject = ((Transform)UnityEngine.Object.Instantiate(W_indicator, new Vector3(0f, 0f, -200f), Quaternion.identity)).gameObject;
		}
		botOnDeck = new UnityScript.Lang.Array();
		// Queue length is min(maxRobotCount, node count). Example: 12 nodes give 12 entries and 30
		// nodes give 20, each entry 1 for a hot node and 0 otherwise.
		for (int j = 0; j < Mathf.Min(maxRobotCount, Solver._instance.newGameInstance.NodeList.Count); j++)
		{
			botOnDeck.Add((!Solver._instance.newGameInstance.isHotNode(Solver._instance.newGameInstance.NodeList[j].getID())) ? 0 : 1);
		}
		nBotCount = Solver._instance.newGameInstance.NodeList.Count;
		newLinks = new System.Collections.Hashtable();
		newReasons = new System.Collections.Generic.Dictionary<string, long[]>();
		getCount();
		// Camera yaw is rebuilt from viewang in degrees, then the camera is moved up to 30 units
		// sideways so each landing view differs.
		Vector3 eulerAngles = camera.transform.rotation.eulerAngles;
		viewang += UnityEngine.Random.Range(-0.2f, 0.2f);
		eulerAngles.y = viewang * Mathf.Rad2Deg;
		Quaternion cameraRotation = camera.transform.rotation;
		cameraRotation.eulerAngles = eulerAngles;
		camera.transform.rotation = cameraRotation;
		camera.transform.Translate(UnityEngine.Random.Range(-30f, 30f), 0f, UnityEngine.Random.Range(-30f, 30f));
		sprinkleRes();
		computeFutureMoves();
		// The drop interval is 5 seconds spread over all robots, clamped to [0.15, 2]. Example: 10
		// robots give 0.5 s, 2 robots give 2.5 clamped to 2, and 50 give 0.1 raised to 0.15.
		if (AutoFall)
		{
			if (nBotCount > 0)
			{
				float dropInterval = 5f / (float)nBotCount;
				if (dropInterval > 2f)
				{
					dropInterval = 2f;
				}
				if (dropInterval < 0.15f)
				{
					dropInterval = 0.15f;
				}
				autoClickFreq = dropInterval;
			}
			nextAutoDropTime = Time.time + autoClickFreq;
			// The first marker is used at once and the index moves on to 1, so Update's timed
			// drops continue from the second marker.
			Transform landingMarker = resList[iAutoClickOffset++];
			Vector3 position = landingMarker.position;
			position.y += actualdDist;
			makeBotAuto(landingMarker, position);
		}
		else
		{
			makeBot(new Vector3(0f, 0f, 0f), -1L);
		}
		// Scenes whose name contains "Roid" get weaker gravity and a faster start speed for
		// falling robots.
		if (Application.loadedLevelName.IndexOf("Roid") >= 0)
		{
			Physics.gravity = new Vector3(0f, -1f, 0f);
			BotController.dropVelocity = new Vector3(0f, -20f, 0f);
		}
		else
		{
			Physics.gravity = new Vector3(0f, -6f, 0f);
			BotController.dropVelocity = new Vector3(0f, -3f, 0f);
		}
		startTime = Time.time;
		SendMessage("SetHidden", "Data");
		// Without a factory, tutorial mode comes from the solver. With one, any factory name
		// containing TUTORIAL in any case turns it on.
		if (RuntimeServices.EqualityOperator(currFactory, null))
		{
			if (Solver.isTutorial)
			{
				isTutorial = true;
				GameMaster.isTutorial = true;
				print(":TUTORIAL TESTING:");
			}
		}
		else if (currFactory.myName.ToUpper().IndexOf("TUTORIAL") > -1)
		{
			isTutorial = true;
			GameMaster.isTutorial = true;
			print(":TUTORIAL:");
		}
		System.Collections.Generic.Dictionary<string, object> eventData = new System.Collections.Generic.Dictionary<string, object>();
		eventData["w_time"] = GlobalData.WorldTime;
		eventData["type"] = "scr";
		if (isTutorial)
		{
			eventData["name"] = "landingtutorial";
		}
		else
		{
			eventData["name"] = "landing";
		}
		// When addEvent reports true, the tutorial is switched on at step 0 whatever the checks
		// above decided.
		if (GlobalData.addEvent("FT", eventData, true, string.Empty))
		{
			GameMaster.isTutorial = true;
			GameMaster.tutorialStep = 0;
		}
		print(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Current Step :", stepNum), " = "), (stepNum < errNum.Length) ? errNum[stepNum] : 0), " Node:"), Solver._instance.newGameInstance.NodeList.Count), "  Point:"), Solver._instance.newGameInstance.PointsToGraph.Count), "  Con:"), Solver._instance.newGameInstance.ConstraintList.Count));
		GameMaster.playSoundBackground("ambienceLanding");
	}

	/// <summary>
	/// Spawns one robot per ID at a random open spot. Each robot falls onto a fresh energy marker
	/// placed 1 unit above the ground, starting 15 units above it.
	/// </summary>
	private void generateNewBots(long[] botIDs)
	{
		Transform energyRes = findRes("R_Energy");
		pointGainedString = RuntimeServices.op_Addition(pointGainedString, RuntimeServices.op_Addition(RuntimeServices.op_Addition("\n", botIDs.Length), " New Bots"));
		for (int i = 0; i < botIDs.Length; i++)
		{
			// Integer Random.Range excludes its upper bound, so x falls in -20..19 and z in
			// -30..29. The ray starts at height 200 and points straight down.
			Vector3 rayStart = new Vector3(UnityEngine.Random.Range(-20, 20), 200f, UnityEngine.Random.Range(-30, 30));
			RaycastHit hitInfo = default(RaycastHit);
			Physics.Raycast(rayStart, Vector3.down, out hitInfo, 1000f);
			// Retries up to 11 more times until the ray lands on the object named "Plane"; if none
			// succeeds, the last hit is used.
			for (int j = 0; hitInfo.transform.name != "Plane" && j < 11; j++)
			{
				rayStart = new Vector3(UnityEngine.Random.Range(-20, 20), 200f, UnityEngine.Random.Range(-30, 30));
				Physics.Raycast(rayStart, Vector3.down, out hitInfo, 1000f);
			}
			GameObject energyMarker = (GameObject)UnityEngine.Object.Instantiate(energyRes.gameObject, hitInfo.point + new Vector3(0f, 1f, 0f), Quaternion.identity);
			GameObject newBot = makeBot(hitInfo.point + new Vector3(0f, 15f, 0f), botIDs[i]);
			((BotController)newBot.GetComponent(typeof(BotController))).autoFall(energyMarker.transform, hitInfo.point + new Vector3(0f, 15f, 0f));
		}
	}

	/// <summary>
	/// Runs the per-physics-step camera work and redraws the link arcs. It first reloads the scene,
	/// with reloadGame set, when Init has run but nodeList is null or empty, so Start rolls back to
	/// the saved backup.
	/// </summary>
	public virtual void FixedUpdate()
	{
		RaycastHit hitInfo = default(RaycastHit);
		Rigidbody body = null;
		if (_inited && RuntimeServices.EqualityOperator(nodeList, null) && !Application.isLoadingLevel)
		{
			reloadGame = true;
			Application.LoadLevel(Application.loadedLevelName);
		}
		else
		{
			if (_inited && nodeList.Count == 0 && !Application.isLoadingLevel)
			{
				reloadGame = true;
				Application.LoadLevel(Application.loadedLevelName);
			}
			// Ray from the screen centre; its hit distance says how far the camera is from the
			// ground.
			Physics.Raycast(Camera.main.ScreenPointToRay(new UnityEngine.Vector2((float)(Screen.width / 2), (float)(Screen.height / 2))), out hitInfo, 1000f);
			// During the opening zoom the camera moves in while the centre hit is beyond zoomStop;
			// once it is within, initialZoom is set to -99 and the automatic zoom stops for good.
			if (initialZoom > -1f)
			{
				if (hitInfo.distance > zoomStop)
				{
					// Zoom speed grows with distance. Example: a hit at 60 units gives -0.15 * 60
					// / 20 = -0.45; a negative rate moves the camera forward.
					zoomRate = -0.15f * hitInfo.distance / 20f;
				}
				else
				{
					initialZoom = -99f;
				}
			}
			// A dead zone of 0.05 ignores leftover motion. Zooming out is only allowed while the
			// hit is nearer than 120 and zooming in only while it is farther than 10.
			if (Mathf.Abs(zoomRate) > 0.05f && ((hitInfo.distance < 120f && zoomRate > 0f) || (hitInfo.distance > 10f && zoomRate < 0f)))
			{
				camera.transform.Translate(Vector3.back * zoomRate);
			}
			// Orbits the camera around the ground point under the screen centre, then rereads the
			// yaw so that panning follows the new heading.
			if (Mathf.Abs(rotationRate) > 0.01f)
			{
				Physics.Raycast(Camera.main.ScreenPointToRay(new UnityEngine.Vector2((float)(Screen.width / 2), (float)(Screen.height / 2))), out hitInfo, 1000f);
				camera.transform.RotateAround(hitInfo.point, Vector3.up, rotationRate * Time.deltaTime * Mathf.Rad2Deg);
				viewang = camera.transform.eulerAngles.y / Mathf.Rad2Deg;
			}
			// When the hovered robot changes, old arcs are removed and the hover-arc timer
			// restarts. A hover ID with no robot in the scene is reset to -1.
			if (lastRollID != GUICursor.rollID)
			{
				clearLines();
				rollNodeIDTime = Time.time;
				if (GUICursor.rollID > -1)
				{
					body = getBody(GUICursor.rollID);
					if (body == null)
					{
						GUICursor.rollID = -1;
					}
				}
			}
			lastRollID = GUICursor.rollID;
			// A reveal older than 10 seconds is closed, so makeConnections draws it fully grown
			// from then on.
			if (Time.time > constRevealTime + 10f)
			{
				constRevealTime = -1f;
			}
			if (Time.time > rollNodeIDTime + 1f)
			{
				rollNodeIDTime = -1f;
			}
			// makeConnections rebuilds the queue and draws it itself; drawSegments then runs once
			// more over the same queue.
			makeConnections();
			drawSegments();
		}
	}

	/// <summary>
	/// Stores the target marker before creating the robot, so makeBot tells the new robot to
	/// auto-fall onto it.
	/// </summary>
	private void makeBotAuto(Transform t, Vector3 landPt)
	{
		targetTransform = t;
		makeBot(landPt, -1L);
	}

	/// <summary>
	/// Places a robot with a given ID beside the point under the screen centre, at ground height.
	/// If the centre ray hits nothing, standardviewOffset alone is used.
	/// </summary>
	public static void makeNewBot(int tID)
	{
		RaycastHit hitInfo = default(RaycastHit);
		Vector3 landPt = _instance.standardviewOffset;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(new UnityEngine.Vector2((float)(Screen.width / 2), (float)(Screen.height / 2))), out hitInfo, 1000f))
		{
			landPt = hitInfo.point + _instance.standardviewOffset;
			landPt.y = 0f;
		}
		_instance.makeBot(landPt, Convert.ToInt64(tID));
	}

	/// <summary>
	/// Creates a robot for a node and registers it in both parallel lists. An ID of -1 lets
	/// findRelated choose the node and use up one queue entry; any other ID is used as given.
	/// </summary>
	private GameObject makeBot(Vector3 landPt, long tID)
	{
		GameObject bot = null;
		long botID;
		if (tID == -1)
		{
			botID = findRelated();
		}
		else
		{
			botID = tID;
		}
		// The node type selects the prefab from node, so the type must be a valid index into that
		// list.
		nextBotType = Solver._instance.newGameInstance.NodeType(botID);
		bot = ((Transform)UnityEngine.Object.Instantiate(node[nextBotType], landPt, Quaternion.identity)).gameObject;
		// Hot nodes are named "Hot: <id>" and others "Node:<id>". Arc keys and findNear's
		// GameObject.Find depend on these names.
		bot.name = (Solver._instance.newGameInstance.isHotNode(botID) ? RuntimeServices.op_Addition("Hot: ", botID) : RuntimeServices.op_Addition("Node:", botID));
		((BotController)bot.GetComponent(typeof(BotController))).ID = (int)botID;
		((BotController)bot.GetComponent(typeof(BotController))).NodeText = Solver._instance.newGameInstance.FindNode(botID).ToString();
		((BotController)bot.GetComponent(typeof(BotController))).botType = nextBotType;
		((BotController)bot.GetComponent(typeof(BotController))).Init();
		if (AutoFall && targetTransform != null)
		{
			((BotController)bot.GetComponent(typeof(BotController))).autoFall(targetTransform, landPt);
		}
		// Both lists are appended together to keep them index-aligned for getBody.
		nodeList.Add(botID);
		nodeObjectList.Add(bot.rigidbody);
		nodeCount = nodeList.Count;
		// addPointsto may flag the landing as full; robots created after that are marked as last.
		addPointsto(botID);
		if (landingComplete)
		{
			((BotController)bot.GetComponent(typeof(BotController))).lastBot = true;
		}
		return bot;
	}

	/// <summary>
	/// Ends the landing phase and opens configuring. It clears markers, sets the timer, sizes the
	/// per-step arrays, selects the first constraint that still needs links and, when none does,
	/// completes the task at once.
	/// </summary>
	public virtual void lastBotHasLanded()
	{
		// killRes only takes markers out of resList, so this loop runs until the list is empty.
		while (resList.Count > 0)
		{
			killRes(resList[0]);
		}
		BroadcastMessage("Fade", SendMessageOptions.DontRequireReceiver);
		gameMode = 1;
		startTime = Time.time;
		Solver._instance.newGameInstance.resetConstraintStatus();
		maxSteps = Solver._instance.newGameInstance.TotalConstraints();
		Debug.Log(RuntimeServices.op_Addition("[LASTBOTLANDED] TotalConstraints =", maxSteps));
		userClickGoal = maxSteps;
		errNum = new int[maxSteps];
		newNodeNum = new int[maxSteps];
		print(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Current Step :", stepNum), " = "), (stepNum < errNum.Length) ? errNum[stepNum] : 0), " Node:"), Solver._instance.newGameInstance.NodeList.Count), "  Point:"), Solver._instance.newGameInstance.PointsToGraph.Count), "  Con:"), Solver._instance.newGameInstance.ConstraintList.Count));
		// With no constraints, the counting and step search are skipped and remaining keeps the
		// value of the last getCount.
		if (maxSteps > 0)
		{
			resetMissingLinkCount();
			getCount();
			stepNum = 0;
			// Moves to the first step whose GetNewLinks is non-empty. Example: lengths 0, 0 and 4
			// stop at step 2.
			while (stepNum < Solver._instance.newGameInstance.TotalConstraints() && Solver._instance.newGameInstance.GetNewLinks(stepNum).Length <= 0)
			{
				stepNum++;
			}
			Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("LASTBOTHASLANDED: stepNum after for loop is=", stepNum), " maxSteps="), maxSteps));
			// No step needs links, so nothing remains to be done.
			if (stepNum >= Solver._instance.newGameInstance.TotalConstraints())
			{
				remaining = 0;
			}
			else
			{
				print(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Current Step :", stepNum), " = "), errNum[stepNum]), " Node:"), Solver._instance.newGameInstance.NodeList.Count), "  Point:"), Solver._instance.newGameInstance.PointsToGraph.Count), "  Con:"), Solver._instance.newGameInstance.ConstraintList.Count));
				clearLines();
				Solver._instance.newGameInstance.CalculateStep(stepNum);
				constRevealTime = Time.time;
				makeTimings();
				print(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Current Step :", stepNum), " = "), errNum[stepNum]), " Node:"), Solver._instance.newGameInstance.NodeList.Count), "  Point:"), Solver._instance.newGameInstance.PointsToGraph.Count), "  Con:"), Solver._instance.newGameInstance.ConstraintList.Count));
				makeConnections();
				// Snapshot of the opening workload, taken after the first step's links are shown.
				initialRemaining = remaining;
				computeFutureMoves();
				arrange();
			}
		}
		startingLinkCount = 0;
		// Solved before any input: the round is marked complete with efficiency pinned at 1 by
		// bSolvedAtStart, then floored at 0.75 here.
		if (remaining == 0)
		{
			bSolvedAtStart = true;
			gameMode = 2;
			print("All constraints satisfied");
			stepNum = 0;
			GameMaster.playSound("detect3");
			finalElapsedTimeInt = Mathf.RoundToInt(Time.time - startTime);
			finalElapsedTimeInt = Mathf.Max(finalElapsedTimeInt, 1);
			if (!RuntimeServices.EqualityOperator(currFactory, null))
			{
				float efficiency = computeEfficency();
				if (efficiency < 0.75f)
				{
					efficiency = 0.75f;
					factoryEfficiency = 0.75f;
				}
				computedEfficiency = (int)Mathf.Floor(100f * efficiency);
			}
		}
		else
		{
			changeGuard();
		}
		SendMessage("SetHidden", "Data");
	}

	/// <summary>
	/// Adjusts quality from measured frame rate, then handles landing drops, click-to-move, drag
	/// panning and detecting when all robots have landed.
	/// </summary>
	public virtual void Update()
	{
		// Sums instantaneous FPS (timeScale / deltaTime) over a 0.5 s window and averages it.
		// Below 5 FPS the quality level drops (not below 1); above 40 it rises (not above 5).
		FPStimeleft -= Time.deltaTime;
		FPSaccum += Time.timeScale / Time.deltaTime;
		FPSframes++;
		if (FPStimeleft <= 0f)
		{
			FPSfps = FPSaccum / (float)FPSframes;
			FPStimeleft = FPSupdateInterval;
			FPSaccum = 0f;
			FPSframes = 0;
			if (FPSfps < 5f && QualitySettings.GetQualityLevel() > 1)
			{
				QualitySettings.DecreaseLevel(false);
				print(RuntimeServices.op_Addition(" ---- Quality Decrease ", QualitySettings.GetQualityLevel()));
			}
			if (FPSfps > 40f && QualitySettings.GetQualityLevel() < 5)
			{
				QualitySettings.IncreaseLevel(false);
				print(RuntimeServices.op_Addition(" ---- Quality Increase ", QualitySettings.GetQualityLevel()));
			}
		}
		// A frame longer than 0.25 s skips the rest of the reveal animation and redraws everything
		// at its final state.
		if (constRevealTime > -1f && Time.deltaTime > 0.25f)
		{
			constRevealTime = -1f;
			makeTimings();
			makeConnections();
		}
		// Input is only handled once the solver has a game instance.
		if (RuntimeServices.EqualityOperator(Solver._instance.newGameInstance, null))
		{
			return;
		}
		if (Input.GetKey("=") || Input.GetKey("+"))
		{
			zoomRate = -0.25f;
		}
		if (Input.GetKey("-"))
		{
			zoomRate = 0.25f;
		}
		if (gameMode == 0)
		{
			// During landing, another robot drops each autoClickFreq seconds while the queue has
			// entries, each onto the next marker.
			if (AutoFall && !(Time.time < nextAutoDropTime) && botOnDeck.length > 0)
			{
				nextAutoDropTime = Time.time + autoClickFreq;
				Transform landingMarker = resList[iAutoClickOffset++];
				Vector3 position = landingMarker.position;
				position.y += actualdDist;
				makeBotAuto(landingMarker, position);
			}
			// After the last drop, this runs once per frame until the counter passes nBotCount,
			// keeping bLastRobotFalling set and restarting the deploying slide.
			if (botOnDeck.length <= 0 && iAutoClickOffset <= nBotCount)
			{
				iAutoClickOffset++;
				bLastRobotFalling = true;
				deploying = Time.time;
			}
		}
		BotController botController = null;
		// A release counts as a robot command only outside the left panel (x ≤ 230) and outside
		// the top button strip (within 105 px of the top edge and x ≤ 820).
		if (currentSelection != null && allRobotsLanded && Input.GetMouseButtonUp(0) && !(Input.mousePosition.x <= 230f) && !((float)Screen.height - Input.mousePosition.y <= 105f && Input.mousePosition.x <= 820f))
		{
			botController = currentSelection.GetComponent(typeof(BotController)) as BotController;
			// Only a click, not a drag, sends the selected robot to a location, using the current
			// sort setting.
			if (Vector2.Distance((Vector2)Input.mousePosition, RoomInstance._instance.panStartPoint) < 10f)
			{
				botController.goToLocation(arrangeOn);
			}
		}
		// Dragging with the left button pans the camera; the same screen regions as above are
		// excluded.
		if (Input.GetMouseButton(0) && !(Input.mousePosition.x <= 230f) && !((float)Screen.height - Input.mousePosition.y <= 105f && Input.mousePosition.x <= 820f))
		{
			UnityEngine.Vector2 mousePoint = (UnityEngine.Vector2)Input.mousePosition;
			if (panViewPoint == nullPoint)
			{
				panViewPoint = mousePoint;
				panStartPoint = mousePoint;
			}
			else
			{
				// The mouse delta is inverted, so the ground follows the pointer, and scaled by
				// actualdDist / calibratedDist.
				mousePoint = (panViewPoint - mousePoint) * actualdDist / calibratedDist;
				Vector3 cameraPosition = camera.transform.position;
				// Rotates the delta by the camera yaw at 0.03 units per pixel. Example: with
				// viewang 0, a 100-pixel drag to the left moves the camera 3 units along +x.
				cameraPosition.x += mousePoint.x * 0.03f * Mathf.Cos(viewang) + mousePoint.y * 0.03f * Mathf.Sin(viewang);
				cameraPosition.z += (0f - mousePoint.x) * 0.03f * Mathf.Sin(viewang) + mousePoint.y * 0.03f * Mathf.Cos(viewang);
				camera.transform.position = cameraPosition;
				panViewPoint = (UnityEngine.Vector2)Input.mousePosition;
			}
		}
		else
		{
			panViewPoint = nullPoint;
			panStartPoint = nullPoint;
		}
		int count = nodeObjectList.Count;
		// Checked only until every robot has landed: all queued robots must be dropped, and every
		// Rigidbody must report onTheSurface.
		if (!allRobotsLanded && count > 0 && botOnDeck.length == 0)
		{
			bool allLanded = true;
			for (int i = 0; i < count; i++)
			{
				BotController droppedBot = nodeObjectList[i].GetComponent(typeof(BotController)) as BotController;
				if (allLanded)
				{
					// Once one robot is still in the air the flag stays false for the rest of the
					// loop.
					allLanded = droppedBot.onTheSurface;
				}
			}
			if (allLanded)
			{
				allRobotsLanded = true;
				lastBotHasLanded();
			}
		}
	}

	/// <summary>
	/// Clears the selection only when the pointer is within 10 pixels of where the press began, so
	/// ending a drag over a robot keeps it selected.
	/// </summary>
	public static void Deselect(Transform bot)
	{
		if (_instance.panStartPoint != _instance.nullPoint)
		{
			UnityEngine.Vector2 mousePoint = (UnityEngine.Vector2)Input.mousePosition;
			if (Vector2.Distance(mousePoint, _instance.panStartPoint) < 10f)
			{
				currentSelection = null;
				_instance.clearRobotNumbers();
			}
		}
	}

	/// <summary>
	/// Returns a new array with the value appended; the input array is not changed.
	/// </summary>
	private long[] pushInt(long[] inList, long newInt)
	{
		UnityScript.Lang.Array items = new UnityScript.Lang.Array((System.Collections.IEnumerable)inList);
		items.Add(newInt);
		return items.ToBuiltin(typeof(long)) as long[];
	}

	private Rigidbody[] pushRigid(Rigidbody[] inList, Rigidbody newRigid)
	{
		UnityScript.Lang.Array items = new UnityScript.Lang.Array((System.Collections.IEnumerable)inList);
		items.Add(newRigid);
		return items.ToBuiltin(typeof(Rigidbody)) as Rigidbody[];
	}

	private int getBotInfo(long nodeID)
	{
		return UnityEngine.Random.Range(0, 3);
	}

	/// <summary>
	/// Chooses which node the next dropped robot represents: the head of robotsNotPresent if any,
	/// otherwise the node Solver picks given those already present. It also uses up one queue entry
	/// and restarts the deploying slide.
	/// </summary>
	private long findRelated()
	{
		long result;
		if (robotsNotPresent.Count > 0)
		{
			result = robotsNotPresent[0];
			robotsNotPresent.RemoveAt(0);
		}
		else
		{
			result = Solver._instance.newGameInstance.GetNode(nodeList);
		}
		nextBotType = ((!Solver._instance.newGameInstance.isHotNode(result)) ? 0 : 1);
		botOnDeck.RemoveAt(0);
		deploying = Time.time;
		return result;
	}

	/// <summary>
	/// Marks the landing as full once the robot count reaches maxRobotCount while configuring, so
	/// makeBot flags later robots as last.
	/// </summary>
	private void addPointsto(long aPT)
	{
		if (nodeList.Count >= maxRobotCount && gameMode == 1)
		{
			landingComplete = true;
		}
	}

	/// <summary>
	/// Recounts every constraint's workload from scratch. For each step it runs CalculateStep and
	/// stores the length of GetNewLinks in errNum. The total of those lengths becomes remaining,
	/// which counts pair entries, so "Unlinked" shows remaining / 2. Example: lengths 4, 0 and 2
	/// give remaining 6 and 3 unlinked. It always returns 0.
	/// </summary>
	private int getCount()
	{
		remaining = 0;
		Solver._instance.newGameInstance.resetConstraintStatus();
		maxSteps = Solver._instance.newGameInstance.TotalConstraints();
		errNum = new int[maxSteps];
		newNodeNum = new int[maxSteps];
		for (int i = 0; i < maxSteps; i++)
		{
			int count = Solver._instance.newGameInstance.NodeList.Count;
			Solver._instance.newGameInstance.CalculateStep(i);
			if (count < Solver._instance.newGameInstance.NodeList.Count)
			{
				for (int j = count - 1; j < Solver._instance.newGameInstance.NodeList.Count; j++)
				{
					print("****************************************** getCount:makeNewBot()");
				}
			}
			System.Collections.Generic.List<Node> newNodes = Solver._instance.newGameInstance.GetNewNodes(i);
			long[] stepLinks = Solver._instance.newGameInstance.GetNewLinks(i);
			if (stepLinks.Length > 0)
			{
				remaining += stepLinks.Length;
			}
			errNum[i] = stepLinks.Length;
			int missingNodes = Solver._instance.newGameInstance.findMissingNodes(i);
			newNodeNum[i] = newNodes.Count + missingNodes;
			newNodeNum[i] = 0;
		}
		// Tints every Rigidbody in the scene that has a renderer with the neutral colour,
		// including objects that are not robots.
		Rigidbody[] bodies = (Rigidbody[])UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody));
		for (int i = 0; i < bodies.Length; i++)
		{
			if (bodies[i].renderer)
			{
				bodies[i].renderer.material.color = colorList[6];
			}
		}
		return 0;
	}

	public static System.Type levelterrain(Transform aBot)
	{
		return typeof(void);
	}

	/// <summary>
	/// Turns the highlight light back to white on every robot that was sampled, then empties the
	/// sample and forgets the synergy selection.
	/// </summary>
	private void ResetSampleSynergies()
	{
		if (sampleSynergies.Count > 0)
		{
			foreach (System.Collections.Generic.KeyValuePair<long, int> keyValuePair in sampleSynergies)
			{
				Rigidbody body = getBody(keyValuePair.Key);
				if (body != null)
				{
					colorChildren(body.transform, Color.white);
				}
			}
		}
		sampleSynergies = new System.Collections.Generic.Dictionary<long, int>();
		currentSelectedSynergy = null;
	}

	/// <summary>
	/// Draws the whole interface each GUI event and handles its clicks: the stat buttons, view
	/// toggles, synergy controls, the constraint list with its activate buttons, the V/W indicators
	/// and, in mode 2, the final report.
	/// </summary>
	public virtual void OnGUI()
	{
		if (RuntimeServices.EqualityOperator(Solver._instance.newGameInstance, null))
		{
			return;
		}
		// Cleared at the start of each GUI pass, so GUI_tools.ToolTips at the end shows only this
		// pass's tooltip.
		GUI_tools.toolTipStorage = string.Empty;
		int signRow = 0;
		GUI.skin = mySkin;
		// Unity calls OnGUI several times per frame, so with the mouse up the zoom speed shrinks
		// by 10% on every GUI event.
		if (!Input.GetMouseButton(0))
		{
			zoomRate *= 0.9f;
		}
		GUI_tools.GUILabelGlow(new Rect(0f, Screen.height - 40, Screen.width, 40f), factoryName, mySkin.customStyles[4]);
		bool flag = false;
		float listTop = 0f;
		lastCalcMovePoints = calcMovePoints;
		calcMovePoints = 0;
		// tutorialNumber gates the controls: above 1 the stat buttons, above 2 the sort, link and
		// zoom buttons, and above 3 Suggest Synergy.
		if (Solver._instance.newGameInstance.tutorialNumber > 1)
		{
			GUI.Button(new Rect(225f, 5f, 90f, 45f), new GUIContent(string.Empty, (!(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) ? "Number of Links created so far" : currLevelId));
			GUI.Label(new Rect(225f, 11f, 90f, 30f), "LINKS", mySkin.customStyles[15]);
			// PointsTo is a flat from/to list, so halving its length after removing
			// startingLinkCount gives the number of links.
			int linksCreated = (Solver._instance.newGameInstance.PointsTo().Length - startingLinkCount) / 2;
			GUI.Label(new Rect(225f, 27f, 90f, 30f), linksCreated.ToString(), mySkin.customStyles[15]);
			GUI.Button(new Rect(320f, 5f, 90f, 45f), new GUIContent(string.Empty, "Number of moves vs estimated number of moves"));
			GUI.Label(new Rect(320f, 11f, 90f, 30f), "INPUT", mySkin.customStyles[15]);
			if (gameMode > 0)
			{
				GUI.Label(new Rect(320f, 27f, 90f, 30f), RuntimeServices.op_Addition(RuntimeServices.op_Addition(userClicks.ToString(), " / "), maxSteps.ToString()), mySkin.customStyles[15]);
			}
			GUI.Button(new Rect(413f, 5f, 90f, 45f), new GUIContent(string.Empty, "Total time on this task"));
			GUI.Label(new Rect(413f, 11f, 90f, 30f), "TIME", mySkin.customStyles[15]);
			switch (gameMode)
			{
			case 0:
				GUI.Label(new Rect(413f, 27f, 90f, 30f), "0", mySkin.customStyles[15]);
				break;
			case 1:
				GUI.Label(new Rect(413f, 27f, 90f, 30f), ToTime(Mathf.RoundToInt(Time.time - startTime)), mySkin.customStyles[15]);
				break;
			case 2:
				GUI.Label(new Rect(413f, 27f, 90f, 30f), ToTime(Mathf.RoundToInt(finalElapsedTimeInt)), mySkin.customStyles[15]);
				break;
			}
			if (gameMode != 2)
			{
				if (GUI.Button(new Rect(506f, 5f, 90f, 45f), new GUIContent("RESTART", "Start this task over from the beginning"), mySkin.customStyles[12]))
				{
					GameMaster.playSound("RobotSpawn");
					// Set so that Start rolls the solver back to its backup when the scene
					// reloads.
					reloadGame = true;
					GlobalData.showAllConstraints = showAllConstraints;
					StartCoroutine(GameMaster.fadeSoundsAndGo(Application.loadedLevelName));
				}
			}
		}
		if (gameMode != 2 && GUI.Button(new Rect(Screen.width - 95, Screen.height - 65, 90f, 60f), new GUIContent("Abandon", "Return robots to starship"), mySkin.customStyles[12]))
		{
			GameMaster.playSound("RobotSpawn");
			if (!RuntimeServices.EqualityOperator(currFactory, null))
			{
				GlobalData.DataBaseHandler.updateForGameInstance_landingCanceled(currFactory);
			}
			GlobalData.planetLandingCancel();
			StartCoroutine(GameMaster.fadeSoundsAndGo("Planetary"));
		}
		// Command-view controls are offered only while configuring.
		if (gameMode == 1)
		{
			if (Solver._instance.newGameInstance.tutorialNumber > 3 && !SynergyMode && GUI.Button(new Rect(506f, 56f, 90f, 45f), new GUIContent("<size=14>SUGGEST\nSYNERGY</size>", "Find a robot which is most similar to the largest number of other robots"), mySkin.customStyles[12]))
			{
				long bestSynergyID = FindBestSynergy();
				Rigidbody body = getBody(bestSynergyID);
				currentSelection = body.transform;
				BotController.focusedObject = body;
				selectedID = bestSynergyID;
				clearLines();
			}
			if (Solver._instance.newGameInstance.tutorialNumber > 2)
			{
				if (arrangeOn)
				{
					if (GUI.Button(new Rect(225f, 56f, 90f, 45f), new GUIContent("<size=12>STOP</size>\nSORT", "Turn off automatic arrangement of robots"), mySkin.customStyles[12]))
					{
						GameMaster.playSound("bleep1");
						arrangeOn = false;
						GlobalData.setPlayerAutoSort(arrangeOn);
					}
				}
				else if (GUI.Button(new Rect(225f, 56f, 90f, 45f), new GUIContent("<size=12>START</size>\nSORT", "Turn on automatic arrangement of robots"), mySkin.customStyles[12]))
				{
					GameMaster.playSound("bleep1");
					arrangeOn = true;
					GlobalData.setPlayerAutoSort(arrangeOn);
					clearLines();
					arrange();
				}
				if (ArrowConnectionsOn)
				{
					if (GUI.Button(new Rect(320f, 56f, 90f, 45f), new GUIContent("<size=12>HIDE</size>\nLINK", "Hide links between robots"), mySkin.customStyles[12]))
					{
						GameMaster.playSound("bleep1");
						ArrowConnectionsOn = false;
						GlobalData.setPlayerDrawLinePreference(ArrowConnectionsOn);
						clearLines();
					}
				}
				else if (GUI.Button(new Rect(320f, 56f, 90f, 45f), new GUIContent("<size=12>SHOW</size>\nLINK", "Show links between robots"), mySkin.customStyles[12]))
				{
					GameMaster.playSound("bleep1");
					ArrowConnectionsOn = true;
					GlobalData.setPlayerDrawLinePreference(ArrowConnectionsOn);
					makeConnections();
				}
				// RepeatButton fires on every GUI event while held. With Shift held the rate is
				// decayed by 0.95 and pushed by 0.2, so holding + settles near -4 (r = 0.95r -
				// 0.2) and holding - near +4.
				if (GUI.RepeatButton(new Rect(413f, 56f, 42f, 45f), new GUIContent("<size=25>+</size>", "Zoom in on robots\nShift click to rotate view"), mySkin.customStyles[12]))
				{
					GameMaster.playSound("bleep1");
					if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
					{
						rotationRate *= 0.95f;
						rotationRate -= 0.2f;
					}
					else
					{
						zoomRate = -0.25f;
					}
				}
				if (GUI.RepeatButton(new Rect(461f, 56f, 42f, 45f), new GUIContent("<size=25>-</size>", "Zoom out on robots\nShift click to rotate view"), mySkin.customStyles[12]))
				{
					GameMaster.playSound("bleep1");
					if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
					{
						rotationRate *= 0.95f;
						rotationRate += 0.2f;
					}
					else
					{
						zoomRate = 0.25f;
					}
				}
			}
		}
		if (gameMode == 0 || gameMode == 1)
		{
			// The slide runs over one drop interval. Example: 0.25 s into a 0.5 s interval,
			// progress is 0.5 and listTop is 35; once progress passes 1, deploying is cleared.
			if (deploying > 0f)
			{
				float dropProgress = (Time.time - deploying) / autoClickFreq;
				if (dropProgress > 1f)
				{
					dropProgress = 1f;
					deploying = 0f;
				}
				listTop = (1f - dropProgress) * 70f;
			}
			if (deploying > 0f)
			{
				GUI.DrawTexture(new Rect(1f, signRow * 70 - 70, 206f, 77f), signList[12]);
			}
		}
		// Floating score text rises 200 px and fades out over 6 seconds. It is drawn four times at
		// ±2 px in translucent black as an outline, then in yellow on top.
		if (pointGainedTime > -1f)
		{
			float riseProgress = (Time.time - pointGainedTime) / 6f;
			if (riseProgress > 1f)
			{
				pointGainedTime = -1f;
				riseProgress = 1f;
			}
			string gainedText = RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=40>", pointGainedString), "</size>");
			if (gameMode == 2)
			{
				gainedText = RuntimeServices.op_Addition(gainedText, "\n<size=50>TASK COMPLETE</size>");
			}
			Color color = Color.black;
			color.a = 0.5f * (1f - riseProgress);
			GUI.color = color;
			GUI.Label(new Rect((float)(Screen.width / 2 - 150 - 2), Screen.height / 2 - 200f * riseProgress - 2f, 300f, 60f), gainedText, GUI.skin.customStyles[14]);
			GUI.Label(new Rect((float)(Screen.width / 2 - 150 - 2), Screen.height / 2 - 200f * riseProgress + 2f, 300f, 60f), gainedText, GUI.skin.customStyles[14]);
			GUI.Label(new Rect((float)(Screen.width / 2 - 150 + 2), Screen.height / 2 - 200f * riseProgress + 2f, 300f, 60f), gainedText, GUI.skin.customStyles[14]);
			GUI.Label(new Rect((float)(Screen.width / 2 - 150 + 2), Screen.height / 2 - 200f * riseProgress - 2f, 300f, 60f), gainedText, GUI.skin.customStyles[14]);
			color = Color.yellow;
			color.a = 1f - riseProgress;
			GUI.color = color;
			GUI.Label(new Rect((float)(Screen.width / 2 - 150), Screen.height / 2 - 200f * riseProgress, 300f, 60f), gainedText, GUI.skin.customStyles[14]);
		}
		GUI.color = Color.white;
		BotController botController = null;
		Rigidbody robotBody = null;
		if (gameMode == 1)
		{
			// Synergy mode: select similar robots, change the similarity threshold, merge the
			// chosen robots, or cancel.
			if (SynergyMode)
			{
				if (sampleSynergies.Count > 0)
				{
					// Adds to the merge set every sampled robot at or above the threshold that is
					// not already in it, and flags each one.
					if (GUI.Button(new Rect(700f, 5f, 120f, 45f), new GUIContent(RuntimeServices.op_Addition("SELECT ", similarCount), "This many robots are similar to the currently selected robot"), mySkin.customStyles[12]))
					{
						GameMaster.playSound("bleep2");
						foreach (System.Collections.Generic.KeyValuePair<long, int> keyValuePair in sampleSynergies)
						{
							if (!SynergyList.Contains(keyValuePair.Key) && keyValuePair.Value >= similarity)
							{
								SynergyList.Add(keyValuePair.Key);
								robotBody = getBody(keyValuePair.Key);
								if (robotBody != null)
								{
									robotBody.gameObject.SendMessage("setSynergy", true, SendMessageOptions.DontRequireReceiver);
								}
							}
						}
					}
					flag = false;
					GUI_tools.GUI_NiceRect(new Rect(700f, 56f, 120f, 45f), mySkin.button.normal.background);
					GUI.Label(new Rect(700f, 58f, 120f, 25f), new GUIContent(RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=16>", similarity), "%</size>"), RuntimeServices.op_Addition(RuntimeServices.op_Addition("Robots which share ", similarity), "% of the same links with the robot to be synergized.  Use the Select button above to select them.")), mySkin.customStyles[15]);
					int previousSimilarity = similarity;
					// The slider value is truncated to an int. Any change re-queries similar
					// robots for the selected one and lights those at or above the threshold red.
					similarity = (int)GUI.HorizontalSlider(new Rect(710f, 80f, 100f, 50f), (float)similarity, 0f, 100f);
					flag = previousSimilarity != similarity;
					if (flag)
					{
						for (int i = 0; i < nodeObjectList.Count; i++)
						{
							uncolorChildren(nodeObjectList[i].transform);
						}
						botController = currentSelection.GetComponent(typeof(BotController)) as BotController;
						sampleSynergies = Solver._instance.newGameInstance.findSimilarNodes(botController.ID, similarity);
						similarCount = 0;
						if (sampleSynergies.Count > 0)
						{
							foreach (System.Collections.Generic.KeyValuePair<long, int> keyValuePair in sampleSynergies)
							{
								if (keyValuePair.Value >= similarity)
								{
									similarCount++;
									robotBody = getBody(keyValuePair.Key);
									if (robotBody != null)
									{
										colorChildren(robotBody.transform, Color.red);
									}
								}
							}
						}
					}
				}
				// Merging needs at least two robots; with fewer, a greyed hint button is shown
				// instead.
				if (SynergyList.Count > 1)
				{
					if (GUI.Button(new Rect(600f, 5f, 95f, 45f), new GUIContent(RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=12>SYNERGIZE</size>\n", SynergyList.Count), " Robots"), "The robots to be Synergized will be replaced by a single robot which performs all of their work"), mySkin.customStyles[12]))
					{
						GameMaster.playSound("bleep2");
						if (SynergyList.Count > 1)
						{
							// The PointsTo length is measured around SynergizeInt to count links
							// removed. Example: 40 entries before and 30 after give a change of
							// -10, so synergyMinus drops by 5 and the text reads "Links removed:
							// -5".
							int linksBefore = Solver._instance.newGameInstance.PointsTo().Length;
							long synergyBotID = Solver._instance.newGameInstance.SynergizeInt(SynergyList);
							int linkChange = Solver._instance.newGameInstance.PointsTo().Length - linksBefore;
							synergyMinus += linkChange / 2;
							pointGainedTime = Time.time;
							pointGainedString = RuntimeServices.op_Addition("Links removed: ", linkChange / 2);
							nextBotType = 2;
							generateNewBots(new long[1] { synergyBotID });
							// Each merged robot flies away and is taken out of both parallel
							// lists; the new merged robot was spawned just before.
							for (int j = 0; j < SynergyList.Count; j++)
							{
								print(RuntimeServices.op_Addition("Removing :", SynergyList[j]));
								robotBody = getBody(SynergyList[j]);
								if (robotBody != null)
								{
									robotBody.gameObject.SendMessage("FlyAway");
									nodeList.Remove(SynergyList[j]);
									nodeObjectList.Remove(robotBody);
								}
							}
							nodeCount = nodeList.Count;
							// Starting from row 0, the search below moves forward to the first row
							// with work, and falls back to 0 if none has any.
							stepNum = 0;
							grid = new System.Collections.Generic.Dictionary<int, long>();
							ResetSampleSynergies();
							currentSelection = null;
							currentSelectionID = -1L;
							clearRobotNumbers();
							resetMissingLinkCount();
							getCount();
							clearLines();
							if (stepNum >= errNum.Length)
							{
								stepNum = errNum.Length - 1;
								while (stepNum > 0 && errNum[stepNum] < 1 && newNodeNum[stepNum] < 1)
								{
									stepNum--;
								}
							}
							else
							{
								while (stepNum < maxSteps && errNum[stepNum] < 1 && newNodeNum[stepNum] < 1)
								{
									stepNum++;
								}
							}
							if (stepNum >= maxSteps)
							{
								stepNum = 0;
							}
							Solver._instance.newGameInstance.CalculateStep(stepNum);
							makeTimings();
							makeConnections();
							computeFutureMoves();
							arrange();
							changeGuard();
							// The merge may have finished the task, in which case the round
							// completes with the usual 0.75 efficiency floor.
							if (remaining == 0)
							{
								gameMode = 2;
								if (!RuntimeServices.EqualityOperator(currFactory, null))
								{
									finalElapsedTimeInt = Mathf.RoundToInt(Time.time - startTime);
									finalElapsedTimeInt = Mathf.Max(finalElapsedTimeInt, 1);
									float efficiency = computeEfficency();
									if (efficiency < 0.75f)
									{
										efficiency = 0.75f;
										factoryEfficiency = 0.75f;
									}
									computedEfficiency = (int)Mathf.Floor(100f * efficiency);
								}
							}
						}
						// Synergy mode ends after this click whether or not a merge took place.
						SynergyMode = false;
					}
				}
				else
				{
					GUI.color = Color.grey;
					GUI.Button(new Rect(600f, 5f, 95f, 45f), new GUIContent("<size=12>SYNERGIZE\nSelect More</size>", "Synergizing replaces 2 or more robots with a single robot with merged links.\nSelect Robots by clicking on them or using the Select button."), mySkin.customStyles[12]);
					GUI.color = Color.white;
				}
				if (GUI.Button(new Rect(600f, 56f, 95f, 45f), new GUIContent("CANCEL", "Return to Command view mode"), mySkin.customStyles[12]))
				{
					GameMaster.playSound("Null-Placement");
					SynergyMode = false;
					clearLines();
					makeConnections();
					arrange();
				}
				// On leaving synergy mode, every robot's synergy flag is removed and the merge set
				// is emptied.
				if (!SynergyMode)
				{
					for (int i = 0; i < nodeObjectList.Count; i++)
					{
						nodeObjectList[i].gameObject.SendMessage("RemoveSynergyFlag");
					}
					SynergyList = new System.Collections.Generic.List<long>();
				}
			}
			else if (currentSelection != null && Solver._instance.newGameInstance.TotalConstraints() > 0)
			{
				// Runs once per new selection: the old sample is reset, the old robot's label
				// cleared, similar robots lit cyan, and the robots laid out around the selection.
				if (currentSelectedSynergy != currentSelection)
				{
					ResetSampleSynergies();
					if (currentSelectedSynergy != null)
					{
						currentSelectedSynergy.SendMessage("ShowPointValue", string.Empty);
					}
					currentSelectedSynergy = currentSelection;
					if (!SynergyMode)
					{
						viewOffset = new Vector3(0f, 0f, 0f);
						botController = currentSelection.GetComponent(typeof(BotController)) as BotController;
						currentSelectionID = botController.ID;
						sampleSynergies = Solver._instance.newGameInstance.findSimilarNodes(botController.ID, similarity);
						if (sampleSynergies.Count > 0)
						{
							similarCount = 0;
							foreach (System.Collections.Generic.KeyValuePair<long, int> keyValuePair in sampleSynergies)
							{
								if (keyValuePair.Value >= similarity)
								{
									similarCount++;
									robotBody = getBody(keyValuePair.Key);
									if (robotBody != null)
									{
										colorChildren(robotBody.transform, Color.cyan);
									}
								}
							}
						}
					}
					ArrangeForSynergy();
				}
				// Enters synergy mode with the selected robot as the first member of the merge
				// set.
				if (GUI.Button(new Rect(600f, 5f, 150f, 45f), new GUIContent("BEGIN SYNERGY", "If robots are replicating wildly or there are too many robots Synergizing robots can replace robots, simplifying the task."), mySkin.customStyles[12]))
				{
					GameMaster.playSound("bleep2");
					SynergyMode = true;
					currentSelectedSynergy = null;
					clearLines();
					SynergyList = new System.Collections.Generic.List<long>();
					botController = currentSelection.GetComponent(typeof(BotController)) as BotController;
					SynergyList.Add(botController.ID);
					botController.InSynergy = true;
					clearLines();
					makeConnections();
				}
				if (GUI.Button(new Rect(600f, 56f, 150f, 45f), new GUIContent("DESELECT", "Deselect the currently selected Robot"), mySkin.customStyles[12]))
				{
					GameMaster.playSound("button2");
					currentSelection = null;
					currentSelectedSynergy = null;
					clearRobotNumbers();
					currentSelectionID = -1L;
					clearLines();
					makeConnections();
					arrange();
				}
			}
			else if (currentSelection == null && currentSelectedSynergy != null)
			{
				// The selection was dropped elsewhere, for example by Deselect; this tidies up
				// once and rebuilds the normal view.
				currentSelectedSynergy = null;
				currentSelectionID = -1L;
				clearLines();
				makeConnections();
				arrange();
			}
		}
		UnityEngine.Vector2 plusLabelPos = new UnityEngine.Vector2(506f, 56f);
		GUI.DrawTexture(new Rect(0f, 0f, 206f, 77f), signList[13]);
		// The constraint list shows while configuring, and in mode 2 while the final reveal is
		// still running.
		if (gameMode == 1 || (gameMode == 2 && constRevealTime >= 0f))
		{
			listTop = 0f;
			Color textColor = mySkin.customStyles[13].normal.textColor;
			// Auto-solved levels show the header in blue; the style's colour is restored right
			// after the label.
			if (Solver._instance.newGameInstance.wasAutoSolved)
			{
				mySkin.customStyles[13].normal.textColor = new Color(0.1f, 0.1f, 1f);
			}
			if (gameMode == 1)
			{
				// remaining counts pair entries, so halving it gives links.
				GUI.Label(new Rect(5f, 5f, 140f, 40f), RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=16>", remaining / 2), " Unlinked</size>"), mySkin.customStyles[13]);
			}
			mySkin.customStyles[13].normal.textColor = textColor;
			// Switches between all rows and only rows with work. The selection and arcs are
			// cleared and the current step recomputed.
			if (GUI.Button(new Rect(157f, 6f, 38f, 36f), new GUIContent(string.Empty, (!showAllConstraints) ? "Show all commands" : "Hide commands which are fully activated"), mySkin.customStyles[12]))
			{
				GameMaster.playSound("detect3");
				showAllConstraints = !showAllConstraints;
				GlobalData.showAllConstraints = showAllConstraints;
				ResetSampleSynergies();
				currentSelection = null;
				currentSelectionID = -1L;
				clearLines();
				clearRobotNumbers();
				showAllPoints = !showAllPoints;
				clearLines();
				Solver._instance.newGameInstance.CalculateStep(stepNum);
				Debug.Log(RuntimeServices.op_Addition("(1)Solver._instance.newGameInstance.PointsTo()=", Solver._instance.newGameInstance.PointsTo()));
				makeTimings();
				makeConnections();
			}
			GUI.DrawTexture(new Rect(160f, 8f, 34f, 34f), (!showAllConstraints) ? CommandButton[0] : CommandButton[1]);
			// A row is visible when it has work or a future change, or when all rows are shown;
			// each row is 70 px tall.
			int visibleRows = 0;
			for (int j = 0; j < maxSteps; j++)
			{
				if (futureMoves[j] != 0 || errNum[j] != 0 || newNodeNum[j] != 0 || showAllConstraints)
				{
					visibleRows++;
				}
			}
			listBottom = visibleRows * 70;
			// A list taller than the screen minus 50 px goes into a scroll view; flag remembers
			// this so EndScrollView is called to match.
			if (visibleRows * 70 > Screen.height - 50)
			{
				flag = true;
				constraintScrollPos = GUI.BeginScrollView(new Rect(0f, 50f, 220f, Screen.height - 50), constraintScrollPos, new Rect(0f, 0f, 200f, visibleRows * 70));
			}
			else
			{
				flag = false;
				listTop += 51f;
				listBottom += 51f;
			}
			int row = 0;
			for (int j = 0; j < maxSteps; j++)
			{
				if (futureMoves[j] == 0 && errNum[j] == 0 && newNodeNum[j] == 0 && !showAllConstraints)
				{
					continue;
				}
				// Point estimate: the selected row adds errNum / 2 + newNodeNum, other rows add
				// only a positive future change. Example: selected errNum 6 plus another row at +2
				// gives 5.
				if (j != stepNum)
				{
					if (futureMoves[j] > 0)
					{
						calcMovePoints += futureMoves[j];
					}
				}
				else
				{
					calcMovePoints += errNum[j] / 2 + newNodeNum[j];
					// Scrolls 17 px per GUI event toward the selected row until it is within view,
					// snapping to the top or bottom limit when reached.
					if (scrollingToSelection && flag)
					{
						if (!((float)(row * 70) < constraintScrollPos.y + 10f))
						{
							if (!((float)(row * 70) > constraintScrollPos.y + (float)Screen.height - 120f))
							{
								scrollingToSelection = false;
							}
							else
							{
								constraintScrollPos.y += 17f;
								if (constraintScrollPos.y > listBottom - (float)Screen.height + 53f)
								{
									constraintScrollPos.y = listBottom - (float)Screen.height + 50f;
									scrollingToSelection = false;
								}
							}
						}
						else
						{
							constraintScrollPos.y -= 17f;
							if (constraintScrollPos.y < 18f)
							{
								constraintScrollPos.y = 0f;
								scrollingToSelection = false;
							}
						}
					}
				}
				GUI.color = ((j != stepNum) ? new Color(0.75f, 0.75f, 0.75f) : Color.white);
				if (futureMoves[j] > 0)
				{
					GUI.color = new Color(1f, 0.7f, 0.7f);
				}
				string constType = Solver._instance.newGameInstance.ConstType(j);
				string constraintTip = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Solver._instance.newGameInstance.ConstraintList[j].ToString(), "\n"), Solver._instance.newGameInstance.ConstraintList[j].GetType());
				// Unstable rows pulse: green and red swing between 0.5 and 1 at 8 radians per
				// second.
				if (Solver._instance.newGameInstance.isHotConstraint(j))
				{
					Color color = GUI.color;
					color.g = 0.75f + Mathf.Sin(Time.time * 8f) * 0.25f;
					color.r = 0.75f + Mathf.Cos(Time.time * 8f) * 0.25f;
					GUI.color = color;
					// Texture index is the type's base 0–3, plus 4 when the row has work. Example:
					// a gamma row with work uses constList[6].
					GUI.DrawTexture(new Rect(1f, listTop + (float)(row * 70), 206f, 77f), constList[constraintLookup(constType) + ((newNodeNum[j] + errNum[j] > 0) ? 4 : 0)]);
					GUI.Label(new Rect(1f, (float)(1 + 70 * row) + listTop, 206f, 21f), RuntimeServices.op_Addition("Unstable ", ConstraintNames[constType]), GUI.skin.customStyles[11]);
					color = Color.yellow;
					color.a = 0.75f + Mathf.Cos(Time.time * 4f) * 0.25f;
					GUI.color = color;
					GUI.DrawTexture(new Rect(0f, (float)(70 * row - 1) + listTop, 208f, 78f), signList[11]);
					if (newNodeNum[j] + errNum[j] >= newArcLimit)
					{
						GUI.Label(new Rect(101f, 45f + (float)(row * 70) + listTop, 98f, 24f), "Synergize!", GUI.skin.customStyles[11]);
					}
				}
				else
				{
					if (newNodeNum[j] + errNum[j] > newArcLimit)
					{
						GUI.color = Color.grey;
					}
					GUI.DrawTexture(new Rect(1f, (float)(70 * row) + listTop, 206f, 77f), constList[constraintLookup(constType) + ((newNodeNum[j] + errNum[j] > 0) ? 4 : 0)]);
					GUI.Label(new Rect(1f, (float)(1 + 70 * row) + listTop, 206f, 21f), ConstraintNames[constType], GUI.skin.customStyles[11]);
					GUI.color = Color.yellow;
					if (newNodeNum[j] + errNum[j] >= newArcLimit)
					{
						GUI.Label(new Rect(101f, 45f + (float)(row * 70) + listTop, 98f, 24f), "Synergize!", GUI.skin.customStyles[11]);
					}
					else if (newNodeNum[j] + errNum[j] != 0)
					{
						GUI.Label(new Rect(101f, 45f + (float)(row * 70) + listTop, 98f, 24f), (!Input.GetKey(KeyCode.LeftShift)) ? new GUIContent("Activate") : new GUIContent("Activate", constraintTip), GUI.skin.customStyles[11]);
					}
				}
				if (Solver._instance.newGameInstance.ConAlpha0(j))
				{
					GUI.DrawTexture(new Rect(1f, (float)(70 * row) + listTop, 206f, 77f), FinalMessage);
				}
				// While a robot is hovered, a pulsing marker is shown at x 5 when it is the row's
				// first left node and at x 76 when it is the first right node.
				if (GUICursor.rollID > -1)
				{
					float pulse = 2f * Mathf.Sin(Time.time * 16f);
					if (Solver._instance.newGameInstance.NonAlphaConstraints[j].getNodesOfLeft(Solver._instance.newGameInstance.NodeList).Count > 0 && Solver._instance.newGameInstance.NonAlphaConstraints[j].getNodesOfLeft(Solver._instance.newGameInstance.NodeList)[0].getID() == GUICursor.rollID)
					{
						GUI.color = colorList[2];
						GUI.DrawTexture(new Rect(5f - pulse, (float)(row * 70) + 35f + listTop - pulse, 21f + 2f * pulse, 21f + 2f * pulse), signList[10]);
					}
					if (Solver._instance.newGameInstance.NonAlphaConstraints[j].getNodesOfRight(Solver._instance.newGameInstance.NodeList).Count > 0 && Solver._instance.newGameInstance.NonAlphaConstraints[j].getNodesOfRight(Solver._instance.newGameInstance.NodeList)[0].getID() == GUICursor.rollID)
					{
						GUI.color = colorList[0];
						GUI.DrawTexture(new Rect(76f - pulse, (float)(row * 70) + 35f + listTop - pulse, 21f + 2f * pulse, 21f + 2f * pulse), signList[10]);
					}
				}
				GUI.color = Color.white;
				// Only errNum is halved here: the sum reads newNodeNum[j] + (errNum[j] / 2).
				if (j == stepNum)
				{
					GUI.Label(new Rect(95f, 18 + row * 70 + listTop, 100f, 30f), RuntimeServices.op_Addition(string.Empty, newNodeNum[j] + errNum[j] / 2), mySkin.customStyles[14]);
				}
				else if (newNodeNum[j] + errNum[j] > 0)
				{
					// A non-zero future change is shown after the current count, with an explicit
					// + when positive.
					if (futureMoves[j] < 0)
					{
						GUI.Label(new Rect(95f, 16 + row * 70 + listTop, 100f, 46f), RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, newNodeNum[j] + errNum[j] / 2), " "), futureMoves[j]), mySkin.customStyles[14]);
					}
					else if (futureMoves[j] > 0)
					{
						GUI.Label(new Rect(95f, 16 + row * 70 + listTop, 100f, 46f), RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, newNodeNum[j] + errNum[j] / 2), " +"), futureMoves[j]), mySkin.customStyles[14]);
					}
					else
					{
						GUI.Label(new Rect(95f, 16 + row * 70 + listTop, 100f, 46f), RuntimeServices.op_Addition(string.Empty, newNodeNum[j] + errNum[j] / 2), mySkin.customStyles[14]);
					}
				}
				else if (futureMoves[j] < 0)
				{
					GUI.Label(new Rect(95f, 16 + row * 70 + listTop, 100f, 46f), RuntimeServices.op_Addition(string.Empty, futureMoves[j]), mySkin.customStyles[14]);
				}
				else if (futureMoves[j] > 0)
				{
					GUI.Label(new Rect(95f, 16 + row * 70 + listTop, 100f, 46f), RuntimeServices.op_Addition("+", futureMoves[j]), mySkin.customStyles[14]);
				}
				GUI.color = Color.white;
				// Suppresses the whole-row button's tooltip while the pointer is over Activate, so
				// Activate's own tooltip shows.
				bool isSelectedRow = false;
				if (j == stepNum)
				{
					isSelectedRow = true;
					GUI.DrawTexture(new Rect(1f, (float)(70 * row) + listTop, 206f, 77f), signList[11]);
					plusLabelPos = new UnityEngine.Vector2(160f, (float)(50 + row * 70) + listTop);
					// Activation needs work on the row and fewer than newArcLimit link entries.
					if (newNodeNum[j] + errNum[j] > 0 && errNum[j] < newArcLimit)
					{
						if (!SynergyMode)
						{
							GUI.DrawTexture(new Rect(101f, 45f + (float)(row * 70) + listTop, 98f, 24f), signList[6]);
							UnityEngine.Vector2 guiMouse = (UnityEngine.Vector2)Input.mousePosition;
							guiMouse.y = (float)Screen.height - guiMouse.y;
							if (new Rect(101f, 45f + (float)(row * 70) + listTop, 98f, 24f).Contains(guiMouse))
							{
								isSelectedRow = true;
							}
							// Inside a scroll view the tutorial target is shifted down 50 px and
							// back by the scroll offset to match screen coordinates.
							if (GameMaster.isTutorial && (GameMaster.tutorialStep == 1 || GameMaster.tutorialStep == 3))
							{
								if (flag)
								{
									GameMaster.tutorialTarget = new Rect(101f, 45f + (float)(row * 70) + listTop + 50f - constraintScrollPos.y, 98f, 24f);
								}
								else
								{
									GameMaster.tutorialTarget = new Rect(101f, 45f + (float)(row * 70) + listTop, 98f, 24f);
								}
								GameMaster.tutorialText = "Press this button to activate this command.";
							}
							if (GUI.Button(new Rect(101f, 45f + (float)(row * 70) + listTop, 98f, 24f), new GUIContent(string.Empty, (!(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) ? "Create all of the links this command requires.\n  Points are awarded for links created plus new links added to other commands" : constraintTip), blankStyle))
							{
								GameMaster.playSound("Pickup");
								// Link count for the popup: the row's work plus every row's future
								// change, negatives included, while linkBonus only gains the
								// positive ones. Example: work 4 and futures +3 and -1 give 6 new
								// links and a bonus of 3.
								int newLinkCount = newNodeNum[j] + errNum[j];
								for (int stepIndex = 0; stepIndex < maxSteps; stepIndex++)
								{
									newLinkCount += futureMoves[stepIndex];
									if (futureMoves[stepIndex] > 0)
									{
										linkBonus += futureMoves[stepIndex];
									}
								}
								pointGainedTime = Time.time;
								pointGainedString = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("+", lastCalcMovePoints), "\nNew Links: "), newLinkCount);
								sampleSynergies = new System.Collections.Generic.Dictionary<long, int>();
								currentSelection = null;
								currentSelectionID = -1L;
								clearRobotNumbers();
								clearLines();
								numAdditions++;
								userClicks++;
								long stepsBefore = maxSteps;
								// Activation may spawn robots for new nodes; each one costs a
								// point through unstableMinus.
								long[] newBotIDs = Solver._instance.newGameInstance.ActivateStep(stepNum);
								nextBotType = 2;
								if (newBotIDs.Length > 0)
								{
									generateNewBots(newBotIDs);
									unstableMinus -= newBotIDs.Length;
								}
								resetMissingLinkCount();
								getCount();
								// Next row: the first later row with work. If there is none, the
								// index is clamped to the last row and walks backward to a row
								// with work, stopping at 0.
								int previousStep = stepNum;
								bool foundLater = false;
								if (stepNum < Solver._instance.newGameInstance.TotalConstraints() - 1)
								{
									for (int k = stepNum + 1; k < Solver._instance.newGameInstance.TotalConstraints(); k++)
									{
										if (newNodeNum[k] + errNum[k] > 0)
										{
											foundLater = true;
											stepNum = k;
											break;
										}
									}
								}
								if (!foundLater)
								{
									if (stepNum > Solver._instance.newGameInstance.TotalConstraints() - 1)
									{
										stepNum = Solver._instance.newGameInstance.TotalConstraints() - 1;
									}
									while (newNodeNum[stepNum] + errNum[stepNum] == 0)
									{
										stepNum--;
										if (stepNum < 0)
										{
											stepNum = 0;
											break;
										}
									}
								}
								// When the task is finished, the activated row stays selected.
								if (remaining == 0)
								{
									stepNum = previousStep;
								}
								scrollingToSelection = flag;
								resetMissingLinkCount();
								getCount();
								clearLines();
								Solver._instance.newGameInstance.CalculateStep(stepNum);
								if (gameMode == 1)
								{
									constRevealTime = Time.time;
								}
								arrange();
								makeTimings();
								makeConnections();
								computeFutureMoves();
								changeGuard();
								// A growing constraint count raises the click goal to 1.2 times
								// the new count, truncated. Example: 10 constraints give a goal of
								// 12.
								if (maxSteps > stepsBefore)
								{
									userClickGoal = (int)((float)maxSteps * 1.2f);
								}
								System.Collections.Generic.Dictionary<string, object> eventData = new System.Collections.Generic.Dictionary<string, object>();
								eventData["w_time"] = GlobalData.WorldTime;
								eventData["type"] = "evt";
								eventData["name"] = "applyconstraint";
								// In the first tutorial, the first activation advances the
								// tutorial to step 2.
								if (GlobalData.addEvent("FT", eventData, true, string.Empty) && isTutorial && Solver.tutorialNumber == 1)
								{
									GameMaster.tutorialStep = 2;
								}
								stage2Efficiency += lastCalcMovePoints;
								// With nothing left, the round completes; a running tutorial moves
								// to step 4 unless it is at step 2.
								if (remaining == 0)
								{
									if (GameMaster.tutorialStep != 2 && GameMaster.isTutorial)
									{
										GameMaster.tutorialStep = 4;
										GameMaster.tutorialTarget.x = -1000f;
									}
									gameMode = 2;
									if (!RuntimeServices.EqualityOperator(currFactory, null))
									{
										finalElapsedTimeInt = Mathf.RoundToInt(Time.time - startTime);
										finalElapsedTimeInt = Mathf.Max(finalElapsedTimeInt, 1);
										float efficiency = computeEfficency();
										if (efficiency < 0.75f)
										{
											efficiency = 0.75f;
											factoryEfficiency = 0.75f;
										}
										computedEfficiency = (int)Mathf.Floor(100f * efficiency);
									}
								}
							}
						}
					}
					else if (newNodeNum[j] + errNum[j] > 0 && !SynergyMode && GUI.Button(new Rect(101f, 45f + (float)(row * 70) + listTop, 98f, 24f), new GUIContent(string.Empty, "This command cannot be activated because it will create too many links.  Use synergy or activate other commands which might reduce the number of links required"), blankStyle))
					{
						// Clicking a row that is over the limit picks the best synergy candidate
						// and selects it instead.
						long bestSynergyID = FindBestSynergy();
						Rigidbody body = getBody(bestSynergyID);
						currentSelection = body.transform;
						BotController.focusedObject = body;
						selectedID = bestSynergyID;
						clearLines();
					}
				}
				// Clicking anywhere on a row selects that constraint. The synergy state and robot
				// selection are dropped and the usual refresh sequence recomputes the view for the
				// new step.
				if (GUI.Button(new Rect(1f, (float)(70 * row) + listTop, 206f, 77f), (!isSelectedRow) ? new GUIContent(string.Empty, (!(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) ? "Select this Command\nRobots will reorganize to illustrate the connections to be created" : constraintTip) : new GUIContent(string.Empty), blankStyle))
				{
					if (SynergyList.Count > 0)
					{
						for (int l = 0; l < nodeObjectList.Count; l++)
						{
							nodeObjectList[l].gameObject.SendMessage("RemoveSynergyFlag");
						}
						SynergyList = new System.Collections.Generic.List<long>();
					}
					GameMaster.playSound("bleep1");
					viewOffset = new Vector3(0f, 0f, 0f);
					if (gameMode == 1)
					{
						constRevealTime = Time.time;
					}
					SynergyMode = false;
					ResetSampleSynergies();
					currentSelection = null;
					currentSelectionID = -1L;
					clearRobotNumbers();
					stepNum = j;
					scrollingToSelection = flag;
					clearLines();
					resetMissingLinkCount();
					getCount();
					clearLines();
					Solver._instance.newGameInstance.CalculateStep(stepNum);
					makeTimings();
					makeConnections();
					computeFutureMoves();
					arrange();
					changeGuard();
				}
				row++;
			}
			// Shows the total point estimate beside the selected row unless that row is over the
			// limit.
			if (gameMode == 1 && calcMovePoints != 0 && newNodeNum[stepNum] + errNum[stepNum] < newArcLimit)
			{
				GUI.Label(new Rect(plusLabelPos.x, plusLabelPos.y, 38f, 20f), RuntimeServices.op_Addition("+", calcMovePoints), mySkin.customStyles[15]);
			}
			// flag is not changed between BeginScrollView and this point, so the two calls always
			// pair up.
			if (flag)
			{
				GUI.EndScrollView();
			}
		}
		else if (gameMode == 0)
		{
			// Landing header, with a counter of NodeList.Count - UnallocatedVariables() + 1.
			Color textColor = mySkin.customStyles[13].normal.textColor;
			if (Solver._instance.newGameInstance.wasAutoSolved)
			{
				mySkin.customStyles[13].normal.textColor = new Color(0.1f, 0.1f, 1f);
			}
			GUI.Label(new Rect(5f, 5f, 140f, 40f), "<size=16>Landing Robots</size>", mySkin.customStyles[13]);
			mySkin.customStyles[13].normal.textColor = textColor;
			GUI.Label(new Rect(157f, 5f, 40f, 40f), RuntimeServices.op_Addition(string.Empty, Solver._instance.newGameInstance.NodeList.Count - Solver._instance.newGameInstance.UnallocatedVariables() + 1), mySkin.customStyles[14]);
		}
		// Places the V and W markers just above the two nodes of the current constraint. A marker
		// is shown only when its robot is below height 2, meaning landed; otherwise it is parked
		// at -20000.
		if (gameMode != 0 && stepNum < Solver._instance.newGameInstance.TotalConstraints())
		{
			long vNodeID = Solver._instance.newGameInstance.ConstNodes(stepNum)[0];
			long wNodeID = Solver._instance.newGameInstance.ConstNodes(stepNum)[1];
			if (W_indicatorObject != null)
			{
				robotBody = getBody(wNodeID);
				if (robotBody != null && robotBody.transform.position.y < 2f)
				{
					W_indicatorObject.transform.position = robotBody.transform.position + Vector3.up * 0.2f;
					W_indicatorObject.renderer.material.SetColor("_TintColor", new Color(1f, 1f, 0.25f, 0.8f));
				}
				else
				{
					Vector3 position = W_indicatorObject.transform.position;
					position.y = -20000f;
					W_indicatorObject.transform.position = position;
				}
			}
			if (V_indicatorObject != null)
			{
				robotBody = getBody(vNodeID);
				if (robotBody != null && robotBody.transform.position.y < 2f)
				{
					V_indicatorObject.transform.position = robotBody.transform.position + Vector3.up * 0.2f;
					V_indicatorObject.renderer.material.SetColor("_TintColor", new Color(0.3f, 0.5f, 1f, 0.8f));
				}
				else
				{
					Vector3 position = V_indicatorObject.transform.position;
					position.y = -20000f;
					V_indicatorObject.transform.position = position;
				}
			}
		}
		// Without a held mouse button the rotation speed decays by 10% per GUI event.
		if (!Input.GetMouseButton(0))
		{
			rotationRate = 0.9f * rotationRate;
		}
		switch (gameMode)
		{
		case 0:
			statusMessage = "Right click on terrain to select a landing location for your robotic team.";
			break;
		case 1:
			statusMessage = "Create additional connections between the robots.";
			break;
		// The report appears once no reveal is running or 4 seconds have passed since it began.
		case 2:
		{
			if (!(constRevealTime < 0f) && !(Time.time - constRevealTime > 4f))
			{
				break;
			}
			listBottom = 0f;
			// Centres the panel as if inside a 900 × 610 layout, with the report drawn at fixed
			// offsets from its corner.
			UnityEngine.Vector2 reportPos = new UnityEngine.Vector2((float)((Screen.width - 900) / 2 + 262), (float)((Screen.height - 610) / 2 + 113));
			GUI_tools.GUI_NiceRect(new Rect(reportPos.x, reportPos.y, 373f, 378f), (Texture2D)sliderZone[0]);
			GUI.color = new Color(1f, 0.89f, 0f);
			GUI.Label(new Rect(reportPos.x + 9f, reportPos.y + 9f, 356f, 32f), "MISSION TASK REPORT", mySkin.customStyles[4]);
			GUI.color = Color.white;
			GUI.Label(new Rect(reportPos.x + 13f, reportPos.y + 47f, 345f, 97f), RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=20>The Circuitbot team has been configured for automated operation. The Robots will now complete the task ", factoryName), ".</size>"), mySkin.customStyles[5]);
			float rowY = 146f;
			GUI.Label(new Rect(reportPos.x + 8f, reportPos.y + rowY, 198f, 29f), "<size=20>Links Created</size>", mySkin.customStyles[6]);
			GUI.Label(new Rect(reportPos.x + 224f, reportPos.y + rowY - 8f, 138f, 29f), RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=28>", (float)Solver._instance.newGameInstance.PointsTo().Length / 2f), "</size> <size=20>links</size>"), mySkin.customStyles[5]);
			rowY += 30f;
			GUI.Label(new Rect(reportPos.x + 8f, reportPos.y + rowY, 198f, 29f), "<size=20>Command Bonus</size>", mySkin.customStyles[6]);
			GUI.Label(new Rect(reportPos.x + 224f, reportPos.y + rowY - 8f, 138f, 29f), RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=28>", linkBonus), "</size> <size=20>links</size>"), mySkin.customStyles[5]);
			rowY += 30f;
			// Penalty rows are faded to 25% opacity when their value is zero.
			Color faded;
			if (synergyMinus == 0)
			{
				faded = GUI.color;
				faded.a = 0.25f;
				GUI.color = faded;
			}
			GUI.Label(new Rect(reportPos.x + 8f, reportPos.y + rowY, 198f, 29f), "<size=20>Synergy Effect</size>", mySkin.customStyles[6]);
			GUI.Label(new Rect(reportPos.x + 224f, reportPos.y + rowY - 8f, 138f, 29f), RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=28>", synergyMinus), "</size> <size=20>links</size>"), mySkin.customStyles[5]);
			rowY += 30f;
			faded = GUI.color;
			faded.a = (unstableMinus == 0) ? 0.25f : 1f;
			GUI.color = faded;
			GUI.Label(new Rect(reportPos.x + 8f, reportPos.y + rowY, 198f, 29f), "<size=20>Unstable Robots</size>", mySkin.customStyles[6]);
			GUI.Label(new Rect(reportPos.x + 224f, reportPos.y + rowY - 8f, 138f, 29f), RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=28>", unstableMinus), "</size> <size=20>Robots</size>"), mySkin.customStyles[5]);
			rowY += 30f;
			faded = GUI.color;
			faded.a = 1f;
			GUI.color = faded;
			GUI.Label(new Rect(reportPos.x + 8f, reportPos.y + rowY, 198f, 29f), "<size=20>Total Score</size>", mySkin.customStyles[6]);
			// Total score is links plus synergyMinus, unstableMinus and linkBonus, floored at 0.
			// Example: 20 links, -2, -1 and +5 give 22.
			GUI.Label(new Rect(reportPos.x + 224f, reportPos.y + rowY - 8f, 138f, 29f), RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=28>", Mathf.Max((float)Solver._instance.newGameInstance.PointsTo().Length / 2f + (float)synergyMinus + (float)unstableMinus + (float)linkBonus, 0f)), "</size>"), mySkin.customStyles[5]);
			rowY += 35f;
			GUI.Label(new Rect(reportPos.x + 8f, reportPos.y + rowY, 198f, 29f), "<size=20>Operation Efficiency</size>", mySkin.customStyles[6]);
			GUI.Label(new Rect(reportPos.x + 224f, reportPos.y + rowY - 8f, 138f, 29f), RuntimeServices.op_Addition(RuntimeServices.op_Addition("<size=28>", computedEfficiency), "</size> <size=20>%</size>"), mySkin.customStyles[5]);
			rowY += 30f;
			// After Complete or Retry is pressed, roomIsClosing makes both buttons dimmed copies
			// that do nothing.
			if (!roomIsClosing)
			{
				if (GameMaster.isTutorial && GameMaster.tutorialStep < 5 && GameMaster.tutorialStep != 2 && Solver._instance.newGameInstance.tutorialNumber == 1)
				{
					GameMaster.tutorialTarget = new Rect(reportPos.x + 212f, reportPos.y + 328f, 146f, 37f);
					GameMaster.tutorialText = "Click this button to Complete the robot's programming.";
				}
				if (GUI.Button(new Rect(reportPos.x + 212f, reportPos.y + 328f, 146f, 37f), new GUIContent("<size=18>Complete</size>", "The robots will take over the building process from here"), mySkin.customStyles[12]))
				{
					if (GameMaster.isTutorial)
					{
						GameMaster.tutorialTarget.x = -1000f;
						GameMaster.tutorialStep = 111;
					}
					// Sets roomIsClosing before the score is saved and the scene fades out.
					roomIsClosing = true;
					GameMaster.playSound("bleep2");
					saveScore();
					GlobalData.planetLandingComplete();
					StartCoroutine(GameMaster.fadeSoundsAndGo("Planetary"));
				}
				if (GUI.Button(new Rect(reportPos.x + 23f, reportPos.y + 328f, 146f, 37f), new GUIContent("<size=18>Retry</size>", "If you think you could get a higher score, try again"), mySkin.customStyles[12]))
				{
					if (GameMaster.isTutorial)
					{
						GameMaster.tutorialTarget.x = -1000f;
						GameMaster.tutorialStep = 1;
					}
					roomIsClosing = true;
					GameMaster.playSound("Null-Placement");
					reloadGame = true;
					GlobalData.showAllConstraints = showAllConstraints;
					StartCoroutine(GameMaster.fadeSoundsAndGo(Application.loadedLevelName));
				}
			}
			else
			{
				Color contentColor = GUI.contentColor;
				Color backgroundColor = GUI.backgroundColor;
				GUI.contentColor = dimcolor;
				GUI.backgroundColor = dimcolor;
				GUI.Button(new Rect(reportPos.x + 212f, reportPos.y + 328f, 146f, 37f), new GUIContent("<size=18>Complete</size>", "The robots will take over the building process from here"), mySkin.customStyles[12]);
				GUI.Button(new Rect(reportPos.x + 23f, reportPos.y + 328f, 146f, 37f), new GUIContent("<size=18>Retry</size>", "If you think you could get a higher score, try again"), mySkin.customStyles[12]);
				GUI.contentColor = contentColor;
				GUI.backgroundColor = backgroundColor;
			}
			Color textColor = mySkin.customStyles[13].normal.textColor;
			if (Solver._instance.newGameInstance.wasAutoSolved)
			{
				mySkin.customStyles[13].normal.textColor = new Color(0.1f, 0.1f, 1f);
			}
			GUI.Label(new Rect(5f, 5f, 140f, 40f), "<size=16>Landing Complete.</size>", mySkin.customStyles[13]);
			mySkin.customStyles[13].normal.textColor = textColor;
			break;
		}
		}
		GUI_tools.ToolTips();
	}

	/// <summary>
	/// Formats whole seconds as m:ss. Example: 5 gives "0:05", 42 gives "0:42", 125 gives "2:05"
	/// and 600 gives "10:00".
	/// </summary>
	private string ToTime(int t)
	{
		string result = null;
		if (t < 10)
		{
			result = RuntimeServices.op_Addition("0:0", t);
		}
		else if (t < 60)
		{
			result = RuntimeServices.op_Addition("0:", t);
		}
		else
		{
			int seconds = t % 60;
			int minutes = t / 60;
			result = ((seconds >= 10) ? RuntimeServices.op_Addition(RuntimeServices.op_Addition(minutes, ":"), seconds) : RuntimeServices.op_Addition(RuntimeServices.op_Addition(minutes, ":0"), seconds));
		}
		return result;
	}

	/// <summary>
	/// Picks the reveal delays for the current step's constraint type; alpha0 gets all zeros. An
	/// unlisted type keeps whatever delays were set before.
	/// </summary>
	private void makeTimings()
	{
		string constType = Solver._instance.newGameInstance.ConstType(stepNum);
		if (constType == "alpha0")
		{
			stepTiming = new float[5];
		}
		else if (constType == "alpha")
		{
			stepTiming = new float[5]
			{
				0f,
				1f,
				2f,
				2f,
				2f
			};
		}
		else if (constType == "beta")
		{
			stepTiming = new float[5]
			{
				0f,
				1f,
				2f,
				2f,
				2f
			};
		}
		else if (constType == "gamma")
		{
			stepTiming = new float[5]
			{
				0f,
				1f,
				1f,
				1f,
				2f
			};
		}
		else if (constType == "delta")
		{
			stepTiming = new float[5]
			{
				0f,
				1f,
				2f,
				2f,
				3f
			};
		}
	}

	/// <summary>
	/// Tooltip for a hovered robot: empty before configuring, a deselect hint for the selected
	/// robot, the similarity percent for a sampled robot, otherwise a hint that depends on synergy
	/// mode.
	/// </summary>
	public static string RobotTooltip(int rollID)
	{
		if (_instance.gameMode <= 0)
		{
			return string.Empty;
		}
		if (!_instance.SynergyMode)
		{
			return (rollID != currentSelectionID) ? ((!RuntimeServices.EqualityOperator(_instance.sampleSynergies, null) && _instance.sampleSynergies.ContainsKey(rollID)) ? RuntimeServices.op_Addition(RuntimeServices.op_Addition("This Robot shares ", _instance.sampleSynergies[rollID]), "% of the same links as the selected robot.") : "Click this robot to select it.\nThe robots will organize around it showing their relationship of each other.") : "Click this robot to deselect it";
		}
		return (rollID != currentSelectionID) ? ((!RuntimeServices.EqualityOperator(_instance.sampleSynergies, null) && _instance.sampleSynergies.ContainsKey(rollID)) ? RuntimeServices.op_Addition(RuntimeServices.op_Addition("This Robot shares ", _instance.sampleSynergies[rollID]), "% of the same links as the selected robot.") : "Click this robot to add it to the set of synergy robots") : "Click this robot to deselect it";
	}

	/// <summary>
	/// Works out, for every row, how activating the selected row would change that row's link
	/// count. It records each row's links, silently activates the current step, counts again,
	/// stores the halved difference, and puts the snapshotted graph and node list back. Example: 4
	/// entries before and 10 after give futureMoves 3. It then queues for spawning the immediate
	/// nodes and the current step's active nodes.
	/// </summary>
	private void computeFutureMoves()
	{
		// Copies of the graph and node list, so the trial activation below can be rolled back by
		// reassignment.
		System.Collections.Generic.List<Arc> savedGraph = new System.Collections.Generic.List<Arc>();
		savedGraph.AddRange(Solver._instance.newGameInstance.PointsToGraph);
		System.Collections.Generic.List<Node> savedNodes = new System.Collections.Generic.List<Node>();
		savedNodes.AddRange(Solver._instance.newGameInstance.NodeList);
		System.Collections.Hashtable linksBefore = new System.Collections.Hashtable();
		for (int i = 0; i < maxSteps; i++)
		{
			Solver._instance.newGameInstance.CalculateStep(i);
			linksBefore[i] = Solver._instance.newGameInstance.GetNewLinks(i);
		}
		// With no valid step selected, the trial activation is skipped and every future change
		// comes out 0.
		if (stepNum < maxSteps)
		{
			Solver._instance.newGameInstance.activateSilent(stepNum);
		}
		resetMissingLinkCount();
		getCount();
		Solver._instance.newGameInstance.CalculateStep(stepNum);
		// Sized with the maxSteps from the recount above. A step missing from linksBefore reads as
		// null there and so counts as 0 links before.
		futureMoves = new int[maxSteps];
		for (int j = 0; j < maxSteps; j++)
		{
			futureMoves[j] = 0;
		}
		for (int step = 0; step < maxSteps; step++)
		{
			Solver._instance.newGameInstance.CalculateStep(step);
			int afterLength = 0;
			int beforeLength = 0;
			if (!RuntimeServices.EqualityOperator(Solver._instance.newGameInstance.GetNewLinks(step), null))
			{
				afterLength = Solver._instance.newGameInstance.GetNewLinks(step).Length;
			}
			if (!RuntimeServices.EqualityOperator(linksBefore[step], null))
			{
				beforeLength = (linksBefore[step] as long[]).Length;
			}
			futureMoves[step] = (afterLength - beforeLength) / 2;
		}
		// Puts the saved lists back, then recounts so errNum, remaining and the solver's step
		// state reflect the real graph again.
		Solver._instance.newGameInstance.PointsToGraph = savedGraph;
		Solver._instance.newGameInstance.NodeList = savedNodes;
		resetMissingLinkCount();
		getCount();
		Solver._instance.newGameInstance.CalculateStep(stepNum);
		long[] activeNodes = (stepNum < maxSteps) ? Solver._instance.newGameInstance.FindActiveNodes(stepNum) : new long[0];
		System.Collections.Generic.List<long> excluded = new System.Collections.Generic.List<long>();
		robotsNotPresent = new System.Collections.Generic.List<long>();
		// The spawn queue is rebuilt from the immediate nodes, then the current step's active
		// nodes, skipping duplicates.
		System.Collections.Generic.List<long> immediateNodes = Solver._instance.newGameInstance.ImmediateNodes;
		for (int l = 0; l < immediateNodes.Count; l++)
		{
			if (!excluded.Contains(immediateNodes[l]) && !robotsNotPresent.Contains(immediateNodes[l]))
			{
				robotsNotPresent.Add(immediateNodes[l]);
			}
		}
		for (int m = 0; m < activeNodes.Length; m++)
		{
			if (!excluded.Contains(activeNodes[m]) && !robotsNotPresent.Contains(activeNodes[m]))
			{
				robotsNotPresent.Add(activeNodes[m]);
			}
		}
	}

	private void changeGuard()
	{
		if (robotsNotPresent.Count > 0)
		{
			System.Collections.Generic.List<long> idleNodes = new System.Collections.Generic.List<long>();
			idleNodes.AddRange(nodeList);
			System.Collections.Generic.List<long> missingNodes = new System.Collections.Generic.List<long>();
			System.Collections.Generic.List<long> activeNodes = new System.Collections.Generic.List<long>();
			Rigidbody body = null;
			BotController botController = null;
			// Immediate nodes absent from the scene count as missing; those present are busy, so
			// they are taken off the idle list.
			for (int i = 0; i < Solver._instance.newGameInstance.ImmediateNodes.Count; i++)
			{
				if (!nodeList.Contains(Solver._instance.newGameInstance.ImmediateNodes[i]))
				{
					missingNodes.Add(Solver._instance.newGameInstance.ImmediateNodes[i]);
				}
				else
				{
					idleNodes.Remove(Solver._instance.newGameInstance.ImmediateNodes[i]);
				}
			}
			// A robot already standing in for a missing node covers it, so both drop out of the
			// matching.
			for (int i = 0; i < nodeList.Count; i++)
			{
				body = getBody(nodeList[i]);
				if (body != null)
				{
					botController = body.gameObject.GetComponent(typeof(BotController)) as BotController;
					if (botController.proxyID > -1L && missingNodes.Contains(botController.proxyID))
					{
						idleNodes.Remove(nodeList[i]);
						missingNodes.Remove(botController.proxyID);
					}
				}
			}
			// Robots active in the current step are held back and borrowed only when idle robots
			// run short.
			for (int i = 0; i < nodeList.Count; i++)
			{
				if (Solver._instance.newGameInstance.ActiveNodes.Contains(nodeList[i]))
				{
					idleNodes.Remove(nodeList[i]);
					activeNodes.Add(nodeList[i]);
				}
			}
			while (idleNodes.Count < missingNodes.Count && activeNodes.Count > 0)
			{
				idleNodes.Add(activeNodes[0]);
				activeNodes.RemoveAt(0);
			}
			// Pairs idle robots with missing nodes in list order, up to the shorter of the two
			// lists.
			int swapCount = Mathf.Min(missingNodes.Count, idleNodes.Count);
			for (int i = 0; i < swapCount; i++)
			{
				body = getBody(idleNodes[i]);
				if (body == null)
				{
					continue;
				}
				botController = body.gameObject.GetComponent(typeof(BotController)) as BotController;
				botController.proxyID = missingNodes[i];
				// A robot still falling or flying is swapped for the missing node straight away
				// through flewAway. Any other robot flies off, and its node is moved to the front
				// of robotsNotPresent so the next spawn brings it in.
				if (botController.isFalling || botController.flyingAway)
				{
					if (botController.isFalling)
					{
						botController.stopDrop();
					}
					Vector3 position = body.transform.position;
					botController.removeColliders(transform);
					flewAway(body.gameObject, idleNodes[i], position, missingNodes[i]);
					continue;
				}
				body.gameObject.SendMessage("FlyAway");
				robotsNotPresent.Remove(missingNodes[i]);
				robotsNotPresent.Insert(0, missingNodes[i]);
			}
		}
	}

	private string outList(System.Collections.Generic.List<long> aList)
	{
		string result = "[";
		for (int i = 0; i < aList.Count; i++)
		{
			if (i > 0)
			{
				result = RuntimeServices.op_Addition(result, ",");
			}
			result = RuntimeServices.op_Addition(result, aList[i]);
		}
		return RuntimeServices.op_Addition(result, "]");
	}

	/// <summary>
	/// Removes a robot from both lists and destroys it. While the spawn queue is non-empty, it also
	/// spawns proxyID's robot over the same spot, falling from 15 units onto a new marker.
	/// </summary>
	public static void flewAway(GameObject go, long tID, Vector3 pos, long proxyID)
	{
		_instance.nodeList.Remove(tID);
		_instance.nodeObjectList.Remove(go.rigidbody);
		UnityEngine.Object.Destroy(go);
		if (_instance.robotsNotPresent.Count > 0)
		{
			_instance.robotsNotPresent.Remove(proxyID);
			Transform energyRes = _instance.findRes("R_Energy");
			RaycastHit hitInfo = default(RaycastHit);
			// The downward ray from the old position is limited to terrainLayer, so the new marker
			// sits on the ground.
			Physics.Raycast(pos, Vector3.down, out hitInfo, 1000f, terrainLayer);
			GameObject energyMarker = (GameObject)UnityEngine.Object.Instantiate(energyRes.gameObject, hitInfo.point + new Vector3(0f, 1f, 0f), Quaternion.identity);
			_instance.makeBot(hitInfo.point + new Vector3(0f, 15f, 0f), proxyID);
			((BotController)_instance.getBody(proxyID).gameObject.GetComponent(typeof(BotController))).autoFall(energyMarker.transform, hitInfo.point + new Vector3(0f, 15f, 0f));
		}
	}

	/// <summary>
	/// Static entry point, so other components can start the refresh through _instance.
	/// </summary>
	public static void newLandingStatic()
	{
		_instance.newLandingComplete();
	}

	/// <summary>
	/// Refreshes the whole view after a new landing, but only once configuring has begun.
	/// </summary>
	private void newLandingComplete()
	{
		if (gameMode > 0)
		{
			clearLines();
			resetMissingLinkCount();
			getCount();
			clearLines();
			Solver._instance.newGameInstance.CalculateStep(stepNum);
			makeTimings();
			makeConnections();
			computeFutureMoves();
			arrange();
		}
	}

	/// <summary>
	/// Blends two ratios: constraints per click (0 with no clicks), and score over raw link count.
	/// The average is pulled toward 1 by a factor of 4 and clamped. Example: 10 constraints and 8
	/// clicks give 1.25; 20 links with extras -2, -1 and +5 give 1.1; the average 1.175 becomes
	/// 1.04375. Values below 0.8 become 0.75 and values above 1.25 become 1.25.
	/// </summary>
	private float computeEfficency()
	{
		float efficiency = 0f;
		if (userClicks > 0)
		{
			efficiency = 1f * (float)maxSteps / (1f * (float)userClicks);
		}
		float scoreRatio = (0f + (float)(Solver._instance.newGameInstance.PointsTo().Length / 2) + (float)synergyMinus + (float)unstableMinus + (float)linkBonus) / (float)(Solver._instance.newGameInstance.PointsTo().Length / 2) * 1f;
		efficiency = Mathf.Lerp(efficiency, scoreRatio, 0.5f);
		efficiency = 1f + (efficiency - 1f) * 0.25f;
		// Anything below 0.8 snaps down to 0.75, so there is no value between 0.75 and 0.8.
		if (efficiency < 0.8f)
		{
			efficiency = 0.75f;
		}
		if (efficiency > 1.25f)
		{
			efficiency = 1.25f;
		}
		// A level solved before any input always rates exactly 1.
		if (bSolvedAtStart)
		{
			efficiency = 1f;
		}
		// Stored as a percentage and divided back, so both the field and the return value end as a
		// fraction.
		_instance.factoryEfficiency = 100f * efficiency;
		factoryEfficiency = _instance.factoryEfficiency / 100f;
		return factoryEfficiency;
	}

	/// <summary>
	/// Base texture index for a constraint type, 0–3; an unknown type maps to 0, the same as both
	/// alpha types.
	/// </summary>
	private int constraintLookup(string aStr)
	{
		int result = 0;
		switch (aStr)
		{
		case "alpha0":
			result = 0;
			break;
		case "alpha":
			result = 0;
			break;
		case "beta":
			result = 1;
			break;
		case "gamma":
			result = 2;
			break;
		case "delta":
			result = 3;
			break;
		}
		return result;
	}

	/// <summary>
	/// Switches on the robot's child named "Point light", giving it the colour and intensity 4; the
	/// robot must have that child.
	/// </summary>
	public virtual void colorChildren(Transform tTran, Color tColor)
	{
		if (tTran)
		{
			Transform pointLight = tTran.FindChild("Point light");
			pointLight.active = true;
			pointLight.light.color = tColor;
			pointLight.light.intensity = 4f;
		}
	}

	/// <summary>
	/// Resets the missing-link counter and switches off the light on every present robot; each ID
	/// in nodeList must have a body.
	/// </summary>
	public virtual void resetMissingLinkCount()
	{
		for (int i = 0; i < nodeList.Count; i++)
		{
			((BotController)getBody(nodeList[i]).transform.GetComponent(typeof(BotController))).missingLinks = 0;
			uncolorChildren(getBody(nodeList[i]).transform);
		}
	}

	public virtual void uncolorChildren(Transform tTran)
	{
		if (tTran)
		{
			Transform pointLight = tTran.FindChild("Point light");
			pointLight.active = false;
		}
	}

	/// <summary>
	/// Sets shadow casting and receiving on every rendered descendant found by getChildren.
	/// </summary>
	public static void shadowChildren(Transform tTran, bool shadowState)
	{
		if (tTran)
		{
			UnityScript.Lang.Array children = getChildren(tTran);
			for (int i = 0; i < children.Count; i++)
			{
				if ((bool)(children[i] as Transform).gameObject.renderer)
				{
					(children[i] as Transform).gameObject.renderer.castShadows = shadowState;
					(children[i] as Transform).gameObject.renderer.receiveShadows = shadowState;
				}
			}
		}
	}

	/// <summary>
	/// Lights the destination of each from/to pair; the source entries are skipped.
	/// </summary>
	private void colorTexture(long[] aList, Color aColor)
	{
		for (int i = 0; i < aList.Length; i += 2)
		{
			colorChildren(getBody(aList[i + 1]).transform, aColor);
		}
	}

	/// <summary>
	/// Adds one to a robot's missingLinks for each time its ID appears, so repeated IDs count more
	/// than once.
	/// </summary>
	private void triggerMissing(long[] aList)
	{
		for (int i = 0; i < aList.Length; i++)
		{
			((BotController)getBody(aList[i]).GetComponent(typeof(BotController))).missingLinks = ((BotController)getBody(aList[i]).GetComponent(typeof(BotController))).missingLinks + 1;
		}
	}

	/// <summary>
	/// Depth-first search that returns every descendant with a renderer; nested results are
	/// filtered again before being appended.
	/// </summary>
	private static UnityScript.Lang.Array getChildren(Transform rootNode)
	{
		UnityScript.Lang.Array rendered = new UnityScript.Lang.Array();
		for (int i = 0; i < rootNode.GetChildCount(); i++)
		{
			Transform child = rootNode.GetChild(i);
			if ((bool)child.renderer)
			{
				rendered.Add(child);
			}
			if (child.GetChildCount() > 0)
			{
				UnityScript.Lang.Array children = getChildren(child);
				for (int j = 0; j < children.Count; j++)
				{
					if ((bool)(children[j] as Transform).renderer)
					{
						rendered.Add(children[j]);
					}
				}
			}
		}
		return rendered;
	}

	/// <summary>
	/// Two-hop lookup: for the destination d of each given pair, collects every (d, next) link from
	/// PointsTo, with duplicates removed by addif.
	/// </summary>
	private long[] findLinks(long[] srcLink)
	{
		long[] found = new long[0];
		long[] allLinks = Solver._instance.newGameInstance.PointsTo();
		for (int i = 0; i < srcLink.Length; i += 2)
		{
			for (int j = 0; j < allLinks.Length; j += 2)
			{
				if (srcLink[i + 1] == allLinks[j])
				{
					found = addif(new long[2] { srcLink[i + 1], allLinks[j + 1] }, found);
				}
			}
		}
		return found;
	}

	/// <summary>
	/// Appends a two-element pair to a flat pair list unless that exact pair is already present, in
	/// which case the same array is returned. A null list yields a copy of the pair.
	/// </summary>
	public virtual long[] addif(long[] pair, long[] list)
	{
		if (list == null)
		{
			return new UnityScript.Lang.Array((System.Collections.IEnumerable)pair).ToBuiltin(typeof(long)) as long[];
		}
		for (int i = 0; i < list.Length; i += 2)
		{
			if (pair[0] == list[i] && pair[1] == list[i + 1])
			{
				return list;
			}
		}
		UnityScript.Lang.Array listItems = new UnityScript.Lang.Array((System.Collections.IEnumerable)list);
		UnityScript.Lang.Array pairItems = new UnityScript.Lang.Array((System.Collections.IEnumerable)pair);
		return listItems.Concat(pairItems).ToBuiltin(typeof(long)) as long[];
	}

	/// <summary>
	/// Finds the ID's position in nodeList and returns the Rigidbody at the same position, or null
	/// when the robot is not in the scene.
	/// </summary>
	public virtual Rigidbody getBody(long ind)
	{
		long index = nodeList.IndexOf(ind);
		return (index < 0) ? null : nodeObjectList[(int)index];
	}

	/// <summary>
	/// Queues a straight line as [from, to, width, colour, timing] for drawSegments.
	/// </summary>
	private void addLine(Transform fromMachine, Transform toMachine, float lineSize, Color lineColor, float timing)
	{
		UnityScript.Lang.Array line = new UnityScript.Lang.Array();
		line.Add(fromMachine);
		line.Add(toMachine);
		line.Add(lineSize);
		line.Add(lineColor);
		line.Add(timing);
		_arLinestoDraw.Add(line);
	}

	private void addArc(Transform fromMachine, Transform toMachine, float lineSize, Color lineColor, float timing)
	{
		UnityScript.Lang.Array arc = new UnityScript.Lang.Array();
		arc.Add(fromMachine);
		arc.Add(toMachine);
		arc.Add(lineSize);
		arc.Add(lineColor);
		arc.Add(timing);
		_arArcstoDraw.Add(arc);
	}

	/// <summary>
	/// Draws all queued arcs, then all queued lines. Width goes through text and back to float,
	/// because entries are stored as objects.
	/// </summary>
	private void drawSegments()
	{
		_arDrawnObjects = new UnityScript.Lang.Array();
		int count = _arArcstoDraw.Count;
		Color col = default(Color);
		for (int i = 0; i < count; i++)
		{
			UnityScript.Lang.Array entry = _arArcstoDraw[i] as UnityScript.Lang.Array;
			col = (Color)entry[3];
			createArc(entry[0] as Transform, entry[1] as Transform, UnityScript.Lang.UnityBuiltins.parseFloat(entry[2].ToString()), col, RuntimeServices.UnboxSingle(entry[4]));
		}
		count = _arLinestoDraw.Count;
		for (int i = 0; i < count; i++)
		{
			UnityScript.Lang.Array entry = _arLinestoDraw[i] as UnityScript.Lang.Array;
			col = (Color)entry[3];
			createLine(entry[0] as Transform, entry[1] as Transform, UnityScript.Lang.UnityBuiltins.parseFloat(entry[2].ToString()), col, RuntimeServices.UnboxSingle(entry[4]));
		}
	}

	/// <summary>
	/// Destroys every drawn arc and arrow and empties their dictionaries and the line queue;
	/// makeConnections rebuilds the arc queue separately.
	/// </summary>
	public virtual void clearLines()
	{
		foreach (GameObject arcObject in drawCanvas.Values)
		{
			UnityEngine.Object.Destroy(arcObject);
		}
		foreach (GameObject arrowObject in arrowCanvas.Values)
		{
			UnityEngine.Object.Destroy(arrowObject);
		}
		_arLinestoDraw = new UnityScript.Lang.Array();
		drawCanvas = new System.Collections.Generic.Dictionary<string, GameObject>();
		arrowCanvas = new System.Collections.Generic.Dictionary<string, GameObject>();
	}

	/// <summary>
	/// Draws or updates a straight arrow line. The key includes the colour, so a new colour gets
	/// its own object; a robot linked to itself gets a vertical loop.
	/// </summary>
	private void createLine(Transform start, Transform end, float lineSize, Color c, float timing)
	{
		string lineKey = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("line_", start.name), "_"), end.name), "_"), c.ToString());
		GameObject lineObject = null;
		LineRenderer lineRenderer = null;
		GameObject arrowObject = null;
		if (drawCanvas.ContainsKey(lineKey))
		{
			lineObject = drawCanvas[lineKey];
		}
		if (lineObject == null)
		{
			lineObject = new GameObject(lineKey);
			lineObject.transform.parent = transform;
			lineObject.transform.rotation = transform.rotation;
			lineRenderer = lineObject.AddComponent(typeof(LineRenderer)) as LineRenderer;
			lineRenderer.material = new Material(BlackLineShader);
			lineRenderer.material.color = c;
			lineRenderer.castShadows = false;
			lineRenderer.useWorldSpace = true;
			lineRenderer.SetWidth(lineSize, lineSize);
			if (start == end)
			{
				lineRenderer.SetVertexCount(numArcSteps * 3);
			}
			else
			{
				lineRenderer.SetVertexCount(2);
			}
			arrowObject = ((Transform)UnityEngine.Object.Instantiate(arrow, Vector3.Lerp(start.position, end.position, 0.9f), Quaternion.identity)).gameObject;
			arrowObject.transform.name = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("arrow_", start.name), "_"), end.name);
			arrowObject.transform.localScale = new Vector3(2f, 2f, 2f);
			arrowObject.renderer.material.color = c;
			arrowCanvas.Add(arrowObject.transform.name, arrowObject);
		}
		else
		{
			lineRenderer = (LineRenderer)lineObject.GetComponent(typeof(LineRenderer));
			lineRenderer.material.color = c;
			lineRenderer.SetWidth(lineSize, lineSize);
			arrowObject = arrowCanvas[RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("arrow_", start.name), "_"), end.name)];
			if (arrowObject != null)
			{
				arrowObject.renderer.material.color = c;
			}
		}
		Vector3 point = default(Vector3);
		if (start != end)
		{
			point = start.position;
			point.y += 0.5f;
			point.x += 0.5f;
			lineRenderer.SetPosition(0, point);
			// timing is the fraction of the path drawn, scaled by 0.95 so the arrow head stops
			// short of the target. Example: timing 1 ends 95% of the way.
			point = Vector3.Lerp(start.position, end.position, timing * 0.95f);
			point.y += 0.5f;
			point.x += 0.5f;
			lineRenderer.SetPosition(1, point);
		}
		else
		{
			// Loop of radius loopRadius in the y-z plane, starting at the robot and sweeping up to
			// 0.95 × timing of a full turn.
			for (int i = 0; i < numArcSteps * 3; i++)
			{
				float f = 0.95f * timing * Mathf.PI * 2f * (float)i / (float)(numArcSteps * 3 - 1);
				point = start.position;
				point.y += 0.5f + loopRadius - Mathf.Cos(f) * loopRadius;
				point.z += Mathf.Sin(f) * loopRadius;
				lineRenderer.SetPosition(i, point);
			}
		}
		// The arrow head sits on the last point drawn and faces the target.
		arrowObject.transform.position = point;
		arrowObject.transform.LookAt(end.position);
		_canvasIndex++;
		_arDrawnObjects.Add(lineObject);
	}

	/// <summary>
	/// Draws or updates a curved arrow between two robots, reusing any object already stored under
	/// the same key so only colour, width and shape change.
	/// </summary>
	private void createArc(Transform start, Transform end, float lineSize, Color c, float timing)
	{
		string arcKey = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("arc_", start.name), "_"), end.name);
		GameObject arcObject = null;
		LineRenderer lineRenderer = null;
		GameObject arrowObject = null;
		if (drawCanvas.ContainsKey(arcKey))
		{
			arcObject = drawCanvas[arcKey];
		}
		if (arcObject == null)
		{
			arcObject = new GameObject(arcKey);
			arcObject.transform.parent = transform;
			arcObject.transform.rotation = transform.rotation;
			lineRenderer = arcObject.AddComponent(typeof(LineRenderer)) as LineRenderer;
			lineRenderer.material = new Material(BlackLineShader);
			lineRenderer.material.color = c;
			lineRenderer.castShadows = false;
			lineRenderer.useWorldSpace = true;
			lineRenderer.SetWidth(lineSize, lineSize);
			// A self-link needs three times as many vertices because it is drawn as a full loop.
			if (start == end)
			{
				lineRenderer.SetVertexCount(numArcSteps * 3);
			}
			else
			{
				lineRenderer.SetVertexCount(numArcSteps);
			}
			drawCanvas.Add(arcKey, arcObject);
		}
		else
		{
			lineRenderer = (LineRenderer)arcObject.GetComponent(typeof(LineRenderer));
			lineRenderer.material.color = c;
			lineRenderer.SetWidth(lineSize, lineSize);
		}
		string arrowKey = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("arrow_", start.name), "_"), end.name);
		if (arrowCanvas.ContainsKey(arrowKey))
		{
			arrowObject = arrowCanvas[arrowKey];
		}
		if (arrowObject == null)
		{
			arrowObject = ((Transform)UnityEngine.Object.Instantiate(arrow, Vector3.Lerp(start.position, end.position, 0.9f), Quaternion.identity)).gameObject;
			arrowObject.transform.name = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("arrow_", start.name), "_"), end.name);
			arrowObject.transform.localScale = new Vector3(2f, 2f, 2f);
			arrowCanvas.Add(arrowKey, arrowObject);
		}
		arrowObject.renderer.material.color = c;
		// Arc height is a third of the distance, capped at 24. Example: robots 30 apart give
		// height 10.
		float arcHeight = Mathf.Min(24f, Vector3.Distance(start.position, end.position) / 3f);
		Vector3 point = default(Vector3);
		if (start != end)
		{
			for (int i = 0; i < numArcSteps; i++)
			{
				// Vertices sit at fractions 0.95 × timing × i / 4. With timing 1 these are 0,
				// 0.2375, 0.475, 0.7125 and 0.95, and height follows a half sine over them.
				point = Vector3.Lerp(start.position, end.position, timing * 0.95f * (0f + (float)i) / (float)(numArcSteps - 1));
				point.y += Mathf.Sin(timing * 0.95f * (0f + (float)i) / (float)(numArcSteps - 1) * Mathf.PI) * arcHeight;
				lineRenderer.SetPosition(i, point);
			}
			arrowObject.transform.position = point;
			arrowObject.transform.LookAt(end.position);
		}
		else
		{
			for (int i = 0; i < numArcSteps * 3; i++)
			{
				float f = timing * 0.95f * Mathf.PI * 2f * (float)i / (float)(numArcSteps * 3 - 1);
				point = start.position;
				point.y += 0.5f + loopRadius - Mathf.Cos(f) * loopRadius;
				point.z += Mathf.Sin(f) * loopRadius;
				lineRenderer.SetPosition(i, point);
			}
			arrowObject.transform.position = point;
			arrowObject.transform.LookAt(end.position);
		}
		_canvasIndex++;
		_arDrawnObjects.Add(arcObject);
	}

	/// <summary>
	/// Static entry point so other components can redraw links through _instance.
	/// </summary>
	public static void makeConnectionsStatic()
	{
		_instance.makeConnections();
	}

	/// <summary>
	/// Rebuilds the arc queue and draws it. With a robot selected it shows that robot's sources
	/// (blue), direct targets (yellow) and indirect targets (orange). Otherwise it shows the
	/// current step's reason groups, each growing after its stepTiming delay. On top it adds grey
	/// arcs for the hovered robot and red arcs for the links the step would create.
	/// </summary>
	private void makeConnections()
	{
		if (gameMode == 0)
		{
			return;
		}
		_arLinestoDraw = new UnityScript.Lang.Array();
		_arArcstoDraw = new UnityScript.Lang.Array();
		float revealElapsed;
		// With no reveal running, elapsed is taken as 10 seconds so every group is fully grown.
		if (constRevealTime >= 0f)
		{
			revealElapsed = Time.time - constRevealTime;
		}
		else
		{
			revealElapsed = 10f;
		}
		bool recolor = false;
		Rigidbody colorBody = null;
		Rigidbody fromBody = null;
		Rigidbody toBody = null;
		int arcCount = 0;
		Color col = default(Color);
		float arcWidth = 0.5f;
		System.Collections.Generic.Dictionary<string, long[]> reasons = null;
		// Selection view: blue arcs stop at 16; yellow and orange share the count up to 32.
		if (currentSelectionID > -1)
		{
			if (ArrowConnectionsOn)
			{
				long[] sourceSelectedArcs = Solver._instance.newGameInstance.sourceSelectedArcs;
				if (sourceSelectedArcs.Length > 0)
				{
					col = Color.blue;
					// Pairs whose ends differ in height by more than 7, such as a robot still in
					// the air, are skipped.
					for (int i = 0; i < sourceSelectedArcs.Length && arcCount < 16; i += 2)
					{
						fromBody = getBody(sourceSelectedArcs[i]);
						toBody = getBody(sourceSelectedArcs[i + 1]);
						if (toBody == null || fromBody == null)
						{
							continue;
						}
						if (!(Mathf.Abs(toBody.transform.position.y - fromBody.transform.position.y) <= 7f))
						{
							continue;
						}
						arcCount++;
						addArc(fromBody.transform, toBody.transform, arcWidth, col, 0.9f);
					}
				}
				long[] destSelectedArcs = Solver._instance.newGameInstance.destSelectedArcs;
				if (destSelectedArcs.Length > 0)
				{
					col = Color.yellow;
					for (int i = 0; i < destSelectedArcs.Length && arcCount < 32; i += 2)
					{
						fromBody = getBody(destSelectedArcs[i]);
						toBody = getBody(destSelectedArcs[i + 1]);
						if (toBody == null || fromBody == null)
						{
							continue;
						}
						if (!(Mathf.Abs(toBody.transform.position.y - fromBody.transform.position.y) <= 7f))
						{
							continue;
						}
						arcCount++;
						addArc(fromBody.transform, toBody.transform, arcWidth, col, 0.9f);
					}
				}
				long[] destSelectedIndArcs = Solver._instance.newGameInstance.destSelectedIndArcs;
				if (destSelectedIndArcs.Length > 0)
				{
					col = new Color(1f, 0.6f, 0f);
					for (int i = 0; i < destSelectedIndArcs.Length && arcCount < 32; i += 2)
					{
						fromBody = getBody(destSelectedIndArcs[i]);
						toBody = getBody(destSelectedIndArcs[i + 1]);
						if (toBody == null || fromBody == null)
						{
							continue;
						}
						if (!(Mathf.Abs(toBody.transform.position.y - fromBody.transform.position.y) <= 7f))
						{
							continue;
						}
						arcCount++;
						addArc(fromBody.transform, toBody.transform, arcWidth, col, 0.9f);
					}
				}
			}
		}
		else
		{
			// Robot lights are repainted only when the step differs from the one last connected.
			if (lastConnectStepNum != stepNum)
			{
				recolor = true;
			}
			if (stepNum < Solver._instance.newGameInstance.TotalConstraints())
			{
				reasons = Solver._instance.newGameInstance.GetNewReasons(stepNum);
			}
			if (!RuntimeServices.EqualityOperator(reasons, null) && ArrowConnectionsOn)
			{
				for (int j = 0; j < linkHiliteList.Length; j++)
				{
					arcCount = 0;
					string hiliteKey = linkHiliteList[j];
					// The wstep2 group is left out when the step would create more than 5 links
					// (10 pair entries), to reduce clutter.
					if (reasons.ContainsKey("newLinks") && hiliteKey == "wstep2" && reasons["newLinks"].Length > 10)
					{
						continue;
					}
					if (!reasons.ContainsKey(hiliteKey))
					{
						continue;
					}
					long[] reasonLinks = reasons[hiliteKey];
					// Each group walks at most 12 pairs and stops after its 9th arc.
					for (int i = 0; i < reasonLinks.Length && arcCount < 12; i += 2)
					{
						arcWidth = 0.5f;
						float timing = 0f;
						switch (hiliteKey)
						{
						case "vstep1":
							if (recolor)
							{
								colorBody = getBody(reasonLinks[i]);
								if (colorBody != null)
								{
									colorChildren(colorBody.transform, colorList[0]);
								}
								colorBody = getBody(reasonLinks[i + 1]);
								if (colorBody != null)
								{
									colorChildren(colorBody.transform, colorList[1]);
								}
							}
							col = colorList[0];
							// vstep1 grows from the start of the reveal; the others wait for their
							// stepTiming slot. Example: stepTiming[1] = 1 and 1.5 s elapsed draw
							// vstep2 half grown.
							timing = Mathf.Max(0f, Mathf.Min(1f, revealElapsed));
							break;
						case "vstep2":
							if (recolor)
							{
								colorBody = getBody(reasonLinks[i]);
								if (colorBody != null)
								{
									colorChildren(colorBody.transform, colorList[1]);
								}
								colorBody = getBody(reasonLinks[i + 1]);
								if (colorBody != null)
								{
									colorChildren(colorBody.transform, colorList[7]);
								}
							}
							col = colorList[1];
							timing = Mathf.Max(0f, Mathf.Min(1f, revealElapsed - stepTiming[1]));
							break;
						case "wstep1":
							if (recolor)
							{
								colorBody = getBody(reasonLinks[i]);
								if (colorBody != null)
								{
									colorChildren(colorBody.transform, colorList[3]);
								}
								colorBody = getBody(reasonLinks[i + 1]);
								if (colorBody != null)
								{
									colorChildren(colorBody.transform, colorList[7]);
								}
							}
							col = colorList[3];
							timing = Mathf.Max(0f, Mathf.Min(1f, revealElapsed - stepTiming[3]));
							break;
						case "wstep2":
							if (recolor)
							{
								colorBody = getBody(reasonLinks[i]);
								if (colorBody != null)
								{
									colorChildren(colorBody.transform, colorList[2]);
								}
								colorBody = getBody(reasonLinks[i + 1]);
								if (colorBody != null)
								{
									colorChildren(colorBody.transform, colorList[7]);
								}
							}
							col = colorList[5];
							timing = Mathf.Max(0f, Mathf.Min(1f, revealElapsed - stepTiming[2]));
							break;
						default:
							col = colorList[6];
							arcWidth = 0.25f;
							// Any other key is drawn only where it touches the robot in
							// selectedID, and waits for the last delay.
							timing = ((reasonLinks[i] == selectedID || reasonLinks[i + 1] == selectedID) ? Mathf.Max(0f, Mathf.Min(1f, revealElapsed - stepTiming[4])) : 0f);
							break;
						}
						// Arcs not yet started are not drawn.
						if (timing <= 0f)
						{
							continue;
						}
						fromBody = getBody(reasonLinks[i]);
						toBody = getBody(reasonLinks[i + 1]);
						if (toBody == null || fromBody == null)
						{
							continue;
						}
						if (!(Mathf.Abs(toBody.transform.position.y - fromBody.transform.position.y) <= 7f))
						{
							continue;
						}
						arcCount++;
						addArc(fromBody.transform, toBody.transform, arcWidth, col, timing);
						if (arcCount > 8)
						{
							break;
						}
					}
				}
			}
		}
		if (GUICursor.rollID > -1)
		{
			Rigidbody body = getBody(GUICursor.rollID);
			if (body != null)
			{
				long[] allLinks = Solver._instance.newGameInstance.PointsTo();
				arcCount = 0;
				for (int i = 0; i < allLinks.Length; i += 2)
				{
					bool touchesHovered = false;
					if (allLinks[i] == GUICursor.rollID)
					{
						touchesHovered = true;
						fromBody = body;
						toBody = getBody(allLinks[i + 1]);
					}
					if (allLinks[i + 1] == GUICursor.rollID)
					{
						touchesHovered = true;
						fromBody = getBody(allLinks[i]);
						toBody = body;
					}
					if (!touchesHovered || fromBody == null || toBody == null)
					{
						continue;
					}
					if (!(Mathf.Abs(toBody.transform.position.y - fromBody.transform.position.y) <= 7f))
					{
						continue;
					}
					col = colorList[6];
					arcWidth = 0.25f;
					// Hovered links lower both robots' mass to 0.25.
					fromBody.mass = 0.25f;
					toBody.mass = 0.25f;
					arcCount++;
					// Hover arcs grow over one second from when the hover began.
					float hoverTiming = Mathf.Min(1f, Time.time - rollNodeIDTime);
					if (!(hoverTiming >= 0f))
					{
						hoverTiming = 1f;
					}
					addArc(fromBody.transform, toBody.transform, arcWidth, col, hoverTiming);
					if (arcCount > 8)
					{
						break;
					}
				}
			}
		}
		// The step's new links are drawn in red at width 1 once the final delay has passed, up to
		// 32 arcs.
		float newLinkTiming = Mathf.Max(0f, Mathf.Min(1f, revealElapsed - stepTiming[4]));
		if (!RuntimeServices.EqualityOperator(reasons, null) && reasons.ContainsKey("newLinks"))
		{
			long[] newLinkPairs = reasons["newLinks"];
			if (newLinkPairs.Length > 0 && !(newLinkTiming <= 0f))
			{
				col = colorList[7];
				arcCount = 0;
				for (int i = 0; arcCount < 32 && i < newLinkPairs.Length; i += 2)
				{
					fromBody = getBody(newLinkPairs[i]);
					toBody = getBody(newLinkPairs[i + 1]);
					arcWidth = 1f;
					if (fromBody != null && toBody != null)
					{
						if (!(Mathf.Abs(toBody.transform.position.y - fromBody.transform.position.y) <= 7f))
						{
							continue;
						}
						addArc(fromBody.transform, toBody.transform, arcWidth, col, newLinkTiming);
						arcCount++;
					}
				}
			}
		}
		drawSegments();
	}

	/// <summary>
	/// Lays landing markers in a spiral around the point under the screen centre, one per
	/// unallocated variable up to maxRobotCount. It then sets zoomStop from that count.
	/// </summary>
	private void sprinkleRes()
	{
		Transform energyRes = findRes("R_Energy");
		GameObject marker = null;
		RaycastHit hitInfo = default(RaycastHit);
		Vector3 rayStart = default(Vector3);
		Vector3 center = standardviewOffset;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(new UnityEngine.Vector2((float)(Screen.width / 2), (float)(Screen.height / 2))), out hitInfo, 1000f))
		{
			center = hitInfo.point + standardviewOffset;
			center.y = 0f;
		}
		int angle = 0;
		// Each marker starts at radius 6 × sqrt(i) (marker 4 starts at 12). Each try adds 0.25 to
		// the radius and one radian to the angle, for up to 150 tries, until the ray lands on
		// "Plane".
		for (int i = 0; i < Mathf.Min(maxRobotCount, Solver._instance.newGameInstance.UnallocatedVariables()); i++)
		{
			bool placed = false;
			int triesLeft = 150;
			float radius = Mathf.Sqrt(i * 36);
			while (!placed && triesLeft-- > 0)
			{
				rayStart = new Vector3(radius * Mathf.Cos(angle), 200f, radius * Mathf.Sin(angle)) + center;
				angle++;
				radius += 0.25f;
				Physics.Raycast(rayStart, Vector3.down, out hitInfo, 1000f);
				if (hitInfo.transform.name == "Plane")
				{
					placed = true;
				}
			}
			// After 150 failed tries the marker is still placed at the last ray hit.
			if (!placed)
			{
				print("Can't place the landing marker");
			}
			marker = (GameObject)UnityEngine.Object.Instantiate(energyRes.gameObject, hitInfo.point + Vector3.up * 0.25f, Quaternion.identity);
			marker.transform.localScale = new Vector3(2f, 2f, 2f);
			resList.Add(marker.transform);
		}
		// zoomStop = 15 + 2n with n capped at 20, clamped to [40, 120]. Example: 20 markers give
		// 55 and 5 give 25, raised to 40.
		zoomStop = Mathf.Min(Mathf.Max(40, 15 + 2 * Mathf.Min(Solver._instance.newGameInstance.UnallocatedVariables(), maxRobotCount)), 120f);
	}

	/// <summary>
	/// Returns the resource with that name, or the last resource when none matches.
	/// </summary>
	private Transform findRes(string resName)
	{
		for (int i = 0; i < resources.Length; i++)
		{
			if (resName == resources[i].name)
			{
				return resources[i];
			}
		}
		return resources[resources.Length - 1];
	}

	/// <summary>
	/// Picks a landing target for a robot. A hovered object whose name is longer than 10 characters
	/// wins if it can be found. Otherwise the nearest marker is used and taken out of resList, so
	/// no second robot claims it.
	/// </summary>
	public virtual Transform findNear(Transform aTrans)
	{
		Transform nearest = null;
		if (GUICursor.rolling.Length > 10)
		{
			GameObject rolledObject = GameObject.Find(GUICursor.rolling);
			if (rolledObject != null)
			{
				nearest = rolledObject.transform;
			}
			if (nearest != null)
			{
				return nearest;
			}
		}
		float nearestDistance = 10000f;
		for (int i = 0; i < resList.Count; i++)
		{
			if (resList[i] != null)
			{
				float magnitude = (aTrans.position - resList[i].position).magnitude;
				if (!(magnitude >= nearestDistance))
				{
					nearestDistance = magnitude;
					nearest = resList[i];
				}
			}
		}
		if (nearest != null)
		{
			killRes(nearest);
		}
		return nearest;
	}

	/// <summary>
	/// True when the transform is one of the unclaimed markers.
	/// </summary>
	public static bool FindRes(Transform inObj)
	{
		for (int i = 0; i < _instance.resList.Count; i++)
		{
			if (_instance.resList[i] == inObj)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Picks a random destination among pointsToGraph links that start at anID, or null when there
	/// are none.
	/// </summary>
	public virtual Transform findChild(long anID)
	{
		System.Collections.Generic.List<long> childIDs = new System.Collections.Generic.List<long>();
		for (int i = 0; i < pointsToGraph.Length; i += 2)
		{
			if (pointsToGraph[i] == anID)
			{
				childIDs.Add(pointsToGraph[i + 1]);
			}
		}
		return (childIDs.Count <= 0) ? null : getBody(childIDs[UnityEngine.Random.Range(0, childIDs.Count)]).transform;
	}

	/// <summary>
	/// Removes only the first matching marker from resList; the object itself stays in the scene.
	/// </summary>
	public virtual void killRes(Transform tTran)
	{
		for (int i = 0; i < resList.Count; i++)
		{
			if (resList[i] == tTran)
			{
				resList.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Joins the values with a space after each one, including the last.
	/// </summary>
	public virtual string arrayToString(long[] alist)
	{
		int count = alist.Length;
		string result = string.Empty;
		for (int i = 0; i < count; i++)
		{
			result = RuntimeServices.op_Addition(result, RuntimeServices.op_Addition(alist[i].ToString(), " "));
		}
		return result;
	}

	/// <summary>
	/// Adds to the efficiency percentage. A negative change floors it at 50, and any result is
	/// capped at 100. Example: 60 - 15 gives 50, and 95 + 10 gives 100.
	/// </summary>
	public static void addEfficiency(int tInt)
	{
		_instance.factoryEfficiency = _instance.factoryEfficiency + (float)tInt;
		if (!(_instance.factoryEfficiency >= 50f) && tInt < 0)
		{
			_instance.factoryEfficiency = 50f;
		}
		if (!(_instance.factoryEfficiency <= 100f))
		{
			_instance.factoryEfficiency = 100f;
		}
	}

	/// <summary>
	/// Index of the first Rigidbody whose object name matches, or -1.
	/// </summary>
	private int getOneRigid(Rigidbody aVal, System.Collections.Generic.List<Rigidbody> aList)
	{
		for (int i = 0; i < aList.Count; i++)
		{
			if (aList[i].transform.name == aVal.transform.name)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Comma-joined object names; an empty list returns null.
	/// </summary>
	private string deName(System.Collections.Generic.List<Rigidbody> aList)
	{
		string result = null;
		for (int i = 0; i < aList.Count; i++)
		{
			if (i > 0)
			{
				result = RuntimeServices.op_Addition(result, ",");
			}
			result = RuntimeServices.op_Addition(result, aList[i].transform.name);
		}
		return result;
	}

	/// <summary>
	/// Predicts links that synergy groups would add. For every member of each group in
	/// Solver.Synergy, its sources and destinations in the current plus future links are offered to
	/// every other member. Pairs already present are dropped. Example: group {1, 2} with 5→1 offers
	/// 5→2 and 5→1, and only 5→2 survives.
	/// </summary>
	private long[] synergyUpdate(long[] futureConnections)
	{
		long[] pointsTo = joinlists(pointsToGraph, futureConnections);
		int count = Solver._instance.Synergy.Count;
		UnityScript.Lang.Array futureLinks = new UnityScript.Lang.Array();
		for (int i = 0; i < count; i++)
		{
			System.Collections.Generic.Dictionary<string, object> synergyGroup = Solver._instance.Synergy[i] as System.Collections.Generic.Dictionary<string, object>;
			System.Collections.Generic.List<object> members = synergyGroup["Nodes"] as System.Collections.Generic.List<object>;
			int memberCount = members.Count;
			for (int j = 0; j < memberCount; j++)
			{
				long memberID = Convert.ToInt64(members[j] as string);
				long[] fromNodes = findFromOtherNodes(memberID, pointsTo);
				int fromCount = fromNodes.Length;
				long[] toNodes = findToOtherNodes(memberID, pointsTo);
				int toCount = toNodes.Length;
				for (int k = 0; k < memberCount; k++)
				{
					long otherID = Convert.ToInt64(members[k] as string);
					for (int l = 0; l < fromCount; l++)
					{
						if (fromNodes[l] != otherID)
						{
							futureLinks.Add(fromNodes[l]);
							futureLinks.Add(otherID);
						}
					}
					for (int m = 0; m < toCount; m++)
					{
						if (toNodes[m] != otherID)
						{
							futureLinks.Add(otherID);
							futureLinks.Add(toNodes[m]);
						}
					}
				}
			}
		}
		// Only pairs already in pointsTo are filtered out; repeated new pairs are kept.
		int pointsToLength = pointsTo.Length;
		UnityScript.Lang.Array added = new UnityScript.Lang.Array();
		for (int n = 0; n < futureLinks.length; n += 2)
		{
			long fromID = RuntimeServices.UnboxInt64(futureLinks[n]);
			long toID = RuntimeServices.UnboxInt64(futureLinks[n + 1]);
			bool exists = false;
			for (int pairIndex = 0; pairIndex < pointsToLength; pairIndex += 2)
			{
				if (pointsTo[pairIndex] == fromID && pointsTo[pairIndex + 1] == toID)
				{
					exists = true;
					break;
				}
			}
			if (!exists)
			{
				added.Add(fromID, toID);
			}
		}
		return (long[])added.ToBuiltin(typeof(long));
	}

	/// <summary>
	/// Distinct sources of links into srcNode, in order of first appearance.
	/// </summary>
	private long[] findFromOtherNodes(long srcNode, long[] connectionList)
	{
		UnityScript.Lang.Array found = new UnityScript.Lang.Array();
		for (int i = 0; i < connectionList.Length; i += 2)
		{
			if (srcNode == connectionList[i + 1])
			{
				bool seen = false;
				int length = found.length;
				for (int j = 0; j < length; j++)
				{
					if (RuntimeServices.EqualityOperator(found[j], connectionList[i]))
					{
						seen = true;
						break;
					}
				}
				if (!seen)
				{
					found.Add(connectionList[i]);
				}
			}
		}
		return found.ToBuiltin(typeof(long)) as long[];
	}

	/// <summary>
	/// Distinct destinations of links out of srcNode, in order of first appearance.
	/// </summary>
	private long[] findToOtherNodes(long srcNode, long[] connectionList)
	{
		UnityScript.Lang.Array found = new UnityScript.Lang.Array();
		for (int i = 0; i < connectionList.Length; i += 2)
		{
			if (srcNode == connectionList[i])
			{
				bool seen = false;
				int length = found.length;
				for (int j = 0; j < length; j++)
				{
					if (RuntimeServices.EqualityOperator(found[j], connectionList[i + 1]))
					{
						seen = true;
						break;
					}
				}
				if (!seen)
				{
					found.Add(connectionList[i + 1]);
				}
			}
		}
		return found.ToBuiltin(typeof(long)) as long[];
	}

	/// <summary>
	/// Returns a new array holding the left values followed by the right values.
	/// </summary>
	private long[] joinlists(long[] leftside, long[] rightside)
	{
		UnityScript.Lang.Array joined = new UnityScript.Lang.Array();
		int leftLength = leftside.Length;
		int i;
		for (i = 0; i < leftLength; i++)
		{
			joined.Add(leftside[i]);
		}
		int rightLength = rightside.Length;
		for (i = 0; i < rightLength; i++)
		{
			joined.Add(rightside[i]);
		}
		return joined.ToBuiltin(typeof(long)) as long[];
	}

	/// <summary>
	/// Lays robots out around the selected one. With sorting off it only labels similar robots and
	/// lights those at or above the threshold. With sorting on it fills the grid: the selection at
	/// (25, 20), robots linking into it in column 27, its targets in 23, indirect targets in 21,
	/// similar robots near (25, 19), and the rest in an overflow block. Each robot is then sent to
	/// its cell.
	/// </summary>
	private void ArrangeForSynergy()
	{
		UnityEngine.Vector2 coord = default(UnityEngine.Vector2);
		Rigidbody body = null;
		Vector3 rayStart = default(Vector3);
		System.Collections.Generic.Dictionary<long, int> similar = null;
		if (!arrangeOn)
		{
			BroadcastMessage("ClearPointValue", string.Empty, SendMessageOptions.DontRequireReceiver);
			similar = Solver._instance.newGameInstance.findSimilarNodes(currentSelectionID, similarity);
			similarCount = 0;
			foreach (System.Collections.Generic.KeyValuePair<long, int> keyValuePair in similar)
			{
				body = getBody(keyValuePair.Key);
				if (body != null)
				{
					body.transform.SendMessage("ShowPointValue", RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, keyValuePair.Value), "%"));
					if (keyValuePair.Value >= similarity)
					{
						similarCount++;
						colorChildren(body.transform, colorList[7]);
					}
				}
			}
			return;
		}
		// Nothing is moved without a selection or while in synergy mode.
		if (currentSelectionID == -1 || SynergyMode)
		{
			return;
		}
		// The layout replaces the step reveal, so the reveal timer is cleared.
		constRevealTime = -1f;
		long centreID = currentSelectionID;
		getBody(currentSelectionID).transform.SendMessage("ShowPointValue", string.Empty);
		grid = new System.Collections.Generic.Dictionary<int, long>();
		openNodes = new System.Collections.Generic.List<long>(nodeList);
		usedNodes = new System.Collections.Generic.List<long>();
		long[] sourceArcs = Solver._instance.newGameInstance.DirectTargetingArcs(centreID);
		long[] targetArcs = Solver._instance.newGameInstance.DirectTargetingToArcs(centreID);
		long[] indirectArcs = Solver._instance.newGameInstance.IndirectTargetingToArcs(centreID);
		swapIntoGrid(CoordToInt(25, 20), centreID);
		GetAndRemove(centreID);
		int idCount = sourceArcs.Length;
		if (idCount != 0)
		{
			int placed = 0;
			for (int i = 0; i < idCount; i += 2)
			{
				body = getBody(sourceArcs[i]);
				if (body != null)
				{
					body.transform.SendMessage("ShowPointValue", string.Empty);
					colorChildren(body.transform, colorList[3]);
					if (placed < 8)
					{
						if (GetAndRemove(sourceArcs[i]))
						{
							// Row = 21 - (2 × placed - idCount / 4) / 3 in integer arithmetic.
							// Example: with idCount 8, placed 0 to 2 all give 21 and placed 3
							// gives 20. Shared cells are resolved by swapIntoGrid moving the
							// earlier occupant.
							swapIntoGrid(CoordToInt(27, 21 - (placed * 2 - idCount / 4) / 3), sourceArcs[i]);
							placed++;
						}
					}
					else if (GetAndRemove(sourceArcs[i]))
					{
						// After 8 robots, each goes to the nearest empty cell around the group's
						// column, alternating between searching up and down.
						swapIntoGrid(CoordToInt(FindEmptyGrid(new UnityEngine.Vector2(27f, 21f), placed % 2 == 0)), sourceArcs[i]);
						placed++;
					}
				}
			}
		}
		idCount = targetArcs.Length;
		if (idCount != 0)
		{
			int placed = 0;
			for (int i = 0; i < idCount; i += 2)
			{
				body = getBody(targetArcs[i + 1]);
				if (body != null)
				{
					body.transform.SendMessage("ShowPointValue", string.Empty);
					colorChildren(body.transform, colorList[0]);
					if (placed < 8)
					{
						if (GetAndRemove(targetArcs[i + 1]))
						{
							swapIntoGrid(CoordToInt(23, 21 - (placed * 2 - idCount / 4) / 3), targetArcs[i + 1]);
							placed++;
						}
					}
					else if (GetAndRemove(targetArcs[i + 1]))
					{
						swapIntoGrid(CoordToInt(FindEmptyGrid(new UnityEngine.Vector2(23f, 21f), placed % 2 == 0)), targetArcs[i + 1]);
						placed++;
					}
				}
			}
		}
		idCount = indirectArcs.Length;
		if (idCount != 0)
		{
			int placed = 0;
			for (int i = 0; i < idCount; i += 2)
			{
				body = getBody(indirectArcs[i + 1]);
				if (body != null)
				{
					body.transform.SendMessage("ShowPointValue", string.Empty);
					colorChildren(body.transform, colorList[1]);
					if (placed < 8)
					{
						if (GetAndRemove(indirectArcs[i + 1]))
						{
							swapIntoGrid(CoordToInt(21, 21 - (placed * 2 - idCount / 4) / 3), indirectArcs[i + 1]);
							placed++;
						}
					}
					else if (GetAndRemove(indirectArcs[i + 1]))
					{
						swapIntoGrid(CoordToInt(FindEmptyGrid(new UnityEngine.Vector2(21f, 21f), placed % 2 == 0)), indirectArcs[i + 1]);
						placed++;
					}
				}
			}
		}
		BroadcastMessage("ClearPointValue", string.Empty, SendMessageOptions.DontRequireReceiver);
		similar = Solver._instance.newGameInstance.findSimilarNodes(currentSelectionID, similarity);
		int similarPlaced = 1;
		similarCount = 0;
		foreach (System.Collections.Generic.KeyValuePair<long, int> keyValuePair in similar)
		{
			body = getBody(keyValuePair.Key);
			if (body != null)
			{
				body.transform.SendMessage("ShowPointValue", RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, keyValuePair.Value), "%"));
				if (keyValuePair.Value >= similarity)
				{
					similarCount++;
					colorChildren(body.transform, colorList[7]);
				}
			}
			// GetAndRemove stops a robot already placed in an earlier group from being placed
			// twice.
			if (GetAndRemove(keyValuePair.Key) && body != null)
			{
				swapIntoGrid(CoordToInt(FindEmptyGrid(new UnityEngine.Vector2(25f, 19f), similarPlaced % 2 == 0)), keyValuePair.Key);
				similarPlaced++;
			}
		}
		RaycastHit hitInfo = default(RaycastHit);
		// The layout anchor is fixed on first use from the point under the screen centre; it is
		// reset to zero elsewhere when the view changes.
		if (viewOffset == new Vector3(0f, 0f, 0f) && Physics.Raycast(Camera.main.ScreenPointToRay(new UnityEngine.Vector2((float)(Screen.width / 2), (float)(Screen.height / 2))), out hitInfo, 1000f))
		{
			viewOffset = hitInfo.point + standardviewOffset;
		}
		// Unplaced robots fill a block about sqrt(n) wide. Example: 10 robots give width 3,
		// starting at column 18 and row 20, and wrapping back to column 20 after column 21.
		int blockWidth = (int)Mathf.Floor(Mathf.Sqrt(openNodes.Count));
		int column = 21 - blockWidth;
		int row = 21 - blockWidth / 2;
		for (int j = 0; j < openNodes.Count; j++)
		{
			body = getBody(openNodes[j]);
			if (body != null)
			{
				body.transform.SendMessage("ShowPointValue", string.Empty);
				uncolorChildren(body.transform);
				// Robots on the far side of the anchor go into the mirrored column 49 - column, so
				// column 18 becomes 31.
				coord = ((!(body.transform.position.z > viewOffset.z)) ? new UnityEngine.Vector2(column, row) : new UnityEngine.Vector2(49 - column, row));
				swapIntoGrid(CoordToInt(coord), openNodes[j]);
				column++;
				if (column > 21)
				{
					column = 21 - blockWidth / 2;
					row++;
				}
			}
		}
		foreach (System.Collections.Generic.KeyValuePair<int, long> gridEntry in grid)
		{
			if (gridEntry.Value <= -1)
			{
				continue;
			}
			coord = IntToCoord(gridEntry.Key);
			// Cells are 6 units apart with a 0.35 stretch across columns. Grid x maps to world z
			// and grid y to world x, as the ray start below shows.
			coord.x = 6f * (coord.x - 24f) + 0.35f * (coord.x - 24f) + tweakViewPosition.x;
			coord.y = 6f * (coord.y - 19f) + tweakViewPosition.y;
			body = getBody(gridEntry.Value);
			if (body != null)
			{
				rayStart = new Vector3(viewOffset.x + coord.y, 400f, viewOffset.z + coord.x);
				Physics.Raycast(rayStart, Vector3.down, out hitInfo, 1000f);
				body.gameObject.SendMessage("setDestination", hitInfo.point + Vector3.up);
			}
		}
	}

	/// <summary>
	/// Lays robots out for the current constraint. The W node goes first in column 23, then the
	/// vstep1, vstep2, wstep2 and wstep1 groups take the following columns, and the V node goes in
	/// the last column. Each non-empty group also delays its reveal by 1.5 s more than the previous
	/// one.
	/// </summary>
	private void arrange()
	{
		// Skipped when sorting is off or when a robot is selected, because ArrangeForSynergy
		// handles that view.
		if (!arrangeOn || currentSelectionID > -1)
		{
			return;
		}
		System.Collections.Generic.Dictionary<string, long[]> newReasons = Solver._instance.newGameInstance.GetNewReasons(stepNum);
		if (RuntimeServices.EqualityOperator(newReasons, null))
		{
			print("arrange Fail, no newReasons");
			return;
		}
		grid = new System.Collections.Generic.Dictionary<int, long>();
		openNodes = new System.Collections.Generic.List<long>(nodeList);
		usedNodes = new System.Collections.Generic.List<long>();
		float revealTime = 2f;
		// The step's reasons must contain vstep1, vstep2, wstep1 and wstep2 keys, since they are
		// read without checks.
		long[] vstep1Links = newReasons["vstep1"];
		long[] wstep1Links = newReasons["wstep1"];
		Rigidbody body = null;
		long vNodeID = Solver._instance.newGameInstance.ConstNodes(stepNum)[0];
		long wNodeID = Solver._instance.newGameInstance.ConstNodes(stepNum)[1];
		int groupColumn = 23;
		int placed = 0;
		// V is taken out of the open list here so it is not placed in a group; it goes in the last
		// column at the end.
		swapIntoGrid(CoordToInt(groupColumn, 20), wNodeID);
		GetAndRemove(vNodeID);
		GetAndRemove(wNodeID);
		// Running reveal times start at 2 s. Example: with only vstep1 and wstep2 non-empty,
		// stepTiming becomes [2, 3.5, 3.5, 5, 5].
		stepTiming[0] = revealTime;
		groupColumn++;
		int idCount = vstep1Links.Length;
		if (idCount > 0)
		{
			revealTime += 1.5f;
		}
		placed = 0;
		for (int i = 0; i < idCount; i += 2)
		{
			if (placed < 4)
			{
				if (GetAndRemove(vstep1Links[i + 1]) && getBody(vstep1Links[i + 1]) != null)
				{
					// Up to 4 robots per group use the row formula, the rest go to the nearest
					// empty cell. Example: idCount 4 gives rows 21, 20, 20 and 19 for placed 0 to
					// 3.
					swapIntoGrid(CoordToInt(groupColumn, 21 - (placed * 2 - idCount / 4) / 3), vstep1Links[i + 1]);
					placed++;
				}
			}
			else if (GetAndRemove(vstep1Links[i + 1]) && getBody(vstep1Links[i + 1]) != null)
			{
				swapIntoGrid(CoordToInt(FindEmptyGrid(new UnityEngine.Vector2(groupColumn, 21f), placed % 2 == 0)), vstep1Links[i + 1]);
				placed++;
			}
		}
		long[] vstep2Links = newReasons["vstep2"];
		idCount = vstep2Links.Length;
		// A group with no links leaves both its column and the running time unchanged.
		stepTiming[1] = revealTime;
		if (idCount > 0)
		{
			revealTime += 1.5f;
			groupColumn++;
			placed = 0;
			for (int i = 0; i < idCount; i += 2)
			{
				if (placed < 4)
				{
					if (GetAndRemove(vstep2Links[i + 1]) && getBody(vstep2Links[i + 1]) != null)
					{
						swapIntoGrid(CoordToInt(groupColumn, 21 - (placed * 2 - idCount / 4) / 3), vstep2Links[i + 1]);
						placed++;
					}
				}
				else if (GetAndRemove(vstep2Links[i + 1]) && getBody(vstep2Links[i + 1]) != null)
				{
					swapIntoGrid(CoordToInt(FindEmptyGrid(new UnityEngine.Vector2(groupColumn, 21f), placed % 2 == 0)), vstep2Links[i + 1]);
					placed++;
				}
			}
		}
		stepTiming[2] = revealTime;
		long[] wstep2Links = newReasons["wstep2"];
		idCount = wstep2Links.Length;
		if (idCount > 0)
		{
			revealTime += 1.5f;
			groupColumn++;
			placed = 0;
			for (int i = 0; i < idCount; i += 2)
			{
				if (placed < 4)
				{
					if (GetAndRemove(wstep2Links[i + 1]) && getBody(wstep2Links[i + 1]) != null)
					{
						swapIntoGrid(CoordToInt(groupColumn, 21 - (placed * 2 - idCount / 4) / 3), wstep2Links[i + 1]);
						placed++;
					}
				}
				else if (GetAndRemove(wstep2Links[i + 1]) && getBody(wstep2Links[i + 1]) != null)
				{
					swapIntoGrid(CoordToInt(FindEmptyGrid(new UnityEngine.Vector2(groupColumn, 21f), placed % 2 == 0)), wstep2Links[i + 1]);
					placed++;
				}
			}
		}
		stepTiming[3] = revealTime;
		idCount = wstep1Links.Length;
		if (idCount > 0)
		{
			revealTime += 1.5f;
			groupColumn++;
			placed = 0;
			for (int i = 0; i < idCount; i += 2)
			{
				if (placed < 4)
				{
					if (GetAndRemove(wstep1Links[i + 1]) && getBody(wstep1Links[i + 1]) != null)
					{
						swapIntoGrid(CoordToInt(groupColumn, 21 - (placed * 2 - idCount / 4) / 3), wstep1Links[i + 1]);
						placed++;
					}
				}
				else if (GetAndRemove(wstep1Links[i + 1]) && getBody(wstep1Links[i + 1]) != null)
				{
					swapIntoGrid(CoordToInt(FindEmptyGrid(new UnityEngine.Vector2(groupColumn, 21f), placed % 2 == 0)), wstep1Links[i + 1]);
					placed++;
				}
			}
		}
		stepTiming[4] = revealTime;
		groupColumn++;
		swapIntoGrid(CoordToInt(groupColumn, 20), vNodeID);
		UnityEngine.Vector2 coord = default(UnityEngine.Vector2);
		Vector3 rayStart = default(Vector3);
		RaycastHit hitInfo = default(RaycastHit);
		if (viewOffset == new Vector3(0f, 0f, 0f) && Physics.Raycast(Camera.main.ScreenPointToRay(new UnityEngine.Vector2((float)(Screen.width / 2), (float)(Screen.height / 2))), out hitInfo, 1000f))
		{
			viewOffset = hitInfo.point + standardviewOffset;
		}
		// Robots outside every group fill the same overflow block as in ArrangeForSynergy.
		int blockWidth = (int)Mathf.Floor(Mathf.Sqrt(openNodes.Count));
		int blockColumn = 21 - blockWidth;
		int blockRow = 21 - blockWidth / 2;
		for (int i = 0; i < openNodes.Count; i++)
		{
			body = getBody(openNodes[i]);
			coord = ((!(body.transform.position.z > viewOffset.z)) ? new UnityEngine.Vector2(blockColumn, blockRow) : new UnityEngine.Vector2(49 - blockColumn, blockRow));
			swapIntoGrid(CoordToInt(coord), openNodes[i]);
			blockColumn++;
			if (blockColumn > 21)
			{
				blockColumn = 21 - blockWidth / 2;
				blockRow++;
			}
		}
		foreach (System.Collections.Generic.KeyValuePair<int, long> keyValuePair in grid)
		{
			if (keyValuePair.Value <= -1)
			{
				continue;
			}
			coord = IntToCoord(keyValuePair.Key);
			// Grid columns are 8 units apart with an extra 0.35 stretch, and shifted by the number
			// of columns used so the layout stays centred. Example: column 25 with groupColumn = 25 gives
			// 8.35 plus the tweak.
			coord.x = 8f * (coord.x - 24f) + 0.35f * (coord.x - 24f) - 0.6f * ((float)groupColumn - 25f) + tweakViewPosition.x;
			// Rows are 8 units apart, counted from row 19.
			coord.y = 8f * (coord.y - 19f) + tweakViewPosition.y;
			body = getBody(keyValuePair.Value);
			if (body != null)
			{
				rayStart = new Vector3(viewOffset.x + coord.y, 400f, viewOffset.z + coord.x);
				Physics.Raycast(rayStart, Vector3.down, out hitInfo, 1000f);
				body.gameObject.SendMessage("setDestination", hitInfo.point + Vector3.up);
			}
		}
	}

	/// <summary>
	/// Builds the JSON-style metrics string sent with a completed level. Performance is 100 for
	/// zero or one click, the percentage under the goal when within it, and a negative percentage
	/// capped at -100 when over. Example: goal 12 gives 25 for 9 clicks, -25 for 15, and -100 for
	/// 30.
	/// </summary>
	private string getPlayerMetrics(int elapsedTime, int inEdgeCount, int inScore)
	{
		string metrics = string.Empty;
		int edgeCount = inEdgeCount;
		if (isRandomLevel)
		{
			edgeCount = HiddenLeveledgeCount;
		}
		float clickRatio = 0f;
		if (userClicks > 0)
		{
			clickRatio = 1f * (float)userClickGoal / (1f * (float)userClicks);
		}
		int performance = 0;
		performance = ((userClicks == 1 || userClicks == 0) ? 100 : ((userClicks <= userClickGoal) ? ((int)(100f * ((float)(userClickGoal - userClicks) * 1f) / ((float)userClickGoal * 1f))) : ((int)(-100f * ((float)Mathf.Min(userClicks - userClickGoal, userClickGoal) * 1f) / ((float)userClickGoal * 1f)))));
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(" \nPlayer performanc=", performance), "\n"));
		metrics = "{";
		metrics = RuntimeServices.op_Addition(metrics, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("\"userclicks\":", userClicks), ", \"clickGoal\":"), userClickGoal), ", \"clickPer\":"), clickRatio), ", \"time\":"), elapsedTime), ", \"edges\":"), edgeCount), ", \"score\":"), inScore));
		metrics = RuntimeServices.op_Addition(metrics, RuntimeServices.op_Addition(", \"performance\":", performance));
		// When isRandomLevel is set and the level id does not start with FAKE_, the metrics carry
		// an autosolved flag and zero synergy in place of the player's synergy total.
		if (isRandomLevel && currFactory.getProp("game_instance").ToString().IndexOf("FAKE_") != 0)
		{
			metrics = RuntimeServices.op_Addition(metrics, ", \"autosolved\":\"1\",\"synergy\":0");
			Debug.Log("ROOMINSTANCE - ALREADY SOLVED LEVEL");
		}
		else
		{
			metrics = RuntimeServices.op_Addition(metrics, RuntimeServices.op_Addition(",\"synergy\":", synergyMinus));
		}
		metrics = RuntimeServices.op_Addition(metrics, "}");
		return metrics;
	}

	/// <summary>
	/// Finishes the round: computes efficiency (floored at 0.75), stores it on the factory and
	/// writes the factory back. It then works out score and metrics and reports the solution,
	/// taking it from the solver's auto-solve fields when the level was auto-solved and from the
	/// player's graph otherwise.
	/// </summary>
	private void saveScore()
	{
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Solver._instance.newGameInstance.xmlStringSolution(), "\n"), Solver._instance.newGameInstance.pointsToGraphAddedXml()), "\n"), Solver._instance.newGameInstance.pointsToGraphDeletedXml()));
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("[saveScore] factory[game_instance] = [", currFactory.getProp("game_instance")), "] factoryid["), currFactory.getProp("factory_id")), "]"));
		float efficiency = computeEfficency();
		if (efficiency < 0.75f)
		{
			efficiency = 0.75f;
			factoryEfficiency = 0.75f;
		}
		currFactory.setProp("efficiency", efficiency);
		computedEfficiency = (int)Mathf.Floor(100f * efficiency);
		GlobalData.PlayerFactories[GlobalData.nSelectedFactory] = currFactory;
		// Edge count and score use the same formulas as the LINKS counter and the report's total.
		int inEdgeCount = (Solver._instance.newGameInstance.PointsTo().Length - startingLinkCount) / 2;
		float score = Mathf.Max(0f, (float)Solver._instance.newGameInstance.PointsTo().Length / 2f + (float)synergyMinus + (float)unstableMinus + (float)linkBonus);
		string playerMetrics = getPlayerMetrics(finalElapsedTimeInt, inEdgeCount, (int)score);
		GameMaster.playSound("detect3");
		Debug.Log(RuntimeServices.op_Addition("strMetrics :", playerMetrics));
		if (Solver._instance.newGameInstance.wasAutoSolved)
		{
			Debug.Log(RuntimeServices.op_Addition("AutoSolveSolution=", Solver._instance.newGameInstance.AutoSolveSolution));
			Debug.Log(RuntimeServices.op_Addition("AutoSolvePTGraphAdd=", Solver._instance.newGameInstance.AutoSolvePTGraphAdd));
			Debug.Log(RuntimeServices.op_Addition("AutoSolvePTGraphDelete=", Solver._instance.newGameInstance.AutoSolvePTGraphDelete));
			GlobalData.DataBaseHandler.gameInstanceSatisfied(currFactory, Solver._instance.newGameInstance.AutoSolveSolution, finalElapsedTimeInt, playerMetrics, Solver._instance.newGameInstance.AutoSolvePTGraphAdd, Solver._instance.newGameInstance.AutoSolvePTGraphDelete);
			return;
		}
		Debug.Log(RuntimeServices.op_Addition("xmlStringSolution=", Solver._instance.newGameInstance.xmlStringSolution()));
		Debug.Log(RuntimeServices.op_Addition("pointsToGraphAddedXml=", Solver._instance.newGameInstance.pointsToGraphAddedXml()));
		Debug.Log(RuntimeServices.op_Addition("pointsToGraphDeletedXml=", Solver._instance.newGameInstance.pointsToGraphDeletedXml()));
		GlobalData.DataBaseHandler.gameInstanceSatisfied(currFactory, Solver._instance.newGameInstance.xmlStringSolution(), finalElapsedTimeInt, playerMetrics, Solver._instance.newGameInstance.pointsToGraphAddedXml(), Solver._instance.newGameInstance.pointsToGraphDeletedXml());
	}

	/// <summary>
	/// Moves node src into a cell. Any cell already holding src is marked -1 (up to 10 passes), and
	/// a current occupant of the target cell is moved to the nearest empty cell above it.
	/// </summary>
	private void swapIntoGrid(int gridPos, long src)
	{
		// FindCoordByNode returns Vector2.zero for "not found", which ends the loop.
		UnityEngine.Vector2 coord = FindCoordByNode(src);
		int passes = 0;
		while (coord != UnityEngine.Vector2.zero && passes++ < 10)
		{
			grid[CoordToInt(coord)] = -1L;
			coord = FindCoordByNode(src);
		}
		if (passes > 9)
		{
			print(RuntimeServices.op_Addition("Endless Loop finding grid ", src));
		}
		coord = IntToCoord(gridPos);
		int occupant = FindNodeAtCoord(coord);
		// A cell holding -1 reads as empty here, so emptied cells are simply overwritten.
		if (occupant > -1)
		{
			coord = FindEmptyGrid(coord, true);
			grid[CoordToInt(coord)] = occupant;
		}
		grid[gridPos] = src;
	}

	/// <summary>
	/// First cell holding the node, or Vector2.zero when it is in none.
	/// </summary>
	private UnityEngine.Vector2 FindCoordByNode(long aNode)
	{
		foreach (System.Collections.Generic.KeyValuePair<int, long> keyValuePair in grid)
		{
			if (aNode == keyValuePair.Value)
			{
				return IntToCoord(keyValuePair.Key);
			}
		}
		return UnityEngine.Vector2.zero;
	}

	/// <summary>
	/// Searches up to 9 rows away, up (smaller y) or down. For row distance i, it tries the same
	/// column, then j columns left, falling back to j columns right when left is taken. It returns
	/// Vector2.zero when nothing is free.
	/// </summary>
	private UnityEngine.Vector2 FindEmptyGrid(UnityEngine.Vector2 aPos, bool searchUp)
	{
		UnityEngine.Vector2 candidate = default(UnityEngine.Vector2);
		for (int i = 1; i < 10; i++)
		{
			for (int j = 0; j < i; j++)
			{
				if (j == 0)
				{
					candidate = new UnityEngine.Vector2(aPos.x, aPos.y + (float)i * ((!searchUp) ? 1 : (-1)));
				}
				else
				{
					candidate = new UnityEngine.Vector2(aPos.x - (float)j, aPos.y + (float)i * ((!searchUp) ? 1 : (-1)));
					if (FindNodeAtCoord(candidate) != -1)
					{
						candidate = new UnityEngine.Vector2(aPos.x + (float)j, aPos.y + (float)i * ((!searchUp) ? 1 : (-1)));
					}
				}
				if (FindNodeAtCoord(candidate) == -1)
				{
					return candidate;
				}
			}
		}
		print("failed to find empty spot:  Impossible!");
		return UnityEngine.Vector2.zero;
	}

	/// <summary>
	/// -1 for a missing key; a cleared cell also returns -1 because it stores that value.
	/// </summary>
	private int FindNodeAtCoord(UnityEngine.Vector2 aPos)
	{
		int key = CoordToInt(aPos);
		return (!grid.ContainsKey(key)) ? (-1) : ((int)grid[key]);
	}

	/// <summary>
	/// Packs a cell as x + 1000 × y. Example: (27, 21) gives 21027, and IntToCoord turns it back
	/// into 27 and 21; x must stay within 0–999.
	/// </summary>
	private int CoordToInt(int x, int y)
	{
		return x + y * 1000;
	}

	private int CoordToInt(UnityEngine.Vector2 aPos)
	{
		return (int)(Mathf.Floor(aPos.x) + Mathf.Floor(aPos.y) * 1000f);
	}

	private UnityEngine.Vector2 IntToCoord(int ind)
	{
		return new UnityEngine.Vector2(ind % 1000, ind / 1000);
	}

	/// <summary>
	/// Moves the first matching ID from openNodes to usedNodes. False means the robot was already
	/// placed in this layout or is not in the scene.
	/// </summary>
	private bool GetAndRemove(long aVal)
	{
		for (int i = 0; i < openNodes.Count; i++)
		{
			if (aVal == openNodes[i])
			{
				usedNodes.Add(openNodes[i]);
				openNodes.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Scores each robot by the mean squared similarity of robots at least 50% alike and returns
	/// the highest. Example: matches of 80 and 60 score (6400 + 3600) / 2 = 5000. Ties keep the
	/// earlier robot, and with no matches at all the first robot is returned.
	/// </summary>
	private long FindBestSynergy()
	{
		long result = nodeList[0];
		float bestScore = 0f;
		for (int i = 0; i < nodeList.Count; i++)
		{
			System.Collections.Generic.Dictionary<long, int> similar = Solver._instance.newGameInstance.findSimilarNodes(nodeList[i], 50);
			if (similar.Count == 0)
			{
				continue;
			}
			float score = 0f;
			foreach (System.Collections.Generic.KeyValuePair<long, int> keyValuePair in similar)
			{
				score += 1f * (float)keyValuePair.Value * (float)keyValuePair.Value / (float)similar.Count;
			}
			if (!(score <= bestScore))
			{
				result = nodeList[i];
				bestScore = score;
			}
		}
		return result;
	}

	/// <summary>
	/// Clears the number label shown above every present robot.
	/// </summary>
	private void clearRobotNumbers()
	{
		for (int i = 0; i < nodeList.Count; i++)
		{
			Rigidbody body = getBody(nodeList[i]);
			body.transform.SendMessage("ShowPointValue", string.Empty);
		}
	}
}
