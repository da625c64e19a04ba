using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class InAppTests : PlayerTest
{
    /// <summary>
    /// Reassigned by every Popup() call, so they always refer to the parts of the popup built most
    /// recently.
    /// </summary>
    TextMeshProUGUI infoText;
    List<GameObject> successObjects;
    List<GameObject> failureObjects;

    InAppResultPopupUI Popup()
    {
        InAppResultPopupUI popup = new GameObject("Popup").AddComponent<InAppResultPopupUI>();
        infoText = new GameObject().AddComponent<TextMeshProUGUI>();
        successObjects = new List<GameObject> { new GameObject() };
        failureObjects = new List<GameObject> { new GameObject() };
        StandInPlayer.SetField(popup, "infoText", infoText);
        StandInPlayer.SetField(popup, "successObjects", successObjects);
        StandInPlayer.SetField(popup, "failureObjects", failureObjects);
        return popup;
    }

    InAppManager_Base Shop()
    {
        GameObject shop = new GameObject("Shop");
        InAppUI ui = shop.AddComponent<InAppUI>();
        StandInPlayer.SetField(ui, "loadingObject", new GameObject());
        // A fresh popup, and with it fresh infoText and object lists, is built for every shop.
        StandInPlayer.SetField(ui, "popupPrefab", Popup());
        InAppManager_Base manager = shop.AddComponent<InAppManager_UnityIAP>();
        StandInPlayer.SetField(manager, "ui", ui);
        return manager;
    }

    [Fact]
    public void AnUnpaidPurchaseShowsTheFailurePopupAndGrantsNothing()
    {
        Shop().BuyProduct(InAppProduct.CoinsSmall);

        // Without StandInStore.Paying the purchase fails. The generic failure text and failure
        // object show, and the coin balance stays at 0.
        Assert.Equal("Something went wrong. Sorry.", infoText.text);
        Assert.True(failureObjects[0].activeSelf);
        Assert.False(successObjects[0].activeSelf);
        Assert.Equal(0, PlayerDataFacade.Coins);
    }

    [Fact]
    public void APaidPurchaseIsValidatedGrantedLoggedAndShown()
    {
        // Paying lets the purchase go through the whole path checked below: one OnProductBought
        // event, 3000 coins, a receipt log line, both Facebook revenue events at 4.99 and the
        // success text naming the product title.
        StandInStore.Paying = true;
        InAppManager_Base shop = Shop();
        List<InAppProduct> bought = new List<InAppProduct>();
        shop.OnProductBought += (product, isRestoring) => bought.Add(product);

        shop.BuyProduct(InAppProduct.CoinsLarge);

        Assert.Equal(new[] { InAppProduct.CoinsLarge }, bought);
        Assert.Equal(3000, PlayerDataFacade.Coins);
        Assert.Contains(logs, l => l.StartsWith("Log: Product receipt: productID=coins_large"));
        Assert.Contains("Log: FB.LogAppEvent(fb_mobile_spent_credits, 4.99, {Currency=USD})", logs);
        Assert.Contains("Log: FB.LogAppEvent(fb_mobile_purchase, 4.99, {Currency=USD})", logs);
        Assert.Equal("You have bought\nChest of Coins\n\n<color=white>THANK YOU!</color>", infoText.text);
    }

    [Fact]
    public void ARefusedReceiptAMissingIdAndNoStoreEachShowTheirFailure()
    {
        InAppManager_Base shop = Shop();
        Product forged = new Product("coins_small", ProductType.Consumable) { receipt = "forged" };
        ((IStoreListener)shop).ProcessPurchase(new PurchaseEventArgs(forged));
        Assert.Contains("Error: Cannot validate purchase. Cheater/Hacker detected", logs);
        Assert.Equal(0, PlayerDataFacade.Coins);

        // 99 is not one of the shop's products, so the unavailable text is shown.
        shop.BuyProduct((InAppProduct)99);
        Assert.Equal("This product is unavailable right now.", infoText.text);

        Application.internetReachability = NetworkReachability.NotReachable;
        // The shop is built while unreachable, so both buying and restoring see no connection.
        InAppManager_Base offline = Shop();
        offline.BuyProduct(InAppProduct.CoinsSmall);
        Assert.Equal("Please check your Internet connection and try again.", infoText.text);
        Assert.False(offline.RestorePurchases());
    }

    [Fact]
    public void RestoringWorksOnlyOnAppleAndGrantsTheStarterPackQuietly()
    {
        // On the default platform restoring is refused.
        Assert.False(Shop().RestorePurchases());

        Application.platform = RuntimePlatform.IPhonePlayer;
        StandInStore.Paying = true;
        InAppManager_Base shop = Shop();
        List<string> bought = new List<string>();
        shop.OnProductBought += (product, isRestoring) => bought.Add(product + " " + isRestoring);
        shop.BuyProduct(InAppProduct.StarterPack);
        infoText.text = string.Empty;

        // Restoring on iPhone fires OnProductBought again with isRestoring true. Coins stay at
        // 1500, infoText stays empty and the spent-credits event is logged only once.
        Assert.True(shop.RestorePurchases());

        Assert.Equal(new[] { "StarterPack False", "StarterPack True" }, bought);
        Assert.Equal(1500, PlayerDataFacade.Coins);
        Assert.Equal(string.Empty, infoText.text);
        Assert.Single(logs, l => l.Contains("fb_mobile_spent_credits"));
    }

    [Fact]
    public void OnIOSInitOrdersThePromotionsAndShowsOnlyTheInAppsStillAvailable()
    {
        Application.platform = RuntimePlatform.IPhonePlayer;
        // The starter pack is marked bought before the shop exists, so its init must treat it as
        // owned.
        StoredDataHelper.SetInAppBought(InAppProduct.StarterPack);

        Shop();

        string order = logs.Single(l => l.Contains("SetStorePromotionOrder"));
        // The three product IDs are only checked as a set, since the promotion order itself is not
        // pinned here.
        Assert.Equal(new[] { "coins_large", "coins_small", "starter_pack" }, order.Split('[', ']')[1].Split(", ").OrderBy(x => x));
        // All three products are hidden first, then only the two coin packs are shown again; the
        // owned starter pack stays hidden.
        Assert.Equal(new[] { "coins_small, Hide", "coins_large, Hide", "starter_pack, Hide", "coins_small, Show", "coins_large, Show" },
            logs.Where(l => l.Contains("Visibility")).Select(l => l.Split('(', ')')[1]));
    }

    [Fact]
    public void ThePopupShowsItsTextsAndClosesOnCancelOrCloseButton()
    {
        InAppResultPopupUI popup = Popup();
        popup.ShowFailurePopup(PurchaseFailureReason.DuplicateTransaction);
        Assert.Equal("You have already purchased this.", infoText.text);
        popup.ShowSuccessPopup("Gum");
        Assert.StartsWith("You have bought\nGum", infoText.text);
        Assert.True(successObjects[0].activeSelf);
        Assert.False(failureObjects[0].activeSelf);

        popup.ShowFailurePopup(PurchaseFailureReason.UserCancelled);
        InAppResultPopupUI other = Popup();
        other.OnCloseButtonClicked();

        // Unity's overloaded equality makes a destroyed object compare equal to null. A cancelled
        // purchase destroys the popup, and the close button destroys the other one.
        Assert.True(popup == null);
        Assert.True(other == null);
    }
}
