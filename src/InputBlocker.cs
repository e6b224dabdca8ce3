using UnityEngine;

/// <summary>
/// Keeps input off while any block is held: Block and Unblock count, and the scene's blocker
/// object of type T, if there is one, is active exactly while blocked.
/// </summary>
public class InputBlocker<T> : MonoBehaviour where T : InputBlocker<T>
{
    static int count;
    static T _instance;

    public static bool blocked { get { return count > 0; } }

    public static void Block()
    {
        count++;
        Refresh();
    }

    public static void Unblock()
    {
        count--;
        Refresh();
    }

    static void Refresh()
    {
        if (_instance == null)
            _instance = FindObjectOfType<T>();
        if (_instance != null)
            _instance.gameObject.SetActive(count > 0);
    }

    protected void Awake()
    {
        _instance = (T)this;
        gameObject.SetActive(count > 0);
    }
}
