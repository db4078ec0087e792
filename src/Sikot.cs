/*
 * Drag copy of an accessory that, released inside a DropArea trigger, leaves a clone parented to
 * the character at the same world position and rotation. The clone loses its Accessory component
 * and gains a DragDropItem tied to the thumbnail so it can be moved again; a static field shared
 * by all Sikot instances tracks the last used thumbnail to show it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sikot : ItemUser
{
    static ThumbnailItem lastUsedThumbnailItem = null;
    Image image;

    void Start()
    {
        image = GetComponent<Image>();
        image.sprite = Resources.Load<Sprite>(string.Format("GamePlay/Panel8_Accessories/Items/{0}", thumbnailItem.name));
        image.SetNativeSize();
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("DropArea"))
        {
            isInsideCol = true;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("DropArea"))
        {
            isInsideCol = false;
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

            // The clone is made before base.OnEndDrag destroys this object, and is parented under
            // the character so it stays on it.
            var sikot = Instantiate(gameObject, transform.position, transform.rotation, GamePlayManager.instance.character.transform);
            // The clone's local scale is set to one under the character, whatever scale the drag
            // copy had.
            sikot.transform.localScale = Vector3.one;
            Destroy(sikot.GetComponent<Accessory>());
            var sikotdrag = sikot.AddComponent<DragDropItem>();
            sikotdrag.thumbnailItem = thumbnailItem;
            sikotdrag.transition = Selectable.Transition.None;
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
