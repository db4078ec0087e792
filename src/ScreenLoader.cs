using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps one persistent instance that moves between scenes, at once or behind its sliding cover,
/// and can carry one object over into the next scene.
/// </summary>
public class ScreenLoader : MonoBehaviour
{
    public static ScreenLoader instance;

    public delegate void EndLoadingScreen(GameObject movedObject);

    /// <summary>
    /// Raised in the new scene after its Awake calls, with the object carried over (or null).
    /// </summary>
    public static event EndLoadingScreen OnEndLoadingScreenCallback;

    /// <summary>
    /// Full-screen cover that slides over the screen while the scene changes.
    /// </summary>
    [SerializeField]
    private RectTransform cover;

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

    /// <summary>
    /// A moved object is taken out of its scene and kept through the load.
    /// </summary>
    public void MoveToScene(int sceneIndex, float time, ScreenTransition transition, GameObject movedObject = null)
    {
        if (movedObject != null)
        {
            movedObject.transform.SetParent(null);
            DontDestroyOnLoad(movedObject);
        }
        StartCoroutine(Move(sceneIndex, time, transition, movedObject));
    }

    private IEnumerator Move(int sceneIndex, float time, ScreenTransition transition, GameObject movedObject)
    {
        if (transition == ScreenTransition.Slide)
        {
            // The cover comes in from the right edge and covers the screen in the given time.
            cover.gameObject.SetActive(true);
            cover.anchoredPosition = new Vector2(cover.rect.width, 0f);
            yield return Slide(0f, time);
        }

        SceneManager.LoadScene(sceneIndex);
        // The scene is replaced on the next frame, so after this wait its Awake calls have run.
        yield return null;

        if (OnEndLoadingScreenCallback != null)
        {
            OnEndLoadingScreenCallback(movedObject);
        }

        if (transition == ScreenTransition.Slide)
        {
            // The cover goes on out to the left and is hidden again.
            yield return Slide(-cover.rect.width, time);
            cover.gameObject.SetActive(false);
        }
    }

    private IEnumerator Slide(float x, float time)
    {
        iTween.MoveTo(cover.gameObject, iTween.Hash("x", x, "time", time, "easetype", iTween.EaseType.easeInOutSine, "islocal", true));
        yield return new WaitWhile(() => cover.GetComponent<iTween>());
    }
}
