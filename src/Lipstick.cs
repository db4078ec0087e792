/*
 * Paints lips while dragged over them: entering a Lips trigger loads the colour sprite for this
 * thumbnail, starting it transparent unless that sprite is already on, and each drag event inside
 * raises its alpha while playing glitter and a use sound. Leaving the trigger stops the glitter;
 * release falls to ItemUser, which destroys the copy.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Lipstick : ItemUser
{
    // The image component of target lips object
    Image lipstick;
    // The glitter particle system that emits when dragged
    [SerializeField] ParticleSystem glitter;

    // The factor to change alpha attribute on OnDrag function
    [SerializeField] float fadeAmountOnDrag = .015f;

    void Start()
    {
        glitter.Stop();
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("Lips"))
        {
            isInsideCol = true;
            lipstick = collision.GetComponent<Image>();
            string spritePathFormat;
            // Character indexes 5 and 6 use the B sprite set with a "b" suffix, any other the A
            // set, and an unset index reads as 0 and so picks A; e.g. thumbnail "3" with index 5
            // loads GamePlay/panel1_Lipstick/B/item_1_3b.
            switch (PlayerPrefs.GetInt("character index"))
            {
            case 5:
            case 6:
                spritePathFormat = "GamePlay/panel1_Lipstick/B/item_1_{0}b";
                break;
            default:
                spritePathFormat = "GamePlay/panel1_Lipstick/A/item_1_{0}a";
                break;
            }

            // Path.GetFileName strips the folder from the format, so in that example the compared
            // name is item_1_3b; a matching sprite keeps its alpha, letting repeated strokes of
            // one colour build up.
            if (lipstick.sprite == null ||
                    lipstick.sprite.name != string.Format(Path.GetFileName(spritePathFormat), thumbnailItem.name)
                )
            {
                lipstick.sprite = Resources.Load<Sprite>(string.Format(spritePathFormat, thumbnailItem.name));
                SetImageAlpha(lipstick, 0);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Lips"))
        {
            glitter.Stop();
            isInsideCol = false;
        }
    }

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        transform.GetChild(1).GetComponent<Image>().sprite = thumbnailItem.GetComponent<Image>().sprite;
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDrag(eventData);
        if (isInsideCol)
        {
            glitter.Play();
            if (!OneShotSound.instance.IsPlaying)
            {
                OneShotSound.instance.Play(useSoundsNames[useSoundsNames.Length == 1 ? 0 : Random.Range(0, useSoundsNames.Length)]);
            }
            SetImageAlpha(lipstick, lipstick.color.a + fadeAmountOnDrag);
        }
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
    }
}
