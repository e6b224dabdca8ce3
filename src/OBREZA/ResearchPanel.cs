/*
 * An AnimatedPanel in the OBREZA namespace that declares no members of its own.
 */
namespace OBREZA
{
    public class ResearchPanel : AnimatedPanel
    {
    }
}
