using UnityEngine;

/// <summary>
/// The progress popup over a building: seconds left and the share done (0..1).
/// </summary>
public class HUDTimer : MonoBehaviour
{
    public float time;
    public float rate;

    public bool isShowingTimer { get { return gameObject.activeSelf; } }

    public void ShowTimer()
    {
        gameObject.SetActive(true);
    }

    public void HideTimer()
    {
        gameObject.SetActive(false);
    }
}
