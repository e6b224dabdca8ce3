using UnityEngine;

/// <summary>
/// A hero's icon and level; its button hands the item to LeaderPanel.SelectedHero.
/// </summary>
public class WidgetHeroItem : MonoBehaviour
{
    public UI2DSprite heroImage;
    public UILabel levelLabel;

    HeroInstance _hero;

    public HeroInstance hero
    {
        get { return _hero; }
        set
        {
            _hero = value;
            heroImage.sprite2D = value.definition.LoadIconSprite();
            levelLabel.text = "Lv." + value.level;
        }
    }
}
