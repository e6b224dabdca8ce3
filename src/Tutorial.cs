using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a tutorial series page by page: the page sprite is "series_N" and a tap (Next) turns to
/// the next page. A series asked for while another runs waits for it. With no Tutorial in the
/// scene one is made.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public UISprite page;
    public string series;
    public int step;
    public int count;

    static Tutorial _instance;
    bool tapped;

    public static Coroutine DoTutorialSeries(string seriesName, int stepCount)
    {
        if (_instance == null)
            _instance = FindObjectOfType<Tutorial>();
        if (_instance == null)
        {
            _instance = new GameObject("Tutorial").AddComponent<Tutorial>();
            _instance.page = _instance.gameObject.AddComponent<UISprite>();
            _instance.page.alpha = 0f;
        }
        return _instance.StartCoroutine(_instance.Run(seriesName, stepCount));
    }

    IEnumerator Run(string seriesName, int stepCount)
    {
        while (series != null)
            yield return null;
        series = seriesName;
        count = stepCount;
        page.alpha = 1f;
        for (step = 1; step <= stepCount; step++)
        {
            page.spriteName = seriesName + "_" + step;
            tapped = false;
            while (!tapped)
                yield return null;
        }
        page.alpha = 0f;
        series = null;
    }

    public void Next()
    {
        tapped = true;
    }
}
