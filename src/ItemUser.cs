using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for items dragged from the side panel; subclasses set isInsideCol from trigger callbacks
/// and act on release.
/// </summary>
public abstract class ItemUser : MonoBehaviour
{
    // Thumbnail item component which placed on left panel
    public ThumbnailItem thumbnailItem;

    // Does dragged item on another place
    protected bool isInsideCol = false;

    [SerializeField] protected string selectSoundName;
    [SerializeField] protected string[] useSoundsNames;

    public virtual void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The item jumps straight to the pointer when a drag starts, so no grab offset is kept.
        transform.position = new Vector2(eventData.position.x, eventData.position.y);

        OneShotSound.instance.Play(selectSoundName);
    }

    public virtual void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        transform.position = new Vector2(eventData.position.x, eventData.position.y);
    }

    protected void SetImageAlpha(Image image, float alpha)
    {
        // Alpha is clamped to 0..1, so repeated fade steps cannot overshoot either end.
        if (alpha < 0) alpha = 0;
        else if (alpha > 1) alpha = 1;

        var color = image.color;
        color.a = alpha;
        image.color = color;
    }

    public virtual void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // If dragged item on target object then set Relaxing animation and destroy
        // If not destroy item
        if (isInsideCol)
        {
            GamePlayManager.instance.face.SetTrigger("Relaxing");
        }
        // The dragged copy is always destroyed, whether the drop hit its target or not.
        Destroy(gameObject);
    }
}
