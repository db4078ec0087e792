/*
 * An eye shadow brush that builds up colour on an EyeShadow image by raising its alpha while the
 * user drags over it. On entry it loads the shadow sprite for the thumbnail item and resets alpha
 * to 0 only when a different sprite was showing, so the same colour keeps its build-up. Each drag
 * event inside the area plays glitter and a sound and adds fadeAmountOnDrag to the alpha. Exit
 * stops the glitter and sets the animator's idol flag.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Animator ) )]
public class EyeShadeBrush: ItemUser {
    private UnityEngine.UI.Image eyeShadow;
    private Animator animator;

    [SerializeField]
    private ParticleSystem glitter;

    // Start is called before the first frame update
    void Start() {
        glitter.Stop( );
        animator = GetComponent<Animator>( );
    }

    private void OnTriggerStay2D( Collider2D collision ) {
        if( !isInsideCol && collision.CompareTag( "EyeShadow" ) ) {
            isInsideCol = true;
            eyeShadow = collision.GetComponent<UnityEngine.UI.Image>();
            // GetFileName trims the folders, so a thumbnail named blue is compared against
            // item_3_blue, the asset name of the sprite loaded below.
            if( eyeShadow.sprite == null || eyeShadow.sprite.name != string.Format( Path.GetFileName( "GamePlay/panel3_EyeShadow/Items/item_3_{0}" ) , thumbnailItem.name ) ) {
                eyeShadow.sprite = Resources.Load<Sprite>( $"GamePlay/panel3_EyeShadow/Items/item_3_{thumbnailItem.name}" );
                SetImageAlpha( eyeShadow , 0 );
            }
        }
    }

    private void OnTriggerExit2D( Collider2D collision ) {
        if( collision.CompareTag( "EyeShadow" ) ) {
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
                OneShotSound.instance.Play( useSoundsNames[useSoundsNames.Length == 1? 0: Random.Range( 0 , useSoundsNames.Length )] , 1f , 1f );
            }
            lastDragPos = eventData.position;
            // At the default 0.015, roughly 67 drag events raise alpha from 0 to full.
            SetImageAlpha( eyeShadow , eyeShadow.color.a + fadeAmountOnDrag );
            animator.SetBool( "idol" , false );
        }
    }
    [SerializeField]
    private float fadeAmountOnDrag = 0.015f;
    private Vector2 lastDragPos;
    /// <summary>
    /// Counts the pointer as still when it is no more than 0.01 pixels from the last drag position,
    /// then stops the sound and puts the animator back to idle.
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
