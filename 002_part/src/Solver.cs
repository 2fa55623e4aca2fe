using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
[System.Serializable]
public class Solver
{
	[System.NonSerialized]
	public static bool isTutorial;
	public string ID;
	[System.NonSerialized]
	public static int tutorialNumber = 10;
	public List<object> Constraints;
	public List<object> Variables;
	public List<object> Pointsto;
	public List<object> Synergy;
	[System.NonSerialized]
	public static Solver _instance;
	public GameInstance newGameInstance;
	[System.NonSerialized]
	public static List<String> demoDayInst;

	public Solver()
	{
		if(RuntimeServices.EqualityOperator(_instance, null))
		_instance = this;
	}

	public static List<String> ConvertConstraint(List<object> C)
	{
		List<String> strList = new List<String>();
		for (int i = 0; i < C.Count; i++)
		{
			// Reads _instance.Constraints rather than C, so C only sets the count; each entry must
			// be a dictionary whose "Constraints" list has at least three items.
			Dictionary<String, object> d = _instance.Constraints[i] as Dictionary<String, object>;
			List<object> list = d["Constraints"] as List<object>;
			strList.Add(list[0].ToString());
			strList.Add(list[1].ToString());
			strList.Add(list[2].ToString());
		}
		return strList;
	}

	public static void SetData(RoomInstance gameInstance, String strData)
	{
		SetData(gameInstance, strData, String.Empty, String.Empty); 
	}

	public static void SetData(RoomInstance gameInstance, String strData, String strDictionary, String strResults)
	{
		_instance.SetDataInst(gameInstance, strData, strDictionary, strResults);
 	}

	public virtual void SetDataInst(RoomInstance gameInstance, String strData, String strDictionary, String strResults)
	{
		_instance.Variables = new List<object>();
		_instance.Constraints = new List<object>();
		bool loadTutorial = false;
		string levelName = string.Empty;
		String levelNumber;

		if (!RuntimeServices.EqualityOperator(GlobalData.PlayerFactories, null))
		{
			// nSelectedFactory must be a valid index into PlayerFactories, or this throws.
			FactoryData currentFactory = GlobalData.PlayerFactories[GlobalData.nSelectedFactory];
			levelNumber		= currentFactory.myName;
		}
		 else
		 {
			// With no factory list the level name holds no "Tutorial", so the bundled Tutorial1
			// text loads as ordinary level data.
			levelNumber		= "sutorial 2";
			strData			= (Resources.Load("Tutorial1") as TextAsset).text;
		 }

		String tutorialFile = null;
		tutorialNumber = 10;
		if (levelNumber.IndexOf("Tutorial") > -1)
		{
			// Only the last character of the name is parsed, so "Tutorial 12" gives 2 and a
			// non-digit ending throws.
			tutorialNumber = Convert.ToInt32(levelNumber.Substring(levelNumber.Length - 1));
			switch (tutorialNumber)
			{
			case 1:
				isTutorial = true;
				GameMaster.tutorialStep = 1;
				break;
			case 2:
				isTutorial = true;
				GameMaster.tutorialStep = 10;
				break;
			case 3:
				isTutorial = false;
				GameMaster.tutorialStep = 20;
				break;
			case 4:
				isTutorial = false;
				GameMaster.tutorialStep = 30;
				break;
			// Other numbers leave isTutorial and tutorialStep as they were, but still need
			// matching Tutorial and TutorialDict resources.
			default:

				break;
			}

			// The dictionary resource name has a space before the number, as in "TutorialDict 3";
			// the level resource has none.
			tutorialFile = (Resources.Load("Tutorial" + tutorialNumber) as TextAsset).text;
			strDictionary = (Resources.Load("TutorialDict " + tutorialNumber) as TextAsset).text;
		}
		 else
		 {
			isTutorial = false;
			tutorialFile = strData;
			if (GlobalData.demoMode || Application.isEditor)
			 {
				// Demo files are loaded once and cached for every later level.
				if (RuntimeServices.EqualityOperator(demoDayInst, null))
				 {
					TextAsset[] uberStrings = Resources.LoadAll<TextAsset>("demoday");
					demoDayInst = new List<String>();
					for (int i = 0; i < uberStrings.Length; i++)
						demoDayInst.Add(uberStrings[i].text);
				}
				// Banks random samples until the total model text reaches 20000 characters; an
				// empty sample adds zero length and never ends the loop.
				for (int c = 0; c < 20000; c += tutorialFile.Length)
				{
					string p	= demoDayInst[UnityEngine.Random.Range(0, demoDayInst.Count)];
					tutorialFile = getElement(p, "model_data");
					strDictionary = getElement(p, "dictionary");
					strResults = getElement(p, "points_to_graph");
					GameInstance.bankGameStrings(tutorialFile, strDictionary, strResults);
					
					// Each sample is banked a second time, wrapped with one made-up memcpy
					// constraint built from its own var-offset uids.
					String strC = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
    				"<upsio-pointer-constraints>\n  " +
					makeFakeMemcpyXML(tutorialFile) + 
					"  </upsio-pointer-constraints>\n";
					Debug.Log(strC);
					
					GameInstance.bankGameStrings(strC, strDictionary, strResults);
				}
				
				// The banked totals replace the single level, and results are cleared so the
				// default empty arcs are used.
				tutorialFile = GameInstance.bankGameInstanceXml;
				strDictionary = GameInstance.bankDictionaryXml;
				strResults = string.Empty;
			}
		}

		// GameInstance receives well-formed empty XML instead of empty strings when results or
		// dictionary are missing.
		if (strResults == string.Empty)
			strResults="<?xml version=\"1.0\" encoding=\"UTF-8\"?><arcs />";
		if (strDictionary == string.Empty)
			strDictionary="<?xml version=\"1.0\" encoding=\"UTF-8\"?><uid-dictionary> </uid-dictionary>";
		String strResults2 = strDictionary;
		
		// Pass new stng to and build a new parser
		_instance.newGameInstance = new GameInstance(tutorialFile,strResults2,strResults);
		_instance.newGameInstance.tutorialNumber = tutorialNumber;
	}

