/*
 * An earring item dragged out of a thumbnail. When it is released over an Earings slot, it gives
 * that slot its sprite and pivot and applies the slot's DragSnapItem offset for that sprite. The
 * slot then bounces in from the drop point to its offset position. Enter and exit toggle the
 * thumbnail's needToAppearAfterRelease flag. The slot keeps a reference to the thumbnail so it can
 * be restored if the earrings are dragged off again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Earings: ItemUser {
    UnityEngine.UI.Image image;
    UnityEngine.UI.Image earings;
    [SerializeField]
    private float snapTime = 0.3f;
    private static ThumbnailItem lastUsedThumbnailItem = null;

    // Start is called before the first frame update
    void Start() {
        image = GetComponent<UnityEngine.UI.Image>();
        image.sprite = Resources.Load<Sprite>( $"GamePlay/Panel9_Accessories/Items/{thumbnailItem.name}" );
        image.SetNativeSize( );
    }

    private void OnTriggerStay2D( Collider2D collision ) {
        if( !isInsideCol && collision.CompareTag( "Earings" ) ) {
            isInsideCol = true;
            thumbnailItem.needToAppearAfterRelease = false;
            earings = collision.GetComponent<UnityEngine.UI.Image>();
        }
    }

    private void OnTriggerExit2D( Collider2D collision ) {
        if( collision.CompareTag( "Earings" ) ) {
            isInsideCol = false;
            thumbnailItem.needToAppearAfterRelease = true;
        }
    }

    public override void OnDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        base.OnDrag( eventData );
    }

    public override void OnEndDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        if( isInsideCol && earings ) {
            OneShotSound.instance.Play( useSoundsNames[useSoundsNames.Length == 1? 0: Random.Range( 0 , useSoundsNames.Length )] , 1f , 1f );
            earings.enabled = true;
            earings.sprite = image.sprite;
            earings.SetNativeSize( );
            // Must follow the sprite assignment, because the offset index is parsed from the last
            // two characters of the new sprite's name.
            earings.GetComponent<DragSnapItem>( ).SetItemoffset( );
            // Lets the slot restore this thumbnail if the earrings are later dragged outside the
            // drop area.
            earings.GetComponent<DragSnapItem>( ).thumbnailItem = thumbnailItem;
            earings.rectTransform.pivot = image.rectTransform.pivot;
            // Captured after the offset is applied, so the destination already includes the
            // per-sprite shift.
            Vector3 earingsDest = earings.transform.localPosition;
            earings.transform.position = transform.position;
            iTween.MoveTo( earings.gameObject , iTween.Hash( "position" , earingsDest ,
              "easeType" , iTween.EaseType.easeOutBack ,
              "time" , snapTime ,
              "islocal" , true ) );
            // Skips the earlier thumbnail if it is this same one or its Image is already enabled.
            if( lastUsedThumbnailItem && lastUsedThumbnailItem != thumbnailItem && !lastUsedThumbnailItem.GetComponent<Image>( ).enabled ) {
                lastUsedThumbnailItem.Appear( );
            }
            lastUsedThumbnailItem = thumbnailItem;
        }
        base.OnEndDrag( eventData );
    }
}
