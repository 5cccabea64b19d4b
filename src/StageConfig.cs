/*
 * Reads the bundled stage_config text resource once, on first access to Instance, and builds up to
 * eight cities, each holding stages that in turn hold substages. The constructor walks the file
 * line by line. Two flags act as a three-level state machine: city tags, then stage tags, then
 * substage tags. Each closing tag stores the finished object in its parent and steps back out one
 * level. Each value is cut from between an opening and a closing tag on a single line by
 * GetStringOfTag. The getters then look up parsed values by city index, zero-based stage index and
 * zero-based substage index.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Linq;

public class StageConfig {

	/// <summary>
	/// Slot that city-level tags write into; it starts at zero and moves on at each &lt;/city line,
	/// so the Nth city block fills slot N-1.
	/// </summary>
	private int cityID;
	/// <summary>
	/// Fixed capacity of eight cities; slots the file never reaches stay null, and a ninth
	/// &lt;city&gt; line would index past the end.
	/// </summary>
	private City[] city = new City[8];
	private StageConfig(){
		// The whole file is split on newline only, so each tag and its value must sit together on
		// one line.
		TextAsset myFile = (TextAsset)Resources.Load ("stage_config");

		Stage curStage = null;
		SubStage curSubStage = null;
		
		// Neither flag set means city-level tags, isStage alone means stage tags, and both set
		// means substage tags.
		bool isStage = false;
		bool isSubStage = false;
		
		int stageIndex = 0;
		int subStageIndex = 0;
		
		char[] splitArray = new char[1] {'\n'};
		string[] line = myFile.text.Split(splitArray);
		// A line that matches no tag in the current mode, including a blank line, logs two errors
		// and is otherwise skipped.
		foreach (string str in line) {
			if (!isStage) {

				if(str.Contains("<city")){
					city[cityID]=new City();
				}
				else if(str.Contains("</city")){
					cityID++;
				}

				else if (str.Contains ("<name")) {
					city[cityID].Name = GetStringOfTag(str, "name");
				}

				else if (str.Contains ("<num_stages")) {
					int stageCount = Convert.ToInt32(GetStringOfTag(str, "num_stages"));
					city[cityID].InitStages(stageCount);
				} else if (str.Contains("<stage")) {
					// The new Stage is attached to the city only at its </stage> line, under the
					// id read inside the block.
					isStage = true;
					curStage = new Stage();
				} else {
					Debug.LogError("Strange ident found");
					Debug.LogError(str);
				}
			
			} else if (!isSubStage) {
				if (str.Contains ("<id")) {
					// File ids start at 1, so id 1 lands in index 0, and the getters take
					// zero-based stage numbers.
					stageIndex = Convert.ToInt32 (GetStringOfTag (str, "id"));
					// shift input base
					stageIndex--;
				} else if (str.Contains ("<speed>")) {
					// The branch test includes the closing bracket so that <speed_increase_time>
					// and <speed_increase_value> lines do not match here.
					curStage.StartSpeed = (float)Convert.ToDouble(GetStringOfTag(str, "speed"), CultureInfo.InvariantCulture);
				} else if (str.Contains("<speed_increase_time>")) {
					curStage.SpeedIncreaseTime = (float)Convert.ToDouble(GetStringOfTag(str, "speed_increase_time"), CultureInfo.InvariantCulture);
				} else if (str.Contains("<speed_increase_value>")) {
					curStage.SpeedIncreaseValue = (float)Convert.ToDouble(GetStringOfTag(str, "speed_increase_value"), CultureInfo.InvariantCulture);
				} else if (str.Contains("<num_substages")) {
					int count = Convert.ToInt32(GetStringOfTag(str, "num_substages"));
					curStage.SetStageCount(count);
				} else if (str.Contains("<challange_object")) {
					string obj = GetStringOfTag(str, "challange_object");
					curStage.ChallangeObject = obj;
				} else if (str.Contains("<challange_count")) {
					int count = Convert.ToInt32(GetStringOfTag(str, "challange_count"));
					curStage.ChallangeCount = count;
				}else if (str.Contains ("<substage>")) {					
					isSubStage = true;
					curSubStage = new SubStage();
					// Resetting to zero means a substage block with no <id> line is stored at
					// index 0.
					subStageIndex = 0;
				} else if (str.Contains ("<color")) {
					string color = GetStringOfTag (str, "color");
					Color c = new Color ();
					// splitArray has already been used for the line split, so switching it to '_'
					// only affects colour parsing; for example, 255_128_0_255 gives r=1, g≈0.502,
					// b=0, a=1.
					splitArray [0] = '_';
					string[] colorComponents = color.Split (splitArray);
					c.r = (Convert.ToInt32 (colorComponents [0])) / 255.0f;
					c.g = (Convert.ToInt32 (colorComponents [1])) / 255.0f;
					c.b = (Convert.ToInt32 (colorComponents [2])) / 255.0f;
					c.a = (Convert.ToInt32 (colorComponents [3])) / 255.0f;
					curStage.TaintColor = c;
				} else if (str.Contains ("<sky_color")) {
					string color = GetStringOfTag (str, "sky_color");
					Color c = new Color ();
					splitArray [0] = '_';
					string[] colorComponents = color.Split (splitArray);
					c.r = (Convert.ToInt32 (colorComponents [0])) / 255.0f;
					c.g = (Convert.ToInt32 (colorComponents [1])) / 255.0f;
					c.b = (Convert.ToInt32 (colorComponents [2])) / 255.0f;
					c.a = (Convert.ToInt32 (colorComponents [3])) / 255.0f;
					curStage.SkyColor = c;
				} else if (str.Contains ("</stage>")) {
					// stageIndex is not reset between stages, so a stage block without an <id>
					// line reuses the previous stage's index.
					city[cityID].SetStage(stageIndex, curStage);
					isStage = false;
				} else {
					
					Debug.LogError("Strange ident found");
					Debug.LogError(str);
					
				}
			} else {
				if (str.Contains ("<id")) {
					// Substage ids are also one-based in the file; id 3 becomes index 2.
					subStageIndex = Convert.ToInt32 (GetStringOfTag (str, "id")) - 1;
				} else if (str.Contains ("<type>")) {

				} else if (str.Contains ("<length>")) {
					curSubStage.Length = (float)Convert.ToDouble(GetStringOfTag(str, "length"), CultureInfo.InvariantCulture);
				} else if (str.Contains ("<start_height>")) {
					curSubStage.StartHeight = (float)Convert.ToDouble(GetStringOfTag(str, "start_height"), CultureInfo.InvariantCulture);
				} else if (str.Contains ("<end_height>")) {
					curSubStage.EndHeight = (float)Convert.ToDouble(GetStringOfTag(str, "end_height"), CultureInfo.InvariantCulture);
				} else if (str.Contains ("<startpier>")) {
					// Only the exact text 1 gives true; anything else, including the empty string
					// returned for a malformed line, gives false.
					if(GetStringOfTag(str, "startpier") == "1"){
						curSubStage.StartPier = true;
					}else{
						curSubStage.StartPier = false;
					}
				}else if (str.Contains ("<endpier>")) {
					if(GetStringOfTag(str, "endpier") == "1"){
						curSubStage.EndPier = true ;
					}else{
						curSubStage.EndPier = false;
					}
				} else if (str.Contains ("</substage>")) {
					// The substage is attached to the enclosing stage and parsing drops back to
					// stage mode until the next <substage>.
					curStage.SetSubStage(subStageIndex, curSubStage);
					isSubStage = false;
				}
				else if (str.Contains ("<speedcategory")) {
					int speedCategory = Convert.ToInt32 (GetStringOfTag (str, "speedcategory"));
					curSubStage.SpeedCategory = speedCategory;
				} else if (str.Contains ("<difficulty")) {
					int difficulty = Convert.ToInt32 (GetStringOfTag (str, "difficulty"));
					curSubStage.Difficulty = difficulty;
				} else {
					Debug.LogError("Strange ident found");
					Debug.LogError(str);
				}

			}	
		}

	}
	
	static StageConfig _instance = null;
	/// <summary>
	/// The object is created lazily, so the resource is loaded and parsed the first time any caller
	/// reads Instance.
	/// </summary>
	internal static StageConfig Instance {
		get {
			if (_instance == null) {
				_instance = new StageConfig ();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Returns the slot of the city whose Name equals str, or -1 if none matches; each null slot
	/// passed before a match logs an error.
	/// </summary>
	public int GetStageIndex(string str){
		for (int i = 0; i < city.Length; i++) {
						if (city [i] == null) {
								Debug.LogError ("city " + i + " is null with string " + str);
								continue;
						}
						if (city [i].Name == str) {
								return i;		
						}
				}
		return -1;
	}

	/// <summary>
	/// Returns the empty string both for an out-of-range index and for a slot that no city filled.
	/// </summary>
	public string GetCityString(int index){
		if (index < 0 || index >= city.Length) {
						return string.Empty;		
		}

		if (city [index] != null) {
						return city [index].Name;
				}
		return string.Empty;
	}
	
	/// <summary>
	/// Wraps the single challenge object name in a one-element array.
	/// </summary>
	internal string[] GetChallengeProps(int cityIndex, int stageIndex) {
		string[] props = new string[1];
		
		props[0] = Instance.GetChallengeObject(cityIndex, stageIndex);
		return props;
	}
	
	/// <summary>
	/// The stage index is zero-based, so GetSpeed(0, 0) returns the speed of the first city's stage
	/// whose file id was 1.
	/// </summary>
	public float GetSpeed (int cityIndex, int stageIndex) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).StartSpeed;
	}
	public float GetSpeedIncreaseTime (int cityIndex, int stageIndex) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).SpeedIncreaseTime;
	}

	/// <summary>
	/// subStage is zero-based too, matching the shift applied to substage ids while parsing.
	/// </summary>
	public int GetDifficulty (int cityIndex, int stageIndex, int subStage) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting difficulty");		
		}
		return city [cityIndex].GetStage (stageIndex).GetStage(subStage).Difficulty;
	}

	public int GetSpeedCategory (int cityIndex, int stageIndex, int subStage) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting SpeedCategory");		
		}
		return city [cityIndex].GetStage (stageIndex).GetStage(subStage).SpeedCategory;
	}
	/// <summary>
	/// Gets the speed increase value.
	/// </summary>
	/// <returns>The speed increase value.</returns>
	/// <param name="cityIndex">City index.</param>
	/// <param name="stageIndex">Stage index.</param>
	public float GetSpeedIncreaseValue (int cityIndex, int stageIndex) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).SpeedIncreaseValue;
	}
	public int GetSubStageCount(int cityIndex, int stageIndex) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).GetSubStageCount();
	}
	/// <summary>
	/// Gets the stage start height.
	/// </summary>
	/// <returns>The stage start height.</returns>
	/// <param name="cityIndex">City index.</param>
	/// <param name="stageIndex">Stage index.</param>
	/// <param name="subStage">Sub stage.</param>
	public float GetSubStageStartHeight(int cityIndex, int stageIndex, int subStage) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).GetStage(subStage).StartHeight;

	}
	public bool GetSubStageStartPier(int cityIndex, int stageIndex, int subStage) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).GetStage(subStage).StartPier;
	}
	public bool GetSubStageEndPier(int cityIndex, int stageIndex, int subStage) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).GetStage(subStage).EndPier;
	}
	
	public float GetSubStageEndHeight(int cityIndex, int stageIndex, int subStage) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).GetStage(subStage).EndHeight;
	}
	/// <summary>
	/// Channels were stored as file values divided by 255, so values from 0 to 255 in the file map
	/// to 0 to 1.
	/// </summary>
	public Color GetTaintColor(int cityIndex, int stageIndex) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).TaintColor;
	}
	public Color GetSkyColor(int cityIndex, int stageIndex) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).SkyColor;
	}

	public string GetChallengeObject(int cityIndex, int stageIndex) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).ChallangeObject;
	}
	public int GetChallengeCount(int cityIndex, int stageIndex) {
		if (cityIndex < 0 || cityIndex >= city.Length || city [cityIndex] == null) {
			Debug.LogError("city " + cityIndex + " was null when requesting speed");		
		}
		return city [cityIndex].GetStage (stageIndex).ChallangeCount;
	}
	public void Init () {
		
	}
	
	/// <summary>
	/// Takes the text between &lt;tag&gt; and &lt;/tag&gt; on one line. For
	/// &lt;speed&gt;4.5&lt;/speed&gt; and tag speed, the start is 0 + 5 + 2 = 7 and the end is 10,
	/// giving length 3 and the text 4.5. The +2 skips the &lt; and the &gt;, so the opening tag
	/// must carry no attributes or spaces.
	/// </summary>
	private string GetStringOfTag(string str, string tag) {
		int indexOfStringStart = 0;
		int lengthToBeRead = 0;
		
		indexOfStringStart = str.IndexOf ("<" + tag) + tag.Length + 2;
		int indexOfStringEnd = str.IndexOf ("</" + tag);
		lengthToBeRead = indexOfStringEnd - indexOfStringStart;

		if (indexOfStringStart < 0) {
			Debug.LogError("Error reading config -  start Index is less zero for tag : " + tag + " in string " + str);
			return string.Empty;		
		}
		
		// A missing closing tag makes IndexOf return -1, which drives the length negative, so an
		// error is logged and the empty string is returned.
		if (lengthToBeRead < 0) {
			Debug.LogError("Error reading config -  length is less zero for tag : " + tag + " in string " + str);

			return string.Empty;		
		}
		
		return str.Substring(indexOfStringStart, lengthToBeRead);
	}

	/// <summary>
	/// Logs start speed, increase time and increase value for the first three stage indexes of the
	/// given city, skipping any index for which GetStage returns null.
	/// </summary>
	public void OutputCity(int index){
		for (int i = 0; i < 3; i++) {
			if(city[index].GetStage(i) != null)
			Debug.Log (GetSpeed(index, i) + "    " + GetSpeedIncreaseTime(index, i) + "     " + GetSpeedIncreaseValue(index, i) );
				}

	}
}
