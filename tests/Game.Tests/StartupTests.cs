/*
 * Drives LevelLoader's start-up through Player shell commands. Each test begins with the start-up
 * that the constructor launches. It scripts backend answers with reply, fail and push, advances
 * play with frames or seconds, and then checks the requests returned by Backend.TakeSent, the
 * loaded scene and LevelLoader's panels. Answers are set up in the same Run call ahead of the
 * frames or seconds that let the game reach them.
 */
using System.IO;
using System.Linq;
using GameSparks;
using UnityEngine;
using Xunit;

/// <summary>LevelLoader's start-up, sign-in and registration, and the messages of a defence while away.</summary>
public class StartupTests : World
{
	/// <summary>
	/// Register ends in a slash so a field name such as Username can be appended to it in set
	/// commands.
	/// </summary>
	const string Alert = "LevelLoader/AlertPanel", Register = "LevelLoader/Register/";

	public StartupTests()
	{
		player.Start();
	}

	/// <summary>
	/// Joins the taken requests one per line, so tests can match them with StartsWith or Contains,
	/// or split them on newlines.
	/// </summary>
	static string Sent() { return string.Join("\n", Backend.TakeSent()); }

	[Fact]
	public void StartUpSignsInFetchesPacksChecksLoginAndLoadsMain()
	{
		string pack = Path.GetTempFileName();
		File.WriteAllText(pack, "pack");
		Assert.Equal(1f, LevelLoader.instance.loadingPanel.alpha);
		Assert.NotEqual("", Run("get LevelLoader.instance.loadingPanel.characterName.text").Trim());
		Assert.NotEqual("", Run("get LevelLoader.instance.loadingPanel.randomTipLabel.text").Trim());
		// Backslashes become slashes so a Windows temp path needs no escaping inside the JSON
		// string. Only Hero_SR is answered with a url, and LoginCheck answers ok, which leads to
		// Main within 40 frames.
		Run("reply Hero_SR_Android {\"url\":\"" + pack.Replace("\\", "/") + "\"}", "reply LoginCheck {\"scriptData\":{\"loginCheck\":\"ok\"}}", "frames 40");
		string sent = Sent();
		Assert.StartsWith("DeviceAuthenticationRequest", sent);
		// Five Hero_ packs are requested, yet only the one answered with a url ends up in
		// assetBundles.
		Assert.Equal(5, sent.Split('\n').Count(s => s.StartsWith("GetDownloadableRequest Hero_")));
		Assert.Contains("LogEventRequest LoginCheck {\"BUILD_INFO\":{\"OS\":\"Android\",\"version\":\"1.1\"}}", sent);
		Assert.Equal(new[] { "Hero_SR" }, Game.instance.assetBundles.Keys);
		Assert.Equal("Main\n", Run("get Application.loadedLevelName").Replace("\r", ""));
		Assert.Equal(0f, LevelLoader.instance.loadingPanel.alpha);
		Assert.Equal("読み込み中...", LevelLoader.instance.loadingPanel.loadingLabel.text);
	}

	[Theory]
	[InlineData("tutorial", "UseAgreement", "")]
	[InlineData("maintenance", "LoadingGui", "接続できません")]
	[InlineData("update", "LoadingGui", "更新が必要です")]
	public void LoginCheckReplyDecidesWhatComesNext(string check, string scene, string alert)
	{
		// The LoginCheck answer picks what comes next: tutorial goes to UseAgreement with no
		// alert, while maintenance and update go to LoadingGui with their own alert title.
		Run("reply LoginCheck {\"scriptData\":{\"loginCheck\":\"" + check + "\"}}", "frames 30");
		Assert.Equal(scene, Application.loadedLevelName);
		AlertPanel panel = GameObject.Find(Alert).GetComponent<AlertPanel>();
		// A hidden panel counts as no alert, so the title text only matters when the panel is
		// shown at alpha 1.
		Assert.Equal(alert, panel.alpha == 1f ? panel.titleLabel.text : "");
	}

	[Fact]
	public void DisconnectAlertReloadsLoadingGuiAndOutageAlertShowsOnce()
	{
		Run("server down", "frames 2");
		AlertPanel panel = GameObject.Find(Alert).GetComponent<AlertPanel>();
		Assert.Equal("切断されました", panel.titleLabel.text);
		// Confirming the disconnect alert reloads LoadingGui, and afterwards only one LevelLoader
		// exists.
		Run("call " + Alert + " Ok", "frames 1");
		Assert.Equal("LoadingGui", Application.loadedLevelName);
		Assert.Single(Object.FindObjectsOfType<LevelLoader>());
		// No outage alert has appeared at 29 seconds, and the connection alert is up by 31. After
		// 60 more seconds and Ok the panel stays hidden, so the alert is raised once.
		Run("seconds 29");
		Assert.Equal(0f, panel.alpha);
		Run("seconds 2");
		Assert.Equal("接続できません", panel.titleLabel.text);
		Run("seconds 60", "call " + Alert + " Ok");
		Assert.Equal(0f, panel.alpha);
	}

