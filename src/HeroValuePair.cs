/// <summary>
/// A hero placed in battle and the experience it earns.
/// </summary>
public class HeroValuePair
{
	public HeroInstance hero;
	public float exp;
}
