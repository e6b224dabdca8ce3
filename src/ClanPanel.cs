using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SimpleJSON;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine.UI;

///////////////////////////////////////
/// The panel for managing the player's clan.
/// 
/// The class derives from AnimatedPanel, which manages animations and visibility
///////////////////////////////////////

//Clan Panel contains 3 sub-panel
//1. NoClanPanel
//2. CurrentClanPanel
//3. JoinClanInfoPanel

public class ClanPanel : AnimatedPanel
{
	//the offset of the clan items in list view
	private const float offset = 85.0f;
	//No clan panel to handle after CreateClanRequest, if return with error then show this panel
	public UIPanel noClanPanel;
	//Current clan panel to show when player join that clanId
	public UIPanel currentClanPanel;
	//Show detail info about the clanId 
	public UIPanel joinClanInfoPanel;

	///Sub widget on NoClanPanel
	public UIPanel mailClanPanel; //Mail send panel on CurrentClanPanel
	public UIPanel chooseClanIconPanel; //Clan icon choose panel on NoClanPanel
	public UIInput createClanName;//The new Clain name with GC character limit
	public UIInput createClanDescription;//The new Clain description with GC character limit
	public UIInput mailSendAllContent; //Send all mail when the Clain works
	public UIPopupList selectClanType; //select the the type of the clan
	public UIPopupList selectMinTrophy; //select the the Minimum Trophies Needed from the clan
	public UIPopupList selectAtmosphere; //select the atmosphere of the clan
	public UIPopupList selectWarFrequency;//select the Clan War Frequency of the clan
	public UIToggle joinToggle; //Show part of the widget related to join panel of the clan.
	public UIToggle searchToggle; //Show part of the widget related to search panel of the clan.
	public UIToggle createToggle; //Show part of the widget related to create panel of the clan.
	public UIToggle myClanToggle; //Show the member list of the clan
	public UIToggle currentClanSearchToggle; //Show the search the clan
	public UIWidget createClanWidget; //Create clan widget containing above all component that needed to create a clan
	public UIWidget joinClanWidget; //Join clan widget
	public UIWidget searchClanWidget; //Search clan
	public UIWidget viewMyClanWidget; //Current user's clan myClan
	public UIWidget currentSearchClanWidget;  //Current user's clan
	//current clan, that is for showing the details about teh clan
	public WidgetClanJoinInfo joinClanInfoWidget;//Widget for showing the clan details information
	public WidgetClanListItem clanListItemPrefab;

	//player trophies store it for comparing and showing or not the join button based on the trophies
	private float playerTrophies;

	////CreateClanPanel widgets
	public UISprite createClanIcon; //to show clan icon in the left if not selected chage it to default

	//CurrentClanPanel widgets
	//Clan information to show information all members in grid 
	public UILabel clanInformation; //to show the clan information

	//UIPanel currentClanPanel.
	public UILabel showClanName;//To show the clan name on the currentClanPanel panel
	public UILabel showClanDescription;//// To add clan Desription
	public UISprite showClanIcon;//show the clan icon on the currentClanPanel 

	//UIPanel currentClanPanel.
	public UIScrollView showClanScrollView; //to show scroll view of member and clan type and minimum trophy needed in the right side of the // currentclanpanel

	
	public Transform grid; //to show grid in the left side of the clan panel that is member list 
	public GameObject clanMemberWidget; //to show the members in the left grid 
	//current clan settings
	public GameObject btn_Mail;
	public GameObject btn_Edit;
	public UIButton leaveClan;
	public UIButton dropClan;
	//disableTouch in the menu
	public GameObject disableTouch; //touch disaled in the clan panel

	//join clan
	public Transform joinClanGrid; //grid in the left panel on the joinPanel
	public GameObject joinTabScrollView;//scroll view in the left panel on the joinPanel
	public string chosenClanId;//Choose teh clan Id here

	private JSONNode clans; //JSON node for storing all the cans

	private JSONNode myClan;//JSON node for my Clan

	//Edit Clan
	public GameObject widget_EditClan;//Edit Clan widget is nested in the viewMyClanWidget
	public UIInput editClanName;//Show and input clan name on the edit
	public UIInput editClanDescription;//Show and input clan description on the edit
	public UISprite editClanIcon;//Show and input clan icon on the edit
	public UIPopupList editClanType;//Show and input clan type on the edit
	public UIPopupList editMinTrophy;//Show and input minimum trophies on the edit
	public UIPopupList editAtmosphere;//Show and input clan atmosphere on the edit
	public UIPopupList editWarFrequency;//Show and input clan war frequency on the edit

