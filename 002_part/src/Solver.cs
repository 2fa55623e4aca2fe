/*
 * Builds the GameInstance for the chosen level from model, dictionary and results text. The first
 * Solver constructed becomes the shared instance, and the static SetData and Load calls route to
 * it, so one must exist before they are used. SetDataInst takes tutorial resources when the level
 * name contains "Tutorial"; otherwise, in demo or editor mode, it fills GameInstance's banks with
 * random "demoday" samples, each followed by a generated memcpy constraint built with getElement
 * and makeFakeMemcpyXML.
 */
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
		// Only the first instance becomes _instance; later ones leave it unchanged.
		if(RuntimeServices.EqualityOperator(_instance, null))
		_instance = this;
	}

	/// <summary>
	/// Adds three strings per index, the first three items of the "Constraints" list in entry i of
	/// the shared instance's Constraints, so a count of 2 yields six strings.
	/// </summary>
	public static List<String> ConvertConstraint(List<object> C)
	{
		List<String> strList = new List<String>();
		for (int i = 0; i < C.Count; i++)
		{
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
		String levelNumber;

		if (!RuntimeServices.EqualityOperator(GlobalData.PlayerFactories, null))
		{
			// The level name comes from the factory at GlobalData.nSelectedFactory; without
			// factories, strData is replaced by the "Tutorial1" resource.
			FactoryData currentFactory = GlobalData.PlayerFactories[GlobalData.nSelectedFactory];
			levelNumber		= currentFactory.myName;
		}
		 else
		 {
			levelNumber		= "sutorial 2";
			strData			= (Resources.Load("Tutorial1") as TextAsset).text;
		 }

		String modelData = null;
		tutorialNumber = 10;
		if (levelNumber.IndexOf("Tutorial") > -1)
		{
			// The last character of the name is the tutorial number, so "Tutorial 3" gives 3,
			// clears isTutorial and starts GameMaster.tutorialStep at 20; other numbers keep the
			// current flags.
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
			default:

				break;
			}

			// Model and dictionary then come from resources named by that number, such as
			// "Tutorial3" and "TutorialDict 3".
			modelData = (Resources.Load("Tutorial" + tutorialNumber) as TextAsset).text;
			strDictionary = (Resources.Load("TutorialDict " + tutorialNumber) as TextAsset).text;
		}
		 else
		 {
			isTutorial = false;
			modelData = strData;
			if (GlobalData.demoMode || Application.isEditor)
			 {
				// Demo samples are read once and cached in the static demoDayInst for later calls.
				if (RuntimeServices.EqualityOperator(demoDayInst, null))
				 {
					TextAsset[] demoFiles = Resources.LoadAll<TextAsset>("demoday");
					demoDayInst = new List<String>();
					for (int i = 0; i < demoFiles.Length; i++)
						demoDayInst.Add(demoFiles[i].text);
				}
				// The counter grows by the length of each sampled model, so samples are banked
				// until their model text adds up to at least 20000 characters.
				for (int totalLength = 0; totalLength < 20000; totalLength += modelData.Length)
				{
					string sample	= demoDayInst[UnityEngine.Random.Range(0, demoDayInst.Count)];
					modelData = getElement(sample, "model_data");
					strDictionary = getElement(sample, "dictionary");
					strResults = getElement(sample, "points_to_graph");
					GameInstance.bankGameStrings(modelData, strDictionary, strResults);
					
					// Each sample is banked a second time as a one-constraint document whose
					// memcpy links two uids read from that sample's model.
					String fakeConstraintXml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
    				"<upsio-pointer-constraints>\n  " +
					makeFakeMemcpyXML(modelData) + 
					"  </upsio-pointer-constraints>\n";
					Debug.Log(fakeConstraintXml);
					
					GameInstance.bankGameStrings(fakeConstraintXml, strDictionary, strResults);
				}
				
				// The level then uses the accumulated banks rather than any single sample, with
				// empty results.
				modelData = GameInstance.bankGameInstanceXml;
				strDictionary = GameInstance.bankDictionaryXml;
				strResults = string.Empty;
			}
		}

		// Empty results or dictionary text become a minimal XML document with an empty arcs or
		// uid-dictionary root.
		if (strResults == string.Empty)
			strResults="<?xml version=\"1.0\" encoding=\"UTF-8\"?><arcs />";
		if (strDictionary == string.Empty)
			strDictionary="<?xml version=\"1.0\" encoding=\"UTF-8\"?><uid-dictionary> </uid-dictionary>";
		
		// Pass new stng to and build a new parser
		_instance.newGameInstance = new GameInstance(modelData,strDictionary,strResults);
		// The chosen tutorial number, 10 outside tutorials, is handed to the new instance.
		_instance.newGameInstance.tutorialNumber = tutorialNumber;
	}

	public static void Load(RoomInstance gameInstance)
	{
		// Uses the "XML" text resource as level data; SetDataInst may still replace it as
		// described above.
		TextAsset uberString = Resources.Load("XML") as TextAsset;
		SetData(gameInstance, uberString.text);
	}

	public static String getElement(String json, String seek)
	{
		// Finds seek, skips to the colon and takes text up to the next quote-comma, skipping two
		// characters to pass ':"'. For "model_data":"ab", gives ab; the last value of an object
		// ends at the quote-brace instead.
		int start			= json.IndexOf(seek);
		if (start == -1) return string.Empty;
		start				= json.IndexOf(":", start);
		int end			= json.IndexOf("\",", start);
		if (end == -1)
			end			= json.IndexOf("\"}", start);
		String value		= json.Substring(start + 2, end - start - 2);
		
		// Unescapes JSON newline and quote sequences; other escapes stay as written.
		value				= value.Replace("\\n","\n"); 
		value				= value.Replace("\\\"","\"");
		
		return value;
	}

	public static string reQuote(String str)
	{
		return str.Replace("'", "\"");
	}

	public static String makeFakeMemcpyXML(String lastmodel)
	{
		// Integer Random.Range excludes its upper bound, so fallback uids run from 1000 to 999999.
		int addr1		= UnityEngine.Random.Range(1000,1000000);
		int addr2		= UnityEngine.Random.Range(1000,1000000);
		int parsed;
		
		// Adding 16 skips the 15-character pattern and its opening quote; the length stops one
		// short of "/>" to drop the closing quote, so var-offset uid="42"/> yields 42.
		int varValueIndex = 16 + lastmodel.IndexOf("var-offset uid=");
		int varValueEndIndex = lastmodel.IndexOf("/>", varValueIndex) - varValueIndex - 1;
		if (varValueEndIndex > -1 && int.TryParse(lastmodel.Substring(varValueIndex, varValueEndIndex), out parsed))
			addr1 = parsed;
		
		// The second search starts at the first tag's "/>", so it finds the next var-offset.
		int varValueIndex2 = 16 + lastmodel.IndexOf("var-offset uid=", varValueIndex + varValueEndIndex + 1);
		int varValueEndIndex2 = lastmodel.IndexOf("/>", varValueIndex2) - varValueIndex2 - 1;
		if (varValueEndIndex2 > -1 && int.TryParse(lastmodel.Substring(varValueIndex2, varValueEndIndex2), out parsed))
			addr2 = parsed;
	
	    // The template writes attributes with apostrophes, which reQuote turns into double quotes.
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
