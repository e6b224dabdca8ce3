/// <summary>
/// Adds no members of its own; all its behaviour comes from AnimatedPanel.
/// </summary>
public class TrainingPanel : AnimatedPanel
{
}
