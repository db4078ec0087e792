/*
 * An eye colour item dragged out of a thumbnail. When it is released over an Eyes image, it copies
 * its sprite there and animates that image from the drop point back to its own local position.
 * Unlike the dress and earring items, it keeps the slot's current size and applies no per-sprite
 * offset. Enter and exit toggle the thumbnail's needToAppearAfterRelease flag. A static field
 * remembers the last thumbnail used.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EyeColor: ItemUser {
    Image image;
    Image eyes;
    [SerializeField]
    private float snapTime = 0.3f;
    private static ThumbnailItem lastUsedThumbnailItem = null;

    // Start is called before the first frame update
    void Start() {
        image = GetComponent<UnityEngine.UI.Image>();
        // A thumbnail named 4 loads item_10_4; SetNativeSize is not called, so the image keeps its
        // laid-out size.
        image.sprite = Resources.Load<Sprite>( $"GamePlay/panel10_EyeColor/Items/item_10_{thumbnailItem.name}" );
    }

    private void OnTriggerStay2D( Collider2D collision ) {
        if( !isInsideCol && collision.CompareTag( "Eyes" ) ) {
            isInsideCol = true;
            thumbnailItem.needToAppearAfterRelease = false;
            eyes = collision.GetComponent<UnityEngine.UI.Image>();
        }
    }

    private void OnTriggerExit2D( Collider2D collision ) {
        if( collision.CompareTag( "Eyes" ) ) {
            isInsideCol = false;
            thumbnailItem.needToAppearAfterRelease = true;
        }
    }

    public override void OnDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        base.OnDrag( eventData );
    }

    public override void OnEndDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        if( isInsideCol && eyes ) {
            OneShotSound.instance.Play( useSoundsNames[useSoundsNames.Length == 1? 0: Random.Range( 0 , useSoundsNames.Length )] , 1f , 1f );
            eyes.enabled = true;
            eyes.sprite = image.sprite;
            // Read before the Eyes image is moved to the drop point, so the tween ends where the
            // image normally sits.
            Vector3 eyesDest = eyes.transform.localPosition;
            eyes.transform.position = transform.position;
            iTween.MoveTo( eyes.gameObject , iTween.Hash( "position" , eyesDest ,
              "time" , snapTime ,
              "islocal" , true ) );
            // Any earlier thumbnail is told to appear, including when it is the same thumbnail
            // just used.
            if( lastUsedThumbnailItem ) {
                lastUsedThumbnailItem.Appear( );
            }
            lastUsedThumbnailItem = thumbnailItem;
        }
        base.OnEndDrag( eventData );
    }
}
