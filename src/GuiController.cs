using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps the stack of open menu panels. homePanel is the bottom entry once Start has run, and the
/// top entry is the panel shown.
/// </summary>
public class GuiController : MonoBehaviour
{
    /**
     * 
     * Global Game UI logics controller
     * 
     * */
    private static GuiController _instance; // Local retained instance of singleton

    public VillagePanel villagePanel;

    public HomePanel homePanel;
    public ShopPanel shopPanel;
    public ShopCategoryPanel shopCategoriesPanel;
    public OptionsPanel optionsPanel;
    public BattlePanel battlePanel;
    public TrainingPanel trainingPanel;

    public InfoPanel infoPanel;
    public OBREZA.ResearchPanel researchPanel;
    public ChatPanel chatPanel;
    public ClanPanel clanPanel;
    public MailPanel mailPanel;
    public LeaguePanel leaguePanel;
    public PlayerProfilePanel profilePanel;
    public HeroPanel heroPanel;
    public HeroSynthPanel synthPanel;
    public HeroDetailsPanel heroDetailsPanel;
    public LeaderPanel leaderPanel;
    public ItemPanel itemPanel;
    public ZukanPanel zukanPanel;
    public MissionPanel missionPanel;
    public RankingPanel rankingPanel;
    public GachaPanel gachaPanel;
    public GachaResultPanel gachaResultPanel;
	public VillageAttackedMessagesPanel villageAttackedMessagesPanel;

    public UILabel placeLabel;
    public UIPanel headerPanel;
    [SerializeField]
    UIButton backButton;

    public Stack<PanelController> panelStack = new Stack<PanelController>();

