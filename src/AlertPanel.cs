using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Modal notice or yes/no question. The scene's AlertPanel shows one alert at a time (later ones
/// wait their turn); its OK and Cancel buttons call Ok() and Cancel(), which hide it and call back
/// with true or false.
/// </summary>
public class AlertPanel : PanelController
{
    public UILabel titleLabel;
    public UILabel messageLabel;
    public GameObject cancelButton;

    static AlertPanel _instance;

    System.Action<bool> callback;
    bool open;
    readonly Queue<System.Action> waiting = new Queue<System.Action>();

    public static void Show(string title, string message, System.Action<bool> callback, bool showCancel)
    {
        if (_instance == null)
            _instance = FindObjectOfType<AlertPanel>();
        if (_instance == null)
        {
            Debug.LogWarning("No AlertPanel in the scene: " + title + " / " + message);
            return;
        }
        _instance.Open(title, message, callback, showCancel);
    }

    public static void LocalizedShow(string titleKey, string messageKey, System.Action<bool> callback, bool showCancel)
    {
        Show(Language.Get(titleKey, "UIStrings"), Language.Get(messageKey, "UIStrings"), callback, showCancel);
    }

    void Open(string title, string message, System.Action<bool> cb, bool showCancel)
    {
        if (open)
        {
            waiting.Enqueue(() => Open(title, message, cb, showCancel));
            return;
        }
        open = true;
        callback = cb;
        titleLabel.text = title;
        messageLabel.text = message;
        cancelButton.SetActive(showCancel);
        Show();
    }

    public void Ok()
    {
        Close(true);
    }

    public void Cancel()
    {
        Close(false);
    }

    void Close(bool ok)
    {
        if (!open)
            return;
        open = false;
        Hide();
        System.Action<bool> cb = callback;
        callback = null;
        if (cb != null)
            cb(ok);
        if (!open && waiting.Count > 0)
            waiting.Dequeue()();
    }
}
