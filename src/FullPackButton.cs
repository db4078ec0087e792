/*
 * Hides this game object if the stored purchase flag is 1 at Start, or when the purchase event
 * fires later.
 */
using UnityEngine;

public class FullPackButton: MonoBehaviour
{
	void Awake ()
	{
		Purchaser.PurchaseSuccessHandler += PurchaseSuccess;
	}

	void Start ()
	{
		if (PlayerPrefs.GetInt ("purchase", 0) == 1) {
			gameObject.SetActive (false);
		}
	}

	void PurchaseSuccess ()
	{
		gameObject.SetActive (false);
	}

	void OnDestroy ()
	{
		Purchaser.PurchaseSuccessHandler -= PurchaseSuccess;
	}
}
