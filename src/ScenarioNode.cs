using UnityEngine;

/// <summary>
/// A node of the single-player map; selecting it stores scenarioIndex (GuiController.NodeSelected).
/// </summary>
public class ScenarioNode : MonoBehaviour
{
    public int scenarioIndex;
}
