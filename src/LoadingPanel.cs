/*
 * Drives the loading screen: a progress bar, a random tip, and a randomly chosen displayable
 * character with its localized text, role icon and voice. Start and each PanelWillShow pick new
 * contents. ShowCharacter picks again and plays both alpha tweens forward from the logo-only state
 * that Start sets. The chosen character is kept in charDef so its voice can be played, and it is
 * stopped when the panel hides.
 */
using UnityEngine;

public class LoadingPanel : PanelController
{
    [SerializeField]
    private UIProgressBar loadingSlider;

    public UILabel loadingLabel;

    [SerializeField]
    private UI2DSprite characterImage;
    [SerializeField]
    private UILabel characterName;
    [SerializeField]
    private UILabel characterText;
    [SerializeField]
    private UILabel characterCategroy;
    [SerializeField]
    private UILabel randomTipLabel;
    
    //character type icons
    public UISprite meleeIcon;
    public UISprite rangeIcon;
    public UISprite tankIcon;
    public UISprite magicIcon;
    public UISprite magicFlyingIcon;
    public UISprite healerIcon;

    [SerializeField]
    private UIPanel characterPanel;
    [SerializeField]
    private TweenAlpha characterPanelTween;

    [SerializeField]
    private UIPanel logoPanel;
    [SerializeField]
    private TweenAlpha logoPanelTween;

    /// <summary>
    /// Holds the last character chosen; it is null until RandomizeContents first runs, which is why
    /// PlayVoice and PanelDidHide check it.
    /// </summary>
    CharacterDefinition charDef;

    /// <summary>
    /// Reads and writes the slider value directly, so callers report load progress through this
    /// property.
    /// </summary>
    public float progress
    {
        get
        {
            return loadingSlider.value;
        }
        set
        {
            loadingSlider.value = value;
        }
    }

    void Start()
    {
        RandomizeContents();
        MasterAudio.PlaySoundAndForget("se_010");
        logoPanel.alpha = 1f;
        characterPanel.alpha = 0f;
    }

    protected override void PanelWillShow()
    {
        RandomizeContents();
    }

    protected override void PanelDidShow()
    {
        base.PanelDidShow();
        MasterAudio.PlaySoundAndForget("se_010");
    }

    protected override void PanelDidHide()
    {
        if (charDef != null)
        {
            charDef.StopVoice();
        }
    }

    public void ShowCharacter()
    {
        RandomizeContents();
        characterPanelTween.PlayForward();
        logoPanelTween.PlayForward();
    }

    public void RandomizeContents()
    {
        CharacterDefinition characterDef = new CharacterDefinition();
        bool foundDisplayable = false;
        // Keeps drawing random characters until one has canDisplayOnLoadingScreen set, so the
        // database must contain at least one such character for the loop to end.
        while (!foundDisplayable)
        {
            characterDef = CharacterDatabase.instance.characters[UnityEngine.Random.Range(0, CharacterDatabase.instance.characters.Count)];
            charDef = characterDef;
            foundDisplayable = characterDef.canDisplayOnLoadingScreen;
        }

        characterImage.sprite2D = characterDef.LoadMainSprite();
        characterName.text = characterDef.name;
        characterText.text = Language.Get(characterDef.idString, "KinomusuLoadText");
        characterCategroy.text = Language.Get(characterDef.idString, "KinomusuCategory");
        int tipNum = 39;
        // Random.Range with ints excludes the upper bound, so keys run from tip001 to tip039,
        // padded to three digits by the 000 format.
        randomTipLabel.text = Language.Get("tip"+UnityEngine.Random.Range(1,tipNum+1).ToString("000"), "Tips");

        // All icons are cleared first so only the one matching the character's type shows; a type
        // not listed in the switch leaves every icon hidden.
        meleeIcon.gameObject.SetActive(false);
        rangeIcon.gameObject.SetActive(false);
        tankIcon.gameObject.SetActive(false);
        magicIcon.gameObject.SetActive(false);
        magicFlyingIcon.gameObject.SetActive(false);
        healerIcon.gameObject.SetActive(false);
        switch (characterDef.type)
        {
            case CharacterType.Melee_Kinsetsu:
                meleeIcon.gameObject.SetActive(true);
                break;
            case CharacterType.Range_Yumi:
                rangeIcon.gameObject.SetActive(true);
                break;
            case CharacterType.Tank_Tate:
                tankIcon.gameObject.SetActive(true);
                break;
            case CharacterType.Magic_Mahou:
                magicIcon.gameObject.SetActive(true);
                break;
            case CharacterType.AirMagic_KuchuMahou:
                magicFlyingIcon.gameObject.SetActive(true);
                break;
            case CharacterType.Healer_Kaifuku:
                healerIcon.gameObject.SetActive(true);
                break;
        }
    }

    public void PlayVoice()
    {
        if (charDef != null)
        {
            charDef.PlayVoice(17);
        }
    }
}
