/// <summary>
/// Covers the screen while server replies are awaited (GameClient).
/// </summary>
public class BusyPanel : InputBlocker<BusyPanel>
{
}
