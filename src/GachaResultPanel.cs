/// <summary>
/// Adds no members to AnimatedPanel, giving this panel a type of its own.
/// </summary>
public class GachaResultPanel : AnimatedPanel
{
}
