/*
 * Portrait-only activity that hosts GameDownloadFragment for the app item whose id arrives in the
 * "ItemId" byte-array extra. The fragment is added under a tag only when FragmentManager doesn't
 * already hold one. When the activity is recreated, the restored fragment is reused instead of a
 * second one being stacked. NavigateBack, called by the fragment's close button, finishes with a
 * slide-left transition.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Core;

namespace App.Droid
{
	[Activity (
		Label = "",
		Theme = "@style/Theme.Styled.GrayTabs.NoTitleBar",
        LaunchMode=Android.Content.PM.LaunchMode.SingleTop
	)]
	public class GameDownloadActivity : BaseSherlockActivity, Core.Html.IContextProvider
	{
		ElvoraAppItem App;
		const string TagDownloadPreview = "download_preview";

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
			var itemId = Intent.GetByteArrayExtra ("ItemId");
			App = ElvoraDroidAppItemFactory.GetAppItem (itemId);

			SetContentView (Resource.Layout.previewdownload_activity);

			Fragment downloadPreviewFragment = FragmentManager.FindFragmentByTag (TagDownloadPreview);
			if (downloadPreviewFragment == null) {
				var arguments = new Bundle ();
				// Uses the same "ItemId" key the fragment reads from its Arguments in OnCreate.
				arguments.PutByteArray ("ItemId", App.AppItem.ItemId);

				downloadPreviewFragment = new GameDownloadFragment ();
				downloadPreviewFragment.Arguments = arguments;
				FragmentManager.BeginTransaction ().Add (Resource.Id.previewdownload_content, downloadPreviewFragment, TagDownloadPreview).Commit ();
			}
		}

		public void NavigateBack()
		{
			Finish ();
			// Must follow Finish so the slide-left animation replaces the default exit transition.
			OverridePendingTransition (Resource.Animation.slide_in_left, Resource.Animation.slide_out_left);
		}
	}
}
