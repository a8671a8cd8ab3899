using UnityEngine;

using UnityEngine.Purchasing;               // we need UnityEngine.Purchasing 
using System;


/// Serializeable class representing an IAP item
[System.Serializable]
public class IAPItem
{
    public string title;        // title of product
    public string description;  // description of product
    public float priceValue;    // price translated to float value
    public string price;        // the actual price, e.g. "$1.99"
    public string currencyCode; // currency code, e.g. "USD"
    public string sku;          // "Stock Keeping Unit" - internal name of product
    
    /// <summary>
    /// Parameterless constructor kept so Unity serialization can create the item.
    /// </summary>
    public IAPItem() { }

    // Builds the item from a UnityEngine.Purchasing.Product
    public IAPItem(UnityEngine.Purchasing.Product product)
    {
        title = product.metadata.localizedTitle;
        description = product.metadata.localizedDescription;
        // localizedPrice is a decimal; converting to float can lose precision, so use price for
        // display.
        priceValue = Convert.ToSingle(product.metadata.localizedPrice);
        price = product.metadata.localizedPriceString;
        currencyCode = product.metadata.isoCurrencyCode;
        // Uses the store-specific id, which can differ per store from the product's cross-store
        // id.
        sku = product.definition.storeSpecificId;
    }
}
