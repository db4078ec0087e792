/*
 * Plays the named sound event through OneShotSound on pointer down, before a click completes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickSoundEvent: MonoBehaviour, IPointerDownHandler
{
	public string eventName;

	public void OnPointerDown (PointerEventData eventData)
	{
		OneShotSound.instance.PlayEvent (eventName);
	}
}
