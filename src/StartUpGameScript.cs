/*
 * Builds a level at run time by additively loading a start pier, a list of substage scenes and an
 * end pier, then chaining each scene to the exit point of the one before it. Start picks the list:
 * a fixed city and stage from the player's selection, or a random chapter from SetupEndlessMode in
 * endless mode. Update spreads the work over frames: one pass starts the async loads, later passes
 * wait for loading to end, then position the scenes, hand their props and audio to the object pool
 * and start the game. ReloadEndlessMode clears the flags so the next Update builds the following
 * chapter after the ocean spacer.
 */
using UnityEngine;
using System.Collections;

public class StartUpGameScript : MonoBehaviour
{
	private WWW download;
	public string ressourcePath;
	public string url="testSceneBundle.unity3d";
	private AssetBundle assetBundle;
	/// <summary>
	/// Scene names in build order: start pier, substages, end pier. Update renames the substage
	/// entries in place to SubStage1, SubStage2 and so on.
	/// </summary>
	ArrayList stageList= new ArrayList();
	/// <summary>
	/// loaded means the async loads were issued and initalized means layout finished; with both
	/// false, Update starts a new build.
	/// </summary>
	bool initalized ;
	bool loaded;
	
	public int currentCityID=-1;
	ZillaController zillaController;
	LandmarkScript landmarkScript;
	
	bool endlessMode=false;
	ArrayList levelObjects=new ArrayList();
	/// <summary>
	/// Set once the game has started. On an endless reload it keeps Update from loading the two
	/// piers again and from restarting the game.
	/// </summary>
	bool alreadyStartet=false;
	/// <summary>
	/// Base height of the current endless chapter. SetupEndlessMode adds the previous chapter's
	/// lastHeight to it, so chapters stack.
	/// </summary>
	float currentHeightOffset=0f;
	/// <summary>
	/// X position for the next start pier, taken from the ocean spacer's exit in PlaceOceanSpacer.
	/// </summary>
	float currentXOffset=0f;
	float lastHeight=0f;
	float lastX=0f;
	/// <summary>
	/// Half the controller speed, truncated to a whole number: speed 9 gives 4. It widens the gaps
	/// between substages and drives pier scaling in GetEndObject.
	/// </summary>
	float speedFactor=0f;
	
	GameObject oceanSpacer;
	
	/// <summary>
	/// Substage count for endless mode; SetupEndlessMode raises it by one for each chapter.
	/// </summary>
	int numSubStages=30;
	int currentVisitedCities=3;
	bool skipOne=false;
	bool loadingStartet=false;
	bool oceanSpacerLoaded=false;
	bool firstInit=false;
	
	int currentLoadingScene=0;
	
	AsyncOperation op;
	/// <summary>
	/// Vertical shift added to each substage when it is placed; all zeros outside endless mode.
	/// </summary>
	float[] substageHeightOffset;
	
	// Use this for initialization
		
	void Start ()
	{
		Application.LoadLevelAdditive("GenericStageSetup");
		// Without end_last_city no endless run is in progress, so the per-run mask of visited
		// cities is reset to all eight unvisited.
		if (!PlayerPrefs.HasKey("end_last_city")){
			PlayerPrefs.SetString("endless_visited_cities","00000000");
		}
		
		if (SingletonPlayer.Instance.m_SelectedCity=="endless"){
			// An endless game is counted only on a fresh run, not when a run continues.
			if (!PlayerPrefs.HasKey("end_last_city")){
				SingletonPlayer.Instance.Track("endlessrun_games_played",1,true);
			}
		}else{
			SingletonPlayer.Instance.Track("world_rampage_games_played",1,true);
			// All-time visit counts are stored as eight underscore-separated integers, one per
			// city in the order of the branches below; an unmatched city name leaves every count
			// unchanged.
			string allTimeVisited=PlayerPrefs.GetString("world_rampage_alltime_visited_cities","0_0_0_0_0_0_0_0");
				string [] vString=allTimeVisited.Split('_');
				int[] vIntArray=new int[8];
				for (int i=0;i<8;i++){
					vIntArray[i]=System.Convert.ToInt32(vString[i]);
				}
				if (SingletonPlayer.Instance.m_SelectedCity=="paris"){
					vIntArray[0]++;
				}else if (SingletonPlayer.Instance.m_SelectedCity=="moscow"){
					vIntArray[1]++;
				}else if (SingletonPlayer.Instance.m_SelectedCity=="tokyo"){
					vIntArray[2]++;
				}else if (SingletonPlayer.Instance.m_SelectedCity=="sydney"){
					vIntArray[3]++;
				}else if (SingletonPlayer.Instance.m_SelectedCity=="rio_de_janeiro"){
					vIntArray[4]++;
				}else if (SingletonPlayer.Instance.m_SelectedCity=="san_francisco"){
					vIntArray[5]++;
				}else if (SingletonPlayer.Instance.m_SelectedCity=="new_york"){
					vIntArray[6]++;
				}else if (SingletonPlayer.Instance.m_SelectedCity=="london"){
					vIntArray[7]++;
				}
				allTimeVisited="";
				for (int i=0;i<8;i++){
					if (i>0)allTimeVisited+="_";
					allTimeVisited+=vIntArray[i];
				}
				PlayerPrefs.SetString("world_rampage_alltime_visited_cities",allTimeVisited);
		}
		
			PrepareLevelLoading();
		
	}
	
