/*
 * Sells red planet packs through Unity IAP. Initialize registers each shop config row's product as
 * a consumable and starts the store. The store's callbacks only enqueue closures, and Update runs
 * them, so callers' callbacks and the red planet credit happen inside Update. One pending
 * initialize callback and one pending buy callback are held, and each is cleared before it is
 * called, so an answer reaches its caller once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Plugin.Utilities;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Script.Manager.General
{
    /// <summary>
    /// Red planet packs through Unity IAP. The store's answers are queued and handed to the callers by Update,
    /// which the shop pumps every frame. A paid pack adds its red planets.
    /// </summary>
    public class IAPMgr : Singleton<IAPMgr>, IStoreListener
    {
        private IStoreController m_controller;
        private Action<bool> m_onInitialized;
        private Action<string, string, PurchaseEventArgs> m_onBuy;
        private readonly Queue<Action> m_answers = new Queue<Action>();

        public void Initialize(Action<bool> onDone)
        {
            // Already initialized: answers at once, without going through the queue.
            if (m_controller != null)
            {
                onDone(true);
                return;
            }
            m_onInitialized = onDone;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (RedPlanetShopItem item in RedPlanetShopConfig.Instance.AllData.Values)
            {
                builder.AddProduct(item.Red_Planet_Product_ID, ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        public void Update()
        {
            while (m_answers.Count > 0)
            {
                m_answers.Dequeue()();
            }
        }

        /// <summary>cb gets the product id, an error code (empty on success) and the purchase.</summary>
        public void Buy(string productId, Action<string, string, PurchaseEventArgs> cb)
        {
            if (m_controller == null)
            {
                cb(productId, "NotInitialized", null);
                return;
            }
            // Only one buy is awaited; a second Buy before the answer replaces this callback.
            m_onBuy = cb;
            m_controller.InitiatePurchase(productId);
        }

        public ProductMetadata GetProductMetadata(int shopItemId)
        {
            // Needs the store initialized, since m_controller is read without a check.
            string productId = RedPlanetShopConfig.Instance.AllData[shopItemId].Red_Planet_Product_ID;
            return m_controller.products.WithID(productId).metadata;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_controller = controller;
            m_answers.Enqueue(() => Initialized(true));
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning("IAP initialization failed: " + error);
            m_answers.Enqueue(() => Initialized(false));
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            string productId = e.purchasedProduct.definition.id;
            // Matched by product id; a product with no config row still reports success but adds
            // no red planets.
            RedPlanetShopItem item = RedPlanetShopConfig.Instance.AllData.Values.FirstOrDefault(i => i.Red_Planet_Product_ID == productId);
            m_answers.Enqueue(() =>
            {
                if (item != null)
                {
                    ScenarioManager.Instance.CurrentRedPlanetsNum += item.Red_Planet_Number;
                }
                Bought(productId, string.Empty, e);
            });
            // The store is told the purchase is done at once, while the credit waits in the queue
            // until the next Update.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // With a null product the callback gets a null id and the failure reason as its error
            // code.
            m_answers.Enqueue(() => Bought(product != null ? product.definition.id : null, reason.ToString(), null));
        }

        private void Initialized(bool success)
        {
            // Cleared before calling, so each answer fires once and the callback may register a
            // new one.
            Action<bool> cb = m_onInitialized;
            m_onInitialized = null;
            if (cb != null) cb(success);
        }

        private void Bought(string productId, string errorCode, PurchaseEventArgs e)
        {
            Action<string, string, PurchaseEventArgs> cb = m_onBuy;
            m_onBuy = null;
            if (cb != null) cb(productId, errorCode, e);
        }
    }
}
