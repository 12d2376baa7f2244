/*
 * Runs in-app currency purchases through Unity IAP and reports the outcome through two events.
 * Initialize registers every soft and hard currency SKU as a consumable and starts asynchronous
 * initialization with this object as the listener. OnInitialized stores the controller that the
 * purchase methods need. A single flag allows one purchase at a time and is cleared in
 * ProcessPurchase or OnPurchaseFailed. ProcessPurchase answers Pending, so the store keeps each
 * transaction open until FinishPurchase confirms it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace CricketManager.Game
{
    public class InAppPurchaseController : IStoreListener
    {
        private const string cGooglePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        public delegate void OnPurchaseEvent(Product product, int itemIndex);
        public delegate void OnPurchaseErrorEvent();

        public event OnPurchaseEvent OnPurchaseCompleted;
        public event OnPurchaseErrorEvent OnPurchaseError;

        private IStoreController _storeController;
        private IAppleExtensions _appleExtensions;
        private bool _purchaseInProgress;
        private string[] _softCurrencyItems;
        private string[] _hardCurrencyItems;
        /// <summary>
        /// Set only by PurchaseCurrency and handed back through OnPurchaseCompleted.
        /// </summary>
        private int _itemIndex;

        /// <summary>
        /// The SKU arrays must be non-null, because SetupProductList reads them during this call.
        /// Purchases can go through only after OnInitialized has run.
        /// </summary>
        public void Initialize(string[] softCurrencyItems, string[] hardCurrencyItems)
        {
            _softCurrencyItems = softCurrencyItems;
            _hardCurrencyItems = hardCurrencyItems;
            var module = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(module);
            builder.Configure<IMicrosoftConfiguration>().useMockBillingSystem = true;
            builder.Configure<IGooglePlayConfiguration>().SetPublicKey(cGooglePlayPublicKey);
            SetupProductList(builder);
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Unlike PurchaseCurrency, this neither checks the product nor raises OnPurchaseError when
        /// busy. It leaves _itemIndex as it was, so completion reports the index from the last
        /// PurchaseCurrency call.
        /// </summary>
        public void PurchaseItem(string productId)
        {
            if (_purchaseInProgress)
                return;

            _purchaseInProgress = true;
            _storeController.InitiatePurchase(productId);
        }

        /// <summary>
        /// A busy or uninitialized state ends at once in OnPurchaseError. The id is matched against
        /// each product's storeSpecificId, so an unknown id also ends in the error event without
        /// setting the flag.
        /// </summary>
        public void PurchaseCurrency(int itemIndex, string productId)
        {
            if (_purchaseInProgress || _storeController == null || _storeController.products == null ||
                _storeController.products.all == null)
            {
                ProccessError();
                return;
            }

            bool productIsValid = false;
            foreach (var myProduct in _storeController.products.all)
            {
                if (myProduct.definition.storeSpecificId == productId)
                {
                    productIsValid = true;
                    break;
                }
            }

            if (!productIsValid)
            {
                ProccessError();
                return;
            }

            _purchaseInProgress = true;
            _itemIndex = itemIndex;
            _storeController.InitiatePurchase(productId);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _appleExtensions = extensions.GetExtension<IAppleExtensions>();
            // The deferred listener only logs. A deferred purchase keeps _purchaseInProgress set
            // until the store reports ProcessPurchase or OnPurchaseFailed.
            _appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

            foreach (var product in controller.products.all)
            {
                if (product.availableToPurchase)
                {
                    Debug.Log(string.Join(" - ",
                        new[]
                        {
                            product.metadata.localizedTitle,
                            product.metadata.localizedDescription,
                            product.metadata.isoCurrencyCode,
                            product.metadata.localizedPrice.ToString(),
                            product.metadata.localizedPriceString
                        }));
                }
            }
        }

        /// <summary>
        /// Only logs, and _storeController stays null, so later PurchaseCurrency calls end in
        /// OnPurchaseError. Reasons outside these three cases log nothing.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    Debug.Log("Billing disabled!");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    Debug.Log("No products available for purchase!");
                    break;
            }
        }

        public void OnPurchaseFailed(Product item, PurchaseFailureReason failureReason)
        {
            Debug.Log("Purchase failed: " + item.definition.id);
            Debug.Log(failureReason);
            // The flag is cleared before listeners run, so they can start a new purchase.
            _purchaseInProgress = false;
            ProccessError();
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs item)
        {
            _purchaseInProgress = false;

            if (OnPurchaseCompleted != null)
                OnPurchaseCompleted.Invoke(item.purchasedProduct, _itemIndex);

            // With Pending, Unity IAP keeps the transaction and delivers it again on a later start
            // until ConfirmPendingPurchase is called. FinishPurchase therefore has to follow once
            // the item is granted.
            return PurchaseProcessingResult.Pending;
        }

        public void FinishPurchase(Product product)
        {
            _storeController.ConfirmPendingPurchase(product);
        }

        private void OnDeferred(Product item)
        {
            Debug.Log("Purchase deferred: " + item.definition.id);
        }

        private void SetupProductList(ConfigurationBuilder builder)
        {
            foreach (var itemSKU in _softCurrencyItems)
                builder.AddProduct(itemSKU, ProductType.Consumable);
            foreach (var itemSKU in _hardCurrencyItems)
                builder.AddProduct(itemSKU, ProductType.Consumable);
        }

        private void ProccessError()
        {
            if (OnPurchaseError != null)
                OnPurchaseError.Invoke();
        }
    }
}
