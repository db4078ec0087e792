/*
 * Shifts the object once in Awake by an offset chosen from the screen aspect: positionVaryThin at
 * 0.5 or less, positionThin up to 0.625, and nothing on wider screens.
 */
using UnityEngine;

public class TallScreenPositioner : MonoBehaviour
{
    [SerializeField]
    private Vector2 positionThin;
    [SerializeField]
    private Vector2 positionVaryThin;

    private void Awake()
    {
        if (Camera.main.aspect <= 0.5f)
        {
            transform.localPosition += (Vector3)positionVaryThin;
        }
        else if (Camera.main.aspect <= 0.625f)
        {
            transform.localPosition += (Vector3)positionThin;
        }
    }
}
