/*
 * Drag copy of a sunglasses thumbnail: Start loads the glasses sprite named after the thumbnail at
 * native size, and release inside a DropArea trigger moves the character's existing sunglasses
 * child to the drop point with the same pivot and sprite, links it to the thumbnail through its
 * DragDropItem and activates it. A static field shared by all Sunglasses instances remembers the
 * last worn thumbnail, which appears again if hidden when a different one replaces it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sunglasses : ItemUser
{
    static ThumbnailItem lastUsedThumbnailItem = null;
    Image image;

    void Start()
    {
        image = GetComponent<Image>();
        image.sprite = Resources.Load<Sprite>(string.Format("GamePlay/Panel10_Glasses/Items/{0}", thumbnailItem.name));
        image.SetNativeSize();
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("DropArea"))
        {
            isInsideCol = true;
            // Cleared while over the drop area and restored on exit, so the thumbnail's flag
            // matches whether a release now would put the glasses on.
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

            var sunglasses = GamePlayManager.instance.character.transform.Find("sunglasses");
            sunglasses.GetComponent<RectTransform>().pivot = GetComponent<RectTransform>().pivot;
            sunglasses.transform.position = transform.position;
            sunglasses.GetComponent<Image>().sprite = image.sprite;
            sunglasses.GetComponent<Image>().SetNativeSize();
            sunglasses.GetComponent<DragDropItem>().thumbnailItem = thumbnailItem;
            sunglasses.gameObject.SetActive(true);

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
