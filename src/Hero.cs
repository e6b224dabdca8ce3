using UnityEngine;

/// <summary>
/// The hero component of a hero unit: its HeroInstance sets the character's level and hit points,
/// and the hero's health follows the damage it takes.
/// </summary>
public class Hero : MonoBehaviour
{
    public HeroInstance hero;

    private BaseAbility skill;

    public Character character
    {
        get { return GetComponent<Character>(); }
    }

    void Start()
    {
        if (hero == null)
            return;
        character.level = hero.level;
        Health health = character.health;
        health.maxHitpoints = hero.maxHealth;
        health.hitpoints = hero.health;
        health.OnDamaged += delegate(Health h) { hero.health = h.hitpoints; };
    }

    /// <summary>
    /// Casts the hero's skill: the ability on the hero unit.
    /// </summary>
    public void ActivateSkill()
    {
        if (skill == null)
            skill = GetComponent<BaseAbility>();
        if (skill != null)
            skill.Activate();
    }
}
