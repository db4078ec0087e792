/*
 * Drag copy of a waist accessory: Start loads waist_ plus the thumbnail name at native size, and
 * release inside a Waist trigger enables that target Image, gives it the sprite and tweens it from
 * the drop point back into its slot. A static field shared by all Waist instances holds the last
 * applied thumbnail so it can be shown again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Waist : ItemUser
{
    static ThumbnailItem lastUsedThumbnailItem = null;
    Image image;
    Image waist;
    [SerializeField] float snapTime = .3f;
    void Start()
    {
        image = GetComponent<Image>();
        image.sprite = Resources.Load<Sprite>(string.Format("GamePlay/panel_WaistAccessories/Items/waist_{0}", thumbnailItem.name));
        image.SetNativeSize();
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("Waist"))
        {
            isInsideCol = true;
            thumbnailItem.needToAppearAfterRelease = false;
            waist = collision.GetComponent<Image>();
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Waist"))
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
        if (isInsideCol && waist)
        {
            OneShotSound.instance.Play(useSoundsNames[useSoundsNames.Length == 1 ? 0 : Random.Range(0, useSoundsNames.Length)]);

            waist.enabled = true;
            waist.sprite = image.sprite;
            waist.SetNativeSize();
            // Reading the slot position before moving to the drop point lets the tween run back to
            // it over snapTime seconds; no easeType is passed, so iTween's default ease applies.
            var localPosition = waist.transform.localPosition;
            waist.transform.position = transform.position;

            iTween.MoveTo(waist.gameObject, iTween.Hash("position", localPosition, "time", snapTime, "islocal", true));

            // A previous waist thumbnail is restored unless it is this same item, still worn.
            if (lastUsedThumbnailItem && lastUsedThumbnailItem != thumbnailItem)
            {
                lastUsedThumbnailItem.Appear();
            }
            lastUsedThumbnailItem = thumbnailItem;
        }

        base.OnEndDrag(eventData);
    }

}
