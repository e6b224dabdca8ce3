/*
 * Offers one item in exchange for medals. SetInfo and Update compare Game.instance.medals with
 * cost, enabling the button and turning the cost label white when the item is affordable and red
 * otherwise. Exchange asks for confirmation, and only on OK does _Exchange send a GACHA_EXCHANGE
 * event. On success, any hero returned is added to Game.instance.heroes.
 */
using UnityEngine;
using GameSparks.Api.Responses;

public class Widget_GachaExchangeEntry : MonoBehaviour
{
	[SerializeField]
	private string itemShortCode = "hero_restore_potion";

	[SerializeField]
	private UILabel itemNameLabel;

	[SerializeField]
	private UILabel itemDescriptionLabel;

	[SerializeField]
	private UILabel medalCostLabel;

	[SerializeField]
	private UISprite itemIcon;

	[SerializeField]
	private int cost;

	[SerializeField]
	private UIButton button;


	private void Start()
	{
		SetInfo();
	}

	private void SetInfo()
	{
		// The name and description both come from the "ItemName" table; the description key is the
		// short code plus "_desc".
		if (itemNameLabel)
			itemNameLabel.text = Language.Get(itemShortCode, "ItemName");

		if (itemDescriptionLabel)
			itemDescriptionLabel.text = Language.Get(itemShortCode + "_desc", "ItemName");

		if (Game.instance.medals >= cost)
		{
			if(button != null)
			button.isEnabled     = true;

			medalCostLabel.color = Color.white;
		}
		else
		{
			if(button != null)
			button.isEnabled     = false;
			medalCostLabel.color = Color.red;
		}
	}

	void OnEnabled()
	{
		SetInfo();
	}

	void Update()
	{
		if (Game.instance.medals >= cost)
		{
			if (button != null)
				button.isEnabled = true;
			medalCostLabel.color = Color.white;
		}
		else
		{
			if (button != null)
				button.isEnabled = false;
			medalCostLabel.color = Color.red;
		}
	}

	public void Exchange()
	{
		string title, message;

		title = Language.Get("medalExchangeConfirm", "UIStrings");
		message = Language.Get("medalExchangeConfirmText", "UIStrings");

		print("Exchange Cost: " + cost);
		// The localized text is a format string, and cost fills its placeholder.
		message = string.Format(message, cost);

		AlertPanel.Show(title, message, (value) =>
		{
			// Cancel
			if (value == false)
			{
				// do nothing
			}
			// Ok
			else
			{
				_Exchange();
			}
		}, true);
	}

	private void _Exchange()
	{
		var data = new GameSparks.Core.GSRequestData();
		data.AddString("itemName", itemShortCode);

		GameClient.SendEventRequest("GACHA_EXCHANGE", "EVENT_DATA", data,

		// Success
		(response) =>
		{
			SimpleJSON.JSONNode scriptData = SimpleJSON.JSON.Parse(response.ScriptData.JSON);
			SimpleJSON.JSONNode heroInstanceData = scriptData["heroInstance"];

			// A hero is built only when the reply's script data carries heroInstance; it is parsed
			// again from its text before HeroInstance.FromJSON reads it.
			if (scriptData["heroInstance"] != null)
			{
				HeroInstance hero = new HeroInstance();
				SimpleJSON.JSONNode heroJson = SimpleJSON.JSON.Parse(heroInstanceData.ToString());
				hero.FromJSON(heroJson);
				Game.instance.heroes.Add(hero);
			}

			// Short codes starting with "Hero_" get the hero exchange message; all others get the
			// generic one.
			if (itemShortCode.StartsWith("Hero_"))
			{
				AlertPanel.LocalizedShow("medalsHeroExchanged", "medalsHeroExchangedText", (ok) => { }, false);
			}
			else
			{
				AlertPanel.LocalizedShow("medalsExchanged", "medalsExchangedText", (ok) => { }, false);
			}
		},

		// Error
		(errorResponse) =>
		{
			string message = errorResponse.Errors.GetObject("error").GetString("errorMessage");
			// Any error shows the same generic server error alert.
			AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, false);
		},

		// Show Alert
		true);
	}
}
