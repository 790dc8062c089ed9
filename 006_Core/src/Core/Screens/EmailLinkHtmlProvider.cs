/*
 * Collects an email address from the page, asks the server to send a confirmation to it, and on
 * success hands the address to the native host through EmailEntered. SubmitEmail drives this flow:
 * it shows a loader, validates the address by building an identity, awaits the request, and maps
 * each failure to an alert shown through ShowEmailFailed. The loader is dismissed on every path.
 * WillShow resets the page layout each time the screen appears, and the remaining properties give
 * the page a display value, pixel sizes and localized text.
 */
namespace Core.Screens {
	using System;
	using System.Linq;
	using System.Text;
	using Core.Html;
	using System.Threading.Tasks;
	using Core.QuadeliaModel;
	using C5;
	using System.Net.Http;
	using System.Net.Http.Headers;
	using Newtonsoft.Json;
	using Core.Messaging;
	using Core.AppModel;
    using Core;
	public class EmailLinkHtmlProvider : SimpleHtmlProvider<EmailLinkHtmlProvider.INativeBinding> {
		public interface INativeBinding : IContextProvider {
			void Back();

			void EmailEntered(string email);

			void ShowKeyboard();
		}

		public EmailLinkHtmlProvider(INativeBinding binding) : base("EmailLink") {
			Binding = new PlatformBinding<INativeBinding>(binding);
			_PictureHash = null;
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }
		
		private TaskCompletionSource<bool> _Dialog;
		private byte[] _PictureHash;
		
		public override void WillShow() {
			// Runs on every appearance, so the page layout returns to its initial state each time.
			ToUi.Invoke(this, "ResetLayout", string.Empty);
		}

		public override void WillHide() {
		}

		[DdxBridged]
		protected async void SubmitEmail(string email) {
			ShowLoader();

			RawIdentity identity = null;
			try {
				// A FormatException here marks the address as unusable, so no request is sent.
				identity = RawIdentity.Create(email, RawIdentity.IdentityType.Email);
			} catch(FormatException) {
				DismissLoader();
				ShowEmailFailed (Vernacular.Catalog.GetString ("We were unable to send an email to that address. Please try a different one.", "https://translations.example/translation/2014_June_V1/EmailLinkHtmlProvider_73.jpg"));
				return;
			}
		
			try {
				await AppSupport.Shared.RequestConfirmationAsync(identity);
				DismissLoader();
				// Passes the raw string the user typed, not the identity built from it.
				Binding.Dispatch((binding) => binding.EmailEntered(email));
			} catch(YeouijuException e) {
				DismissLoader();
				// Status 400 is read as a bad address and 502 as server maintenance. Any other
				// status, like any error that is not a YeouijuException, shows the connectivity
				// message.
				switch (e.Status) {
				case 400:
					ShowEmailFailed (Vernacular.Catalog.GetString ("We were unable to send an email to that address. Please try a different one.", "https://translations.example/translation/2014_June_V1/EmailLinkHtmlProvider_73.jpg"));
					break;
				case 502:
					ShowEmailFailed (Vernacular.Catalog.GetString ("Our servers are undergoing maintenance, please try again in a few minutes."));
					break;
				default:
					ShowEmailFailed (Vernacular.Catalog.GetString ("Are you sure you're connected to the Internet?", "https://translations.example/translation/2014_June_V1/EmailLinkHtmlProvider_79.jpg"));
					break;
				}
			} catch(Exception) {
				DismissLoader();
				ShowEmailFailed (Vernacular.Catalog.GetString ("Are you sure you're connected to the Internet?", "https://translations.example/translation/2014_June_V1/EmailLinkHtmlProvider_79.jpg"));
			}
		}

		[DdxBridged]
		protected void ShowKeyboard() {
			Binding.Dispatch(b => b.ShowKeyboard());
		}

		[DdxBridged]
		protected void ShowEmailFailed(string why) {
			Binding.AlertDialog (Vernacular.Catalog.GetString ("Uh Oh", "https://translations.example/translation/2014_June_V1/EmailLinkHtmlProvider_99.jpg"), why);
		}

		/// <summary>
		/// Replaces the base loader text with this screen's own message.
		/// </summary>
		public override void ShowLoader() {
			ShowSpecificLoader (Vernacular.Catalog.GetString ("Just a moment...", "https://translations.example/translation/2014_June_V1/EmailLinkHtmlProvider_104.jpg"));
		}

		[DdxBridged]
		protected void Back() {
			Binding.Dispatch(b => b.Back());
		}

		public string ShowNamePicture {
			get {
				// Counts identity states while holding the storage lock. The result is a CSS
				// display value, "block" only when no identity state exists yet.
				var numIdentities = App.Shared.Storage.Locked(sc => sc.Messaging.IdentityStates.Count);
				if (numIdentities == 0) {
					return "block";
				} else {
					return "none";
				}
			}
		}

		public string ContainerSize {
			get {
				// Half the shorter side, e.g. 320x568 gives 160px.
				double size = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.5 : PlatformUtils.ScreenRect.Width * 0.5;

				return String.Format(AppSupport.EnglishCulture, "{0}px", size);
			}
		}

		public string ContainerOffset {
			get {
				double size = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.5 : PlatformUtils.ScreenRect.Width * 0.5;

				return String.Format(AppSupport.EnglishCulture, "{0}px", size / 2);
			}
		}

		public string BottomOffset {
			get {
				// No platform split here: landscape uses 10% of the height and portrait 50% of the
				// width, halved, e.g. 320 wide gives 80px.
				double size = PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height ? PlatformUtils.ScreenRect.Height * 0.1 : PlatformUtils.ScreenRect.Width * 0.5;

				return String.Format(AppSupport.EnglishCulture, "{0}px", size / 2);
			}
		}

		public string TopOffset {
			get {
				var screenHeight = PlatformUtils.ScreenRect.Height;
				// Example on Android at 320x568: container 144, (568-303-144)/2 = 60.5px.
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

		public string LocalizedViaEmail {
			get {
				return Vernacular.Catalog.GetString ("via my email:", "Join Elvora using your email address");
			}
		}

		public string LocalizedEnterEmail {
			get {
				return Vernacular.Catalog.GetString ("Enter your email", "https://translations.example/translation/2014_June_V1/EmailLinkHtmlProvider_169.jpg");
			}
		}

		public string LocalizedBack {
			get {
				return Vernacular.Catalog.GetString ("Back", "https://translations.example/translation/2014_June_V1/EmailLinkHtmlProvider_174.JPG");
			}
		}

		public string LocalizedNext {
			get {
				return Vernacular.Catalog.GetString ("NEXT", "https://translations.example/translation/2014_June_V1/EmailLinkHtmlProvider_179.jpg");
			}
		}		
	}
}
