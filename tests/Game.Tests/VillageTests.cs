/*
 * Builds a village map from JSON, loads Main and drives its barracks: elixir-charged training,
 * server replies and failures for enqueue, finish, boost and dequeue, and army camps taking the
 * troops. Each test calls Village first. It replaces the map and elixir, loads Main and drains the
 * start-up requests, so later Sent() calls hold only the test's own. The barracks and head
 * properties look the barracks up again on every read.
 */
using System.Linq;
using GameSparks;
using OBREZA;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>Barracks training troops for the village's army camps.</summary>
public class VillageTests : World
{
	const string BarracksPath = "Main/Grid/barracks_2";

	public VillageTests()
	{
		player.Start();
	}

	static string Sent() { return string.Join("\n", Backend.TakeSent()); }
	static UnitDefinition Unit(string id) { return UnitDatabase.instance.GetUnitById(id); }
	static Barracks barracks { get { return GameObject.Find(BarracksPath).GetComponent<Barracks>(); } }
	static TrainingQueueItem head { get { return barracks.PeekTroopQueue(); } }

	/// <summary>The village: a town hall, a barracks (uniqueId 2), army camps and the player's elixir.</summary>
	void Village(float elixir, int barracksLevel = 2, string barracksJson = "", int townHall = 3, string camps = "{\"uniqueId\":3,\"idString\":\"army_camp\",\"level\":1,\"x\":20,\"y\":4}")
	{
		// The barracks keeps uniqueId 2, which every matched request carries. barracksJson is
		// spliced in before its closing brace to add saved fields.
		Game.instance.map = new Map(JSON.Parse("{\"mapObjects\":[{\"uniqueId\":1,\"idString\":\"town_hall\",\"level\":" + townHall + ",\"x\":10,\"y\":10}," +
			"{\"uniqueId\":2,\"idString\":\"barracks\",\"level\":" + barracksLevel + ",\"x\":4,\"y\":4" + barracksJson + "}," + camps + "]}"));
		Game.instance.elixir = elixir;
		Run("load Main");
		Sent();
	}

	void Enqueue(params string[] ids)
	{
		foreach (string id in ids)
			barracks.EnqueueTroop(Unit(id));
	}

	[Fact]
	public void EnqueueChargesStacksRefusesWhenShortAndTrainsATroopForTheCamp()
	{
		Village(80);
		Assert.Equal(new Vector3(5.5f, 0, 5.5f), GameObject.Find(BarracksPath).transform.position);
		Run("call " + BarracksPath + " OnClick", "frames 1");
		Assert.Equal((barracks.gridObject, "kinokonouen_1"), (GridObject.GetSelection().Single(), GameObject.Find("UI Root/Tutorial").GetComponent<UISprite>().spriteName));
		// With 80 elixir two buna are paid for and stacked into one queue item, leaving 30, and
		// eno is then refused. Each accepted enqueue sends one ENQUEUE_TROOP.
		string said = Run("call " + BarracksPath + " EnqueueTroop buna", "call " + BarracksPath + " EnqueueTroop buna", "call " + BarracksPath + " EnqueueTroop eno",
			"get Game.instance.elixir", "get " + BarracksPath + ".Barracks.trainingQueue.Count", "frames 1");
		Assert.StartsWith("True\nTrue\nFalse\n30\n1\n", said.Replace("\r", ""));
		Assert.Equal(2, Sent().Split('\n').Count(s => s == "LogEventRequest ENQUEUE_TROOP {\"ENQUEUE_TROOP_DATA\":{\"uniqueId\":2,\"troopType\":\"buna\"}}"));
		// A buna needs 20 seconds, so 20.1 seconds finishes the first and sends FINISH_TROOP. The
		// second buna then heads the stack with count 1 and a fresh timer.
		Run("seconds 20.1");
		Assert.Single(Sent().Split('\n'), s => s == "LogEventRequest FINISH_TROOP {\"unitData\":{\"uniqueId\":2,\"troopType\":\"buna\"}}");
		Run("frames 1");
		Assert.Equal(1, Game.instance.GetTroops(Unit("buna")));
		Assert.Equal((1, true), (head.count, head.time < 1));
		Troop troop = Object.FindObjectOfType<Troop>();
		Assert.Equal("army_camp_3", troop.armyCamp.name);
		Assert.False(troop.collider.enabled);
	}

