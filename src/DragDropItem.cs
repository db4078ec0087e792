/*
 * Lets an item already placed on the character be dragged again. At drag start the pivot moves to
 * the grabbed point so the item doesn't jump, and the item is reparented to the character's parent
 * so it follows the mouse above the character. On release it returns under the character at its
 * old sibling index. If released outside any DropArea, it is removed (accessories destroyed,
 * others hidden) and its thumbnail appears again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragDropItem: Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler {
    private RectTransform rectTransform;
    private bool isInsideCol;
    public ThumbnailItem thumbnailItem;
    private int siblingIndex;
    private Transform screen;
    private Transform character;

    // Start is called before the first frame update
    protected override void Start() {
        rectTransform = GetComponent<RectTransform>( );
        // Assumes the item starts as a direct child of the character, whose own parent is the
        // screen.
        screen = transform.parent.parent;
        character = transform.parent;
    }

    public void OnBeginDrag( PointerEventData eventData ) {
        //set pivot to hand position
        RectTransformUtility.ScreenPointToLocalPointInRectangle( rectTransform , eventData.position , null , out Vector2 localPoint );
        // Converts the grab point to 0–1 rect coordinates; grabbing the centre gives pivot (0.5,
        // 0.5), so the item's position then equals the pointer.
        Vector2 normalizedPoint = Rect.PointToNormalized( rectTransform.rect , localPoint );
        rectTransform.pivot = normalizedPoint;
        rectTransform.position = new Vector2( Input.mousePosition.x , Input.mousePosition.y );
        siblingIndex = transform.GetSiblingIndex( );

        transform.SetParent( screen );
        Pupils.Active = true;
    }

    public void OnDrag( PointerEventData eventData ) {
        rectTransform.position = new Vector2( Input.mousePosition.x , Input.mousePosition.y );
    }

    public void OnEndDrag( PointerEventData eventData ) {
        //reset it's position to its old place
        transform.SetParent( character );
        // Restores the item's order among the character's children, so layering is unchanged after
        // the drag.
        transform.SetSiblingIndex( siblingIndex );
        if( !isInsideCol ) {
            if( gameObject.CompareTag( "Accessory" ) ) {
                Destroy( gameObject );
            } else {
                gameObject.SetActive( false );
            }
            if( thumbnailItem != null ) {
                thumbnailItem.Appear( );
            }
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
