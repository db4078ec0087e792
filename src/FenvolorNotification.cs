/*
 * Shows a popup window that scales in, closes itself three seconds later by shrinking, and then
 * deactivates its GameObject instead of destroying it, so re-enabling the object replays the same
 * open-and-auto-close cycle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FenvolorNotification : MonoBehaviour
{
    [SerializeField]
    GameObject window;
    public Text massage;

    /// <summary>
    /// Set in Start; OnEnable fires before Start on first activation, so this guard keeps it from
    /// animating before startScale is captured.
    /// </summary>
    bool isStart;

    Vector3 startScale = Vector3.zero;

    private void Start()
    {
        isStart = true;
        startScale = window.transform.localScale;
        WindowOpenAnim();
        Invoke("CloseWindow", 3);
    }

    private void OnEnable()
    {
        if (!isStart)
            return;

        WindowOpenAnim();
        Invoke("CloseWindow", 3);
    }

    public void CloseWindow()
    {
        StartCoroutine(WindowCloseAnim());
    }

    private void WindowOpenAnim()
    {
        window.transform.localScale = Vector3.zero;
        iTween.ScaleTo(window, iTween.Hash("scale", startScale, "time", 0.5f, "easeType", "easeOutBack"));
    }

    private IEnumerator WindowCloseAnim()
    {
        iTween.ScaleTo(window, iTween.Hash("scale", new Vector3(0, 0, 1), "time", 0.5f, "easeType", "easeInBack"));
        yield return new WaitWhile(() => window.GetComponent<iTween>());
        gameObject.SetActive(false);
    }
}
