/*
 * Shows one entry of the hero collection and opens its details. SetInfo loads the hero's icon from
 * the character database, stores its id for ShowHeroDetails, and maps rank to a star count: N is
 * 1, R is 3, SR is 5 and SSR is 7.
 */
using UnityEngine;

public class Widget_ZukanEntry : MonoBehaviour
{
	
	public string heroIdString = string.Empty;

	public UILabel kinomusuNumber;

	public UI2DSprite heroImage;
	
	public GameObject locked;
	
	public UIButton activeButton;
	
	public UIButton inactiveButton;
	
	public GameObject[] stars;
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
	
	
	public void SetInfo (string rank, string idString= "")
	{
		
		CharacterDefinition def = CharacterDatabase.instance.GetCharacter(idString);
		
		heroImage.sprite2D = def.LoadIconSprite();

		heroIdString = idString;
		
		switch (rank) {
		
		case "N":
			ShowStars (1);
			break;
			
		case "R":
			ShowStars (3);
			break;
			
		case "SR":
			ShowStars (5);
			break;
			
		case "SSR":
			ShowStars (7);
			break;
			
		default:
			break;
		}
	}
	
	void ShowStars (int number)
	{
		// Stars beyond number are hidden, and an unknown rank leaves the stars as they were.
		for (int i = 0; i < stars.Length; ++i) {
			if (i < number)
				stars [i].SetActive (true);
			else {
				stars [i].SetActive (false);
			}
		}
	}
	
	public void ShowHeroDetails ()
	{
		HeroDetailsPanel panel = GuiController.instance.heroDetailsPanel;
		
		panel.SetInfo (heroIdString);
		
		GuiController.instance.PushPanelOnTop(panel);
	}
}
