/*
 * Shows the player's current league with trophies and division bonus, plus a table of every league
 * division with its trophy range and bonuses. PanelWillShow sends the LEAGUE_GET event, and the
 * reply is handled by LeagueGetResponse after Start subscribes it. That handler refreshes the
 * player's row on each reply but builds the division table only when the grid holds no active
 * entries yet. Each division row is cloned from a per-league template chosen by the league name.
 */
using UnityEngine;
using GameSparks.Core;
using SimpleJSON;

public class LeaguePanel : AnimatedPanel
{
    const float offset = 90f;

    public Widget_LeagueEntry playerLeagueEntry;
    public GameObject widget_LeagueEntry;
    public Transform leagueGrid;
    public UIPanel scrollView;

    [SerializeField]
    private GameObject bronzeLeagueEntry;
    [SerializeField]
    private GameObject silverLeagueEntry;
    [SerializeField]
    private GameObject goldLeagueEntry;
    [SerializeField]
    private GameObject eliteLeagueEntry;
    [SerializeField]
    private GameObject challengerLeagueEntry;
    [SerializeField]
    private GameObject expertLeagueEntry;

    public override string placeName
    {
        get
        {
            return Language.Get("League", "PageName");
        }
    }

    void Start()
    {
        GameClient.SubscribeEvent(LeagueGetResponse, "LEAGUE_GET");
    }

    void OnDestroy()
    {
        GameClient.UnsubscribeEvent(LeagueGetResponse, "LEAGUE_GET");
    }

    void LeagueGetResponse(GSData data)
    {
        JSONNode json = JSON.Parse(data.JSON);

        JSONArray leagueArray = json["leagueArray"].AsArray;
        JSONNode playerLeagueData = json["playerLeagueData"];
        JSONNode playerLeague = json["playerLeague"];
        int playerDivision = json["playerDivision"].AsInt;
        JSONNode divisionBonus = json["divisionBonus"];
        // Missing bonus fields display as 0, because SimpleJSON treats an absent key as equal to
        // null.
        int gold = divisionBonus["gold"] == null ? 0 : divisionBonus["gold"].AsInt;
        int elixir = divisionBonus["elixir"] == null ? 0 : divisionBonus["elixir"].AsInt;
        int darkElixir = divisionBonus["darkElixir"] == null ? 0 : divisionBonus["darkElixir"].AsInt;

        playerLeagueEntry.gameObject.SetActive(true);

        // The localization key joins league name and division, e.g. Gold and 2 give Gold2; with no
        // league name, a fixed placeholder text is shown instead.
        if (playerLeague["name"] != null)
        {
            playerLeagueEntry.SetInfo(Language.Get(playerLeague["name"] + playerDivision.ToString(), "LeagueName"), Mathf.Round(playerLeagueData["trophies"].AsFloat).ToString(), string.Empty, gold.ToString(), elixir.ToString(), darkElixir.ToString());
        }
        else
        {
            playerLeagueEntry.SetInfo("なし", Mathf.Round(playerLeagueData["trophies"].AsFloat).ToString(), string.Empty, gold.ToString(), elixir.ToString(), darkElixir.ToString());
        }

        // Without the includeInactive flag only active entries count; once any division row
        // exists, the table is left as built and only the player row changes.
        Widget_LeagueEntry[] items = leagueGrid.GetComponentsInChildren<Widget_LeagueEntry>();

        if (items.Length > 0)
        {
            return;
        }

        for (int i = 0; i < leagueArray.Count; i++)
        {
            JSONArray divisionsArray = leagueArray[i]["divisions"].AsArray;

            for (int j = 0; j < divisionsArray.Count; j++)
            {
                string lowVal = string.Empty;
                string highVal = string.Empty;
                // A division's range runs from its own threshold to the next one, and at a
                // league's last division it runs to the next league's first threshold; the final
                // division of the final league gets an open upper bound. For example, Bronze
                // [400,500,600] followed by Silver [800,...] yields 400–500, 500–600 and 600–800.
                if (j < divisionsArray.Count - 1)
                {
                    lowVal = divisionsArray[j];
                    highVal = divisionsArray[j + 1];
                }
                else
                {
                    if (i < leagueArray.Count - 1)
                    {
                        JSONArray nextDivisionsArray = leagueArray[i + 1]["divisions"].AsArray;
                        lowVal = divisionsArray[j];
                        highVal = nextDivisionsArray[0];
                    }
                    else
                    {
                        lowVal = divisionsArray[j];
                        highVal = "????";
                    }
                }

                GameObject go = null;

                switch (leagueArray[i]["name"].Value)
                {
                    case "Bronze":
                        go = Instantiate(bronzeLeagueEntry) as GameObject;
                        break; 
                    case "Silver":
                        go = Instantiate(silverLeagueEntry) as GameObject;
                        break;
                    case "Gold":
                        go = Instantiate(goldLeagueEntry) as GameObject;
                        break;
                    case "Elite":
                        go = Instantiate(eliteLeagueEntry) as GameObject;
                        break;
                    case "Challenger":
                        go = Instantiate(challengerLeagueEntry) as GameObject;
                        break;
                    case "Expert":
                        go = Instantiate(expertLeagueEntry) as GameObject;
                        break;
                }

                // Divisions are numbered downward, so with three thresholds j = 0, 1, 2 become
                // divisions 3, 2, 1; the same number picks the divisionN bonus entry.
                int divisionNumber = divisionsArray.Count - j;

                string leagueName = leagueArray[i]["name"] + divisionNumber.ToString();

                go.SetActive(true);
                go.transform.parent = leagueGrid;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                go.GetComponent<Widget_LeagueEntry>().SetInfo(
                Language.Get(leagueName, "LeagueName"),
                lowVal,
                highVal,
                leagueArray[i]["divisionBonus"]["division" + divisionNumber]["gold"],
                leagueArray[i]["divisionBonus"]["division" + divisionNumber]["elixir"],
                leagueArray[i]["divisionBonus"]["division" + divisionNumber]["darkElixir"]);

                // Stores the raw league name on the widget, separate from the localized display
                // text.
                go.GetComponent<Widget_LeagueEntry>().leagueName = leagueArray[i]["name"].Value;
            }
        }

        // Sets the flag and also calls Reposition directly, so new rows are laid out right away
        // rather than waiting for the flag.
        leagueGrid.GetComponent<UIGrid>().repositionNow = true;
        leagueGrid.GetComponent<UIGrid>().Reposition();
    }

    public void UpdateDisplay()
    {
        GameClient.SendEventRequest("LEAGUE_GET");
    }

    protected override void PanelWillShow()
    {
        UpdateDisplay();
    }

    protected override void PanelDidShow()
    {
        if (Game.instance.GetFlag("leagueTutorial") == null)
        {
            Tutorial.DoTutorialSeries("league", 3);
            Game.instance.SetFlag("leagueTutorial");
        }
    }
}
