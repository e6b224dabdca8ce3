using UnityEngine;

public class ChatPanel : AnimatedPanel
{
    /// <summary>Holds the Widget_DonateHeroEntry rows; one of them is selected at a time.</summary>
    public Transform donateGrid;
    public string selectedHeroUniqueId;
}