	//Search Clan
	public UIInput inputKeywords; //search with keywords
	public GameObject searchScrollView; //scroll view for the search 
	public Transform searchClanGrid; //grid for the search 
	public UIInput p12InputKeywords;
	public Transform p12SearchClanGrid;
	public GameObject p12SearchScrollView;


	public string teamId = string.Empty;//Id of the team
	public static string playerClanRole;//Store the clan role here


	//Start
	IEnumerator Start () 
	{
        // Subscriptions come first so no server reply is missed; each one is undone with the same
        // handler and event name in OnDestroy.
        GameClient.SubscribeEvent(GetClansResponse, "CLANS_GET");
        GameClient.SubscribeEvent(KickPlayerResponse, "CLAN_KICK_PLAYER");
        GameClient.SubscribeEvent(SearchClanResponse, "CLAN_SEARCH");
        GameClient.SubscribeEvent(CreateClanResponse, "CLAN_CREATE");
        GameClient.SubscribeEvent(EditClanResponse, "CLAN_EDIT");
        GameClient.SubscribeEvent(DropClanResponse, "CLAN_DROP");

		// The first team query waits until the client is authenticated, polling once per frame.
		while(!GameClient.IsAuthenticated)
		{
			yield return null;
		}
		GetMyTeamsRequest();
	}

	void OnDestroy()
	{
        // These must match the subscriptions in Start exactly, or handlers stay registered after
        // this panel is destroyed.
        GameClient.UnsubscribeEvent(GetClansResponse, "CLANS_GET");
        GameClient.UnsubscribeEvent(KickPlayerResponse, "CLAN_KICK_PLAYER");
        GameClient.UnsubscribeEvent(SearchClanResponse, "CLAN_SEARCH");
        GameClient.UnsubscribeEvent(CreateClanResponse, "CLAN_CREATE");
        GameClient.UnsubscribeEvent(EditClanResponse, "CLAN_EDIT");
        GameClient.UnsubscribeEvent(DropClanResponse, "CLAN_DROP");
	}

	//Hide every open clan member popup
	public void EnableTouch()
	{
		Widget_ClanMember[] clanMembers = GameObject.FindObjectsOfType<Widget_ClanMember> ();

		foreach (Widget_ClanMember clanMember in clanMembers) 
		{
			if(clanMember.popup.activeSelf)
			{
				clanMember.HidePopUp();
			}
		}
	}

	//Show this Edit Clan when trying to edit the clan
	//Trigger: EditClan button
	public void ShowEditClan()
	{
		//Hide the Current Clan Panel, which is the Child
		viewMyClanWidget.gameObject.SetActive(false);
		widget_EditClan.SetActive(true);

		// Fields are read from myClan, which is set only when GetMyTeamsRequest gets script data
		// back.
		editClanName.value = (string)myClan [ "clanName" ];

		// The name box is filled but locked, so the existing clan name is sent back unchanged in
		// EditClan.
		editClanName.collider.enabled = false;//Disable feature for changing clan name

		//Show your clan data as the current selection
		editClanDescription.value = (string)myClan [ "clanDescription" ];
		editClanType.value =  (string)myClan [ "clanType" ];
		editMinTrophy.value = (string)myClan ["minimumTrophies"];
		editWarFrequency.value = (string)myClan [ "warFrequency" ];
		editAtmosphere.value = (string)myClan ["atmosphere"];
		editClanIcon.spriteName = (string)myClan[ "clanIconSpriteName" ];
	}

	//Glue Code for Edit the Clan
	//Trigger: Edit Button
	public void EditClan()
	{
		GSRequestData data = new GSRequestData();

		data.AddString ("clanName", editClanName.value);
		data.AddString ("clanDescription", editClanDescription.value);
		data.AddString ("clanType", editClanType.value);
		data.AddString ("minimumTrophies", editMinTrophy.value);
		data.AddString ("atmosphere", editAtmosphere.value);
		data.AddString ("warFrequency", editWarFrequency.value);
		data.AddString ("clanIconSpriteName", editClanIcon.spriteName);
		GameClient.SendEventRequest ("CLAN_EDIT", "EVENT_DATA", data, false);

		HideAllPanels();
	}

