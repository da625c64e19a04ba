/*
 * Shows the result of a purchase. Each call fills the shared text and switches between the success
 * and failure object groups. Closing destroys the whole popup object, so each instance shows one
 * result.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppResultPopupUI : MonoBehaviour
{
	public void ShowSuccessPopup(string productName)
	{
		this.successObjects.SetActive(true);
		this.failureObjects.SetActive(false);
		// The product name gets its own line in a TextMeshPro rich-text string, and the thank-you
		// line is coloured white by the tag.
		this.infoText.text = string.Format("You have bought\n{0}\n\n<color=white>THANK YOU!</color>", productName);
	}

	/// <summary>
	/// Each failure reason maps to a message. UserCancelled shows no text and destroys the popup at
	/// once. Reasons not listed here fall back to the generic message.
	/// </summary>
	public void ShowFailurePopup(PurchaseFailureReason failureReason)
	{
		this.successObjects.SetActive(false);
		this.failureObjects.SetActive(true);
		switch (failureReason)
		{
		case PurchaseFailureReason.PurchasingUnavailable:
			this.infoText.text = "Please check your Internet connection and try again.";
			break;
		case PurchaseFailureReason.ExistingPurchasePending:
			this.infoText.text = "Another purchase is processing.";
			break;
		case PurchaseFailureReason.ProductUnavailable:
			this.infoText.text = "This product is unavailable right now.";
			break;
		case PurchaseFailureReason.SignatureInvalid:
			this.infoText.text = "Something went wrong. Sorry.";
			break;
		case PurchaseFailureReason.UserCancelled:
			this.ClosePopup();
			break;
		case PurchaseFailureReason.PaymentDeclined:
			this.infoText.text = "Something went wrong. Sorry.";
			break;
		case PurchaseFailureReason.DuplicateTransaction:
			this.infoText.text = "You have already purchased this.";
			break;
		case PurchaseFailureReason.Unknown:
			this.infoText.text = "Something went wrong. Sorry.";
			break;
		default:
			this.infoText.text = "Something went wrong. Sorry.";
			break;
		}
	}

	public void OnCloseButtonClicked()
	{
		this.ClosePopup();
	}

	private void ClosePopup()
	{
		// The object is destroyed rather than hidden, so the next result needs a new popup
		// instance.
		UnityEngine.Object.Destroy(base.gameObject);
	}

	[SerializeField]
	private TextMeshProUGUI infoText;

	[SerializeField]
	private List<GameObject> successObjects;

	[SerializeField]
	private List<GameObject> failureObjects;
}
