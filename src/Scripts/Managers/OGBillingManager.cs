/*
 * Holds one store product's identifier, display price, currency code and Unity IAP product type.
 */
using UnityEngine;
using UnityEngine.Purchasing;


public class OGBillingProductData {
    public string ID;
    public string PriceString; // "$9.99"
    public string CurrencyCode; // "USD"
    public ProductType ProductType; // NonConsumable, Subscription, Consumable
}