	public static void Load(RoomInstance gameInstance)
	{
		TextAsset uberString = Resources.Load("XML") as TextAsset;
		SetData(gameInstance, uberString.text);
	}

	public static String getElement(String J, String seek)
	{
		// Finds seek, skips to the colon and takes text up to the next quote-comma, skipping two
		// characters to pass ':"'. For "model_data":"ab", gives ab; the last value of an object
		// ends at the quote-brace instead.
		int nMID			= J.IndexOf(seek);
		String r			= string.Empty;
		if (nMID == -1) return r;
		nMID				= J.IndexOf(":", nMID);
		int nMEND			= J.IndexOf("\",", nMID);
		if (nMEND == -1)
			nMEND			= J.IndexOf("\"}", nMID);
		String strMID		= J.Substring(nMID + 2, nMEND - nMID - 2);
		
		strMID				= strMID.Replace("\\n","\n"); 
		strMID				= strMID.Replace("\\\"","\"");
		
		return strMID;
	}

	public static string reQuote(String str)
	{
		return str.Replace("'", "\"");
	}

	public static String makeFakeMemcpyXML(String lastmodel)
	{
		// Random fallback addresses are kept whenever the uids cannot be found or parsed.
		int addr1		= UnityEngine.Random.Range(1000,1000000);
		int addr2		= UnityEngine.Random.Range(1000,1000000);
		int parsed;
		
		// 16 is the length of 'var-offset uid=' plus the opening quote; the end index becomes a
		// length that excludes the closing quote.
		int varValueIndex = 16 + lastmodel.IndexOf("var-offset uid=");
		int varValueEndIndex = lastmodel.IndexOf("/>", varValueIndex) - varValueIndex - 1;
		if (varValueEndIndex > -1 && int.TryParse(lastmodel.Substring(varValueIndex, varValueEndIndex), out parsed))
			addr1 = parsed;
		
		// The second search starts just past the first value, so two different uids are taken in
		// order.
		int varValueIndex2 = 16 + lastmodel.IndexOf("var-offset uid=", varValueIndex + varValueEndIndex + 1);
		int varValueEndIndex2 = lastmodel.IndexOf("/>", varValueIndex2) - varValueIndex2 - 1;
		if (varValueEndIndex2 > -1 && int.TryParse(lastmodel.Substring(varValueIndex2, varValueEndIndex2), out parsed))
			addr2 = parsed;
	
	    return reQuote("<memcpy>\n" +
		    "     <target>\n" +
		    "      <pointer-pair>\n" +
		    "       <address-component>\n" +
		    "        <var-address uid='" + addr1 + "'/>\n" +
		    "       </address-component>\n" +
		    "       <offset-component>\n" +
		    "        <offset>\n" +
		    "         <interval-value lower-bound='0' upper-bound='+oo'/>\n" +
		    "        </offset>\n" +
		    "       </offset-component>\n" +
		    "      </pointer-pair>\n" +
		    "     </target>\n" +
		    "     <source>\n" +
		    "      <pointer-pair>\n" +
		    "       <address-component>\n" +
		    "        <var-address uid='" + addr2 + "'/>\n" +
		    "       </address-component>\n" +
		    "       <offset-component>\n" +
		    "        <offset>\n" +
		    "         <interval-value lower-bound='0' upper-bound='+oo'/>\n" +
		    "        </offset>\n" +
		    "       </offset-component>\n" +
		    "      </pointer-pair>\n" +
		    "     </source>\n" +
		    "     <length>\n" +
		    "      <interval-value lower-bound='-oo' upper-bound='+oo'/>\n" +
		    "     </length>\n" +
		    "    </memcpy>");
	}
}
