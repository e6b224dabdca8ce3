/*
 * Shows a cost as a label plus a currency icon. SetCost(string) only replaces the label text. The
 * typed overload formats the number, picks the icon for the resource type and, outside IAP mode,
 * can tint the label when the player cannot afford the cost. Awake must run before any tinting so
 * that the label's original color can be restored later.
 */
using UnityEngine;

public class CostView : MonoBehaviour {

	[SerializeField] UISprite currencyIcon;
	[SerializeField] UILabel costLabel;
	public bool applyRed;
	public bool outline = true;
	/// <summary>
	/// Color restored when the cost is affordable. Awake overwrites it with the label's own color.
	/// </summary>
	Color normalColor = Color.white;
	
	void Awake()
	{
		if (costLabel != null) {
			normalColor = costLabel.color;
		}
	}

	public void SetCost(string costString){
		if (costLabel != null) {
			costLabel.text = costString;
		}
	}

	public void SetCost(ResourceType type, float value, bool isIAP = false) {

		// IAP prices get a yen prefix and skip the affordability tint, because they are not paid
		// from in-game resources.
		if (isIAP) {
			if (costLabel != null) {
				costLabel.text = "¥" + value.ToString("0");
			}

			if (currencyIcon != null) {
				// With outline set, the outline sprite name is used. Resource types not listed in
				// the switch leave the current sprite unchanged.
				if (outline) {
					switch (type) {
					case ResourceType.Gold:
						currencyIcon.spriteName = GameConfig.GoldOutlineIconName;
						break;
					case ResourceType.Elixir:
						currencyIcon.spriteName = GameConfig.ElixirOutlineIconName;
						break;
					case ResourceType.DarkElixir:
						currencyIcon.spriteName = GameConfig.DarkElixirOutlineIconName;
						break;
					case ResourceType.Gems:
						currencyIcon.spriteName = GameConfig.GemOutlineIconName;
						break;
					}
				}
				else {
					switch (type) {
					case ResourceType.Gold:
						currencyIcon.spriteName = GameConfig.GoldIconName;
						break;
					case ResourceType.Elixir:
						currencyIcon.spriteName = GameConfig.ElixirIconName;
						break;
					case ResourceType.DarkElixir:
						currencyIcon.spriteName = GameConfig.DarkElixirIconName;
						break;
					case ResourceType.Gems:
						currencyIcon.spriteName = GameConfig.GemIconName;
						break;
					}
				}
			}
		}
		else {
			if (costLabel != null) {
				// The "0" format rounds to a whole number, so 1250.6 shows as "1251".
				costLabel.text = value.ToString("0");

				if (applyRed) {

					// A cost of 500 with 300 owned is tinted. A cost equal to the owned amount
					// keeps the normal color.
					if (value > Game.instance.GetResource(type)) {
						costLabel.color = GameConfig.akaMojiTint;
					}
					else {
						costLabel.color = normalColor;
					}
				}
			}

			if (currencyIcon != null) {
				if (outline) {
					switch (type) {
					case ResourceType.Gold:
						currencyIcon.spriteName = GameConfig.GoldOutlineIconName;
						break;
					case ResourceType.Elixir:
						currencyIcon.spriteName = GameConfig.ElixirOutlineIconName;
						break;
					case ResourceType.DarkElixir:
						currencyIcon.spriteName = GameConfig.DarkElixirOutlineIconName;
						break;
					case ResourceType.Gems:
						currencyIcon.spriteName = GameConfig.GemOutlineIconName;
						break;
					}
				}
				else {
					switch (type) {
					case ResourceType.Gold:
						currencyIcon.spriteName = GameConfig.GoldIconName;
						break;
					case ResourceType.Elixir:
						currencyIcon.spriteName = GameConfig.ElixirIconName;
						break;
					case ResourceType.DarkElixir:
						currencyIcon.spriteName = GameConfig.DarkElixirIconName;
						break;
					case ResourceType.Gems:
						currencyIcon.spriteName = GameConfig.GemIconName;
						break;
					}
				}
			}

		}

		if (currencyIcon != null) {
			// Runs in both modes, so NGUI redraws the icon after its sprite name changes.
			currencyIcon.SetDirty();
		}

	}
	
}
