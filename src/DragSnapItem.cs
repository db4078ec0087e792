/*
 * A slot image on the character that can be dragged off. Start records its resting local position
 * and collider size. SetItemoffset places it at that rest position plus an offset looked up by the
 * two digits that end the current sprite's name. While dragged, the pivot follows the grab point,
 * the collider shrinks to 20×20 and the item moves above the character. On release outside a
 * DropArea it returns to rest, hides its image and restores its thumbnail; otherwise it eases back
 * to where it was picked up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragSnapItem: Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler {
    private RectTransform rectTransform;
    private bool isInsideCol;
    public ThumbnailItem thumbnailItem;
    private int siblingIndex;
    private Transform screen;
    private Transform character;
    private Vector3 startLocalPos;
    private Vector3 startLocalPosWithNewPivot;

    [SerializeField]
    private Index_Offset offsetsByIndex;
    private Vector2 boxColliderSize;

    // Start is called before the first frame update
    protected override void Start() {
        rectTransform = GetComponent<RectTransform>( );
        screen = transform.parent.parent;
        character = transform.parent;
        startLocalPos = transform.localPosition;
        boxColliderSize = GetComponent<BoxCollider2D>( ).size;
    }

    public void SetItemoffset( ) {
        if( image.sprite != null ) {
            // A sprite named top_05 gives index 5; the name must end in two digits or int.Parse
            // throws.
            int index = int.Parse( image.sprite.name.Substring( image.sprite.name.Length - 2 ) );
            transform.localPosition = startLocalPos + (Vector3)offsetsByIndex[index];
        }
    }

    public void OnBeginDrag( PointerEventData eventData ) {
        //set pivot to hand position
        RectTransformUtility.ScreenPointToLocalPointInRectangle( rectTransform , eventData.position , null , out Vector2 localPoint );
        Vector2 normalizedPoint = Rect.PointToNormalized( rectTransform.rect , localPoint );
        rectTransform.pivot = normalizedPoint;
        rectTransform.position = new Vector2( Input.mousePosition.x , Input.mousePosition.y );
        siblingIndex = transform.GetSiblingIndex( );
        // Local position after the pivot change, used as the point the item eases back to when
        // released inside the drop area.
        startLocalPosWithNewPivot = rectTransform.localPosition;
        // Shrinks the overlap test to a small area around the transform, which now sits at the
        // pointer.
        GetComponent<BoxCollider2D>( ).size = new Vector2( 20 , 20 );

        transform.SetParent( screen );
        Pupils.Active = true;
    }

    public void OnDrag( PointerEventData eventData ) {
        rectTransform.position = new Vector2( Input.mousePosition.x , Input.mousePosition.y );
    }

    public void OnEndDrag( PointerEventData eventData ) {
        //reset it's position to its old place
        transform.SetParent( character );
        transform.SetSiblingIndex( siblingIndex );
        // Restores the collider size recorded in Start.
        GetComponent<BoxCollider2D>( ).size = boxColliderSize;
        if( !isInsideCol ) {
            // Puts the item back at the recorded rest position without any sprite offset before
            // hiding it.
            transform.localPosition = startLocalPos;
            image.enabled = false;
            thumbnailItem.Appear( );
        } else {
            int index = int.Parse( image.sprite.name.Substring( image.sprite.name.Length - 2 ) );
            var localOffset = Vector3.zero;
            if( offsetsByIndex.Count > 0 )
                localOffset = offsetsByIndex[index];
            // easeOutBack overshoots slightly before it settles, so the item snaps back with a
            // small bounce over 0.3 seconds.
            iTween.MoveTo( gameObject , iTween.Hash( "position" , startLocalPosWithNewPivot ,
              "time" , 0.3f ,
              "easeType" , iTween.EaseType.easeOutBack ,
              "islocal" , true ) );
        }
    }

    private void OnTriggerStay2D( Collider2D collision ) {
        if( !isInsideCol && collision.CompareTag( "DropArea" ) ) {
            isInsideCol = true;
        }
    }

    private void OnTriggerExit2D( Collider2D collision ) {
        if( collision.CompareTag( "DropArea" ) ) {
            isInsideCol = false;
        }
    }
}
