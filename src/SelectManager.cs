/*
 * Character select scene: picking a character, directly or after a premium unlock, saves its index
 * and loads the next scene. Banner changes shift the back button and the album.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectManager : GameScene
{
    [SerializeField]
    private GameObject backButton;
    [SerializeField]
    private GameObject album;
    [SerializeField]
    private string soundEventName;

    private void Awake()
    {
        PremiumItem.OnPremiumAction += OnPremiumAction;
    }
    public override bool NeedToDisplayBanner()
    {
        return true;
    }
    public override bool PrepareForBannerView(bool displayBanner)
    {
        if (!base.PrepareForBannerView(displayBanner))
        {
            return false;
        }
        Vector2 bannerSize = AdsManager.instance.GetBannerViewSize();
        backButton.transform.localPosition += new Vector3(0, displayBanner ? -bannerSize.y : bannerSize.y);
        // The album moves by half the banner height, capped at 60: a 150 unit banner moves it down
        // 60, and a 50 unit one moves it down 25.
        album.transform.localPosition += new Vector3(0, displayBanner ? -Mathf.Min(120f, bannerSize.y) / 2f : Mathf.Min(120f, bannerSize.y) / 2f);

        if (Camera.main.aspect <= 0.5f)
        {
            Debug.Log("very tall");
        }
        else if (Camera.main.aspect <= 0.625f)
        {
        }
        else
        {
            Debug.Log("not tall");
            // On wider screens the album is lifted 40 units back up and shrunk by 0.93, so with a
            // 150 unit banner its net drop is 20.
            album.transform.localPosition += new Vector3(0, displayBanner ? 40 : -40);
            album.transform.localScale *= displayBanner ? 0.93f : (1 / 0.93f);
        }
        return true;
    }
    public void BackScreen()
    {
        ScreenLoader.instance.MoveToScene(SceneManager.GetActiveScene().buildIndex - 1, 0.5f, ScreenTransition.Slide);
    }
    public void SeletCharacter(int index)
    {
        OneShotSound.instance.PlayEvent(soundEventName);
        // The chosen index is stored in PlayerPrefs under the character index key before the next
        // scene in build order loads.
        PlayerPrefs.SetInt("character index", index);
        ScreenLoader.instance.MoveToScene(SceneManager.GetActiveScene().buildIndex + 1, 0.5f, ScreenTransition.Slide);
    }
    public void OnPremiumAction(string itemKey, int itemID)
    {
        // Any premium action raised while this scene is live selects the character with that
        // item's ID, whatever its itemKey.
        SeletCharacter(itemID);
    }
    private void OnDestroy()
    {
        PremiumItem.OnPremiumAction -= OnPremiumAction;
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
}
