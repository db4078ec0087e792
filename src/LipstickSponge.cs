/*
 * Wipes lipstick off: the Lips-tagged trigger it enters supplies the lips Image, and each drag
 * event inside lowers its alpha by fadeAmountOnDrag, starting a use sound only when OneShotSound
 * reports none playing. Release runs ItemUser's end-of-drag path, which destroys the copy.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class LipstickSponge : ItemUser
{
    // The image component of target lips object
    Image lipstick;

    // The factor to change alpha attribute on OnDrag function
    [SerializeField] float fadeAmountOnDrag = .007f;

    void Start()
    {
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("Lips"))
        {
            isInsideCol = true;
            lipstick = collision.GetComponent<Image>();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Lips"))
        {
            isInsideCol = false;
        }
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDrag(eventData);

        if (isInsideCol)
        {
            // Once alpha reaches 0, where SetImageAlpha clamps it, further drags neither play a
            // sound nor change the colour.
            if (lipstick.color.a > 0)
            {
                if (!OneShotSound.instance.IsPlaying)
                {
                    OneShotSound.instance.Play(useSoundsNames[useSoundsNames.Length == 1 ? 0 : Random.Range(0, useSoundsNames.Length)]);
                }
                SetImageAlpha(lipstick, lipstick.color.a - fadeAmountOnDrag);
            }
        }
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
    }
}
