/*
 * Drives a character's face images from Animator events. A JSON asset lists the frame sprite names
 * for each animation, and each event takes frame i, loads it from the atlas and rewrites
 * "character01" in the name to the selected character. Other code changes animation through
 * SetTrigger, and the Idol event returns the state to Idol. Once LockIdol is set, every later
 * trigger is ignored, and FreezeAndSmile turns off the Animator so no more events change the face.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using System.Collections;

public class Face : MonoBehaviour
{

    public SpriteAtlas faceAtlas;
    public Image face;
    public Image eyebrows;
    public Image pupils;
    public Image headBack_white;

    private Sprite happyFace;

    private string characterName;

    // animations
    public TextAsset animationsJson;
    private AnimationData animationData;
    private Animator animator;

    public bool LockIdol;
    /// <summary>
    /// Name of the last trigger fired; SetTrigger and the delayed coroutine compare against it to
    /// drop repeats.
    /// </summary>
    private string currentTrigger = "Idol";

    private void Awake()
    {
        // The sprite set in the scene is kept as the smile that FreezeAndSmile restores.
        happyFace = face.sprite;
        animator = GetComponent<Animator>();
        // The PlayerPrefs index is formatted to two digits and defaults to 1, so index 3 gives
        // "character03".
        characterName = "character" + PlayerPrefs.GetInt("character index", 1).ToString("00");
        animationData = JsonUtility.FromJson<AnimationData>(animationsJson.text);
    }

    public void SetTrigger(string trigger)
    {
        if (LockIdol || currentTrigger == trigger) return;

        // From Idol the trigger fires at once with its sound. From any other state it waits one
        // second, then fires without a sound unless that trigger has already become current.
        if (currentTrigger == "Idol")
        {
            currentTrigger = trigger;
            animator.SetTrigger(trigger);
            OneShotSound.instance.PlayEvent(trigger);
        }
        else
            StartCoroutine(SetTriggerDelay(trigger));
    }
    private IEnumerator SetTriggerDelay(string trigger)
    {
        yield return new WaitForSeconds(1);
        if (currentTrigger == trigger) yield break;

        currentTrigger = trigger;
        animator.SetTrigger(trigger);
    }


    // animation events

    private void Surprised(int i)
    {
        // Called by an animation event with frame index i; the eyebrows use the same index as the
        // face.
        var animation = animationData.animations.surprised;
        SetFaceSprite(animation.frames[i]);
        var eyebrow = animationData.animations.eyebrows;
        SetEyebrowsSprite(eyebrow.frames[i]);
    }

    private void HairDry(int i)
    {
        var animation = animationData.animations.hairDry;
        if (i == 2)
        {
            // Frame 2 hides the pupils and the white head back, and any other frame shows them
            // again.
            headBack_white.enabled = pupils.enabled = false;
        }
        else
        {
            headBack_white.enabled = pupils.enabled = true;
        }
        SetFaceSprite(animation.frames[i]);
    }

    private void Relaxing(int i)
    {
        var animation = animationData.animations.relaxing;
        if (i == 2)
        {
            headBack_white.enabled = pupils.enabled = false;
        }
        else
        {
            headBack_white.enabled = pupils.enabled = true;
        }
        SetFaceSprite(animation.frames[i]);
    }

    private void Blink(int i)
    {
        var animation = animationData.animations.blink;
        SetFaceSprite(animation.frames[i]);
    }

    private void Happy(int i)
    {
        var animation = animationData.animations.happy;
        if (i == 2)
        {
            headBack_white.enabled = pupils.enabled = false;
        }
        else
        {
            headBack_white.enabled = pupils.enabled = true;
        }
        SetFaceSprite(animation.frames[i]);
    }

    private void Idol()
    {
        SetTrigger("Idol");

        // Holding the primary mouse button when Idol is reached locks the face; nothing in this
        // class clears LockIdol.
        if (Input.GetKey(KeyCode.Mouse0))
            LockIdol = true;
    }

    public void BackToNormal()
    {
        SetEyebrowsSprite("character01_eyebrows_00.png");
        SetFaceSprite("character01_blink_00.png");
    }


    private void SetEyebrowsSprite(string spriteName)
    {
        eyebrows.sprite = faceAtlas.GetSprite(
            spriteName
            .Replace("character01", characterName)
            .Replace("character05", "character03")
            );
        // A missing sprite is printed and sizing is skipped, because the pivot math needs a
        // sprite.
        if (eyebrows.sprite == null)
        {
            print(spriteName.Replace("character01", characterName));
            return;
        }
        eyebrows.SetNativeSize();
        // Sprite.pivot is in pixels, so dividing by the rect size gives a normalized pivot: pivot
        // (50, 100) in a 100×200 sprite gives (0.5, 0.5).
        eyebrows.rectTransform.pivot = eyebrows.sprite.pivot / eyebrows.sprite.rect.size;
    }

    private void SetFaceSprite(string spriteName)
    {
        // Blink frame 00 brings back the pupils that earlier frames hid.
        if (spriteName == "character01_blink_00.png")
            headBack_white.enabled = pupils.enabled = true;
        face.sprite = faceAtlas.GetSprite(spriteName.Replace("character01", characterName));

        face.SetNativeSize();
        face.rectTransform.pivot = face.sprite.pivot / face.sprite.rect.size;
    }


    public void FreezeAndSmile()
    {
        // With the Animator off, no animation event can replace the smile set below.
        animator.enabled = false;
        headBack_white.enabled = pupils.enabled = true;
        face.sprite = happyFace;
        face.SetNativeSize();
        face.rectTransform.pivot = face.sprite.pivot / face.sprite.rect.size;

    }
}
