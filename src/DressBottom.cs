/*
 * A dress bottom dragged out of a thumbnail. When it is released over a DressBottom slot, it
 * copies its sprite into that slot's image and animates the slot from the drop point to its normal
 * local position. Entering the slot clears the thumbnail's needToAppearAfterRelease flag, and
 * leaving sets it again. A static field remembers the last thumbnail used, so that thumbnail
 * reappears when a different one replaces it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DressBottom: ItemUser {
    UnityEngine.UI.Image image;
    UnityEngine.UI.Image dress;
    [SerializeField]
    private float snapTime = 0.3f;
    private static ThumbnailItem lastUsedThumbnailItem = null;

    // Start is called before the first frame update
    void Start() {
        image = GetComponent<UnityEngine.UI.Image>();
        // The path is built from the thumbnail name, so a thumbnail named 3 loads dress_bottom_3.
        image.sprite = Resources.Load<Sprite>( $"GamePlay/panel_DressesBottoms/Items/dress_bottom_{thumbnailItem.name}" );
        image.SetNativeSize( );
    }

    private void OnTriggerStay2D( Collider2D collision ) {
        if( !isInsideCol && collision.CompareTag( "DressBottom" ) ) {
            isInsideCol = true;
            thumbnailItem.needToAppearAfterRelease = false;
            dress = collision.GetComponent<UnityEngine.UI.Image>();
        }
    }

    private void OnTriggerExit2D( Collider2D collision ) {
        if( collision.CompareTag( "DressBottom" ) ) {
            isInsideCol = false;
            thumbnailItem.needToAppearAfterRelease = true;
        }
    }

    public override void OnDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        base.OnDrag( eventData );
    }

    public override void OnEndDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        if( isInsideCol && dress ) {
            OneShotSound.instance.Play( useSoundsNames[useSoundsNames.Length == 1? 0: Random.Range( 0 , useSoundsNames.Length )] , 1f , 1f );
            dress.enabled = true;
            dress.sprite = image.sprite;
            dress.SetNativeSize( );
            // The slot's local position is read before the slot is moved to the drop point, so the
            // tween brings it back to its usual place.
            Vector3 dressDest = dress.transform.localPosition;
            dress.transform.position = transform.position;
            iTween.MoveTo( dress.gameObject , iTween.Hash( "position" , dressDest ,
              "time" , snapTime ,
              "islocal" , true ) );
            // The earlier thumbnail reappears whenever it differs from this one, with no check of
            // its Image state.
            if( lastUsedThumbnailItem && lastUsedThumbnailItem != thumbnailItem ) {
                lastUsedThumbnailItem.Appear( );
            }
            lastUsedThumbnailItem = thumbnailItem;
        }
        base.OnEndDrag( eventData );
    }
}
