// Stands in for the platform's billing library (in-app products and subscriptions), with a minimal
// API of its own. No network and no payment: each product gets a price text, nothing is ever owned,
// and every purchase ends unpaid (cancelled).
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    public interface IStoreListener
    {
        void OnInitialized();
        void OnPurchased(string productId);
        void OnPurchaseFailed(string productId, string reason);
    }

    public static class Store
    {
        private static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
        private static IStoreListener listener;

        static Store()
        {
            Engine.Resetting += () =>
            {
                prices.Clear();
                listener = null;
            };
        }

        public static void Initialize(IStoreListener storeListener, params string[] productIds)
        {
            listener = storeListener;
            foreach (var id in productIds)
            {
                prices[id] = "$2.99";
            }
            Engine.Record("Billing: initialized " + string.Join(", ", productIds));
            listener.OnInitialized();
        }

        public static string GetPriceText(string productId)
        {
            string price;
            return prices.TryGetValue(productId, out price) ? price : "";
        }

        public static bool IsOwned(string productId)
        {
            return false;
        }

        public static void Purchase(string productId)
        {
            Engine.Record("Billing: purchase of " + productId + " cancelled");
            listener.OnPurchaseFailed(productId, "cancelled");
        }
    }
}
