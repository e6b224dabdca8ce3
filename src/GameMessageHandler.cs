/*
 * Turns typed server messages dispatched by GameClient into state on Game.instance. Start
 * registers one handler per "type" string, and each handler reads its fields from the GSData. The
 * results are currency amounts, item counts, collection counts, mail lists, campaign data and
 * notice counters. Game.instance must exist whenever a message arrives.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;

using GameSparks.Core;
using System;

public class GameMessageHandler : MonoBehaviour
{
	void Start()
	{
		// subscribe to messages
		GameClient.SubscribeEvent(CurrencyUpdate, "gold");
		// One handler serves six types; it tells them apart by the "type" field itself.
		GameClient.SubscribeEvent(CurrencyUpdate, "elixir");
		GameClient.SubscribeEvent(CurrencyUpdate, "darkElixir");
		GameClient.SubscribeEvent(CurrencyUpdate, "gems");
		GameClient.SubscribeEvent(CurrencyUpdate, "medals");
		GameClient.SubscribeEvent(CurrencyUpdate, "exp");
		GameClient.SubscribeEvent(ItemUpdate, "item");
		GameClient.SubscribeEvent(ExchangeUpdate, "medalExchangeData");
		GameClient.SubscribeEvent(DailyGachaUpdate, "dailyGacha");
		GameClient.SubscribeEvent(CollectCharacter, "collectCharacter");
		GameClient.SubscribeEvent(CampaignData, "campaignData");
		GameClient.SubscribeEvent(EarnedAchievement, "EarnedAchievement");
    GameClient.SubscribeEvent(NewCombatMail, "Mail");
	}
	
	static Dictionary<string, int> noticeCount;
	static Dictionary<string, int> lastNoticed;
	static Dictionary<string, int> noticeSpan;
	static Dictionary<string, int> noticeLength;

  #region mail
  public void NewCombatMail(GSData data)
  {
    // Counted for every mail, including mail types the switch below ignores.
    Game.instance.noticeNewMail ++;

    string type = data.GetString("mailType");    
    // Reparsed into a SimpleJSON node so the Game mail lists hold JSONNode values.
    string json = data.GetObject("message").JSON;
    JSONNode message = JSON.Parse(json);

    switch(type)
    {
    case "TextMessage":
      Game.instance.inboxMails.Add(message);
      break;
    case "CombatMessage":
      string combatType = message["combatType"].Value;
      // Any combat type other than "attack" is filed as defense and also flagged as new.
      if(combatType.Equals("attack"))
      {
        Game.instance.attackMails.Add(message);
      }
      else
      {
        Game.instance.defenseMails.Add(message);
        Game.instance.newDefenseMails.Add(message);
      }
      break;
    case "GiftMessage":
      // Gift mail is not stored; only this static flag is set.
      MailPanel.forceGet = true;
      break;
    }
  }
  #endregion mail

	public void EarnedAchievement(GSData data)
	{
		Game.instance.noticeEarnArchivement ++;
	}
	
	public void CampaignData(GSData data)
	{
		GSData campaignData = data.GetObject("campaignData");
		// Game.instance.campaignData is wholly replaced, not merged.
		Game.instance.campaignData = JSON.Parse(campaignData.JSON);
	}
	
	public void CollectCharacter(GSData data)
	{
		string rankId = data.GetString("rankId");
		// GetInt returns a nullable; .Value throws if "count" is absent. An unknown rankId leaves
		// every count unchanged.
		int count = data.GetInt("count").Value;
		switch (rankId)
		{
		case "R":
			Game.instance.collectedHeroesR = count;
			break;
		case "SR":
			Game.instance.collectedHeroesSR = count;
			break;
		case "SSR":
			Game.instance.collectedHeroesSSR = count;
			break;
		}
	}
	
	public void ExchangeUpdate(GSData data)
	{
		// Without "value" nothing changes; a "value" without the potion key resets the count to 0.
		if (data.ContainsKey("value"))
		{
			GSData value = data.GetObject("value");
			if (value.ContainsKey("hero_restore_potion"))
			{
				Game.instance.exchangedPotions = value.GetInt("hero_restore_potion").Value;
			}
			else
			{
				Game.instance.exchangedPotions = 0;
			}
		}
	}
	
	public void CurrencyUpdate(GSData data)
	{
		// Lowercasing lets the subscribed "darkElixir" match the "darkelixir" case.
		string type = data.GetString("type").ToLower();
		float value = data.GetFloat("value").Value;
		switch (type)
		{
		case "gold":
			Game.instance.gold = value;
			// The stored amount is replaced first, then FillStorage is called for that resource.
			Game.instance.FillStorage(ResourceType.Gold);
			break;
		case "elixir":
			Game.instance.elixir = value;
			Game.instance.FillStorage(ResourceType.Elixir);
			break;
		case "darkelixir":
			Game.instance.darkElixir = value;
			Game.instance.FillStorage(ResourceType.DarkElixir);
			break;
		case "gems":
			Game.instance.gems = value;
			break;
		case "medals":
			// The cast truncates: 12.9 medals becomes 12.
			Game.instance.medals = (int)value;
			break;
		case "exp":
			Game.instance.exp = (int)value;
			break;
		}
	}
	
	public void ItemUpdate(GSData data)
	{
		// Matching is case-insensitive; other item codes are ignored.
		string shortCode = data.GetString("shortCode").ToLower();
		int quantity = data.GetInt("quantity").Value;
		switch (shortCode)
		{
		case "hero_restore_potion":
			Game.instance.revivePotion = quantity;
			break;
		case "gacha_premium_ticket":
			Game.instance.gachaTickets = quantity;
			break;
		}
	}
	
	public void DailyGachaUpdate(GSData data)
	{
		Debug.Log("Daily Gacha Update");

		// DateTime.TryParse writes DateTime.MinValue to the field when the string does not parse.
		DateTime.TryParse(data.GetString("gachaTime"), out Game.instance.gachaDailyTime);
	}
}
