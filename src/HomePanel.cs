using UnityEngine;

/// <summary>
/// The home screen, the bottom of GuiController's stack. It stays visible under the sub-panels
/// pushed above it, but hides its menu while one is up.
/// </summary>
public class HomePanel : AnimatedPanel
{
    public GameObject menu;

    public void FirstShow()
    {
        Show();
    }

    public void SubPanelWillShow()
    {
        menu.SetActive(false);
    }

    public void SubPanelWillHide()
    {
        menu.SetActive(true);
    }
}
