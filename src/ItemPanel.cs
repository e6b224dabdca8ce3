/*
 * Shows the player's virtual goods and their quantities in a grid, reusing entry widgets across
 * refreshes. Opening the panel calls FetchData, which first fills the static catalog cache with a
 * ListVirtualGoodsRequest if needed and then sends the GET_PLAYER_VIRTUAL_GOOD event. The reply
 * arrives through GetVirtualGoodResponse, which is subscribed in Start and removed in OnDestroy,
 * and it rebuilds the grid from the event's virtualGoods object. The first visit also starts a
 * tutorial series, guarded by a game flag.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using SimpleJSON;

public class ItemPanel : AnimatedPanel
{
    const float offset = 100f;

    public Widget_VirtualGoodEntry widget_VirtualGoodEntry;
    public UIGrid itemGrid;
    public UIPanel scrollView;
    public UILabel noItemText;

    /// <summary>
    /// Static, so the catalog fetched by one instance is shared by every later ItemPanel; it stays
    /// null until a list response has arrived.
    /// </summary>
    public static GSEnumerable<ListVirtualGoodsResponse._VirtualGood> _virtualGoodsCache;

    public override string placeName
    {
        get
        {
            return Language.Get("Item", "PageName");
        }
    }

    void Start()
    {
        GameClient.SubscribeEvent(GetVirtualGoodResponse, "GET_PLAYER_VIRTUAL_GOOD");

        if (_virtualGoodsCache == null)
        {
            ListVirtualGoodsRequest virtualGoodsListRequest = new ListVirtualGoodsRequest();
            virtualGoodsListRequest.Send((response) =>
            {
                _virtualGoodsCache = response.VirtualGoods;
            });
        }
    }

    void OnDestroy()
    {
        GameClient.UnsubscribeEvent(GetVirtualGoodResponse, "GET_PLAYER_VIRTUAL_GOOD");
    }

    void GetVirtualGoodResponse(GSData data)
    {
        // check that we have a cached list of virtual items to read from
        if (_virtualGoodsCache == null)
        {
            Debug.Log("Can't show items unless we have a cache of virtual items");
            return;
        }

        JSONNode json = JSON.Parse(data.JSON);

        // quantity can be looked up straight from the event data
        JSONClass virtualGoods = json["virtualGoods"].AsObject;
        // Keys are copied into an array so each index can pair with a grid widget; a missing
        // virtualGoods object leaves the array empty, which shows the no-items label and hides all
        // entries.
        string[] keys = new string[0];
        int keyIndex = 0;
        if (virtualGoods != null)
        {
            keys = new string[virtualGoods.dict.Keys.Count];
            foreach (string key in virtualGoods.dict.Keys)
            {
                keys[keyIndex] = key;
                keyIndex++;
            }
        }
        else
        {
			
            Debug.Log("Virtual goods not set in GetVirtualGoods response. Defaulting to zero.");
        }
		
        // Passing true includes inactive children, so widgets hidden by an earlier refresh are
        // reused before any new one is cloned.
        Widget_VirtualGoodEntry[] items = itemGrid.GetComponentsInChildren<Widget_VirtualGoodEntry>(true);

        if (keys.Length > 0)
        {
            noItemText.transform.localScale = Vector3.zero;
        }
        else
        {
            noItemText.transform.localScale = Vector3.one;
        }

        for (int i = 0; i < keys.Length; i++)
        {
            Widget_VirtualGoodEntry entry = null;
            if (i < items.Length)
            {
                entry = items[i];
            }
            else
            {
                entry = Instantiate(widget_VirtualGoodEntry) as Widget_VirtualGoodEntry;
            }

            entry.gameObject.SetActive(true);
            // Parenting to the grid is what lets a fresh clone be found by GetComponentsInChildren
            // on the next refresh.
            entry.gameObject.transform.parent = itemGrid.transform;
            entry.gameObject.transform.localPosition = Vector3.zero;
            entry.gameObject.transform.localScale = Vector3.one;

            entry.itemShortCode = keys[i];
            entry.quantity = virtualGoods[keys[i]].AsInt;
            entry.SetInfo();
            // Disables the entry's UIButton, so the entry does not respond to taps in this panel.
            entry.GetComponent<UIButton>().enabled = false;
        }

        // Widgets left over from a larger earlier list are deactivated rather than destroyed, e.g.
        // 4 widgets and 2 keys hide indices 2 and 3.
        for (int i = keys.Length; i < items.Length; i++)
        {
            items[i].gameObject.SetActive(false);
        }

        itemGrid.repositionNow = true;
    }

    public void FetchData()
    {
        if (_virtualGoodsCache == null)
        {
            ListVirtualGoodsRequest virtualGoodsListRequest = new ListVirtualGoodsRequest();
            virtualGoodsListRequest.Send((response) =>
            {
                _virtualGoodsCache = response.VirtualGoods;
                // Calling itself again after the cache is set makes the second pass skip this
                // branch and send the event.
                FetchData();
            });

            return;
        }

        GameClient.SendEventRequest("GET_PLAYER_VIRTUAL_GOOD");
    }

    protected override void PanelWillShow()
    {
        FetchData();
    }

    protected override void PanelDidShow()
    {
        if (Game.instance.GetFlag("itemTutorial") == null)
        {
            Tutorial.DoTutorialSeries("item", 1);
            Game.instance.SetFlag("itemTutorial");
        }
    }
}
