using System;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Data;
using UnityEngine;

namespace BrataRen.DungeonRaiders.Shopping
{
    /// <summary>
    /// Has the game's server check a purchase's receipt; the callback hears whether it was paid.
    /// </summary>
    public class PurchaseVerifier
    {
        public void VerifyPurchase(StoreItemData item, string transactionId, Action<bool> callback)
        {
            RemoteMessageController.VerifyPurchase(item.id, transactionId,
                data => callback(data.GetString("verified") == "True"),
                exception =>
                {
                    Debug.LogError("Could not verify " + transactionId + ": " + exception.Message);
                    callback(false);
                });
        }
    }
}
