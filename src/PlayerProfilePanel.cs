public class PlayerProfilePanel : AnimatedPanel
{
    /// <summary>The player whose profile is shown; set before the panel is pushed.</summary>
    public static string playerId;
}
