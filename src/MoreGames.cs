/*
 * Builds one promo banner per active promo game into a scroll list, then enlarges the scroll
 * content so every banner can be reached. Awake clones and counts the banners, Start measures the
 * content's first two children to size it, and the floating header and close path work as in the
 * parents' window.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreGames : Window
{
    public ScrollRect scrollRect;
    RectTransform scrollContent;
    [SerializeField]
    GameObject headerPopUp;
    GameObject headerPopUpClone;
    const float headerPopUpDistanceFromTop = 228;

    [SerializeField]
    WideBanner wideBanner;

    /// <summary>
    /// Static, so it is reset in Awake before counting; its final value is the number of banners
    /// Start lays out.
    /// </summary>
    static int bannerCount;


    private void Awake()
    {
        scrollContent = scrollRect.content;
        bannerCount = 0;
        foreach (GameParam game in MoreGamesManger.instance.ActivePromoGames)
        {
            // Passes the running count as the banner's index, which the banner uses for its
            // vertical slot and to look its game up again.
            wideBanner.Instantiate(Resources.Load<Sprite>(game.bannerImagePath), game.gameTitle, LocalizationManager.instance.GetLocalizedValue(game.ribbonTitle.ToString()), game.googlePlayPackage, game.amazonAppsPackage, game.isInstalled, bannerCount, scrollContent.transform);
            bannerCount++;
        }
    }

    void Start()
    {
        float topBannerHeight = scrollContent.GetChild(0).GetComponent<RectTransform>().rect.height;
        float BannerHeight = 0;
        if (scrollContent.childCount > 1)
            BannerHeight = scrollContent.GetChild(1).GetChild(0).GetComponent<RectTransform>().rect.height;
        // With a 400 top banner, 361-tall banners and three of them: 30 + 400 + 3 × (361 + 30) =
        // 1603.
        float scrollContentHeight = WideBanner.BANNER_SPACE + topBannerHeight + (bannerCount * (BannerHeight + WideBanner.BANNER_SPACE));
        float defaultHeight = scrollContent.rect.height;

        float contentHeight = scrollContentHeight - defaultHeight;

        // Height only grows: against a 1000 default, 1603 gives 603, kept only if larger than the
        // current sizeDelta.y.
        scrollContent.sizeDelta = new Vector2(scrollContent.sizeDelta.x, contentHeight > scrollContent.sizeDelta.y ? contentHeight : scrollContent.sizeDelta.y);
    }

    public void HundleHeader(Vector2 scrollValue)
    {
        if (headerPopUpClone)
        {
            if (scrollContent.anchoredPosition.y < headerPopUpDistanceFromTop)
            {
                Destroy(headerPopUpClone);
            }
        }

        if (!headerPopUpClone)
        {
            if (scrollContent.anchoredPosition.y >= headerPopUpDistanceFromTop)
            {
                headerPopUpClone = Instantiate(headerPopUp, scrollContent.parent);
                headerPopUpClone.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() => CloseWindow());
            }
        }
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        scrollRect.verticalNormalizedPosition = 1;
        CloseWindowEnd();
    }
}
