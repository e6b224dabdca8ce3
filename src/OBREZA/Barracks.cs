/*
 * Runs a barracks troop training queue. Start restores the queue and any remaining boost time from
 * the map object's saved JSON, and Update advances the head item's timer each frame, at double
 * speed while boosted. When the head item completes, a FINISH_TROOP request is sent so the server
 * can release one troop. EnqueueTroop and DequeueTroop change resources and the local queue before
 * the server replies and undo the change in their error callbacks. The finishingTroop flag and
 * dequeuingTroopCount stop Update from sending a finish while another request is pending, and
 * OnQueueUpdated fires after queue changes. In attack mode, Start and Update do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using SimpleJSON;
using UnityEngine;

namespace OBREZA
{
    [RequireComponent(typeof(GridObject))]
    public class Barracks : MapObjectController
    {
        /// <summary>
        /// Each item holds a troop type, a count of units still to train and the progress of the
        /// unit currently training; EnqueueTroop adds to an existing item of the same type instead
        /// of adding a new one.
        /// </summary>
        public LinkedList<TrainingQueueItem> trainingQueue = new LinkedList<TrainingQueueItem>();
        public delegate void BarracksQueueDelegate(Barracks barracks);
        public event BarracksQueueDelegate OnQueueUpdated;

        /// <summary>
        /// Seconds left for the head of the queue, shown by the HUD timer.
        /// </summary>
        private float trainingTimeLeft = 0;
        /// <summary>
        /// Seconds of double-speed training left; Boost sets it to 7200.
        /// </summary>
        public float boostTimeLeft = 0;

        public UnitDefinition troopUnitDefinition;
        public UnitDefinition trainingTroopDefinition { get; private set; }

        public Action OnFinishTroopAction;

        private Transform boostEffect = null;
        /// <summary>
        /// Set by FinishTroop and cleared when the server replies or WaitForReleaseTroop ends.
        /// </summary>
        private bool finishingTroop = false;
        /// <summary>
        /// Number of DEQUEUE_TROOP requests still waiting for a reply.
        /// </summary>
        private int dequeuingTroopCount = 0;

        private bool attackMode = false;

        void Awake()
        {
            trainingQueue = new LinkedList<TrainingQueueItem>();
        }

        // Use this for initialization
        void Start()
        {
            // Once EnterAttackMode has run, no saved queue or boost time is loaded.
            if (attackMode)
                return;

			if (mapObject && mapObject.json != null && mapObject.json["boostTime"] != null)
   				boostTimeLeft = mapObject.json["boostTime"].AsFloat;
	
            // Only the head item gets saved progress (trainingTime); timeRequired is recomputed
            // from the current troop level, not read from the save.
            if (mapObject && mapObject.json != null && mapObject.json["barracks"]["queue"].Count > 0)
            {
                UpdateQueue(mapObject.json["barracks"]);
            }
        }
        
        void UpdateQueue(JSONNode barracksData)
        {
            JSONArray dataArray = barracksData["queue"].AsArray;
            for (int index = 0; index < dataArray.Count; index++)
            {
                TrainingQueueItem item = new TrainingQueueItem();
                item.troopUnitDefinition = UnitDatabase.instance.GetUnitById(dataArray[index]["troopType"]);
                item.count = dataArray[index]["count"].AsInt;
                item.timeRequired = TrainingTimeRequired(item.troopUnitDefinition);
                trainingQueue.AddLast(item);
            }

            if (trainingQueue.Count > 0)
            {
                trainingQueue.First.Value.time = barracksData["trainingTime"].AsFloat;
            }

            if (OnQueueUpdated != null)
            {
                OnQueueUpdated(this);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (attackMode)
                return;

            if (productionIsRunning)
            {
                TrainingQueueItem first = PeekTroopQueue();

                if (first != null)
                {
                    ShowHUDTimer(first);
                        
                    // When the head item is done, a finish is sent only if no finish or dequeue is
                    // pending. Passing null afterwards still counts boost time down but holds the
                    // item's progress until the server replies.
                    if (first.time >= first.timeRequired)
                    {
                        if (!finishingTroop && dequeuingTroopCount == 0)
                            FinishTroop(first);

                        ContinueTrainingTroop(null);
                    }
                    else
                    {
                        ContinueTrainingTroop(first);
                    }
                }
                else
                {
                    // With an empty queue the timer popup is released, but boost time keeps
                    // counting down.
                    HideHUDTimer();
                    ContinueTrainingTroop(null);
                }
            }
        }

        /// <summary>
        /// While the building is under construction, Update skips everything, including the boost
        /// countdown.
        /// </summary>
        private bool productionIsRunning
        {
            get
            {
                return mapObject && !mapObject.underConstruction;
            }
        }

        /// <summary>
        /// A quest lock wins first. The ten listed ids each need a minimum barracks level, so "mai"
        /// stays locked at level 5 and opens at 6; any other id is never locked by level.
        /// </summary>
        public bool IsUnitLocked(UnitDefinition unit)
        {
            bool locked = false;

            if (unit.isLockedByQuest)
            {
                return true;
            }

            switch (unit.idString) {
                case "buna":
                    if (mapObject.level < 1) {
                        locked = true;
                    }
                    break;
                case "eno":
                    if (mapObject.level < 2) {
                        locked = true;
                    }
                    break;
                case "name":
                    if (mapObject.level < 3) {
                        locked = true;
                    }
                    break;
                case "eri":
                    if (mapObject.level < 4) {
                        locked = true;
                    }
                    break;
                case "huku":
                    if (mapObject.level < 5) {
                        locked = true;
                    }
                    break;
                case "mai":
                    if (mapObject.level < 6) {
                        locked = true;
                    }
                    break;
                case "kiku":
                    if (mapObject.level < 7) {
                        locked = true;
                    }
                    break;
                case "masyu":
                    if (mapObject.level < 8) {
                        locked = true;
                    }
                    break;
                case "matu":
                    if (mapObject.level < 9) {
                        locked = true;
                    }
                    break;
                case "tru":
                    if (mapObject.level < 10) {
                        locked = true;
                    }
                    break;
            }

            return locked;
        }
        
        void ShowHUDTimer(TrainingQueueItem queueItem)
        {
            if (hudTimer == null)
                SetupTimerPopup();

            // For example, timeRequired 20 and time 5 show 15 s left at a rate of 0.25; a
            // timeRequired of 0 gives a rate of 0 instead of dividing by zero.
            trainingTimeLeft = queueItem.timeRequired - queueItem.time;
            hudTimer.time = trainingTimeLeft;
            hudTimer.rate = queueItem.timeRequired > 0 ? queueItem.time / queueItem.timeRequired : 0;

            if (!hudTimer.isShowingTimer)
                hudTimer.ShowTimer();
        }

        void HideHUDTimer()
        {
            if (hudTimer != null)
            {
                if (hudTimer.isShowingTimer)
                    hudTimer.HideTimer();
                
                ReleaseTimerPopup();
            }
        }
        
        /// <summary>
        /// While boosted, a pooled "BarracksBoost" effect is spawned once and the SpeedUp animation
        /// keeps playing. When the boost ends, both are released. An item with wait set gains no
        /// time.
        /// </summary>
        void ContinueTrainingTroop(TrainingQueueItem queueItem)
        { 
            float rate = 1;
            
            if (boostTimeLeft > 0)
            {
                if (boostEffect == null)
                {
                    boostEffect = PathologicalGames.PoolManager.Pools["main"].Spawn("BarracksBoost");
                    boostEffect.parent = transform;
                    boostEffect.localScale = Vector3.one;
                    boostEffect.localPosition = Vector3.zero;
                }

                if (!gridObject.artRootAnimation.isPlaying)
                {
                    gridObject.artRootAnimation.Play("SpeedUp");
                }
                    
                boostTimeLeft -= Time.deltaTime;
                // Boosted progress per frame is doubled, for example 2/60 s at 60 frames per
                // second.
                rate *= 2.0f;
            }
            else if (boostEffect != null)
            {
                boostEffect.transform.parent = null;
                PathologicalGames.PoolManager.Pools["main"].Despawn(boostEffect);
                boostEffect = null;
                gridObject.artRootAnimation.Stop();
            }
            
            if (queueItem != null && !queueItem.wait)
            {
                queueItem.time += Time.deltaTime * rate;
            }
        }
        
        /// <summary>
        /// time covers only the unit in training. For items (required 10, count 3, time 4) and
        /// (required 5, count 2, time 0), the result is 30 + 10 - 4 = 36.
        /// </summary>
        public float totalTimeLeft
        {
            get {
                float timeTrained = 0;
                float timeTotal = 0;
                
                foreach (TrainingQueueItem queuedItem in trainingQueue)
                {
                    timeTrained += queuedItem.time;
                    timeTotal += (queuedItem.timeRequired * queuedItem.count);
                }
                
                return timeTotal - timeTrained;
            }
        }

        public int trainingCapacity
        {
            get{ return mapObject ? Mathf.FloorToInt(mapObject[UnitPropertyType.TrainingCapacity]) : 0; }
        }
        
        public int availableCapacity
        {
            // Clamped at 0 so that a queue larger than the current capacity reports no space
            // rather than a negative number.
            get{return Mathf.Max(0, trainingCapacity - usedTrainingCapacity);}
        }
        
        public int usedTrainingCapacity
        {
            get
            {
                int capacityUsed = 0;
                
                if (trainingQueue != null)
                {
                    foreach (TrainingQueueItem queuedItem in trainingQueue)
                    {
                        capacityUsed += queuedItem.count * CapacityForTroop(queuedItem.troopUnitDefinition);
                    }
                }
                
                return capacityUsed;
            }
        }

        public int CapacityForTroop(UnitDefinition troopUnitDefinition)
        {
            // Each unit costs at least 1, even when CapacityCost is missing or 0.
            return Mathf.Max(1, (int)troopUnitDefinition.GetProperty(UnitPropertyType.CapacityCost, 1));
        }

        public bool CanReleaseTroop(UnitDefinition troopUnitDefinition)
        {
            // Based on free army space, not on barracks training capacity.
            float freeCapacity = Game.instance.maxTroops - Game.instance.troops;
            return freeCapacity >= CapacityForTroop(troopUnitDefinition);
        }

        private float TrainingTimeRequired(UnitDefinition unitDefinition)
        {
            int level = Game.instance.GetTroopLevel(unitDefinition);
            // Troop levels count from 1, so level 3 reads levels[2].
            return unitDefinition.levels[level - 1].time;
        }
        
        public TrainingQueueItem PeekTroopQueue()
        {
            return (trainingQueue.Count == 0) ? null : trainingQueue.First.Value;
        }
        
        private bool CanReleaseFirstTroop()
        {
            return (trainingQueue.Count > 0) && CanReleaseTroop(trainingQueue.First.Value.troopUnitDefinition);
        }
        
        /// <summary>
        /// Polls every 0.25 s until the head unit fits in the army or the queue empties, then
        /// clears finishingTroop so Update sends FINISH_TROOP again.
        /// </summary>
        private IEnumerator WaitForReleaseTroop()
        {
            while (trainingQueue.Count > 0 && !CanReleaseTroop(trainingQueue.First.Value.troopUnitDefinition))
            {
                yield return new WaitForSeconds(0.25f);
            }
            
            finishingTroop = false;
        }
        
        /// <summary>
        /// Returns true as soon as the local queue and resources change, before the server replies.
        /// The cost always comes from levels[0].
        /// </summary>
        public bool EnqueueTroop(UnitDefinition troopUnitDefinition)
        {
            if (availableCapacity < CapacityForTroop(troopUnitDefinition))
            {
                MasterAudio.PlaySoundAndForget("UI Error");
                return false;
            }
            
            if (!ChargeForTroop(troopUnitDefinition))
            {
                MasterAudio.PlaySoundAndForget("UI Error");
                return false;
            }

            MasterAudio.PlaySoundAndForget("UI Buy");

			string troopType = troopUnitDefinition.idString;
            bool stackedQueueItem = false;
            foreach (TrainingQueueItem queueItem in trainingQueue)
            {
                if (queueItem.troopUnitDefinition == troopUnitDefinition)
                {
                    queueItem.count++;
                    stackedQueueItem = true;
                    break;
                }
            }
            
            if (!stackedQueueItem)
            {
                TrainingQueueItem queueItem = new TrainingQueueItem();
                queueItem.troopUnitDefinition = troopUnitDefinition;
                queueItem.count = 1;
                queueItem.time = 0;
                queueItem.timeRequired = TrainingTimeRequired(troopUnitDefinition);
                
                // The first item in an empty queue starts in wait, so it makes no progress until
                // the server accepts the enqueue.
                if (trainingQueue.Count <= 0)
                    queueItem.wait = true;

                trainingQueue.AddLast(queueItem);
            }

            if (OnQueueUpdated != null)
            {
                OnQueueUpdated(this);
            }
            
            GSRequestData requestData = new GSRequestData();
            requestData.AddNumber("uniqueId", mapObject.uniqueId);
            requestData.AddString("troopType", troopType);
            // Resources and the local queue change before the server replies. On error, an alert
            // is shown, the charge is refunded and the unit taken off the queue again.
            GameClient.SendEventRequest(
                "ENQUEUE_TROOP", "ENQUEUE_TROOP_DATA", requestData,
                delegate(LogEventResponse response) {
                    // Clears wait on whatever item is now at the head.
                    if (trainingQueue.Count > 0)
                        trainingQueue.First.Value.wait = false;
                }, delegate(LogEventResponse errorResponse) {
                    AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", delegate(bool cancel) { }, false);
                    RefundForTroop(troopUnitDefinition);
                    // Takes one unit off the first item of that type and removes the item when its
                    // count reaches 0.
                    foreach (TrainingQueueItem queueItem in trainingQueue)
                    {
                        if (queueItem.troopUnitDefinition == troopUnitDefinition)
                        {
                            if (--queueItem.count == 0)
                                trainingQueue.Remove(queueItem);
                            break;
                        }
                    }
                    if (OnQueueUpdated != null)
                        OnQueueUpdated(this);
                }, false);

            return true;
        }

        /// <summary>
        /// Marks a finish as pending. If the army has room it asks the server; on success it adds
        /// one troop, restarts the timer for the next unit or removes the item, respawns troops and
        /// notifies listeners. Without room it waits in WaitForReleaseTroop.
        /// </summary>
        private void FinishTroop(TrainingQueueItem queueItem)
        {
            finishingTroop = true;
            string troopType = queueItem.troopUnitDefinition.idString;
            
            GSRequestData requestData = new GSRequestData();
            requestData.AddNumber("uniqueId", mapObject.uniqueId);
            requestData.AddString("troopType", troopType);
            
            if (CanReleaseTroop(queueItem.troopUnitDefinition))
            {
                GameClient.SendEventRequest(
                    "FINISH_TROOP", "unitData", requestData,
                    delegate(LogEventResponse response) {
                        finishingTroop = false;
                        MasterAudio.PlaySoundAndForget("se_016");
                        
                        Game.instance.AddTroops(queueItem.troopUnitDefinition, 1);
                        
                        if (queueItem.count > 1)
                        {
                            queueItem.count--;
                            queueItem.time = 0;
                        }
                        else
                        {
                            trainingQueue.Remove(queueItem);
                        }

                        GameController.instance.SpawnUpdatedTroops();

                        if (OnQueueUpdated != null)
                            OnQueueUpdated(this);
                        
                        ContextWidget.UpdateDisplay();
                    }, delegate(LogEventResponse errorResponse) {
                        Debug.LogError("Error Finishing Troops");
                        // Update sends FINISH_TROOP again.
                        finishingTroop = false;
                    }, false);
            }
            else
            {
                StartCoroutine(WaitForReleaseTroop());
            }
        }
        
        /// <summary>
        /// For a count above 1 the count drops at once. A last unit is removed only after the
        /// server agrees, and not at all while that item is at the head with a finish pending that
        /// the army has room for.
        /// </summary>
        public void DequeueTroop(TrainingQueueItem queueItem)
        {
            if (!trainingQueue.Contains(queueItem))
                return;
            
            bool countDecremented = false;
            
            if (queueItem.count > 1)
            {
                queueItem.count--;
                countDecremented = true;
            }
            else if ((trainingQueue.First.Value == queueItem) && finishingTroop && CanReleaseFirstTroop())
            {
                return;
            }
            
            UnitDefinition unitDefinition = queueItem.troopUnitDefinition;
            
            dequeuingTroopCount++;
            
            string troopType = queueItem.troopUnitDefinition.idString;
            float tStart = Time.realtimeSinceStartup;
            GSRequestData requestData = new GSRequestData();
            requestData.AddNumber("uniqueId", mapObject.uniqueId);
            requestData.AddString("troopType", troopType);
            GameClient.SendEventRequest(
                "DEQUEUE_TROOP", "DEQUEUE_TROOP_DATA", requestData,
                delegate(LogEventResponse response) {
					Debug.Log("Dequeue Time: " + (Time.realtimeSinceStartup - tStart));
                    RefundForTroop(unitDefinition);
                    // A single-unit item is removed here, after success; the refund applies in
                    // both cases.
                    if (!countDecremented && queueItem.count == 1)
                    {
                        trainingQueue.Remove(queueItem);
                    }
                    
                    dequeuingTroopCount--;
                    
                    if (OnQueueUpdated != null)
                        OnQueueUpdated(this);
                }, delegate(LogEventResponse errorResponse) {
					Debug.Log("Dequeue Error Time: " + (Time.realtimeSinceStartup - tStart));
                    if (queueItem == null)
                        return;
                    
                    string errorMessage = errorResponse.Errors.GetObject("error").GetString("errorMessage");
                    // This error means the server has no such unit queued, so the local item is
                    // dropped. For other errors a count taken earlier is restored.
                    if (errorMessage.Equals("barracks_no_troop_in_queue"))
                    {
                        Debug.LogError("Removing Queue Item");
                        trainingQueue.Remove(queueItem);
                        
                        if (OnQueueUpdated != null)
                            OnQueueUpdated(this);
                    }
                    else if (countDecremented)
                    {
                        queueItem.count++;
                    }
                    
                    dequeuingTroopCount--;
                }, !countDecremented);
        }
        
        /// <summary>
        /// Charge and refund both use the levels[0] cost, so they cancel each other out.
        /// </summary>
        public bool ChargeForTroop(UnitDefinition troopUnitDefinition)
        {
            UnitLevel unitLevel = troopUnitDefinition.levels[0];
            return Game.instance.ChargeResource(unitLevel.costType, unitLevel.cost);
        }
        
        public void RefundForTroop(UnitDefinition troopUnitDefinition)
        {
            UnitLevel unitLevel = troopUnitDefinition.levels[0];
            Game.instance.AddResource(unitLevel.costType, unitLevel.cost);
        }

        public void FinishTrainingNow()
        {
            GSRequestData requestData = new GSRequestData();
            requestData.AddNumber("uniqueId", mapObject.uniqueId);
            GameClient.SendEventRequest(
                "FINISH_TROOP_NOW", "EVENT_DATA", requestData,
                delegate(LogEventResponse response) {
                    MasterAudio.PlaySoundAndForget("UI Buy");

					// The server's troop data replaces local troop counts, and the whole queue is
					// emptied.
					Game.instance.SyncTroops(response.ScriptData);
                    trainingQueue.Clear();

                    GameController.instance.SpawnUpdatedTroops();

                    if (OnQueueUpdated != null)
                        OnQueueUpdated(this);

                    ContextWidget.UpdateDisplay();
                }, delegate(LogEventResponse errorResponse) {
                    AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, false);
                }, true);
        }

        void EnterAttackMode()
        {
            attackMode = true;
        }

        public void Boost()
        {
            GSRequestData requestData = new GSRequestData();
            requestData.AddNumber("uniqueId", mapObject.uniqueId);
            GameClient.SendEventRequest(
                "BARRACKS_BOOST", "EVENT_DATA", requestData,
                delegate(LogEventResponse response) {
                    MasterAudio.PlaySoundAndForget("se_017");
                    boostTimeLeft = 7200.0f;
                }, delegate(LogEventResponse errorResponse) {
                    AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, false);
                    MasterAudio.PlaySoundAndForget("UI Error");
                }, true);
        }

        void OnClick()
        {
            // barracks tutorial
            if (Game.instance.GetFlag("barracksTutorial") == null) {
                Tutorial.DoTutorialSeries ("kinokonouen", 3);
                Game.instance.SetFlag ("barracksTutorial");
            }
        }
    }
}
