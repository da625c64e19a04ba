/*
 * Holds the fixed in-app catalog and looks entries up by enum value or by store ID. GetInAppInfo
 * and GetProductID give null for an enum value with no entry. GetProductByID throws
 * InvalidOperationException for an ID that is not in the catalog. DBs keeps one shared InAppDB
 * plus the gum and character prices in coins.
 */
using System.Linq;
using UnityEngine.Purchasing;

public enum InAppProduct
{
    CoinsSmall,
    CoinsLarge,
    StarterPack
}

public class InAppInfo
{
    public InAppProduct Product;

    public string ProductID;

    public ProductType ProductType;

    public float Price;

    public string Title;

    public int Coins;
}

public class InAppDB
{
    /// <summary>
    /// Lookups take the first match, so each Product and each ProductID should appear only once.
    /// </summary>
    public readonly InAppInfo[] InAppInfos = new InAppInfo[]
    {
        new InAppInfo { Product = InAppProduct.CoinsSmall, ProductID = "coins_small", ProductType = ProductType.Consumable, Price = 0.99f, Title = "Handful of Coins", Coins = 500 },
        new InAppInfo { Product = InAppProduct.CoinsLarge, ProductID = "coins_large", ProductType = ProductType.Consumable, Price = 4.99f, Title = "Chest of Coins", Coins = 3000 },
        new InAppInfo { Product = InAppProduct.StarterPack, ProductID = "starter_pack", ProductType = ProductType.NonConsumable, Price = 2.99f, Title = "Starter Pack", Coins = 1500 }
    };

    public InAppInfo GetInAppInfo(InAppProduct product)
    {
        return this.InAppInfos.FirstOrDefault(x => x.Product == product);
    }

    /// <summary>
    /// Null for a product that has no entry here.
    /// </summary>
    public string GetProductID(InAppProduct product)
    {
        InAppInfo info = this.GetInAppInfo(product);
        return info != null ? info.ProductID : null;
    }

    public InAppProduct GetProductByID(string productID)
    {
        return this.InAppInfos.First(x => x.ProductID == productID).Product;
    }
}

/// <summary>
/// The game's data, as plain data.
/// </summary>
public static class DBs
{
    public static readonly InAppDB InAppDB = new InAppDB();

    /// <summary>
    /// Index i is item i's price in coins. Item 0 costs 0, so StoredDataHelper lists it as
    /// affordable at any balance of zero or more.
    /// </summary>
    public static readonly int[] GumPrices = new int[] { 0, 250, 500, 1000, 2500 };

    public static readonly int[] CharacterPrices = new int[] { 0, 1000, 2000, 5000 };
}
