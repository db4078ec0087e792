/*
 * A top dragged out of a thumbnail. When it is released over a DressTop slot, it gives that slot
 * its sprite and pivot, moves the slot by the sprite's DragSnapItem offset, and animates it there
 * from the drop point. Enter and exit toggle the thumbnail's needToAppearAfterRelease flag. The
 * slot's DragSnapItem is told which thumbnail to restore if the top is dragged off later. A static
 * field tracks the last thumbnail used across all DressTop instances.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DressTop: ItemUser {
    Image image;
    Image dress;
    [SerializeField]
    private float snapTime = 0.3f;
    private static ThumbnailItem lastUsedThumbnailItem = null;

    // Start is called before the first frame update
    void Start() {
        image = GetComponent<UnityEngine.UI.Image>();
        // The path is built from the thumbnail's name, and the loaded sprite is sized natively so
        // it matches the slot that receives it.
        image.sprite = Resources.Load<Sprite>( $"Gameplay/Panel7_Necklaces/Items/Panel7a/{thumbnailItem.name}" );
        image.SetNativeSize( );
    }

    private void OnTriggerStay2D( Collider2D collision ) {
        if( !isInsideCol && collision.CompareTag( "DressTop" ) ) {
            isInsideCol = true;
            thumbnailItem.needToAppearAfterRelease = false;
            dress = collision.GetComponent<UnityEngine.UI.Image>();
        }
    }

    private void OnTriggerExit2D( Collider2D collision ) {
        if( collision.CompareTag( "DressTop" ) ) {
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
            // SetItemoffset reads the index from the sprite's name, so the sprite has to be
            // assigned first; it also moves the slot before the destination is read below.
            dress.GetComponent<DragSnapItem>( ).SetItemoffset( );
            dress.GetComponent<DragSnapItem>( ).thumbnailItem = thumbnailItem;
            dress.rectTransform.pivot = image.rectTransform.pivot;
            // Read after SetItemoffset, so the tween ends at the rest position plus the offset for
            // this sprite.
            Vector3 dressLocalPos = dress.transform.localPosition;
            dress.transform.position = transform.position;
            iTween.MoveTo( dress.gameObject , iTween.Hash( "position" , dressLocalPos ,
              "easeType" , iTween.EaseType.easeOutBack ,
              "time" , snapTime ,
              "islocal" , true ) );
            // The earlier thumbnail reappears only if it differs from this one and its Image is
            // disabled, so one already showing is left alone.
            if( lastUsedThumbnailItem && lastUsedThumbnailItem != thumbnailItem && !lastUsedThumbnailItem.GetComponent<Image>( ).enabled ) {
                lastUsedThumbnailItem.Appear( );
            }
            lastUsedThumbnailItem = thumbnailItem;
        }
        base.OnEndDrag( eventData );
    }
}
