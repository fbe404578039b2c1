/*
 * Stores the purchase flag as a secure per-user bool under "purchased". A new UserPrefBool is
 * built on each call, so the key follows the user logged in at that moment.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PurchaseRepository {

    const string purchaseKey = "purchased";

    public bool IsPurchased()
    {
        return new UserPrefBool(purchaseKey, true).Value;
    }

    public void SetPurchased(ObscuredBool purchased)
    {
        new UserPrefBool(purchaseKey, true).Value = purchased;
    }

}