	//Response for Edit clan info
	void EditClanResponse(GSData data)
	{
		// A full team reload refreshes the member grid, header and buttons after the edit.
		GetMyTeamsRequest();

		viewMyClanWidget.gameObject.SetActive (true);
		widget_EditClan.SetActive (false);
	}

	//Glue Code: Trigger: Searchnput to search here
	public void SearchClan()
	{
		
		Transform targetGrid;
		string keyWords = string.Empty;

		// An empty teamId means the player has no clan, so the search runs on the no-clan panel's
		// inputs and grid; otherwise it uses the current-clan search tab.
		if(string.IsNullOrEmpty(teamId))
		{
			targetGrid = p12SearchClanGrid;
			keyWords = p12InputKeywords.value;
		}
		else
		{
			targetGrid = searchClanGrid;
			keyWords = inputKeywords.value;
		}

		// Old results are destroyed before the request is sent, so the grid stays empty until the
		// reply arrives.
		WidgetClanListItem[] oldItems = targetGrid.GetComponentsInChildren<WidgetClanListItem>();

		foreach (WidgetClanListItem oldItem in oldItems) {
			Destroy (oldItem.gameObject);
		}

		GSRequestData data = new GSRequestData();
		data.AddString ("keyWords", keyWords);
		GameClient.SendEventRequest ("CLAN_SEARCH", "EVENT_DATA", data, false);
	}

	//Panel Response: Glue Code fot parsing and response for the clan in the SearchClanResponse trigger from User Input 
	void SearchClanResponse(GSData data)
	{
		JSONNode responseJson = JSON.Parse(data.JSON);
		JSONNode searchResult = responseJson["searchResult"];

		Debug.Log ("Team Id: " + teamId);

		//UIGrid
		for (int i=0;i<searchResult.Count;i++)
		{
			WidgetClanListItem clanListItem = Instantiate(clanListItemPrefab) as WidgetClanListItem;
			clanListItem.gameObject.SetActive(true);

			// This uses the same teamId test as SearchClan, so results go to the grid that was
			// cleared.
			if(string.IsNullOrEmpty(teamId))
			{
				clanListItem.gameObject.transform.parent = p12SearchClanGrid;
			}
			else
			{
				clanListItem.gameObject.transform.parent = searchClanGrid;
			}
			// Rows are stacked by offset, for example i = 2 gives y = -170.
			clanListItem.gameObject.transform.localPosition = new Vector3(0, -i * offset, 0);
			clanListItem.gameObject.transform.localScale = Vector3.one;

			clanListItem.UpdateJSON(searchResult[i]);
			clanListItem.GetComponent<UIButton>().enabled=true;
		}

		// Both grids are repositioned and both scroll views reset to the top, because the reply
		// does not say which grid the search came from.
		searchClanGrid.GetComponent<UIGrid>().Reposition();
		p12SearchClanGrid.GetComponent<UIGrid>().Reposition();

		searchScrollView.transform.localPosition = Vector3.zero;
		searchScrollView.GetComponent<UIPanel>().clipOffset = Vector2.zero;

		p12SearchScrollView.transform.localPosition = Vector3.zero;
		p12SearchScrollView.GetComponent<UIPanel>().clipOffset = Vector2.zero;
	}


	//Protected method: Will show the panel
	protected override void PanelWillShow()
	{
		GetMyTeamsRequest();
	}

	private void DestroyGrid()
	{
		Widget_ClanMember[] clanMembers = grid.GetComponentsInChildren<Widget_ClanMember>();
		
		foreach (Widget_ClanMember clanMember in clanMembers) {
			Destroy (clanMember.gameObject);
		}
	}
	//Glue Code Trigger: Will trigger from HUD: "Will Remove FROM a CLAN"
	public void KickPlayer(string kickPlayerId, string kickTeamId)
	{
		GSRequestData requestData = new GSRequestData ();
		
		requestData.AddString ("playerId", kickPlayerId);
		requestData.AddString ("teamId", kickTeamId);
		
		GameClient.SendEventRequest ("CLAN_KICK_PLAYER", "EVENT_DATA", requestData, false);
	}

	//Kick Reponse: Reponse by trigger by KickPlayer() Function above 
	void KickPlayerResponse(GSData data)
	{
		GetMyTeamsRequest();
	}


