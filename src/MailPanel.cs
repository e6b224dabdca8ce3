public class MailPanel : AnimatedPanel
{
    /// <summary>Raised by GameMessageHandler when a gift mail is pushed.</summary>
    public static bool forceGet;
    public UIGrid giftLogGrid;
}
