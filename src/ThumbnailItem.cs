/*
 * A thumbnail in the item strip that spawns a draggable item. The first unlocked drag instantiates
 * a single ItemUser shared by every thumbnail, and the drag events are forwarded to it. A locked
 * thumbnail, one whose PremiumItem shows an indicator, starts the premium flow on drag or tap
 * instead, until any purchase succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Animator))]
public class ThumbnailItem : MonoBehaviour, IPointerClickHandler
{
    public GameObject ItemUserPrefab;
    public bool needToAppearAfterRelease = true;
    public static GameObject lastThumbnail;

    [HideInInspector]
    public int accessoryIndex = 1;

    [HideInInspector]
    public bool isLocked;

    private Transform gameScreen;
    public Animator Animator { get; private set; }
    /// <summary>
    /// Static, so one ItemUser serves all thumbnails; it is created only while none exists, and its
    /// thumbnailItem is set only at that creation.
    /// </summary>
    private static ItemUser itemUser;
    private Image image;

    public string appearSoundEvent;

    private PremiumItem premiumItem;

    private void Start()
    {
        premiumItem = GetComponent<PremiumItem>();
        gameScreen = GamePlayManager.instance.screen.transform;
        isLocked = premiumItem != null && premiumItem.defaultIndicatorKind != IndicatorKind.None;
        Animator = GetComponent<Animator>();
        image = GetComponent<Image>();
        Purchaser.PurchaseSuccessHandler += PurchaseSuccess;
    }
    private void PurchaseSuccess()
    {
        isLocked = false;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (isLocked)
        {
            premiumItem.OnClick();
            return;
        }
        Pupils.Active = true;
        OneShotSound.instance.PlayEvent(appearSoundEvent);
        // The thumbnail image stays hidden while its item is dragged; OnEndDrag shows it again
        // only when needToAppearAfterRelease is set.
        image.enabled = false;
        if (!itemUser)
        {
            itemUser = Instantiate(ItemUserPrefab, transform.position, ItemUserPrefab.transform.rotation, gameScreen).GetComponent<ItemUser>();
            itemUser.thumbnailItem = this;
        }
        itemUser.OnBeginDrag(eventData);
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Events are dropped while the thumbnail is locked or before any ItemUser exists.
        if (isLocked || !itemUser)
        {
            return;
        }
        itemUser.OnDrag(eventData);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (isLocked || !itemUser)
        {
            return;
        }
        if (needToAppearAfterRelease)
        {
            Appear();
        }
        itemUser.OnEndDrag(eventData);
    }
    public void Appear()
    {
        image.enabled = true;
        Animator.SetTrigger("appear");
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isLocked)
        {
            premiumItem.OnClick();
        }
        else
        {
            Animator.SetTrigger("click");
            OneShotSound.instance.PlayEvent("Click Item");
        }
    }
    private void OnDestroy()
    {
        Purchaser.PurchaseSuccessHandler -= PurchaseSuccess;
    }
}
