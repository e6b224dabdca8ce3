// The Main scene: the village under the scene root (AddVillage) and the menus under "UI Root": GuiController
// with every panel it names (each named after its class, hidden at alpha 0), the header, back button, place
// label and home character, each panel's widgets, and the row prefabs the panels instantiate.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void RegisterMain()
		{
			// The row prefabs are built at registration, before Main is, so BuildMain can fetch
			// Widget_LeagueEntry and Widget_VirtualGoodEntry by name. With a null name, each row
			// sits on its prefab's root.
			LeagueEntry(Host.CreatePrefab("Widget_LeagueEntry"), null);
			HeroItem(Host.CreatePrefab("WidgetHeroItem"), null);
			Widget_VirtualGoodEntry good = Add<Widget_VirtualGoodEntry>(Host.CreatePrefab("Widget_VirtualGoodEntry"), null);
			Add<UIButton>(good, null);
			good.nameLabel = Add<UILabel>(good, "Name");
			good.descriptionLabel = Add<UILabel>(good, "Description");
			good.quantityLabel = Add<UILabel>(good, "Quantity");
			good.itemIcon = Add<UISprite>(good, "Icon");
			good.useButton = Add<UIButton>(good, "UseButton");
			Host.RegisterScene("Main", BuildMain);
		}

		static void BuildMain()
		{
			var sceneRoot = new GameObject("Main");
			sceneRoot.AddComponent<GameController>();
			AddVillage(sceneRoot.transform);

			// UI Root is a second top-level object. AddClan later finds GuiController on its
			// transform, so the controller must stay on this object.
			var ui = new GameObject("UI Root");
			GuiController gui = ui.AddComponent<GuiController>();
			// The header's UIPanel and HeaderPanel share the "HeaderPanel" child, and its labels
			// and icons are children of that object.
			gui.headerPanel = Add<UIPanel>(ui, "HeaderPanel");
			HeaderPanel header = Add<HeaderPanel>(gui.headerPanel, null);
			header.playerClanName = Add<UILabel>(header, "ClanName");
			header.clanIcon = Add<UISprite>(header, "ClanIcon");
			header.leagueIcon = Add<UISprite>(header, "LeagueIcon");
			gui.placeLabel = Add<UILabel>(ui, "PlaceLabel");
			// The back button's sprite and collider share its object. It reaches GuiController
			// through the private backButton field.
			UIButton back = Add<UIButton>(ui, "BackButton");
			Add<UISprite>(back, null);
			Add<BoxCollider>(back, null);
			Wire(gui, "backButton", back);
			Tutorial tutorial = Add<Tutorial>(ui, "Tutorial");
			// The tutorial page is a sprite on the Tutorial object itself, starting transparent.
			tutorial.page = Add<UISprite>(tutorial, null);
			tutorial.page.alpha = 0f;

			// Each panel lands on a child named after its class, so this one is "VillagePanel".
			gui.villagePanel = Panel<VillagePanel>(ui);
			gui.homePanel = Panel<HomePanel>(ui);
			gui.homePanel.menu = Add<UIWidget>(gui.homePanel, "Menu").gameObject;
			// HomeCharacter and an Animation share the home panel's "HomeCharacter" child with its
			// SpriteRenderer.
			Add<HomeCharacter>(Add<SpriteRenderer>(gui.homePanel, "HomeCharacter"), null).gameObject.AddComponent<Animation>();
			gui.shopPanel = Panel<ShopPanel>(ui);
			gui.shopCategoriesPanel = Panel<ShopCategoryPanel>(ui);
			gui.optionsPanel = Panel<OptionsPanel>(ui);
			gui.battlePanel = Panel<BattlePanel>(ui);
			// The nodes are numbered from 1: Node1 to Node3 get scenarioIndex 1 to 3.
			for (int i = 1; i <= 3; i++)
				Add<ScenarioNode>(gui.battlePanel, "Node" + i).scenarioIndex = i;
			gui.trainingPanel = Panel<TrainingPanel>(ui);
			gui.infoPanel = Panel<InfoPanel>(ui);
			// Type.Name leaves out the namespace, so this child is named "ResearchPanel".
			gui.researchPanel = Panel<OBREZA.ResearchPanel>(ui);
			gui.chatPanel = Panel<ChatPanel>(ui);
			gui.chatPanel.donateGrid = Add<UIGrid>(gui.chatPanel, "DonateGrid").transform;
			gui.mailPanel = Panel<MailPanel>(ui);
			gui.mailPanel.giftLogGrid = Add<UIGrid>(gui.mailPanel, "GiftLog");
			gui.profilePanel = Panel<PlayerProfilePanel>(ui);
			gui.heroPanel = Panel<HeroPanel>(ui);
			gui.synthPanel = Panel<HeroSynthPanel>(ui);
			HeroDetailsPanel details = gui.heroDetailsPanel = Panel<HeroDetailsPanel>(ui);
			details.heroImage = Add<UI2DSprite>(details, "Image");
			details.nameLabel = Add<UILabel>(details, "Name");
			details.rankLabel = Add<UILabel>(details, "Rank");
			details.categoryLabel = Add<UILabel>(details, "Category");
			gui.zukanPanel = Panel<ZukanPanel>(ui);
			gui.missionPanel = Panel<MissionPanel>(ui);
			gui.rankingPanel = Panel<RankingPanel>(ui);
			gui.gachaPanel = Panel<GachaPanel>(ui);
			// These are two medal exchange rows: "Potion" buys hero_restore_potion for 50, and
			// "Hero" buys Hero_R for 300.
			ExchangeEntry(gui.gachaPanel, "Potion", "hero_restore_potion", 50);
			ExchangeEntry(gui.gachaPanel, "Hero", "Hero_R", 300);
			gui.gachaResultPanel = Panel<GachaResultPanel>(ui);
			gui.villageAttackedMessagesPanel = Panel<VillageAttackedMessagesPanel>(ui);

			LeaguePanel league = gui.leaguePanel = Panel<LeaguePanel>(ui);
			league.playerLeagueEntry = LeagueEntry(league, "PlayerEntry");
			// The player's own entry is built but starts inactive.
			league.playerLeagueEntry.gameObject.SetActive(false);
			league.scrollView = Add<UIPanel>(league, "ScrollView");
			league.leagueGrid = Add<UIGrid>(league.scrollView, "Grid").transform;
			league.widget_LeagueEntry = Host.GetPrefab("Widget_LeagueEntry");
			// All six league entry fields point at the same prefab. For example, "gold" sets
			// goldLeagueEntry.
			foreach (string field in new[] { "bronze", "silver", "gold", "elite", "challenger", "expert" })
				Wire(league, field + "LeagueEntry", league.widget_LeagueEntry);

			LeaderPanel leader = gui.leaderPanel = Panel<LeaderPanel>(ui);
			leader.currentLeaderSprite = Add<UI2DSprite>(leader, "LeaderSprite");
			leader.selectionWindow = Add<UIWidget>(leader, "Window").gameObject;
			leader.currentHeroItem = HeroItem(leader.selectionWindow, "Current");
			leader.newHeroItem = HeroItem(leader.selectionWindow, "New");
			leader.itemGrid = Add<UIGrid>(leader.selectionWindow, "Grid");
			// A hero item is placed in the selection grid, on a child named WidgetHeroItem.
			HeroItem(leader.itemGrid, "WidgetHeroItem");

			ItemPanel items = gui.itemPanel = Panel<ItemPanel>(ui);
			// The item panel gets the prefab's Widget_VirtualGoodEntry component, not its
			// GameObject.
			items.widget_VirtualGoodEntry = Host.GetPrefab("Widget_VirtualGoodEntry").GetComponent<Widget_VirtualGoodEntry>();
			items.scrollView = Add<UIPanel>(items, "ScrollView");
			items.itemGrid = Add<UIGrid>(items.scrollView, "Grid");
			items.noItemText = Add<UILabel>(items, "NoItems");
			items.noItemText.text = "アイテムがありません";

			// AddClan must come after the panels above, because its rows go under mailPanel,
			// chatPanel.donateGrid, the header and other panels set here.
			AddClan(ui.transform);
		}

		/// <summary>A panel named after its class under the UI root, built active and hidden (alpha 0).</summary>
		static T Panel<T>(GameObject ui) where T : PanelController
		{
			// The panel and its UIPanel share one child. Alpha 0 hides the panel while its object
			// stays active.
			T panel = Add<T>(ui, typeof(T).Name);
			Add<UIPanel>(panel, null).alpha = 0f;
			return panel;
		}

		static Widget_LeagueEntry LeagueEntry(Object parent, string name)
		{
			// With a null name, the entry goes on parent itself, as on the prefab root; with
			// "PlayerEntry", it goes on a new child.
			Widget_LeagueEntry entry = Add<Widget_LeagueEntry>(parent, name);
			entry.background = Add<UISprite>(entry, "Background");
			entry.divisionNameLabel = Add<UILabel>(entry, "Division");
			Wire(entry, "trophiesMinLabel", Add<UILabel>(entry, "TrophiesMin"));
			Wire(entry, "trophiesMaxLabel", Add<UILabel>(entry, "TrophiesMax"));
			entry.goldBonusLabel = Add<UILabel>(entry, "GoldBonus");
			entry.elixirBonusLabel = Add<UILabel>(entry, "ElixirBonus");
			entry.darkElixirBonusLabel = Add<UILabel>(entry, "DarkElixirBonus");
			Wire(entry, "leagueIcon", Add<UISprite>(entry, "LeagueIcon"));
			return entry;
		}

		static WidgetHeroItem HeroItem(Object parent, string name)
		{
			WidgetHeroItem item = Add<WidgetHeroItem>(parent, name);
			Add<UIButton>(item, null);
			item.heroImage = Add<UI2DSprite>(item, "Image");
			item.levelLabel = Add<UILabel>(item, "Level");
			return item;
		}

		/// <summary>A medal exchange row: the item it buys and its cost in medals.</summary>
		static void ExchangeEntry(GachaPanel gacha, string name, string itemShortCode, int cost)
		{
			Widget_GachaExchangeEntry entry = Add<Widget_GachaExchangeEntry>(gacha, name);
			// The item code and the cost go into private fields. The cost label shows the same
			// number, for example "300" for the Hero row.
			Wire(entry, "itemShortCode", itemShortCode);
			Wire(entry, "cost", cost);
			Wire(entry, "itemNameLabel", Add<UILabel>(entry, "Name"));
			Wire(entry, "itemDescriptionLabel", Add<UILabel>(entry, "Description"));
			UILabel costLabel = Add<UILabel>(entry, "Cost");
			costLabel.text = cost.ToString();
			Wire(entry, "medalCostLabel", costLabel);
			Wire(entry, "itemIcon", Add<UISprite>(entry, "Icon"));
			UIButton button = Add<UIButton>(entry, "Button");
			// The button and its BoxCollider share the Button child, and the entry reaches it
			// through its private button field.
			Add<BoxCollider>(button, null);
			Wire(entry, "button", button);
		}
	}
}
