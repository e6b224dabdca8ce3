/*
 * Shows one leaderboard row and opens its menu popup, recording the row's player as the ranking
 * panel's selected player.
 */
using UnityEngine;

public class Widget_RankEntry : MonoBehaviour
{
	
	
	[HideInInspector]
	public string playerId = string.Empty;
	
	public UILabel rankLabel;
	public UILabel displayNameLabel;
	public UILabel clanNameLabel;
	public UILabel trophyCountLabel;
	
	public Transform menu;
	public GameObject popUp;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetInfo (string displayName, string clanName, string trophyCount, int rankIndex = -1)
	{
		displayNameLabel.text = displayName;
		clanNameLabel.text = clanName;
		trophyCountLabel.text = trophyCount;
		
		if (rankLabel)
		{
			// A negative rank, which is the default, shows "--"; rank 5 shows "5.".
			if (rankIndex < 0)
			{
				rankLabel.text = "--";
			} else
			{
				rankLabel.text = rankIndex.ToString() + ".";
			}
		
		}
	}
	
	public void PopUpWillShow()
	{
		popUp.gameObject.SetActive(true);
		popUp.transform.position = menu.position;
		
		// After moving to the menu's world position, the popup is shifted 95 units down in its
		// parent's local space.
		popUp.transform.localPosition += Vector3.down * 95f;
		
		GuiController.instance.rankingPanel.selectedPlayerId = playerId;
	}
}
