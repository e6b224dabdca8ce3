/*
 * Lets the player assign a hero to one of several leader roles and shows the current leader's
 * portrait. Each role button sets leaderType and opens the selection window, which lists every
 * hero in a grid. Picking a hero with SelectedHero previews it, and Ok applies it locally through
 * Game.instance and reports it to the server with a HERO_SET_LEADER event. Cancel and
 * PanelWillShow close the window and refresh the portrait for the current role.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Core;

public class LeaderPanel : AnimatedPanel
{
    /// <summary>
    /// Persists between openings, so the portrait shown on PanelWillShow belongs to the role chosen
    /// last.
    /// </summary>
    public LeaderType leaderType = LeaderType.Secretary;
    public WidgetHeroItem currentHeroItem;
    public WidgetHeroItem newHeroItem;

    public UI2DSprite currentLeaderSprite;
    public UIGrid itemGrid;
    public GameObject selectionWindow;

    protected override void PanelWillShow()
    {
        selectionWindow.SetActive(false);
        newHeroItem.gameObject.SetActive(false);
        UpdateLeaderSprite();
    }

    public void SelectedHero(WidgetHeroItem heroItem)
    {
        // A hero already leading any role is refused with an error sound, and the preview stays
        // unchanged.
        if (heroItem.hero.leaderType != LeaderType.None)
        {
            MasterAudio.PlaySoundAndForget("UI Error");
            return;
        }
        newHeroItem.gameObject.SetActive(true);
        newHeroItem.hero = heroItem.hero;
    }

    public void Cancel()
    {
        selectionWindow.SetActive(false);
        newHeroItem.gameObject.SetActive(false);
        UpdateLeaderSprite();
    }

    /// <summary>
    /// Relies on SelectedHero having placed a hero in newHeroItem; the local assignment happens
    /// before the server event, which carries the role as its enum name plus the hero's uniqueId.
    /// </summary>
    public void Ok()
    {
        selectionWindow.SetActive(false);
        newHeroItem.gameObject.SetActive(false);
        Game.instance.SetHeroToLeader(newHeroItem.hero.uniqueId, leaderType);
        currentLeaderSprite.sprite2D = newHeroItem.hero.definition.LoadMainSprite();
        newHeroItem.hero.definition.PlayVoice(14);
        UpdateLeaderSprite();

        // update GS with our leader info
        GSRequestData leaderEventData = new GSRequestData();
        leaderEventData.AddString("leaderType", leaderType.ToString());
        leaderEventData.AddNumber("hero_uniqueId", newHeroItem.hero.uniqueId);
        GameClient.SendEventRequest("HERO_SET_LEADER", "EVENT_DATA", leaderEventData, false);
    }

    public void Secretary()
    {
        leaderType = LeaderType.Secretary;
        ShowSelectionWindow();
    }

    public void Resource()
    {
        leaderType = LeaderType.Resource;
        ShowSelectionWindow();
    }

    public void Army()
    {
        leaderType = LeaderType.Army;
        ShowSelectionWindow();
    }

    public void Defense()
    {
        leaderType = LeaderType.Defense;
        ShowSelectionWindow();
    }

    public void Walls()
    {
        leaderType = LeaderType.Walls;
        ShowSelectionWindow();
    }

    void UpdateLeaderSprite()
    {
        // With no leader for the role, the portrait object is hidden instead of keeping an old
        // sprite.
        HeroInstance hero = Game.instance.GetHeroLeader(leaderType);
        if (hero == null)
        {
            Debug.Log("Current Leader is ");
            currentLeaderSprite.gameObject.SetActive(false);
            return;
        }

        currentLeaderSprite.gameObject.SetActive(true);
        currentLeaderSprite.sprite2D = hero.definition.LoadMainSprite();
    }

    void ShowSelectionWindow()
    {
        selectionWindow.gameObject.SetActive(true);

        HeroInstance hero = Game.instance.GetHeroLeader(leaderType);
        if (hero == null)
        {
            currentHeroItem.gameObject.SetActive(false);
        }
        else
        {
            currentHeroItem.gameObject.SetActive(true);
            currentHeroItem.hero = hero;
        }

        UpdateLeaderSprite();

        newHeroItem.gameObject.SetActive(false);

        List<HeroInstance> heroes = Game.instance.heroes;
        WidgetHeroItem[] items = itemGrid.GetComponentsInChildren<WidgetHeroItem>(true);

        for (int i = 0; i < heroes.Count; i++)
        {
            WidgetHeroItem item;

            // Existing widgets, including inactive ones, are reused in order; extra ones are
            // cloned from the first, so the grid must already hold at least one WidgetHeroItem.
            if (i < items.Length)
            {
                item = items[i];
                item.gameObject.SetActive(true);
            }
            else
            {
                item = Instantiate(items[0]) as WidgetHeroItem;
                item.transform.parent = itemGrid.transform;
                item.transform.localScale = Vector3.one;
                item.transform.localRotation = Quaternion.identity;
            }

            item.hero = heroes[i];
        }

        // Widgets left over from a longer hero list are hidden, e.g. 5 widgets and 3 heroes hide
        // indices 3 and 4.
        for (int i = heroes.Count; i < items.Length; i++)
        {
            items[i].gameObject.SetActive(false);
        }

        itemGrid.repositionNow = true;
    }
}
