/// <summary>
/// An AnimatedPanel with no members of its own; all behaviour is inherited.
/// </summary>
public class HeroPanel : AnimatedPanel
{
}
