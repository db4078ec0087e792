/*
 * Drag copy of a necklace thumbnail: Start shows the necklace sprite named after the thumbnail at
 * native size, and releasing inside a Neckless trigger enables the target Image with that sprite,
 * hands it the thumbnail and tweens it from the drop point into its own slot. A static field
 * shared by all Neckless instances keeps the last worn thumbnail so it reappears once a different
 * one replaces it while it is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class Neckless : ItemUser
{
    static ThumbnailItem lastUsedThumbnailItem = null;
    Image image;
    Image neckless;
    [SerializeField] float snapTime = .3f;
    void Start()
    {
        image = GetComponent<Image>();
        image.sprite = Resources.Load<Sprite>(string.Format("Gameplay/Panel6_Necklaces/Items/{0}", thumbnailItem.name));
        image.SetNativeSize();
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("Neckless"))
        {
            isInsideCol = true;
            thumbnailItem.needToAppearAfterRelease = false;
            neckless = collision.GetComponent<Image>();
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Neckless"))
        {
            isInsideCol = false;
            thumbnailItem.needToAppearAfterRelease = true;
        }
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDrag(eventData);
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (isInsideCol && neckless)
        {
            OneShotSound.instance.Play(useSoundsNames[useSoundsNames.Length == 1 ? 0 : Random.Range(0, useSoundsNames.Length)]);

            neckless.enabled = true;
            neckless.sprite = image.sprite;
            neckless.SetNativeSize();
            neckless.GetComponent<DragSnapItem>().SetItemoffset();
            neckless.GetComponent<DragSnapItem>().thumbnailItem = thumbnailItem;
            neckless.rectTransform.pivot = image.rectTransform.pivot;
            // The slot's local position is read before moving it to the drop point, so the tween
            // starts at the release point and returns over snapTime seconds, overshooting with
            // easeOutBack, to where it sat.
            var localPosition = neckless.transform.localPosition;
            neckless.transform.position = transform.position;
            iTween.MoveTo(neckless.gameObject, iTween.Hash("position", localPosition, "easeType", iTween.EaseType.easeOutBack, "time", snapTime, "islocal", true));

            if (lastUsedThumbnailItem && lastUsedThumbnailItem != thumbnailItem
                && !lastUsedThumbnailItem.GetComponent<Image>().enabled)
            {
                lastUsedThumbnailItem.Appear();
            }
            lastUsedThumbnailItem = thumbnailItem;
        }

        base.OnEndDrag(eventData);
    }

}
