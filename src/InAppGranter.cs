using UnityEngine.Purchasing;

public static class InAppGranter
{
    /// <summary>
    /// A non-consumable is marked bought; the coins are added unless the purchase is restored.
    /// </summary>
    public static void GrantInApp(InAppProduct product, bool isRestoring)
    {
        InAppInfo info = DBs.InAppDB.GetInAppInfo(product);
        if (info.ProductType == ProductType.NonConsumable)
        {
            StoredDataHelper.SetInAppBought(product);
        }
        if (!isRestoring)
        {
            PlayerDataFacade.AddCoins(info.Coins);
        }
    }
}
