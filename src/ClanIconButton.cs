using UnityEngine;

/// <summary>
/// An icon of the clan icon chooser; a tap makes it the only active one.
/// </summary>
public class ClanIconButton : MonoBehaviour
{
    public UISprite icon;
    public bool isActive;

    public string spriteName { get { return icon.spriteName; } }

    public void OnClick()
    {
        foreach (ClanIconButton button in FindObjectsOfType<ClanIconButton>())
            button.isActive = button == this;
    }
}
