// The LoadingGui scene: the persistent LevelLoader (with GameClient and GameMessageHandler) and the panels
// under it, kept across loads; and the scenes it loads next (UseAgreement, and a placeholder Main).
using System.Reflection;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void LoadingGui()
		{
			Host.RegisterScene("LoadingGui", BuildLoadingGui);
			Host.RegisterScene("UseAgreement", () => new GameObject("UseAgreement"));
			// Placeholder until the Main scene is built: an empty scene, replaced by a later RegisterScene("Main").
			Host.RegisterScene("Main", () => new GameObject("Main"));
		}

		static void BuildLoadingGui()
		{
			var root = new GameObject("LevelLoader");
			LevelLoader loader = root.AddComponent<LevelLoader>();
			root.AddComponent<GameClient>();
			root.AddComponent<GameMessageHandler>();

			LoadingPanel loading = Add<LoadingPanel>(root, "LoadingPanel");
			Wire(loading, "loadingSlider", Add<UIProgressBar>(loading, "ProgressBar"));
			loading.loadingLabel = Add<UILabel>(loading, "Label");
			UIPanel logo = Add<UIPanel>(loading, "Logo"), character = Add<UIPanel>(loading, "Character");
			Wire(loading, "logoPanel", logo);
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
			loader.loadingPanel = loading;

			loader.loadTransitionPanel = Add<LoadTransitionPanel>(root, "LoadTransitionPanel");
			loader.loadTransitionPanel.mushroom = Add<UISprite>(loader.loadTransitionPanel, "Mushroom");
			loader.setPlayerInfoPanel = Add<SetPlayerInfoPanel>(root, "SetPlayerInfoPanel");
			Add<UIPanel>(loader.setPlayerInfoPanel, null).alpha = 0f;
			loader.touchBlocker = Add<UIPanel>(root, "TouchBlocker");
			Add<TouchBlockerPanel>(loader.touchBlocker, null);
			Add<BusyPanel>(root, "BusyPanel");

			AlertPanel alert = Add<AlertPanel>(root, "AlertPanel");
			Add<UIPanel>(alert, null).alpha = 0f;
			alert.titleLabel = Add<UILabel>(alert, "Title");
			alert.messageLabel = Add<UILabel>(alert, "Message");
			alert.cancelButton = Add<UIButton>(alert, "Cancel").gameObject;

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

		/// <summary>A component on a new child of parent named name, or on parent itself when name is null.</summary>
		static T Add<T>(Object parent, string name) where T : Component
		{
			GameObject at = parent is GameObject go ? go : ((Component)parent).gameObject;
			if (name != null)
			{
				var child = new GameObject(name);
				child.transform.SetParent(at.transform, false);
				at = child;
			}
			return at.AddComponent<T>();
		}

		/// <summary>An alpha tween from 'from' to 'to' on the panel, waiting to be played.</summary>
		static TweenAlpha Tween(UIPanel panel, float from, float to)
		{
			TweenAlpha tween = Add<TweenAlpha>(panel, null);
			tween.from = from;
			tween.to = to;
			tween.value = from;
			tween.enabled = false;
			return tween;
		}

		/// <summary>Sets a serialized private field, as the scene file would.</summary>
		static void Wire(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