	[Fact]
	public void FailedSignInShowsLoginPanelAndLoginSignsIn()
	{
		Run("fail DeviceAuthenticationRequest {\"DETAILS\":\"UNRECOGNISED\"}", "seconds 1.1");
		Assert.Equal(1f, GameObject.Find("LevelLoader/Login").GetComponent<UIPanel>().alpha);
		Run("call LevelLoader ShowRegisterPanel", "set " + Register + "Username Alice", "set " + Register + "Password pw",
			"set " + Register + "RetypePassword pw", "call LevelLoader ButtonRegister", "frames 1");
		Assert.Equal(("Player registration success !!", Backend.UserId, "Alice"), (LevelLoader.instance.registerResult.text, Game.instance.playerId, Game.instance.displayName));
		// The user name is sent lower-cased, while the display name keeps the typed Alice.
		Assert.Contains("RegistrationRequest {\"userName\":\"alice\",\"password\":\"pw\",\"displayName\":\"Alice\"}", Sent());
		Run("call LevelLoader BackToLogin", "set LevelLoader/Login/Username alice", "set LevelLoader/Login/Password pw", "call LevelLoader ButtonLogin", "frames 1");
		Assert.Contains("AuthenticationRequest {\"userName\":\"alice\",\"password\":\"pw\"}", Sent());
		Assert.True(GameClient.IsAuthenticated);
	}

	[Fact]
	public void RegisteringATakenNameSaysSo()
	{
		// Registering bob and then BOB fails the second time as taken, so names are matched
		// without regard to case.
		Run("call LevelLoader ShowRegisterPanel", "set " + Register + "Username bob", "call LevelLoader ButtonRegister", "frames 1",
			"set " + Register + "Username BOB", "call LevelLoader ButtonRegister", "frames 1");
		Assert.Equal("Player registration's failed! USERNAME TAKEN !!", LevelLoader.instance.registerResult.text);
	}

	[Fact]
	public void RegisterRefusesPasswordsThatDifferAndSendsNothing()
	{
		Run("sent", "call LevelLoader ShowRegisterPanel", "set " + Register + "Username carol", "set " + Register + "Password a",
			"set " + Register + "RetypePassword b", "call LevelLoader ButtonRegister");
		Assert.Equal("Retype password doesn't match !!!", LevelLoader.instance.registerResult.text);
		Assert.Equal("", Sent());
	}

	[Fact]
	public void PacksWithNoUrlOrAFailedReadAreSkipped()
	{
		// A pack can fail here in three ways: a failed request, a reply with no url, or a url to a
		// missing file. All three are skipped, and the login check still leads on to UseAgreement.
		Run("fail Hero_ENM_Android {\"DETAILS\":\"NOT_FOUND\"}", "reply Hero_N_Android {}", "reply Hero_R_Android {\"url\":\"/no/such/pack\"}",
			"reply LoginCheck {\"scriptData\":{\"loginCheck\":\"tutorial\"}}", "frames 30");
		Assert.Empty(Game.instance.assetBundles);
		Assert.Equal("UseAgreement", Application.loadedLevelName);
	}

	[Fact]
	public void PvpCleanBattleResetsTroopsAndReplacesHeldHeroesAndCombatMessagesAreKept()
	{
		Game.instance.heroes.Add(new HeroInstance { uniqueId = 7, characterId = "akane", level = 1 });
		Game.instance.SetTroops(UnitDatabase.instance.GetUnitById("buna"), 9);
		Run("push {\"data\":{\"type\":\"PVP_CLEAN_BATTLE\",\"playerTroops\":{\"buna\":\"2\"},\"playerHeroes\":[{\"uniqueId\":7,\"altarId\":3,\"experience\":50," +
			"\"level\":2,\"synthCount\":1,\"characterId\":\"akane\",\"health\":120,\"leaderType\":\"Army\"}]}}",
			"push {\"data\":{\"type\":\"CombatMessage\",\"attacker\":\"Bob\"}}", "frames 1");
		Assert.Equal(2, Game.instance.GetTroops(UnitDatabase.instance.GetUnitById("buna")));
		// Hero 7 is replaced by the pushed hero rather than added, so one hero remains with the
		// pushed level, altar, leader type and health.
		HeroInstance hero = Assert.Single(Game.instance.heroes);
		Assert.Equal((2, 3, LeaderType.Army, 120f), (hero.level, hero.altarId, hero.leaderType, hero.health));
		Assert.Equal("Bob", Assert.Single(LevelLoader.instance.attackedMessageList).GetString("attacker"));
	}
}
