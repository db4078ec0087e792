/*
 * Plays the named clip once through OneShotSound whenever this UI element is clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickSound: MonoBehaviour, IPointerClickHandler
{
	public string clipName;
	public float volume = 1;

	public void OnPointerClick (PointerEventData eventData)
	{
		OneShotSound.instance.Play (clipName, volume, 1);
	}
}
