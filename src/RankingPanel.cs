public class RankingPanel : AnimatedPanel
{
    /// <summary>The player whose ranking row popup is open.</summary>
    public string selectedPlayerId;
}
