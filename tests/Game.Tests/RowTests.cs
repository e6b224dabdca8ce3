/*
 * Fills single row and view widgets placed in the Main scene through their SetInfo and similar
 * methods and checks the labels, sprites and requests they produce, along with GameConfig's time
 * and gem formatting. Rows are reached by full scene path, with fields seeded through set commands
 * before SetInfo where a row needs them. Timestamps are given as seconds before now, so
 * relative-time checks depend on which whole unit that number falls in.
 */
using System;
using System.Linq;
using GameSparks;
using Xunit;
using GameObject = UnityEngine.GameObject;
using Color = UnityEngine.Color;
using PlayerPrefs = UnityEngine.PlayerPrefs;

/// <summary>The list rows and views placed in the Main scene, and GameConfig's time formats.</summary>
public class RowTests : World
{
	const string Mail = "UI Root/MailPanel/", Chat = "UI Root/ChatPanel/";

	/// <summary>
	/// Each test starts logged in, with the login requests drained so TakeSent sees only the test's
	/// own traffic.
	/// </summary>
	public RowTests()
	{
		player.Start();
		Run("reply LoginCheck {\"scriptData\":{\"loginCheck\":\"ok\"}}", "frames 40");
		Backend.TakeSent();
	}

	/// <summary>
	/// Uses the sortable s pattern: second precision, no offset.
	/// </summary>
	static string Ago(double seconds) { return DateTime.Now.AddSeconds(-seconds).ToString("s"); }
	static T Row<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }
	/// <summary>
	/// Takes the full scene path, and arguments may be numbers.
	/// </summary>
	string Tap(string path, string method, params object[] args) { return Run("call \"" + path + "\" " + method + " " + string.Join(" ", args)); }
	static string Labels(string path) { return string.Join("|", GameObject.Find(path).GetComponentsInChildren<UILabel>().Select(l => l.text)); }

	/// <summary>
	/// 0.456 becomes the damage percent; the call's printed output is returned.
	/// </summary>
	string Battle(string league, int trophies, string clan, int stars, bool won, string secretary = "yui")
	{
		return Tap(Mail + "MailEntry", "SetInfo", "Bob", secretary, "p9", league, Ago(7300), clan, "mark_clan_002",
			"[{\"characterId\":\"kaede\",\"level\":4},{\"characterId\":\"takenoko_b\",\"level\":2}]", "{\"buna\":5,\"archer\":3}", "{\"buna\":2}",
			trophies, 1500, 900, 30, won.ToString(), stars, 0.456, "false");
	}

	[Fact]
	public void BattleLogRowShowsTheFightAndReplayLoadsItsBattle()
	{
		Assert.Equal("", Battle("Gold", 12, "Elms", 2, false));
		// Troops show x5 and x3 with levels 2 and 1, the archer missing from the level object;
		// 7300 seconds reads 2時間前 and 0.456 rounds to 46%.
		Assert.Equal("x5|Lv.2|x3|Lv.1|Lv.4|Lv.2|Bob|+12|1500|900|30|2時間前|敗北|Elms|46%|46%", Labels(Mail + "MailEntry"));
		Widget_MailEntry row = Row<Widget_MailEntry>(Mail + "MailEntry");
		Assert.Equal(new[] { "buna_1", "archer_1" }, row.GetComponentsInChildren<TroopInBattleLog>().Select(t => t.troopIcon.spriteName));
		Assert.Equal(new[] { "kaede_icon", "takenoko_b_icon" }, row.GetComponentsInChildren<HeroInBattleLog>().Select(h => h.heroImage.sprite2D.name));
		Assert.Equal(new[] { 0f, 1f, 0f, 1f }, new[] { "resultWinBG", "resultLoseBG", "damagePercentWinBG", "damagePercentLoseBG" }.Select(s => Row<UISprite>(Mail + "MailEntry/" + s).alpha));
		// Two stars light the left and right stars and leave the center off.
		Assert.Equal(new[] { 1f, 1f, 0f }, new[] { "starLeft", "starRight", "starCenter" }.Select(s => GameObject.Find(Mail + "MailEntry/" + s).GetComponent<UISprite>().alpha));
		Run("set \"" + Mail + "MailEntry.battleId\" b42");
		Tap(Mail + "MailEntry", "Replay");
		Run("frames 3");
		Assert.Equal(("BattleReplay", "b42"), (UnityEngine.Application.loadedLevelName, BattleReplayController.battleId));
	}

	[Theory]
	[InlineData("Bronze", -3, "Elms", true, "-3", "mark_league_001_60", true, "Elms", "勝利")]
	[InlineData("Expert", 0, "[none]", true, "0", "mark_league_006_60", true, "", "勝利")]
	[InlineData("Wood", 5, "Elms", false, "+5", null, false, "Elms", "敗北")]
	public void BattleLogSignsTrophiesPicksLeagueIconHidesNoClanAndTellsTheResult(string league, int trophies, string clan, bool won, string sign, string icon, bool iconShown, string clanShown, string result)
	{
		// A plus sign appears only for positive trophies, Wood hides the league icon, and [none]
		// blanks the clan.
		Battle(league, trophies, clan, 3, won);
		GameObject leagueIcon = GameObject.Find(Mail + "MailEntry").transform.Find("leagueIcon").gameObject;
		Assert.Equal(new object[] { sign, icon, iconShown, clanShown, result },
			new object[] { Row<UILabel>(Mail + "MailEntry/trophiesLabel").text, leagueIcon.GetComponent<UISprite>().spriteName,
				leagueIcon.activeSelf, Row<UILabel>(Mail + "MailEntry/clanNameLabel").text, Row<Widget_MailEntry>(Mail + "MailEntry").resultLabel.text });
	}

	[Fact]
	public void AReusedBattleRowShowsItsStarsAndLeagueIconAndNoStaleSecretary()
	{
		// The second fill must undo the first's zero stars and hidden icon, and the unknown
		// secretary clears yui's sprite.
		Battle("Wood", 5, "Elms", 0, false);
		Battle("Gold", 5, "Elms", 3, true, "nobody");
		Assert.Equal(new[] { 1f, 1f, 1f }, new[] { "starLeft", "starRight", "starCenter" }.Select(s => Row<UISprite>(Mail + "MailEntry/" + s).alpha));
		Assert.True(GameObject.Find(Mail + "MailEntry").transform.Find("leagueIcon").gameObject.activeSelf);
		Assert.Null(Row<UI2DSprite>(Mail + "MailEntry/enemySecretary").sprite2D);
	}

	[Fact]
	public void GiftRowClaimRemovesItAndSendsTheDeleteAndInboxAndAttackedRowsTellTheirTime()
	{
		string gift = Mail + "GiftLog/GiftMailEntry";
		// Gift fields are set before SetInfo reads them; 200000 seconds, just over two days, reads
		// 2日前.
		Run("set \"" + gift + ".giftShortCode\" Gacha_Premium_Ticket", "set \"" + gift + ".giftQuantity\" 3", "set \"" + gift + ".mailId\" m7");
		Tap(gift, "SetInfo", "\"a present\"", Ago(200000));
		Assert.Equal("a present|プレミアムチケット|2日前|3", Labels(gift));
		Assert.Equal("mark_ticket_64", Row<Widget_GiftMailEntry>(gift).avatar.spriteName);
		Tap(gift, "GetItem");
		Run("frames 1");
		Assert.Null(GameObject.Find(gift));
		// giftArray is a JSON array sent as an escaped string, and Single proves only one request
		// went out.
		Assert.Equal("LogEventRequest MAIL_GIFT_DELETE {\"EVENT_DATA\":{\"giftArray\":\"[{\\\"mailId\\\":\\\"m7\\\"}]\"}}", Backend.TakeSent().Single());

		Tap(Mail + "InboxEntry", "SetInfo", "hello", "hina", Ago(30), "Ann");
		Assert.Equal(("hello|Ann|few seconds ago", "hina_icon"), (Labels(Mail + "InboxEntry"), Row<Widget_InboxEntry>(Mail + "InboxEntry").avatar.sprite2D.name));
		string attacked = "UI Root/VillageAttackedMessagesPanel/AttackedMessageEntry";
		Run("set \"" + attacked + ".leagueIconName\" Silver");
		// 5400 seconds, an hour and a half, reads 1 hours ago, and Silver picks league icon 002 at
		// size 128.
		Tap(attacked, "SetInfo", "Bob", "\"took 300 gold\"", Ago(5400));
		Assert.Equal("Bob|took 300 gold|1 hours ago", Labels(attacked));
		Assert.Equal("mark_league_002_128", Row<UISprite>(attacked + "/leagueIcon").spriteName);
	}

	/// <summary>
	/// Each unit is floored: 61 seconds is 1 min, 3599 is 59 mins, 86399 is 23 hours, 172900 is 2
	/// days.
	/// </summary>
	[Theory]
	[InlineData(50, "few seconds ago")]
	[InlineData(61, "1 mins ago")]
	[InlineData(3599, "59 mins ago")]
	[InlineData(86399, "23 hours ago")]
	[InlineData(172900, "2 days ago")]
	public void RelativeTimeTakesTheLargestWholeUnit(double seconds, string shown)
	{
		Tap(Chat + "ChatMessage", "SetInfo", "hi", "akane", Ago(seconds), "chat", "Bob");
		Assert.Equal(shown, Row<Widget_ChatMessage>(Chat + "ChatMessage").timeLabel.text);
	}

	[Fact]
	public void ChatTroopRequestMakesRoomForDonationOwnLinesHideDonateAndOneHeroIsPicked()
	{
		Game.instance.displayName = "Me";
		Widget_ChatMessage line = Row<Widget_ChatMessage>(Chat + "ChatMessage");
		// A troop request from another player narrows the message to 250 and shows the donate
		// widget and button.
		Tap(Chat + "ChatMessage", "SetInfo", "\"need archers\"", "akane", Ago(120), "troopRequest", "Bob");
		Assert.Equal(("need archers|Bob|2 mins ago", 250, true, true, "akane_icon"),
			(Labels(Chat + "ChatMessage"), line.messageLabel.width, line.donateWidget.activeSelf, line.btn_Donate.gameObject.activeSelf, line.avatar.sprite2D.name));
		// A chat line from the display name Me widens back to 360 and hides donation.
		Tap(Chat + "ChatMessage", "SetInfo", "hi", "sora", Ago(1), "chat", "Me");
		Assert.Equal((360, false, false), (line.messageLabel.width, line.donateWidget.activeSelf, line.btn_Donate.gameObject.activeSelf));

		string first = Chat + "DonateGrid/DonateHeroEntry1", second = Chat + "DonateGrid/DonateHeroEntry2";
		// Arguments are unique id, level and character; kaede gets two stars and yui one.
		Tap(first, "SetInfo", 11, 3, "kaede");
		Tap(second, "SetInfo", 12, 1, "yui");
		Assert.Equal(("Lv.3", "kaede_icon"), (Row<Widget_DonateHeroEntry>(first).level.text, Row<Widget_DonateHeroEntry>(first).heroImage.sprite2D.name));
		Assert.Equal(new[] { 2, 1 }, new[] { first, second }.Select(e => Row<Widget_DonateHeroEntry>(e).stars.Count(s => s.activeSelf)));
		Tap(first, "DonateEntryOnclick");
		Tap(second, "DonateEntryOnclick");
		// Picking the second entry deselects the first, and the chat panel keeps the id as the
		// string 12.
		Assert.Equal(new[] { false, true }, new[] { first, second }.Select(e => Row<Widget_DonateHeroEntry>(e).select.activeSelf));
		Assert.Equal("12", GuiController.instance.chatPanel.selectedHeroUniqueId);
		Row<Widget_DonateHeroEntry>(first).locked.SetActive(true);
		// A locked entry ignores the click, so the selection stays on 12.
		Tap(first, "DonateEntryOnclick");
		Assert.Equal("12", GuiController.instance.chatPanel.selectedHeroUniqueId);
	}

	/// <summary>
	/// Exp is 100, 200 and 500 for levels 1 to 3 and 0 at level 4, and level minus one markers
	/// light.
	/// </summary>
	[Theory]
	[InlineData(1, 100, 0)]
	[InlineData(2, 200, 1)]
	[InlineData(3, 500, 2)]
	[InlineData(4, 0, 3)]
	public void MissionAwardGivesExpByLevelAndClaimsTheReward(int level, int exp, int lit)
	{
		string path = "UI Root/MissionPanel/MissionEntry";
		Run("set \"" + path + ".shortCode\" WIN_10");
		Tap(path, "SetInfo", "Winner", "\"win 10\"", "10/10", 1, level, "true");
		Widget_MissionEntry row = Row<Widget_MissionEntry>(path);
		Assert.Equal((lit, true, false), (row.activeLevel.Count(a => a.activeSelf), row.rewardContents.activeSelf, row.progressContents.activeSelf));
		Tap(path, "GetAward");
		Assert.Equal(exp, Game.instance.exp);
		// The exp gain goes out even at 0, before the achievement reward request.
		Assert.Equal(new[] { "LogEventRequest PLAYER_GAIN_EXP {\"EVENT_DATA\":{\"expValue\":" + exp + "}}", "LogEventRequest REWARD_ACHIEVEMENTS {\"EVENT_DATA\":{\"shortCode\":\"WIN_10\"}}" }, Backend.TakeSent());
	}

	[Fact]
	public void ProfileRankAndZukanRowsFillZukanOpensDetailsCostTurnsRedWhenShortAndInfoShowsTheUnit()
	{
		Game.instance.level = 7;
		// The profile's league icon comes from this pref: Elite maps to icon 004.
		PlayerPrefs.SetString("playerLeagueName", "Elite");
		Tap("UI Root/PlayerProfilePanel/PlayerProfile", "SetInfo", "Ann", "Elms", 1200, 40, 12, 7, 3);
		Assert.Equal("Ann|7|Elms|1200|40|12|7|3", Labels("UI Root/PlayerProfilePanel/PlayerProfile"));
		Assert.Equal("mark_league_004_60", Row<UISprite>("UI Root/PlayerProfilePanel/PlayerProfile/leagueIcon").spriteName);
		// Rank -1 shows --, and a real rank gets a trailing dot.
		Tap("UI Root/RankingPanel/RankEntry", "SetInfo", "Ann", "Elms", 1200, -1);
		Assert.Equal("--|Ann|Elms|1200", Labels("UI Root/RankingPanel/RankEntry"));
		Tap("UI Root/RankingPanel/RankEntry", "SetInfo", "Ann", "Elms", 1200, 3);
		Assert.Equal("3.", Row<Widget_RankEntry>("UI Root/RankingPanel/RankEntry").rankLabel.text);

		string zukan = "UI Root/ZukanPanel/ZukanEntry";
		Tap(zukan, "SetInfo", "SR", "kaede");
		Assert.Equal(5, Row<Widget_ZukanEntry>(zukan).stars.Count(s => s.activeSelf));
		Tap(zukan, "ShowHeroDetails");
		Run("frames 10");
		HeroDetailsPanel details = GuiController.instance.heroDetailsPanel;
		Assert.Equal((details, "カエデ", "SR", 1f), ((HeroDetailsPanel)GuiController.instance.currentPanel, details.nameLabel.text, details.rankLabel.text, details.alpha));

		Game.instance.gold = 300;
		UILabel cost = Row<UILabel>("UI Root/ShopPanel/CostView/costLabel");
		// With 300 gold a cost of 500 is red and 300 white, so holding exactly the cost is enough;
		// true shows a gems cost as a yen price.
		Tap("UI Root/ShopPanel/CostView", "SetCost", "Gold", 500, "false");
		Assert.Equal(("500", Color.red, "mark_kinka_32_s"), (cost.text, cost.color, Row<UISprite>("UI Root/ShopPanel/CostView/currencyIcon").spriteName));
		Tap("UI Root/ShopPanel/CostView", "SetCost", "Gold", 300, "false");
		Assert.Equal(Color.white, cost.color);
		Tap("UI Root/ShopPanel/CostView", "SetCost", "Gems", 120, "true");
		Assert.Equal("¥120", cost.text);

		// The property setter is called by name; the label joins the unit name, a blank line and
		// Level 1.
		Tap("UI Root/InfoPanel/ContextWidget/InfoDisplay", "set_definition", "buna");
		Assert.Equal(UnitDatabase.instance.GetUnitById("buna").name + "\n\nLevel 1", Row<UILabel>("UI Root/InfoPanel/ContextWidget/InfoDisplay/infoLabel").text);
		Assert.Equal("buna_1", Row<UISprite>("UI Root/InfoPanel/ContextWidget/InfoDisplay/iconSprite").spriteName);
	}

	[Fact]
	public void ShieldCountsDownFromGamesExpiry()
	{
		UILabel label = Row<UILabel>("UI Root/HeaderPanel/Shield/shieldLabel");
		Assert.Equal("なし", label.text);
		// 63.5 seconds ahead in round-trip format; refresh makes the widget reread it, and the
		// half second is dropped to show 1分3秒.
		Game.instance.shieldExpiry = DateTime.Now.AddSeconds(63.5).ToString("o");
		Widget_Shield.refresh = true;
		Run("frames 2");
		Assert.Equal("1分3秒", label.text);
		Run("seconds 4");
		Assert.Equal("59秒", label.text);
		// Once the expiry has passed the label returns to なし.
		Run("seconds 60");
		Assert.Equal("なし", label.text);
	}

	[Theory]
	[InlineData(0f, "", "なし", "なし", "")]
	[InlineData(42f, "42秒前", "42秒", "42秒", "42秒")]
	[InlineData(3725f, "1時間前", "1時間2分5秒", "1時間2分", "1時間2分")]
	[InlineData(90061f, "1日前", "1日1時間1分1秒", "1日1時間1分", "1日1時間1分")]
	public void DatesShowTheLargestUnitAndTimesEveryUnitWithSecondsUnderAnHour(float seconds, string date, string time, string noSeconds, string noZero)
	{
		// 3725 is 1 hour 2 minutes 5 seconds; the date keeps only the largest unit, false drops
		// seconds from an hour up, and the empty third argument blanks the zero text.
		Assert.Equal(new[] { date, time, noSeconds, noZero },
			new[] { GameConfig.FormatDate(seconds), GameConfig.FormatTime(seconds), GameConfig.FormatTime(seconds, false), GameConfig.FormatTime(seconds, false, "") });
	}

	[Fact]
	public void NectarCostsAWholeGemForAnyPartOfOne()
	{
		// 25 nectar costs 1 gem and 30 costs 2, so any part of a gem is charged as a whole one.
		Assert.Equal(new[] { 0f, 1f, 2f }, new[] { GameConfig.GetGemsToBuyNectar(0), GameConfig.GetGemsToBuyNectar(25), GameConfig.GetGemsToBuyNectar(30) });
	}
}
