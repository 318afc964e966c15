/*
 * Sells three store products. Each Buy method passes its product id to Store.Purchase with
 * OnPurchase as the callback, and OnPurchase does nothing unless paid. no_ads stores NeverShowAds
 * as True, which PlayRewardedAd checks. no_weapon_ads saves BoughtAllGuns and calls SetAllUnlocked
 * on the Loadout. donate changes nothing.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppPurchases : MonoBehaviour
{
    public static InAppPurchases instance;

    const string noAds = "no_ads";
    const string donate = "donate";
    const string noWeaponAds = "no_weapon_ads";

    void Awake()
    {
        instance = this;
    }

    public void BuyNoAds()
    {
        Store.Purchase(noAds, OnPurchase);
    }

    public void BuyDonate()
    {
        Store.Purchase(donate, OnPurchase);
    }

    public void BuyNoWeaponAds()
    {
        Store.Purchase(noWeaponAds, OnPurchase);
    }

    void OnPurchase(string product, bool paid)
    {
        if (!paid)
        {
            return;
        }

        if (product == noAds)
        {
            PlayerPrefs.SetString("NeverShowAds", "True");
        }
        else if (product == noWeaponAds)
        {
            PlayerPrefsX.SetBool("BoughtAllGuns", true);
            FindObjectOfType<Loadout>().SetAllUnlocked();
        }
    }
}
