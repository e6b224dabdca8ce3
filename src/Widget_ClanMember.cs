/*
 * Drives one row of a clan member list or a clan search list. SetInfo fills the labels from its
 * arguments plus playerClanRole, which callers set first. The row's popup offers actions chosen
 * from two roles: the static ClanPanel.playerClanRole, which is the viewer's own role, and this
 * row's playerClanRole. Server calls go through GameSparks: ShowChosenClan loads a clan's details
 * into the join tab, and UpdatePlayerClanRole changes a member's role and then closes the popup.
 */
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using SimpleJSON;

public class Widget_ClanMember : MonoBehaviour 
{
  public UISprite   icon;
  public UILabel    nameLabel;
  public UILabel    trophiesLabel;
  public UILabel    roleLabel;

  public GameObject joinTabScrollView;
  public GameObject joinTabViewClan;
  public UILabel    chosenClanName;
  public UILabel    chosenClanDescription;

  public ClanPanel  clanPanel;
  public UIButton   btn_Kick;

  public GameObject menu;
  public GameObject popup;
  public GameObject popUpLeaderOption;
  public GameObject popUpSubLeaderOption;
  public GameObject popUpMemberOption;
  public GameObject largeBG;
  public GameObject smallBG;

  public bool       isSearchView;

  public string     clanId = string.Empty;
  public string     playerId = string.Empty;
  public string     playerClanRole = string.Empty;
  [HideInInspector]
  public string     leader = "Leader";
  public string     subLeader = "Sub-Leader";
  public string     member = "Member";

  public void SetInfo(string name, string trophies, string iconSprite)
  {
    nameLabel.text    = name;
    trophiesLabel.text   = trophies;
    icon.spriteName   = iconSprite;
    roleLabel.text    = playerClanRole;
  }

  public void ShowChosenClan()
  {
    // Asks for the team with this row's clanId and type "CLAN"; on an error the callback does
    // nothing and the view stays as it was.
    GSTypedRequest<GetTeamRequest, GetTeamResponse> get_team_request = new GetTeamRequest()
      .SetTeamId(clanId)
      .SetTeamType("CLAN");

    get_team_request.Send((response) =>
    {
      if (!response.HasErrors)
      {
        string rawData = response.JSONString;
        JSONNode data = SimpleJSON.JSON.Parse(rawData);
        JSONNode team = data["teams"][0];
        JSONNode members = team["members"];

        JSONNode scriptData = SimpleJSON.JSON.Parse(response.ScriptData.JSON);
        // The name and description are read from the script data's "clan" object, not from the
        // team record.
        JSONNode clanName = scriptData["clan"]["clanName"];
        JSONNode clanDescription = scriptData["clan"]["clanDescription"];

        joinTabViewClan.SetActive(true);
        joinTabScrollView.SetActive(false);
        clanPanel.chosenClanId = clanId;
        chosenClanName.text = clanName;
        chosenClanDescription.text = clanDescription;
      }
    });
  }

  public void ShowPlayerProfile()
  {
    HidePopUp();
    PlayerProfilePanel panel = FindObjectOfType<PlayerProfilePanel>();
    if (panel != null)
    {
      PlayerProfilePanel.playerId = playerId;
      GuiController.instance.PushHomePanel(panel);
    }
    else
    {
      print("Dont have Player Profile Panel object in scene !!!");
    }
  }

  public void HidePopUp()
  {
    // Undoes what PopUpChange turns on: the touch blocker, the menu toggle and the popup.
    clanPanel.disableTouch.SetActive(false);
    menu.GetComponent<UIToggle>().value = false;
    popup.SetActive(false);
  }

  public void PopUpChange()
  {
    // Show up
    if (popup.activeSelf == false)
    {
      clanPanel.disableTouch.SetActive(true);
      popUpLeaderOption.SetActive(false);
      popUpSubLeaderOption.SetActive(false);
      popUpMemberOption.SetActive(false);

      // Search results get the small background and no kick button, whatever anyone's role.
      if (isSearchView == true)
      {
        btn_Kick.gameObject.SetActive(false); 
        largeBG.SetActive(false);
        smallBG.SetActive(true);
      }

      else
        // Am Leader? Allow Promote
        if (ClanPanel.playerClanRole == "Leader" || ClanPanel.playerClanRole == "Owner")
        {
          largeBG.SetActive(true);
          smallBG.SetActive(false);
          btn_Kick.gameObject.SetActive(true);

          // Options follow the target's role; an Owner row falls back to the small background
          // without kick, and an unknown role shows no option group but keeps the kick button.
          switch (playerClanRole)
          {
            case "Leader":
              popUpLeaderOption.SetActive(true);
              break;
            case "Sub-Leader":
              popUpSubLeaderOption.SetActive(true);
              break;
            case "Member":
              popUpMemberOption.SetActive(true);
              break;
            case "Owner":

              btn_Kick.gameObject.SetActive(false); 
              largeBG.SetActive(false);
              smallBG.SetActive(true);
                break;
            default:
              break;
          }
        }
        else
        {
          // Viewers who are neither Leader nor Owner get no kick button.
          btn_Kick.gameObject.SetActive(false); 
          largeBG.SetActive(false);
          smallBG.SetActive(true);
        }
    }
  }

  public void UpdatePlayerClanRole(string role)
  {
    GSRequestData data = new GSRequestData();
    data.AddString("playerId", playerId);
    data.AddString("role", role);

    // Only a successful reply updates the label and field and closes the popup, so a failure
    // leaves the popup open and the old role shown.
    new LogEventRequest()
      .SetEventKey("UPDATE_PLAYER_CLAN_ROLE")
      .SetEventAttribute("EVENT_DATA", data)
      .Send((response) =>
      {
        if (!response.HasErrors)
        {
          roleLabel.text = role;
          playerClanRole = role;
          clanPanel.disableTouch.SetActive(false);
          menu.GetComponent<UIToggle>().value = false;
          popup.SetActive(false);
        }
      });
  }

  public void VisitPlayerMap()
  {
    // Without a LevelLoader the scene loads directly; either way the target id goes into the
    // static OtherVillageSceneController.playerId before the load starts.
    if (LevelLoader.instance == null)
    {
      OtherVillageSceneController.playerId = playerId;
      Application.LoadLevel("OtherVillage");
    }
    else
    {
      print("OtherVillage Load Transition");
      OtherVillageSceneController.playerId = playerId;
      LevelLoader.LoadLevel("OtherVillage", true);
    }
  }
}
