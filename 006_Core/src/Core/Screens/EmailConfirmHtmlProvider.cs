/*
 * Shows the screen that waits for an email address to be confirmed and tells the native host when
 * it is. WillShow starts an asynchronous confirmation request for the address given to the
 * constructor, and its continuation dispatches IdentityConfirmed. WillHide and Dispose cancel that
 * request and null the task field, which the continuation checks, so a result that arrives after
 * hiding is dropped. Back and Help are called from the page, and Help may open an email draft. The
 * remaining properties supply pixel sizes and localized text to the page.
 */
namespace Core.Screens {
	using System;
	using System.IO;
	using System.Runtime.Serialization.Json;
	using System.Text;
	using System.Threading;
	using Core.Html;
	using System.Threading.Tasks;
	using System.Collections.Generic;
	using Core.QuadeliaModel;
	using C5;
	using System.Net.Http;
	using System.Net.Http.Headers;
	using Newtonsoft.Json;
	using Core.Messaging;
	using Core.AppModel;
    using Core;
	public class EmailConfirmHtmlProvider : SimpleHtmlProvider<EmailConfirmHtmlProvider.INativeBinding> {
		/// <summary>
		/// Callbacks the native host implements; this class reaches them only through
		/// Binding.Dispatch.
		/// </summary>
		public interface INativeBinding : IContextProvider {
			void Back();

			void IdentityConfirmed();
		}

		public EmailConfirmHtmlProvider(INativeBinding binding, string email) : base("EmailConfirm") {
            Email = email;
			Binding = new PlatformBinding<INativeBinding>(binding);
		}
		
		public string Email { get; private set; }
		
		public override PlatformBinding<INativeBinding> Binding { get; set; }

		/// <summary>
		/// Set in WillShow and cleared in WillHide or Dispose; OnIdentityUpdateTaskCompleted treats
		/// null as meaning the screen is no longer showing.
		/// </summary>
		private Task _IdentityUpdateTask;
		private CancellationTokenSource _IdentityUpdateCancel;
		
		public override void WillShow() {
			// The principal sent is the string form of an email identity built from Email, with an
			// empty second argument.
			var identity = new IdentityApp(RawIdentity.Create(Email, RawIdentity.IdentityType.Email), string.Empty);
			_IdentityUpdateCancel = new CancellationTokenSource();
			// The continuation runs only when the request ran to completion, so a canceled or
			// faulted request never reaches OnIdentityUpdateTaskCompleted.
			_IdentityUpdateTask = AppSupport.Shared.IdentityConfirmedAsync(_IdentityUpdateCancel.Token, principal: identity.ToString())
											.ContinueWith(OnIdentityUpdateTaskCompleted, TaskContinuationOptions.OnlyOnRanToCompletion)
											.HandleExceptions();
		}
		
		protected void OnIdentityUpdateTaskCompleted(Task<List<Core.Model.Identity>> task) {
		   // Needs a non-null identity list and a still-set _IdentityUpdateTask; after WillHide or
		   // Dispose the field is null, so a late result dispatches nothing.
		   if (task.IsCompleted && task.Result != null && _IdentityUpdateTask != null) {
		       // completed
		       GA.TrackEvent(GA.Category.SignIn, GA.Action.EmailAccount);
		       Binding.Dispatch(b => b.IdentityConfirmed());
			}
		}
		
		public override void WillHide() {
			// Cancel comes first, then both fields are cleared, so a continuation that still runs
			// sees a null task and stops.
			_IdentityUpdateCancel.Cancel();
			_IdentityUpdateTask = null;
			_IdentityUpdateCancel = null;
		}

		public override void Dispose() {
			base.Dispose();

			// there seem to be cases where the android WebViewClient doesn't get 
			// onPageFinished() and so WillHide() is not called.  In that case, 
			// just cleanup the data structures so we don't continue to get the 
			// confirm message forever
			if (_IdentityUpdateCancel != null) {
				_IdentityUpdateCancel.Cancel();
				_IdentityUpdateTask = null;
				_IdentityUpdateCancel = null;
			}
		}
		
		[DdxBridged]
		protected void Back() {
			Binding.Dispatch(b => b.Back());
		}

