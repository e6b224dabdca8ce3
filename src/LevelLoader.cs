/*
 * Persistent singleton that runs the startup flow from server connection to the first game scene
 * and also loads scenes for the rest of the game. Once GameClient reports authentication, it
 * downloads a fixed list of hero asset bundles into Game.instance.assetBundles. It then sends a
 * LoginCheck event whose answer picks the maintenance alert, the update alert, the tutorial or the
 * Main scene. Scene changes go through LoadSceneAsync, which shows the loading or transition panel
 * and reports progress, while the loading flag stops overlapping LoadScene calls. It also stores
 * pushed combat messages, applies pushed troop and hero data, and warns when the service stays
 * unavailable for 30 seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using GameSparks;
using GameSparks.Api.Responses;
using GameSparks.Core;
using SimpleJSON;
using GameSparks.Api.Requests;

public class LevelLoader : MonoBehaviour
{
    public LoadingPanel loadingPanel;
    public LoadTransitionPanel loadTransitionPanel;
    public SetPlayerInfoPanel setPlayerInfoPanel;
    public UIPanel touchBlocker;
	public TweenAlpha loginTween, registerTween;
	public UIInput username, password;
	public UIInput registerUsername, registerDisplayname, registerPassword, registerRetypePassword;
	public UILabel registerResult;
	public bool debugGui;

    public bool manualLogin = false;
    /// <summary>
    /// Start forces this false outside the editor and true in editor mode; when true no connection
    /// handlers are hooked and Update skips the availability check.
    /// </summary>
    public bool offline;
    /// <summary>
    /// Set while LoadSceneAsync or DoLoadGui runs; LoadScene refuses to start another load while it
    /// is set.
    /// </summary>
    private bool loading;
    /// <summary>
    /// Set by LoadLevelLoader; LoadGame then only hides the panel instead of loading Main, and
    /// clearing it ends LoadLevelLoader's wait.
    /// </summary>
    private static bool loadedAdditively;
    private string name = "UserName";
    private string registerName = "Register UserName";
    private string registerDisplayName = "Register DisplayName";
    private string pass = "Password";
    private string registerPass = "Register Password";

    private static LevelLoader _instance;
    public static LevelLoader instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        // The first instance survives scene loads and later copies destroy themselves, so the
        // static instance always points to the first one.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Debug.LogWarning("Found double instance of LevelLoader. DeletingnNew one.");
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// When false, the connection, disconnection and authentication handlers and the pause handler
    /// do nothing; DownloadAssetBundles clears it while running so a repeated authentication event
    /// cannot start a second download.
    /// </summary>
    public static bool reloadOnPause = true;

    public bool isLoading()
    {
        return loading;
    }

    public bool isShowing()
    {
        // True while a load runs or while either panel is active and not fully transparent.
        return loading || (loadingPanel.alpha > 0 && loadingPanel.gameObject.activeSelf) || (loadTransitionPanel.alpha > 0 && loadTransitionPanel.gameObject.activeSelf);
    }

    public List<GSData> attackedMessageList = new List<GSData>();

    private void VillageAttackedMessagesResponse(GSData data)
    {
        // Every CombatMessage payload is appended; nothing here removes entries.
        attackedMessageList.Add(data);
    }

    void Start()
    {
        // These subscriptions are made even offline and are removed again in OnDestroy.
        GameClient.SubscribeEvent(VillageAttackedMessagesResponse, "CombatMessage");
        GameClient.SubscribeEvent(PvpCleanBattleResponse, "PVP_CLEAN_BATTLE");

        loadingPanel.Show();

        // Outside the editor, always use the server connection
		if (!Application.isEditor)
			offline = false;

        // Check if we want to play in offline mode
        if (Game.editorMode)
            offline = true;

        // OnDestroy unhooks the handlers under the same check, so offline must not change between
        // Start and OnDestroy.
        if (offline)
            return;

		GameClient.OnConnected += HandleOnConnected;
		GameClient.OnDisconnected += HandleOnDisconnected;
		GameClient.OnAuthenticated += HandleOnAuthenticated;
        GameClient.OnLoginError += HandleOnLoginError;
    }

    private void OnDestroy()
    {
        GameClient.UnsubscribeEvent(VillageAttackedMessagesResponse, "CombatMessage");
        GameClient.UnsubscribeEvent(PvpCleanBattleResponse, "PVP_CLEAN_BATTLE");

        if (offline)
            return;

		GameClient.OnConnected -= HandleOnConnected;
		GameClient.OnDisconnected -= HandleOnDisconnected;
		GameClient.OnAuthenticated -= HandleOnAuthenticated;
        GameClient.OnLoginError -= HandleOnLoginError;
    }

    /// <summary>
    /// 村にいる最中に戦闘に入られて攻められた時のレスポンス
    /// </summary>
    /// <param name="data"></param>
    void PvpCleanBattleResponse(GSData data)
    {
        // サーバー上の部隊情報を取得
        GSData unitListJSON = data.GetObject("playerTroops");
        if (unitListJSON != null)
        {
            // Each key is a unit id and each value is a troop count as a string; int.Parse throws
            // when the value is not a whole number.
            JSONClass unitArray = (JSON.Parse(unitListJSON.JSON) as JSONClass);

            foreach(var key in unitArray.dict.Keys)
            {
                Game.instance.SetTroops(UnitDatabase.instance.GetUnitById(key), int.Parse((string)unitArray.dict[key]));
            }
        }

        // サーバー上のヒーロー情報を取得
        List<object> heroListJSON = data.GetObjectList("playerHeroes");
        if(heroListJSON != null)
        {
            for (int i = 0; i < heroListJSON.Count; i++)
            {
                Dictionary<string, object> heroObj = heroListJSON[i] as Dictionary<string, object>;

                // ヒーローデータ作成
                HeroInstance newHero = new HeroInstance();
                // GSData returns numbers as doubles; a missing key or a non-number value throws
                // here. Only timeTillRevive is optional and defaults to 0.
                double uniqueId = (heroObj["uniqueId"] as double?).Value;
                double altarId = (heroObj["altarId"] as double?).Value;
                double exp = (heroObj["experience"] as double?).Value;
                double level = (heroObj["level"] as double?).Value;
                double synthCount = (heroObj["synthCount"] as double?).Value;
                string characterId = heroObj["characterId"] as string;
                double hp = (heroObj["health"] as double?).Value;
                string leaderType = heroObj["leaderType"] as string;
                double revive = 0f;
                if (heroObj.ContainsKey("timeTillRevive")) 
                    revive = (heroObj["timeTillRevive"] as double?).Value;

                newHero.uniqueId = (int)uniqueId;
                newHero.altarId = (int)altarId;

                newHero.experience = (int)exp;
                CharacterDefinition newHeroDef = CharacterDatabase.instance.GetCharacter(characterId);
                // Experience is capped at the amount for the next level, e.g. level 4 with 1200
                // when level 5 needs 1000 is stored as 1000.
                if (newHero.experience > newHeroDef.ExpRequiredForLevel((int)level + 1))
                    newHero.experience = newHeroDef.ExpRequiredForLevel((int)level + 1);

                newHero.level = (int)level;
                newHero.synthCount = (int)synthCount;
                newHero.health = (float)hp;
                newHero.characterId = characterId;
                // Enum.Parse throws when the server sends a name that LeaderType does not define.
                newHero.leaderType = (LeaderType)System.Enum.Parse(typeof(LeaderType), leaderType);
                newHero.timeTillRevive = revive;

                // 同じIDを持つ現在のヒーローを消してサーバー上の新しいデータを入れる
                for (int j = 0; j < Game.instance.heroes.Count; j++)
                {
                    // Only a hero that already exists locally is replaced; a server hero with no
                    // local match is not added.
                    if (Game.instance.heroes[j].uniqueId == newHero.uniqueId)
                    {
                        Game.instance.heroes.Remove(Game.instance.heroes[j]);
                        Game.instance.heroes.Add(newHero);
                    }
                }
            }

        }
    }

    private float timeout = 30;
    private float downTime = 0;
    private bool down = false;
    /// <summary>
    /// Counts seconds while GS.Available is false and shows one alert once the total passes
    /// timeout, e.g. 31 seconds down. The down flag blocks further alerts until the alert is
    /// closed, and availability resets the count.
    /// </summary>
    void Update()
    {
        if (down || offline)
            return;

        if (!GS.Available)
        {
            downTime += Time.deltaTime;
            if (downTime > timeout)
            {
                down = true;
                downTime = 0f;

                AlertPanel.LocalizedShow("serverNotAvailable", "serverNotAvailableText", (ok) => {
                    down = false;
                }, false);
            }
        }
        else
        {
            downTime = 0f;
        }
    }

    void HandleGetUnitDatabaseMessage(JSONNode json)
    {
        JSONNode content = json["content"];

        // unitData is turned into a string and parsed again before being handed to the unit
        // database.
        JSONNode units = JSON.Parse(content["unitData"].ToString());

        UnitDatabase.instance.FromJSON(units);
        Debug.Log("Get Unit Database from server successfully !!!");
    }

    void HandleAuthenticateResponse(IDictionary<string, object> response)
    {
        if (response.ContainsKey("@class"))
        {
            Debug.Log(response["@class"].ToString());
        }
        // Only logs; whether an "error" key is present decides the outcome.
        if (response.ContainsKey("error"))
        {
            Debug.LogError("Player authentication failed! Game can not start !!");
        }
        else
        {
            Debug.Log("*** Player authentication success !! Time to sync player data !!! ***");
        }
    }

    void HandleRegistrationResponse(IDictionary<string, object> response)
    {
        if (response.ContainsKey("@class"))
        {
            Debug.Log(response["@class"].ToString());
        }
        // On failure the register panel is shown again; on success the returned id and display
        // name are stored on Game.
        if (response.ContainsKey("error"))
        {
            registerTween.PlayForward();
            registerResult.text = "Player registration's failed! USERNAME TAKEN !!";
        }
        else
        {
            registerResult.text = "Player registration success !!";
            Game.instance.playerId = response["userId"] as string;
            Game.instance.displayName = response["displayName"] as string;
        }
    }

    void HandleOnLoginError()
    {
        ShowLoginPanel();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (reloadOnPause)
        {
            // A pause during a download leaves the current progress display as it is.
            if (isDownloading)
                return;

            if (pauseStatus && !Game.editorMode)
            {
                loadingPanel.Show();
            }
        }
    }

	void HandleOnConnected()
	{
        Debug.Log("HandleOnConnected");
		if (reloadOnPause)
		{
            loadingPanel.progress = 1;
			// Device authentication leads to HandleOnAuthenticated, which starts the asset
			// download.
			if (!GameClient.IsAuthenticated)
			{
				// We've got a connection to the server, but don't have authentication.
				Debug.Log("Do Automatic Device Authentication");
				GameClient.RequestDeviceAuthentication();
            }
		}
	}

	void HandleOnDisconnected()
	{
		Debug.Log("Handling HandleOnDisconnected");
        if (reloadOnPause)
        {
            loadingPanel.progress = 0;
            loadingPanel.Show();

            // Confirming the alert reloads the LoadingGui scene and restarts the startup flow.
            AlertPanel.LocalizedShow("serverDisconnect", "serverDisconnectText", (ok) =>
            {
                Application.LoadLevel("LoadingGui");
            }, false);
        }
	}

	void HandleOnAuthenticated(bool authenticated)
	{
		Debug.Log("Handling HandleOnAuthenticated");
		
		if (reloadOnPause)
		{
			if( authenticated ) 
			{
                StartDownloadingAssets();
			}
			else
			{
				Debug.Log ("Lost Authentication. Showing Loading Screen");
                loadingPanel.progress = 0;
				loadingPanel.Show();
			}
		}
	}

    public void StartDownloadingAssets()
    {
        StartCoroutine(DownloadAssetBundles());
    }

    bool isDownloading = false;
    /// <summary>
    /// For each bundle not already held, asks the server for a URL by short code with an "_Android"
    /// suffix and waits a frame at a time until either callback runs. A failed request leaves the
    /// URL empty and skips the bundle. The file is fetched through Unity's cache with version 0,
    /// and the label shows the position on the first nonzero progress, e.g. "3/5". Failed downloads
    /// are skipped. Afterwards the flags are restored and the account check is sent.
    /// </summary>
    IEnumerator DownloadAssetBundles()
    {
        isDownloading = true;
        reloadOnPause = false;

        string[] bundles = new string[]
        {
            "Hero_ENM",
            "Hero_N",
            "Hero_R",
            "Hero_SR",
            "Hero_SSR"
        };

        loadingPanel.progress = 0;

        for (int i = 0; i < bundles.Length; i++)
        {
            string bundle = bundles[i];

            if (Game.instance.assetBundles.ContainsKey(bundle))
                continue;

            bool waitingForUrl = true;
            string url = string.Empty;

            GetDownloadableRequest request = new GetDownloadableRequest();
            request.SetShortCode(bundle + "_Android");
            request.Send((response) =>
            {
                waitingForUrl = false;
                url = response.BaseData.GetString("url");
                Debug.Log("Got URL: " + url);
            },
            (errorResponse) =>
            {
                waitingForUrl = false;
            });

            while (waitingForUrl)
                yield return new WaitForEndOfFrame();

            if (!string.IsNullOrEmpty(url))
            {
                bool downloading = false;

                using (WWW www = WWW.LoadFromCacheOrDownload(url, 0))
                {
                    loadingPanel.progress = 0;

                    while (!www.isDone)
                    {
                        if (www.progress != 0 && !downloading)
                        {
                            downloading = true;
                            loadingPanel.loadingLabel.text = "ダウンロード中… " + (i + 1) + "/" + bundles.Length;
                        }

                        loadingPanel.progress = www.progress;
                        yield return new WaitForEndOfFrame();
                    }

                    if (www.error != null)
                    {
                        // Leaving through continue still disposes the WWW object through the using
                        // block.
                        continue;
                    }

                    Game.instance.assetBundles.Add(bundle, www.assetBundle);
                }
            }
        }


        isDownloading = false;
        reloadOnPause = true;
        loadingPanel.loadingLabel.text = "読み込み中...";
        loadingPanel.ShowCharacter();
        RequestAccountData();
    }

    public void RequestAccountData()
    {
        GSRequestData data = new GSRequestData();
        data.AddString("OS", "Android");
        data.AddString("version", "1.1");
        // The reply's loginCheck value picks the next step; an error reply is only logged and
        // leaves the loading panel up.
        GameClient.SendEventRequest("LoginCheck", "BUILD_INFO", data, (LogEventResponse response) =>
        {
            GSData scriptData = response.ScriptData;
            string loginCheck = scriptData.GetString("loginCheck");
            if (loginCheck.Equals("maintenance"))
            {
                // メンテナンスの処理
                ShowMaintenanceMessage();
                return;
            }
            if(loginCheck.Equals("update"))
            {
                // アップデート案内
                ShowUpgradeMessage();
                return;
            }
            if(loginCheck.Equals("tutorial"))
            {
                // アプデとメンテナンスじゃなかったらチュートリアル確認
                LoadTutorial();
            }
            else
            {
                // アプデとメンテナンスとチュートリアルじゃなかったら通常ロード
                LoadGame();
            }
        }, 
        (LogEventResponse errorResponse) =>
        {
            Debug.LogError("LoginCheck Error!");
        }, false);
    }

    public void ShowMaintenanceMessage()
    {
        // Reuses the server-unavailable texts; closing the alert clears the down flag as Update's
        // alert does.
        AlertPanel.LocalizedShow("serverNotAvailable", "serverNotAvailableText", (ok) =>
        {
            down = false;
        }, false);
    }

    public void ShowUpgradeMessage()
    {
        AlertPanel.Show("更新が必要です", "新しいバージョンをダウンロードしてください", (ok) =>
        {
            down = false;
        }, false);
    }

    public void ShowPlayerNamePanel()
    {
        setPlayerInfoPanel.Show(); 
    }

    public void LoadTutorial()
    {
        LoadScene("UseAgreement");
    }

    void LoadGame()
    {
        // When LoadingGui was added on top of a running scene, that scene is already there, so
        // only the panel is hidden; clearing the flag also ends LoadLevelLoader's wait.
        if (loadedAdditively)
        {
            loadedAdditively = false;
            loadingPanel.Hide();
        }
        else
        {
            LoadScene("Main");
        }
    }

    void LoadScene(string sceneName)
    {
        if( loading )
        {
            Debug.Log("Already loading.");
            return;
        }

        loadingPanel.Show();
        StartCoroutine(LoadSceneAsync(sceneName));
    }

    public void DismissLoadingPanels()
    {
        // Only fully opaque panels are hidden, so a panel still fading is left alone.
        if (loadingPanel.alpha == 1f)
            loadingPanel.Hide();

        if (loadTransitionPanel.alpha == 1f)
            loadTransitionPanel.Hide();
    }

    public void ShowLoginPanel()
    {
        loginTween.PlayForward();
    }

    public void ShowRegisterPanel()
    {
        loginTween.PlayReverse();
        registerTween.PlayForward();
    }
    
    public void ButtonDeviceAuth()
    {
        loginTween.PlayReverse();
        GameClient.RequestDeviceAuthentication();
    }
    
    public void ButtonLogin()
    {
        loginTween.PlayReverse();
        GameClient.RequestAuthentication(username.value, password.value);
    }

    public void ButtonRegister()
    {
        // The passwords are compared before the panel closes, so a mismatch keeps the form open.
        if (registerPassword.value != registerRetypePassword.value)
        {
            registerResult.text = "Retype password doesn't match !!!";
            return;
        }

        registerTween.PlayReverse();
        // The lowercased username is sent as the user name and the username as typed as the
        // display name.
        GameSparksApi.registrationRequest(registerUsername.value.ToLower(), registerPassword.value, registerUsername.value)
               .sendAsync(HandleRegistrationResponse);
    }
    
    public void BackToLogin()
    {
        loginTween.PlayForward();
        registerTween.PlayReverse();
    }

    /// <summary>
    /// Waits for authentication unless offline, then adds the scene. Progress is mapped into the
    /// upper half of the bar, e.g. 0.4 becomes 0.7, and fully opaque panels are hidden when done.
    /// </summary>
    IEnumerator DoLoadGui( string sceneName )
	{
        if (!offline)
        {
           	while( !GameClient.IsAuthenticated )
    	   		yield return null;
        }
    
		loading = true;

		AsyncOperation loader = Application.LoadLevelAdditiveAsync( sceneName );
		while( !loader.isDone )
		{
			loadingPanel.progress = 0.5f + loader.progress * 0.5f;
			yield return new WaitForEndOfFrame();
		}
        
        loadingPanel.progress = 0.5f + loader.progress * 0.5f;
        if (loadingPanel.alpha == 1f)
            loadingPanel.Hide();
        if (loadTransitionPanel.alpha == 1f)
            loadTransitionPanel.Hide();
        loading = false;
	}
    
    /// <summary>
    /// With no LevelLoader the scene loads at once with no panel; otherwise the mushroom flag
    /// toggles that part of the transition panel before the async load.
    /// </summary>
    public static void LoadLevel( string sceneName, bool transition, bool mushroom )
    {
        if (_instance != null)
        {
            _instance.loadTransitionPanel.mushroom.gameObject.SetActive(mushroom);
            _instance.StartCoroutine(_instance.LoadSceneAsync(sceneName, transition));
        }
        else
        {
            Application.LoadLevel(sceneName);
        }
    }
    
    public static void LoadLevel(string sceneName, bool transition)
    {
        if (_instance != null)
        {
            _instance.loadTransitionPanel.mushroom.gameObject.SetActive(false);
            _instance.StartCoroutine(_instance.LoadSceneAsync(sceneName, transition));
        }
        else
        {
            Application.LoadLevel(sceneName);
        }
    }
    
    public static void LoadLevel(string sceneName)
    {
        if (_instance != null)
        {
            _instance.loadTransitionPanel.mushroom.gameObject.SetActive(false);
            _instance.StartCoroutine(_instance.LoadSceneAsync(sceneName));
        }
        else
        {
            Application.LoadLevel(sceneName);
        }
    }

	/// <summary>
	/// A static method cannot start a coroutine by itself, so without an instance the scene's
	/// SceneController runs it.
	/// </summary>
	public static Coroutine LoadGui( string sceneName )
	{
		if( _instance == null )
		{
			SceneController scene = FindObjectOfType<SceneController>();
			return scene.StartCoroutine ( DoLoadLevelLoader ( sceneName ) );
		}
		else
		{
			return _instance.StartCoroutine ( _instance.DoLoadGui ( sceneName ) );
		}
	}
    
	/// <summary>
	/// Adds LoadingGui, waits until its LevelLoader has run Awake, then waits until LoadGame clears
	/// loadedAdditively (not in editor mode).
	/// </summary>
	public static IEnumerator LoadLevelLoader()
	{
		loadedAdditively = true;
		Application.LoadLevelAdditive( "LoadingGui" );

		while( _instance == null )
			yield return null;

		while( loadedAdditively && !Game.editorMode )
			yield return null;
	}
    
	private static IEnumerator DoLoadLevelLoader( string sceneName )
	{
		Application.LoadLevelAdditive( "LoadingGui" );

		while( _instance == null )
			yield return null;

        // Offline or in the editor the GUI scene is loaded directly; otherwise this only waits for
        // authentication.
        if( _instance.offline || Game.editorMode )
        {
            yield return _instance.StartCoroutine ( _instance.DoLoadGui ( sceneName ) );
        }
        else
        {
    		while( !GameClient.IsAuthenticated )
    			yield return null;
		}
	}
    
    /// <summary>
    /// With a transition the panel's animation finishes first; otherwise the loading panel is
    /// shown. A fixed 0.25 s wait comes before the load. Progress is shown as the raw load value
    /// and the time taken is logged. The scene is replaced, but this object survives through
    /// DontDestroyOnLoad.
    /// </summary>
    private IEnumerator LoadSceneAsync(string sceneName, bool transition = false)
    {
        loading = true;

        if(transition)
        {
            loadTransitionPanel.Show();

            while(loadTransitionPanel.isAnimating)
                yield return null;
        }
        else
        {
            loadingPanel.Show();
        }

        Debug.Log("Start Loading: " + sceneName);
        yield return new WaitForSeconds(0.25f);

        float tStart = Time.realtimeSinceStartup;

        AsyncOperation loader = Application.LoadLevelAsync(sceneName);
        while(!loader.isDone)
        {
            loadingPanel.progress = loader.progress;
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("End Loading: " + (Time.realtimeSinceStartup - tStart) + "s");
        loading = false;
    }
}
