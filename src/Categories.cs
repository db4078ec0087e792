using UnityEngine;
using UnityEngine.U2D;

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

    private void Start()
    {
    }

    public void ItemTapped(GameObject categoryButton)
    {
    }

    public void OnPremiumAction(string itemKey, int itemID)
    {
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
