/*
 * A toggle in a ToggleGroup that switches an item kind on. Turning on an unlocked toggle raises
 * ToggleSwitchToOnHandler with its kind, while turning on a locked one clears the group and starts
 * the premium flow. Lock state comes from the PremiumItem indicator in Start and is cleared by any
 * successful purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleItem : MonoBehaviour
{
    public delegate void ToggleSwitchToOn(ToggleItemKind toggleItemKind);

    public static event ToggleSwitchToOn ToggleSwitchToOnHandler;

    private Animator animator;

    [SerializeField]
    public ToggleItemKind toggleItemKind;

    protected PremiumItem premiumItem;
    protected ToggleGroup toggleGroup;
    protected bool isItemNeedToSwitchOn;

    [HideInInspector]
    public bool isLocked;
    protected virtual void Start()
    {
        premiumItem = GetComponent<PremiumItem>();
        isLocked = premiumItem != null && premiumItem.defaultIndicatorKind != IndicatorKind.None;
        toggleGroup = GetComponentInParent<ToggleGroup>();
        animator = GetComponent<Animator>();
        Purchaser.PurchaseSuccessHandler += PurchaseSuccess;
    }
    private void PurchaseSuccess()
    {
        isLocked = false;
    }
    public virtual void OnValueChanged(bool value)
    {
        // Subclasses read isItemNeedToSwitchOn after calling this base method, so it has to be set
        // before anything else happens here.
        isItemNeedToSwitchOn = value && !isLocked;
        animator.SetBool("Value", value);
        if (isItemNeedToSwitchOn)
        {
            if (ToggleSwitchToOnHandler != null)
            {
                ToggleSwitchToOnHandler(toggleItemKind);
            }
        }
        else if (value)
        {
            toggleGroup.SetAllTogglesOff();
            premiumItem.OnClick();
        }
    }
    private void OnDestroy()
    {
        Purchaser.PurchaseSuccessHandler -= PurchaseSuccess;
    }
}
