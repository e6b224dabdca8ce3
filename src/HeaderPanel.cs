using UnityEngine;

/// <summary>
/// Top bar: the player's clan name and icon and league icon, from the PlayerPrefs the clan panel
/// stores ("clanName", "clanIconName", "playerLeagueName").
/// </summary>
public class HeaderPanel : MonoBehaviour
{
    static readonly string[] leagues = { "Bronze", "Silver", "Gold", "Elite", "Challenger", "Expert" };

    public UILabel playerClanName;
    public UISprite clanIcon;
    public UISprite leagueIcon;

    void Start()
    {
        UpdateClanInfo();
        UpdateLeagueInfo();
    }

    public void UpdateClanInfo()
    {
        playerClanName.text = PlayerPrefs.GetString("clanName", "");
        clanIcon.spriteName = PlayerPrefs.GetString("clanIconName", "");
    }

    /// <summary>
    /// League icons are "mark_league_001_60" (Bronze) to "..._006_60" (Expert); no league hides it.
    /// </summary>
    public void UpdateLeagueInfo()
    {
        int i = System.Array.IndexOf(leagues, PlayerPrefs.GetString("playerLeagueName", ""));
        leagueIcon.gameObject.SetActive(i >= 0);
        if (i >= 0)
            leagueIcon.spriteName = "mark_league_00" + (i + 1) + "_60";
    }
}
