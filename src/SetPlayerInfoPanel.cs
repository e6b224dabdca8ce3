/// <summary>
/// An AnimatedPanel that adds no members; everything it does is inherited.
/// </summary>
public class SetPlayerInfoPanel : AnimatedPanel
{
}
