/*
 * Draws the current secretary hero's main sprite, redrawing it whenever a HERO_SET_LEADER event
 * arrives. Each frame it copies the alpha of the nearest parent UIPanel so the sprite fades with
 * the panel.
 */
using UnityEngine;

public class HomeCharacter : MonoBehaviour {

	SpriteRenderer spriteRenderer;
	UIPanel panel;
	// Use this for initialization
	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer> ();
		panel = NGUITools.FindInParents<UIPanel>(transform);
		// Paired with the unsubscribe in OnDestroy, so a destroyed object receives no further
		// events.
		GameClient.SubscribeEvent(HeroSetLeader, "HERO_SET_LEADER");
		SetSprite();
	}

	void OnDestroy()
	{
		GameClient.UnsubscribeEvent(HeroSetLeader, "HERO_SET_LEADER");
	}

	void Update () {
		if (panel != null) {
			Color tempColor = spriteRenderer.color;
			// The color is written only when the alpha differs, which avoids a renderer update on
			// every frame.
			if(tempColor.a != panel.alpha)
			{
				tempColor.a = panel.alpha;
				spriteRenderer.color = tempColor;
			}
				
		}
	}

	public void PlayVoice(){
		HeroInstance hero = Game.instance.GetHeroLeader(LeaderType.Secretary);
		if (hero != null) {
			hero.definition.PlayVoice(2);
			animation.Play();
		}
	}

	void SetSprite() {
		HeroInstance hero = Game.instance.GetHeroLeader(LeaderType.Secretary);
		if (hero != null) {
			spriteRenderer.sprite = hero.definition.LoadMainSprite();
		}
	}

	void HeroSetLeader(GameSparks.Core.GSData data)
	{
		SetSprite();
	}
}
