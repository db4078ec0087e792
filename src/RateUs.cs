/*
 * A rate prompt that scales its inner window in on start and, on any close, plays the close sound,
 * shrinks the window and only then restores the ad banner and destroys itself. Users can rate,
 * which opens the store page and closes, or opt out for good, which stores a flag and raises a
 * static event first.
 */
using UnityEngine;

public class RateUs : Window
{
    [SerializeField]
    GameObject window;

    Vector3 startScale = Vector3.zero;

    private void Start()
    {
        startScale = window.transform.localScale;
        WindowOpenAnim();
    }

    public delegate void HideRateUs();
    public static event HideRateUs HideRateUsHandler;

    public override void CloseWindow()
    {
        base.CloseWindow();
        StartCoroutine(WindowCloseAnim());
    }

    public void HideRateUsForever()
    {
        // Written before the event fires, so any listener that reads this key already sees it set.
        PlayerPrefs.SetInt("hide rate us forever", 1);
        if (HideRateUsHandler != null)
            HideRateUsHandler();
        CloseWindow();
    }

    public void RateApp()
    {
        string package = Application.identifier;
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
        CloseWindow();
    }

    private void WindowOpenAnim()
    {
        window.transform.localScale = Vector3.zero;
        iTween.ScaleTo(window, iTween.Hash("scale", startScale, "time", 0.5f, "easeType", "easeOutBack"));
    }

    private System.Collections.IEnumerator WindowCloseAnim()
    {
        iTween.ScaleTo(window, iTween.Hash("scale", new Vector3(0, 0, 1), "time", 0.5f, "easeType", "easeInBack"));
        // iTween's component stays on the window while the tween runs, so waiting on it holds the
        // teardown until the shrink ends.
        yield return new WaitWhile(() => window.GetComponent<iTween>());
        CloseWindowEnd();
    }
}
