/*
 * Base for scene controllers that tracks the banner state; PrepareForBannerView returns true only
 * on a change, so overrides shift the layout once.
 */
using UnityEngine;
public abstract class GameScene : MonoBehaviour
{
    [HideInInspector]
    public bool bannerDisplayState;

    public abstract bool NeedToDisplayBanner();
    public virtual bool PrepareForBannerView(bool displayBanner)
    {
        if (displayBanner != bannerDisplayState)
        {
            bannerDisplayState = displayBanner;
            return true;
        }
        return false;
    }
}
