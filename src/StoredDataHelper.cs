using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public static class StoredDataHelper
{
    private const string UNLOCKED_WORLDS_KEY = "UnlockedWorlds";

    private const string INAPP_BOUGHT_KEY = "InAppBought_";

    /// <summary>
    /// The indices of the gums whose price the current coins cover.
    /// </summary>
    public static List<int> GetAvailableToBuyGums()
    {
        return Affordable(DBs.GumPrices);
    }

    public static List<int> GetAvailableToBuyCharacters()
    {
        return Affordable(DBs.CharacterPrices);
    }

    /// <summary>
    /// Kept as a "-" list; only the first world is unlocked at start.
    /// </summary>
    public static List<int> GetUnlockedWorldsList()
    {
        return PlayerPrefs.GetString(UNLOCKED_WORLDS_KEY, "0").Split('-').Select(int.Parse).ToList();
    }

    public static bool IsInAppBought(InAppProduct product)
    {
        return PlayerPrefs.GetInt(INAPP_BOUGHT_KEY + product) == 1;
    }

    public static void SetInAppBought(InAppProduct product)
    {
        PlayerPrefs.SetInt(INAPP_BOUGHT_KEY + product, 1);
    }

    /// <summary>
    /// Every in-app but the non-consumables already bought.
    /// </summary>
    public static List<InAppProduct> GetInAppsAvailableToBuy()
    {
        return DBs.InAppDB.InAppInfos.Where(x => x.ProductType != ProductType.NonConsumable || !IsInAppBought(x.Product)).Select(x => x.Product).ToList();
    }

    private static List<int> Affordable(int[] prices)
    {
        int coins = PlayerDataFacade.Coins;
        return Enumerable.Range(0, prices.Length).Where(i => prices[i] <= coins).ToList();
    }
}
