using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class Categories : Window
{
    [SerializeField]
    private GameObject window;

    [SerializeField]
    private SpriteAtlas categoryIcons;
    private const string iconsNamesPrefix = "category_icon_{0}";

    [SerializeField]
    private GameObject item;

    /// <summary>
    /// Paired with removal in OnDestroy to keep the static event free of destroyed windows.
    /// </summary>
    private void Awake()
    {
        PremiumItem.OnPremiumAction += OnPremiumAction;
    }

    /// <summary>
    /// One item per panel of the strip, in strip order, with its icon; the panels still locked get
    /// their item's premium lock.
    /// </summary>
    private void Start()
    {
        for (int i = 0; i < GamePlayManager.instance.scrollRectSnap.itemCount; i++)
        {
            GameObject categoryButton = Instantiate(item, window.transform);
            categoryButton.GetComponent<Image>().sprite = categoryIcons.GetSprite(string.Format(iconsNamesPrefix, i));
            PremiumItem premiumItem = categoryButton.GetComponent<PremiumItem>();
            premiumItem.itemKey = "category";
            premiumItem.itemID = i;
            if (!GamePlayManager.instance.LockedPanels.Contains(i))
            {
                premiumItem.defaultIndicatorKind = IndicatorKind.None;
            }
            categoryButton.GetComponent<Button>().onClick.AddListener(() => ItemTapped(categoryButton));
        }
    }

    /// <summary>
    /// Lands the strip on the tapped item's panel through the snap, so the index, the dots, the sound
    /// and the current tool follow. A locked panel then starts its premium flow, and the window
    /// closes on the reward.
    /// </summary>
    public void ItemTapped(GameObject categoryButton)
    {
        int panelIndex = categoryButton.transform.GetSiblingIndex();
        SnapScrollRect scrollRectSnap = GamePlayManager.instance.scrollRectSnap;
        ScrollRect scrollRect = scrollRectSnap.GetComponent<ScrollRect>();
        scrollRect.velocity = Vector2.zero;
        scrollRect.horizontalNormalizedPosition = panelIndex / (scrollRectSnap.itemCount - 1f);
        scrollRectSnap.DragEnd();
        if (GamePlayManager.instance.LockedPanels.Contains(panelIndex))
        {
            categoryButton.GetComponent<PremiumItem>().OnClick();
        }
        else
        {
            CloseWindow();
        }
    }

    public void OnPremiumAction(string itemKey, int itemID)
    {
        if (itemKey == "category")
        {
            CloseWindow();
        }
    }

    public void TapOnRemoveAds()
    {
        if (SettingsManager.s.showShopWindow)
        {
            WindowManager.instance.OpenWindowWithPerentalControl("Shop");
        }
        else
        {
            WindowManager.instance.OpenPerentalControlWithAction(() => { Purchaser.instance.BuyNonConsumable(); });
        }
    }

    /// <summary>
    /// Ends the close straight after the base call, so there is no closing animation wait.
    /// </summary>
    public override void CloseWindow()
    {
        base.CloseWindow();
        CloseWindowEnd();
    }

    public void OnDestroy()
    {
        PremiumItem.OnPremiumAction -= OnPremiumAction;
    }
}
