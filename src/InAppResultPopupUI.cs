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
		this.infoText.text = string.Format("You have bought\n{0}\n\n<color=white>THANK YOU!</color>", productName);
	}

	public void ShowFailurePopup(PurchaseFailureReason failureReason)
	{
		this.successObjects.SetActive(false);
		this.failureObjects.SetActive(true);
		switch (failureReason)
		{
		case PurchaseFailureReason.PurchasingUnavailable:
			this.infoText.text = string.Format("Please check your Internet connection and try again.", new object[0]);
			break;
		case PurchaseFailureReason.ExistingPurchasePending:
			this.infoText.text = string.Format("Another purchase is processing.", new object[0]);
			break;
		case PurchaseFailureReason.ProductUnavailable:
			this.infoText.text = string.Format("This product is unavailable right now.", new object[0]);
			break;
		case PurchaseFailureReason.SignatureInvalid:
			this.infoText.text = string.Format("Something went wrong. Sorry.", new object[0]);
			break;
		case PurchaseFailureReason.UserCancelled:
			this.ClosePopup();
			break;
		case PurchaseFailureReason.PaymentDeclined:
			this.infoText.text = string.Format("Something went wrong. Sorry.", new object[0]);
			break;
		case PurchaseFailureReason.DuplicateTransaction:
			this.infoText.text = string.Format("You have already purchased this.", new object[0]);
			break;
		case PurchaseFailureReason.Unknown:
			this.infoText.text = string.Format("Something went wrong. Sorry.", new object[0]);
			break;
		default:
			this.infoText.text = string.Format("Something went wrong. Sorry.", new object[0]);
			break;
		}
	}

	public void OnCloseButtonClicked()
	{
		this.ClosePopup();
	}

	private void ClosePopup()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	[SerializeField]
	private TextMeshProUGUI infoText;

	[SerializeField]
	private List<GameObject> successObjects;

	[SerializeField]
	private List<GameObject> failureObjects;
}
