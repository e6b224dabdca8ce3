/*
 * Drives the clan panel of the Main scene through scripted Run lines and checks both its widgets
 * and the backend requests it sends. Each instance starts from a player whose login check was
 * answered ok in the constructor. The static helpers build the JSON for clans, members and
 * GetMyTeamsRequest replies, and the call and set lines that act on scene objects. A reply line is
 * always listed ahead of the action that sends its request. Sent and Backend.TakeSent drain what
 * was sent, so each check on them sees only the requests since the previous drain. InClan puts the
 * player in clan t3 with a chosen role before the clan page is inspected.
 */
using System.Linq;
using GameSparks;
using UnityEngine;
using Xunit;

/// <summary>ClanPanel and Widget_ClanMember in the Main scene.</summary>
public class ClanTests : World
{
	/// <summary>
	/// Scene paths for the panel, the alert dialog and the no-clan and current-clan widgets. The
	/// (Clone) suffix matches list items and member rows that are created at run time rather than
	/// placed in the scene.
	/// </summary>
	const string Panel = "UI Root/ClanPanel", Alert = "LevelLoader/AlertPanel", NoClan = Panel + "/noClanPanel/",
		Search = NoClan + "searchClanWidget/p12SearchScrollView/p12SearchClanGrid/WidgetClanListItem(Clone)",
		Listed = NoClan + "joinClanWidget/joinTabScrollView/joinClanGrid/WidgetClanListItem(Clone)",
		View = Panel + "/currentClanPanel/viewMyClanWidget/", Member = View + "showClanScrollView/grid/Widget_ClanMember(Clone)";

	ClanPanel clan;

	/// <summary>
	/// Answers the login check with ok and runs 40 frames before reading clanPanel from
	/// GuiController, so the panel exists when each case begins.
	/// </summary>
	public ClanTests()
	{
		player.Start();
		Run("reply LoginCheck {\"scriptData\":{\"loginCheck\":\"ok\"}}", "frames 40");
		clan = GuiController.instance.clanPanel;
	}

	/// <summary>
	/// Joins the drained requests with newlines. An empty outbox gives an empty string, which the
	/// cancelled-drop check compares against.
	/// </summary>
	static string Sent() { return string.Join("\n", Backend.TakeSent()); }
	/// <summary>
	/// Paths are quoted because some contain spaces, such as UI Root. Tap runs a method on an
	/// object, and Type sets an input's value.
	/// </summary>
	static string Tap(string path, string method) { return "call \"" + path + "\" " + method; }
	static string Type(string path, string value) { return "set \"" + path + "\" " + value; }

	/// <summary>
	/// Every number goes out as a string. The name and description derive from the id, so t3 gives
	/// t3name and about t3. The defaults describe an open clan with two members and no trophy
	/// minimum.
	/// </summary>
	static string Clan(string id, string type = "Anyone Can Join", int members = 2, int minimum = 0)
	{
		return "{\"teamId\":\"" + id + "\",\"clanName\":\"" + id + "name\",\"clanDescription\":\"about " + id + "\",\"clanIconSpriteName\":\"mark_clan_002\"," +
			"\"totalTrophy\":\"900\",\"totalMembers\":\"" + members + "\",\"clanType\":\"" + type + "\",\"minimumTrophies\":\"" + minimum + "\",\"warFrequency\":\"Never\",\"atmosphere\":\"Casual\"}";
	}

	/// <summary>
	/// Wraps member objects in the teams[0].members shape, which both team replies use.
	/// </summary>
	static string Members(params string[] members) { return "\"teams\":[{\"members\":[" + string.Join(",", members) + "]}]"; }

	/// <summary>
	/// The display name is the id in capitals, and trophies sit under scriptData.league. When role
	/// is null the clanRole key is left out, and such rows later read Member.
	/// </summary>
	static string Person(string id, int trophies, string role = null)
	{
		return "{\"id\":\"" + id + "\",\"displayName\":\"" + id.ToUpper() + "\",\"scriptData\":{\"league\":{\"trophies\":" + trophies + "}" +
			(role != null ? ",\"clanRole\":\"" + role + "\"" : "") + "}}";
	}