	public int GetSubStageCount(){
		return numSubStages;
	}
	void PrepareLevelLoading(){
		// For example, city paris with stage stage02 gives paris_stage02_substage, and a two-digit
		// number is appended to it below.
		string currentStageID=SingletonPlayer.Instance.m_SelectedCity+"_"+SingletonPlayer.Instance.m_SelectedStage+"_substage";
		
		if (currentStageID.Contains("endless")){
			// The stored count defaults to 3; SetupEndlessMode adds one before using it.
			numSubStages=PlayerPrefs.GetInt("end_substage_count",3);
			SetupEndlessMode();
			return;
		}
		
		
		stageList.Add("Pier_LevelStart");
	
		currentCityID=StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity);
		// Characters 5 and 6 of the stage name hold its one-based number, so stage03 gives index
		// 2.
		int sStageID=System.Convert.ToInt32(SingletonPlayer.Instance.m_SelectedStage.Substring(5,2))-1;
		int numSubStage=StageConfig.Instance.GetSubStageCount(StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity),sStageID);
		substageHeightOffset=new float[numSubStage];
		for (int i=0;i<numSubStage;i++){
			substageHeightOffset[i]=0;
		}
		
		Runner.Instance.SetTaintColor(StageConfig.Instance.GetTaintColor(StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity),sStageID),false);
		// Substage scenes are numbered from 01, for example paris_stage02_substage01.
		for (int i=1;i<=numSubStage;i++){
			stageList.Add(currentStageID+i.ToString("00"));
		}
		stageList.Add("Pier_LevelEnd");
	}
	// Update is called once per frame
	public void Update ()
	{
		// The ocean spacer scene is requested only once, on the first frame.
		if (!oceanSpacerLoaded){
			oceanSpacerLoaded=true;
			Application.LoadLevelAdditiveAsync("OceanSpacer");
		}
		
		if (oceanSpacer==null){
			oceanSpacer=GameObject.Find("OceanSpacer");
		}
		if (!initalized){
			if(!loaded){
				bool removedPhysics=true;
				GameObject phy=null;
				// Find returns one match at a time, so this loop repeats until no object named
				// Physics remains.
				while (removedPhysics){
					phy=GameObject.Find("Physics");
					if (phy==null){
				
						removedPhysics=false;
					}else{
						DestroyImmediate(phy);
					}
				}
				
				// Once the game has started, the piers from the first build stay in place, so
				// index 0 and the last entry are not loaded again.
				for (int i=0;i<stageList.Count;i++){
					if (alreadyStartet){
						if (i==0)continue;
					}
					if (alreadyStartet){
						if (i==stageList.Count-1)continue;
					}
					Application.LoadLevelAdditiveAsync((string)stageList[i]);
				}
							
				if (oceanSpacer==null && !oceanSpacerLoaded){
					Application.LoadLevelAdditiveAsync("OceanSpacer");						
				}
				loaded=true;
			}else{
				// The async loads started earlier are still running; layout waits for a later
				// frame.
				if (Application.isLoadingLevel){
					return;	
				}
				
				SetSkyColor();
				ObjectPool.Instance.Clear();
				zillaController = (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
				landmarkScript = (LandmarkScript)GameObject.Find("ZillaControl").GetComponent(typeof(LandmarkScript));
				zillaController.SetSwimHeight(lastHeight+currentHeightOffset);
				// The death boundary sits 12 units below the chapter's base height.
				zillaController.SetLowerDeathEnd(currentHeightOffset-12f);
				
				speedFactor=(int)(zillaController.GetCurrentSpeed()*0.5f);
				
				oceanSpacer=GameObject.Find("OceanSpacer");
				// The loop stops before the end pier, the last entry, which PlaceEndPier positions
				// afterwards.
				for (int i=0;i<stageList.Count-1;i++){
					GameObject newStage=GameObject.Find((string)stageList[i]);
					// Each placed substage is renamed and its new name stored. Endless mode can
					// pick the same scene twice, so a later entry with that scene name then finds
					// the copy that has not been placed yet.
					if (i>0){
						newStage.name="SubStage"+i;
						stageList[i]=newStage.name;
						}
					if (newStage==null){
						Debug.Log ("newStage with "+stageList[i]+" is null");					
					}
					levelObjects.Add(newStage);
					
					// Death triggers inside the loaded scenes are removed.
					UnityEngine.Object[] objects=newStage.GetComponentsInChildren(typeof(DeathTriggerScript));					
					foreach (UnityEngine.Object m in objects){
						DestroyImmediate(((DeathTriggerScript)m).gameObject);
					}
					
					if (SingletonPlayer.Instance.m_SelectedCity=="endless"){
						Transform tutorial=newStage.transform.Find("Tutorial");
						if (tutorial!=null){
							Destroy(tutorial.gameObject);
						}
					}
					
					if (i>0){
						
						GameObject prevStage=GameObject.Find((string)stageList[i-1]);
						if (prevStage==null){
							Debug.Log ("Obj == null for "+stageList[i-1]);
						}
						
						// Passing speedFactor lets GetEndObject stretch a pier piece before its
						// exit point is read.
						Transform exit=GetEndObject(prevStage.transform,speedFactor);
						if (exit==null){
							Debug.Log ("end Object for "+prevStage.name+" is null");					
						}
						
						if (i==1){
							//This is the first part  
							newStage.transform.position=new Vector3(exit.position.x,currentHeightOffset+substageHeightOffset[i-1],0);	
						}else if (i==(stageList.Count-1)){
							//This is the last part
							newStage.transform.position=new Vector3(exit.position.x,currentHeightOffset+lastHeight+substageHeightOffset[i-1],0);	
						}else{
							// Translate moves the scene relative to its loaded position instead of
							// setting the position, and speedFactor adds an extra gap.
							newStage.transform.Translate(new Vector3(exit.position.x+speedFactor,currentHeightOffset+substageHeightOffset[i-1],0));	
						}
						
						// The camera height marker is added under PlatformLayer, so the second
						// loop below passes it to the pool along with the other props.
						CreateHeightProp(newStage);
					}else{
						//This is the substage start
						newStage.transform.position=new Vector3(currentXOffset,currentHeightOffset+substageHeightOffset[i],0);
						
						// The start pier's trigger positions are passed to the controller for
						// leaving the swim state and for replacing the pier.
						GameObject leaveSwimTrigger=GameObject.Find("LeaveSwimTrigger");
						zillaController.SetLeaveSwimTriggerPosition(leaveSwimTrigger.transform.position);
						
						leaveSwimTrigger=GameObject.Find("ReplacePier");
						zillaController.SetReplacePierTriggerPosition(leaveSwimTrigger.transform.position);	
					}
					
					if (i==stageList.Count-1){
					//This is the end of the last stage and the whole level
						Transform exit=GetEndObject(newStage.transform,-1);
						
						if (endlessMode){
							GameObject endTrigger=GameObject.Find("TriggerLevelEnd");
							if (endTrigger!=null){
								Transform nextTrans=endTrigger.transform;
								if (nextTrans!=null){
									Destroy (nextTrans.gameObject);
								}
							}
						}
}
				}
				// This second pass also covers the end pier. It swaps background materials through
				// Runner and registers props and audio with the pool.
				for (int i=0;i<stageList.Count;i++){
					GameObject newStage=GameObject.Find((string)stageList[i]);
					if (newStage==null){
						Debug.Log ("newStage with "+stageList[i]+" is null");
					}
					
					Transform backgroundForTiling=newStage.transform.Find("BackgroundLayer");
					if (backgroundForTiling!=null){
						
						UnityEngine.Component[] renderers=backgroundForTiling.GetComponentsInChildren(typeof(Renderer));
						foreach (UnityEngine.Component r in renderers){
							((Renderer)r).material=Runner.Instance.GetBackgroundMaterial(((Renderer)r).sharedMaterial);
						}
					
						UnityEngine.Object[] objectsBg=backgroundForTiling.GetComponentsInChildren(typeof(PropScript));
						PropScript[] propsBg= new PropScript[objectsBg.Length];
						for (int j=0;j<objectsBg.Length;j++){
							propsBg[j]=(PropScript)objectsBg[j];
						}
						ObjectPool.Instance.AddObjectsBg(propsBg);
					}
				
					backgroundForTiling=newStage.transform.Find("PlatformLayer");
					if (backgroundForTiling!=null){
					
						
						UnityEngine.Object[] objectsFg=backgroundForTiling.GetComponentsInChildren(typeof(PropScript));
						PropScript[] propsFg= new PropScript[objectsFg.Length];
						for (int j=0;j<objectsFg.Length;j++){
							propsFg[j]=(PropScript)objectsFg[j];
						}
						ObjectPool.Instance.AddObjects(propsFg);
						
						objectsFg=backgroundForTiling.GetComponentsInChildren(typeof(AudioScript));
						AudioScript[] audioScripts= new AudioScript[objectsFg.Length];
						for (int j=0;j<objectsFg.Length;j++){
							audioScripts[j]=(AudioScript)objectsFg[j];
						}
						ObjectPool.Instance.AddAudio(audioScripts);
					}
				}
				
				
				initalized=true;
				// The first build in either mode starts the game and moves the ocean spacer 1000
				// units along x; an endless reload only switches the landmark.
				if (endlessMode && !alreadyStartet){
					ActivateWater();
					zillaController.StartGame();
					alreadyStartet=true;
					Runner.Instance.OpenIrisForIngame();
					oceanSpacer.transform.Translate(new Vector3(1000,0,0));
					landmarkScript.SwitchToLandmark(currentCityID);
				}else 
					if (endlessMode && alreadyStartet){
					landmarkScript.SwitchToLandmark(currentCityID);
				
				}else if (!endlessMode && !alreadyStartet){
					ActivateWater();
					zillaController.StartGame();
					alreadyStartet=true;
					oceanSpacer.transform.Translate(new Vector3(1000,0,0));
					Runner.Instance.OpenIrisForIngame();
				}
				// The pier and spacer are placed last because their positions depend on the final
				// substage positions.
				PlaceEndPier();
				PlaceOceanSpacer();
			}	
		}	
	}
		
	/// <summary>
	/// Adds a trigger prop sized 5 by 100 by 10 at the stage origin, with category SetCamOffset and
	/// the stage's y as its heightOffset, parented under the stage's PlatformLayer.
	/// </summary>
	public void CreateHeightProp(GameObject stage){
		GameObject heightTrigger=new GameObject();
		PropScript script = heightTrigger.AddComponent<PropScript>();
		script.heightOffset=stage.transform.position.y;
		script.isHurting=false;
		script.category="SetCamOffset";
		script.colliderSize=new Vector3( 5f, 100f, 10f );
		script.colliderCenter=Vector3.zero;
		script.gameObject.name="CameraHeightSetter";
		Transform platform=stage.transform.Find("PlatformLayer");
		script.gameObject.transform.parent=platform;
		script.gameObject.transform.position=stage.transform.position;	
	}
	
	/// <summary>
	/// Plays every Animation under the start pier, the end pier and the ocean spacer, and logs an
	/// error for any of the three that is not found.
	/// </summary>
	public void ActivateWater(){
			GameObject startWater=GameObject.Find("Pier_LevelStart");
			UnityEngine.Object[] pierA;
			if (startWater!=null){
				pierA=startWater.GetComponentsInChildren(typeof(Animation));
				
				foreach (Animation a in pierA){
					a.Play();
				}
			}else{
				Debug.LogError("Pier Level Start not found");	
			}
			
			GameObject endWater=GameObject.Find("Pier_LevelEnd");
			
			if (endWater!=null){
				pierA=endWater.GetComponentsInChildren(typeof(Animation));
				
				foreach (Animation a in pierA){
					a.Play();
				}
			}else{
				Debug.LogError("Pier LEvel End Not Found");
			}
			
			startWater=GameObject.Find("OceanSpacer");
			
			if (startWater!=null){
				pierA=startWater.GetComponentsInChildren(typeof(Animation));
				
				foreach (Animation a in pierA){
					a.Play();
				}
			}else{
				Debug.LogError("OceanSpacer Not found");
			}
	}
	
	/// <summary>
	/// Places the end pier at the exit of the second-to-last entry, at the chapter height plus
	/// lastHeight. In endless mode it also destroys the TriggerLevelEnd object.
	/// </summary>
	public void PlaceEndPier(){
		
		GameObject lastStage=GameObject.Find((string)stageList[stageList.Count-1]);
		GameObject nextToLast=GameObject.Find((string)stageList[stageList.Count-2]);
		
		Transform newExit=GetEndObject(nextToLast.transform,speedFactor);
		lastStage.transform.position=new Vector3(newExit.position.x,currentHeightOffset+lastHeight,0);
		
		newExit=GetEndObject(lastStage.transform,-1);
		if (endlessMode){
			GameObject startTrigger=GameObject.Find("TriggerLevelEnd");
			if (startTrigger!=null){
				Destroy(startTrigger);
			}
		}
	}
	/// <summary>
	/// Puts the ocean spacer at the end pier's exit and stores the spacer's own exit x in
	/// currentXOffset, which is where the next start pier goes.
	/// </summary>
	public void PlaceOceanSpacer(){
		GameObject lastStage=GameObject.Find((string)stageList[stageList.Count-1]);
				
		Transform newExit=GetEndObject(lastStage.transform,speedFactor);
		oceanSpacer.transform.position=new Vector3(newExit.position.x,currentHeightOffset+lastHeight,0);
		
		newExit=GetEndObject(oceanSpacer.transform,speedFactor);	
		currentXOffset=newExit.position.x;
	}
	
	/// <summary>
	/// PlaceEndPier and PlaceOceanSpacer must run first so that currentXOffset is up to date before
	/// the start pier moves there.
	/// </summary>
	public void PlaceStartPier(){
		PlaceEndPier();
		PlaceOceanSpacer();
		GameObject lastStage=GameObject.Find("Pier_LevelStart");
		Transform newExit=GetEndObject(lastStage.transform,speedFactor);	
		lastStage.transform.position=new Vector3(currentXOffset,currentHeightOffset+lastHeight,0);
	}
	
	/// <summary>
	/// A SubStageEnd child is returned with no scaling. Otherwise the SceneScript's end object is
	/// used, and a negative speedFactor returns it without scaling.
	/// </summary>
	public Transform GetEndObject(Transform root, float speedFactor){
		Transform nextEntry=root.Find("SubStageEnd");
		if (nextEntry==null){
				SceneScript prevStage=(SceneScript)root.GetComponent(typeof(SceneScript));
				nextEntry=prevStage.GetEndObject();
				if (speedFactor<0){
					return nextEntry;
				}
				// Rounds speedFactor*1.5/4 to the nearest whole number: 4 gives 2, and 7 gives 3.
				float scaleFactor=(int)((speedFactor*1.5f)/4f+0.5f);
				Transform scalingObject=prevStage.GetScalingObject();
				if (scalingObject!=null){
					scalingObject.localScale=new Vector3(scaleFactor,1,1);
					GameObject fGround=GameObject.Find("Scene_Pier_WaterForeground");
					// This changes the shared material, so every renderer that uses it gets the
					// new tiling.
					fGround.renderer.sharedMaterial.mainTextureScale=new Vector2(scaleFactor,1);
				}
				scalingObject=prevStage.GetNonScalingObject();
				if (scalingObject!=null){
					// The non-scaling object gets the inverse x scale, for example 0.5 for a
					// factor of 2.
					scalingObject.localScale=new Vector3(1f/scaleFactor,1,1);		
				}
			}
		return nextEntry;
	}
	
	
	public void ReloadEndlessMode(){
		// Index 0 is the start pier, which is kept; the end pier was never added to this list, so
		// only the substages are destroyed.
		for (int i=0;i<levelObjects.Count;i++){
			if (i==0)continue;
			Destroy((GameObject)levelObjects[i]);
		}
		levelObjects.Clear();
		// The flags are cleared after the new list is built, so the next Update loads and lays out
		// the new chapter.
		SetupEndlessMode();
		loadingStartet=false;
		initalized=false;
		loaded=false;
		currentLoadingScene=0;
	}
	
	
	
	/// <summary>
	/// The texture bundle download runs to completion before the scene bundle download starts.
	/// </summary>
	public IEnumerator LoadAssets()
	{
		// start downloading
		yield return StartCoroutine(DownloadTexture());
		yield return StartCoroutine(StartDownload());
	}
	
	public void Awake()
	{
		useGUILayout = false;
	}
	
	public IEnumerator StartDownload()
	{
		string url = "testSceneBundle.unity3d";
		
		string path;
		// Outside the editor, the last four characters of the data path are dropped before
		// AssetBundles/ is appended.
		if (Application.isEditor) {
			path = "file://" + Application.dataPath + "/../AssetBundles/";
		} else {
			path = "file://" + Application.dataPath;
			path = path.Substring(0, path.Length - 4) + "AssetBundles/";
		}
		
		download = new WWW(path  + url);
		yield return download;
		// DownloadTexture writes to the same download and assetBundle fields, so this replaces the
		// texture bundle reference.
		assetBundle = download.assetBundle;
		Application.LoadLevelAdditive("testLevel");
		
	}
	
	public IEnumerator DownloadTexture()
	{
		string url = "textureBundle.unity3d";
		
		string path;
		if (Application.isEditor) {
			path = "file://" + Application.dataPath + "/../AssetBundles/";
		} else {
			path = "file://" + Application.dataPath;
			path = path.Substring(0, path.Length - 4) + "AssetBundles/";
		}
		
		download = new WWW(path  + url);
		yield return download;
		assetBundle = download.assetBundle;
		if(assetBundle == null)
		{
			Debug.Log("Could not load Asset Bundle");
		}
	}
	
	/// <summary>
	/// Builds one endless chapter. It picks this chapter's city and the next one, draws random
	/// substages that fit the height, difficulty and speed limits, and records visit statistics in
	/// PlayerPrefs.
	/// </summary>
	public void SetupEndlessMode(){
		// Each chapter is one substage longer; the first call after the stored default of 3 gives
		// 4.
		numSubStages++;
		stageList.Clear();
		stageList.Add("Pier_LevelStart");
		
		
		// This chapter starts at the height where the previous one ended.
		currentHeightOffset+=lastHeight;
		endlessMode=true;
		
		string[] cityOrder=new string[]{"paris","moscow","tokyo","sydney","rio_de_janeiro","san_francisco","new_york","london"};
		
		
		
		int numCities=8;
		string rc_visitedCities= PlayerPrefs.GetString("endless_visited_cities","00000000");
		// Once all eight cities are visited, the mask starts over.
		if (rc_visitedCities=="11111111"){
			 rc_visitedCities="00000000";
		}
		
		char [] visitedCities=rc_visitedCities.ToCharArray();
		
		int lastID=0;
		// The next city chosen by the previous chapter becomes this chapter's city; a first
		// chapter draws an unvisited city instead.
		if (PlayerPrefs.HasKey("end_next_city")){
			
			lastID=PlayerPrefs.GetInt("end_next_city");
		}else{
			do{
				lastID=Random.Range(0,numCities);
			}while(visitedCities[lastID]!='0');
		}
		visitedCities[lastID]='1';
		PlayerPrefs.SetInt("end_last_city",lastID);
		
		int nextID=0;
		do{
			nextID=Random.Range(0,numCities);
		}while(visitedCities[nextID]!='0');
		PlayerPrefs.SetInt("end_next_city",nextID);
		visitedCities[nextID]='1';
		
		int [] city=new int[numSubStages];
		int [] stage=new int [numSubStages];
		int [] substage=new int [numSubStages];
		
		substageHeightOffset=new float[numSubStages];
		
		int timeOut=0;
		if (zillaController!=null){
			zillaController.chapterStartHeight=currentHeightOffset;
		}
			
	
		int maxDifficulty=3;
		int minDifficulty=1;
		
		int maxSpeed=0;
		
		float vSpeed=5;
		// Without a controller, as in the call from Start, speed 5 is assumed, which gives
		// maxSpeed 0.
		if (zillaController!=null){
			vSpeed=zillaController.GetCurrentSpeed();
		}
		if (vSpeed>=10){
			maxSpeed=2;
		}else if (vSpeed>=8){
			maxSpeed=1;
		}else{
			maxSpeed=0;	
		}
		
		
		// The difficulty window widens with chapter length. On normal, 4 substages give difficulty
		// 1 to 3, and 20 or more give 3 to 5.
		if (SingletonPlayer.Instance.m_SelectedStage=="normal"){
			if (numSubStages>=20){
				minDifficulty=3;
			}else if (numSubStages>=11){
				minDifficulty=2;
			}else{
				minDifficulty=1;
			}
				
			if (numSubStages>=8){
				maxDifficulty=5;
			}else if (numSubStages>=6){
				maxDifficulty=4;	
			}else{
				maxDifficulty=3;
			}
		}else{
			if (numSubStages>=12){
				maxDifficulty=5;
			}else if (numSubStages>=9){
				maxDifficulty=4;	
			}else{
				maxDifficulty=3;
			}
			
			if (numSubStages<6){
				maxDifficulty=2;
			}
		}
		// timeOut counts every draw, rejected ones included, so the search stops after 1000 draws.
		for (int i=0;i<numSubStages && timeOut<1000;i++){
			timeOut++;
			city[i]=Random.Range(0,8);
			// Unless this chapter's city is index 3, 4 or 5, draws of those three city indices are
			// rejected.
			if (lastID<3 || lastID>5){
				if (city[i]>=3 && city[i]<=5){
					i--;
					continue;
				}
			}
			stage[i]=Random.Range(0,3);
			int subStageCount=StageConfig.Instance.GetSubStageCount(city[i],stage[i]);
			substage[i]=Random.Range(0,subStageCount);	
			float rStart=StageConfig.Instance.GetSubStageStartHeight(city[i],stage[i],substage[i]);
			// rPrevEnd is the authored end height of the previously accepted substage, or 0 for
			// the first.
			float rPrevEnd=0;
			if (i>0){
				rPrevEnd=StageConfig.Instance.GetSubStageEndHeight(city[i-1],stage[i-1],substage[i-1]);	
			}
			bool startPier=StageConfig.Instance.GetSubStageStartPier(city[i],stage[i],substage[i]);
			bool endPier=StageConfig.Instance.GetSubStageEndPier(city[i],stage[i],substage[i]);
			
			// The first substage must start at height 0 and have a start pier. A later one
			// starting between 6 below and 4.5 above the previous end keeps the previous offset;
			// the last one must also have an end pier.
			if (i==0 && rStart==rPrevEnd && startPier){
				substageHeightOffset[i]=0;
			}else if (i+1==numSubStages && endPier && rPrevEnd+4.5>rStart && rPrevEnd-6f<rStart){
				substageHeightOffset[i]=substageHeightOffset[i-1];
			}else if (i>0 && (i+1)<numSubStages && rPrevEnd+4.5>rStart && rPrevEnd-6f<rStart){			
				substageHeightOffset[i]=substageHeightOffset[i-1];	
			}else if (i>0 && (i+1)<numSubStages){
					// Otherwise the offset shifts so the start lands 6 below or 4.5 above the
					// previous end: previous end 0 with start -10 gives +4, and with start 8 gives
					// -3.5.
					if (rPrevEnd+6f>rStart){
						substageHeightOffset[i]=substageHeightOffset[i-1]-((rStart-rPrevEnd)+6f);
					}else if (rPrevEnd-4.5<rStart){
						substageHeightOffset[i]=substageHeightOffset[i-1]-((rStart-rPrevEnd)-4.5f);
					}
					
				}else{
			
					// A first or last substage that does not fit is drawn again.
					i--;
					continue;	
				}
			
			if (i==0){
				//first part limit Difficulty
				if (StageConfig.Instance.GetDifficulty(city[i],stage[i],substage[i])>1){
					i--;
					continue;
				}
			}else{
				if (StageConfig.Instance.GetDifficulty(city[i],stage[i],substage[i])>maxDifficulty || StageConfig.Instance.GetDifficulty(city[i],stage[i],substage[i])<minDifficulty){
					i--;
					continue;
				}
			}
			
			if (StageConfig.Instance.GetSpeedCategory(city[i],stage[i],substage[i])>maxSpeed){
				i--;
			}else{
			
				// Zero-based indices become one-based names: city 0, stage 1, substage 2 gives
				// paris_stage02_substage03.
				string levelName=cityOrder[city[i]]+"_stage"+(stage[i]+1).ToString("00")+"_substage"+(substage[i]+1).ToString("00");
				stageList.Add(levelName);
				if (i>0){
					if (substageHeightOffset[i]!=substageHeightOffset[i-1]){
						Debug.LogWarning("Use Translate Height in part "+i);
					}
				}
				
				if (i==numSubStages-1){
					// lastHeight is the chapter's final height including its offset; the end pier
					// and the next chapter use it.
					lastHeight=StageConfig.Instance.GetSubStageEndHeight(city[i],stage[i],substage[i])+substageHeightOffset[i];
				}
			}
		}
		
		stageList.Add("Pier_LevelEnd");
		// After 1000 draws the chapter is rebuilt. numSubStages is lowered so the recursive
		// increment restores it, end_next_city is reset so the same city is chosen, and lastHeight
		// is zeroed so the base height is not added twice.
		if (timeOut>=1000){
			
			lastHeight=0;
			Debug.LogError("secCounter");
			numSubStages--;
			PlayerPrefs.SetInt("end_next_city",lastID);
			stageList.Clear();
			SetupEndlessMode();
			return;
		}
		
		
		currentCityID=lastID;
		SoundManager.Instance.SwitchToCityMusic(lastID);
		
		rc_visitedCities=new string(visitedCities);
		
		Debug.Log("write endless visited citys string "+rc_visitedCities);
		
		
		PlayerPrefs.SetString("endless_visited_cities",rc_visitedCities);
		
		string rc_visitedCitiesAllTime=PlayerPrefs.GetString("endless_alltime_visited_cities","0_0_0_0_0_0_0_0");
		string [] vca_split=rc_visitedCitiesAllTime.Split('_');
		// Increments this city's entry in the eight-value all-time count string.
		int numcCity=System.Convert.ToInt32(vca_split[currentCityID]);
		numcCity++;
		vca_split[currentCityID]=numcCity.ToString();
		rc_visitedCitiesAllTime="";
		for (int ia=0;ia<8;ia++){
			if (ia>0)rc_visitedCitiesAllTime+="_";
			rc_visitedCitiesAllTime+=vca_split[ia];
		}
		PlayerPrefs.SetString("endless_alltime_visited_cities",rc_visitedCitiesAllTime);
		
		
		// Counts the cities visited in the current run and raises the stored best when it is
		// exceeded.
		currentVisitedCities=PlayerPrefs.GetInt("end_current_visited_city",0);
		currentVisitedCities++;
		PlayerPrefs.SetInt("end_current_visited_city",currentVisitedCities);
		int maxVisitedCities=PlayerPrefs.GetInt("endlessrun_most_visited_city",0);
		
		Debug.LogWarning ("current visited Cities : "+currentVisitedCities+"  max visited "+maxVisitedCities);
		if (currentVisitedCities>maxVisitedCities){
			PlayerPrefs.SetInt("endlessrun_most_visited_city",currentVisitedCities);
		}
		
	}
	
	public void SetSkyColor(){
		if (SingletonPlayer.Instance.m_SelectedCity=="endless"){
			return;	
		}
		// Parses the stage index the same way as PrepareLevelLoading.
		int sStageID=System.Convert.ToInt32(SingletonPlayer.Instance.m_SelectedStage.Substring(5,2))-1;
				
		Camera.main.backgroundColor=StageConfig.Instance.GetSkyColor(StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity),sStageID);
	}
	public void DebugOutput(){
		// Reads the end heights for city indices 0 and 1 across three stages without storing them.
		for (int i=0;i<2;i++){
			for (int j=0;j<3;j++){
				for (int k=0;k<StageConfig.Instance.GetSubStageCount(i,j);k++){
					float val= StageConfig.Instance.GetSubStageEndHeight(i,j,k);
				}
			}
		}
	}
}
