/*
 * Async contract for Android in-app billing: query products by SKU and item type, start a
 * purchase, pass back the activity result, and list purchases.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;

using Xamarin.InAppBilling.Model;

namespace Xamarin.InAppBilling
{
	public interface IInAppBillingHelper
	{
		Task<IList<Product>> QueryInventoryAsync (IList<String> skuList, String itemType);

		void LaunchPurchaseFlow (Product product);
		
		void HandleActivityResult (int requestCode, Result resultCode, Intent data);

		Task<IList<Purchase>> GetPurchasesAsync (String itemType);
	}
}
