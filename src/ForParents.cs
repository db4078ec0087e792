/*
 * A parents' window that floats a header copy once its scroll content passes a threshold, resets
 * scrolling and destroys itself on close, and offers purchase restore, store rating and a privacy
 * page. Opening and closing go through the Window base, which clones the window and toggles the ad
 * banner.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class ForParents : Window
{
    public ScrollRect scrollRect;
    RectTransform scrollContent;
    [SerializeField]
    GameObject headerPopUp;
    GameObject headerPopUpClone;
    const float headerPopUpDistanceFromTop = 228;


    private void Awake()
    {
    }

    void Start()
    {
        scrollContent = scrollRect.content;
    }

    /// <summary>
    /// Keeps at most one header clone: with content scrolled to y 230 a clone is made under the
    /// viewport and its second child's button closes the window; back below 228, e.g. y 100, the
    /// clone is destroyed.
    /// </summary>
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
        // 1 is the top of the scroll range, so a reopened clone starts at the top.
        scrollRect.verticalNormalizedPosition = 1;
        CloseWindowEnd();
    }


    public void RestorePurchases()
    {
        Purchaser.instance.RestorePurchases();
    }

    public void RateApp()
    {
        string package = Application.identifier;
        // The installer name selects the store; if opening the app-store scheme throws, the web
        // address for the same package is opened.
        if (Application.installerName == "com.amazon.venezia" || Application.installerName == "Amazon App Store")
        {
            try
            {
                Application.OpenURL("amzn://apps/android?p=" + package);
            }
            catch
            {
                Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=" + package);
            }
        }
        else
        {
            try
            {
                Application.OpenURL("market://details?id=" + package);
            }
            catch
            {
                Application.OpenURL("https://play.google.com/store/apps/details?id=" + package);
            }
        }
    }

    public void PrivacyPolicy()
    {
        Application.OpenURL("https://www.kidsgames.example/privacy-policy");
    }
}
