/*
 * A toggle that also raises a static event when the base switches the item on, meaning the value
 * is true and the item is unlocked. The event carries the sprite name of its second child's image,
 * read once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class HairSpray : ToggleItem
{
    public delegate void ToggleSpaySwitchToOn(string thumbFileName);

    private string thumbFileName;

    public static event ToggleSpaySwitchToOn ToggleSpaySwitchToOnHandler;

    protected override void Start()
    {
        base.Start();
        thumbFileName = transform.GetChild(1).GetComponent<Image>().sprite.name;
    }

    public override void OnValueChanged(bool value)
    {
        base.OnValueChanged(value);
        if (isItemNeedToSwitchOn && ToggleSpaySwitchToOnHandler != null)
        {
            ToggleSpaySwitchToOnHandler(thumbFileName);
        }
    }
}
