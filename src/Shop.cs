/*
 * A purchase window that hides the scene's full-pack button while open and shows it again on close
 * unless a purchase flag is stored. It listens to a static purchase-success event from Awake to
 * OnDestroy; on success it skips the close sound and button restore and just tears down.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class Shop : Window
{
    GameObject fullPackButton;

    private void Awake()
    {
        Purchaser.PurchaseSuccessHandler += PurchaseSuccess;
    }

    private void Start()
    {
        fullPackButton = GameObject.Find("fullPackButton");
        if (fullPackButton)
        {
            fullPackButton.SetActive(false);
        }
    }

    public void Buy()
    {
        Purchaser.instance.BuyNonConsumable();
    }

    public void RestorePurchases()
    {
        Purchaser.instance.RestorePurchases();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        if (fullPackButton && PlayerPrefs.GetInt("purchase", 0) == 0)
        {
            fullPackButton.SetActive(true);
        }
        CloseWindowEnd();
    }

    void PurchaseSuccess()
    {
        CloseWindowEnd();
    }

    private void OnDestroy()
    {
        Purchaser.PurchaseSuccessHandler -= PurchaseSuccess;
    }
}
