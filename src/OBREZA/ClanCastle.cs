namespace OBREZA
{
    /// <summary>
    /// The clan castle: it holds a donated hero the way an altar holds its hero.
    /// </summary>
    public class ClanCastle : HeroAltar
    {
    }
}
