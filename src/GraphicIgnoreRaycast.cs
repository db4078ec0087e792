/*
 * Rejects every raycast point, so this graphic neither receives nor blocks UI pointer events.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GraphicIgnoreRaycast: MonoBehaviour, ICanvasRaycastFilter
{
	public bool IsRaycastLocationValid (Vector2 screenPoint, Camera eventCamera)
	{
		return false;
	}
}
