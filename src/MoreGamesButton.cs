/*
 * Shows a sprite loaded from Resources, using the image path of a randomly chosen active promo
 * game.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class MoreGamesButton: MonoBehaviour
{
	[SerializeField] private Image moreGamesImage;

	void Start ()
	{
		var promoImages = MoreGamesManger.instance.ActivePromoGames.Select (promoGame => promoGame.promoImagePath).ToList ();

		moreGamesImage.sprite = Resources.Load<Sprite> (promoImages [Random.Range (0, promoImages.Count)]);
	}
}
