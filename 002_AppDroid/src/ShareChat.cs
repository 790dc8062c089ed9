/*
 * Shares a chat by looking up the feed, fetching its sharing link and handing a plain-text
 * invitation to the Android share chooser, all inside a long-running indicator scope.
 */
using System;
using System.Text;
using Core;
using Core.Http;
using Core.Screens;
using Core.Messaging;
using Core.Model;
using Android.OS;

namespace App.Droid
{
	public static class ShareChat
	{
		public async static void Launch(Android.App.Activity activity, long feedId)
		{
			// The using block disposes p once the chooser is started, or when the lookup or the
			// link fetch throws.
			using (var p = activity.ShowLongRunning())
			{
				var feed = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Core.Model.Feed>(feedId));
				var url = await ActionUtility.GetFeedSharingLinkAsync(feed);

				var intent = new Android.Content.Intent ();
				intent.SetAction (Android.Content.Intent.ActionSend);
				intent.PutExtra (Android.Content.Intent.ExtraText, String.Format(Vernacular.Catalog.GetString("Join the chat at {0}"), url));
				intent.SetType ("text/plain");
				activity.StartActivity (Android.Content.Intent.CreateChooser (intent, Vernacular.Catalog.GetString("Select an application to share after")));
			}
		}
	}
}
