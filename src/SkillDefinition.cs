/// <summary>
/// Hero skill data handed to an ability by BaseAbility.UpdateWillSkillDef.
/// </summary>
public class SkillDefinition
{
}
