// The LoadingGui scene: the persistent LevelLoader (with GameClient and GameMessageHandler) and the panels
// under it, kept across loads; and the scenes it loads next (UseAgreement).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void RegisterLoading()
		{
			Host.RegisterScene("LoadingGui", BuildLoadingGui);
			// UseAgreement is only an empty object of that name.
			Host.RegisterScene("UseAgreement", () => new GameObject("UseAgreement"));
		}

		static void BuildLoadingGui()
		{
			// LevelLoader, GameClient and GameMessageHandler share the root object, and every
			// panel below is a child of it.
			var root = new GameObject("LevelLoader");
			LevelLoader loader = root.AddComponent<LevelLoader>();
			root.AddComponent<GameClient>();
			root.AddComponent<GameMessageHandler>();

			LoadingPanel loading = Add<LoadingPanel>(root, "LoadingPanel");
			// Wire sets the private fields; public ones are assigned directly.
			Wire(loading, "loadingSlider", Add<UIProgressBar>(loading, "ProgressBar"));
			loading.loadingLabel = Add<UILabel>(loading, "Label");
			UIPanel logo = Add<UIPanel>(loading, "Logo"), character = Add<UIPanel>(loading, "Character");
			Wire(loading, "logoPanel", logo);
			// The logo fades out from 1 to 0 and the character panel fades in from 0 to 1. Both
			// tweens stay disabled until they are played.
			Wire(loading, "logoPanelTween", Tween(logo, 1f, 0f));
			Wire(loading, "characterPanel", character);
			Wire(loading, "characterPanelTween", Tween(character, 0f, 1f));
			Wire(loading, "characterImage", Add<UI2DSprite>(character, "Picture"));
			Wire(loading, "characterName", Add<UILabel>(character, "Name"));
			Wire(loading, "characterText", Add<UILabel>(character, "Text"));
			Wire(loading, "characterCategroy", Add<UILabel>(character, "Category"));
			loading.meleeIcon = Add<UISprite>(character, "MeleeIcon");
			loading.rangeIcon = Add<UISprite>(character, "RangeIcon");
			loading.tankIcon = Add<UISprite>(character, "TankIcon");
			loading.magicIcon = Add<UISprite>(character, "MagicIcon");
			loading.magicFlyingIcon = Add<UISprite>(character, "MagicFlyingIcon");
			loading.healerIcon = Add<UISprite>(character, "HealerIcon");
			Wire(loading, "randomTipLabel", Add<UILabel>(loading, "Tip"));
			// The loader gets the loading panel only after its widgets are wired.
			loader.loadingPanel = loading;

			loader.loadTransitionPanel = Add<LoadTransitionPanel>(root, "LoadTransitionPanel");
			loader.loadTransitionPanel.mushroom = Add<UISprite>(loader.loadTransitionPanel, "Mushroom");
			loader.setPlayerInfoPanel = Add<SetPlayerInfoPanel>(root, "SetPlayerInfoPanel");
			// The player info panel starts hidden at alpha 0.
			Add<UIPanel>(loader.setPlayerInfoPanel, null).alpha = 0f;
			loader.touchBlocker = Add<UIPanel>(root, "TouchBlocker");
			// TouchBlockerPanel shares the object of the UIPanel held in touchBlocker.
			Add<TouchBlockerPanel>(loader.touchBlocker, null);
			Add<BusyPanel>(root, "BusyPanel");

			AlertPanel alert = Add<AlertPanel>(root, "AlertPanel");
			Add<UIPanel>(alert, null).alpha = 0f;
			alert.titleLabel = Add<UILabel>(alert, "Title");
			alert.messageLabel = Add<UILabel>(alert, "Message");
			// cancelButton holds the Cancel child's GameObject, not its UIButton.
			alert.cancelButton = Add<UIButton>(alert, "Cancel").gameObject;

			// The login and register inputs are children of their tween's panel object, because
			// Add places them under a component's object.
			loader.loginTween = Tween(Add<UIPanel>(root, "Login"), 0f, 1f);
			loader.username = Add<UIInput>(loader.loginTween, "Username");
			loader.password = Add<UIInput>(loader.loginTween, "Password");
			loader.registerTween = Tween(Add<UIPanel>(root, "Register"), 0f, 1f);
			loader.registerUsername = Add<UIInput>(loader.registerTween, "Username");
			loader.registerDisplayname = Add<UIInput>(loader.registerTween, "DisplayName");
			loader.registerPassword = Add<UIInput>(loader.registerTween, "Password");
			loader.registerRetypePassword = Add<UIInput>(loader.registerTween, "RetypePassword");
			loader.registerResult = Add<UILabel>(loader.registerTween, "Result");
		}
	}
}
