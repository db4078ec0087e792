/*
 * A sponge that removes blush: while it is dragged over a Cheek image, each drag event lowers that
 * image's alpha by fadeAmountOnDrag and starts a use sound if none is playing. Leaving the cheek
 * stops the sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlushSponge: ItemUser {
    private UnityEngine.UI.Image cheekBlush;

    [SerializeField]
    private float fadeAmountOnDrag = 0.007f;

    // Start is called before the first frame update
    void Start() {

    }
    private void OnTriggerStay2D( Collider2D collision ) {
        if( !isInsideCol && collision.CompareTag( "Cheek" ) ) {
            isInsideCol = true;
            cheekBlush = collision.GetComponent<UnityEngine.UI.Image>( );
        }
    }

    private void OnTriggerExit2D( Collider2D collision ) {
        if( collision.CompareTag( "Cheek" ) ) {
            OneShotSound.instance.Stop( );
            isInsideCol = false;
        }
    }

    public override void OnDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        base.OnDrag( eventData );
        if( isInsideCol ) {
            // Once alpha reaches 0 nothing more happens, so no sound starts on a bare cheek; with
            // 0.007, about 143 drag events take alpha from 1 to 0.
            if( cheekBlush.color.a > 0 ) {
                if( !OneShotSound.instance.IsPlaying ) {
                    OneShotSound.instance.Play( useSoundsNames[useSoundsNames.Length == 1? 0: UnityEngine.Random.Range( 0 , useSoundsNames.Length )] , 1f , 1f );
                }
                SetImageAlpha( cheekBlush , cheekBlush.color.a - fadeAmountOnDrag );

            }
        }
    }

    public override void OnEndDrag( UnityEngine.EventSystems.PointerEventData eventData ) {
        base.OnEndDrag( eventData );

    }
}