	public void LeaveClan()
	{
		if(string.IsNullOrEmpty(teamId)) return;

		AlertPanel.Show("レギオンから脱退します","本当にレギオンから脱退しますか？",
		                delegate(bool ok)
		                {
			if(ok)
			{
				LeaveTeamRequest();
			}
		},true);
	}

	public void DropClan()
	{
		if(string.IsNullOrEmpty(teamId)) return;
		
		AlertPanel.Show("レギオンから脱退します","本当にレギオンから脱退しますか？",
		                delegate(bool ok)
		                {
			if(ok)
			{
				DropClanRequest();
			}
		},true);
	}

	
	
	public void ShowJoinPanel()
	{
		joinClanWidget.gameObject.SetActive(true);
		searchClanWidget.gameObject.SetActive(false);
		createClanWidget.gameObject.SetActive(false);
	}
	
	public void ShowSearchPanel()
	{
		joinClanWidget.gameObject.SetActive(false);
		searchClanWidget.gameObject.SetActive(true);
		createClanWidget.gameObject.SetActive(false);
	}

	public void ShowCreatePanel()
	{
		joinClanWidget.gameObject.SetActive(false);
		searchClanWidget.gameObject.SetActive(false);
		createClanWidget.gameObject.SetActive(true);
	}
	/////
	public void CurrentClanTabChange(UIToggle button)
	{
		// NGUI toggles also fire when turned off; only the toggle being turned on switches the
		// view.
		if(!button.value)return;
		
		if (button == myClanToggle)
		{
			viewMyClanWidget.gameObject.SetActive(true);
			currentSearchClanWidget.gameObject.SetActive(false);
			widget_EditClan.SetActive(false);
		}
		else
		{
			viewMyClanWidget.gameObject.SetActive(false);
			currentSearchClanWidget.gameObject.SetActive(true);
			widget_EditClan.SetActive(false);
		}
	}

	public void NoClanTabChange(UIToggle button)
	{
		// Only the toggle being turned on is handled, as in CurrentClanTabChange.
		if(!button.value)return;
		if(joinToggle == button)
		{
			ShowJoinPanel();
		}
		else if(searchToggle == button)
		{
			ShowSearchPanel();
		}
		else if(createToggle == button)
		{
			ShowCreatePanel();
		}
	}
	
	#region ClanPanelControlFunctions

