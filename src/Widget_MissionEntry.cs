/*
 * Shows one mission row and grants its reward. SetInfo fills whichever labels and progress bar are
 * assigned, lights the level markers and switches between the progress and reward views. It also
 * stores the level, which GetAward later turns into experience points: it adds them to the local
 * total, reports them through a PLAYER_GAIN_EXP event, and then asks the mission panel to claim
 * the reward for shortCode.
 */
using UnityEngine;

public class Widget_MissionEntry : MonoBehaviour
{
	
	
	public string shortCode = string.Empty;
	
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel progressLabel;
	public UILabel expLabel;
	public UILabel gemsLabel;
	public UIProgressBar progress;
	
	public GameObject[] activeLevel;
	public GameObject progressContents;
	public GameObject rewardContents;
	
	private int _level;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	public void GetAward ()
	{
		int exp = 0;
		// Levels 1, 2 and 3 give 100, 200 and 500; any other level gives 0 but still sends the
		// event.
		switch (_level) {
		
		case 1:
			exp = 100;
			break;
			
		case 2:
			exp = 200;
			break;
			
		case 3:
			exp = 500;
			break;
		}
		
		Game.instance.exp += exp;
		
		var data = new GameSparks.Core.GSRequestData ();
		data.AddNumber ("expValue", exp);
		GameClient.SendEventRequest ("PLAYER_GAIN_EXP", "EVENT_DATA", data, false);
		
		GuiController.instance.missionPanel.GetAchievementReward (shortCode);
		
	}

	public void SetInfo (string name , string description , string progressText , float progressValue , int level , bool canGet)
	{
		if (nameLabel)
			nameLabel.text = name;

		if (descriptionLabel)
			descriptionLabel.text = description;

		if (progressLabel)
			progressLabel.text = progressText;

		if (progress)
			progress.value = progressValue;

	
		_level = level;
		// Markers below the level light up: level 3 lights the first two and level 1 none.
		// activeLevel needs at least three entries.
		for (int i = 0; i < 3; ++i) {
			if (i < level - 1)
				activeLevel [i].SetActive (true);
			else {
				activeLevel [i].SetActive (false);
			}
		}
		
		if (rewardContents && progressContents) {
			if (canGet) {
				progressContents.gameObject.SetActive (false);
				rewardContents.gameObject.SetActive (true);
			} else {
				progressContents.gameObject.SetActive (true);
				rewardContents.gameObject.SetActive (false);
			}
		}
	}
}
