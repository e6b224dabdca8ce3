/*
 * Shows one hero a player can donate, with icon, level and rank stars. It lets at most one entry
 * under the chat panel's donate grid be selected at a time, and the selected hero's id is kept in
 * ChatPanel.selectedHeroUniqueId.
 */
using UnityEngine;
using SimpleJSON;

public class Widget_DonateHeroEntry : MonoBehaviour 
{
  public UI2DSprite   heroImage;
  public GameObject   locked;
  public GameObject   select;
  public UILabel      level;
  public GameObject[] stars;

  [HideInInspector]
  public string       heroIdString = string.Empty;
  [HideInInspector]
  public string     heroUniqueId = string.Empty;

  void Start()
  {

  }

  public void SetInfo(string uniqueId, int heroLevel, string idString = "")
  {
    CharacterDefinition character = CharacterDatabase.instance.GetCharacter(idString);
    heroImage.sprite2D = character.LoadIconSprite();
    heroIdString = idString;
    heroUniqueId = uniqueId;
    level.text = "Lv." + heroLevel;

    // R, SR and SSR map to one, two and three stars; any other rank leaves the stars as they were.
    switch (character.rankId)
    {
      case "R":
        ShowStars(1);
        break;

      case "SR":
        ShowStars(2);
        break;

      case "SSR":
        ShowStars(3);
        break;

      default:
        break;
    }
  }

  private void ShowStars(int number)
  {
    // The first number stars are shown and the rest hidden: with four stars and number 2, indices
    // 0 and 1 show and 2 and 3 hide.
    for (int i = 0; i < stars.Length; i++)
    {
      if (i < number)
      {
        stars[i].SetActive(true);
      }
      else
      {
        stars[i].SetActive(false);
      }
    }
  }

  public void DonateEntryOnclick()
  {
    if (locked.activeSelf == true)
    {
      return;
    }

    ChatPanel panel = FindObjectOfType<ChatPanel>();
    if (panel != null)
    {
      Widget_DonateHeroEntry[] widgets = panel.donateGrid.GetComponentsInChildren<Widget_DonateHeroEntry>();
      foreach(Widget_DonateHeroEntry widget in widgets)
      {
        widget.select.SetActive(false);
      }

      select.SetActive(true); 
      panel.selectedHeroUniqueId = heroUniqueId;

      print("Selected hero: " + panel.selectedHeroUniqueId);
    }
  }
}