	//Process Join Clan ClanItemSelection
	public void ClanItemSelected(WidgetClanListItem clanItem)
	{
		Debug.Log ("Clan Item: " + clanItem.clanJson.ToString());

		noClanPanel.alpha = 0;
		currentClanPanel.alpha = 0;

		joinClanInfoPanel.alpha = 1;

		joinClanInfoWidget.clanName.text = clanItem.clanJson ["clanName"].Value;
		joinClanInfoWidget.clanDescription.text = clanItem.clanJson ["clanDescription"].Value;
		joinClanInfoWidget.clanIcon.spriteName = clanItem.clanJson ["clanIconSpriteName"].Value;
		// The "/50" and the totalMembers < 50 test below both treat 50 as the member cap.
		joinClanInfoWidget.clanInformation.text = 
			clanItem.clanJson ["totalTrophy"].Value + "\n" +
				clanItem.clanJson ["totalMembers"].Value + "/50" + "\n" +
				clanItem.clanJson ["clanType"].Value + "\n" +
				clanItem.clanJson ["warFrequency"].Value + "\n" +
				clanItem.clanJson ["atmosphere"].Value + "\n" +
				clanItem.clanJson ["minimumTrophies"].Value + "\n";




		// The Join button shows only when the player has no clan, the clan is "Anyone Can Join",
		// has fewer than 50 members and the player's trophies reach the minimum.
		if(string.IsNullOrEmpty(teamId) && 
		   clanItem.clanJson["clanType"].Value == "Anyone Can Join" && 
		   clanItem.clanJson["totalMembers"].AsInt < 50 &&
		   playerTrophies >= clanItem.clanJson["minimumTrophies"].AsInt)
		{
			joinClanInfoWidget.btn_Join.SetActive(true);
		}
		else
		{
			joinClanInfoWidget.btn_Join.SetActive(false);
		}

		chosenClanId = clanItem.clanId;



		// Members of a previously viewed clan are cleared before the new team is fetched.
		Widget_ClanMember[] clanMembers = joinClanInfoWidget.grid.GetComponentsInChildren<Widget_ClanMember>();

		foreach (Widget_ClanMember clanMember in clanMembers) {
			Destroy (clanMember.gameObject);
		}

		new GetTeamRequest()
			.SetTeamId(chosenClanId)
				.SetTeamType("CLAN")
				.Send((response) => { 
			if(!response.HasErrors)
			{
				JSONNode scriptDataJson = JSON.Parse(response.JSONString);

				JSONNode members = scriptDataJson["teams"][0]["members"];

				//sort by trophies
				for (int i=0;i<members.Count-1;i++)
				{
					JSONNode leagueJson = members[i]["scriptData"]["league"];
					float trophies = 0;
					if(leagueJson != null)
					{
						trophies = leagueJson["trophies"].AsFloat;
					}
					
					for (int j=i+1;j<members.Count;j++)
					{
						JSONNode leagueJson2 = members[j]["scriptData"]["league"];
						
						float trophies2 = 0;
						if(leagueJson2 != null)
						{
							trophies2 = leagueJson2["trophies"].AsFloat;
						}
						
						if(trophies < trophies2)
						{
							JSONNode temp = members[i];
							members[i] = members[j];
							members[j] = temp;
							trophies = trophies2;
						}
					}
				}

				for (int i=0;i<members.Count;i++)
				{
					GameObject temp = Instantiate(clanMemberWidget) as GameObject;
					temp.SetActive(true);
					temp.transform.parent = joinClanInfoWidget.grid;
					
					// Rows start below a header, for example i = 1 gives y = -135 - 85 = -220.
					temp.transform.localPosition = new Vector3(250, -135 - i*offset, 0);
					temp.transform.localScale = Vector3.one;
					
					Widget_ClanMember clanMember = temp.GetComponent<Widget_ClanMember>();
					
					JSONNode leagueJson = members[i]["scriptData"]["league"];
					
					float trophies = 0;
					if(leagueJson != null)
					{
						trophies = leagueJson["trophies"].AsFloat;
					}



					JSONNode clanRoleJson = members[i]["scriptData"]["clanRole"];
					// A member with no stored role is shown as "Member".
					if(string.IsNullOrEmpty(clanRoleJson))
					{
						clanRoleJson = "Member";
					}
					clanMember.playerClanRole = clanRoleJson;
					clanMember.clanId = teamId;

					string medalName = "mark_medal_72";
					
					// The top three ranks get ranking marks and everyone else gets the default
					// medal; this relies on the sort above.
					switch(i)
					{
					case 0:
						medalName = "mark_ranking_001";
						break;
					case 1:
						medalName = "mark_ranking_002";
						break;
					case 2:
						medalName = "mark_ranking_003";
						break;
					}
					
					
					
					clanMember.SetInfo(
						members[i]["displayName"],
						trophies.ToString(),
						medalName );
					
					clanMember.playerId = members[i]["id"].Value;
					clanMember.isSearchView = true;
					// The player's own row never shows the member menu or popup.
					if(clanMember.playerId == Game.instance.playerId)
					{
						clanMember.menu.SetActive(false);
						clanMember.popup.SetActive(false);
					}

					temp.GetComponent<UIButton>().enabled = false;
					
				}
			}
		});
		
	}
	
	public void CancelJoin()
	{
		if(string.IsNullOrEmpty(teamId))
		{
			noClanPanel.alpha = 1;
			joinClanInfoPanel.alpha = 0;
			currentClanPanel.alpha = 0;
		}
		else
		{
			noClanPanel.alpha = 0;
			joinClanInfoPanel.alpha = 0;
			currentClanPanel.alpha = 1;
		}

	}
	
	public void ShowMailClanPanel()
	{
		currentClanPanel.alpha = 0;
		mailClanPanel.alpha = 1;
	}
	
	public void HideMailClanPanel()
	{
		currentClanPanel.alpha = 1;
		mailClanPanel.alpha = 0;
	}
	
	public void HideAllPanels()
	{
		noClanPanel.alpha = 0;
		joinClanInfoPanel.alpha = 0;
		currentClanPanel.alpha = 0;
	}


	public void ShowChooseClanIconPanel()
	{
		chooseClanIconPanel.gameObject.SetActive (true);
	}

	public void HideChooseClanIconPanel()
	{
		chooseClanIconPanel.gameObject.SetActive (false);
	}

