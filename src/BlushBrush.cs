/*
 * A blush brush that builds up colour on a Cheek image by raising its alpha while the user drags
 * over it. Entering a Cheek loads the blush sprite for the thumbnail item and resets alpha to 0
 * only if a different sprite was showing, so returning with the same colour keeps the opacity
 * already built. Each drag event inside the cheek plays glitter and a sound and adds
 * fadeAmountOnDrag to the alpha. Leaving stops the glitter and sets the animator's idol flag.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Animator ) )]
public class BlushBrush: ItemUser {
    private UnityEngine.UI.Image cheekBlush;
    private Animator animator;

    [SerializeField]
    private ParticleSystem glitter;

    // Start is called before the first frame update
    void Start() {
        glitter.Stop( );
        animator = GetComponent<Animator>( );
    }

    private void OnTriggerStay2D( Collider2D collision ) {
        if( !isInsideCol && collision.CompareTag( "Cheek" ) ) {
            isInsideCol = true;
            cheekBlush = collision.GetComponent<UnityEngine.UI.Image>( );
            // Path.GetFileName keeps only the item_2_{0} part, so for a thumbnail named red the
            // compared name is item_2_red, the asset name of the sprite loaded below.
            if( cheekBlush.sprite == null || cheekBlush.sprite.name != string.Format( Path.GetFileName( "GamePlay/panel2_Blush/Items/item_2_{0}" ) , thumbnailItem.name ) ) {
                cheekBlush.sprite = Resources.Load<Sprite>( $"GamePlay/panel2_Blush/Items/item_2_{thumbnailItem.name}" );
                SetImageAlpha( cheekBlush , 0 );
            }
        }
    }

    private void OnTriggerExit2D( Collider2D collision ) {
        if( collision.CompareTag( "Cheek" ) ) {
            glitter.Stop( );
            animator.SetBool( "idol" , true );
            isInsideCol = false;
        }
    }

    public override void OnDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        base.OnDrag( eventData );
        if( isInsideCol ) {
            glitter.Play( );
            if( !OneShotSound.instance.IsPlaying ) {
                OneShotSound.instance.Play( useSoundsNames[useSoundsNames.Length == 1? 0: UnityEngine.Random.Range( 0 , useSoundsNames.Length )] , 1f , 1f );
            }
            lastDragPos = eventData.position;
            // With the default 0.015, about 67 drag events take the alpha from 0 to 1.
            SetImageAlpha( cheekBlush , cheekBlush.color.a + fadeAmountOnDrag );
            animator.SetBool( "idol" , false );
        }
    }

    [SerializeField]
    private float fadeAmountOnDrag = 0.015f;
    private Vector2 lastDragPos;
    /// <summary>
    /// Treats the pointer as stopped when it is within 0.01 pixels of the position last recorded in
    /// OnDrag, then stops the sound and returns the animator to idle.
    /// </summary>
    public void CheckStopMove( ) {
        if( Vector2.Distance( Input.mousePosition , lastDragPos ) <= 0.01f ) {
            OneShotSound.instance.Stop( );
            animator.SetBool( "idol" , true );
        }
    }

    public override void OnEndDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        base.OnEndDrag( eventData );

    }
}
