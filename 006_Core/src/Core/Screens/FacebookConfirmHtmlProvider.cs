/*
 * Drives the Facebook sign-in confirmation screen. WillShow fetches the profile, and
 * WaitForIdentity then starts at most one identity confirmation for the profile id. A continuation
 * connects the account with the access token. A fault or cancellation on the connect chain logs,
 * shows a connection dialog and goes back. When confirmation completes, the loader is dismissed,
 * an event is tracked and the binding is told. WillHide and Dispose cancel both token sources, and
 * the string properties size the layout from the screen.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Html;
using Core.Screens;
using Core.QuadeliaModel;

namespace Core.Screens {
    public class FacebookConfirmHtmlProvider : SimpleHtmlProvider<FacebookConfirmHtmlProvider.INativeBinding> {
		public interface INativeBinding : IContextProvider {
			void Back();
			void IdentityConfirmed();
		}

		public FacebookConfirmHtmlProvider(INativeBinding binding) : base("FacebookConfirm", null) {
            Binding = new PlatformBinding<INativeBinding>(binding);
        }

        public override PlatformBinding<INativeBinding> Binding { get; set; }

		Task _IdentityUpdateTask;
		CancellationTokenSource _IdentityUpdateCancel;
		Task<SharedFacebookUtil.Profile> _ProfileTask;
		CancellationTokenSource _ProfileTaskCancel;

        public override void WillShow() {
			_ProfileTaskCancel = new CancellationTokenSource();
			_ProfileTask = SharedFacebookUtil.GetProfileAsync (_ProfileTaskCancel.Token);

			// WaitForIdentity reads the result of the finished profile task, so a failed fetch
			// rethrows there, faults connectTask and routes to ReportFailure.
			var connectTask = _ProfileTask.ContinueWith (t => WaitForIdentity (t));
			connectTask.ContinueWith(t2 => {
				var task = AppSupport.Shared.ConnectFacebook(SharedFacebookUtil.AccessToken, t2.Result.Id);
				task.ContinueWith(ReportFailure, TaskContinuationOptions.NotOnRanToCompletion);
				},
				TaskContinuationOptions.OnlyOnRanToCompletion
			);
			connectTask.ContinueWith (ReportFailure, TaskContinuationOptions.NotOnRanToCompletion);
			}

		void ReportFailure(Task t3) {
			ExceptionSupport.LogAndIgnore (t3);
			Binding.ConfirmationDialog(
				Vernacular.Catalog.GetString("Facebook", null),
				Vernacular.Catalog.GetString("Please check your internet connection and try again.", null),
				Vernacular.Catalog.GetString("Okay", null)).ContinueWith(_ => Back());
		}

		protected void OnIdentityUpdateTaskCompleted(Task<System.Collections.Generic.List<Core.Model.Identity>> task)
		{
			Logger.WriteLine ("Identity task completed with result {0}", task.Result);

			if (task.IsCompleted && task.Result != null && _IdentityUpdateTask != null) {
				DismissLoader ();
				GA.TrackEvent (GA.Category.SignIn, GA.Action.FacebookAccount);
				Binding.Dispatch (binding => binding.IdentityConfirmed ());
			}
		}

		SharedFacebookUtil.Profile WaitForIdentity(Task<SharedFacebookUtil.Profile> task) {
			var profile = task.Result;

			// The field check means repeated calls start only one confirmation; CancelTasks clears
			// it so a later WillShow can start another.
			if (_IdentityUpdateTask == null) {
				_IdentityUpdateCancel = new CancellationTokenSource ();
				var id = new IdentityApp(RawIdentity.Create (profile.Id, RawIdentity.IdentityType.Facebook), string.Empty).ToString();
				_IdentityUpdateTask = ExceptionSupport.HandleExceptions(AppSupport.Shared.IdentityConfirmedAsync (
					_IdentityUpdateCancel.Token, principal: id).ContinueWith (OnIdentityUpdateTaskCompleted, TaskContinuationOptions.OnlyOnRanToCompletion));
			}

			return profile;
		}

        public override void WillHide() {
			CancelTasks ();
        }

        public override void Dispose() {
            base.Dispose();
			CancelTasks();
        }

		void CancelTasks() {
			if (_IdentityUpdateCancel != null) {
				_IdentityUpdateCancel.Cancel ();
				// With the field nulled, OnIdentityUpdateTaskCompleted skips confirmation for a
				// cancelled screen, and the next WillShow creates fresh sources.
				_IdentityUpdateTask = null;
				_IdentityUpdateCancel = null;
			}

			if (_ProfileTaskCancel != null) {
				_ProfileTaskCancel.Cancel ();
				_ProfileTask = null;
				_ProfileTaskCancel = null;
			}
		}

        [DdxBridged]
        protected void Back() {
			Binding.Dispatch(binding => binding.Back());
        }

		[DdxBridged]
		protected void Help() {
			var subject = Vernacular.Catalog.GetString("Feedback", null);
			const string to = "contact@support.example";
			var email = Vernacular.Catalog.GetString("I had trouble logging in with Facebook.", null);
			const string attachment = "";

			Binding.ComposeEmail(subject, to, email, attachment);
		}


		public string ContainerSize {
			get {
				// Half the shorter screen side, e.g. a 1024×768 screen gives 384px.
				var width = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.5 : PlatformUtils.ScreenRect.Width * 0.5;
				return string.Format(AppSupport.EnglishCulture, "{0}px", width);
			}
		}

		public string ContainerOffset {
			get {
				var width = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.5 : PlatformUtils.ScreenRect.Width * 0.5;
				return string.Format(AppSupport.EnglishCulture, "{0}px", width / 2);
			}
		}

		public string BottomOffset {
			get {
                // Landscape uses 0.3 of the height and portrait 0.6 of the width, then halves it,
                // e.g. portrait 768×1024 gives 768 × 0.6 / 2 = 230.4px.
                var width = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * .3 : PlatformUtils.ScreenRect.Width * .6;
				return string.Format(AppSupport.EnglishCulture, "{0}px", width/2);
			}
		}

		public string TopOffset {
			get {
				var height = PlatformUtils.ScreenRect.Height;
				// E.g. on iOS at 768×1024, width is 768 × 0.45 = 345.6, so (1024 − 280 − 345.6) /
				// 2 is about 199.2px; other platforms subtract 303 instead of 280.
				var width = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.45f : PlatformUtils.ScreenRect.Width * 0.45f;

				if (PlatformUtils.Platform.Equals(PlatformUtils.PlatformType.IOS)) {
					return string.Format(AppSupport.EnglishCulture, "{0}px", (height - 280 - width) / 2);
				}
                return string.Format(AppSupport.EnglishCulture, "{0}px", (height - 303 - width) / 2);
            }
		}

		public string LocalizedConnect {
			get { return Vernacular.Catalog.GetString("Connecting...", "https://translations.example/translation/2014_June_V1/FacebookConfirmHtmlProvider_171.jpg"); }
		}

        public string LocalizedCancel {
            get { return Vernacular.Catalog.GetString("Cancel", null); }
        }
    }
}
