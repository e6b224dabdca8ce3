/*
 * Fills the panel from one hero id: the sprite, name and rank come from the character database
 * entry, and the category comes from the language table.
 */
using UnityEngine;

/// <summary>
/// Details of one character: picture, name, rank and category.
/// </summary>
public class HeroDetailsPanel : AnimatedPanel
{
    public UI2DSprite heroImage;
    public UILabel nameLabel;
    public UILabel rankLabel;
    public UILabel categoryLabel;

    public void SetInfo(string heroIdString)
    {
        // Only the main database is searched here, not the takenoko one the battle log cell falls
        // back to.
        CharacterDefinition def = CharacterDatabase.instance.GetCharacter(heroIdString);
        heroImage.sprite2D = def.LoadMainSprite();
        nameLabel.text = def.name;
        rankLabel.text = def.rankId;
        categoryLabel.text = Language.Get(heroIdString, "KinomusuCategory");
    }
}
