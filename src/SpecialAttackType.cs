/// <summary>
/// Kinds of target an ability's special attack multiplier applies to.
/// </summary>
[System.Flags]
public enum SpecialAttackType
{
    None = 0,
    Buildings = 1,
    Walls = 2,
    Ground = 4,
    Air = 8
}
