/*
 * Home scene controller: button presses open windows or load the next scene, and banner changes
 * move and scale the layout.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HomeManager : GameScene
{
    [SerializeField]
    private GameObject forParentsButton;
    [SerializeField]
    private GameObject rateUsButton;
    [SerializeField]
    private GameObject logo;
    [SerializeField]
    private GameObject presenter;

    private Vector3 logoOriginalScale;

    public override bool NeedToDisplayBanner()
    {
        return true;
    }
    /// <summary>
    /// Offsets are added when the banner appears and subtracted when it hides, so each pair cancels
    /// out. The base check keeps a repeated call with the same state from shifting the layout
    /// twice.
    /// </summary>
    public override bool PrepareForBannerView(bool displayBanner)
    {
        if (!base.PrepareForBannerView(displayBanner))
        {
            return false;
        }
        Vector2 bannerSize = AdsManager.instance.GetBannerViewSize();
        if (rateUsButton)
        {
            // For a 100 unit banner, showing it moves the buttons down by 100 and hiding it moves
            // them back up by 100.
            rateUsButton.transform.localPosition += new Vector3(0, displayBanner ? -bannerSize.y : bannerSize.y);
        }
        forParentsButton.transform.localPosition += new Vector3(0, displayBanner ? -bannerSize.y : bannerSize.y);

        // Aspect is width over height: 1080x2160 gives 0.5 (very tall branch), 1080x1920 gives
        // 0.5625 (tall branch), and 3:4 gives 0.75 (last branch).
        if (Camera.main.aspect <= 0.5f)
        {
            Debug.Log("very tall");
            logo.transform.localPosition += new Vector3(0, displayBanner ? -100 : 100);
        }
        else if (Camera.main.aspect <= 0.625f)
        {
            Debug.Log("tall");
            logo.transform.localScale *= displayBanner ? 0.9f : 1 / 0.9f;
            logo.transform.localPosition += new Vector3(0, displayBanner ? -70 : 70);
        }
        else
        {
            Debug.Log("not tall");
            // Multiplying by 0.77 on show and by 1/0.77 on hide restores the original scale.
            logo.transform.localScale *= displayBanner ? 0.77f : 1 / 0.77f;
            logo.transform.localPosition += new Vector3(0, displayBanner ? -135 : 135);
            presenter.transform.localScale *= displayBanner ? 0.9f : 1 / 0.9f;
        }
        return true;
    }

    public void PressPlayButton()
    {
        // Play loads the scene that comes right after this one in build order.
        ScreenLoader.instance.MoveToScene(SceneManager.GetActiveScene().buildIndex + 1, 0.5f, ScreenTransition.Slide);
    }
    public void PressMoreGamesButton()
    {
        WindowManager.instance.OpenWindow("MoreGames");
    }
    public void PressShopButton()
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
    public void PressForParentsButton()
    {
        WindowManager.instance.OpenWindowWithPerentalControl("ForParents");
    }
}
