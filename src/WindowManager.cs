using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Keeps one persistent instance whose transform holds the open windows, the parental gate and the
/// notification, above the scenes.
/// </summary>
public class WindowManager : MonoBehaviour
{
    public static WindowManager instance;

    [SerializeField]
    private Name_Window windows;
    [SerializeField]
    private ParentalControl parentalControl;
    [SerializeField]
    private FenvolorNotification notification;
    [SerializeField]
    private string hideSoundName;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    public void OpenWindow(string windowName)
    {
        windows[windowName].OpenWindow();
    }

    /// <summary>
    /// The window opens only after the right answer to the parental question.
    /// </summary>
    public void OpenWindowWithPerentalControl(string windowName)
    {
        OpenPerentalControlWithAction(() => { OpenWindow(windowName); });
    }

    public void OpenPerentalControlWithAction(UnityAction action)
    {
        StartCoroutine(parentalControl.Init(action));
    }

    public void OpenNotification(string message)
    {
        Debug.Log("Notification: " + message);
        notification.massage.text = message;
        notification.gameObject.SetActive(true);
    }

    public void PlayHideSound()
    {
        OneShotSound.instance.Play(hideSoundName);
    }
}
