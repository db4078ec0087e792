/*
 * Snaps a ScrollRect to evenly spaced panels. Start builds one page dot per panel and places the
 * view at startIndex, and OnDrag stops a running snap tween. DragEnd picks the target panel and
 * tweens the normalized position there through UpdateScrollValue. It also updates CurrentIndex and
 * the dots, plays a direction sound and raises MoveToPanelHandler. ScrollValue reads and writes
 * whichever axis the ScrollRect scrolls.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class SnapScrollRect : MonoBehaviour
{
    public delegate void MoveToPanel(int panelIndex);

    public int itemCount;
    public int startIndex;
    int previousIndex;

    public float speed = 0.1f;
    public iTween.EaseType ease = iTween.EaseType.easeOutExpo;

    public GameObject scrollBarPoint;
    public Transform scrollBarPointsGrid;

    private GameObject[] fullPoints;

    ScrollRect scrollRect;

    [SerializeField]
    private string leftSoundEvent;
    [SerializeField]
    private string rightSoundEvent;

    public static event MoveToPanel MoveToPanelHandler;
    public int CurrentIndex { get; private set; }

    private void Start()
    {
        scrollRect = GetComponent<ScrollRect>();
        // Panel i sits at normalized position i/(itemCount-1): with 5 panels and startIndex 2, the
        // view starts at 0.5.
        ScrollValue = 1.0f / (itemCount - 1) * startIndex;

        fullPoints = new GameObject[itemCount];
        for (int i = 0; i < itemCount; i++)
        {
            fullPoints[i] = Instantiate(scrollBarPoint, scrollBarPointsGrid).transform.GetChild(0).gameObject;
        }

        startIndex = Mathf.Clamp(startIndex, 0, itemCount - 1);
        CurrentIndex = startIndex;
        fullPoints[CurrentIndex].SetActive(true);
    }
    public void OnDrag()
    {
        if (GetComponent<iTween>() != null)
        {
            iTween.Stop(gameObject);
        }
    }
    public void DragEnd()
    {
        float step = 1;
        if (itemCount > 2)
        {
            step = 1f / (itemCount - 1);
        }
        int nearPoint;
        // t is how far, in panels, the view sits from the current panel: with 5 panels (step
        // 0.25), CurrentIndex 1 and position 0.4, t is 0.6.
        float t = ScrollValue / step - CurrentIndex;
        float velocity = scrollRect.horizontal ? scrollRect.velocity.x : scrollRect.velocity.y;
        // A slow release snaps to the nearest panel and keeps the current one while within half a
        // panel, so with t of 0.6 it rounds 1.6 to panel 2. A fast flick moves exactly one panel,
        // forward when the velocity is negative.
        if (Mathf.Abs(velocity) < 100f)
        {
            if (Mathf.Abs(t) <= 0.5f)
            {
                nearPoint = CurrentIndex;
            }
            else
            {
                nearPoint = Mathf.RoundToInt(ScrollValue / step);
            }
        }
        else
        {
            if (velocity < 0)
            {
                nearPoint = CurrentIndex + 1;
            }
            else
            {
                nearPoint = CurrentIndex - 1;
            }
        }

        // Clamp01 holds a flick past either end on the end panel: from index 4 of 5, a forward
        // flick gives 1.25, clamped to 1, so the index stays 4 and no sound plays.
        float to = Mathf.Clamp01(nearPoint * step);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", ScrollValue,
            "to", to,
            "onupdate", "UpdateScrollValue",
            "speed", speed,
            "easetype", ease));

        previousIndex = CurrentIndex;
        // The index comes from the target rather than the tween, so it and the dots change at once
        // while the tween is still moving.
        CurrentIndex = Mathf.RoundToInt(to * (itemCount - 1));
        SwitchPoints();
        if (previousIndex < CurrentIndex)
        {
            OneShotSound.instance.PlayEvent(rightSoundEvent);
        }
        else if (previousIndex > CurrentIndex)
        {
            OneShotSound.instance.PlayEvent(leftSoundEvent);
        }
        if (MoveToPanelHandler != null)
        {
            MoveToPanelHandler(CurrentIndex);
        }
    }
    void SwitchPoints()
    {
        fullPoints[previousIndex].SetActive(false);
        fullPoints[CurrentIndex].SetActive(true);
    }
    public void UpdateScrollValue(float value)
    {
        ScrollValue = value;
    }
    float ScrollValue
    {
        get
        {
            return scrollRect.horizontal
                ? scrollRect.horizontalNormalizedPosition
                : scrollRect.verticalNormalizedPosition;
        }

        set
        {
            if (scrollRect.horizontal)
            {
                scrollRect.horizontalNormalizedPosition = value;
            }
            else
            {
                scrollRect.verticalNormalizedPosition = value;
            }
        }
    }
}