	/// <summary>The GetMyTeamsRequest reply of a player in clan t3 with that role.</summary>
	static string MyTeams(string role, bool owner = false)
	{
		// The clan is Invite Only with a minimum of 400. Member user1 has 500 trophies and p9, a
		// Sub-Leader, has 800. These figures feed the 1300 total and the 2/50 count checked later.
		return "reply GetMyTeamsRequest {\"scriptData\":{\"clan\":" + Clan("t3", "Invite Only", 2, 400) + ",\"isClanOwner\":" + owner.ToString().ToLower() +
			",\"playerLeagueInfo\":{\"name\":\"Gold\"},\"playerClanRole\":\"" + role + "\",\"playerLeague\":{\"trophies\":500}}," +
			Members(Person("user1", 500, role), Person("p9", 800, "Sub-Leader")) + "}";
	}

	/// <summary>
	/// Ten frames let the current-clan page fill from the queued team reply.
	/// </summary>
	void InClan(string role, bool owner = false)
	{
		Run(MyTeams(role, owner), Tap(Panel, "Show"), "frames 10");
	}

	[Fact]
	public void NoClanListsAndSearchFillGridsAndAConfirmedJoinShowsTheClan()
	{
		// Two open clans come back from CLANS_GET, so the join grid holds two list items.
		Run("reply CLANS_GET {\"scriptData\":{\"type\":\"CLANS_GET\",\"clanArray\":[" + Clan("t1") + "," + Clan("t2") + "]}}", Tap(Panel, "Show"), "frames 10");
		Assert.Equal(2, GameObject.Find(NoClan + "joinClanWidget").GetComponentsInChildren<WidgetClanListItem>().Length);
		// The member count is shown against a cap of 50.
		Assert.Equal("2/50", GameObject.Find(Listed).GetComponent<WidgetClanListItem>().totalMembers.text);
		// Switching to the search tab hides the join list. The typed keyword is sent as keyWords
		// in a CLAN_SEARCH event.
		Run(Tap(NoClan + "searchToggle", "OnClick"), Type(NoClan + "searchClanWidget/p12InputKeywords", "elm"),
			"reply CLAN_SEARCH {\"scriptData\":{\"type\":\"CLAN_SEARCH\",\"searchResult\":[" + Clan("t3") + "]}}", Tap(Panel, "SearchClan"), "frames 2");
		Assert.False(clan.joinClanWidget.gameObject.activeSelf);
		Assert.Contains("LogEventRequest CLAN_SEARCH {\"EVENT_DATA\":{\"keyWords\":\"elm\"}}", Sent());
		Run(Tap(Panel, "ClanItemSelected") + " \"" + Search + "\"", "frames 2");
		// The info panel fades in and lists trophies, members, type, war frequency, atmosphere and
		// minimum. Each value, the last one included, ends with a newline.
		Assert.Equal((1f, "t3name", "900\n2/50\nAnyone Can Join\nNever\nCasual\n0\n"), (clan.joinClanInfoPanel.alpha, clan.joinClanInfoWidget.clanName.text, clan.joinClanInfoWidget.clanInformation.text));
		Assert.True(clan.joinClanInfoWidget.btn_Join.activeSelf);
		// The join goes out only after the alert's Ok. The GetMyTeamsRequest reply queued first is
		// what makes the player a Member of t3 afterwards.
		Run(MyTeams("Member"), Tap(Panel, "JoinClan"), Tap(Alert, "Ok"), "frames 3");
		Assert.Contains("JoinTeamRequest {\"teamId\":\"t3\",\"teamType\":\"CLAN\"}", Sent());
		Assert.Equal((0f, 1f), (clan.noClanPanel.alpha, clan.currentClanPanel.alpha));
		Assert.Equal(("t3name", "about t3", "mark_clan_002"), (clan.showClanName.text, clan.showClanDescription.text, clan.showClanIcon.spriteName));
		// The page sums member trophies, 500 + 800 = 1300, rather than showing the 900 from the
		// clan data. Unlike the join info, the last line has no trailing newline.
		Assert.Equal("1300\n2/50\nInvite Only\nNever\nCasual\n400", clan.clanInformation.text);
		HeaderPanel header = GuiController.instance.headerPanel.GetComponent<HeaderPanel>();
		// Joining also sets the header's clan name and icon, and the league icon is checked
		// alongside them.
		Assert.Equal(("t3name", "mark_clan_002", "mark_league_003_60"), (header.playerClanName.text, header.clanIcon.spriteName, header.leagueIcon.spriteName));
	}