	[Fact]
	public void AFullQueueIsRefusedBeforeChargingAndUnitsUnlockWithBarracksLevel()
	{
		Village(2000, barracksLevel: 1);
		Enqueue("name", "name", "name", "name");
		Assert.False(barracks.EnqueueTroop(Unit("name")));
		// Each name costs 250 elixir and 5 training capacity. Four of them use all 20 capacity and
		// 1000 elixir, and the fifth is refused with UI Error before any charge.
		Assert.Equal((1000f, 20, 0), (Game.instance.elixir, barracks.usedTrainingCapacity, barracks.availableCapacity));
		Assert.Equal("UI Error", MasterAudio.playedSounds.Last());
		string[] ids = { "buna", "eno", "name", "eri", "huku", "mai", "kiku", "masyu", "matu", "tru" };
		Assert.Equal(new[] { false, true, true }, ids.Take(3).Select(id => barracks.IsUnitLocked(Unit(id))));
		barracks.mapObject.level = 9;
		Assert.Equal(9, ids.Count(id => !barracks.IsUnitLocked(Unit(id))));
	}

	[Fact]
	public void AFailedEnqueueIsRefundedAndAFailedFinishIsSentAgain()
	{
		Village(100);
		Run("fail ENQUEUE_TROOP {\"error\":\"busy\"}");
		Enqueue("buna");
		Run("seconds 2");
		// A failed ENQUEUE_TROOP refunds the 100 elixir, removes the item and raises the alert.
		Assert.Equal((100f, 0), (Game.instance.elixir, barracks.trainingQueue.Count));
		Assert.Equal(1f, GameObject.Find("LevelLoader/AlertPanel").GetComponent<AlertPanel>().alpha);
		Run("reply ENQUEUE_TROOP {}", "fail FINISH_TROOP {\"error\":\"busy\"}");
		Enqueue("buna");
		// A failed FINISH_TROOP is sent again, so the later reply still yields one trained buna
		// and an empty queue.
		Run("seconds 20.5", "reply FINISH_TROOP {}", "frames 4");
		Assert.Equal((1, 0), (Game.instance.GetTroops(Unit("buna")), barracks.trainingQueue.Count));
	}

	[Fact]
	public void BoostTrainsTwiceAsFastOnceTheServerAgrees()
	{
		Village(100);
		Enqueue("buna");
		Run("fail BARRACKS_BOOST {\"error\":\"busy\"}", "call " + BarracksPath + " Boost", "frames 1");
		Assert.Equal((0f, "UI Error"), (barracks.boostTimeLeft, MasterAudio.playedSounds.Last()));
		Run("reply BARRACKS_BOOST {}", "call " + BarracksPath + " Boost", "frames 1");
		float before = head.time;
		Run("seconds 5");
		// Twice speed starts only once the server accepts the boost: 5 seconds add 10 to
		// head.time, and 7195 seconds of boost remain afterwards.
		Assert.Equal(10f, head.time - before, 1);
		Assert.Equal(7195f, barracks.boostTimeLeft, 0);
		Assert.NotNull(GameObject.Find(BarracksPath + "/BarracksBoost(Clone)"));
		Assert.True(barracks.gridObject.artRootAnimation.IsPlaying("SpeedUp"));
	}