		[DdxBridged]
		protected void Help() {
			// Shows a two-button dialog; only when its task result is true is a prefilled feedback
			// email naming Email composed, otherwise nothing happens.
			var title = Vernacular.Catalog.GetString("Check your spam folder", "After sending a confirmation email, if people are not receiving an email we tell them to check their spam folder.");
			var message = Vernacular.Catalog.GetString("Have you checked your spam folder for the confirmation email?");
			var cancelButton = Vernacular.Catalog.GetString("Cancel");
			var otherButton = Vernacular.Catalog.GetString("I checked", "On the pop-up for \"Did you check your spam folder?\" when your having trouble receiving an email to confirm your email address");

			Binding.ConfirmationDialog(title, message, cancelButton, otherButton, false).ContinueWith(t =>{
				// t.Result is read inside the continuation, so the dialog task has already
				// finished and the read does not wait.
				if (t.Result) {
					var subject = Vernacular.Catalog.GetString("Feedback");
					var recipient = "contact@mail.example";
					var body = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("I didn't receive a verification email for {0}"), Email);
					var footer = string.Empty;
					Binding.ComposeEmail(subject, recipient, body, footer);
				}
			});
		}

		public string ContainerSize {
			get {
				// Half the shorter screen side, e.g. 320x568 gives 160px; the English culture
				// keeps the CSS number format independent of the device locale.
				double size = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.5 : PlatformUtils.ScreenRect.Width * 0.5;

				return String.Format(AppSupport.EnglishCulture, "{0}px", size);
			}
		}

		public string ContainerOffset {
			get {
				// Half of ContainerSize, e.g. 320x568 gives 80px.
				double size = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.5 : PlatformUtils.ScreenRect.Width * 0.5;

				return String.Format(AppSupport.EnglishCulture, "{0}px", size / 2);
			}
		}

		public string BottomOffset {
			get {
				// Landscape screens use 10% of the height; portrait ones use 40% of the width on
				// iOS and 50% elsewhere. The result is halved, e.g. iOS at 320 wide gives 64px.
				if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS) {
					double size = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.1 : PlatformUtils.ScreenRect.Width * 0.4;
				
					return String.Format(AppSupport.EnglishCulture, "{0}px", size / 2);
				} else {
					double size = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.1 : PlatformUtils.ScreenRect.Width * 0.5;
				
					return String.Format(AppSupport.EnglishCulture, "{0}px", size / 2);
				}
			}
		}

		public string TopOffset {
			get {
				var screenHeight = PlatformUtils.ScreenRect.Height;
				// Uses 45% of the shorter side, not the 50% of ContainerSize. Example on iOS at
				// 320x568: container 144, (568-280-144)/2 = 72px. On short landscape screens the
				// result can be negative.
				var containerHeight = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.45F : PlatformUtils.ScreenRect.Width * 0.45F;
				
				if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS) {
					float size = (screenHeight - 280 - containerHeight) / 2;
					return String.Format(AppSupport.EnglishCulture, "{0}px", size);	
				} else {
					float size = (screenHeight - 303 - containerHeight) / 2;
					return String.Format(AppSupport.EnglishCulture, "{0}px", size);	
				}
			}
		}

		public string LocalizedVerificationSent {
			get {
				return Vernacular.Catalog.GetString ("Verification sent!");
			}
		}

		public string LocalizedSentEmail {
			get {
				return Vernacular.Catalog.GetString ("We've sent an email to ", "https://translations.example/translation/2014_June_V1/EmailConfirmHtmlProvider_147.jpg");
			}
		}
		
		public string LocalizedEmail {
			get {
				// The format string is only a placeholder, so the result is Email itself, routed
				// through the catalog.
				return Vernacular.Catalog.Format(Vernacular.Catalog.GetString ("{0}", "Please leave it as {0}."), Email);
			}
		}
		
		public string LocalizedPleaseCheckEmail {
			get {
				// Span tags are substituted around the phrase, so the returned string is HTML
				// markup, not plain text.
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Please {0}check your inbox{1}", "{0} and {1} are style tags that should wrap 'check your inbox'). ; https://translations.example/translation/2014_June_V1/EmailConfirmHtmlProvider_158.jpg"), "<span class='accent'>", "</span>");
			}
		}

		public string LocalizedBack {
			get {
				return Vernacular.Catalog.GetString ("Back");
			}
		}

		public string LocalizedDonotGetEmail {
			get {
				return Vernacular.Catalog.GetString ("didn't get an email?", "https://translations.example/translation/2014_June_V1/EmailConfirmHtmlProvider_184.jpg");
			}
		}
	}
}
