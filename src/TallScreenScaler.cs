/*
 * Shrinks a UI element once in Awake on tall screens: its scale is multiplied by scaleVaryThin at
 * aspect 0.5 or less and by scaleThin up to 0.625, and wider screens are left unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class TallScreenScaler : MonoBehaviour
{
    private RectTransform rectTransform;

    [SerializeField]
    private float scaleThin = 0.94f;
    [SerializeField]
    private float scaleVaryThin = 0.84f;

    public bool changeAnchoredPosition = true;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        if (Camera.main.aspect <= 0.5f)
        {
            if (changeAnchoredPosition)
            {
                // Both tall branches pull the anchored position toward the anchor by scaleThin:
                // with the default 0.94, (100, 200) becomes (94, 188).
                rectTransform.anchoredPosition = rectTransform.anchoredPosition * scaleThin;
            }
            rectTransform.localScale = rectTransform.localScale * scaleVaryThin;
        }
        else if (Camera.main.aspect <= 0.625f)
        {
            if (changeAnchoredPosition)
            {
                rectTransform.anchoredPosition = rectTransform.anchoredPosition * scaleThin;
            }
            rectTransform.localScale = rectTransform.localScale * scaleThin;
        }
    }
}
