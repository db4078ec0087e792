/*
 * Removes mascara: the Eyelashes-tagged trigger it enters supplies the lashes Image, and while
 * inside, each drag event lowers its alpha by fadeAmountOnDrag and starts a use sound if none is
 * playing. Leaving clears the flag; release goes through ItemUser, which destroys the sponge.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MascaraSponge : ItemUser
{
    // The image component of target eyelashes object
    Image eyelashes;

    // The factor to change alpha attribute on OnDrag function
    [SerializeField] float fadeAmountOnDrag = .007f;

    void Start()
    {
        
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("Eyelashes"))
        {
            isInsideCol = true;
            eyelashes = collision.GetComponent<Image>();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Eyelashes"))
        {
            isInsideCol = false;
        }
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDrag(eventData);

        if (isInsideCol)
        {
            if (eyelashes.color.a > 0)
            {
                if (!OneShotSound.instance.IsPlaying)
                {
                    OneShotSound.instance.Play(useSoundsNames[useSoundsNames.Length == 1 ? 0 : Random.Range(0, useSoundsNames.Length)]);
                }
                // SetImageAlpha clamps at 0, so at .007 an opaque lash layer is gone after 143
                // drag events, after which the alpha check above also stops the sound.
                SetImageAlpha(eyelashes, eyelashes.color.a - fadeAmountOnDrag);
            }
        }
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
    }
}
