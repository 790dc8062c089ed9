/*
 * Activity that works out which user profile to show from its launching intent and hosts a profile
 * fragment for it. OnCreate tries, in order, a post URI, an identity URI, a contacts content URI
 * and finally an id extra. If none of these yields an identity, it shows an error toast and
 * finishes. Touch and back handling first let the fragment collapse an expanded picture before
 * acting.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;

using Core;
using Core.Model;

namespace App.Droid
{
	[Activity(Label = "@string/Profile", ExcludeFromRecents = true)]
	public class UserProfileActivity : BaseSherlockActivity
	{
		/// <summary>
		/// Intent extra key holding the identity id, used only when no URI branch applies.
		/// </summary>
		public const string ParameterContactId = "Contact.Id";
		public const string ParameterFromFeed = "From.Feed";
		public const string ParameterFromGameProfile = "From.GameProfile";
		
		Identity _Identity;
		
		/// <summary>
		/// Fragment tag used to find the existing profile fragment after recreation and during
		/// touch and back handling.
		/// </summary>
		const string TagProfile = "profile";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Profile", null);
			
			// For post URIs, the last path segment is read as a numeric identity id.
			if (Intent.Data != null && Intent.Data.LastPathSegment != null && Intent.Type == "vnd.zaldaria/post") {
				long identityId = long.Parse(Intent.Data.LastPathSegment);
				_Identity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(identityId));
			}
			else if (Intent.Data != null && Intent.Data.LastPathSegment != null && Intent.Type == "vnd.zaldaria/identity") {
				// Identity URIs carry either a numeric id or a principal string. A failed parse
				// falls back to lookup by key: a segment of "42" is looked up by id, while a
				// non-numeric segment is treated as a principal.
				try {
					// identity as id
					long identityId = long.Parse(Intent.Data.LastPathSegment);
					_Identity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(identityId));
				}
				catch (Exception) {
					// identity as principal
					_Identity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(Intent.Data.LastPathSegment));
				}
			}
			else if (Intent.Data != null && Intent.Data.Scheme == "content")
			{
				// Column 0 supplies the principal, and column 1 the action requested from the
				// contact entry.
				string[] projection = { 
					"data12",
					"data11"};
				var cursor = this.ContentResolver.Query(Intent.Data, projection, null, null, null);
				if (cursor != null) {
					try {
						if (cursor.MoveToNext()) {
							string principal = cursor.GetString(0);
							_Identity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(principal));
							string action = cursor.GetString(1);

							if (_Identity != null && action == "chat") {
								// A "chat" action skips the profile and opens the direct feed
								// instead. .Result blocks OnCreate until the feed is fetched, and
								// finally still closes the cursor after the early return.
								var feed = ActionUtility.GetDirectFeedAsync(_Identity.Id, true).Result;
								if (feed != null) {
									Intent i = new Intent(Intent.ActionView);
									i.SetDataAndType(OSMContentProvider.UriForFeed(feed.Id), "vnd.zaldaria/group");
									this.StartActivity(i);
									Finish();
									return;
								}
							}
						}
					}
					finally {
						cursor.Close();
					}
				}
			}
			else {
				// When the extra is missing, the id becomes -1.
				long identityId = Intent.GetLongExtra(ParameterContactId, -1);
				_Identity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(identityId));
			}
			// Every branch can leave the identity null, for example through an unknown id, an
			// empty cursor or a missing extra, so this one check covers them all.
			if (_Identity == null) {
				Toast.MakeText(this, Vernacular.Catalog.GetString("Error looking up user profile.", null), ToastLength.Short).Show();
				Finish();
				return;
			}

			
			this.SetContentView(Resource.Layout.ProfileActivity);
			
            // On recreation the fragment manager restores the tagged fragment, so a new one is
            // added only when none exists, which avoids stacking duplicates.
            Fragment fragment = FragmentManager.FindFragmentByTag(TagProfile);
            if (fragment == null)
            {
                // The fragment receives a copy of all intent extras plus the resolved id under
                // "id".
                Bundle args = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
                args.PutLong("id", _Identity.Id);
                fragment = new UserProfileFragment();
                fragment.Arguments = args;
                FragmentManager
                    .BeginTransaction()
                    .Add(Resource.Id.profile_container, fragment, TagProfile)
                    .Commit();
            }
		}
		
        /// <summary>
        /// Up navigation reuses back handling, so it either collapses the picture or finishes with
        /// the same animation instead of starting a parent activity.
        /// </summary>
        public override bool NavigateUpTo(Intent upIntent) {
            OnBackPressed();
            return true;
        }

		/// <summary>
		/// When the fragment reports that it hid an expanded picture, the touch is consumed and
		/// never reaches the views beneath.
		/// </summary>
		public override bool DispatchTouchEvent (MotionEvent ev)
		{
			UserProfileFragment fragment = FragmentManager.FindFragmentByTag(TagProfile) as UserProfileFragment;
			if (fragment != null && fragment.HideExpandedProfilePicture()) {
				return true;
			}

			return base.DispatchTouchEvent (ev);
		}


		public override void OnBackPressed()
		{
			UserProfileFragment fragment = FragmentManager.FindFragmentByTag(TagProfile) as UserProfileFragment;
			if (fragment != null && fragment.HideExpandedProfilePicture()) {
				return;
			}

			// Finishing with a slide animation matches the transition used when leaving the
			// profile.
			Finish();
			OverridePendingTransition(Resource.Animation.slide_enter, Resource.Animation.slide_exit);
		}
	}

}
