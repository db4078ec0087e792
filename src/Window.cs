/*
 * Base for popup windows: OpenWindow clones this object under the window manager, and teardown is
 * split so subclasses can play the close sound, run their own steps or animation, then call
 * CloseWindowEnd.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public abstract class Window : MonoBehaviour
{
    [SerializeField]
    protected string openWindowSoundName;
    [SerializeField]
    protected string closeWindowSoundEvent;

    public virtual void OpenWindow()
    {
        Transform window = Instantiate(this.gameObject, WindowManager.instance.transform).GetComponent<Transform>();
        window.name = this.gameObject.name;
        // First sibling draws beneath the manager's other children.
        window.SetAsFirstSibling();
        OneShotSound.instance.Play(openWindowSoundName, 1f, 1f);
        AdsManager.instance.HideBanner();
    }

    public virtual void CloseWindow()
    {
        OneShotSound.instance.PlayEvent(closeWindowSoundEvent);
    }

    protected void CloseWindowEnd()
    {
        AdsManager.instance.ShowBanner();
        Destroy(this.gameObject);
    }
}
