/*
 * Locks an item behind a rewarded video, an interstitial ad or a purchase, and shows an indicator
 * sprite for the gate that applies. The indicator is refreshed in Start, when ad load state
 * changes and after a purchase succeeds. It is hidden whenever the "purchase" pref is 1. OnClick
 * chooses the gate the same way. When the ad calls back through transitionAction, or the user owns
 * the purchase, OnRewarded raises the static OnPremiumAction with the item's key and ID. All three
 * subscriptions are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PremiumItem : MonoBehaviour
{

    private UnityEvent transitionAction;

    [SerializeField]
    private GameObject indicator;
    [SerializeField]
    public int itemID;
    [SerializeField]
    public string itemKey;

    [SerializeField]
    public IndicatorKind defaultIndicatorKind;

    /// <summary>
    /// Indexed by (int)IndicatorKind for every kind except None, so the order of these paths has to
    /// match the enum's numeric values.
    /// </summary>
    private static readonly string[] indicatorSpritesPaths = {
		"CommonArt/lockIconVideo",
		"CommonArt/lockIconInterstitial",
		"CommonArt/lockIconPremium"
	};

    /// <summary>
    /// A cache shared by all instances; each sprite is loaded from Resources the first time any
    /// item needs it.
    /// </summary>
    private static readonly Sprite[] indicatorSprites = new Sprite[3];

    public delegate void PremiumActionHandler(string itemKey, int itemID);
    public static event PremiumActionHandler OnPremiumAction;

    void Awake()
    {
        AdsManager.RewardedVideoLoadStateHandler += HandleOnRewardedVideoLoadStateChanaged;
        AdsManager.InterstitialLoadStateHandler += HandleOnInterstitialLoadStateChanaged;
    }


    // Use this for initialization
    void Start()
    {
        // Wraps OnRewarded so that the ad manager can call back once the ad ends. Owners of the
        // purchase trigger it directly.
        this.transitionAction = new UnityEvent();
        this.transitionAction.AddListener(delegate {
            this.OnRewarded();
        });
        this.SyncIndicatorSprite();
        Purchaser.PurchaseSuccessHandler += PurchaseSuccess;
    }

    public void SyncIndicatorSprite()
    {
        // A value of 1 means everything is unlocked, so no indicator is shown.
        if (PlayerPrefs.GetInt("purchase", 0) == 1)
        {
            indicator.SetActive(false);
            return;
        }
        IndicatorKind kind = GetIndicatorKind();
        if (kind == IndicatorKind.None)
        {
            indicator.SetActive(false);
        }
        else
        {
            if (indicatorSprites[(int)kind] == null)
            {
                Debug.Log("Load " + indicatorSpritesPaths[(int)kind]);
                indicatorSprites[(int)kind] = Resources.Load<Sprite>(indicatorSpritesPaths[(int)kind]);
            }
            indicator.GetComponent<Image>().sprite = indicatorSprites[(int)kind];
        }
    }

    private IndicatorKind GetIndicatorKind() {
        // With no rewarded-video object, every locked item falls back to Purchase. This also keeps
        // the switch below from calling IsLoaded on it.
        if (defaultIndicatorKind != IndicatorKind.None && AdsManager.instance.RewardBasedVideo == null) {
            return IndicatorKind.Purchase;
        }
        switch (defaultIndicatorKind)
        {
            case IndicatorKind.Video:
                // A Video item shows an interstitial only when the rewarded video reported no
                // fill. For example, an item with a loaded interstitial whose video is merely
                // still loading still gets Purchase.
                if (AdsManager.instance.RewardBasedVideo.IsLoaded())
                    return IndicatorKind.Video;
                else if (AdsManager.instance.Interstitial.IsLoaded() && AdsManager.instance.IsRewardedVideoNoFill)
                    return IndicatorKind.Ad;
                else
                    return IndicatorKind.Purchase;
            case IndicatorKind.Ad:
                if (AdsManager.instance.Interstitial.IsLoaded())
                    return IndicatorKind.Ad;
                else
                    return IndicatorKind.Purchase;
            case IndicatorKind.None:
                return IndicatorKind.None;
            // Any kind not listed above counts as Purchase.
            default:
                return IndicatorKind.Purchase;
        }
    }

    private void PurchaseSuccess()
    {
        this.SyncIndicatorSprite();
    }

    public void OnClick()
    {
        if (PlayerPrefs.GetInt("purchase", 0) == 1)
        {
            transitionAction.Invoke();
            return;
        }
        IndicatorKind kind = this.GetIndicatorKind();
        switch (kind)
        {
            case IndicatorKind.Video:
                AdsManager.instance.ShowRewardVideo(transitionAction);
                break;
            case IndicatorKind.Ad:
                AdsManager.instance.ShowInterstitial(transitionAction);
                break;
            case IndicatorKind.Purchase:
                // Both routes pass through parental control. The setting chooses between opening
                // the shop window and starting the non-consumable purchase directly.
                if (SettingsManager.s.showShopWindow)
                {
                    WindowManager.instance.OpenWindowWithPerentalControl("Shop");
                }
                else
                {
                    WindowManager.instance.OpenPerentalControlWithAction(() =>
                    {
                        Purchaser.instance.BuyNonConsumable();
                    });
                }
                break;
        }
    }

    public void OnRewarded()
    {
        Debug.Log("onRewarded");
        // The event is null when nothing has subscribed, so it is raised only when there are
        // listeners.
        if (PremiumItem.OnPremiumAction != null)
        {
            PremiumItem.OnPremiumAction(this.itemKey, this.itemID);
        }
    }

    void HandleOnRewardedVideoLoadStateChanaged()
    {
        this.SyncIndicatorSprite();
    }

    void HandleOnInterstitialLoadStateChanaged()
    {
        this.SyncIndicatorSprite();
    }

    void OnDestroy()
    {
        Purchaser.PurchaseSuccessHandler -= PurchaseSuccess;
        AdsManager.RewardedVideoLoadStateHandler -= HandleOnRewardedVideoLoadStateChanaged;
        AdsManager.InterstitialLoadStateHandler -= HandleOnInterstitialLoadStateChanaged;
    }
}