	/// <summary>
	/// Each case changes one condition from the open one. 49 members still leaves room under 50, 50
	/// is full, Invite Only hides the button, and a minimum of 1 is not reached.
	/// </summary>
	[Theory]
	[InlineData("Anyone Can Join", 49, 0, true)]
	[InlineData("Invite Only", 2, 0, false)]
	[InlineData("Anyone Can Join", 50, 0, false)]
	[InlineData("Anyone Can Join", 2, 1, false)]
	public void JoinButtonShowsOnlyForAnOpenClanWithRoomWhoseMinimumThePlayerReaches(string type, int members, int minimum, bool shown)
	{
		Run("reply CLANS_GET {\"scriptData\":{\"type\":\"CLANS_GET\",\"clanArray\":[" + Clan("t1", type, members, minimum) + "]}}", Tap(Panel, "Show"), "frames 2",
			Tap(Panel, "ClanItemSelected") + " \"" + Listed + "\"");
		Assert.Equal(shown, clan.joinClanInfoWidget.btn_Join.activeSelf);
	}

	[Fact]
	public void AClansPageListsMembersByTrophiesWithMedalsAndInAClanNoJoinShows()
	{
		InClan("Member");
		// Searching from the current-clan page, the GetTeamRequest reply gives the selected clan's
		// members. Member b has no scriptData, so it shows 0 trophies.
		Run(Tap(Panel + "/currentClanPanel/currentClanSearchToggle", "OnClick"), "reply CLAN_SEARCH {\"scriptData\":{\"type\":\"CLAN_SEARCH\",\"searchResult\":[" + Clan("t1") + "]}}", Tap(Panel, "SearchClan"),
			"reply GetTeamRequest {" + Members(Person("a", 300, "Owner"), "{\"id\":\"b\",\"displayName\":\"B\"}", Person("c", 700), Person("user1", 500), Person("e", 100)) + "}",
			"frames 2", Tap(Panel, "ClanItemSelected") + " \"" + Panel + "/currentClanPanel/currentSearchClanWidget/searchScrollView/searchClanGrid/WidgetClanListItem(Clone)\"", "frames 2");
		Assert.False(clan.joinClanInfoWidget.btn_Join.activeSelf);
		Widget_ClanMember[] rows = clan.joinClanInfoWidget.grid.GetComponentsInChildren<Widget_ClanMember>();
		// Rows sort by trophies in descending order. The top three get ranking marks 001 to 003
		// and the rest get mark_medal_72, while a missing role reads Member.
		Assert.Equal(new[] { "C 700 mark_ranking_001 Member", "USER1 500 mark_ranking_002 Member", "A 300 mark_ranking_003 Owner", "E 100 mark_medal_72 Member", "B 0 mark_medal_72 Member" },
			rows.Select(r => r.nameLabel.text + " " + r.trophiesLabel.text + " " + r.icon.spriteName + " " + r.roleLabel.text));
		// Only the user1 row has its menu hidden.
		Assert.Equal(new[] { true, false, true, true, true }, rows.Select(r => r.menu.activeSelf));
	}

	[Fact]
	public void AFailedJoinReturnsToTheJoinList()
	{
		// The fail line makes JoinTeamRequest return an error. After Ok, the info panel fades out
		// and the no-clan list is visible again.
		Run("reply CLANS_GET {\"scriptData\":{\"type\":\"CLANS_GET\",\"clanArray\":[" + Clan("t1") + "]}}", Tap(Panel, "Show"), "frames 2", Tap(Panel, "ClanItemSelected") + " \"" + Listed + "\"",
			"fail JoinTeamRequest {\"error\":\"full\"}", Tap(Panel, "JoinClan"), Tap(Alert, "Ok"), "frames 3");
		Assert.Equal((1f, 0f), (clan.noClanPanel.alpha, clan.joinClanInfoPanel.alpha));
	}

