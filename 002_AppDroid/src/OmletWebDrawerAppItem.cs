/*
 * Opens a web app from the drawer: a click starts WebAppActivity with the item's WebUrl, its Name
 * and the binding's feed id as extras.
 */
using Core;
using Core.Model;
using Core.Html;
using Android.Content;

namespace App.Droid
{
	public class OmletWebDrawerAppItem : OmletDroidAppItem
	{
		public OmletWebDrawerAppItem (AppItem item)
			: base(item) {
		}
		public override void OnClick (IElvoraAppItemLaunch binding)
		{
			
			Intent intent = new Intent(binding.Context.GetContext(), typeof(WebAppActivity));
			intent.PutExtra("App.Url", WebUrl);
			intent.PutExtra("App.Name", Name);
			intent.PutExtra("Feed.Id", binding.Feed.Id);
			binding.Context.GetContext().StartActivity(intent); 
		}
	}
}
