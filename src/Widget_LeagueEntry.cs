/*
 * Shows one league division row: name, trophy range and three resource bonus labels. SetInfo fills
 * them and then calls UpdateLeagueInfo to set the icon. The icon comes from
 * Game.instance.playerLeagueName, not from the arguments, so rows filled while that value is
 * unchanged all show the same icon.
 */
using UnityEngine;

public class Widget_LeagueEntry : MonoBehaviour
{	
    public UISprite background;
	
    public UILabel divisionNameLabel;

    [SerializeField]
    private UILabel trophiesMinLabel;
	
    [SerializeField]
    private UILabel trophiesMaxLabel;
	
    public UILabel goldBonusLabel;
    
    public UILabel elixirBonusLabel;
    
    public UILabel darkElixirBonusLabel;

    [SerializeField]
    private UISprite leagueIcon;

    public string leagueName = string.Empty;


	// Use this for initialization
  void Start ()
  {

  }
	
	// Update is called once per frame
  void Update ()
  {

  }

  public void UpdateLeagueInfo()
  {
    // Does nothing when no icon is assigned; otherwise the color is reset to white first, so an
    // earlier half-transparent state does not carry over.
    if (leagueIcon)
    {
      leagueIcon.gameObject.SetActive(true);
      leagueIcon.color = Color.white;

      switch(Game.instance.playerLeagueName)
      {
        case "Bronze":
            leagueIcon.spriteName = "mark_league_001_60"; 
            break;

        case "Silver":
          leagueIcon.spriteName = "mark_league_002_60"; 
          break;

        case "Gold":
          leagueIcon.spriteName = "mark_league_003_60";
          break;

        case "Elite":
          leagueIcon.spriteName = "mark_league_004_60"; 
          break;

        case "Challenger":
          leagueIcon.spriteName = "mark_league_005_60"; 
          break;

        case "Expert":
          leagueIcon.spriteName = "mark_league_006_60"; 
          break;

        // Unknown league names keep the last sprite and fade it to 50% alpha.
        default:
          leagueIcon.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
          break;
      }
    }
  }

  public void SetInfo(string divisionName, string trophiesMin, string trophiesMax,
    string goldBonus, string elixirBonus, string darkElixirBonus)
  {
    // A null division name keeps the label's current text; the other arguments are written as
    // given.
    if (divisionName != null)
    {
      divisionNameLabel.text = divisionName; 
    }

    trophiesMinLabel.text = trophiesMin;
    trophiesMaxLabel.text = trophiesMax;
    goldBonusLabel.text   = goldBonus;
    elixirBonusLabel.text = elixirBonus;
    darkElixirBonusLabel.text = darkElixirBonus;

    UpdateLeagueInfo();
  }
}
