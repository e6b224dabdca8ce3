/// <summary>
/// Blocks touches while panels animate (AnimatedPanel).
/// </summary>
public class TouchBlockerPanel : InputBlocker<TouchBlockerPanel>
{
}
