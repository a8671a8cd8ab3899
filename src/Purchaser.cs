/*
 * Unity IAP glue for the gem packs. InitializePurchasing registers each PurchaseTable id as a
 * consumable once, OnInitialized keeps the controller and extensions and fills allItemList from
 * the store's products, and BuyProductID starts a purchase. A paid purchase is forwarded to the
 * server as a PurchaseReq and marked Complete at once. Failures are posted here, while success is
 * posted by LobbyHandler's PurchaseAck handler, both as Purchaser_Purchase_Completed with
 * "productId" and "result".
 */
using System.Collections.Generic;
using MiniCombatProtocol;
using MiniCombatServer.CommonData;
using UnityEngine;
using UnityEngine.Purchasing;
using Zallelor;

/// <summary>
/// Unity IAP listener for the gem packs: registers the PurchaseTable products, lists their store prices and
/// hands a paid receipt to the server, whose PurchaseAck grants the gold.
/// </summary>
public class Purchaser : Singleton<Purchaser>, IStoreListener
{
    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;

    public List<IAPItem> allItemList = new List<IAPItem>();

    public bool IsInitialized()
    {
        // Both are set only in OnInitialized, so this stays false until the store has answered.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in PurchaseTable.Ids)
        {
            builder.AddProduct(id, ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyProductID(string productId)
    {
        // Before initialization, or for an id the store does not know, product is null and
        // NOT_AVAILABLE is posted at once.
        Product product = IsInitialized() ? m_StoreController.products.WithID(productId) : null;
        if (product != null && product.availableToPurchase)
        {
            m_StoreController.InitiatePurchase(product);
        }
        else
        {
            PostCompleted(productId, "NOT_AVAILABLE");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Cleared first so a second initialization does not list every product twice.
        allItemList.Clear();
        foreach (Product product in controller.products.all)
        {
            allItemList.Add(new IAPItem(product));
        }
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Purchaser_Initialized);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Purchaser OnInitializeFailed: " + error);
    }

    /// <summary>
    /// The gold comes with PurchaseAck, which posts the successful Purchaser_Purchase_Completed.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Set before sending; LobbyHandler's PurchaseAck handler clears it.
        FlagManager.IsWaitingPurchaseAck = true;

        PurchaseReq req = new PurchaseReq();
        // The store-specific id is sent, which is also the id Purchaser_Purchase_Completed carries
        // on failure.
        req.ProductId = args.purchasedProduct.definition.storeSpecificId;
        req.TransactionId = args.purchasedProduct.transactionID;
        Singleton<PacketHandler>.Instance.Send(req);

        // Complete tells Unity IAP the transaction is done, so it is not handed to ProcessPurchase
        // again, whether or not the server grants the gold.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchaser OnPurchaseFailed: " + product.definition.storeSpecificId + " " + failureReason);
        // The failure reason's enum name becomes the "result" value listeners receive.
        PostCompleted(product.definition.storeSpecificId, failureReason.ToString());
    }

    private void PostCompleted(string productId, string result)
    {
        var param = new Dictionary<string, object>();
        param.Add("productId", productId);
        param.Add("result", result);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Purchaser_Purchase_Completed, param);
    }
}
