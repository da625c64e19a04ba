/*
 * ShowLoadingObject turns the loading object on. Each result call turns it off again and shows a
 * new copy of popupPrefab, filled with either the product's title or the failure reason. Both
 * serialized fields must be set before any of these calls.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The shop's loading object, and a fresh result popup for each purchase.
/// </summary>
public class InAppUI : MonoBehaviour
{
    public void ShowLoadingObject()
    {
        this.loadingObject.SetActive(true);
    }

    public void ShowSuccessPopup(InAppProduct product)
    {
        this.loadingObject.SetActive(false);
        // For a product with no catalog entry, GetInAppInfo gives null and this line throws
        // NullReferenceException.
        Object.Instantiate(this.popupPrefab).ShowSuccessPopup(DBs.InAppDB.GetInAppInfo(product).Title);
    }

    public void ShowFailurePopup(PurchaseFailureReason reason)
    {
        this.loadingObject.SetActive(false);
        Object.Instantiate(this.popupPrefab).ShowFailurePopup(reason);
    }

    [SerializeField]
    private GameObject loadingObject;

    [SerializeField]
    private InAppResultPopupUI popupPrefab;
}
