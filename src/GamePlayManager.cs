/*
 * Runs the hair-styling gameplay scene: it loads the chosen character's sprites and hair layout
 * from Resources, builds the scrolling tool panels, and then applies whichever tool is selected to
 * the hair strands under the pointer on every frame the button is held. Static events from
 * PremiumItem, SnapScrollRect, ToggleItem, HairSpray and Hair feed state into this single
 * instance: the active tool kind, spray data per panel and unlocked panels. Update gathers touched
 * hairs into touchedHair and dispatches to one Apply method per tool. After hairs move,
 * SortAllHair reorders their siblings, and button release tears down the particle clones and
 * sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.U2D;

public class GamePlayManager : GameScene
{
    /// <summary>
    /// {0} receives the two-digit character index built in Awake, so index 1 gives
    /// "Gameplay/Characters/character01Atlas"; the sprite names below use the same argument.
    /// </summary>
    private const string characterAtlasPath = "Gameplay/Characters/character{0}Atlas";
    private const string bodyName = "character{0}_body";
    private const string happyFaceName = "character{0}_happyFace";
    private const string headName = "character{0}_head";
    private const string headBackSkinName = "character{0}_headBack_skin";
    private const string headBackWhiteName = "character{0}_headBack_white";
    private const string pupilsName = "character{0}_pupils";
    /// <summary>
    /// Resource path templates for item sprites; hairColorItemsPath and accessoriesItemsPath take
    /// two arguments and the rest take one. Within this class only hatsItemsPath is read, in Awake.
    /// </summary>
    public const string blushItemsPath = "GamePlay/panel2_Blush/Items/item_2_{0}";
    public const string eyeShadowItemsPath = "GamePlay/panel3_EyeShadow/Items/item_3_{0}";
    public const string mascaraItemsPath = "GamePlay/panel0_Mascara/Items/item_0_{0}";
    public const string eyeColorItemsPath = "GamePlay/panel10_EyeColor/Items/item_10_{0}";
    public const string lipstickSmallItemsPath = "GamePlay/panel1_Lipstick/A/item_1_{0}a";
    public const string lipstickBigItemsPath = "GamePlay/panel1_Lipstick/B/item_1_{0}b";
    public const string hairColorItemsPath = "GamePlay/panel8_Hair/Items/item_8_{0}_{1}";
    public const string accessoriesItemsPath = "GamePlay/Panel12_MakeUp/Items/{0}_{1}";
    public const string earingsItemsPath = "GamePlay/Panel9_Accessories/Items/{0}";
    public const string dressesTopItemsPath = "Gameplay/Panel7_Necklaces/Items/Panel7a/{0}";
    public const string dressesBottomItemsPath = "GamePlay/panel_DressesBottoms/Items/dress_bottom_{0}";
    public const string necklessesItemsPath = "Gameplay/Panel6_Necklaces/Items/{0}";
    public const string waistItemsPath = "GamePlay/panel_WaistAccessories/Items/waist_{0}";
    public const string hatsItemsPath = "GamePlay/Panel9_Accessories/Items/{0}";
    public const string wingsItemsPath = "Gameplay/Panel7_Necklaces/Items/Panel7b/{0}";
    public const string sunglassesItemsPath = "GamePlay/Panel10_Glasses/Items/{0}";
    public const string sikotItemsPath = "GamePlay/Panel8_Accessories/Items/{0}";

    /// <summary>
    /// Exit flag for SmoothScrollToStart; setting it true ends the loop on its next frame.
    /// </summary>
    private bool stopScroll = false;

    [SerializeField]
    private GameObject bg;
    public GameObject character;
    [SerializeField]
    private GameObject body;
    [SerializeField]
    public GameObject screen;
    [SerializeField]
    private Image headImage;
    [SerializeField]
    private Image bodyImage;
    [SerializeField]
    private Image pupilsImage;
    [SerializeField]
    private Image faceImage;
    [SerializeField]
    private Image headBackWhiteImage;
    [SerializeField]
    private Image headBackSkinImage;
    public static GamePlayManager instance;
    [SerializeField]
    public RectTransform itemsContent;
    [SerializeField]
    private GameObject firstItemPrefab;
    /// <summary>
    /// Normalized-scroll step per frame is this value divided by the content width, so the same
    /// setting scrolls equally fast whatever the panel count.
    /// </summary>
    [SerializeField]
    private float snapScrollRelativeSpeed = 100f;
    [SerializeField]
    private GameObject scrollPanel;
    public SnapScrollRect scrollRectSnap;
    /// <summary>
    /// Added to the scroll panel's height to place the line below which presses are left to the UI
    /// instead of the hair tools.
    /// </summary>
    [SerializeField]
    private float bottomLineAddOffset = 200;
    /// <summary>
    /// Screen-space y computed in Start; Update compares raw pointer y against it, so presses below
    /// it never activate a tool.
    /// </summary>
    private float bottomLineUserInteraction;
    /// <summary>
    /// Indices of panels still locked; emptied entirely in Awake when the purchase flag is set,
    /// otherwise taken from GameData.
    /// </summary>
    List<int> lockedPanels;
    [SerializeField]
    private GameObject[] panels;
    /// <summary>
    /// One hair object per entry of hairCharacterDatas, in the same order, so index i of both
    /// arrays describes the same strand.
    /// </summary>
    private GameObject[] allHairs;
    /// <summary>
    /// Rebuilt every frame the button is held; the Apply methods act only on these strands, except
    /// ApplyHairDrayer, which acts on all of them.
    /// </summary>
    private List<GameObject> touchedHair = new List<GameObject>();
    /// <summary>
    /// Chooses which Apply method Update calls; set by ToggleItem events and by MoveToPanel when
    /// the scroll snaps.
    /// </summary>
    private ToggleItemKind currentToggleItemKind = ToggleItemKind.None;
    /// <summary>
    /// Spray settings keyed by scroll panel index, so each spray panel keeps its own last picked
    /// item.
    /// </summary>
    private Dictionary<int, SprayData> sprayDataByPanelIndex = new Dictionary<int, SprayData>();
    [SerializeField]
    private GameObject homeButton;
    [SerializeField]
    private GameObject cameraButton;
    [SerializeField]
    private Transform backForToggleDownTarget;
    [SerializeField]
    private GameObject sprayParticles;
    [SerializeField]
    private GameObject showerParticles;
    [SerializeField]
    private GameObject scisorsParticles;
    [SerializeField]
    private GameObject hairDrayerParticles;
    public Face face;
    public GameObject changeHairShapeParticles;
    /// <summary>
    /// Live particle instances, created lazily by the Apply methods and stopped and destroyed on
    /// release; null means none is playing.
    /// </summary>
    GameObject showerParticlesClone;
    GameObject sprayParticlesClone;
    GameObject scisorsParticlesClone;
    GameObject changeHairShapeParticlesClone;
    GameObject hairDrayerParticlesClone;
    /// <summary>
    /// Pointer position on the previous frame, so towel and comb drags use per-frame deltas.
    /// </summary>
    Vector2 lastTouchPosition;
    [SerializeField]
    private Transform hairsBack;
    [SerializeField]
    private Transform hairsFront;
    [SerializeField]
    private GameObject hairPrefab;
    HairCharacter[] hairCharacterDatas;
    PanelsData sprayPanelsDatas;
    [SerializeField]
    private Image hat;
    /// <summary>
    /// Cleared when a press starts on the UI strip or a selected control, blocking tools until
    /// release resets it.
    /// </summary>
    bool canActiveItem = true;
    /// <summary>
    /// True while the shaver's cutting clip plays, so the loop sound doesn't restart over it.
    /// </summary>
    bool stopCutSounds = false;
    /// <summary>
    /// Toggled by SetTweenDelay to alternate idle-breathing delays between 0 and 0.45 seconds.
    /// </summary>
    bool needToDelayScale = true;
    bool needToDelayMove = true;

    public List<int> LockedPanels
    {
        get { return lockedPanels; }
        private set { lockedPanels = value; }
    }

    /// <summary>
    /// Registers static event handlers before anything can raise them; OnDestroy removes the same
    /// five, or the static events would keep calling into a destroyed manager.
    /// </summary>
    void Awake()
    {
        instance = this;
        PremiumItem.OnPremiumAction += OnPremiumAction;
        SnapScrollRect.MoveToPanelHandler += MoveToPanel;
        ToggleItem.ToggleSwitchToOnHandler += ToggleItemSwitchToOn;
        HairSpray.ToggleSpaySwitchToOnHandler += HairSprayItemSwitchToOn;
        // Falls back to character 1 if no choice was saved; ToString("00") pads it, so 1 becomes
        // "01" for the atlas and sprite names.
        int characterIndex = PlayerPrefs.GetInt("character index", 1);
        string characterIndexString = characterIndex.ToString("00");
        SpriteAtlas characterAtlas = Resources.Load<SpriteAtlas>(string.Format(characterAtlasPath, characterIndexString));
        headImage.sprite = characterAtlas.GetSprite(string.Format(headName, characterIndexString));
        bodyImage.sprite = characterAtlas.GetSprite(string.Format(bodyName, characterIndexString));
        pupilsImage.sprite = characterAtlas.GetSprite(string.Format(pupilsName, characterIndexString));
        faceImage.sprite = characterAtlas.GetSprite(string.Format(happyFaceName, characterIndexString));
        headBackWhiteImage.sprite = characterAtlas.GetSprite(string.Format(headBackWhiteName, characterIndexString));
        headBackSkinImage.sprite = characterAtlas.GetSprite(string.Format(headBackSkinName, characterIndexString));

        // The hair JSON uses the unpadded index, so character 1 reads "model/hair_character_1".
        TextAsset hairText = Resources.Load<TextAsset>("model/hair_character_" + characterIndex);
        // Character 3 alone gets an extra hat image, sized to its sprite.
        if (characterIndex == 3)
        {
            hat.sprite = Resources.Load<Sprite>(string.Format(hatsItemsPath, "item_09_11"));
            hat.SetNativeSize();
            hat.gameObject.SetActive(true);
        }
        hairCharacterDatas = JsonUtility.FromJson<HairCharacterData>(hairText.text).data;
        allHairs = new GameObject[hairCharacterDatas.Length];

        // Each strand goes under the front or back parent according to its data, and Hair.isFront
        // is copied so SortAllHair can keep the two layers apart.
        for (int i = 0; i < hairCharacterDatas.Length; i++)
        {
            if (hairCharacterDatas[i].isFront)
            {
                allHairs[i] = Instantiate(hairPrefab, hairsFront);
            }
            else
            {
                allHairs[i] = Instantiate(hairPrefab, hairsBack);
            }
            allHairs[i].GetComponent<Hair>().isFront = hairCharacterDatas[i].isFront;
        }
        TextAsset readerText = Resources.Load<TextAsset>("model/GameData");
        GameData gameData = JsonUtility.FromJson<GameData>(readerText.text);

        sprayPanelsDatas = gameData.panels;
        // A stored purchase flag of 1 unlocks every panel by starting with an empty locked list.
        if (PlayerPrefs.GetInt("purchase", 0) == 1)
        {
            LockedPanels = new List<int>();
        }
        else
        {
            LockedPanels = gameData.general.LockedPanels;
        }

        // InitHairs needs Hair's shared resources; if they aren't loaded yet, this event runs it
        // later, and Start covers the case where they already are.
        Hair.OnLoadHairResources += InitHairs;
    }

    void Start()
    {
        face.BackToNormal();
        StartCoroutine(BuildPanels());
        RectTransform scrollPanelRect = scrollPanel.GetComponent<RectTransform>();
        // Local y of the scroll panel's top plus the extra offset; for a 400-high panel and the
        // default 200 this is 600, converted to world y for comparison with pointer y in Update.
        float bottomLineLocalY = (scrollPanelRect.rect.height + bottomLineAddOffset);
        bottomLineUserInteraction = scrollPanelRect.TransformPoint(new Vector3(0, bottomLineLocalY)).y;

        if (Hair.IsLoadedHairResources)
        {
            InitHairs();
        }
        // World y is recorded before the offset below, so AfterCharacterFirstMove can return the
        // character to its resting height.
        float characterIniY = character.transform.position.y;
        // Starts the character a quarter screen width to the right and 80 units up, tilted, so the
        // entrance tween slides it in to local x 0.
        character.transform.localPosition += new Vector3(screen.GetComponent<RectTransform>().rect.width / 2f / 2f, 80f);
        character.transform.localEulerAngles = new Vector3(0, 0, -2f);
        iTween.MoveTo(character, iTween.Hash("x", 0f,
                                              "time", 0.8f,
                                              "easetype", iTween.EaseType.easeInOutSine,
                                              "oncomplete", "AfterCharacterFirstMove",
                                              "oncompletetarget", this.gameObject,
                                              "oncompleteparams", characterIniY,
                                              "islocal", true));
        Invoke("SetRelaxingFace", 0.22f);

        // Three chained rotations with delays 0, 0.4 and 0.8 sway the character to 2, -1 and then
        // 0 degrees during the 0.8 second entrance; the idle loop starts at 1.2 seconds, after
        // they finish.
        iTween.RotateTo(character, iTween.Hash("z", 2, "time", 0.4f, "easetype", iTween.EaseType.easeInOutSine));
        iTween.RotateTo(character, iTween.Hash("z", -1, "time", 0.4f, "easetype", iTween.EaseType.easeInOutSine, "delay", 0.4f));
        iTween.RotateTo(character, iTween.Hash("z", 0, "time", 0.4f, "easetype", iTween.EaseType.easeInOutSine, "delay", 0.8f));
        Invoke("CharacterRepeatAnim", 1.2f);
    }

    /// <summary>
    /// Starts two endless ping-pong tweens: the body's y scale grows by 1% and the whole character
    /// rises 4 units, giving an idle breathing motion.
    /// </summary>
    void CharacterRepeatAnim()
    {
        float time = 1.3f;
        iTween.ScaleTo(body, iTween.Hash("y", body.transform.localScale.y * 1.01f,
                                              "time", time,
                                              "easetype", iTween.EaseType.easeInOutSine,
                                              "looptype", iTween.LoopType.pingPong,
                                              "delay", 0.45f,
                                              "onstart", "SetTweenDelay",
                                              "onstarttarget", this.gameObject,
                                              "onstartparams", false));

        iTween.MoveBy(character, iTween.Hash("y", 4f,
                                              "time", time,
                                              "easetype", iTween.EaseType.easeInOutSine,
                                              "looptype", iTween.LoopType.pingPong,
                                              "delay", 0.45f,
                                              "onstart", "SetTweenDelay",
                                              "onstarttarget", this.gameObject,
                                              "onstartparams", true));
    }

    /// <summary>
    /// Start callback of the idle tweens; each call flips the delay between 0 and 0.45 seconds, so
    /// the first call drops the delay to 0, the next restores 0.45, and so on. isMove picks which
    /// flag and which object's iTween is changed.
    /// </summary>
    void SetTweenDelay(bool isMove)
    {
        if (isMove)
        {
            if (needToDelayMove)
            {
                character.GetComponent<iTween>().delay = 0f;
            }
            else
            {
                character.GetComponent<iTween>().delay = 0.45f;
            }
            needToDelayMove = !needToDelayMove;
        }
        else
        {
            if (needToDelayScale)
            {
                body.GetComponent<iTween>().delay = 0f;
            }
            else
            {
                body.GetComponent<iTween>().delay = 0.45f;
            }
            needToDelayScale = !needToDelayScale;
        }
    }

    void SetRelaxingFace()
    {
        face.SetTrigger("Relaxing");        
    }

    /// <summary>
    /// Second entrance step after the horizontal slide: eases the character from its raised start
    /// back to the world y recorded in Start.
    /// </summary>
    void AfterCharacterFirstMove(float trgetY)
    {
        iTween.MoveTo(character, iTween.Hash("y", trgetY,
                                              "time", 0.528f,
                                              "easetype", iTween.EaseType.easeOutSine,
                                              "delay", 0.2f));
    }

    /// <summary>
    /// Applies the loaded data to every strand (position, rotation, length, colour, curl, flip),
    /// then plays a short settle wobble and sorts draw order.
    /// </summary>
    void InitHairs()
    {
        for (int i = 0; i < hairCharacterDatas.Length; i++)
        {
            allHairs[i].transform.localPosition = hairCharacterDatas[i].Position;
            allHairs[i].transform.rotation = hairCharacterDatas[i].Rotation;
            RectTransform rect = allHairs[i].GetComponent<RectTransform>();
            // A positive state makes the strand start at zero height rather than at its stored
            // length.
            if (hairCharacterDatas[i].state > 0)
            {
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, 0); //This set the hair short befor growing (We don't need to do animation because at the begining of the game)
            }
            else
            {
                // length is a percentage of the prefab height; length 50 on a 400-high rect gives
                // 200.
                rect.sizeDelta = new Vector2(rect.sizeDelta.x, (hairCharacterDatas[i].length / 100f) * rect.sizeDelta.y);
            }
            Hair hair = allHairs[i].GetComponent<Hair>();
            hair.SetPivot();
            // colorIndex 0 means a plain tinted colour; any other value selects a sprite variant.
            if (hairCharacterDatas[i].colorIndex == 0)
            {
                hair.SetHairColor(hairCharacterDatas[i].Color);
            }
            else
            {
                hair.SetHairSprite(hairCharacterDatas[i].colorIndex);
            }
            switch (hairCharacterDatas[i].Style)
            {
                case Hair.CurlState.Straight:
                    hair.SetStraight();
                    break;
                case Hair.CurlState.SmallCurl:
                    hair.SetSmallCurl();
                    break;
                case Hair.CurlState.BigCurl:
                    hair.SetBiglCurl();
                    break;
                default:
                    break;
            }
            hair.RandomFlip();
        }
        foreach (GameObject hair in allHairs)
        {
            // Wobble: jump to +10 degrees, swing to -5 over 0.4 s, to +3 after 0.4 s, then back to
            // the stored angle by 1.0 s.
            float currentAngle = hair.transform.eulerAngles.z;
            hair.transform.eulerAngles = new Vector3(0, 0, currentAngle + 10);

            iTween.RotateTo(hair, iTween.Hash("z", currentAngle - 5,
                                          "time", 0.4f,
                                          "easetype", iTween.EaseType.linear));

            iTween.RotateTo(hair, iTween.Hash("z", currentAngle + 3,
                                          "time", 0.4f,
                                          "easetype", iTween.EaseType.linear,
                                          "delay", 0.4f));

            iTween.RotateTo(hair, iTween.Hash("z", currentAngle,
                                          "time", 0.2f,
                                          "easetype", iTween.EaseType.linear,
                                          "delay", 0.8f));
        }

        // One SortAllHair pass only swaps pairs as it meets them and can leave later pairs out of
        // order, so several passes are run for the order to settle.
        for (int i = 0; i < 5; i++)
        {
            SortAllHair();
        }
    }
    
    public override bool NeedToDisplayBanner()
    {
        return true;
    }

    /// <summary>
    /// When the base preparation succeeds, the home and camera buttons move down by the banner
    /// height when it is shown and back up when hidden. The aspect checks only log.
    /// </summary>
    public override bool PrepareForBannerView(bool displayBanner)
    {
        if (!base.PrepareForBannerView(displayBanner))
        {
            return false;
        }
        Vector2 bannerViewSize = AdsManager.instance.GetBannerViewSize();
        homeButton.transform.localPosition += new Vector3(0, displayBanner ? -bannerViewSize.y : bannerViewSize.y);
        cameraButton.transform.localPosition += new Vector3(0, displayBanner ? -bannerViewSize.y : bannerViewSize.y);
        if (Camera.main.aspect <= 0.5f)
        {
            Debug.Log("very tall");
        }
        else if (Camera.main.aspect <= 0.625f)
        {
            Debug.Log("tall");
        }
        else
        {
            Debug.Log("not tall");
        }
        return true;
    }

    /// <summary>
    /// Runs as a coroutine, creating one panel per frame. The content is made wide enough for
    /// scrollRectSnap.itemCount panels, each clone is scaled to the scroll panel's width and
    /// centred in slot i: with a width of 1080, panel 2 sits at x 2700.
    /// </summary>
    IEnumerator BuildPanels()
    {
        Rect panelRect = scrollPanel.GetComponent<RectTransform>().rect;

        itemsContent.sizeDelta = new Vector2(panelRect.width * scrollRectSnap.itemCount, itemsContent.sizeDelta.y);

        for (int i = 0; i < panels.Length; i++)
        {
            yield return new WaitForEndOfFrame();
            GameObject panelClone = Instantiate(panels[i], itemsContent);
            panels[i] = panelClone;
            RectTransform panelCloneRect = panelClone.GetComponent<RectTransform>();
            float scale = panelRect.width / panelCloneRect.rect.width;
            panelCloneRect.localScale = new Vector3(scale, scale, 1);

            panelCloneRect.localPosition = new Vector2(panelRect.width * (i+0.5f), 0);
        }
    }

    public void OpenCategoryWindow()
    {
        WindowManager.instance.OpenWindow("Categories");
    }

    /// <summary>
    /// Only a "category" purchase with a non-negative id unlocks anything; other premium actions
    /// are ignored here.
    /// </summary>
    public void OnPremiumAction(string itemKey, int itemID)
    {
        if (itemKey == "category" && itemID >= 0)
        {
            UnlockCurrentPanel();
        }
    }

    /// <summary>
    /// Unlocks the panel currently shown: its index leaves lockedPanels and every active
    /// PremiumItem beneath it loses its indicator and lock. The child index of itemsContent is used
    /// as the panel index, which holds because BuildPanels adds panels in array order. Inactive
    /// items are skipped because GetComponentsInChildren is called with false.
    /// </summary>
    private void UnlockCurrentPanel()
    {
        lockedPanels.Remove(scrollRectSnap.CurrentIndex);
        Transform currentPanel = itemsContent.GetChild(scrollRectSnap.CurrentIndex);
        PremiumItem[] premiums = currentPanel.GetComponentsInChildren<PremiumItem>(false);
        foreach (PremiumItem premiumItem in premiums)
        {
            premiumItem.defaultIndicatorKind = IndicatorKind.None;
            premiumItem.SyncIndicatorSprite();
            ToggleItem toggleItem = premiumItem.GetComponent<ToggleItem>();
            if (toggleItem)
            {
                toggleItem.isLocked = false;
            }
            else
            {
                ThumbnailItem thumbnailItem = premiumItem.GetComponent<ThumbnailItem>();
                if (thumbnailItem)
                {
                    thumbnailItem.isLocked = false;
                }
            }
        }
    }

    /// <summary>
    /// Scrolls left one step per frame until position 0 or stopScroll; with content 5400 wide and
    /// speed 100, each step is about 0.0185, so about 54 frames from the far end.
    /// </summary>
    IEnumerator SmoothScrollToStart(ScrollRect scrollRect)
    {
        stopScroll = false;
        while (!stopScroll && scrollRect.horizontalNormalizedPosition > 0)
        {
            scrollRect.horizontalNormalizedPosition -= snapScrollRelativeSpeed / itemsContent.rect.width;
            yield return null;
        }
    }

    /// <summary>
    /// Called when the snap scroll lands on a panel; the tool kind becomes the kind of the panel's
    /// first active toggle, or None if the panel has no ToggleGroup or no toggle on. Out-of-range
    /// indices leave the current kind unchanged.
    /// </summary>
    void MoveToPanel(int panelIndex)
    {
        if (panelIndex < 0 || panelIndex > (panels.Length - 1))
        {
            return;
        }
        ToggleGroup currentTogglePanel = panels[panelIndex].GetComponent<ToggleGroup>();
        if (currentTogglePanel == null)
        {
            currentToggleItemKind = ToggleItemKind.None;
            return;
        }
        if (currentTogglePanel.AnyTogglesOn())
        {
            Toggle currentToggle = currentTogglePanel.ActiveToggles().First();
            currentToggleItemKind = currentToggle.GetComponent<ToggleItem>().toggleItemKind;
        }
        else
        {
            currentToggleItemKind = ToggleItemKind.None;
        }
    }

    void ToggleItemSwitchToOn(ToggleItemKind toggleItemKind)
    {
        currentToggleItemKind = toggleItemKind;
    }

    /// <summary>
    /// Stores the spray settings for the panel being shown, replacing any earlier pick on that
    /// panel.
    /// </summary>
    void HairSprayItemSwitchToOn(string thumbFileName)
    {
        SprayData sprayData = LoadSprayData(thumbFileName);
        if (sprayDataByPanelIndex.ContainsKey(scrollRectSnap.CurrentIndex))
        {
            sprayDataByPanelIndex[scrollRectSnap.CurrentIndex] = sprayData;
        }
        else
        {
            sprayDataByPanelIndex.Add(scrollRectSnap.CurrentIndex, sprayData);
        }
    }

    /// <summary>
    /// Only scroll panels 3, 4 and 5 have spray data; any other index, or a thumbnail with no
    /// match, returns the default struct with sprite number 0 and no gradient.
    /// </summary>
    SprayData LoadSprayData(string thumbFileName)
    {
        SprayData spray = new SprayData();
        PanelData[] currentPanelDatas;
        switch (scrollRectSnap.CurrentIndex)
        {
            case 3:
                currentPanelDatas = sprayPanelsDatas.panel_3;
                break;
            case 4:
                currentPanelDatas = sprayPanelsDatas.panel_4;
                break;
            case 5:
                currentPanelDatas = sprayPanelsDatas.panel_5;
                break;
            default:
                return spray;
        }
        foreach (PanelData panelData in currentPanelDatas)
        {
            // Data filenames carry the extension, so thumbnail "x" matches entry "x.png".
            if (panelData.filename == (thumbFileName + ".png"))
            {
                spray.hairSpriteNumber = panelData.colorIndex;
                Color[] colors = panelData.Colors;
                GradientColorKey[] gradientColorKeys = new GradientColorKey[colors.Length];
                for (int i = 0; i < gradientColorKeys.Length; i++)
                {
                    // Key times are (i+1)/n, so three colours get 1/3, 2/3 and 1, each owning an
                    // equal band, and Fixed mode keeps the bands flat instead of blending them.
                    gradientColorKeys[i] = new GradientColorKey(colors[i], (i+1f) / colors.Length);
                }
                Gradient gradient = new Gradient();
                gradient.mode = GradientMode.Fixed;
                gradient.colorKeys = gradientColorKeys;
                spray.sprayGradient = gradient;
                break;
            }
        }
        return spray;
    }

    /// <summary>
    /// Press: decides whether tools may act and records the start point. Release: winds down
    /// effects and sounds. Hold: collects touched strands and runs the active tool. The branches
    /// are exclusive, so a tool first acts on the frame after the press.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            // Presses below the line over the tool strip, or on a selected UI control, belong to
            // the UI; canActiveItem stays false until release.
            if (Input.mousePosition.y < bottomLineUserInteraction)
            {
                canActiveItem = false;
                return;
            }
            EventSystem current = EventSystem.current;
            if (current.currentSelectedGameObject && current.currentSelectedGameObject.GetComponent<Selectable>())
            {
                canActiveItem = false;
                return;
            }
            lastTouchPosition = Input.mousePosition;
            Pupils.Active = true;
            if (currentToggleItemKind == ToggleItemKind.ShowerFaucet)
            {
                face.SetTrigger("Surprised");
            }
        }
        else if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            face.SetTrigger("Idol");
            face.LockIdol = false;
            // Particle systems are stopped first and destroyed after a delay so emitted particles
            // can fade; the scissors effect is destroyed without stopping. Fields are nulled so
            // the next use creates a fresh clone.
            if (changeHairShapeParticlesClone != null)
            {
                changeHairShapeParticlesClone.GetComponent<ParticleSystem>().Stop();
                Destroy(changeHairShapeParticlesClone, 1.5f);
                changeHairShapeParticlesClone = null;
            }

            if (sprayParticlesClone != null)
            {
                sprayParticlesClone.GetComponent<ParticleSystem>().Stop();
                Destroy(sprayParticlesClone, 0.25f);
                sprayParticlesClone = null;
            }

            if (showerParticlesClone != null)
            {
                showerParticlesClone.GetComponent<ParticleSystem>().Stop();
                Destroy(showerParticlesClone, 1f);
                showerParticlesClone = null;
            }
            if (scisorsParticlesClone != null)
            {
                Destroy(scisorsParticlesClone, 0.25f);
                scisorsParticlesClone = null;
            }
            if (hairDrayerParticlesClone != null)
            {
                hairDrayerParticlesClone.GetComponent<ParticleSystem>().Stop();
                Destroy(hairDrayerParticlesClone, 1f);
                hairDrayerParticlesClone = null;
            }
            // Sounds are stopped only if this press was allowed to use a tool, so a tap on the UI
            // doesn't cut off other audio.
            if(canActiveItem)
            {
                OneShotSound.instance.Stop();
                if(currentToggleItemKind == ToggleItemKind.HairDrayer)
                {
                    OneShotSound.instance.Play("Dryer End 2");
                }
            }
            canActiveItem = true;
        }
        else if (Input.GetKey(KeyCode.Mouse0))
        {
            if (!canActiveItem)
                return;

            touchedHair.Clear();
            foreach (GameObject hair in allHairs)
            {
                Vector2 localPoint;
                // Shower only reaches strands whose rect corner lies below the pointer, then tests
                // at the strand's own y under the pointer's x, so water held above a strand hits
                // it as if falling onto it.
                if(currentToggleItemKind == ToggleItemKind.ShowerFaucet)
                {
                    if(Input.mousePosition.y > hair.transform.TransformPoint(hair.GetComponent<RectTransform>().rect.position).y)
                    {
                        localPoint = hair.transform.InverseTransformPoint(new Vector3(Input.mousePosition.x, hair.transform.position.y));
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    localPoint = hair.transform.InverseTransformPoint(Input.mousePosition);
                }
                
                // The razor also needs a Head collider under the pointer, so it only acts on
                // strands over the head.
                if (currentToggleItemKind == ToggleItemKind.Razor)
                {
                    if (hair.GetComponent<Hair>().IsTouchingHair(localPoint) && IsTouchingHead(Input.mousePosition))
                    {
                        touchedHair.Add(hair);
                    }
                }
                else if (hair.GetComponent<Hair>().IsTouchingHair(localPoint))
                {
                    touchedHair.Add(hair);
                }
            }
            switch (currentToggleItemKind)
            {
                case ToggleItemKind.Soap:
                    ApplySoap();
                    break;
                case ToggleItemKind.ShowerFaucet:
                    ApplyShowerFaucet();
                    break;
                case ToggleItemKind.HairDrayer:
                    ApplyHairDrayer();
                    break;
                case ToggleItemKind.Towel:
                    ApplyTowel();
                    break;
                case ToggleItemKind.Comb:
                    ApplyComb();
                    break;
                case ToggleItemKind.Scisors:
                    ApplyScisors();
                    break;
                case ToggleItemKind.HairGrow:
                    ApplyHairGrow();
                    break;
                case ToggleItemKind.Razor:
                    ApplyRazor();
                    break;
                case ToggleItemKind.Shaver:
                    ApplyShaver();
                    break;
                case ToggleItemKind.CurlerSmall:
                    ApplyCurlerSmall();
                    break;
                case ToggleItemKind.CurlerBig:
                    ApplyCurlerBig();
                    break;
                case ToggleItemKind.Straitener:
                    ApplyStraitener();
                    break;
                case ToggleItemKind.HairSpray:
                    ApplyHairSpray();
                    break;
                case ToggleItemKind.None:
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// A zero-direction RaycastAll returns every 2D collider overlapping the point; any one tagged
    /// "Head" counts.
    /// </summary>
    public bool IsTouchingHead(Vector3 position)
    {
        RaycastHit2D[] hit = Physics2D.RaycastAll(position, Vector2.zero);
        foreach (RaycastHit2D item in hit)
        {
            if (item.collider.CompareTag("Head"))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Drags touched strands by the pointer's movement since last frame, then updates
    /// lastTouchPosition so the next delta starts here. The sound starts only if nothing is playing
    /// and something is touched.
    /// </summary>
    void ApplyTowel()
    {
        if (touchedHair.Count > 0 && !OneShotSound.instance.IsPlaying)
        {
            OneShotSound.instance.Play("Towelling Loop");
        }
        foreach (GameObject hair in touchedHair)
        {
            hair.GetComponent<Hair>().DragHair(((Vector2)Input.mousePosition - lastTouchPosition));
        }
        if (touchedHair.Count > 0)
        {
            SortAllHair();
        }
        lastTouchPosition = Input.mousePosition;
    }

    /// <summary>
    /// Same per-frame drag as ApplyTowel with a combing sound; draw order is resorted only when a
    /// strand was moved.
    /// </summary>
    private void ApplyComb()
    {
        if (touchedHair.Count > 0 && !OneShotSound.instance.IsPlaying)
        {
            OneShotSound.instance.Play("Combing");
        }
        foreach (GameObject hair in touchedHair)
        {
            hair.GetComponent<Hair>().DragHair(((Vector2)Input.mousePosition - lastTouchPosition));
        }
        if (touchedHair.Count > 0)
        {
            SortAllHair();
        }

        lastTouchPosition = Input.mousePosition;
    }

    /// <summary>
    /// Applies a curl change to each touched strand; for each one that changed, the face relaxes
    /// and the shared particle effect follows the pointer.
    /// </summary>
    void ApplyCurlerSmall()
    {
        bool isChanged;
        foreach (GameObject hair in touchedHair)
        {
            isChanged = hair.GetComponent<Hair>().SetBiglCurl();
            if (isChanged)
            {
                if(!OneShotSound.instance.IsPlaying)
                {
                    OneShotSound.instance.Play("Big Curl");
                }
                face.SetTrigger("Relaxing");
                PlayChangeHairShapeParticles();
            }
        }
    }

    void ApplyCurlerBig()
    {
        bool isChanged;
        foreach (GameObject hair in touchedHair)
        {
            isChanged = hair.GetComponent<Hair>().SetSmallCurl();
            if (isChanged)
            {
                if(!OneShotSound.instance.IsPlaying)
                {
                    OneShotSound.instance.Play("Small Curl");
                }
                face.SetTrigger("Relaxing");
                PlayChangeHairShapeParticles();
            }
        }
    }

    void ApplyStraitener()
    {
        bool isChanged;
        foreach (GameObject hair in touchedHair)
        {
            isChanged = hair.GetComponent<Hair>().SetStraight();
            if (isChanged)
            {
                if(!OneShotSound.instance.IsPlaying)
                {
                    OneShotSound.instance.Play("Straighten");
                }
                face.SetTrigger("Relaxing");
                PlayChangeHairShapeParticles();
            }
        }
    }

    /// <summary>
    /// Keeps one reused effect instance; its sibling index just after the character draws it over
    /// the character.
    /// </summary>
    void PlayChangeHairShapeParticles()
    {
        if (changeHairShapeParticlesClone == null)
        {
            changeHairShapeParticlesClone = Instantiate(changeHairShapeParticles, Input.mousePosition, Quaternion.identity, screen.transform);
            changeHairShapeParticlesClone.transform.SetSiblingIndex(character.transform.GetSiblingIndex() + 1);
        }
        else
        {
            changeHairShapeParticlesClone.transform.position = Input.mousePosition;
        }
    }

    /// <summary>
    /// Shaves touched strands; each one that changed spawns a falling piece of its previous height
    /// cut at 0. A cut plays the cutting clip once and blocks the loop sound until
    /// StopShaveSoundsForTime clears the flag after the clip's length; without a cut, the loop
    /// plays when nothing else is.
    /// </summary>
    void ApplyShaver()
    {
        bool isChanged;
        bool isCut = false;
        foreach (GameObject hair in touchedHair)
        {
            float prevHeight = hair.GetComponent<RectTransform>().sizeDelta.y;
            isChanged = hair.GetComponent<Hair>().ShaveHair();
            if (isChanged)
            {
                isCut = true;
                face.SetTrigger("Surprised");
                PlayHairCutParticles(hair, prevHeight, 0f);
            }
        }
        if (!stopCutSounds)
        {
            if (isCut)
            {
                stopCutSounds = true;
                OneShotSound.instance.Play("Electric Shaver Cutting");
                StartCoroutine(StopShaveSoundsForTime(OneShotSound.instance.GetSoundLength("Electric Shaver Cutting")));
            }
            else if (!OneShotSound.instance.IsPlaying)
            {
                OneShotSound.instance.Play("Electric Shaver Loop");
            }
        }
    }

    IEnumerator StopShaveSoundsForTime(float time)
    {
        yield return new WaitForSeconds(time);
        stopCutSounds = false;
    }

    /// <summary>
    /// Like the shaver but with a single sound; strands already at zero height don't spawn a
    /// falling piece.
    /// </summary>
    private void ApplyRazor()
    {
        bool isChanged;
        foreach (GameObject hair in touchedHair)
        {
            float prevHeight = hair.GetComponent<RectTransform>().sizeDelta.y;
            isChanged = hair.GetComponent<Hair>().RazorShaveHair();
            if (isChanged)
            {
                if(!OneShotSound.instance.IsPlaying)
                {
                    OneShotSound.instance.Play("Razor Shave");
                }
                face.SetTrigger("Surprised");
                if(prevHeight > 0)
                {
                    PlayHairCutParticles(hair, prevHeight, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Grows each touched strand; a happy face and the sound follow only when GrowHair reports
    /// growth.
    /// </summary>
    void ApplyHairGrow()
    {
        foreach (GameObject hair in touchedHair)
        {
            bool isHairGrown = hair.GetComponent<Hair>().GrowHair();
            if (isHairGrown)
            {
                if(!OneShotSound.instance.IsPlaying)
                {
                    OneShotSound.instance.Play("Lengther");
                }
                face.SetTrigger("Happy");
            }
        }
    }

    /// <summary>
    /// The scissors effect follows the pointer even when nothing is cut. For each cut strand, the
    /// pointer's local y in that strand is passed as the cut height for the falling piece.
    /// </summary>
    private void ApplyScisors()
    {
        if (scisorsParticlesClone == null)
        {
            scisorsParticlesClone = Instantiate(scisorsParticles, screen.transform);
            scisorsParticlesClone.transform.SetSiblingIndex(character.transform.GetSiblingIndex() + 1);
        }
        scisorsParticlesClone.transform.position = Input.mousePosition;

        bool isCut;
        foreach (GameObject hair in touchedHair)
        {
            float prevHeight = hair.GetComponent<RectTransform>().sizeDelta.y;
            isCut = hair.GetComponent<Hair>().CutHair();
            if (isCut)
            {
                if (!OneShotSound.instance.IsPlaying)
                {
                    OneShotSound.instance.PlayEvent("Cut Scissors");
                }
                face.SetTrigger("Surprised");
                float height = hair.transform.InverseTransformPoint(Input.mousePosition).y;
                PlayHairCutParticles(hair, prevHeight, height);
            }
        }
    }

    /// <summary>
    /// Creates a falling piece by cloning the strand at the pointer. Destroy is deferred to the end
    /// of the frame, so childCount doesn't shrink during the loop and the indices stay valid; only
    /// child 1 survives. The clone shows the strand between preHeight and height, spins, drops,
    /// fades over 0.75 s and is removed after 1 s.
    /// </summary>
    void PlayHairCutParticles(GameObject hair, float preHeight, float height)
    {
        GameObject fallHair = Instantiate(hair.gameObject, Input.mousePosition, hair.transform.rotation, screen.transform);
        Destroy(fallHair.transform.GetChild(0).gameObject);
        for (int i = 2; i < fallHair.transform.childCount; i++)
        {
            Destroy(fallHair.transform.GetChild(i).gameObject);
        }
        fallHair.transform.SetSiblingIndex(character.transform.GetSiblingIndex() + 1);
        fallHair.transform.localScale = new Vector3(2, 2, 1);
        fallHair.GetComponent<RectTransform>().sizeDelta = new Vector2(fallHair.GetComponent<RectTransform>().sizeDelta.x, preHeight);
        fallHair.GetComponent<Hair>().SetFillAmount(preHeight, height);
        fallHair.GetComponent<Hair>().SetPivotInFillCenter();
        float randomAngle = UnityEngine.Random.Range(-0.5f, 0.5f);
        // Maps the random value away from zero: negatives become -0.75 to -0.25 and others 0.5 to
        // 1.0, which iTween's RotateBy reads as fractions of a full turn.
        randomAngle = randomAngle < 0 ? randomAngle - 0.25f : randomAngle + 0.5f;
        iTween.RotateBy(fallHair, iTween.Hash("z", randomAngle, "easetype", iTween.EaseType.linear, "time", 0.75f));
        // Drops 500 to 700 units and drifts up to 200 either way.
        iTween.MoveTo(fallHair, iTween.Hash("x", fallHair.transform.position.x + UnityEngine.Random.Range(-200f, 200f),
                                            "y", fallHair.transform.position.y + UnityEngine.Random.Range(-500f, -700f),
                                            "easetype", iTween.EaseType.easeInBack,
                                            "time", 0.75f));
        fallHair.GetComponent<Hair>().FadeOut(0.75f);
        Destroy(fallHair, 1f);
    }

    void ApplyShowerFaucet()
    {
        if(!OneShotSound.instance.IsPlaying)
        {
            OneShotSound.instance.Play("Washing Hair Loop");
        }
        if (showerParticlesClone == null)
        {
            showerParticlesClone = Instantiate(showerParticles, screen.transform);
            showerParticlesClone.transform.SetSiblingIndex(character.transform.GetSiblingIndex() + 1);
        }
        showerParticlesClone.transform.position = Input.mousePosition;
        // Every touched strand is showered, and draw order is resorted since the strands may
        // change.
        foreach (GameObject hair in touchedHair)
        {
            hair.GetComponent<Hair>().Shower();
        }
        if (touchedHair.Count > 0)
        {
            SortAllHair();
        }
    }

    private void ApplySoap()
    {
        if (touchedHair.Count > 0 && !OneShotSound.instance.IsPlaying)
        {
            OneShotSound.instance.Play("Shampooing Loop");
        }
        foreach (GameObject hair in touchedHair)
        {
            hair.GetComponent<Hair>().Soap();
        }
    }

    /// <summary>
    /// The dryer affects every strand, not only touched ones, and resorts every frame.
    /// </summary>
    void ApplyHairDrayer()
    {
        if(!OneShotSound.instance.IsPlaying)
        {
            OneShotSound.instance.Play("Dryer Loop 2");
        }
        face.SetTrigger("HairDry");
        if (hairDrayerParticlesClone == null)
        {
            hairDrayerParticlesClone = Instantiate(hairDrayerParticles, screen.transform);
            hairDrayerParticlesClone.transform.SetSiblingIndex(character.transform.GetSiblingIndex() + 1);
        }
        hairDrayerParticlesClone.transform.position = Input.mousePosition;

        Vector3 diff = Input.mousePosition - faceImage.rectTransform.position;
        // Aims the particle cone by the angle from the face to the pointer plus 135 degrees; a
        // pointer straight right of the face gives atan2 = 0, so 135.
        float rotZ = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 135;
        ParticleSystem.ShapeModule shapeModule = hairDrayerParticlesClone.GetComponent<ParticleSystem>().shape;
        shapeModule.rotation = new Vector3(0, 0, rotZ);
        foreach (GameObject hair in allHairs)
        {
            hair.GetComponent<Hair>().SetHairDrayer();
        }
        SortAllHair();
    }

    void ApplyHairSpray()
    {
        if(!OneShotSound.instance.IsPlaying)
        {
            OneShotSound.instance.Play("Spray Long");
        }
        face.SetTrigger("Surprised");
        // Reads the spray data stored for the current panel by HairSprayItemSwitchToOn.
        SprayData sprayData = sprayDataByPanelIndex[scrollRectSnap.CurrentIndex];
        if (sprayParticlesClone == null)
        {
            sprayParticlesClone = Instantiate(sprayParticles, screen.transform);
            sprayParticlesClone.transform.SetSiblingIndex(character.transform.GetSiblingIndex() + 1);
            ParticleSystem.MainModule main = sprayParticlesClone.GetComponent<ParticleSystem>().main;
            // Particle colour is set only when the clone is created, so a new spray pick takes
            // effect on the next press.
            main.startColor = sprayData.sprayGradient;
        }

        sprayParticlesClone.transform.position = Input.mousePosition;

        foreach (GameObject hair in touchedHair)
        {
            // Sprite number 0 means colouring from the gradient keys; otherwise the strand gets
            // that sprite.
            if (sprayData.hairSpriteNumber == 0)
            {
                GradientColorKey[] keys = sprayData.sprayGradient.colorKeys;
                Color color1 = keys[0].color;
                if (keys.Length == 1)
                {
                    hair.GetComponent<Hair>().SetHairColor(color1);
                }
                else if (keys.Length == 2)
                {
                    Color color2 = keys[1].color;
                    // Two colours alternate by the parity of the truncated local x: x 37.8 gives
                    // 37, odd, so colour2. A negative odd value gives remainder -1, so colour2 as
                    // well.
                    if ((int)hair.transform.localPosition.x % 2 == 0)
                    {
                        hair.GetComponent<Hair>().SetHairColor(color1);
                    }
                    else
                    {
                        hair.GetComponent<Hair>().SetHairColor(color2);
                    }
                }
                else if (keys.Length == 3)
                {
                    Color color2 = keys[1].color;
                    Color color3 = keys[2].color;
                    // With three colours, even x gives colour1; otherwise even y gives colour2 and
                    // odd y colour3.
                    if ((int)hair.transform.localPosition.x % 2 == 0)
                    {
                        hair.GetComponent<Hair>().SetHairColor(color1);
                    }
                    else if ((int)hair.transform.localPosition.y % 2 == 0)
                    {
                        hair.GetComponent<Hair>().SetHairColor(color2);
                    }
                    else
                    {
                        hair.GetComponent<Hair>().SetHairColor(color3);
                    }
                }
                else if (keys.Length > 3)
                {
                    // More than three colours picks a random key per strand on every frame the
                    // spray is held.
                    hair.GetComponent<Hair>().SetHairColor(keys[UnityEngine.Random.Range(0, keys.Length)].color);
                }

            }
            else
            {
                hair.GetComponent<Hair>().SetHairSprite(sprayData.hairSpriteNumber);
            }
        }
    }

    /// <summary>
    /// Pairwise draw-order pass. Strands with zero height or on different layers are skipped. A
    /// later sibling draws on top, and a pair is swapped only when both strands lie in the same
    /// angle band, so mixed orientations keep their order.
    /// </summary>
    void SortAllHair()
    {
        for (int i = 0; i < allHairs.Length; i++)
        {
            for (int j = i + 1; j < allHairs.Length; j++)
            {
                if (allHairs[i].GetComponent<RectTransform>().sizeDelta.y == 0 ||
                    allHairs[j].GetComponent<RectTransform>().sizeDelta.y == 0 ||
                    allHairs[i].GetComponent<Hair>().isFront != allHairs[j].GetComponent<Hair>().isFront)
                {
                    continue;
                }
                float angleA = WrapAngle(allHairs[i].transform.eulerAngles.z);
                float angleB = WrapAngle(allHairs[j].transform.eulerAngles.z);

                // Both near upright: after this, the strand lower on screen has the higher index
                // and draws on top.
                if ((Mathf.Abs(angleA) <= 45 && Mathf.Abs(angleB) <= 45))
                {
                    if (allHairs[i].transform.position.y < allHairs[j].transform.position.y && allHairs[i].transform.GetSiblingIndex() < allHairs[j].transform.GetSiblingIndex())
                    {
                        SwitchSiblingIndex(allHairs[i].transform, allHairs[j].transform);
                    }
                    if (allHairs[i].transform.position.y > allHairs[j].transform.position.y && allHairs[i].transform.GetSiblingIndex() > allHairs[j].transform.GetSiblingIndex())
                    {
                        SwitchSiblingIndex(allHairs[i].transform, allHairs[j].transform);
                    }
                }
                else if (angleA > 45 && angleA < 135 && angleB > 45 && angleB < 135)
                {
                    if (allHairs[i].transform.position.x > allHairs[j].transform.position.x && allHairs[i].transform.GetSiblingIndex() < allHairs[j].transform.GetSiblingIndex())
                    {
                        SwitchSiblingIndex(allHairs[i].transform, allHairs[j].transform);
                    }
                    if (allHairs[i].transform.position.x < allHairs[j].transform.position.x && allHairs[i].transform.GetSiblingIndex() > allHairs[j].transform.GetSiblingIndex())
                    {
                        SwitchSiblingIndex(allHairs[i].transform, allHairs[j].transform);
                    }
                }
                else if (angleA < -45 && angleA > -135 && angleB < -45 && angleB > -135)
                {
                    if (allHairs[i].transform.position.x < allHairs[j].transform.position.x && allHairs[i].transform.GetSiblingIndex() < allHairs[j].transform.GetSiblingIndex())
                    {
                        SwitchSiblingIndex(allHairs[i].transform, allHairs[j].transform);
                    }
                    if (allHairs[i].transform.position.x > allHairs[j].transform.position.x && allHairs[i].transform.GetSiblingIndex() > allHairs[j].transform.GetSiblingIndex())
                    {
                        SwitchSiblingIndex(allHairs[i].transform, allHairs[j].transform);
                    }
                }
                else if (Mathf.Abs(angleA) >= 135 && Mathf.Abs(angleB) >= 135)
                {
                    if (allHairs[i].transform.position.y > allHairs[j].transform.position.y && allHairs[i].transform.GetSiblingIndex() < allHairs[j].transform.GetSiblingIndex())
                    {
                        SwitchSiblingIndex(allHairs[i].transform, allHairs[j].transform);
                    }
                    if (allHairs[i].transform.position.y < allHairs[j].transform.position.y && allHairs[i].transform.GetSiblingIndex() > allHairs[j].transform.GetSiblingIndex())
                    {
                        SwitchSiblingIndex(allHairs[i].transform, allHairs[j].transform);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps an angle into about -180 to 180 so the band checks in SortAllHair work: 300 becomes -60
    /// and 90 stays 90.
    /// </summary>
    float WrapAngle(float angle)
    {
        angle %= 360;
        if (angle > 180)
        {
            angle -= 360;
        }
        else if (angle < -180)
        {
            angle += 360;
        }

        return angle;
    }

    /// <summary>
    /// Swaps two siblings even when they aren't adjacent: with A, B, C, swapping A and C moves A to
    /// 2 (B, C, A), then C to 0 (C, B, A). Each strand's indexBeforeCut is updated to the new
    /// index.
    /// </summary>
    void SwitchSiblingIndex(Transform t1, Transform t2)
    {
        int i = t1.GetSiblingIndex();

        t1.SetSiblingIndex(t2.GetSiblingIndex());
        t2.SetSiblingIndex(i);

        t1.GetComponent<Hair>().indexBeforeCut = t1.GetSiblingIndex();
        t2.GetComponent<Hair>().indexBeforeCut = t2.GetSiblingIndex();
    }

    /// <summary>
    /// Counts a finished game, freezes the face and idle tweens, and loads the next scene in build
    /// order, passing the character along.
    /// </summary>
    public void Snapshot()
    {
        PlayerPrefs.SetInt("finish game", PlayerPrefs.GetInt("finish game", 0) + 1);
        face.FreezeAndSmile();
        iTween.Stop(character);
        iTween.Stop(body);
        ScreenLoader.instance.MoveToScene(SceneManager.GetActiveScene().buildIndex + 1, 0, ScreenTransition.None, character);
    }

    public void HomeScreen()
    {
        // Returns to the scene two build indices back with a half-second slide.
        ScreenLoader.instance.MoveToScene(SceneManager.GetActiveScene().buildIndex - 2, 0.5f, ScreenTransition.Slide);
    }

    void OnDestroy()
    {
        Hair.OnLoadHairResources -= InitHairs;
        PremiumItem.OnPremiumAction -= OnPremiumAction;
        ToggleItem.ToggleSwitchToOnHandler -= ToggleItemSwitchToOn;
        HairSpray.ToggleSpaySwitchToOnHandler -= HairSprayItemSwitchToOn;
        SnapScrollRect.MoveToPanelHandler -= MoveToPanel;
    }

    /// <summary>
    /// Spray settings for one panel; hairSpriteNumber 0 selects gradient colouring and
    /// sprayGradient holds its colours.
    /// </summary>
    private struct SprayData
    {
        public int hairSpriteNumber;
        public Gradient sprayGradient;
    }
}
