using UnityEngine;

/// <summary>
/// A hero cell of a battle log row: icon and level.
/// </summary>
public class HeroInBattleLog : MonoBehaviour
{
    public UI2DSprite heroImage;
    public UILabel levelLabel;

    public void SetInfo(string characterId, int level)
    {
        CharacterDefinition def = CharacterDatabase.instance.GetCharacter(characterId);
        if (def == null)
            def = CharacterDatabase.takenokoInstance.GetCharacter(characterId);
        if (def != null)
            heroImage.sprite2D = def.LoadIconSprite();
        levelLabel.text = "Lv." + level;
    }
}
