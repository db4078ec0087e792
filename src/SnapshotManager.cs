/*
 * End-of-game snapshot scene. Start may open the more games window on some sessions, plays the
 * start sound and runs a white flash. When the screen loader finishes, the object it carried over
 * is placed inside the frame, and the frame and buttons animate in. The snapshot button hides the
 * buttons, captures the rendered screen and saves it to the gallery. On success it flashes, shows
 * a check icon and shrinks the snapshot button away.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SnapshotManager : GameScene
{
    [SerializeField]
    private GameObject snapshotButton;
    [SerializeField]
    private GameObject playAginButton;
    [SerializeField]
    private GameObject rateUsButton;
    [SerializeField]
    private GameObject whiteScreen;
    [SerializeField]
    private Canvas mainCanvas;
    [SerializeField]
    private GameObject vIcon;
    [SerializeField]
    private GameObject frame;
    [SerializeField]
    private Transform characterAnimFrame;
    [SerializeField]
    private RectTransform moreGamesButton;

    public string vSoundName;
    public string snapshotStartEvent;

    [SerializeField]
    private Transform screen;

    private Vector3 moreGamesStratPos;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so a destroyed scene no longer receives
        // the loader's static callback.
        ScreenLoader.OnEndLoadingScreenCallback += OnEndLoadingScreen;
    }
    private void Start()
    {
        if (MoreGamesManger.instance.showPopApp)
        {
            PopUp();
        }
        OneShotSound.instance.PlayEvent(snapshotStartEvent);
        StartCoroutine(PlayWhiteScreen());
    }

    IEnumerator PlayWhiteScreen()
    {
        // Fades the white overlay in from transparent over 0.1 s and holds until 0.3 s after the
        // start. It then fades out over 0.1 s and waits until iTween removes its component before
        // hiding the overlay.
        whiteScreen.SetActive(true);
        iTween.ColorFrom(whiteScreen, new Color(1f, 1f, 1f, 0f), 0.1f);
        yield return new WaitForSeconds(0.3f);
        iTween.ColorTo(whiteScreen, new Color(1f, 1f, 1f, 0f), 0.1f);
        yield return new WaitWhile(() => whiteScreen.GetComponent<iTween>());
        whiteScreen.SetActive(false);
        // Opaque white has to be restored because the fade out leaves the colour transparent, and
        // the next ColorFrom flash fades toward the current colour.
        whiteScreen.GetComponent<Image>().color = Color.white;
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
        if (Camera.main.aspect <= 0.5f)
        {
            Debug.Log("very tall");
        }
        else if (Camera.main.aspect <= 0.625f)
        {
            Debug.Log("tall");
        }
        else
        {
            Debug.Log("not tall");
            // Only the widest layouts shrink the frame; 0.9 on show and 1/0.9 on hide cancel out.
            frame.transform.localScale *= displayBanner ? 0.9f : 1 / 0.9f;
        }
        return true;
    }
    void PopUp()
    {
        int sessionsPlayed = PlayerPrefs.GetInt("sessions played");
        sessionsPlayed += 1;
        PlayerPrefs.SetInt("sessions played", sessionsPlayed);
        // The counter cycles from 1 to 8: the window opens on the 2nd, 5th and 8th counted
        // session, and the 8th resets the counter to 0.
        if (sessionsPlayed == 2 || sessionsPlayed == 5 || sessionsPlayed == 8)
        {
            if (sessionsPlayed == 8)
            {
                PlayerPrefs.SetInt("sessions played", 0);
            }
            WindowManager.instance.OpenWindow("MoreGames");
        }
    }
    void OnEndLoadingScreen(GameObject movedObject)
    {
        // The carried object becomes the frame's second child, with its transform reset and its
        // anchored position set 545 units above the frame's anchor.
        movedObject.transform.SetParent(frame.transform);
        movedObject.transform.SetSiblingIndex(1);
        movedObject.transform.localScale = Vector3.one;
        movedObject.transform.localPosition = Vector3.zero;
        movedObject.transform.rotation = Quaternion.identity;
        movedObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 545f);

        // The frame zooms in from five times its size over one second, while both buttons' parents
        // spring to normal size after half a second.
        iTween.ScaleFrom(frame, new Vector3(5f, 5f, 1f), 1f);
        iTween.ScaleTo(snapshotButton.transform.parent.gameObject, iTween.Hash("scale", Vector3.one, "time", 1f, "easeType", "easeOutElastic", "delay", 0.5f));
        iTween.ScaleTo(playAginButton.transform.parent.gameObject, iTween.Hash("scale", Vector3.one, "time", 1f, "easeType", "easeOutElastic", "delay", 0.5f));

        // The more games button's world position is stored, and the button is pushed 340 units
        // right and drawn last. It then slides back to the stored spot.
        moreGamesStratPos = moreGamesButton.position;
        moreGamesButton.anchoredPosition += new Vector2(340f, 0f);
        moreGamesButton.SetAsLastSibling();
        iTween.MoveTo(moreGamesButton.gameObject, iTween.Hash("position", moreGamesStratPos, "time", 0.25f, "delay", 0.5f));
    }
    public void PressMoreGamesButton()
    {
        WindowManager.instance.OpenWindow("MoreGames");
    }
    public void PressPlayAginButton()
    {
        mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // Play again goes three scenes back in build order, after switching the canvas back to
        // overlay mode.
        ScreenLoader.instance.MoveToScene(SceneManager.GetActiveScene().buildIndex - 3, 0.5f, ScreenTransition.Slide);
    }
    public void SetCanvasRenderModeToOverlay()
    {
        mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
    }
    public void PressSnapshotButton()
    {
        snapshotButton.SetActive(false);
        playAginButton.SetActive(false);
        moreGamesButton.gameObject.SetActive(false);
        if (rateUsButton != null)
        {
            rateUsButton.SetActive(false);
        }
        StartCoroutine(RecordFrame());
    }
    IEnumerator RecordFrame()
    {
        // Waiting for the end of the frame lets the frame with the buttons hidden finish rendering
        // before ReadPixels copies the whole screen into an RGB24 texture.
        yield return new WaitForEndOfFrame();
        Texture2D ss = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        ss.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        ss.Apply();
        // The file name is the current tick count, so snapshots taken at different moments get
        // different names.
        string filename = DateTime.Now.Ticks.ToString();
        bool saved = false;
        try
        {
            NativeGallery.SaveImageToGallery(ss, Application.productName, filename);
            saved = true;
        }
        catch (Exception exception)
        {
            Debug.LogError("NativeGallery Fail: " + exception.Message);
            // On a failed save the coroutine ends here, after the finally block runs, so no flash
            // or check icon appears.
            yield break;
        }
        finally
        {
            // Runs even when saving throws: the texture is freed and the buttons return. Once the
            // picture is saved the snapshot button stays disabled so only one picture is taken; a
            // failed save shows no success and can be tried again.
            Destroy(ss);
            if (rateUsButton != null)
            {
                rateUsButton.SetActive(true);
            }
            snapshotButton.SetActive(true);
            snapshotButton.GetComponent<Button>().interactable = !saved;
            playAginButton.SetActive(true);
            moreGamesButton.gameObject.SetActive(true);
        }
        whiteScreen.SetActive(true);
        GameObject vIconClone = Instantiate(vIcon, screen);
        OneShotSound.instance.Play(vSoundName, 1, 1);
        Destroy(vIconClone, 3f);
        iTween.ColorFrom(whiteScreen, new Color(1f, 1f, 1f, 0f), 0.1f);
        yield return new WaitForSeconds(0.3f);
        iTween.ColorTo(whiteScreen, new Color(1f, 1f, 1f, 0f), 0.1f);
        yield return new WaitWhile(() => whiteScreen.GetComponent<iTween>());
        whiteScreen.SetActive(false);
        whiteScreen.GetComponent<Image>().color = Color.white;
        // After the flash, the snapshot button's parent shrinks to zero width and height.
        iTween.ScaleTo(snapshotButton.transform.parent.gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.5f, "easeType", "easeInElastic"));
    }
    private void OnDestroy()
    {
        ScreenLoader.OnEndLoadingScreenCallback -= OnEndLoadingScreen;
    }
}