	public void ConfirmChooseClanIcon()
	{
		// If more than one icon button is active, the last one found wins. The choice is copied to
		// both the create and the edit icon.
		ClanIconButton[] btns = FindObjectsOfType<ClanIconButton>();
		
		foreach(ClanIconButton btn in btns)
		{
			if(btn.isActive)
			{
				createClanIcon.spriteName = btn.spriteName;
				editClanIcon.spriteName = btn.spriteName;
			}
		}
		
		HideChooseClanIconPanel ();
	}

	public void GoHome()
	{
		GuiController.instance.GoHome ();
	}

	public void SendMailToAllMember()
	{
		GSRequestData requestData = new GSRequestData ();
		
		requestData.AddString ("message", mailSendAllContent.value);
		GameClient.SendEventRequest ("CLAN_MAIL_ALL", "EVENT_DATA", requestData, false);

		HideMailClanPanel ();
	}


	public void CreateClan()
	{
		GSRequestData requestData = new GSRequestData ();

		requestData.AddString ("clanName", createClanName.value);
		requestData.AddString ("clanDescription", createClanDescription.value);
		requestData.AddString ("clanType", selectClanType.value);
		requestData.AddString ("minimumTrophies", selectMinTrophy.value);
		requestData.AddString ("atmosphere", selectAtmosphere.value);
		requestData.AddString ("warFrequency", selectWarFrequency.value);
		requestData.AddString ("clanIconSpriteName", createClanIcon.spriteName);
		GameClient.SendEventRequest ("CLAN_CREATE", "EVENT_DATA", requestData, false);

		HideAllPanels();
	}

	void CreateClanResponse(GSData data)
	{
		GetMyTeamsRequest();
	}
	
	void LeaveTeamRequest()
	{
		new LeaveTeamRequest()
			.SetTeamId(teamId)
				.SetTeamType("CLAN")
				.Send((response) => {
			if(response.HasErrors)
			{
				Debug.Log ("Leaving clan's failed !!!");
			} else {
				Debug.Log ("Leaving clan's succesfully !!!");

				// teamId is cleared before GetClans, so later panel choices treat the player as
				// clanless.
				teamId = string.Empty;
				noClanPanel.alpha = 0;
				currentClanPanel.alpha = 0;
				GetClans();
			}
		});
	}

	void DropClanRequest()
	{
		GSRequestData requestData = new GSRequestData ();
		
		requestData.AddString ("teamId", teamId);
		GameClient.SendEventRequest ("CLAN_DROP", "EVENT_DATA", requestData, false);

		HideAllPanels();
	}

	void DropClanResponse(GSData data)
	{
		// teamId is cleared before the reload, so the no-clan panel shows if the reply has no
		// script data.
		teamId = string.Empty;
		GetMyTeamsRequest();
	}

	public void JoinClan()
	{
		if(string.IsNullOrEmpty(chosenClanId)) return;
		
		AlertPanel.Show("Alert","Are you sure you want to join this clan?",
		                delegate(bool ok)
		                {
			if(ok)
			{
				JoinChosenClan();
			}
		},true);
	}

	//process of joining a clan with clanId
	public void JoinChosenClan()
	{
		Debug.Log("Trying to join clanId: " + chosenClanId);

		HideAllPanels();

		new JoinTeamRequest()
			.SetTeamId(chosenClanId)
				.SetTeamType("CLAN")
				.Send((response) => {
			if(response.HasErrors)
			{
				Debug.Log ("Joining clan's failed !!!");

				// On failure the player gets an error alert and is returned to the join tab.
				AlertPanel.Show("Error","Error Joining Clan",
				                delegate(bool ok)
				                {
					
				},true);

				noClanPanel.alpha = 1;
				ShowJoinPanel();

			} else {
				Debug.Log ("Joining clan's succesfully !!!");

				HideAllPanels();
				GetMyTeamsRequest();
			}
		});


	}

	//Get clans with call Events: CLANS_GET
	void GetClans()
	{
		GameClient.SendEventRequest ("CLANS_GET");

		noClanPanel.alpha = 0;
		currentClanPanel.alpha = 0;
	}

