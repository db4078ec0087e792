/*
 * One promo-game banner: MoreGames fills a template with a game's data and clones it, each clone
 * sizes and places itself by index, and its button either launches the installed game or opens its
 * store page. The index also links back to the manager's active promo list, which is reread when
 * the app pauses or resumes to refresh the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class WideBanner : MonoBehaviour
{
    [SerializeField]
    Text ribbonText;
    [SerializeField]
    Image btnGetFreeImage;
    [SerializeField]
    Text btnGetFreeText;
    [SerializeField]
    Text gameTitle;
    [SerializeField]
    Image bannerImage;

    [SerializeField]
    Sprite[] btnGetFreeSprites;

    [HideInInspector]
    public int bannerIndex;
    [HideInInspector]
    public string googlePlayPackage;
    [HideInInspector]
    public string amazonAppsPackage;

    /// <summary>
    /// Height to width ratio: a 1000-wide banner becomes 361 tall.
    /// </summary>
    public const float WIDE_BANNER_RATIO = 0.361f;
    const float HEADR_OFFSET = -360;
    public const float BANNER_SPACE = 30;

    private void Awake()
    {
        RectTransform bannerTransform = GetComponent<RectTransform>();
        bannerTransform.sizeDelta = new Vector2(bannerTransform.sizeDelta.x, bannerTransform.rect.width * WIDE_BANNER_RATIO);

        RectTransform topBannerTransform = bannerTransform.GetChild(0).GetComponent<RectTransform>();

        // Slot by index, with a 361-tall first child: index 0 centres at -360 - 180.5 - 30 =
        // -570.5, index 1 at -961.5, so slots are 391 apart.
        bannerTransform.anchoredPosition = new Vector2(bannerTransform.anchoredPosition.x, HEADR_OFFSET - (bannerIndex + 0.5f) * topBannerTransform.rect.height - (bannerIndex + 1) * BANNER_SPACE);
    }

    /// <summary>
    /// Writes the data into this template first, then clones it; the copy carries the serialized
    /// values, so its Awake already sees the right bannerIndex.
    /// </summary>
    public void Instantiate(Sprite bannerImage, string gameTitle, string ribbonText, string googlePlayPackage, string amazonAppsPackage, bool isInstalled, int bannerIndex, Transform parent)
    {
        this.bannerIndex = bannerIndex;
        this.googlePlayPackage = googlePlayPackage;
        this.amazonAppsPackage = amazonAppsPackage;
        this.bannerImage.sprite = bannerImage;
        this.gameTitle.text = gameTitle;
        this.ribbonText.text = ribbonText;

        // The second sprite marks an installed game and the first a game still to get; the label
        // follows the same choice.
        btnGetFreeImage.sprite = isInstalled ? btnGetFreeSprites[1] : btnGetFreeSprites[0];
        btnGetFreeText.text = isInstalled ? LocalizationManager.instance.GetLocalizedValue("play_now") : LocalizationManager.instance.GetLocalizedValue("get_free");
        Instantiate(this.gameObject, parent);
    }

    /// <summary>
    /// Runs as a coroutine on both pause and resume; after 0.1 s it reads the game's current
    /// install state and redraws the button.
    /// </summary>
    System.Collections.IEnumerator OnApplicationPause(bool pause)
    {
        yield return new WaitForSeconds(0.1f);

        GameParam promoGameData = MoreGamesManger.instance.ActivePromoGames[bannerIndex];


        btnGetFreeImage.sprite = promoGameData.isInstalled ? btnGetFreeSprites[1] : btnGetFreeSprites[0];
        btnGetFreeText.text = promoGameData.isInstalled ? LocalizationManager.instance.GetLocalizedValue("play_now") : LocalizationManager.instance.GetLocalizedValue("get_free");
    }
    public void TapOnBanner()
    {
        if (MoreGamesManger.instance.ActivePromoGames[bannerIndex].isInstalled)
        {
            LunchApp();
        }
        else
        {
            OpenInStore();
        }
    }

    private void LunchApp()
    {
        // Asks the Android package manager for the game's launch intent and starts it from the
        // current Unity activity.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        string packageName = GetAppPackage();
        AndroidJavaObject launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
        ca.Call("startActivity", launchIntent);
    }

    string GetAppPackage()
    {
        // The same installer check as OpenInStore picks which store's package name is used.
        if (Application.installerName == "com.amazon.venezia" || Application.installerName == "Amazon App Store")
        {
            return amazonAppsPackage;
        }
        return googlePlayPackage;
    }

    void OpenInStore()
    {
        string appPackageName = GetAppPackage();

        if (Application.installerName == "com.amazon.venezia" || Application.installerName == "Amazon App Store")
        {
            // The store opening is handed as an action to the parental-control opener instead of
            // running here; if the app-store scheme throws, the web address is used.
            WindowManager.instance.OpenPerentalControlWithAction(() =>
            {
                try
                {
                    Application.OpenURL("amzn://apps/android?p=" + appPackageName);
                }
                catch
                {
                    Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=" + appPackageName);
                }
            });
        }
        else
        {
            WindowManager.instance.OpenPerentalControlWithAction(() =>
            {
                try
                {
                    Application.OpenURL("market://details?id=" + appPackageName);
                }
                catch
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=" + appPackageName);
                }
            });
        }
    }
}
