/*
 * Controls one hair strand as it is cut, shaved, grown, curled, colored, dried, dragged, soaped
 * and showered, each of which changes its RectTransform height, rotation or sprites. The first
 * strand to run Start loads all hair sprites and the bubble prefab into static fields shared by
 * every strand, then raises OnLoadHairResources. Length is sizeDelta.y, where 0 means shaved.
 * GrowHair keeps it between MIN_HAIR_HEIGHT and MAX_HAIR_HEIGHT, and CutHair never goes below the
 * minimum. SetPivot moves the pivot along with the length, and iTween drives the twitch, cut, fade
 * and rotation animations.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class Hair : MonoBehaviour
{
    public delegate void LoadHairResourcesEvent();
    /// <summary>
    /// Raised once, by the first Hair to run Start, after the shared sprites are loaded and just
    /// before IsLoadedHairResources becomes true.
    /// </summary>
    public static event LoadHairResourcesEvent OnLoadHairResources;

    public enum CurlState
    {
        Straight = 1, SmallCurl, BigCurl
    }


    [SerializeField] private Image hairImage = null;
    [SerializeField] private Image bristleImage = null;
    [SerializeField] private Image highlightsImage = null;



    private static Sprite hairSpriteBigCurlHighlights = null, hairSpriteSmallCurlHighlights = null, hairSpriteStraightHighlights = null;
    /// <summary>
    /// Frame arrays, one per curl style, indexed by currentSpriteNumber; SetHairSprite clamps the
    /// index to 0–20.
    /// </summary>
    private static Sprite[] hairSpriteBigCurls, hairSpriteSmallCurls, hairSpriteStraights;
    private static GameObject bubble;

    public static bool IsLoadedHairResources { get; private set; }
    /// <summary>
    /// Static, so the loading in Start runs once for all strands.
    /// </summary>
    private static bool isInit = false;

    /// <summary>
    /// Index of the frame shown; it is shared across curl styles, so changing style keeps the
    /// frame.
    /// </summary>
    private int currentSpriteNumber;
    private float originalAngle;

    private const float MIN_HAIR_HEIGHT = 60;
    public const float MAX_HAIR_HEIGHT = 295;
    /// <summary>
    /// The value 0.05 of MIN_Y_PIVOT is also passed as the twitch tween time.
    /// </summary>
    private const float MIN_Y_PIVOT = 0.05f, MAX_Y_PIVOT = 0.1f;

    public bool isFront;
    /// <summary>
    /// Id of the running cut tween; CutHair uses it to refuse a new cut while one is animating.
    /// </summary>
    private string cutHairTweenId;
    /// <summary>
    /// Saved when shaving, because a shaved strand is set upright, and restored by GrowHair.
    /// </summary>
    private Quaternion growRotation;

    /// <summary>
    /// Order key that GrowHair uses to put a regrown strand back among its siblings.
    /// </summary>
    public int indexBeforeCut;

    private const float DRAG_SPEED = 0.1f;

    readonly Vector2[] bubbleSizes = { new Vector2(38f, 38f), new Vector2(28f, 28f), new Vector2(18f, 18f) };

    CurlState curlState = CurlState.Straight;

    private RectTransform rectTransform { get { return transform as RectTransform; } }
    /// <summary>
    /// Bubbles spawned by Soap, oldest first, so the oldest is removed when the cap is reached.
    /// </summary>
    Queue<GameObject> bubbleClones = new Queue<GameObject>();

    private void Start()
    {
        if (isInit) return;
        isInit = true;

        // Loads every sprite from the Resources folder HairSprites; First throws if a highlights
        // sprite is missing.
        Sprite[] hairSprites = Resources.LoadAll<Sprite>("HairSprites");

        hairSpriteBigCurlHighlights = hairSprites.First(s => s.name == "hairSpriteBigCurlHighlights");
        hairSpriteSmallCurlHighlights = hairSprites.First(s => s.name == "hairSpriteSmallCurlHighlights");
        hairSpriteStraightHighlights = hairSprites.First(s => s.name == "hairSpriteStraightHighlights");

        // Sorted with StringCompare so that numbered frames come out in numeric order.
        hairSpriteBigCurls = hairSprites.Where(s => s.name.StartsWith("hairSpriteBigCurl")).OrderBy(s => s.name, new StringCompare()).ToArray();
        hairSpriteSmallCurls = hairSprites.Where(s => s.name.StartsWith("hairSpriteSmallCurl")).OrderBy(s => s.name, new StringCompare()).ToArray();
        hairSpriteStraights = hairSprites.Where(s => s.name.StartsWith("hairSpriteStraight")).OrderBy(s => s.name, new StringCompare()).ToArray();

        bubble = Resources.Load<GameObject>("bubble");
        if (OnLoadHairResources != null)
            OnLoadHairResources.Invoke();
        IsLoadedHairResources = true;
    }

    //Sets the fill amount and the highlights too
    public void SetFillAmount(float preHeight, float height)
    {
        // Fill is the share cut away: preHeight 200 and height 50 give 0.75.
        float fill = 1 - height / preHeight;
        hairImage.fillAmount = fill;
        highlightsImage.fillAmount = fill;
    }
    // Sets the pivot
    public void SetPivotInFillCenter()
    { rectTransform.pivot = new Vector2(rectTransform.pivot.x, (1 - hairImage.fillAmount + 1) / 2); }

    //Sets color of hair
    public void SetHairColor(Color color)
    {
        // The same color does nothing. Otherwise the current curl style goes back to frame 0, and
        // both hair and bristle take the tint.
        if (hairImage.color == color)
            return;

        currentSpriteNumber = 0;
        switch (curlState)
        {
            case CurlState.Straight:
                hairImage.sprite = hairSpriteStraights[currentSpriteNumber];
                break;
            case CurlState.SmallCurl:
                hairImage.sprite = hairSpriteSmallCurls[currentSpriteNumber];
                break;
            case CurlState.BigCurl:
                hairImage.sprite = hairSpriteBigCurls[currentSpriteNumber];
                break;
        }
        hairImage.color = color;
        bristleImage.color = color;
    }

    //Sets the sprite number
    public void SetHairSprite(int spriteNumber)
    {
        // Compared before clamping, so a request that clamps to the current frame still reassigns
        // the same sprite.
        if (currentSpriteNumber == spriteNumber)
            return;

        spriteNumber = Mathf.Clamp(spriteNumber, 0, 20);
        currentSpriteNumber = spriteNumber;
        Sprite sprite = null;
        switch (curlState)
        {
            case CurlState.Straight:
                sprite = hairSpriteStraights[currentSpriteNumber];
                break;
            case CurlState.SmallCurl:
                sprite = hairSpriteSmallCurls[currentSpriteNumber];
                break;
            case CurlState.BigCurl:
                sprite = hairSpriteBigCurls[currentSpriteNumber];
                break;
        }

        // A chosen frame carries its own color, so the tint is reset to white, and the bristle
        // takes a color sampled from the frame's texture.
        hairImage.color = Color.white;
        hairImage.sprite = sprite;
        bristleImage.color = sprite.texture.GetPixel(sprite.texture.width / 2, sprite.texture.height - 230); //230 the number it look best
    }

    //Sets the hair rotation to same as what the mouse rotation
    public void SetHairDrayer()
    {
        // A shaved strand, with height 0, is not turned.
        if (rectTransform.sizeDelta.y == 0f) { return; }

        Vector3 diff = Input.mousePosition - transform.position;
        // The angle toward the pointer is measured from +x, plus 90: a pointer straight to the
        // right gives 90°.
        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 90;

        transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        RandomFlip();

        if (bubbleClones.Count > 0)
        {
            RemoveBubblesAnim();
        }

    }

    //Because we want to look it more realistic we randomly flip the hair
    public void RandomFlip()
    {
        // Range(0, 100) returns 0–99, so values under 50 flip the strand on half of the outcomes.
        Vector3 scale = new Vector3(UnityEngine.Random.Range(0, 100) < 50 ? -1 : 1, 1, 1);
        rectTransform.localScale = scale;
    }

    //Makes the hair straight, starting a twitching animation if none is running
    public bool SetStraight()
    {
        // Any iTween on the object, a running cut included, prevents a new twitch. The twitch
        // ping-pongs from 2.5° below to 2.5° above the stored angle, and DetermineNextTweenRound
        // is its oncomplete callback.
        if (!GetComponent<iTween>())
        {
            originalAngle = transform.localEulerAngles.z;
            transform.localEulerAngles = new Vector3(0, 0, originalAngle - 2.5f);
            iTween.RotateTo(gameObject, iTween.Hash("z", originalAngle + 2.5f, "time", MIN_Y_PIVOT, "easetype", iTween.EaseType.easeInOutCubic, "loopType", iTween.LoopType.pingPong, "oncomplete", "DetermineNextTweenRound"));
        }
        // Returns false when already straight, but the twitch above has still started.
        if (curlState == CurlState.Straight)
            return false;

        highlightsImage.sprite = hairSpriteStraightHighlights;
        hairImage.sprite = hairSpriteStraights[currentSpriteNumber];
        // Width follows the new texture's width; height is kept.
        rectTransform.sizeDelta = new Vector2(hairImage.sprite.texture.width, rectTransform.sizeDelta.y);
        curlState = CurlState.Straight;
        return true;
    }

    //Makes the hair slightly curled, starting a twitching animation if none is running
    public bool SetSmallCurl()
    {
        if (!GetComponent<iTween>())
        {
            originalAngle = transform.localEulerAngles.z;
            transform.localEulerAngles = new Vector3(0, 0, originalAngle - 2.5f);
            iTween.RotateTo(gameObject, iTween.Hash("z", originalAngle + 2.5f, "time", MIN_Y_PIVOT, "easetype", iTween.EaseType.easeInOutCubic, "loopType", iTween.LoopType.pingPong, "oncomplete", "DetermineNextTweenRound"));
        }

        if (curlState == CurlState.SmallCurl)
            return false;
        highlightsImage.sprite = hairSpriteBigCurlHighlights;
        hairImage.sprite = hairSpriteSmallCurls[currentSpriteNumber];
        rectTransform.sizeDelta = new Vector2(hairImage.sprite.rect.width, rectTransform.sizeDelta.y);
        curlState = CurlState.SmallCurl;
        return true;
    }

    //Makes the hair strongly curled, starting a twitching animation if none is running
    public bool SetBiglCurl()
    {
        if (!GetComponent<iTween>())
        {
            originalAngle = transform.localEulerAngles.z;
            transform.localEulerAngles = new Vector3(0, 0, originalAngle - 2.5f);
            iTween.RotateTo(gameObject, iTween.Hash("z", originalAngle + 2.5f, "time", MIN_Y_PIVOT, "easetype", iTween.EaseType.easeInOutCubic, "loopType", iTween.LoopType.pingPong, "oncomplete", "DetermineNextTweenRound"));
        }
        if (curlState == CurlState.BigCurl)
            return false;
        highlightsImage.sprite = hairSpriteSmallCurlHighlights;
        hairImage.sprite = hairSpriteBigCurls[currentSpriteNumber];
        rectTransform.sizeDelta = new Vector2(hairImage.sprite.rect.width, rectTransform.sizeDelta.y);
        curlState = CurlState.BigCurl;
        return true;
    }

    //Determine whether to continue twitching
    void DetermineNextTweenRound()
    {
        // The pointer is mapped into the strand's local space, and twitching continues only while
        // the primary button is held over the strand.
        if (IsTouchingHair(transform.InverseTransformPoint(Input.mousePosition)) && Input.GetMouseButton(0))
        {
            SetNewTweenTime();
        }
        else
        {
            // Stops every iTween on this object and puts the strand back at its pre-twitch angle.
            iTween.Stop(gameObject);
            transform.localEulerAngles = new Vector3(0, 0, originalAngle);
        }
    }

    void SetNewTweenTime()
    {
        // Range(0, 2) yields 0 or 1, choosing 0.02 s or 0.05 s for the next swing.
        int i = UnityEngine.Random.Range(0, 2);
        float time = 0;
        switch (i)
        {
            case 0: //Ping Pong
                time = .02f;
                break;
            case 1: // Normal
                time = MIN_Y_PIVOT;
                break;
        }
        GetComponent<iTween>().time = time;
    }

    //Calculate cutting hair
    public bool CutHair()
    {
        // The target is the pointer's local y, clamped between MIN_HAIR_HEIGHT and the current
        // height, so a cut never makes the strand longer.
        float hairSizeY = Mathf.Clamp(rectTransform.InverseTransformPoint(Input.mousePosition).y,
            MIN_HAIR_HEIGHT, rectTransform.sizeDelta.y);

        float height = rectTransform.sizeDelta.y;

        bool istweening = false;
        var components = GetComponents<iTween>();
        foreach (var component in components)
        {
            if (component.id == cutHairTweenId)
            {
                istweening = true;
                break;
            }
        }
        // Refused while a cut tween runs, when shaved, when already at the minimum, or when the
        // cut point is within 10 of the tip unless it was clamped to the minimum. With height 200,
        // pointer y 195 is refused, y 120 cuts to 120, and y 30 cuts to 60.
        if (istweening || (rectTransform.sizeDelta.y == 0) ||
            height == MIN_HAIR_HEIGHT || (hairSizeY > height - 10 && hairSizeY != MIN_HAIR_HEIGHT)) { return false; }
        // The height tweens over 0.1 s, and UpdateHairLength applies each step.
        cutHairTweenId = iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.sizeDelta, "to", new Vector2(rectTransform.sizeDelta.x, hairSizeY), "time", .1f, "onupdate", "UpdateHairLength", "easetype", iTween.EaseType.easeInOutCubic));
        SetPivot();
        return true;
    }

    //Management the Hair Length to make it look like it cut in animation
    void UpdateHairLength(Vector2 hairSize)
    {
        // Called by the ValueTo tween on each update, so the pivot follows every intermediate
        // height.
        rectTransform.sizeDelta = hairSize;
        SetPivot();
    }

    //Shaved the Hair is just basically like cut hair but cut the hair all the way to the bottom
    public bool ShaveHair()
    {
        if (rectTransform.sizeDelta.y == 0f) { return false; }
        // Height 0 marks the strand as shaved for every other method in this class.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 0f);
        RemoveBubbles();
        // The bristle appears only if GamePlayManager judges the strand's position to be on the
        // head.
        if (GamePlayManager.instance.IsTouchingHead(transform.position))
        {
            bristleImage.gameObject.SetActive(true);
        }
        growRotation = rectTransform.rotation;
        rectTransform.rotation = Quaternion.identity;
        // In UI the first sibling is drawn first, so the shaved strand goes behind the others.
        transform.SetAsFirstSibling();
        return true;
    }

    // similar to ShaveHair but with 2 steps, first it removes the bristle, and the second step cut all the hair
    public bool RazorShaveHair()
    {
        // The first pass only hides a visible bristle; a later pass shaves.
        if (bristleImage.gameObject.activeSelf)
        {
            bristleImage.gameObject.SetActive(false);
            return true;
        }
        if (rectTransform.sizeDelta.y == 0f) { return false; }
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 0f);
        RemoveBubbles();
        // As in ShaveHair, the rotation is stored for GrowHair and the shaved strand sits upright.
        growRotation = rectTransform.rotation;
        rectTransform.rotation = Quaternion.identity;
        transform.SetAsFirstSibling();
        return true;
    }

    //Similar to Cut function which this basically grow up the hair length
    public bool GrowHair()
    {
        // Only a shaved strand needs its rotation and sibling order restored.
        if (rectTransform.sizeDelta.y == 0f)
        {
            rectTransform.rotation = growRotation;
            var parentTransform = transform.parent;
            var setAtSiblingIndex = false;
            // Scanning from the top, the regrown strand goes just above the first shaved strand or
            // the first with a lower indexBeforeCut, keeping the pre-cut order. Taking it from below
            // shifts that strand down one, so it then takes that strand's own index.
            for (int n = parentTransform.childCount - 1; n >= 0 && !setAtSiblingIndex; n--)
            {
                if (parentTransform.GetChild(n).GetComponent<RectTransform>().sizeDelta.y == 0)
                {
                    transform.SetSiblingIndex(transform.GetSiblingIndex() <= n ? n : n + 1);
                    setAtSiblingIndex = true;
                }
                else if (parentTransform.GetChild(n).GetComponent<Hair>().indexBeforeCut < indexBeforeCut)
                {
                    transform.SetSiblingIndex(transform.GetSiblingIndex() <= n ? n : n + 1);
                    setAtSiblingIndex = true;
                }
            }
            if (!setAtSiblingIndex)
            {
                transform.SetAsFirstSibling();
            }
        }
        // Grows by 5 per call within 60–295, so from 0 it goes straight to 60. At 295 nothing
        // changes and false is returned.
        float height = Mathf.Clamp(rectTransform.sizeDelta.y + 5, MIN_HAIR_HEIGHT, MAX_HAIR_HEIGHT);
        if (height == rectTransform.sizeDelta.y)
            return false;
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
        SetPivot();
        // Any regrowth hides the bristle.
        bristleImage.gameObject.SetActive(false);
        return true;
    }

    //For calculating touching the hair
	public bool IsTouchingHair(Vector2 point)
    {
        // The point is expected in this strand's local coordinates, and the same point is tested
        // against the bristle's rect.
        return rectTransform.rect.Contains(point) || bristleImage.rectTransform.rect.Contains(point);
    }

    //Same as SetHairDrayer but this is smoothier
    public void DragHair(Vector2 delta)
    {
        if (delta == Vector2.zero || rectTransform.sizeDelta.y == 0f) { return; }

        // The drag direction minus 90, so the strand points along the motion.
        float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg - 90;
        // The turn rate grows with drag speed: a 300 px delta at 0.016 s per frame moves 0.48 of
        // the way.
        float lerpAngle = Mathf.LerpAngle(transform.eulerAngles.z, angle, delta.magnitude * .1f * Time.deltaTime);

        transform.eulerAngles = new Vector3(0f, 0f, lerpAngle);
        RandomFlip();
        // Each drag schedules its own bubble removal half a second later.
        Invoke("RemoveBubblesAnim", .5f);
    }

    //Spawn a new bubbles at mouse position and remove the old one
    public void Soap()
    {
        // Skipped when shaved, and for a back strand when the pointer is over the head.
        if (rectTransform.sizeDelta.y == 0 ||
            (GamePlayManager.instance.IsTouchingHead(Input.mousePosition) && !isFront)) { return; }

        Vector3 randomPosition = Input.mousePosition;
        // Bubbles land up to 100 px from the pointer on each axis.
        randomPosition.x += UnityEngine.Random.Range(-100f, 100f);
        randomPosition.y += UnityEngine.Random.Range(-100f, 100f);

        var clone = Instantiate(bubble, randomPosition, Quaternion.identity, transform);

        //spawning animation
        iTween.ColorFrom(clone, new Color(1, 1, 1, 0), .2f);
        var bubbleImage = clone.GetComponent<Image>();
        var localPosition = bubbleImage.rectTransform.localPosition;
        // The anchor is set at the bubble's relative height on the strand, and the position is put
        // back. The bubble stays where it spawned, but its position is now tied to the strand's
        // height.
        var heightDiff = bubbleImage.rectTransform.localPosition.y / rectTransform.rect.height;
        bubbleImage.rectTransform.anchorMax = bubbleImage.rectTransform.anchorMin = new Vector2(0.5f, heightDiff);
        bubbleImage.rectTransform.sizeDelta = bubbleSizes[UnityEngine.Random.Range(0, 3)];
        bubbleImage.rectTransform.localPosition = localPosition;
        bubbleClones.Enqueue(clone);

        // On reaching 12 the oldest bubble leaves the queue and is destroyed a second later, so at
        // most 11 stay queued.
        if (bubbleClones.Count >= 12)
        {
            Destroy(bubbleClones.Dequeue(), 1f);
        }
    }

    //Rotate the hair to upper position
    public void Shower()
    {
        iTween.RotateTo(gameObject, new Vector3(0, 0, 180), .3f);
        RemoveBubblesAnim();
    }

    //Remove the bubbles without animation
    void RemoveBubbles()
    {
        while (bubbleClones.Count > 0)
        {
            Destroy(bubbleClones.Dequeue());
        }
    }

    //Remove the bubbles with scaling down animation
    void RemoveBubblesAnim()
    {
        while (bubbleClones.Count > 0)
        {
            var bubblePic = bubbleClones.Dequeue();
            iTween.ScaleTo(bubblePic, iTween.Hash("scale", Vector3.zero, "easetype", iTween.EaseType.linear, "time", .2f));
            // Destroyed when its 0.2 s shrink ends.
            Destroy(bubblePic, .2f);
        }
    }

    //Fade out the hair for "result" animation
    public void FadeOut(float time, float delay = 0)
    {
        // Hair keeps its color while fading to alpha 0; the highlights fade to transparent white.
        iTween.ColorTo(hairImage.gameObject, iTween.Hash("color", new Color(hairImage.color.r, hairImage.color.g, hairImage.color.b, 0), "easetype", iTween.EaseType.easeInOutCubic, "delay", delay, "time", time));
        iTween.ColorTo(highlightsImage.gameObject, iTween.Hash("color", new Color(1, 1, 1, 0), "easetype", iTween.EaseType.easeInOutCubic, "delay", delay, "time", time));
    }

    // set pivot to have a better view when dryer to the max height
    public void SetPivot()
    {
        var heightRange = MAX_HAIR_HEIGHT - MIN_HAIR_HEIGHT;
        // Linear in height: 0.1 at 60 and 0.05 at 295, so 177.5 gives 0.075.
        var calculatedPivot = (MAX_Y_PIVOT - (MIN_Y_PIVOT / heightRange) * (rectTransform.sizeDelta.y - MIN_HAIR_HEIGHT));
        rectTransform.pivot = new Vector2(rectTransform.pivot.x, calculatedPivot);
    }
}

// helper class to sort hair sprites
public class StringCompare : IComparer<string>
{
    /// <summary>
    /// Shorter strings sort first and equal lengths fall back to CompareTo, so "frame2" comes
    /// before "frame10".
    /// </summary>
    public int Compare(string s1, string s2)
    {
        if (s1.Length > s2.Length)
            return 1;
        if (s1.Length < s2.Length)
            return -1;
        return s1.CompareTo(s2);
    }
}
