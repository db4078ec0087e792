/*
 * Drag copy of a hat thumbnail: Start loads the hat sprite named after the thumbnail at native
 * size, and release inside a DropArea trigger copies pivot, position and sprite onto the
 * character's existing hat child, links it to the thumbnail and activates it. A static field
 * shared by all Hat instances holds the last worn thumbnail, which is made to appear again when a
 * different hat replaces it while it is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hat : ItemUser
{
    static ThumbnailItem lastUsedThumbnailItem = null;
    Image image;

    void Start()
    {
        image = GetComponent<Image>();
        image.sprite = Resources.Load<Sprite>(string.Format("GamePlay/Panel9_Accessories/Items/{0}", thumbnailItem.name));
        image.SetNativeSize();
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("DropArea"))
        {
            isInsideCol = true;
            thumbnailItem.needToAppearAfterRelease = false;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("DropArea"))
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
        if (isInsideCol)
        {
            OneShotSound.instance.Play(useSoundsNames[useSoundsNames.Length == 1 ? 0 : Random.Range(0, useSoundsNames.Length)]);

            var hat = GamePlayManager.instance.character.transform.Find("hat");
            // Copying the pivot makes the hat's world position refer to the same anchor point of
            // the sprite as on the drag copy, so it lands exactly where it was released.
            hat.GetComponent<RectTransform>().pivot = GetComponent<RectTransform>().pivot;
            hat.transform.position = transform.position;
            hat.GetComponent<Image>().sprite = image.sprite;
            hat.GetComponent<Image>().SetNativeSize();
            hat.GetComponent<DragDropItem>().thumbnailItem = thumbnailItem;
            hat.gameObject.SetActive(true);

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
