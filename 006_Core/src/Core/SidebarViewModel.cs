/*
 * Backs the sidebar by exposing localized labels and forwarding identity changes that involve an
 * owned identity to the UI through the Update event. It also drives two user flows.
 * ChooseProfileName prompts for a display name, re-prompting after an alert whenever the entry is
 * blank. PromptForFeedback offers a choice between chatting with the team and sending an email.
 * The chat path finds or adds the team contact, obtains a feed for it, and hands the feed id to
 * the caller on the dispatcher.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Core.App;
using Core.Model;
using Core.Html;
using Core.Util;
using Vernacular;

#endregion

namespace Core
{
    public class SidebarViewModel : ViewModel
    {
        #region Events

        public delegate void UpdateHandler(
			object sender, App.EventCoordinator.IdentityChangedEventArgs e);
		/// <summary>
		/// Initialized to an empty handler, so Update.Invoke is safe even when nobody has
		/// subscribed.
		/// </summary>
		public event UpdateHandler Update = (sender, e) => {};

        #endregion

        #region Construction

        public SidebarViewModel()
        {
        }

        #endregion

        #region Attach/Detach

        protected override void OnAttach()
        {
			AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += OnIdentitiesChanged;
        }

		protected override void OnDetach()
        {
			AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= OnIdentitiesChanged;
        }

		/// <summary>
		/// Raises Update at most once per event, as soon as any identity in the batch is owned, and
		/// passes the whole event args along. Batches with no owned identity are ignored.
		/// </summary>
		void OnIdentitiesChanged(object sender, App.EventCoordinator.IdentityChangedEventArgs e)
		{
			// If we're the owner, let the UI know...
			foreach(var identity in e.Identities)
			{
				if(identity.Owned)
				{
					Dispatcher.Invoke(() => Update.Invoke(this, e));
					break;
				}
			}
		}

        #endregion

        #region Properties

        public string OmletId
        {
            get
            {
                return AppSupport.Shared.MyOmletId;
            }
        }

        #endregion

        #region ProfileName

        public void ChooseProfileName (IContextProvider ctx, Action<string> nameHandler)
        {
			string existingName = string.Empty;
			// The current name is read under the storage lock and used as the prefilled text of
			// the entry dialog.
			lock(App.Shared.Storage)
				existingName = App.Shared.Storage.App.DefaultIdentity.Name;

            ExceptionSupport.DieOnException
            (
                PlatformTasks.StringEntry
				(
					ctx,
					Catalog.GetString(
						"Set your name",
						"https://translations.example/translation/2014_June_V1/" +
						"SidebarHtmlProvider_210.jpg"),
					existingName,
					true,
					TextInputType.Text
				).ContinueWith(t =>
                {
					// A cancelled or faulted entry ends the flow silently, and nameHandler is not
					// called.
					if(!(t.IsCanceled || t.IsFaulted))
                    {
						string newName = t.Result;

						// No empty names...
						if (string.IsNullOrWhiteSpace(newName))
						{
							// The continuation runs however the alert finishes, so blank input
							// re-opens the prompt. This repeats until a non-blank name is entered
							// or the prompt is cancelled.
							ExceptionSupport.IgnoreExceptions
							(
								PlatformTasks.AlertDialog(ctx, LocalizedInvalidNameTitle, LocalizedInvalidNameText)
								.ContinueWith(t2 => { ChooseProfileName(ctx, nameHandler); }),
								true
							);
						}
						else
						{
							// The caller is notified first; ChangeProfile then receives the new
							// name together with the stored thumbnail hash, read under the storage
							// lock.
							nameHandler.Invoke(newName);

							ActionUtility.ChangeProfile(newName,
								App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.ThumbnailHash));
	                    }
					}
				})
            );
        }

        public string LocalizedInvalidNameTitle
        {
            get
            {
                return Catalog.GetString("Invalid name", "The title of an error message displayed if " +
							"a user tries to set an illegal display name such as all spaces or no " +
							"charcaters at all.");
            }
        }

        public string LocalizedInvalidNameText
        {
            get
            {
                return Catalog.GetString("Name cannot be empty.", "The message text of an error " +
							"message displayed if a user tries to set an illegal display name " +
							"such as all spaces or no charcaters at all.");
            }
        }

        public string LocalizedAddOmletID
        {
            get
            {
				return Catalog.GetString("Add Omlet ID");
            }
        }

		public string LocalizedOmletChat
		{
			get
			{
				return Catalog.GetString("Omlet Chat");
			}
		}

		public string LocalizedOmletArcade
		{
			get
			{
				return Catalog.GetString("Omlet Arcade");
			}
		}

		public string LocalizedChats
        {
            get
            {
				return Catalog.GetString("Chats");
            }
        }

		public string LocalizedBroadcast
		{
			get
			{
				return Catalog.GetString("Nearby Chats");
			}
		}

		public string LocalizedContacts
		{
			get
			{
				return Catalog.GetString("Contacts");
			}
		}

		public string LocalizedGames
		{
			get
			{
				return Catalog.GetString("Games");
			}
		}

		public string LocalizedGameProfile
		{
			get
			{
				return Catalog.GetString("Game Profile");
			}
		}

		public string LocalizedChallengeRequests
		{
			get
			{
				return Catalog.GetString("Challenge Requests");
			}
		}

		public string LocalizedGameSettings
		{
			get
			{
				return Catalog.GetString("Game Settings");
			}
		}

        public string LocalizedSettings
        {
            get
            {
                return Catalog.GetString("Settings");
            }
        }

        public string LocalizedDeveloper
        {
            get
            {
                return Catalog.GetString("Developer");
            }
        }

		public string LocalizedNew
		{
			get
			{
				return Catalog.GetString("NEW");
			}
		}

		public string LocalizedSetProfilePicture
		{
			get
			{
				return Catalog.GetString("Set profile picture");
			}
		}

		public string LocalizedBeta
		{
			get
			{
				// Returned as fixed text, not looked up through Catalog, so it is the same in
				// every language.
				return "Beta";
			}
		}

        #endregion

		#region Feedback

        /// <summary>
        /// Records the click, then shows two options. A faulted or cancelled selection skips the
        /// continuation entirely.
        /// </summary>
        public void PromptForFeedback (IContextProvider ctx, Action<long> feedHandler)
        {
			GA.TrackEvent(GA.Category.UI, GA.Action.FeedbackClicked);

			var options = new string[]
			{
				Catalog.GetString("Chat with Team Omlet", "" + "This option starts a chat between the user and " +
														           "the Omlet team so that the user can provide " +
														           "feedback " +
														   "; https://translations.example/translation/2014_June_V1/" +
														   "SidebarHtmlProvider_372.jpg"),
				Catalog.GetString("Email")
			};

			var optionsTask = PlatformTasks.OptionsSelection(ctx, Catalog.GetString("Feedback"), options);

			optionsTask.ContinueWith(t =>
			{
				// Case numbers are indexes into the options array above: 0 is the team chat and 1
				// is email. Reordering the array requires changing these cases. Any other index
				// does nothing.
				switch(t.Result)
				{
					case 0:
						OmletFeedback(ctx, feedHandler);
						GA.TrackEvent(GA.Category.UI, GA.Action.FeedbackWithOmletTeam);
						break;
					case 1:
						EmailFeedback(ctx);
						GA.TrackEvent(GA.Category.UI, GA.Action.FeedbackEmail);
						break;
					default:
						break;
				}
			}, TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled);
        }

		void EmailFeedback(IContextProvider ctx)
		{
			string purpose = Catalog.GetString("Feedback");
			string recipient = "contact@sample-chat.example";
			string subject = Catalog.GetString("I'd like to leave some feedback!");
			string body = string.Empty;

			// The email composer is opened through a DispatchAdapter with the fixed recipient, a
			// localized subject and an empty body.
			new DispatchAdapter().Invoke(delegate
			{
				PlatformTasks.ComposeEmail(ctx, purpose, recipient, subject, body);
			});
		}

		/// <summary>
		/// If the team contact cannot be added, this logs, completes the progress dialog and
		/// returns without calling feedHandler.
		/// </summary>
		async void OmletFeedback(IContextProvider ctx, Action<long> feedHandler)
		{
			var progress = PlatformTasks.ProgressDialog(ctx, string.Empty, Catalog.GetString("Just a moment..."),
				true);

			var omletRawIdentity = RawIdentity.Create("feedback@sample-chat.example", RawIdentity.IdentityType.Email);

			// The contact is looked up by the string form of its raw identity, under the storage
			// lock.
			Identity omletIdentity = App.Shared.Storage.Locked
			(
				sc => sc.GetObjectByKey<Identity>(omletRawIdentity.ToString())
			);

			if (omletIdentity == null)
			{
				var omletName = Catalog.GetString("Omlet",
					"Omlet is the name of our app and we'd like to leave it as " +
					"\"Omlet\" in all languages, if you don't reccomend this for your language please let us know.");
				
				// A missing contact is created on demand, so the first feedback chat also adds the
				// team to the user's contacts.
				omletIdentity = await ActionUtility.AddContactAsync(omletName, omletRawIdentity);
				
				if (omletIdentity == null)
				{
					Logger.WriteLine("error adding omlet feedback contact");
					progress.TrySetResult(false);
					return;
				}
			}

			var identityList = new List<Identity>();
			identityList.Add(omletIdentity);

			// Requests a feed containing only the team identity; the true argument asks for it to
			// be created when needed, as the error message below relies on.
			var task = ActionUtility.GetFeedForIdentities(identityList, true);

            ExceptionSupport.DieOnException
            (
                task.ContinueWith(t =>
                {
					// Reading Result rethrows if the feed task faulted; that exception and the
					// explicit throw below both surface through DieOnException.
					var feed = t.Result;

					if(feed != null)
					{
						new DispatchAdapter().Invoke(delegate
						{
	                    	// feedHandler runs on the dispatcher with the feed's Id, after which
	                    	// the progress dialog is completed.
	                    	feedHandler.Invoke(feed.Id);
						});
						progress.TrySetResult(false);
					}
					else
						throw new InvalidProgramException("Requested to auto-create feed, but that didn't happen.");

					progress.TrySetResult(false);
				}
			));
		}
        #endregion
	}
}
