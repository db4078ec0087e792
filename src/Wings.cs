/*
 * Drag copy of a wings item: Start loads the wings sprite named after the thumbnail from the
 * Panel7b items folder, and release inside a Wings trigger puts it on the enabled target Image,
 * links the target's DragSnapItem to the thumbnail and tweens it into place. A static field shared
 * by all Wings instances keeps the last worn thumbnail, shown again once a different one replaces
 * it while it is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class Wings : ItemUser
{
    static ThumbnailItem lastUsedThumbnailItem = null;
    Image image;
    Image wings;
    [SerializeField] float snapTime = .3f;
    void Start()
    {
        image = GetComponent<Image>();
        image.sprite = Resources.Load<Sprite>(string.Format("Gameplay/Panel7_Necklaces/Items/Panel7b/{0}", thumbnailItem.name));
        image.SetNativeSize();
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("Wings"))
        {
            isInsideCol = true;
            thumbnailItem.needToAppearAfterRelease = false;
            wings = collision.GetComponent<Image>();
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Wings"))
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
        if (isInsideCol && wings)
        {
            OneShotSound.instance.Play(useSoundsNames[useSoundsNames.Length == 1 ? 0 : Random.Range(0, useSoundsNames.Length)]);

            wings.enabled = true;
            wings.sprite = image.sprite;
            wings.SetNativeSize();
            wings.GetComponent<DragSnapItem>().SetItemoffset();
            wings.GetComponent<DragSnapItem>().thumbnailItem = thumbnailItem;
            // The pivot is matched to the drag copy and the slot's local position saved before
            // jumping to the drop point, so the easeOutBack tween slides the wings from the
            // release point into their slot over snapTime seconds.
            wings.rectTransform.pivot = image.rectTransform.pivot;
            var localPosition = wings.transform.localPosition;
            wings.transform.position = transform.position;
            iTween.MoveTo(wings.gameObject, iTween.Hash("position", localPosition, "easeType", iTween.EaseType.easeOutBack, "time", snapTime, "islocal", true));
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