	[Fact]
	public void DequeueTakesFromAStackAtOnceAndASingleTroopOnReply()
	{
		Village(200);
		Enqueue("buna", "buna", "eno");
		TrainingQueueItem buna = head, eno = barracks.trainingQueue.Last.Value;
		Run("fail DEQUEUE_TROOP {\"error\":{\"errorMessage\":\"busy\"}}");
		barracks.DequeueTroop(buna);
		// Dequeuing from a stack lowers its count at once, and a failure puts it back to 2. A
		// single eno, by contrast, stays queued until the reply removes it and refunds its cost,
		// bringing elixir back to 150.
		Assert.Equal(1, buna.count);
		Run("frames 1");
		Assert.Equal(2, buna.count);
		Run("reply DEQUEUE_TROOP {}");
		barracks.DequeueTroop(eno);
		Assert.Contains(eno, barracks.trainingQueue);
		Run("frames 1");
		Assert.DoesNotContain(eno, barracks.trainingQueue);
		Assert.Equal(150f, Game.instance.elixir);
		// A barracks_no_troop_in_queue failure removes the item instead of restoring it, which
		// leaves the queue empty.
		Run("fail DEQUEUE_TROOP {\"error\":{\"errorMessage\":\"barracks_no_troop_in_queue\"}}");
		barracks.DequeueTroop(buna);
		Run("frames 1");
		Assert.Empty(barracks.trainingQueue);
		Assert.Contains("DEQUEUE_TROOP {\"DEQUEUE_TROOP_DATA\":{\"uniqueId\":2,\"troopType\":\"eno\"}}", Sent());
	}

	[Fact]
	public void AFinishedTroopWaitsForArmyRoomAndFinishNowTakesTheServersCounts()
	{
		Village(100);
		Game.instance.SetTroops(Unit("eri"), 20);
		Enqueue("buna", "buna");
		// With 20 eri the army is full, so the finished buna waits unsent. Freeing one place lets
		// FINISH_TROOP go out within 0.3 seconds.
		Run("seconds 25");
		Assert.DoesNotContain("FINISH_TROOP", Sent());
		Game.instance.SetTroops(Unit("eri"), 19);
		Run("seconds 0.3");
		Assert.Contains("FINISH_TROOP", Sent());
		Assert.Equal(20, Game.instance.troops);
		// FinishTrainingNow takes the server's count of 3 buna and clears the queue, giving 19 eri
		// plus 3 buna as Troop objects.
		Run("reply FINISH_TROOP_NOW {\"scriptData\":{\"playerTroops\":{\"buna\":\"3\"}}}", "call " + BarracksPath + " FinishTrainingNow", "frames 1");
		Assert.Equal((3, 0), (Game.instance.GetTroops(Unit("buna")), barracks.trainingQueue.Count));
		Assert.Equal(19 + 3, Object.FindObjectsOfType<Troop>().Length);
	}

	[Fact]
	public void ASavedQueueAndBoostResume()
	{
		// Saved progress of 15 applies to the head item. Its 5 remaining seconds, 20 for the
		// second buna and 25 for eno give 50 in all.
		Village(0, barracksJson: ",\"boostTime\":100,\"barracks\":{\"trainingTime\":15,\"queue\":[{\"troopType\":\"buna\",\"count\":2},{\"troopType\":\"eno\",\"count\":1}]}");
		Assert.Equal((2, 20f), (head.count, head.timeRequired));
		Assert.Equal(15f, head.time, 0);
		Assert.Equal((0f, 25f), (barracks.trainingQueue.Last.Value.time, barracks.trainingQueue.Last.Value.timeRequired));
		Assert.Equal(50f, barracks.totalTimeLeft, 0);
		Assert.Equal(100f, barracks.boostTimeLeft, 0);
	}

	[Fact]
	public void CampsClaimTroopsUpToCapacityAndTheirNumberFollowsTheTownHall()
	{
		Game.instance.SetTroops(Unit("buna"), 60);
		Village(0, townHall: 4, camps: "{\"uniqueId\":3,\"idString\":\"army_camp\",\"level\":1},{\"uniqueId\":5,\"idString\":\"army_camp\",\"level\":2,\"x\":30}");
		Run("frames 1");
		// The level 1 camp takes 20 and the level 2 camp 30 of the 60 buna, leaving 10 without a
		// camp. A town hall at level 4 allows two camps, so disabling one frees a place to build.
		Assert.Equal((20, 30), (ArmyCamp.instances[0].troopsQueue.Count, ArmyCamp.instances[1].troopsQueue.Count));
		Assert.Equal(10, Object.FindObjectsOfType<Troop>().Count(t => !t.armyCamp));
		Assert.Equal((50, 0), (Game.instance.maxTroops, ArmyCamp.availableToBuild));
		ArmyCamp.instances[1].enabled = false;
		Assert.Equal(1, ArmyCamp.availableToBuild);
	}
}
