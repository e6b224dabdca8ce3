using System.Collections;
using UnityEngine;

/// <summary>
/// A panel that fades in and out over duration seconds. Touch input stays blocked while it fades;
/// OnShowFinished and OnHideFinished end the fade.
/// </summary>
public class AnimatedPanel : PanelController
{
    public float duration = 0.25f;

    protected bool _isAnimating;
    public bool isAnimating { get { return _isAnimating; } }

    int fade;

    public override void Show()
    {
        gameObject.SetActive(true);
        Fade(true);
    }

    public override void Hide()
    {
        // An inactive panel runs no coroutine, so it is hidden at once.
        if (!gameObject.activeInHierarchy)
        {
            base.Hide();
            return;
        }
        Fade(false);
    }

    void Fade(bool show)
    {
        // A fade that is cut short gives back its block; the new one takes its own.
        if (_isAnimating)
            TouchBlockerPanel.Unblock();
        _isAnimating = true;
        TouchBlockerPanel.Block();
        if (show)
            PanelWillShow();
        else
            PanelWillHide();
        StartCoroutine(DoFade(show, ++fade));
    }

    IEnumerator DoFade(bool show, int id)
    {
        float from = alpha, to = show ? 1f : 0f;
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            alpha = from + (to - from) * Mathf.Clamp01(t / duration);
            yield return null;
            if (id != fade)
                yield break;
        }
        alpha = to;
        if (show)
            OnShowFinished();
        else
            OnHideFinished();
    }

    protected virtual void OnShowFinished()
    {
        PanelDidShow();
        TouchBlockerPanel.Unblock();
        _isAnimating = false;
    }

    protected virtual void OnHideFinished()
    {
        TouchBlockerPanel.Unblock();
        PanelDidHide();
        _isAnimating = false;
    }
}
