/*
 * A draggable accessory that, on Start, shows the sprite for its thumbnail item's current
 * accessory index and then advances that index, so the next copy spawned from the same thumbnail
 * shows the next variant. The trigger callbacks track whether it overlaps a DropArea. Releasing
 * inside one plays a use sound and clones the object under the character as a DragDropItem. The
 * previously used thumbnail is then made to appear again.
 */
using UnityEngine;

public class Accessory: ItemUser {
    private UnityEngine.UI.Image image;
    // Start is called before the first frame update
    void Start() {
        image = GetComponent<UnityEngine.UI.Image>();
        // The index is formatted with two digits, so index 3 loads a sprite whose name ends in
        // _03.
        image.sprite = Resources.Load<Sprite>( $"GamePlay/Panel12_MakeUp/Items/{thumbnailItem.name}_{thumbnailItem.accessoryIndex.ToString( "00" )}" );
        image.SetNativeSize( );
        // Cycles 1→2→3→1: index 3 wraps to 1, and any other value is incremented.
        thumbnailItem.accessoryIndex = thumbnailItem.accessoryIndex == 3? 1: thumbnailItem.accessoryIndex + 1;
    }
    /// <summary>
    /// Static, so every Accessory shares it; it records which thumbnail the last successful drop
    /// came from.
    /// </summary>
    private static ThumbnailItem lastUsedThumbnailItem = null;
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

    public override void OnDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        base.OnDrag( eventData );
     
    }

    public override void OnEndDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        if( isInsideCol ) {
            OneShotSound.instance.Play( useSoundsNames[useSoundsNames.Length == 1? 0: Random.Range( 0 , useSoundsNames.Length )] , 1f , 1f );
            var newItem = Instantiate( gameObject , transform.position , transform.rotation , GamePlayManager.instance.character.transform );
            newItem.transform.localScale = Vector3.one;
            // The clone loses its Accessory component and gets a DragDropItem instead, so a placed
            // accessory is moved or removed by dragging rather than spawning more copies.
            Destroy( newItem.GetComponent<Accessory>( ) );
            DragDropItem newDrag = newItem.AddComponent<DragDropItem>( );
            newDrag.thumbnailItem = thumbnailItem;
            newDrag.transition = UnityEngine.UI.Selectable.Transition.None;
            // The earlier thumbnail is brought back only when it differs from this one and its
            // Image is currently disabled.
            if( lastUsedThumbnailItem && lastUsedThumbnailItem != thumbnailItem && !lastUsedThumbnailItem.GetComponent<UnityEngine.UI.Image>( ).enabled ) {
                lastUsedThumbnailItem.Appear( );
            }
            lastUsedThumbnailItem = thumbnailItem;
        }
        base.OnEndDrag( eventData );
    }
}
