/*
 * Shows the rate-us button with a localized sprite only when saved counters in PlayerPrefs allow
 * it, and otherwise destroys its parent object. It also removes itself when RateUs raises its
 * static hide event, subscribing in Awake and unsubscribing in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Set on rate us button icon.
/// </summary>
[RequireComponent(typeof(Image))]
public class RateUsButton : MonoBehaviour
{
    void Awake()
    {
        RateUs.HideRateUsHandler += HideRateUsButton;
    }

    void Start()
    {
        // if do not use hide button
        if (PlayerPrefs.GetInt("hide rate us forever", 0) == 0)
        {
            // && binds tighter than ||, so a purchase alone shows the button; with "app launch" 1,
            // "finish game" 1 and no purchase it is hidden.
            if (PlayerPrefs.GetInt("app launch", 0) >= 1 && PlayerPrefs.GetInt("finish game", 0) >= 2 || PlayerPrefs.GetInt("purchase", 0) == 1)
            {
                Image buttonImage = GetComponent<Image>();
                string imageName = LocalizationManager.instance.GetLocalizedValue("btRate");
                buttonImage.sprite = Resources.Load<Sprite>("CommonArt/" + imageName);
                
            }
            else
            {
                HideRateUsButton();
            }
        }
        else
        {
            HideRateUsButton();
        }
    }

    void HideRateUsButton()
    {
        // Destroys the parent, taking the whole button container with it.
        Destroy(transform.parent.gameObject);
    }


    public void PressRateUsButton()
    {
        WindowManager.instance.OpenWindowWithPerentalControl("RateUs");
    }



    void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling into a destroyed object.
        RateUs.HideRateUsHandler -= HideRateUsButton;
    }
}
