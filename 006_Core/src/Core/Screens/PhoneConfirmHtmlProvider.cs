/*
 * Takes the PIN sent by SMS to Phone, confirms it with the server and tells the native host when
 * the identity is confirmed. SubmitCode is called from the page: a network failure shows an alert,
 * while any other YeouijuException counts as a wrong PIN through PinFailed. FillPin lets native
 * code push a received PIN into the page. The remaining properties are localized text, one of
 * which is HTML.
 */
namespace Core.Screens {
	using System;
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
	public class PhoneConfirmHtmlProvider : SimpleHtmlProvider<PhoneConfirmHtmlProvider.INativeBinding> {
		public interface INativeBinding : IContextProvider {
			void Back();

			void IdentityConfirmed();
		}

		public PhoneConfirmHtmlProvider(INativeBinding binding, string phone) : base("PhoneConfirm") {
			Binding = new PlatformBinding<INativeBinding>(binding);

			Phone = phone;
		}

		public string Phone { get; private set; }
			
		public override PlatformBinding<INativeBinding> Binding { get; set; }
		
		private TaskCompletionSource<bool> _Dialog;
		/// <summary>
		/// Counts wrong PINs for the lifetime of this provider and is never reset here.
		/// </summary>
		private int _PinAttempts;
		
		public override void WillShow() {
		}

		public override void WillHide() {
		}
		
		public void FillPin(string pin) {
			// Lets native code put a PIN into the page's input.
			ToUi.Invoke(this, "FillPin", pin);
		}

		[DdxBridged]
		protected async Task SubmitCode(string pin) {
			try {
				ShowLoader();
				// The phone string is turned into an identity on each submit and sent together
				// with the PIN.
				await AppSupport.Shared.ConfirmCodeAsync(RawIdentity.Create(Phone, RawIdentity.IdentityType.PhoneNumber), pin);
				DismissLoader();
				GA.TrackEvent(GA.Category.SignIn, GA.Action.PhoneAccount);
                Binding.Dispatch(binding => binding.IdentityConfirmed());
			} catch(YeouijuException e) {
				DismissLoader();

				// Only network errors get the connectivity alert; every other YeouijuException,
				// whatever its cause, is treated as an incorrect PIN.
				if (e.IsNetworkError) {
					Binding.AlertDialog(Vernacular.Catalog.GetString("Network Unavailable"),
						Vernacular.Catalog.GetString("Please check your internet connection and try again."));
				} else {
					PinFailed();
				}
			}
		}

		public void PinFailed() {
			// Counted before the alert is shown. Once the dialog task completes, the third failure
			// and every later one send the user back, e.g. attempts 1 and 2 only show the alert.
			_PinAttempts++;
			Binding.AlertDialog (LocalizedOops, LocalizedPINIncorrect).ContinueWith (s => 
				{
					if(_PinAttempts >= 3) {
						Back();
					}
				});
		}

		public string LocalizedCheckSMS {
			get {
				return Vernacular.Catalog.GetString ("Check your SMS!", "https://translations.example/translation/2014_June_V1/PhoneConfirmHtmlProvider_81.jpg");
			}
		}

		public string LocalizedSendSMS {
			get {
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("We just sent an SMS with a PIN to you at {0}.", "{0} is the phone number that the user typed in to sign up for elvora; https://translations.example/translation/2014_June_V1/PhoneConfirmHtmlProvider_87.jpg"), Phone);
			}
		}

		public string LocalizedPleaseEnterPin {
			get {
				// Returns HTML: the span tags are substituted into the translated string.
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Please {0}enter your PIN:{1}", "{0} and {1} are style tags that wrap 'enter your PIN:' ; https://translations.example/translation/2014_June_V1/PhoneConfirmHtmlProvider_93.jpg"), "<span class='accent'>", "</span>");
			}
		}

		public string LocalizedEnterYourPIN {
			get {
				return Vernacular.Catalog.GetString ("Enter your PIN", "https://translations.example/translation/2014_June_V1/PhoneConfirmHtmlProvider_108.jpg");
			}
		}

		public string LocalizedBack {
			get {
				return Vernacular.Catalog.GetString ("Back", "https://translations.example/translation/2014_June_V1/PhoneConfirmHtmlProvider_113.JPG");
			}
		}

		public string LocalizedNext {
			get {
				return Vernacular.Catalog.GetString ("Next", "https://translations.example/translation/2014_June_V1/PhoneConfirmHtmlProvider_118.jpg");
			}
		}

		public string LocalizedOops {
			get {
				return Vernacular.Catalog.GetString ("Uh Oh");
			}
		}

		public string LocalizedPINIncorrect {
			get {
				return Vernacular.Catalog.GetString ("The PIN you entered was incorrect.", "https://translations.example/translation/2014_June_V1/PhoneConfirmHtmlProvider_128_2.jpg");
			}
		}


		[DdxBridged]
		override public void ShowLoader() {
			ShowSpecificLoader (Vernacular.Catalog.GetString ("Finishing signup, just a moment...", "https://translations.example/translation/2014_June_V1/PhoneConfirmHtmlProvider_136.jpg"));
		}
		
		[DdxBridged]
		protected void Back() {
			Binding.Dispatch(b => b.Back());
		}
	}
}
