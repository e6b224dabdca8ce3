using UnityEngine;

/// <summary>
/// Base of every menu panel. Its UIPanel's alpha tells whether it shows (1) or not (0); a hidden
/// panel stays active so that scene searches still find it.
/// </summary>
public class PanelController : MonoBehaviour
{
    UIPanel _panel;

    protected UIPanel panel
    {
        get
        {
            if (_panel == null)
            {
                _panel = GetComponent<UIPanel>();
                if (_panel == null)
                    _panel = gameObject.AddComponent<UIPanel>();
            }
            return _panel;
        }
    }

    public float alpha
    {
        get { return panel.alpha; }
        set { panel.alpha = value; }
    }

    /// <summary>
    /// Title for GuiController's place label: the "PageName" entry named after the class without
    /// "Panel" (HomePanel reads "Home").
    /// </summary>
    public virtual string placeName
    {
        get { return Language.Get(GetType().Name.Replace("Panel", ""), "PageName"); }
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        PanelWillShow();
        alpha = 1f;
        PanelDidShow();
    }

    public virtual void Hide()
    {
        PanelWillHide();
        alpha = 0f;
        PanelDidHide();
    }

    public virtual void PanelWillPush() { }
    public virtual void PanelDidPop() { }
    protected virtual void PanelWillShow() { }
    protected virtual void PanelDidShow() { }
    protected virtual void PanelWillHide() { }
    protected virtual void PanelDidHide() { }
}
