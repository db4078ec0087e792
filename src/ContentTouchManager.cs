/*
 * Sits on a scroll list and decides, at the start of each drag, whether the gesture moves a
 * thumbnail or scrolls the list. It raycasts under the pointer for a ThumbnailItem on a hit object
 * or its parent. If one is found and the first movement is upward at least as much as sideways, it
 * disables the ScrollRect and forwards drag events to that thumbnail. Otherwise it forwards them
 * to SnapScrollRect. Update ends the gesture once the mouse button is released.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ContentTouchManager: MonoBehaviour, IBeginDragHandler, IDragHandler, ICancelHandler {
    ThumbnailItem touchThumbnail;
    private ScrollRect scrollRect;
    private SnapScrollRect scrollRectSnap;
    bool canDragThumbnail = true;

    bool isBeginDrag;

    void Start() {
        scrollRect = GetComponent<ScrollRect>();
        scrollRectSnap = GetComponent<SnapScrollRect>();
    }

    public void OnBeginDrag( PointerEventData eventData ) {
        isBeginDrag = true;
        touchThumbnail = null;
        List<RaycastResult> result = new List<RaycastResult>( );
        EventSystem.current.RaycastAll( eventData , result );
        foreach( var touch in result ) {
            touchThumbnail = touch.gameObject.GetComponent<ThumbnailItem>( );
            if( touchThumbnail == null ) {
                touchThumbnail = touch.gameObject.transform.parent.GetComponent<ThumbnailItem>( );
            }

            if( touchThumbnail != null ) {
                break;
            }
        }

        // Example: delta (3, 5) passes because 3 ≤ 5, while delta (5, 3) or any downward delta
        // fails, and the list scrolls instead.
        if( touchThumbnail && ( Mathf.Abs( eventData.delta.x ) <= eventData.delta.y ) ) {
            scrollRect.enabled = false;
            touchThumbnail.OnBeginDrag( eventData );
        } else {
            // Stays false until the end of the drag resets it, so the rest of this gesture goes to
            // the scroll list.
            canDragThumbnail = false;
        }
    }

    public void OnDrag( PointerEventData eventData ) {
        if( touchThumbnail && canDragThumbnail ) {
            touchThumbnail.OnDrag( eventData );
        } else {
            scrollRectSnap.OnDrag( );
        }
    }

    private void Update( ) {
        // The class does not implement IEndDragHandler, so the end of a drag is found here by
        // polling the left mouse button.
        if( isBeginDrag && !Input.GetKey( KeyCode.Mouse0 ) ) {
            OnCancel( null );
        }
    }

    public void OnCancel( BaseEventData eventData ) {
        OnEndDrag( null );
    }

    public void OnEndDrag( PointerEventData eventData ) {
        isBeginDrag = false;
        if( touchThumbnail && canDragThumbnail ) {
            scrollRect.enabled = true;
            touchThumbnail.OnEndDrag( eventData );
        } else {
            scrollRectSnap.DragEnd( );
            canDragThumbnail = true;
        }
    }
}
