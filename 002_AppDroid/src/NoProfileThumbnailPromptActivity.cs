/*
 * Shows the profile-picture prompt fragment in a translucent, portrait-locked activity whose
 * window background is a semi-transparent black.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;

namespace App.Droid
{
	[Activity(Label = "NoProfileThumbnailPromptActivity", Theme = "@android:style/Theme.Translucent.NoTitleBar")]
	public class NoProfileThumbnailPromptActivity : BaseSherlockActivity
	{
		private const string TagNoProfileThumbnailPrompt = "noProfileThumbnailPrompt";
		protected override void OnCreate (Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			RequestedOrientation = ScreenOrientation.Portrait;
			SetContentView(Resource.Layout.ProfileThumbnailPromptLayout);
			Window.DecorView.SetBackgroundColor(Color.ParseColor("#cc000000"));

			// When the activity is recreated, the fragment manager restores the fragment under its
			// tag, so a new one is added only on the first creation and the prompt is never
			// stacked twice.
			var f = FragmentManager.FindFragmentByTag(TagNoProfileThumbnailPrompt);

			if (null == f) {
				f = new NoProfileThumbnailPromptFragment ();
				FragmentManager.BeginTransaction()
					.Replace(Resource.Id.fragment_content, f, TagNoProfileThumbnailPrompt)
					.Commit();
			}
		}
	}
}
