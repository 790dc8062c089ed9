/*
 * Opens contact profile content URIs by reusing the proxy's signup gate, then forwards the intent
 * and its data URI to UserProfileActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;

namespace App.Droid
{
	[Activity(
		Label = "@string/Profile",
		ExcludeFromRecents=true
	)]
	[IntentFilter(new[] { Intent.ActionView },
				  Categories = new[] { Intent.CategoryDefault },
				  DataScheme = "content",
				  DataMimeType = "vnd.zaldaria/identity"
	)]
	[IntentFilter(new[] { Intent.ActionView },
				  Categories = new[] { Intent.CategoryDefault },
				  DataScheme = "content",
		          DataMimeType = "vnd.android.cursor.item/omletcontacts.profile"
    )]
	public class ContactProfileActivity : ApiProxyActivity
	{
		public ContactProfileActivity()
		{
			// Presetting the type makes StartRealActivity skip its action mapping.
			// NoActivityResult stays false, so the profile is started for a result and that result
			// is relayed back.
			RealActivityType = typeof(UserProfileActivity);
		}
	}
}
