/// <summary>
/// An AnimatedPanel carrying a mode field whose only value is Info.
/// </summary>
public class InfoPanel : AnimatedPanel
{
    public enum Mode
    {
        Info
    }

    public Mode mode;
}