	[Fact]
	public void OwnClanSortsMembersByTrophiesAndAnAcceptedRoleChangeFreesTheScreen()
	{
		// Splices member m with 600 trophies in before the members array closes, so the grid holds
		// 800, 600 and 500. The role change made through the first row's menu must then leave
		// disableTouch off.
		Run(MyTeams("Owner", true).Replace("]}]", "," + Person("m", 600) + "]}]"), Tap(Panel, "Show"), "frames 10", Tap(Member + "/menu", "OnClick"), Tap(Member, "UpdatePlayerClanRole") + " Leader", "frames 1");
		Assert.Equal(new[] { "800", "600", "500" }, clan.grid.GetComponentsInChildren<Widget_ClanMember>().Select(r => r.trophiesLabel.text));
		Assert.False(clan.disableTouch.activeSelf);
	}

	/// <summary>
	/// An Owner sees edit, mail and drop, and a Leader sees leave in place of drop. A Sub-Leader
	/// also loses edit, and a Member keeps only leave.
	/// </summary>
	[Theory]
	[InlineData("Owner", true, "edit mail drop")]
	[InlineData("Leader", false, "edit mail leave")]
	[InlineData("Sub-Leader", false, "mail leave")]
	[InlineData("Member", false, "leave")]
	public void ClanButtonsFollowTheRoleAndOwnership(string role, bool owner, string buttons)
	{
		InClan(role, owner);
		// Pairing each button with a name lets the active ones be compared as one ordered string.
		var shown = new[] { ("edit", clan.btn_Edit), ("mail", clan.btn_Mail), ("leave", clan.leaveClan.gameObject), ("drop", clan.dropClan.gameObject) };
		Assert.Equal(buttons, string.Join(" ", shown.Where(b => b.Item2.activeSelf).Select(b => b.Item1)));
	}

