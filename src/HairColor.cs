/*
 * Drag copy of a hair-colour thumbnail that, when released over a Hair-tagged object, swaps that
 * object's sprite for one loaded by thumbnail name and saved character index. A static field
 * shared by every HairColor remembers the last applied thumbnail so it can be made to appear again
 * when hair colour is next applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class HairColor : ItemUser
{
    static ThumbnailItem lastUsedThumbnailItem = null;
    // The image component of target hair object(Hair to pick)
    Image hair;

    void Start()
    {
        GetComponent<Image>().sprite = thumbnailItem.GetComponent<Image>().sprite;
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (!isInsideCol && collision.CompareTag("Hair"))
        {
            isInsideCol = true;
            // Cleared while over the hair and set again on exit, so the thumbnail's flag tracks
            // whether a release here would apply the colour.
            thumbnailItem.needToAppearAfterRelease = false;
            hair = collision.GetComponent<Image>();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Hair"))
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
        // Runs before the base call, which destroys this object; e.g. thumbnail "2" with character
        // index 3 loads item_8_2_3 from the panel8_Hair items folder, and an unset index reads as
        // 1.
        if (isInsideCol && hair)
        {
            OneShotSound.instance.Play(useSoundsNames[useSoundsNames.Length == 1 ? 0 : Random.Range(0, useSoundsNames.Length)]);

            // Set hair sprite to selected
            hair.sprite = Resources.Load<Sprite>(string.Format("GamePlay/panel8_Hair/Items/item_8_{0}_{1}", thumbnailItem.name, PlayerPrefs.GetInt("character index", 1)));

            // Appear last used hair item again to pick
            if (lastUsedThumbnailItem)
            {
                lastUsedThumbnailItem.Appear();
            }
            lastUsedThumbnailItem = thumbnailItem;
        }

        base.OnEndDrag(eventData);
    }
}
