using System;
using System.Linq;

using Android.OS;
using Android.Runtime;

namespace Com.Android.Vending.Billing
{
    //
    // This interface is generated from the InAppBillingService.aidl file that documents the definition of the service. This was
    // not auto-generated, but could have easily been with appropriate tools.
    //
    public interface IInAppBillingService : IInterface, IJavaObject, IDisposable
    {
        /// <summary>
        /// Every call takes the billing API version first and the app's package name second.
        /// </summary>
        int IsBillingSupported(int apiVersion, string packageName, string type);
        Bundle GetSkuDetails(int apiVersion, string packageName, string type, Bundle skusBundle);
        Bundle GetBuyIntent(int apiVersion, string packageName, string sku, string type, string developerPayload);
        /// <summary>
        /// continuationToken lets GetPurchases resume a listing, and type selects the item type.
        /// </summary>
        Bundle GetPurchases(int apiVersion, string packageName, string type, string continuationToken);
        int ConsumePurchase(int apiVersion, string packageName, string purchaseToken);
    }
}
