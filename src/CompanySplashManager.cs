/*
 * Plays a timed splash animation when the scene starts, then moves on to the next scene. A
 * coroutine started from Awake steps through sprite-atlas frames at a fixed rate, plays one-shot
 * sounds on chosen frames, tweens the cat and paw images and fades in four letter objects. When it
 * finishes, it increments the "app launch" counter in PlayerPrefs and loads the following build
 * index. MoveToTheNextScreen lets the user skip ahead, but only once that counter is at least 1. A
 * full run must have happened earlier for the counter to be non-zero, since the skip itself is
 * refused at 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;

public class CompanySplashManager : GameScene
{
    [SerializeField]
    private Image catImage;

    [SerializeField]
    private Image catPawsImage;

    [SerializeField]
    private Transform pawsTarget;

    [SerializeField]
    private SpriteAtlas cateAtlas;

    [SerializeField]
    private RectTransform screen;

    [SerializeField]
    private GameObject letterPFull;
    [SerializeField]
    private GameObject letterAFull;
    [SerializeField]
    private GameObject letterZFull;
    [SerializeField]
    private GameObject letterUFull;

    /// <summary>
    /// Frame sprites are named by a prefix plus the frame number padded to four digits, so frame 7
    /// of the jump is "cat_jump0007".
    /// </summary>
    private const string CAT_PEAKING = "cat_peaking";
    private const string CAT_JUMP = "cat_jump";
    private const string CAT_PEAKS = "cat_peaks";
    /// <summary>
    /// 0.05 s a frame gives 20 frames a second.
    /// </summary>
    private const float SECONDS_PER_FRAME = 0.05f;

    // Use this for initialization
    void Awake()
    {
        // Nothing else drives the sequence: the whole splash, including the scene change, lives in
        // this one coroutine.
        StartCoroutine(TransitAfterAnimationEnd());
    }

    /// <summary>
    /// Timing adds up to 0.14 + 0.76 s of lead-in, then 39 + 1 + 17 + 1 + 26 = 84 frames at 0.05 s
    /// (4.2 s), then a 0.9 s hold, about 6 s in all. Each WaitForSeconds waits at least its time,
    /// so the real run is slightly longer.
    /// </summary>
    private IEnumerator TransitAfterAnimationEnd()
    {
        yield return new WaitForSeconds(0.14f);
        OneShotSound.instance.Play("01_Cubes", 1f, 1f);

        yield return new WaitForSeconds(0.76f);

        OneShotSound.instance.Play("02_Meow", 1f, 1f);
        OneShotSound.instance.Play("02_LogoMusic", 1f, 1f);

        // Peeking frames run from 1 to 39 inclusive. The cue for frame 15 plays just before that
        // frame's sprite is shown.
        for (var i = 1; i <= 39; i++)
        {
            if (i == 15)
            {
                OneShotSound.instance.Play("03_Blink", 1f, 1f);
            }

            catImage.sprite = cateAtlas.GetSprite(CAT_PEAKING + i.ToString("0000"));
            // SetNativeSize follows every sprite swap so the image takes each frame's own pixel
            // size.
            catImage.SetNativeSize();

            yield return new WaitForSeconds(SECONDS_PER_FRAME);
        }

        OneShotSound.instance.Play("04_Leap", 1f, 1f);

        catImage.sprite = cateAtlas.GetSprite(CAT_PEAKING + 1.ToString("0000"));
        catImage.SetNativeSize();
        yield return new WaitForSeconds(SECONDS_PER_FRAME);
        catImage.sprite = cateAtlas.GetSprite(CAT_JUMP + 1.ToString("0000"));
        RectTransform catRectTransform = catImage.GetComponent<RectTransform>();
        // The jump sprite was assigned above without SetNativeSize, so sizeDelta here still holds
        // the peeking frame's size. The pivot moves to the centre, and the position shifts by half
        // that width plus the fixed offset.
        catRectTransform.pivot = new Vector2(0.5f, 0.5f);
        catRectTransform.anchoredPosition += new Vector2(catRectTransform.sizeDelta.x / 2 + 102, -35);
        // Slides the cat left by half the screen width over 0.85 s, the same span as the 17 jump
        // frames (17 × 0.05).
        iTween.MoveAdd(catImage.gameObject, new Vector3(-Screen.width / 2f, 0, 0), 0.85f);
        for (var i = 1; i <= 17; i++)
        {
            catImage.sprite = cateAtlas.GetSprite(CAT_JUMP + i.ToString("0000"));
            catImage.SetNativeSize();

            yield return new WaitForSeconds(SECONDS_PER_FRAME);
        }
        // Back to peeking frame 1. The anchors are then re-centred and the position set outright,
        // so the peeks sequence starts at a fixed spot wherever the tween left the image.
        catImage.sprite = cateAtlas.GetSprite(CAT_PEAKING + 1.ToString("0000"));
        yield return new WaitForSeconds(SECONDS_PER_FRAME);
        catRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        catRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        catRectTransform.anchoredPosition = new Vector2(204f, -35f);

        // Filled at frame 4 with the paw image's world position so that frame 6 can move it back
        // there.
        var pawsStartPos = Vector3.zero;

        OneShotSound.instance.Play("05_KittenPeeks", 1f, 1f);
        for (var i = 1; i <= 26; i++)
        {

            // Frame cues: the letters fade to white at frames 2, 5, 8 and 11. The paw moves to
            // pawsTarget at frame 4 and returns at frame 6, each move taking 0.1 s, or two frames.
            switch (i)
            {
                case 2:
                    OneShotSound.instance.Play("06_LogoBells", 1f, 1f);
                    iTween.ColorTo(this.letterPFull, Color.white, 0.15f);
                    break;
                case 4:
                    catPawsImage.sprite = cateAtlas.GetSprite("cat_Peaks_pawRight");
                    pawsStartPos = catPawsImage.GetComponent<RectTransform>().position;
                    iTween.MoveTo(catPawsImage.gameObject, pawsTarget.position, 0.1f);
                    break;
                case 5:
                    iTween.ColorTo(this.letterAFull, Color.white, 0.15f);
                    break;
                case 6:
                    catPawsImage.sprite = cateAtlas.GetSprite("cat_peaks_paws");
                    iTween.MoveTo(catPawsImage.gameObject, pawsStartPos, 0.1f);
                    OneShotSound.instance.Play("FENVOLOR_Voice_8", 1f, 1f);
                    break;
                case 8:
                    iTween.ColorTo(this.letterZFull, Color.white, 0.15f);
                    break;
                case 11:
                    iTween.ColorTo(this.letterUFull, Color.white, 0.15f);
                    break;
                default:
                    break;
			}
			
			catImage.sprite = cateAtlas.GetSprite (CAT_PEAKS + i.ToString ("0000"));
            catImage.SetNativeSize();

            yield return new WaitForSeconds(SECONDS_PER_FRAME);
        }

        yield return new WaitForSeconds(0.9f);

        // Counts splash runs that reached the end; MoveToTheNextScreen reads this counter.
        PlayerPrefs.SetInt("app launch", PlayerPrefs.GetInt("app launch", 0) + 1);
        // Loads the scene that follows this one in build order, with no transition.
        ScreenLoader.instance.MoveToScene(SceneManager.GetActiveScene().buildIndex + 1, 0, ScreenTransition.None);
    }

    public void MoveToTheNextScreen()
    {
        // On a first launch the counter is 0, so the call does nothing and the animation plays
        // through. A skip also increments the counter.
        if (PlayerPrefs.GetInt("app launch", 0) >= 1)
        {
            PlayerPrefs.SetInt("app launch", PlayerPrefs.GetInt("app launch", 0) + 1);
            ScreenLoader.instance.MoveToScene(SceneManager.GetActiveScene().buildIndex + 1, 0, ScreenTransition.None);

            OneShotSound.instance.Play("FENVOLOR_Voice_8", 1f, 1f);

        }
    }
    
    public override bool NeedToDisplayBanner()
    {
        return false;
    }
}
