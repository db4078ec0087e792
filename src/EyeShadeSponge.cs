/*
 * Wipes eyeshadow off while dragged across it: the EyeShadow-tagged trigger it enters supplies the
 * target Image, and each drag event inside lowers that Image's alpha by fadeAmountOnDrag, starting
 * a use sound only when none is playing. Release runs the shared ItemUser end-of-drag path, which
 * destroys the dragged object.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class EyeShadeSponge : ItemUser
{
    // The image component of target eyeshadow object
    Image eyeShadow;

    /// <summary>
    /// Alpha removed per drag event; at .007 a fully opaque shadow (alpha 1) is gone after 143
    /// events, since 1 / .007 is about 142.9.
    /// </summary>
    [SerializeField] float fadeAmountOnDrag = .007f;

    void Start()
    {
        
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("EyeShadow"))
        {
            isInsideCol = true;
            eyeShadow = collision.GetComponent<Image>();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("EyeShadow"))
        {
            isInsideCol = false;
        }
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDrag(eventData);

        if (isInsideCol)
        {
            if (eyeShadow.color.a > 0)
            {
                if (!OneShotSound.instance.IsPlaying)
                {
                    OneShotSound.instance.Play(useSoundsNames[useSoundsNames.Length == 1 ? 0 : Random.Range(0, useSoundsNames.Length)]);
                }
                SetImageAlpha(eyeShadow, eyeShadow.color.a - fadeAmountOnDrag);
            }
        }
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
    }
}
