/*
 * Applies mascara while dragged over eyelashes: entering an Eyelashes trigger loads the sprite
 * named after the thumbnail, starting it transparent unless it is already shown, and each drag
 * event inside raises alpha by fadeAmountOnDrag with glitter and a use sound. The wand is mirrored
 * whenever the pointer is on the left half of the screen, and release goes through ItemUser, which
 * destroys it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Mascara : ItemUser
{
    // The image component of target eyelashes object
    Image eyelashes;

    // The glitter particle system that emits when dragged
    [SerializeField] ParticleSystem glitter;

    // The factor to change alpha attribute on OnDrag function
    [SerializeField] float fadeAmountOnDrag = .007f;

    void Start()
    {
        glitter.Stop();
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("Eyelashes"))
        {
            isInsideCol = true;
            eyelashes = collision.GetComponent<Image>();
            // The compared name is item_0_ plus the thumbnail name, e.g. item_0_4; only a missing
            // or different sprite is replaced and reset to alpha 0, so another stroke with the
            // same mascara keeps building.
            if (eyelashes.sprite == null ||
                    eyelashes.sprite.name != string.Format(Path.GetFileName("GamePlay/panel0_Mascara/Items/item_0_{0}"), thumbnailItem.name)
               )
            {
                eyelashes.sprite = Resources.Load<Sprite>(string.Format("GamePlay/panel0_Mascara/Items/item_0_{0}", thumbnailItem.name));
                SetImageAlpha(eyelashes, 0);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Eyelashes"))
        {
            glitter.Stop();
            isInsideCol = false;
        }
    }

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        transform.GetChild(1).GetComponent<Image>().sprite = thumbnailItem.GetComponent<Image>().sprite;
        // Screen.width / 2 is integer division: on a 1080-wide screen a pointer at x 400 gives a
        // 180 degree turn about Y, at x 600 none.
        transform.localRotation = Quaternion.Euler(0f, eventData.position.x < Screen.width / 2 ? 180 : 0, 0f);
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDrag(eventData);
        transform.localRotation = Quaternion.Euler(0f, eventData.position.x < Screen.width / 2 ? 180 : 0, 0f);
        if (isInsideCol)
        {
            glitter.Play();
            if (!OneShotSound.instance.IsPlaying)
            {
                OneShotSound.instance.Play(useSoundsNames[useSoundsNames.Length == 1 ? 0 : Random.Range(0, useSoundsNames.Length)]);
            }
            SetImageAlpha(eyelashes, eyelashes.color.a + fadeAmountOnDrag);
        }
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
    }
}
