/*
 * Shows one owned virtual good and lets the player consume it. SetInfo takes the name and
 * description from the ItemName table using itemShortCode, then picks the icon for known codes;
 * for gem packs it also shows the use button and replaces the description with a fixed string.
 * UseItem refuses the ticket and potion codes. For other codes it blocks the UI, sends a
 * GameSparks request to consume one unit, and reloads the item panel when the response arrives.
 */
using UnityEngine;

using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;

public class Widget_VirtualGoodEntry : MonoBehaviour
{
	
	public string itemShortCode = string.Empty;
	
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel quantityLabel;
	public UISprite itemIcon;
	public UIButton useButton;
	
	public float itemCost;
	
	public int quantity;
	
	public void SetInfo ()
	{
		nameLabel.text = Language.Get (itemShortCode, "ItemName");

		descriptionLabel.text = Language.Get (itemShortCode + "_desc", "ItemName");

		quantityLabel.text = quantity.ToString ();
		
		// Hidden by default and shown only in the gem cases; codes outside the switch keep the
		// icon from the previous call.
		useButton.gameObject.SetActive (false);
		
		
		switch (itemShortCode) {
		
		case "hero_restore_potion":
			itemIcon.spriteName = "mark_heal_64";
			break;
			
		// The ticket uses its own localisation keys, and its description comes from the
		// UnitDescription table.
		case "Gacha_Premium_Ticket":
			nameLabel.text = Language.Get ("premium_ticket", "ItemName");
			descriptionLabel.text = Language.Get ("premium_ticket", "UnitDescription");
			
			itemIcon.spriteName = "mark_ticket_64";
			break;
				case "gem_500":
				itemIcon.spriteName = "mark_jem_64";
				useButton.gameObject.SetActive(true);
				descriptionLabel.text = "アプリ内課金通貨500";
			break;
		case "gem_1200":
			itemIcon.spriteName = "mark_jem_64";
			useButton.gameObject.SetActive(true);
			descriptionLabel.text = "アプリ内課金通貨1200";
			break;
		case "gem_2500":
			itemIcon.spriteName = "mark_jem_64";
			useButton.gameObject.SetActive(true);
			descriptionLabel.text = "アプリ内課金通貨2500";
			break;
		case "gem_6500":
			itemIcon.spriteName = "mark_jem_64";
			useButton.gameObject.SetActive(true);
			descriptionLabel.text = "アプリ内課金通貨6500";
			break;
		case "gem_14000":
			itemIcon.spriteName = "mark_jem_64";
			useButton.gameObject.SetActive(true);
			descriptionLabel.text = "アプリ内課金通貨14000";
			break;
		}
	}

	public void UseItem ()
	{
		if (itemShortCode == "Gacha_Premium_Ticket" || itemShortCode == "hero_restore_potion")
		{
			Debug.Log("This item is not usable at the moment");
			return;
		}
		
		BusyPanel.Block ();
		
		// Consumes one unit. The busy panel is unblocked only inside the callback, so the UI stays
		// blocked until a response arrives; a refused request shows the server error alert.
		new ConsumeVirtualGoodRequest().SetQuantity(1).SetShortCode(itemShortCode).Send((response) => {
		
			if (response.HasErrors)
				AlertPanel.LocalizedShow("alertServerError", "alertServerErrorText", null, false);
			GuiController.instance.itemPanel.FetchData ();
			
			BusyPanel.Unblock ();

		});
	}
	
}