	[Theory]
	[InlineData("Leader", "Sub-Leader", "btn_Kick popUpSubLeaderOption largeBG")]
	[InlineData("Owner", "Member", "btn_Kick popUpMemberOption largeBG")]
	[InlineData("Leader", "Owner", "smallBG")]
	[InlineData("Sub-Leader", "Member", "smallBG")]
	public void MemberPopupOffersRoleOptionsAndKickOnlyToLeadersAndNeverOnAnOwner(string viewer, string row, string options)
	{
		InClan(viewer);
		Widget_ClanMember member = GameObject.Find(Member).GetComponent<Widget_ClanMember>();
		// The row's role is set by hand after loading, so the popup reflects the case's row role
		// rather than the role in the reply.
		member.playerClanRole = row;
		Run(Tap(Member + "/menu", "OnClick"));
		Assert.True(member.popup.activeSelf && clan.disableTouch.activeSelf);
		// Reads the names of the popup's active direct children, in child order.
		Assert.Equal(options, string.Join(" ", member.popup.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
		// EnableTouch closes both the popup and the touch blocker.
		Run(Tap(Panel, "EnableTouch"));
		Assert.False(member.popup.activeSelf || clan.disableTouch.activeSelf);
	}

	[Fact]
	public void ClanRequestsAreSentAndTheirRepliesReloadTheClan()
	{
		InClan("Owner", true);
		// The row's label changes at once, and the event names p9, so the row found at Member is
		// p9's.
		Run(Tap(Member, "UpdatePlayerClanRole") + " Leader", "frames 1");
		Assert.Equal("Leader", GameObject.Find(Member).GetComponent<Widget_ClanMember>().roleLabel.text);
		Assert.Equal("LogEventRequest UPDATE_PLAYER_CLAN_ROLE {\"EVENT_DATA\":{\"playerId\":\"p9\",\"role\":\"Leader\"}}", Backend.TakeSent().Last());
		// Edit, mail and kick are sent in that order. The CLAN_EDIT and CLAN_KICK_PLAYER replies
		// each trigger a GetMyTeamsRequest, which gives the two reloads at the end of the list.
		Run(Tap(Panel, "ShowEditClan"), Type(Panel + "/currentClanPanel/widget_EditClan/editClanDescription", "calm"),
			Tap(Panel, "EditClan"), Tap(Panel, "ShowMailClanPanel"), Type(Panel + "/mailClanPanel/mailSendAllContent", "hi all"),
			Tap(Panel, "SendMailToAllMember"), Tap(Panel, "KickPlayer") + " p9 t3",
			"reply CLAN_EDIT {\"scriptData\":{\"type\":\"CLAN_EDIT\"}}", "reply CLAN_KICK_PLAYER {\"scriptData\":{\"type\":\"CLAN_KICK_PLAYER\"}}", "frames 2");
		// After an edit, the name field stops taking input.
		Assert.False(clan.editClanName.collider.enabled);
		// The edit resends the clan's other fields unchanged, with only the description replaced.
		Assert.Equal(new[] {
			"LogEventRequest CLAN_EDIT {\"EVENT_DATA\":{\"clanName\":\"t3name\",\"clanDescription\":\"calm\",\"clanType\":\"Invite Only\",\"minimumTrophies\":\"400\",\"atmosphere\":\"Casual\",\"warFrequency\":\"Never\",\"clanIconSpriteName\":\"mark_clan_002\"}}",
			"LogEventRequest CLAN_MAIL_ALL {\"EVENT_DATA\":{\"message\":\"hi all\"}}", "LogEventRequest CLAN_KICK_PLAYER {\"EVENT_DATA\":{\"playerId\":\"p9\",\"teamId\":\"t3\"}}",
			"GetMyTeamsRequest {\"ownedOnly\":false,\"teamTypes\":[\"CLAN\"]}", "GetMyTeamsRequest {\"ownedOnly\":false,\"teamTypes\":[\"CLAN\"]}" }, Backend.TakeSent());

		// Cancelling the alert sends nothing.
		Run(Tap(Panel, "DropClan"), Tap(Alert, "Cancel"), "frames 2");
		Assert.Equal("", Sent());
		// The empty GetMyTeamsRequest reply means the reload after CLAN_DROP finds no clan. The
		// panel then requests CLANS_GET and shows the no-clan page.
		Run("reply GetMyTeamsRequest {}", Tap(Panel, "DropClan"), Tap(Alert, "Ok"), "reply CLAN_DROP {\"scriptData\":{\"type\":\"CLAN_DROP\"}}", "frames 3");
		Assert.Equal("LogEventRequest CLAN_DROP {\"EVENT_DATA\":{\"teamId\":\"t3\"}}\nGetMyTeamsRequest {\"ownedOnly\":false,\"teamTypes\":[\"CLAN\"]}\nLogEventRequest CLANS_GET {}", Sent());
		Assert.Equal((1f, 0f), (clan.noClanPanel.alpha, clan.currentClanPanel.alpha));

		// Icon3 yields mark_clan_003. Fields left unset go out as an empty description, Anyone Can
		// Join, Casual and Always.
		Run(Tap(Panel, "ShowChooseClanIconPanel"), Tap(NoClan + "chooseClanIconPanel/Icon3", "OnClick"), Tap(Panel, "ConfirmChooseClanIcon"),
			Tap(NoClan + "createToggle", "OnClick"), Type(NoClan + "createClanWidget/createClanName", "Elms"), Type(NoClan + "createClanWidget/selectMinTrophy", "800"), Tap(Panel, "CreateClan"), "frames 2");
		Assert.Equal("LogEventRequest CLAN_CREATE {\"EVENT_DATA\":{\"clanName\":\"Elms\",\"clanDescription\":\"\",\"clanType\":\"Anyone Can Join\",\"minimumTrophies\":\"800\"," +
			"\"atmosphere\":\"Casual\",\"warFrequency\":\"Always\",\"clanIconSpriteName\":\"mark_clan_003\"}}", Sent().Split('\n')[0]);
	}

	[Fact]
	public void LeavingAfterConfirmListsClansAndAMemberOpensProfileAndVisitsTheMap()
	{
		InClan("Member");
		// The profile panel opens with p9 as its player id.
		Run(Tap(Member, "ShowPlayerProfile"), "frames 10");
		Assert.Equal(("p9", (PanelController)GuiController.instance.profilePanel), (PlayerProfilePanel.playerId, GuiController.instance.currentPanel));
		// Drains the requests sent so far, so the next check sees only the leave.
		Sent();
		Run(Tap(Panel, "LeaveClan"), Tap(Alert, "Ok"), "frames 3");
		Assert.Equal("LeaveTeamRequest {\"teamId\":\"t3\",\"teamType\":\"CLAN\"}\nLogEventRequest CLANS_GET {}", Sent());
		Assert.Equal("", clan.teamId);
		// The member row still exists after leaving, and it loads the OtherVillage scene for p9.
		Run(Tap(Member, "VisitPlayerMap"), "frames 30");
		Assert.Equal(("OtherVillage", "p9"), (Application.loadedLevelName, OtherVillageSceneController.playerId));
	}
}