	//Get GetMyTeamsRequest
	void GetMyTeamsRequest()
	{

		mailClanPanel.alpha = 0;

		// The current rows are gathered before the request and destroyed only after the new rows
		// are built, so the grid is never empty in between.
		Widget_ClanMember[] clanMembers = grid.GetComponentsInChildren<Widget_ClanMember>();

		List<string> teamTypes = new List<string> ();


		teamTypes.Add ("CLAN");



		new GetMyTeamsRequest()
			.SetOwnedOnly(false)
				.SetTeamTypes(teamTypes)
				.Send((response) => {

			// No script data is taken to mean the player is in no clan, so the list of clans to
			// join is loaded instead.
			if (response.ScriptData == null) {
				
				Debug.Log("Getting Joinable Clan List");
				GetClans ();
			}
			else
			{
				JSONNode responseJson = JSON.Parse(response.ScriptData.JSON);

				myClan = responseJson["clan"];
				
				bool isOwner = responseJson["isClanOwner"].AsBool;
				
				// An owner can disband the clan but not leave it; other members can only leave.
				if(isOwner)
				{
					leaveClan.gameObject.SetActive(false);
					dropClan.gameObject.SetActive(true);
				}
				else
				{
					leaveClan.gameObject.SetActive(true);
					dropClan.gameObject.SetActive(false);
				}
				
				HeaderPanel header = HeaderPanel.FindObjectOfType<HeaderPanel>();
				if(header != null)
				{
					header.playerClanName.text = responseJson["clan"]["clanName"];
					
					//PlayerPrefs is all string!
					PlayerPrefs.SetString("clanName", (string)responseJson["clan"]["clanName"]);
				}

				//player league info
				JSONClass playerLeagueInfo = responseJson["playerLeagueInfo"].AsObject;
				
				if(playerLeagueInfo != null)
				{
					string leagueName = playerLeagueInfo["name"].Value;
					
					PlayerPrefs.SetString("playerLeagueName", leagueName);
					GuiController.instance.headerPanel.GetComponent<HeaderPanel>().UpdateLeagueInfo();
				}

				//player clanRole
				playerClanRole = (string)responseJson["playerClanRole"];
				// Leaders and owners may edit and mail. Sub-leaders may only mail, and every other
				// role may do neither.
				if(playerClanRole == "Leader" || 
				   playerClanRole == "Owner" )
				{
					btn_Edit.SetActive(true);
					btn_Mail.SetActive(true);
				}
				else if(playerClanRole == "Sub-Leader" )
				{
					btn_Edit.SetActive(false);
					btn_Mail.SetActive(true);
				}
				else
				{
					btn_Edit.SetActive(false);
					btn_Mail.SetActive(false);
				}
				
				showClanName.text = responseJson["clan"]["clanName"];
				showClanDescription.text = responseJson["clan"]["clanDescription"];
				showClanIcon.spriteName =  responseJson["clan"]["clanIconSpriteName"];
				
				//update clanItem;
				PlayerPrefs.SetString("clanIconName",responseJson["clan"]["clanIconSpriteName"]);
				GuiController.instance.headerPanel.GetComponent<HeaderPanel>().UpdateClanInfo();
				
				// teamId set here decides which panel is shown below and where searches go.
				teamId = (string)responseJson["clan"]["teamId"];
				
				JSONNode leagueJson = responseJson["playerLeague"];
				// Stored so that ClanItemSelected can check a clan's trophy minimum.
				playerTrophies = leagueJson["trophies"].AsFloat;
				
				
				JSONNode scriptDataJson = JSON.Parse(response.JSONString);
				
				JSONArray members = scriptDataJson["teams"][0]["members"].AsArray;
				
				//sort by trophies
				for (int i=0;i<members.Count-1;i++)
				{
					JSONNode memberLeagueJson = members[i]["scriptData"]["league"];
					float trophies = 0;
					if(memberLeagueJson != null)
					{
						trophies = memberLeagueJson["trophies"].AsFloat;
					}
					
					for (int j=i+1;j<members.Count;j++)
					{
						JSONNode otherLeagueJson = members[j]["scriptData"]["league"];
						
						float trophies2 = 0;
						if(otherLeagueJson != null)
						{
							trophies2 = otherLeagueJson["trophies"].AsFloat;
						}
						
						if(trophies < trophies2)
						{
							JSONNode temp = members[i];
							members[i] = members[j];
							members[j] = temp;
							trophies = trophies2;
						}
					}
				}
				
				float totalTrophy = 0;
				
				for (int i=0;i<members.Count;i++) {
					GameObject temp = Instantiate (clanMemberWidget) as GameObject;
					temp.SetActive (true);
					temp.transform.parent = grid;
					
					// For example, i = 2 gives y = -160 - 170 = -330.
					temp.transform.localPosition = new Vector3 (-13f, -160f - i * offset, 0);
					temp.transform.localScale = Vector3.one;
					
					Widget_ClanMember clanMember = temp.GetComponent<Widget_ClanMember> ();
					
					JSONNode memberLeagueJson = members [i] ["scriptData"] ["league"];
					
					float trophies = 0;
					if (memberLeagueJson != null) {
						trophies = memberLeagueJson ["trophies"].AsFloat;
					}
					
					// The total counts the sorted members, with 0 for anyone without league data.
					totalTrophy += trophies;

					JSONNode clanRoleJson = members[i]["scriptData"]["clanRole"];
					if(string.IsNullOrEmpty(clanRoleJson))
					{
						clanRoleJson = "Member";
					}
					clanMember.playerClanRole = clanRoleJson;
					clanMember.clanId = teamId;

					string medalName = "mark_medal_72";
					
					switch (i) {
					case 0:
						medalName = "mark_ranking_001";
						break;
					case 1:
						medalName = "mark_ranking_002";
						break;
					case 2:
						medalName = "mark_ranking_003";
						break;
					}
					
					
					clanMember.SetInfo (members [i] ["displayName"],
					                    trophies.ToString (),
					                    medalName);
					
					clanMember.playerId = members [i] ["id"].Value;
					
					if (clanMember.playerId == Game.instance.playerId) {
						clanMember.menu.SetActive (false);
						clanMember.popup.SetActive (false);
					}
					
					temp.GetComponent<UIButton>().enabled = false;
				}
				
				JSONNode clanTypeJson = responseJson["clan"]["clanType"];
				JSONNode minimumTrophiesJson = responseJson["clan"]["minimumTrophies"];
				JSONNode atmosphereJson = responseJson["clan"]["atmosphere"];
				JSONNode warFrequencyJson = responseJson["clan"]["warFrequency"];
				// Lines follow the order used in ClanItemSelected: trophies, members/50, type, war
				// frequency, atmosphere, minimum trophies.
				clanInformation.text = totalTrophy + "\n" + 
					members.Count + "/50\n" + 
						(string)clanTypeJson + "\n" + 
						(string)warFrequencyJson + "\n" + 
						(string)atmosphereJson + "\n" + 
						(string)minimumTrophiesJson;
				showClanScrollView.transform.localPosition = new Vector3(0,-132,0);
				
				noClanPanel.alpha = 0;
				currentClanPanel.alpha = 1;
			}
			
			

			// This runs for both branches above and makes teamId the single source of which panel
			// is visible.
			if(string.IsNullOrEmpty(teamId))
			{
				noClanPanel.alpha = 1;
				joinClanInfoPanel.alpha = 0;
				currentClanPanel.alpha = 0;
			}
			else
			{
				noClanPanel.alpha = 0;
				joinClanInfoPanel.alpha = 0;
				currentClanPanel.alpha = 1;
			}
		
			foreach (Widget_ClanMember clanMember in clanMembers) {
				Destroy (clanMember.gameObject);
			}
		});
	}


