/*
 * Shows the current level challenge and its progress on a text mesh, and plays animations as it
 * changes. Awake picks the target: in endless mode the stored highscore for the score, otherwise
 * the object and count from StageConfig. FixedUpdate then calls UpdateGUI every fifth step, which
 * reads the current count, updates the progress text and fires the one-time done message.
 * PlayerPrefs flags make the intro and done messages show only once.
 */
using UnityEngine;

public class ChallangeScript : MonoBehaviour {

	public Transform challangeTarget;
	public int count;
	
	private string challangeItemName;
	private int updateCount = 5;
	private bool updateGUI = true;
	private int actUpdateCount = 0;
	
	private ulong actCount;
	
	public TextMesh challangeText;
	public TextMesh tempText;
	Animation challangeTextAnimation;
	bool challangeDone = false;
	Animation challangeIconAnimation;
	ZillaController zillaController;
	
	void Awake () {
		challangeIconAnimation = (Animation)challangeTarget.GetComponent(typeof(Animation));
		zillaController = (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
		//level Challange
		challangeTextAnimation = (Animation)challangeText.transform.parent.GetComponent(typeof(Animation));
		if(SingletonPlayer.Instance.m_SelectedCity == "endless") // endless
		{
			StageMenu.ActivateCorrectChallengeIcon(ref challangeTarget,-1);
			challangeItemName = "score";
			
			// somehow ugly
			string highscoreKey = AppInfoService.m_HDVersionPrefix + SingletonPlayer.Instance.m_SelectedCity+"_"+SingletonPlayer.Instance.m_SelectedStage+"_highscore";

			ulong actHighscore = 0; 
			SingletonPlayer.Instance.GetStatistic(highscoreKey, out actHighscore);
			
			// With no highscore stored the count is 0, and the challenge counts as done at once,
			// so no new-highscore message appears.
			count = (int) actHighscore;
			
			// no highscore yet, auto complete it
			if(count == 0)
				challangeDone = true;

			if(PlayerPrefs.HasKey("challenge_already_done"))
			{
				updateGUI = false;
			}
			
			if(count > 0 && !PlayerPrefs.HasKey("challenge_already_displayed"))
			{
				InitChallangeText();
			}
			UpdateGUI();
		}
		else
		{
			int cityIndex = StageConfig.Instance.GetStageIndex(SingletonPlayer.Instance.m_SelectedCity);
			// For a stage name "stage03", Substring(5,2) gives "03" and the zero-based index 2.
			int stageIndex = System.Convert.ToInt32(SingletonPlayer.Instance.m_SelectedStage.Substring(5,2))-1;

			StageMenu.ActivateCorrectChallengeIcon(ref challangeTarget,stageIndex);
			challangeItemName = StageConfig.Instance.GetChallengeObject(cityIndex, stageIndex);
			count = StageConfig.Instance.GetChallengeCount(cityIndex, stageIndex);
			InitChallangeText();
			UpdateGUI();
		}
	}
	
	
	// Update is called once per frame
	void FixedUpdate () {
		if(!updateGUI)
			return;
		actUpdateCount++;
		if(actUpdateCount >= updateCount)
		{
			actUpdateCount = 0;
			UpdateGUI();
		}
	}
	
	void UpdateGUI()
	{

		ulong itemCount = 0;
		
		// Progress comes from the life counter for "category_tails", the live score for "score",
		// and saved statistics for anything else.
		if(challangeItemName == "category_tails")
			itemCount = (ulong)ZillaController.m_lifeCounterForAchievement;
		else if(challangeItemName == "score")
			itemCount = zillaController.GetScore();		
		else
			SingletonPlayer.Instance.GetStatistic(challangeItemName, out itemCount);
		// The icon's "Update" animation plays only when the count changed since the last refresh.
		if(itemCount != actCount)
		{
			challangeIconAnimation.Play("Update");
			actCount = itemCount;
		}
		if(challangeItemName == "category_tails")
		{
			// For "category_tails" the challenge ends when the count falls below the target, and
			// the message says failed rather than completed.
			if(actCount < (ulong)count && !challangeDone)
			{
				challangeDone = true;
				InitChallangeDoneText();
			}
			if(challangeItemName == "score")
			    tempText.text = ""+count;
			else
			    tempText.text = actCount+"/"+count;
		}
		else
		{
			// Other challenges complete once the count reaches the target; 12 against a target of
			// 10 still counts.
			if(actCount >= (ulong)count && !challangeDone)
			{
				challangeDone = true;
				InitChallangeDoneText();
			}
			if(challangeItemName == "score")
			    tempText.text = ""+count;
			else
			    tempText.text = actCount+"/"+count;
		}
	}
	
	private void InitChallangeText()
	{
		// The text key is built from the city and stage, and "[value]" in the text becomes the
		// target count.
		challangeText.text = CH_LocaHelper.Tr("challenge_"+SingletonPlayer.Instance.m_SelectedCity+"_"+SingletonPlayer.Instance.m_SelectedStage).Replace("[value]",""+count);
		challangeTextAnimation.Play("ChallengeInfo");
		PlayerPrefs.SetInt("challenge_already_displayed",1);
	}

	public void StartAnimation()
	{
		if(SingletonPlayer.Instance.m_SelectedCity != "endless" &&
		   count > 0 && 
		   !PlayerPrefs.HasKey("challenge_already_displayed"))
		{
			PlayerPrefs.SetInt("challenge_already_displayed",1);
			challangeTextAnimation.Play("ChallengeInfo");
		}
		
	}
	
	private void InitChallangeDoneText()
	{
		// The flag is not cleared here, so the done message shows once for as long as the
		// preference exists.
		if(PlayerPrefs.HasKey("challenge_already_done"))
			return;
		PlayerPrefs.SetInt("challenge_already_done",1);
		
		if(SingletonPlayer.Instance.m_SelectedCity == "endless")
		{
			challangeText.text = CH_LocaHelper.Tr("msg_new_highscore");
		}
		else if(challangeItemName == "category_tails")
		{
			challangeText.text = CH_LocaHelper.Tr("challenge_failed");
		}
		else
		{
			challangeText.text = CH_LocaHelper.Tr("challenge_completed");
		}
		challangeTextAnimation.Play("ChallengeInfo");
	}
	
	public void ShowNewHighscoreArchieved()
	{
		challangeTextAnimation.gameObject.SetActiveRecursively(true);
		challangeText.text = CH_LocaHelper.Tr("msg_new_highscore");
	}
	
}
