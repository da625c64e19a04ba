/*
 * Base for store back ends, which implement buying and restoring and reach the shop's screens
 * through the serialized ui field. OnProductBought starts as an empty delegate, so invoking it
 * needs no null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class InAppManager_Base : MonoBehaviour
{
    public abstract void BuyProduct(InAppProduct product);

    /// <summary>
    /// False when restoring isn't possible here.
    /// </summary>
    public abstract bool RestorePurchases();

    [SerializeField]
    protected InAppUI ui;

    public Action<InAppProduct, bool> OnProductBought = delegate { };

    protected Dictionary<InAppProduct, string> localizedPrices;
}