	//Get clans response from the Cloud Code after "CLANS_GET" in function GetClans()
	void GetClansResponse(GSData data)
	{
		currentClanPanel.alpha = 0;
		noClanPanel.alpha = 1;
		
		// The old list items are gathered before new ones are added and destroyed afterwards, as
		// in GetMyTeamsRequest.
		WidgetClanListItem[] oldItems = joinClanGrid.GetComponentsInChildren<WidgetClanListItem> ();
		JSONNode responseJson = JSON.Parse(data.JSON);

		clans = responseJson["clanArray"];

		for (int i=0;i<clans.Count;i++)
		{
			WidgetClanListItem clanListItem = Instantiate(clanListItemPrefab) as WidgetClanListItem;
			clanListItem.gameObject.SetActive(true);
			clanListItem.gameObject.transform.parent = joinClanGrid;
			// Rows use the same spacing as search results, for example i = 3 gives y = -255.
			clanListItem.gameObject.transform.localPosition = new Vector3(0, -i * offset, 0);
			clanListItem.gameObject.transform.localScale = Vector3.one;

			clanListItem.UpdateJSON(clans[i]);
			clanListItem.GetComponent<UIButton>().enabled=true;
		}
		
		foreach (WidgetClanListItem oldItem in oldItems)
		{
			Destroy(oldItem.gameObject);
		}
	}
	
	#endregion
}