    /// <summary>
    /// Instance property
    /// </summary>
    /// <value>The instance.</value>
    public static GuiController instance {
        get {
            // Falls back to a scene search when the instance is read before Awake has run.
            if (_instance == null) {
                _instance = FindObjectOfType<GuiController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Current panel
    /// </summary>
    /// <value>The current panel.</value>
    public PanelController currentPanel {
        get {
            if (panelStack.Count == 0) {
                // Before Start pushes homePanel, an empty stack reports homePanel as current, so
                // the calls below never see an empty stack.
                return homePanel;
            }
            return panelStack.Peek();
        }
    }

    /// <summary>
    /// Awake event lister
    /// </summary>
    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Start event listener
    /// </summary>
    IEnumerator Start()
    {
        // Wait for level loader to stop showing
        while (LevelLoader.instance != null && LevelLoader.instance.isShowing()) {
            yield return null;
        }

        // Setup root panels that are always there
        panelStack.Push(homePanel);

        // Show
        homePanel.FirstShow();

        if (placeLabel != null) {
            placeLabel.text = currentPanel.placeName;
        }

    }

    void Update()
    {
        // Back is only offered when something sits above the root panel. The home and village
        // screens never allow it.
        if (currentPanel != homePanel && currentPanel != villagePanel && panelStack.Count >= 2) {
            backButton.normalSprite = "bottan_back";
            backButton.GetComponent<BoxCollider>().enabled = true;
        } else {
            backButton.normalSprite = "bottan_back_disable";
            backButton.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// Should the current panel be blurred out?
    /// </summary>
    /// <returns><c>true</c>, if blur was shoulded, <c>false</c> otherwise.</returns>
    public bool ShouldBlur()
    {
        // Blur applies when the village is fully faded out or the home panel is fully visible. The
        // float values are compared exactly.
        if (villagePanel.alpha == 0 || homePanel.alpha == 1) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pushes a panel
    /// </summary>
    public void PushPanel(PanelController panel)
    {
        // Pushing the panel already on top would hide it and stack it twice.
        if (panel == currentPanel) {
            Debug.LogError("Can't push current panel");
            return;
        }
        // Make sure that panel is actually active (a disabled panel won't update anything)
        if (!panel.gameObject.activeSelf) {
            panel.gameObject.SetActive(true);
        }

        // The old top is hidden before the new panel is shown. PushPanelOnTop skips this step so
        // the panel underneath stays visible as an overlay.
        currentPanel.Hide();
        panel.PanelWillPush();
        panelStack.Push(panel);
        panel.Show();

        if (placeLabel != null) {
            placeLabel.text = panel.placeName;
        }
    }

    public void PushPanelOnTop(PanelController panel)
    {
        if (panel == currentPanel){
            return;
        }
        // Make sure that panel is actually active (a disabled panel won't update anything)
        if (!panel.gameObject.activeSelf) {
            panel.gameObject.SetActive(true);
        }

        panel.PanelWillPush();
        panelStack.Push(panel);
        panel.Show();

        if (placeLabel != null) {
            placeLabel.text = panel.placeName;
        }
    }

    public void PushPanelAfterGoHome(PanelController panel)
    {
        if (panel == currentPanel) {
            return;
        }

        // Unwinds to homePanel but never pops the last entry, so the stack can't become empty.
        while (panelStack.Count > 1 && currentPanel != homePanel) {
            currentPanel.Hide();
            panelStack.Pop();
        }

        // homePanel stays in the stack but is hidden under the new panel. PanelWillPush is not
        // called on this path.
        currentPanel.Hide();

        panelStack.Push(panel);
        panel.Show();

        if (placeLabel != null) {
            placeLabel.text = panel.placeName;
        }
    }

    /// <summary>
    /// Pushs panel above home panel
    /// </summary>
    public void PushHomePanel(PanelController panel)
    {
        if (currentPanel != panel) {
            // Replaces one sub-panel above home with another. Only the top entry is popped, so
            // deeper panels stay in the stack.
            if (currentPanel != homePanel) {
                HidePanel(panelStack.Peek());
                panelStack.Pop();
            }
            homePanel.SubPanelWillShow();
            ShowPanel(panel);
            panelStack.Push(panel);

            if (placeLabel != null) {
                placeLabel.text = panel.placeName;
            }
        }
    }

    /// <summary>
    /// Pop the latestpanel
    /// </summary>
    public void PopPanel()
    {
        // The root entry must remain. Popping it would leave the Peek below with nothing to return
        // and throw.
        if (panelStack.Count == 1) {
            Debug.LogError("Can't pop last panel!");
            return;
        }
        // Are we popping the villagePanel?
        if (panelStack.Count == 2) {
            // With two entries, this pop returns to homePanel, so home is told its sub-panel is
            // closing.
            homePanel.SubPanelWillHide();
        }

        // Grab last panel in the stack
        PanelController poppedPanel = panelStack.Pop();
        if (poppedPanel != null) {
            poppedPanel.PanelDidPop();
            HidePanel(poppedPanel);
        }

        // Grab the newly exposed panel (on top)
        PanelController topPanel = panelStack.Peek();
        if (topPanel != null) {
            // Restore current panel if its hidden
            if (!topPanel.gameObject.activeSelf || topPanel.alpha != 1.0f) {
                ShowPanel(topPanel);
            }
        }
        if (placeLabel != null) {
            placeLabel.text = currentPanel.placeName;
        }
    }

    /// <summary>
    /// Go back to home panel
    /// </summary>
    public void GoHome()
    {
        homePanel.SubPanelWillHide();
        while (panelStack.Count > 1 && currentPanel != homePanel) {
            currentPanel.Hide();
            panelStack.Pop();
        }
        // Re-shows homePanel, which PushPanelAfterGoHome or GoVillage may have hidden.
        currentPanel.Show();

        if (placeLabel != null) {
            placeLabel.text = currentPanel.placeName;
        }
    }

    public void GoVillage()
    {
        while (panelStack.Count > 1 && currentPanel != homePanel) {
            currentPanel.Hide();
            panelStack.Pop();
        }
        if (homePanel.alpha == 1) {
            homePanel.Hide();
        }
        // villagePanel becomes the second entry, above homePanel.
        panelStack.Push(villagePanel);
        currentPanel.Show();

        if (placeLabel != null) {
            placeLabel.text = currentPanel.placeName;
        }
    }

    /// <summary>
    /// Show the specified panel.
    /// </summary>
    /// <param name="panel">Panel.</param>
    void ShowPanel(PanelController panel)
    {
        // Show the panel
        panel.gameObject.SetActive(true);

        // Let it know its been shown
        panel.Show();
    }

    /// <summary>
    /// Hides the specified panel
    /// </summary>
    /// <param name="panel">Panel.</param>
    void HidePanel(PanelController panel)
    {
        panel.Hide();
    }

    /// <summary>
    /// Shows info panel for the specified object
    /// </summary>
    /// <param name="mapObject">Map object.</param>
    public void ShowInfo(MapObject mapObject)
    {
        infoPanel.mode = InfoPanel.Mode.Info;
        PushPanel(infoPanel);
    }

    /// <summary>
    /// Shows info panel for the specified unit
    /// </summary>
    /// <param name="definition">Definition.</param>
    public void ShowInfo(UnitDefinition definition)
    {
        infoPanel.mode = InfoPanel.Mode.Info;
        PushPanel(infoPanel);
    }

    /// <summary>
    /// Hides the shop panel.
    /// </summary>
    public void HideShopPanel()
    {
        if (shopPanel)
            HidePanel(shopPanel);
    }

    /// <summary>
    /// Shows the village UI. This method clears panel stack
    /// </summary>
    public void ShowVillageUI()
    {
        villagePanel.Show();

        // Rebuilds the stack as home and village, dropping every other panel without calling Hide
        // on it.
        panelStack.Clear();
        panelStack.Push(homePanel);
        panelStack.Push(villagePanel);
        if (placeLabel != null) {
            placeLabel.text = currentPanel.placeName;
        }
    }

    /// <summary>
    /// Finds a match.
    /// </summary>
	public void FindMatch()
    {
        if (LevelLoader.instance == null) {
            Application.LoadLevel("OnlinePlayerAttack");
        } else {
            LevelLoader.LoadLevel("OnlinePlayerAttack", true);
        }
    }

    /// <summary>
    /// Resets saved data and reloads level.
    /// </summary>
    public void Reset()
    {
        // Wipes every saved preference before reloading the scene.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Application.LoadLevel(Application.loadedLevel);
    }
	
    /// <summary>
    /// Gives resources
    /// </summary>
    public void Cheat()
    {
        Game.instance.gold = Game.instance.maxGold;
        Game.instance.elixir = Game.instance.maxElixir;
    }

    /// <summary>
    /// Node selected
    /// </summary>
    /// <param name="scenarioNode">Scenario node.</param>
    public void NodeSelected(ScenarioNode scenarioNode)
    {
        GameConfig.singleplayerMap = scenarioNode.scenarioIndex;
    }

    /// <summary>
    /// Attack
    /// </summary>
    public void Attack()
    {
        // Detach current object
        GridCursor.instance.ForceDetach();

        // Save
        Game.instance.SaveMap();

        Debug.Log("******** SP ATTACK *********");
    }
}
