// Stand-in for the Xamarin.InAppBilling component's Model.Product and Model.Purchase, the
// types the project's own IInAppBillingHelper (006_Core/src/Xamarin/InAppBilling) names. No
// job of the app calls the billing helper, so nothing here sells or answers a purchase.
namespace Xamarin.InAppBilling.Model
{
    public class Product
    {
    }

    public class Purchase
    {
    }
}
