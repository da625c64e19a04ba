/*
 * Connects the game's purchase catalogue to Unity IAP. Awake registers every product from
 * DBs.InAppDB and starts asynchronous initialization, and OnInitialized stores the controller and
 * extension provider that IsInitialized checks before any store operation. BuyProduct shows a
 * loading object and sets isBuyingProduct before InitiatePurchase. The store then answers through
 * ProcessPurchase or OnPurchaseFailed, and both clear the flag. ProcessPurchase validates the
 * receipt, grants the product and raises OnProductBought, and it logs metrics only when the flag
 * marks a purchase the user started. Initialization also caches localized prices and, on iOS, sets
 * up promoted products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

public class InAppManager_UnityIAP : InAppManager_Base, IStoreListener
{
	/// <summary>
	/// Initialization is started at most once per component. The guard skips it when OnInitialized
	/// has already stored a controller.
	/// </summary>
	private void Awake()
	{
		if (this.storeController == null)
		{
			this.InitializePurchasing();
		}
	}

	/// <summary>
	/// Both references are set only in OnInitialized. This stays false until the store answers, and
	/// it stays false if OnInitializeFailed is called instead.
	/// </summary>
	private bool IsInitialized()
	{
		return this.storeController != null && this.storeExtensionProvider != null;
	}

	private void InitializePurchasing()
	{
		if (!this.IsInitialized())
		{
			// Each catalogue entry is registered with its store ID and product type. A product not
			// added here cannot be found later by WithID.
			ConfigurationBuilder configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			InAppInfo[] inAppInfos = DBs.InAppDB.InAppInfos;
			for (int i = 0; i < inAppInfos.Length; i++)
			{
				InAppInfo inAppInfo = inAppInfos[i];
				configurationBuilder.AddProduct(inAppInfo.ProductID, inAppInfo.ProductType);
			}
			// The result arrives later in OnInitialized or OnInitializeFailed, so the controller
			// does not exist yet right after Awake.
			UnityPurchasing.Initialize(this, configurationBuilder);
		}
	}

	/// <summary>
	/// Maps the game's product value to its store ID. A null ID is shown to the user as
	/// ProductUnavailable by the private overload.
	/// </summary>
	public override void BuyProduct(InAppProduct product)
	{
		this.BuyProduct(DBs.InAppDB.GetProductID(product));
	}

	/// <summary>
	/// Returns true when a restore was requested, not when anything was restored. Restored items
	/// arrive later through ProcessPurchase with isBuyingProduct false, so no revenue metrics are
	/// logged for them.
	/// </summary>
	public override bool RestorePurchases()
	{
		if (!this.IsInitialized())
		{
			Debug.LogError("RestorePurchases. Called when InAppManager is not initialized");
			return false;
		}
		if (!PlatformRecognition.IsAppleDevice)
		{
			Debug.Log("RestorePurchases. Not supported on this platform. Current platform:" + Application.platform);
			return false;
		}
		Debug.Log("RestorePurchases. Start");
		// The callback's result only says whether the restore request itself went through.
		IAppleExtensions extension = this.storeExtensionProvider.GetExtension<IAppleExtensions>();
		extension.RestoreTransactions(delegate(bool result)
		{
			Debug.Log("RestorePurchases. Continuing: " + result + ". If no further messages, no purchases available to restore.");
		});
		return true;
	}

	private void BuyProduct(string productId)
	{
		if (productId != null)
		{
			if (this.IsInitialized())
			{
				Product product = this.storeController.products.WithID(productId);
				// An unknown or unavailable product is only logged. No popup or loading object is
				// shown in that case.
				if (product != null && product.availableToPurchase)
				{
					Debug.Log("BuyProduct. Purchasing product asychronously:" + product.definition.id);
					this.ui.ShowLoadingObject();
					// This flag lets ProcessPurchase tell a purchase the user started from one the
					// store delivers on its own, such as a restore.
					this.isBuyingProduct = true;
					this.storeController.InitiatePurchase(product);
					return;
				}
				Debug.LogError("BuyProduct. Product either is not found or is not available for purchase. Product id: " + productId);
			}
			else
			{
				this.ui.ShowFailurePopup(PurchaseFailureReason.PurchasingUnavailable);
				Debug.LogError("BuyProduct. Called when InAppManager is not initialized");
			}
			return;
		}
		this.ui.ShowFailurePopup(PurchaseFailureReason.ProductUnavailable);
		Debug.LogError("BuyProduct. Product id is null");
	}

	void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized. Success");
		// Setting both fields here makes IsInitialized true. DownloadLocalizedPrices reads
		// this.storeController, so it must run after this assignment.
		this.storeController = controller;
		this.storeExtensionProvider = extensions;
		this.UpdateApplePromotionalIAP(controller, extensions);
		this.DownloadLocalizedPrices();
	}

	void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.LogError("OnInitializeFailed. InitializationFailureReason:" + error);
	}

	/// <summary>
	/// Returns Complete on every path, including an invalid receipt, so the store finishes each
	/// transaction it delivers.
	/// </summary>
	PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs args)
	{
		InAppProduct inAppProduct = DBs.InAppDB.GetProductByID(args.purchasedProduct.definition.id);
		if (!this.IsPurchaseValid(args))
		{
			this.ui.ShowFailurePopup(PurchaseFailureReason.SignatureInvalid);
			Debug.LogError("ProcessPurchase. Receipt is invalid.");
			this.isBuyingProduct = false;
			return PurchaseProcessingResult.Complete;
		}
		// A purchase counts as a restore only for a non-consumable that is already recorded as
		// bought. A consumable bought three times is granted three times as new purchases.
		bool isNonConsumable = DBs.InAppDB.GetInAppInfo(inAppProduct).ProductType == ProductType.NonConsumable;
		bool isAlreadyBought = StoredDataHelper.IsInAppBought(inAppProduct);
		bool isRestoring = isNonConsumable && isAlreadyBought;
		bool isNotBoughtByUser = !this.isBuyingProduct;
		InAppGranter.GrantInApp(inAppProduct, isRestoring);
		this.OnProductBought.Invoke(inAppProduct, isRestoring);
		// Metrics and estimated revenue are logged only for purchases that BuyProduct started in
		// this session.
		if (!isNotBoughtByUser)
		{
			SelbeDor.Transaction.Metric.InapBought.LogTransaction(inAppProduct);
			SelbeDor.Transaction.Metric.EstimatedRevenueSum.LogTransaction(DBs.InAppDB.GetInAppInfo(inAppProduct).Price);
		}
		// Restores are granted without a popup. New purchases get the success popup whether or not
		// the user started them.
		if (!isRestoring)
		{
			this.ui.ShowSuccessPopup(inAppProduct);
		}
		Debug.Log("ProcessPurchase. Product:" + args.purchasedProduct.definition.id + "   IsRestoring: " + isRestoring);
		this.isBuyingProduct = false;
		return PurchaseProcessingResult.Complete;
	}

	void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		this.ui.ShowFailurePopup(failureReason);
		this.isBuyingProduct = false;
		Debug.Log(string.Format("OnPurchaseFailed: Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}

	/// <summary>
	/// Runs only on iOS. Every catalogue product is first hidden, and then the products that
	/// StoredDataHelper lists as available are shown again. The promotion order changes on each
	/// launch because each product gets a random sort key from 0 to 99, and ties keep catalogue
	/// order.
	/// </summary>
	private void UpdateApplePromotionalIAP(IStoreController controller, IExtensionProvider extensions)
	{
		if (PlatformRecognition.IsIOSMobile)
		{
			IAppleExtensions extension = extensions.GetExtension<IAppleExtensions>();
			List<Product> productList = this.GetProductList(controller, DBs.InAppDB.InAppInfos.Select(x => x.Product).ToList());
			List<Product> shuffledProducts = (from x in productList
			orderby UnityEngine.Random.Range(0, 100)
			select x).ToList();
			List<Product> availableProducts = this.GetProductList(controller, StoredDataHelper.GetInAppsAvailableToBuy());
			extension.SetStorePromotionOrder(shuffledProducts);
			foreach (Product product in productList)
			{
				extension.SetStorePromotionVisibility(product, AppleStorePromotionVisibility.Hide);
			}
			foreach (Product availableProduct in availableProducts)
			{
				extension.SetStorePromotionVisibility(availableProduct, AppleStorePromotionVisibility.Show);
			}
		}
	}

	/// <summary>
	/// Looks up each product's store ID in the controller and keeps list order. An ID the
	/// controller does not know yields a null entry instead of being dropped.
	/// </summary>
	private List<Product> GetProductList(IStoreController controller, List<InAppProduct> inAppProducts)
	{
		List<string> productIds = inAppProducts.Select(x => DBs.InAppDB.GetProductID(x)).ToList();
		return (from x in productIds
		select controller.products.WithID(x)).ToList();
	}

	private void DownloadLocalizedPrices()
	{
		// Rebuilt on each initialization. Dictionary.Add throws on a duplicate key, so each
		// Product must appear only once in the catalogue.
		this.localizedPrices = new Dictionary<InAppProduct, string>();
		foreach (InAppInfo inAppInfo in DBs.InAppDB.InAppInfos)
		{
			this.localizedPrices.Add(inAppInfo.Product, this.storeController.products.WithID(inAppInfo.ProductID).metadata.localizedPriceString);
		}
	}

	private bool IsPurchaseValid(PurchaseEventArgs args)
	{
		// Purchases made in the editor pass without a check. Other platforms than Android and
		// Apple also pass after an error is logged.
		if (Application.isEditor)
		{
			return true;
		}
		if (!PlatformRecognition.IsAndroidDevice && !PlatformRecognition.IsAppleDevice)
		{
			Debug.LogError("Cannot validate purchase. Not supported platform");
			return true;
		}
		// The validator checks the receipt against the GooglePlayTangle and AppleTangle data and
		// the application identifier. A receipt that does not match raises IAPSecurityException.
		CrossPlatformValidator crossPlatformValidator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
		bool result;
		try
		{
			IPurchaseReceipt[] receipts = crossPlatformValidator.Validate(args.purchasedProduct.receipt);
			foreach (IPurchaseReceipt purchaseReceipt in receipts)
			{
				Debug.Log(string.Format("Product receipt: productID={0} purchaseDate={1} transactionID={2}", purchaseReceipt.productID, purchaseReceipt.purchaseDate, purchaseReceipt.transactionID));
			}
			result = true;
		}
		catch (IAPSecurityException)
		{
			Debug.LogError("Cannot validate purchase. Cheater/Hacker detected");
			result = false;
		}
		return result;
	}

	private IStoreController storeController;

	private IExtensionProvider storeExtensionProvider;

	/// <summary>
	/// True from InitiatePurchase until ProcessPurchase or OnPurchaseFailed answers. It is the only
	/// way ProcessPurchase knows that the user started the purchase.
	/// </summary>
	private bool isBuyingProduct;
}
