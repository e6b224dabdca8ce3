/*
 * Drives the Main scene through World's text commands. Each test starts logged in, stages backend
 * replies, failures or pushes with Run, presses UI methods with call commands and advances frames.
 * It then checks game state, the panel stack and the requests the backend recorded. Sent drains
 * that record, so each check on it sees only what went out since the previous drain. Replies are
 * staged before the frames in which their request goes out.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>Backend messages and requests, menu navigation, league table, leaders, items, medal exchange.</summary>
public class MenuTests : World
{
	const string Alert = "LevelLoader/AlertPanel";

	/// <summary>
	/// Stages the LoginCheck reply, lets forty frames finish the login, then drains the login
	/// requests so every test's first Sent starts empty.
	/// </summary>
	public MenuTests()
	{
		player.Start();
		Run("reply LoginCheck {\"scriptData\":{\"loginCheck\":\"ok\"}}", "frames 40");
		Backend.TakeSent();
	}

	static GuiController Gui { get { return GuiController.instance; } }
	static string Sent() { return string.Join("\n", Backend.TakeSent()); }
	static T At<T>(string path) { return GameObject.Find("UI Root/" + path).GetComponent<T>(); }
	static string Text(Component parent, string child) { return parent.transform.Find(child).GetComponent<UILabel>().text; }
	static string AlertTitle() { return GameObject.Find(Alert).GetComponent<AlertPanel>().titleLabel.text; }
	/// <summary>
	/// rest must be empty or begin with a comma; type gold with rest ,"value":1200 gives push
	/// {"data":{"type":"gold","value":1200}}.
	/// </summary>
	static string Push(string type, string rest) { return "push {\"data\":{\"type\":\"" + type + "\"" + rest + "}}"; }
	/// <summary>
	/// The path is appended straight to UI Root, so an empty path calls the method on UI Root
	/// itself and a child path must begin with a slash.
	/// </summary>
	string Tap(string path, string method, params string[] args) { return Run("call \"UI Root" + path + "\" " + method + " " + string.Join(" ", args)); }
	static string Panel(string name) { return "\"UI Root/" + name + "\""; }

	[Fact]
	public void PushedMessagesChangeGameState()
	{
		// Seventeen pushes, covering every field asserted below, are delivered together and
		// handled within one frame.
		Run(Push("gold", ",\"value\":1200"), Push("elixir", ",\"value\":800"), Push("darkElixir", ",\"value\":30"), Push("gems", ",\"value\":55"),
			Push("medals", ",\"value\":12.7"), Push("exp", ",\"value\":99"), Push("item", ",\"shortCode\":\"Hero_Restore_Potion\",\"quantity\":3"),
			Push("item", ",\"shortCode\":\"gacha_premium_ticket\",\"quantity\":2"), Push("Mail", ",\"mailType\":\"TextMessage\",\"message\":{\"text\":\"hi\"}"),
			Push("Mail", ",\"mailType\":\"CombatMessage\",\"message\":{\"combatType\":\"attack\"}"),
			Push("Mail", ",\"mailType\":\"CombatMessage\",\"message\":{\"combatType\":\"defense\"}"),
			Push("Mail", ",\"mailType\":\"GiftMessage\",\"message\":{}"), Push("EarnedAchievement", ""),
			Push("campaignData", ",\"campaignData\":{\"stage\":4}"), Push("collectCharacter", ",\"rankId\":\"SR\",\"count\":5"),
			Push("medalExchangeData", ",\"value\":{\"hero_restore_potion\":2}"), Push("dailyGacha", ",\"gachaTime\":\"2024-05-01T10:00:00\""), "frames 1");
		Game game = Game.instance;
		// Medals arrive as 12.7 but read 12, so the fraction is dropped rather than rounded to 13.
		Assert.Equal((1200f, 800f, 30f, 55f, 12, 99), (game.gold, game.elixir, game.darkElixir, game.gems, game.medals, game.exp));
		// Four Mail pushes of any mailType give four new-mail notices; the item quantities 3 and 2
		// land in potions and tickets.
		Assert.Equal((3, 2, 4, 1, 5, 2), (game.revivePotion, game.gachaTickets, game.noticeNewMail, game.noticeEarnArchivement, game.collectedHeroesSR, game.exchangedPotions));
		// Mail is sorted by mailType and combatType: text to the inbox, attack to attackMails,
		// defense to both defense lists.
		Assert.Equal("hi", Assert.Single(game.inboxMails)["text"].Value);
		Assert.Equal("attack", Assert.Single(game.attackMails)["combatType"].Value);
		Assert.Equal("defense", Assert.Single(game.newDefenseMails)["combatType"].Value);
		Assert.Single(game.defenseMails);
		Assert.True(MailPanel.forceGet);
		Assert.Equal(4, game.campaignData["stage"].AsInt);
		Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), game.gachaDailyTime);
	}

	[Fact]
	public void MessagesWithoutDataOrTypeAreDroppedAndOddValuesTakeTheirBranch()
	{
		// Nonzero starting values let the test see the empty exchange object and the unreadable
		// time reset them.
		Game.instance.exchangedPotions = 4;
		Game.instance.gachaDailyTime = DateTime.Now;
		// The first message has no data object and the second no type, so neither may touch gold.
		Run("push {\"gold\":5}", "push {\"data\":{\"value\":5}}", Push("Mail", ",\"mailType\":\"Unknown\",\"message\":{}"),
			Push("medalExchangeData", ",\"value\":{}"), Push("collectCharacter", ",\"rankId\":\"UR\",\"count\":9"), Push("dailyGacha", ",\"gachaTime\":\"soon\""), "frames 1");
		Game game = Game.instance;
		// The unknown mail type still counts one notice yet lands in no list, and the empty
		// exchange object takes exchangedPotions from 4 to 0.
		Assert.Equal((0f, 1, 0, 0), (game.gold, game.noticeNewMail, game.inboxMails.Count + game.attackMails.Count + game.defenseMails.Count, game.exchangedPotions));
		Assert.Equal(0, game.collectedHeroesR + game.collectedHeroesSR + game.collectedHeroesSSR);
		// The time text soon cannot be parsed, so gachaDailyTime becomes DateTime.MinValue instead
		// of keeping its earlier value.
		Assert.Equal(DateTime.MinValue, game.gachaDailyTime);
	}

	[Fact]
	public void QueuedEventsGoOutOneAtATimeAndAFailedOneDoesNotStopTheQueue()
	{
		Backend.Fail("PVP_EVENT", "{\"errorMessage\":\"bad\"}");
		GameClient.QueueEventRequest("PVP_EVENT", "EVENT_DATA", new GSRequestData().AddNumber("stars", 1));
		GameClient.QueueEventRequest("PVP_END", "endData", new GSRequestData().AddNumber("stars", 2));
		GameClient.QueueEventRequest("REWARD_ACHIEVEMENTS", "EVENT_DATA", null);
		// With the server down, three frames send only the first request: the next waits for its
		// reply.
		Run("server down", "frames 3");
		Assert.Equal("LogEventRequest PVP_EVENT {\"EVENT_DATA\":{\"stars\":1}}", Sent());
		// The staged failure comes back and the next frame carries PVP_END; the failed request is
		// not sent again.
		Run("server up", "frames 1");
		Assert.Equal("LogEventRequest PVP_END {\"endData\":{\"stars\":2}}", Sent());
		Run("frames 1");
		// The null data object goes out as an empty object.
		Assert.Equal("LogEventRequest REWARD_ACHIEVEMENTS {}", Sent());
	}

	[Fact]
	public void ASubscriberMayUnsubscribeWhileHandlingAndTheNextStillGetsTheMessage()
	{
		// Declared null first so the lambda can name itself when unsubscribing.
		GameClient.EventDelegate once = null;
		once = data => GameClient.UnsubscribeEvent(once, "PVP_EVENT");
		GameClient.SubscribeEvent(once, "PVP_EVENT");
		// Registered after the self-removing handler, so gems reaching 7 shows removal during
		// dispatch skips nobody.
		GameClient.SubscribeEvent(data => Game.instance.gems = 7, "PVP_EVENT");
		Run(Push("PVP_EVENT", ""), "frames 1");
		Assert.Equal(7f, Game.instance.gems);
	}

	[Fact]
	public void OverFiveOutstandingRepliesBlockTheScreenAndHoldTheQueueUntilTheyReturn()
	{
		Run("server down");
		for (int i = 1; i <= 5; i++)
			Tap("/MissionPanel", "GetAchievementReward", "a" + i);
		Run("frames 1");
		Assert.False(BusyPanel.blocked);
		// The sixth outstanding reply passes the limit of five, so the event queued now must wait.
		Tap("/MissionPanel", "GetAchievementReward", "a6");
		GameClient.QueueEventRequest("PVP_EVENT", null, null);
		Run("frames 3");
		Assert.True(LevelLoader.instance.transform.Find("BusyPanel").gameObject.activeSelf);
		Assert.Equal(6, Backend.TakeSent().Count(s => s.StartsWith("LogEventRequest REWARD_ACHIEVEMENTS")));
		// Returning replies hide the busy panel in that frame, but the held event leaves only on
		// the next one.
		Run("server up", "frames 1");
		Assert.False(LevelLoader.instance.transform.Find("BusyPanel").gameObject.activeSelf);
		Assert.Equal("", Sent());
		Run("frames 1");
		Assert.Equal("LogEventRequest PVP_EVENT {}", Sent());
	}

	/// <summary>
	/// The back button's collider is on exactly when its sprite is bottan_back, so a disabled
	/// sprite can't be pressed.
	/// </summary>
	void AssertTop(PanelController top, string place, string backSprite)
	{
		Assert.Same(top, Gui.currentPanel);
		Assert.Equal(1f, top.alpha);
		Assert.Equal(place, Gui.placeLabel.text);
		UIButton back = At<UIButton>("BackButton");
		Assert.Equal(backSprite, back.normalSprite);
		Assert.Equal(backSprite == "bottan_back", back.GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void NavigationKeepsTheStackWithPlaceLabelAndBackButton()
	{
		AssertTop(Gui.homePanel, "ホーム", "bottan_back_disable");
		// Ten frames follow each move before alphas are checked.
		Tap("", "PushPanel", Panel("ShopPanel"));
		Run("frames 10");
		AssertTop(Gui.shopPanel, "ショップ", "bottan_back");
		Assert.Equal(0f, Gui.homePanel.alpha);
		Tap("", "PushPanelOnTop", Panel("ShopCategoryPanel"));
		Run("frames 10");
		AssertTop(Gui.shopCategoriesPanel, "ショップ", "bottan_back");
		// PushPanelOnTop keeps the panel beneath visible, where PushPanel hid it.
		Assert.Equal(1f, Gui.shopPanel.alpha);
		Tap("", "PopPanel");
		Run("frames 10");
		AssertTop(Gui.shopPanel, "ショップ", "bottan_back");
		Assert.Equal(0f, Gui.shopCategoriesPanel.alpha);
		Tap("", "PushPanelAfterGoHome", Panel("MailPanel"));
		Run("frames 10");
		AssertTop(Gui.mailPanel, "メール", "bottan_back");
		// PushPanelAfterGoHome returns home first, so mail sits directly over home and the shop
		// panels are gone.
		Assert.Equal(new PanelController[] { Gui.mailPanel, Gui.homePanel }, Gui.panelStack);
		Tap("", "GoHome");
		Run("frames 10");
		AssertTop(Gui.homePanel, "ホーム", "bottan_back_disable");
		Tap("", "GoVillage");
		Run("frames 10");
		AssertTop(Gui.villagePanel, "村", "bottan_back_disable");
		Assert.Equal(0f, Gui.homePanel.alpha);
	}

	[Fact]
	public void HomeSubPanelsSwapInfoShopAndVillageUiAndRefusedMoves()
	{
		// From a stack of home alone, popping and pushing home again still leaves one entry.
		Tap("", "PopPanel");
		Tap("", "PushPanel", Panel("HomePanel"));
		Assert.Single(Gui.panelStack);
		// The second PushHomePanel replaces the first, so the hero panel ends hidden and only
		// zukan sits over home.
		Tap("", "PushHomePanel", Panel("HeroPanel"));
		Tap("", "PushHomePanel", Panel("ZukanPanel"));
		Run("frames 10");
		Assert.Equal(new PanelController[] { Gui.zukanPanel, Gui.homePanel }, Gui.panelStack);
		// Home stays visible under a home sub-panel, but its menu stays off until the sub-panel is
		// popped.
		Assert.Equal((0f, 1f, 1f), (Gui.heroPanel.alpha, Gui.zukanPanel.alpha, Gui.homePanel.alpha));
		Assert.False(Gui.homePanel.menu.activeSelf);
		Tap("", "PopPanel");
		Run("frames 10");
		Assert.True(Gui.homePanel.menu.activeSelf);
		Tap("", "ShowInfo", "null");
		Run("frames 10");
		Assert.Equal((InfoPanel.Mode.Info, 1f), (Gui.infoPanel.mode, Gui.infoPanel.alpha));
		Tap("", "PushPanel", Panel("ShopPanel"));
		Tap("", "HideShopPanel");
		Run("frames 10");
		Assert.Equal(0f, Gui.shopPanel.alpha);
		// ShowVillageUI drops the info and shop panels and puts the village directly over home.
		Tap("", "ShowVillageUI");
		Run("frames 10");
		Assert.Equal(new PanelController[] { Gui.villagePanel, Gui.homePanel }, Gui.panelStack);
		Assert.Equal((1f, "村"), (Gui.villagePanel.alpha, Gui.placeLabel.text));
	}

	[Fact]
	public void CheatNodeAttackResetAndFindMatch()
	{
		// Attack needs a map to save, so a one-object map is installed first.
		Game.instance.map = new Map(SimpleJSON.JSON.Parse("{\"mapObjects\":[{\"idString\":\"town_hall\",\"level\":1}]}"));
		// maxGold is checked positive so the equality below is not a match of two zeros.
		Tap("", "Cheat");
		Assert.True(Game.instance.maxGold > 0);
		Assert.Equal((Game.instance.maxGold, Game.instance.maxElixir), (Game.instance.gold, Game.instance.elixir));
		Tap("", "NodeSelected", Panel("BattlePanel/Node2"));
		Assert.Equal(2, GameConfig.singleplayerMap);
		Tap("", "Attack");
		Assert.Contains("town_hall", PlayerPrefs.GetString("map"));
		Tap("", "PushPanel", Panel("ShopPanel"));
		// Although the shop was pushed, Reset clears the saved map and reloads Main with one panel
		// on the stack.
		Tap("", "Reset");
		Run("frames 10");
		Assert.False(PlayerPrefs.HasKey("map"));
		Assert.Equal(("Main", 1), (Application.loadedLevelName, Gui.panelStack.Count));
		Tap("", "FindMatch");
		Run("frames 20");
		Assert.Equal(1f, LevelLoader.instance.loadTransitionPanel.alpha);
	}

	[Fact]
	public void MainWithoutALevelLoaderStartsAtHome()
	{
		// Destroy takes effect at the end of the frame, so one frame runs before Main loads
		// without a LevelLoader.
		UnityEngine.Object.Destroy(LevelLoader.instance.gameObject);
		Run("frames 1", "load Main", "frames 5");
		Assert.Equal(new PanelController[] { Gui.homePanel }, Gui.panelStack);
	}

	/// <summary>
	/// Bronze has thresholds 0 and 100, each with its division bonus, and Silver one threshold 300;
	/// the player holds 150.4 trophies in Bronze division 1.
	/// </summary>
	const string League = "{\"scriptData\":{\"type\":\"LEAGUE_GET\",\"leagueArray\":[{\"name\":\"Bronze\",\"divisions\":[0,100],\"divisionBonus\":" +
		"{\"division1\":{\"gold\":20,\"elixir\":20,\"darkElixir\":0},\"division2\":{\"gold\":10,\"elixir\":10,\"darkElixir\":0}}},{\"name\":\"Silver\"," +
		"\"divisions\":[300],\"divisionBonus\":{\"division1\":{\"gold\":60,\"elixir\":50,\"darkElixir\":2}}}],\"playerLeagueData\":{\"trophies\":150.4}," +
		"\"playerLeague\":{\"name\":\"Bronze\"},\"playerDivision\":1,\"divisionBonus\":{\"gold\":20,\"elixir\":20}}}";

	/// <summary>
	/// An empty column leaves a double space, as with the player row's missing maximum.
	/// </summary>
	static string Row(Widget_LeagueEntry entry)
	{
		return string.Join(" ", new[] { "Division", "TrophiesMin", "TrophiesMax", "GoldBonus", "ElixirBonus", "DarkElixirBonus" }.Select(c => Text(entry, c)));
	}

	[Fact]
	public void LeagueReplyFillsThePlayerRowAndOnceTheTable()
	{
		Run("reply LEAGUE_GET " + League);
		Tap("", "PushHomePanel", Panel("LeaguePanel"));
		Run("frames 10");
		Assert.Equal("LogEventRequest LEAGUE_GET {}", Sent());
		// The player row shows 150.4 as 150, no maximum, and dark elixir 0 though the player's
		// bonus omits it.
		Assert.Equal("ブロンズ I 150  20 20 0", Row(Gui.leaguePanel.playerLeagueEntry));
		Assert.Equal(new[] { "ブロンズ II 0 100 10 10 0", "ブロンズ I 100 300 20 20 0", "シルバー I 300 ???? 60 50 2" },
			Gui.leaguePanel.leagueGrid.GetComponentsInChildren<Widget_LeagueEntry>().Select(Row));
		Run("reply LEAGUE_GET {\"scriptData\":{\"type\":\"LEAGUE_GET\",\"leagueArray\":[],\"playerLeagueData\":{\"trophies\":20},\"playerLeague\":{},\"divisionBonus\":{}}}");
		Tap("/LeaguePanel", "UpdateDisplay");
		Run("frames 1");
		Assert.Equal("なし 20  0 0 0", Row(Gui.leaguePanel.playerLeagueEntry));
		// The grid keeps the three rows from the first reply; the empty league list does not
		// rebuild it.
		Assert.Equal(3, Gui.leaguePanel.leagueGrid.childCount);
	}

	void AddHeroes()
	{
		Game.instance.heroes.Add(new HeroInstance { uniqueId = 11, characterId = "sora", level = 3 });
		Game.instance.heroes.Add(new HeroInstance { uniqueId = 12, characterId = "akane", level = 5, leaderType = LeaderType.Army });
	}

	[Fact]
	public void LeaderIsChosenShownAndSentAndTheHomeCharacterFollows()
	{
		AddHeroes();
		Run("reply HERO_SET_LEADER {\"scriptData\":{\"type\":\"HERO_SET_LEADER\"}}");
		Tap("", "PushHomePanel", Panel("LeaderPanel"));
		Run("frames 10");
		LeaderPanel panel = Gui.leaderPanel;
		// No hero holds the Secretary role yet, so the current-hero item is hidden.
		Tap("/LeaderPanel", "Secretary");
		Assert.True(panel.selectionWindow.activeSelf);
		Assert.False(panel.currentHeroItem.gameObject.activeSelf);
		Assert.Equal(new[] { "Lv.3", "Lv.5" }, panel.itemGrid.GetComponentsInChildren<WidgetHeroItem>().Select(i => i.levelLabel.text));
		WidgetHeroItem[] items = panel.itemGrid.GetComponentsInChildren<WidgetHeroItem>();
		// items[1] is akane, who already leads the Army; choosing that hero plays the error sound
		// and shows no new-hero item.
		panel.SelectedHero(items[1]);
		Assert.Equal("UI Error", MasterAudio.playedSounds.Last());
		Assert.False(panel.newHeroItem.gameObject.activeSelf);
		panel.SelectedHero(items[0]);
		Assert.Equal("sora_icon", panel.newHeroItem.heroImage.sprite2D.name);
		Tap("/LeaderPanel", "Ok");
		Assert.Equal(LeaderType.Secretary, Game.instance.GetHeroLeader(LeaderType.Secretary).leaderType);
		Assert.Equal(11, Game.instance.GetHeroLeader(LeaderType.Secretary).uniqueId);
		Assert.Equal("sora_main", panel.currentLeaderSprite.sprite2D.name);
		Assert.Equal("sora_voice_14", MasterAudio.playedSounds.Last());
		Assert.Equal("LogEventRequest HERO_SET_LEADER {\"EVENT_DATA\":{\"leaderType\":\"Secretary\",\"hero_uniqueId\":11}}", Sent());
		Run("frames 1");
		// The home character follows the new leader one frame later.
		Assert.Equal("sora_main", At<SpriteRenderer>("HomePanel/HomeCharacter").sprite.name);
	}

	[Fact]
	public void LeaderWindowShowsTheCurrentLeaderAndReusesHiddenRows()
	{
		Tap("/LeaderPanel", "Army");
		Assert.False(Gui.leaderPanel.itemGrid.transform.GetChild(0).gameObject.activeSelf);
		Tap("/LeaderPanel", "Cancel");
		AddHeroes();
		// The grid holds two rows, so the row hidden when there were no heroes was reused.
		Tap("/LeaderPanel", "Army");
		Assert.Equal("Lv.5", Gui.leaderPanel.currentHeroItem.levelLabel.text);
		Assert.Equal("akane_main", Gui.leaderPanel.currentLeaderSprite.sprite2D.name);
		Assert.Equal(2, Gui.leaderPanel.itemGrid.transform.childCount);
	}

	const string Goods = "reply GET_PLAYER_VIRTUAL_GOOD {\"scriptData\":{\"type\":\"GET_PLAYER_VIRTUAL_GOOD\",\"virtualGoods\":{";

	/// <summary>
	/// GetComponentsInChildren skips inactive objects by default, so only rows on show are listed.
	/// </summary>
	static string[] Rows()
	{
		return Gui.itemPanel.itemGrid.GetComponentsInChildren<Widget_VirtualGoodEntry>().Select(e =>
			e.nameLabel.text + "|" + e.quantityLabel.text + "|" + e.itemIcon.spriteName + "|" + e.useButton.gameObject.activeSelf).ToArray();
	}

	[Fact]
	public void ItemsFillRowsAndAGemItemIsUsed()
	{
		Run(Goods + "\"gem_500\":2,\"hero_restore_potion\":3,\"Gacha_Premium_Ticket\":1}}}");
		Tap("", "PushHomePanel", Panel("ItemPanel"));
		Run("frames 10");
		Assert.Equal(new[] { "ジェム500|2|mark_jem_64|True", "回復薬|3|mark_heal_64|False", "プレミアムチケット|1|mark_ticket_64|False" }, Rows());
		Assert.Equal("アプリ内課金通貨500", Gui.itemPanel.itemGrid.GetComponentInChildren<Widget_VirtualGoodEntry>().descriptionLabel.text);
		Assert.Equal(Vector3.zero, Gui.itemPanel.noItemText.transform.localScale);
		// Drains the request sent on opening so the check below sees only what the use sends.
		Backend.TakeSent();
		Gui.itemPanel.itemGrid.GetComponentInChildren<Widget_VirtualGoodEntry>().UseItem();
		Assert.True(BusyPanel.blocked);
		// This reply feeds the refetch that follows the consume, so the row then shows one gem.
		Run(Goods + "\"gem_500\":1,\"hero_restore_potion\":3,\"Gacha_Premium_Ticket\":1}}}", "frames 2");
		Assert.False(BusyPanel.blocked);
		Assert.Equal("ConsumeVirtualGoodRequest gem_500 {\"quantity\":1}\nLogEventRequest GET_PLAYER_VIRTUAL_GOOD {}", Sent());
		Assert.Equal("ジェム500|1|mark_jem_64|True", Rows()[0]);
	}

	[Fact]
	public void AFailedItemUseShowsTheServerErrorAlert()
	{
		// The consume failure is staged with the goods, so the use below ends in the error alert.
		Run(Goods + "\"gem_500\":2}}}", "fail ConsumeVirtualGoodRequest {\"error\":\"NOT_OWNED\"}");
		Tap("", "PushHomePanel", Panel("ItemPanel"));
		Run("frames 10");
		Gui.itemPanel.itemGrid.GetComponentInChildren<Widget_VirtualGoodEntry>().UseItem();
		Run("frames 2");
		Assert.Equal("エラー", AlertTitle());
		Assert.False(BusyPanel.blocked);
	}

	[Fact]
	public void NoItemsShowsTheLabelPotionAndTicketRefuseUseAndRowsAreReused()
	{
		Run(Goods + "\"hero_restore_potion\":3,\"Gacha_Premium_Ticket\":1}}}");
		Tap("", "PushHomePanel", Panel("ItemPanel"));
		Run("frames 10");
		Backend.TakeSent();
		// The potion and ticket rows send nothing and do not block.
		foreach (Widget_VirtualGoodEntry entry in Gui.itemPanel.itemGrid.GetComponentsInChildren<Widget_VirtualGoodEntry>())
			entry.UseItem();
		Run("frames 1");
		Assert.Equal("", Sent());
		Assert.False(BusyPanel.blocked);
		Run(Goods + "}}}");
		Tap("/ItemPanel", "FetchData");
		Run("frames 1");
		Assert.Empty(Rows());
		Assert.Equal(Vector3.one, Gui.itemPanel.noItemText.transform.localScale);
		Run(Goods + "\"gem_500\":4}}}");
		Tap("/ItemPanel", "FetchData");
		Run("frames 1");
		Assert.Equal(new[] { "ジェム500|4|mark_jem_64|True" }, Rows());
		// The grid still has the first fetch's two rows, one of them hidden, so rows are reused
		// rather than rebuilt.
		Assert.Equal(2, Gui.itemPanel.itemGrid.transform.childCount);
	}

	[Fact]
	public void MedalExchangeFollowsMedalsConfirmsSendsAndAddsTheHero()
	{
		// The hero exchange starts disabled with a red cost until a push raises medals to 400.
		Widget_GachaExchangeEntry entry = At<Widget_GachaExchangeEntry>("GachaPanel/Hero");
		Assert.False(entry.transform.Find("Button").GetComponent<UIButton>().isEnabled);
		Assert.Equal(Color.red, entry.transform.Find("Cost").GetComponent<UILabel>().color);
		Run(Push("medals", ",\"value\":400"), "frames 1");
		Assert.True(entry.transform.Find("Button").GetComponent<UIButton>().isEnabled);
		Assert.Equal(Color.white, entry.transform.Find("Cost").GetComponent<UILabel>().color);
		// The new hero comes from this reply's heroInstance once the confirmation's Ok is pressed.
		Run("reply GACHA_EXCHANGE {\"scriptData\":{\"heroInstance\":{\"uniqueId\":11,\"characterId\":\"sora\",\"level\":3}}}");
		Tap("/GachaPanel/Hero", "Exchange");
		Assert.Equal(("メダル交換", "メダルを300枚使って交換しますか？", "Rヒロイン"), (AlertTitle(), GameObject.Find(Alert).GetComponent<AlertPanel>().messageLabel.text, entry.transform.Find("Name").GetComponent<UILabel>().text));
		Run("call " + Alert + " Ok", "frames 1");
		Assert.Equal("LogEventRequest GACHA_EXCHANGE {\"EVENT_DATA\":{\"itemName\":\"Hero_R\"}}", Sent());
		HeroInstance hero = Assert.Single(Game.instance.heroes);
		Assert.Equal((11, "sora", 3), (hero.uniqueId, hero.characterId, hero.level));
		Assert.Equal("ヒロインが仲間になりました。", GameObject.Find(Alert).GetComponent<AlertPanel>().messageLabel.text);
	}

	[Fact]
	public void ExchangeCancelSendsNothingAnItemGetsItsAlertAndAnErrorTheServerErrorAlert()
	{
		// This reply has no heroInstance, so the potion exchange adds no hero.
		Run("reply GACHA_EXCHANGE {\"scriptData\":{}}");
		Tap("/GachaPanel/Potion", "Exchange");
		Run("call " + Alert + " Cancel", "frames 1");
		Assert.Equal("", Sent());
		Tap("/GachaPanel/Potion", "Exchange");
		Run("call " + Alert + " Ok", "frames 1");
		Assert.Equal("交換完了", AlertTitle());
		Assert.NotEqual("ヒロインが仲間になりました。", GameObject.Find(Alert).GetComponent<AlertPanel>().messageLabel.text);
		Assert.Empty(Game.instance.heroes);
		// Ok closes the completion alert before the next exchange is staged to fail.
		Run("call " + Alert + " Ok", "fail GACHA_EXCHANGE {\"error\":{\"errorMessage\":\"NO_MEDALS\"}}");
		Tap("/GachaPanel/Potion", "Exchange");
		Run("call " + Alert + " Ok", "frames 1");
		Assert.Equal("エラー", AlertTitle());
		Assert.False(BusyPanel.blocked);
	}
}
