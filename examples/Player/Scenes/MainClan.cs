// The Main scene's clan panel with its row prefabs, and a placed row of every list the menu panels
// show (mail, chat, donation, missions, profile, ranking, zukan), each under the panel that holds it.
// Objects made for a field are named after it.
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// The clan panel goes into GuiController before AddRows runs. GuiController must already
		/// be on uiRoot, as BuildMain puts it there.
		/// </summary>
		static partial void AddClan(Transform uiRoot)
		{
			GuiController gui = uiRoot.GetComponent<GuiController>();
			AddClanPanel(gui.clanPanel = Add<ClanPanel>(uiRoot, "ClanPanel"));
			AddRows(gui);
		}

		static void AddClanPanel(ClanPanel c)
		{
			Add<UIPanel>(c, null).alpha = 0f;
			// Each Fill call makes children only for the fields it names, under the object it is
			// given, so the order matters. noClanPanel must exist before the next call puts its
			// toggles and widgets under it, and so on down the tree.
			Fill(c, c, "noClanPanel", "currentClanPanel", "joinClanInfoPanel", "mailClanPanel", "disableTouch");
			Fill(c, c.noClanPanel, "joinToggle", "searchToggle", "createToggle", "joinClanWidget", "searchClanWidget", "createClanWidget", "chooseClanIconPanel");
			Fill(c, c.joinClanWidget, "joinTabScrollView");
			Fill(c, c.joinTabScrollView, "joinClanGrid");
			Fill(c, c.searchClanWidget, "p12InputKeywords", "p12SearchScrollView");
			Fill(c, c.p12SearchScrollView, "p12SearchClanGrid");
			Fill(c, c.createClanWidget, "createClanName", "createClanDescription", "selectClanType", "selectMinTrophy", "selectAtmosphere", "selectWarFrequency", "createClanIcon");
			Fill(c, c.currentClanPanel, "myClanToggle", "currentClanSearchToggle", "viewMyClanWidget", "widget_EditClan", "currentSearchClanWidget");
			Fill(c, c.viewMyClanWidget, "showClanName", "showClanDescription", "showClanIcon", "clanInformation", "showClanScrollView", "btn_Mail", "btn_Edit", "leaveClan", "dropClan");
			Fill(c, c.showClanScrollView, "grid");
			Fill(c, c.widget_EditClan, "editClanName", "editClanDescription", "editClanIcon", "editClanType", "editMinTrophy", "editAtmosphere", "editWarFrequency");
			Fill(c, c.currentSearchClanWidget, "inputKeywords", "searchScrollView");
			Fill(c, c.searchScrollView, "searchClanGrid");
			Fill(c, c.mailClanPanel, "mailSendAllContent");
			// The join info widget sits on the join info panel's own object, and its fields go
			// under that panel. The member row below reads its clanName and clanDescription.
			c.joinClanInfoWidget = Add<WidgetClanJoinInfo>(c.joinClanInfoPanel, null);
			Fill(c.joinClanInfoWidget, c.joinClanInfoPanel, "clanName", "clanDescription", "clanIcon", "clanInformation", "btn_Join", "grid");
			Add<UIPanel>(c.searchScrollView, null);
			Add<UIPanel>(c.p12SearchScrollView, null);
			Add<BoxCollider>(c.editClanName, null);
			// The four sub-panels start hidden at alpha 0, while disableTouch and the edit widget
			// start inactive.
			foreach (UIPanel sub in new[] { c.noClanPanel, c.currentClanPanel, c.joinClanInfoPanel, c.mailClanPanel })
				sub.alpha = 0f;
			c.disableTouch.SetActive(false);
			c.widget_EditClan.SetActive(false);

			// The no-clan tabs form group 1 and the current-clan tabs form group 2, so each set
			// switches only among itself. Each lambda keeps its own tab, because a foreach
			// variable is new on each pass.
			foreach (UIToggle tab in new[] { c.joinToggle, c.searchToggle, c.createToggle })
				Tab(tab, 1, () => c.NoClanTabChange(tab));
			foreach (UIToggle tab in new[] { c.myClanToggle, c.currentClanSearchToggle })
				Tab(tab, 2, () => c.CurrentClanTabChange(tab));
			c.joinToggle.value = c.myClanToggle.value = true;
			// The create and edit lists share each option set and start at its first item, so the
			// minimum trophies start at "0".
			Popups(new[] { "Anyone Can Join", "Invite Only", "Closed" }, c.selectClanType, c.editClanType);
			Popups(new[] { "0", "400", "800", "1200", "1600", "2000" }, c.selectMinTrophy, c.editMinTrophy);
			Popups(new[] { "Casual", "Competitive" }, c.selectAtmosphere, c.editAtmosphere);
			Popups(new[] { "Always", "Once a week", "Rarely", "Never" }, c.selectWarFrequency, c.editWarFrequency);
			// Icons run from Icon1 to Icon3, with sprites mark_clan_001 to mark_clan_003. The
			// create icon starts at the first one, and the chooser starts inactive.
			for (int i = 1; i <= 3; i++)
			{
				ClanIconButton icon = Add<ClanIconButton>(c.chooseClanIconPanel, "Icon" + i);
				(icon.icon = Add<UISprite>(icon, null)).spriteName = "mark_clan_00" + i;
			}
			c.createClanIcon.spriteName = "mark_clan_001";
			c.chooseClanIconPanel.gameObject.SetActive(false);

			// The rows ClanPanel instantiates: prefabs made with this scene, as they point at its clan panel.
			GameObject item = Host.CreatePrefab("WidgetClanListItem");
			// With no names, Fill gives the list item every unset public or serialized field that
			// is a GameObject or an NGUI component, each on its own child of the prefab.
			Add<UIButton>(item, null);
			Fill(c.clanListItemPrefab = Add<WidgetClanListItem>(item, null), item);

			GameObject member = c.clanMemberWidget = Host.CreatePrefab("Widget_ClanMember");
			Add<UIButton>(member, null);
			Widget_ClanMember m = Add<Widget_ClanMember>(member, null);
			// These links need the join info widget that was filled above. Set before it, clanName
			// and clanDescription would still be null.
			m.clanPanel = c;
			m.joinTabScrollView = c.joinTabScrollView;
			m.joinTabViewClan = c.joinClanInfoPanel.gameObject;
			m.chosenClanName = c.joinClanInfoWidget.clanName;
			m.chosenClanDescription = c.joinClanInfoWidget.clanDescription;
			// popup is made under the member first, so that its buttons and backgrounds can go
			// under it; it starts inactive.
			Fill(m, member, "icon", "nameLabel", "trophiesLabel", "roleLabel", "menu", "popup");
			Fill(m, m.popup, "btn_Kick", "popUpLeaderOption", "popUpSubLeaderOption", "popUpMemberOption", "largeBG", "smallBG");
			m.popup.SetActive(false);
			// The menu toggle opens the popup (PopUpChange first picks its options) and closes it.
			Tab(m.menu.AddComponent<UIToggle>(), 0, () =>
			{
				// The row is found from UIToggle.current, the toggle now firing, rather than from
				// m. PopUpChange runs before the popup follows the toggle's value. Group 0 puts
				// the toggle in no exclusive group.
				Widget_ClanMember row = UIToggle.current.GetComponentInParent<Widget_ClanMember>();
				row.PopUpChange();
				row.popup.SetActive(UIToggle.current.value);
			});
		}

		static void AddRows(GuiController gui)
		{
			Widget_MailEntry log = Add<Widget_MailEntry>(gui.mailPanel, "MailEntry");
			// The named fields come first: the troop and hero grids and the two entry templates.
			// The templates are then found as children, given their own widgets and deactivated.
			Fill(log, log, "troopGrid", "heroGrid", "troopRootEntry", "heroRootEntry");
			foreach (MonoBehaviour template in new MonoBehaviour[] { log.GetComponentInChildren<TroopInBattleLog>(), log.GetComponentInChildren<HeroInBattleLog>() })
			{
				Fill(template, template);
				template.gameObject.SetActive(false);
			}
			// Menu's popUp must exist before replay and revenge are put under it. The last Fill
			// then places the log's other unset widgets under the row itself.
			Fill(log, Menu(log, log.PopUpWillShow), "replay", "revenge");
			Fill(log, log);
			Row<Widget_GiftMailEntry>(gui.mailPanel.giftLogGrid, "GiftMailEntry");
			Row<Widget_InboxEntry>(gui.mailPanel, "InboxEntry");
			Row<Widget_AttackedMessageEntry>(gui.villageAttackedMessagesPanel, "AttackedMessageEntry");

			Widget_ChatMessage line = Add<Widget_ChatMessage>(gui.chatPanel, "ChatMessage");
			Fill(line, line, "donateWidget");
			Fill(line, line.donateWidget, "btn_Donate");
			Menu(line, line.PopUpWillShow);
			Fill(line, line);
			for (int i = 1; i <= 2; i++)
			{
				// DonateHeroEntry1 and DonateHeroEntry2 go under the chat panel's donate grid. Row
				// has already made their locked and select objects, which are deactivated here,
				// and each row gets star1 to star3.
				Widget_DonateHeroEntry hero = Row<Widget_DonateHeroEntry>(gui.chatPanel.donateGrid, "DonateHeroEntry" + i);
				hero.locked.SetActive(false);
				hero.select.SetActive(false);
				hero.stars = Many(hero, "star", 3);
			}

			Widget_MissionEntry mission = Row<Widget_MissionEntry>(gui.missionPanel, "MissionEntry");
			mission.activeLevel = Many(mission, "level", 3);
			Row<Widget_PlayerProfile>(gui.profilePanel, "PlayerProfile");
			Widget_RankEntry rank = Add<Widget_RankEntry>(gui.rankingPanel, "RankEntry");
			Menu(rank, rank.PopUpWillShow);
			Fill(rank, rank);
			Widget_ZukanEntry zukan = Row<Widget_ZukanEntry>(gui.zukanPanel, "ZukanEntry");
			zukan.locked.SetActive(false);
			zukan.stars = Many(zukan, "star", 7);

			Row<Widget_Shield>(gui.headerPanel, "Shield");
			Widget_BattleResult result = Row<Widget_BattleResult>(gui.battlePanel, "BattleResult");
			// Each of the result's three star objects gets a UISprite, and the array of sprites is
			// what the field holds.
			result.stars = System.Array.ConvertAll(Many(result, "star", 3), star => star.AddComponent<UISprite>());
			Row<CostView>(gui.shopPanel, "CostView").applyRed = true;
			Row<OBREZA.InfoDisplay>(Add<ContextWidget>(gui.infoPanel, "ContextWidget"), "InfoDisplay");
		}

		/// <summary>A row on a new child, each widget field it shows on a child of its own.</summary>
		static T Row<T>(Object parent, string name) where T : MonoBehaviour
		{
			T row = Add<T>(parent, name);
			Fill(row, row);
			return row;
		}

		/// <summary>
		/// Gives the named fields of target (with none named: its unset serialized NGUI widget and object fields) a
		/// new child of 'under' named after the field: a plain object, a vertical grid for a Transform, else the component.
		/// </summary>
		static void Fill(object target, object under, params string[] names)
		{
			foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				System.Type type = field.FieldType;
				// A field is skipped when it is already set. With names given, it is also skipped
				// when it is not named. With none given, it is skipped when it is neither public
				// nor SerializeField, or when it is neither a GameObject nor a Component from
				// UIWidget's assembly.
				if (field.GetValue(target) != null || (names.Length > 0 ? System.Array.IndexOf(names, field.Name) < 0
					: !field.IsPublic && !field.IsDefined(typeof(SerializeField)) || type != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(UIWidget).Assembly)))
					continue;
				GameObject at = under as GameObject ?? ((Component)under).gameObject;
				var child = new GameObject(field.Name);
				child.transform.SetParent(at.transform, false);
				// A GameObject field gets the bare child, and a Transform field gets a vertical
				// UIGrid with a cell height of 85. Any other field gets a component of the field's
				// type on the child.
				if (type == typeof(GameObject))
					field.SetValue(target, child);
				else if (type == typeof(Transform))
				{
					UIGrid grid = child.AddComponent<UIGrid>();
					grid.arrangement = UIGrid.Arrangement.Vertical;
					grid.cellHeight = 85f;
					field.SetValue(target, child.transform);
				}
				else
					field.SetValue(target, child.AddComponent(type));
			}
		}

		/// <summary>A row's menu toggle that runs onOpen and shows its popUp (hidden at first) while on.</summary>
		static GameObject Menu(MonoBehaviour row, System.Action onOpen)
		{
			var popUp = new GameObject("popUp");
			popUp.transform.SetParent(row.transform, false);
			popUp.SetActive(false);
			Wire(row, "popUp", popUp);
			UIToggle menu = Add<UIToggle>(row, "menu");
			Wire(row, "menu", menu.transform);
			// Turning the toggle on runs onOpen before the popUp shows; turning it off only hides
			// the popUp.
			menu.onChange.Add(() => { if (menu.value) onOpen(); popUp.SetActive(menu.value); });
			return popUp;
		}

		static void Tab(UIToggle tab, int group, System.Action change)
		{
			tab.group = group;
			tab.onChange.Add(change);
		}

		static void Popups(string[] items, params UIPopupList[] lists)
		{
			foreach (UIPopupList list in lists)
			{
				list.items.AddRange(items);
				// Each list starts at the first item, so items must not be empty.
				list.value = items[0];
			}
		}

		static GameObject[] Many(Component row, string name, int count)
		{
			var all = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				// Names count from 1: name "star" with count 3 gives star1, star2 and star3, all
				// children of the row.
				all[i] = new GameObject(name + (i + 1));
				all[i].transform.SetParent(row.transform, false);
			}
			return all;
		}
	}
}
