/*
 * Drives an OAuth confirmation screen. UpdateIdentity shows a progress dialog, builds an email
 * identity and starts an asynchronous identity confirmation; OnIdentityUpdateTaskCompleted then
 * notifies the native side and completes the dialog's source. The pending task and its
 * cancellation source are shared with WillHide and Dispose, which cancel the confirmation.
 * Clearing _IdentityUpdateTask stops a later completion from calling IdentityConfirmed. The layout
 * properties compute pixel sizes and offsets from the screen's shorter side.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.Html;

namespace Core.Screens
{
	public class OAuthConfirmHtmlProvider : SimpleHtmlProvider<OAuthConfirmHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			void IdentityConfirmed();
		}

		public OAuthConfirmHtmlProvider(INativeBinding binding) : base("OAuthConfirm")
		{
			Binding = new PlatformBinding<INativeBinding>(binding);
		}

		#region implemented abstract members of PlatformBoundObject
		public override PlatformBinding<INativeBinding> Binding { get; set; }
		#endregion

		#region implemented abstract members of HtmlProvider
		public override void WillShow()
		{
	
		}

		/// <summary>
		/// Source returned for the progress dialog. The completion handler and Dispose both
		/// complete it with false, and TrySetResult makes the second call harmless.
		/// </summary>
		private TaskCompletionSource<bool> _LoadingDialogSource;
		private Task _IdentityUpdateTask;
		private CancellationTokenSource _IdentityUpdateCancel;

		/// <summary>
		/// Each call replaces the dialog source, task and cancellation source without cancelling
		/// the previous ones.
		/// </summary>
		public void UpdateIdentity(string email)
		{
			_LoadingDialogSource = Binding.ProgressDialog(
				Vernacular.Catalog.GetString("Loading your account"),
				Vernacular.Catalog.GetString("Please wait while we set up your account...")
			);
		
			var raw = RawIdentity.Create(email, RawIdentity.IdentityType.Email);
			var identity = new IdentityApp(raw, string.Empty);


			_IdentityUpdateCancel = new CancellationTokenSource();
			// The handler runs only when the confirmation completes normally. On fault or
			// cancellation it is skipped, which leaves the dialog source for Dispose to complete.
			_IdentityUpdateTask = AppSupport.Shared.IdentityConfirmedAsync(_IdentityUpdateCancel.Token, principal: identity.ToString())
				.ContinueWith(OnIdentityUpdateTaskCompleted, TaskContinuationOptions.OnlyOnRanToCompletion)
				.HandleExceptions();
		
		}

		protected void OnIdentityUpdateTaskCompleted(Task<List<Core.Model.Identity>> task)
		{
			// Requires a non-null identity list and a task that is still registered. WillHide
			// clears _IdentityUpdateTask, so a confirmation that finishes after the screen hides
			// does not notify native code.
			if (task.IsCompleted && task.Result != null && _IdentityUpdateTask != null)
			{
				Binding.Dispatch(binding => binding.IdentityConfirmed());
			}

			var d = _LoadingDialogSource;
			if(d != null) {
				d.TrySetResult(false);
			}
		}

		/// <summary>
		/// Cancels the pending confirmation but leaves the progress dialog source untouched.
		/// </summary>
		public override void WillHide()
		{
			if(_IdentityUpdateCancel != null) {
				_IdentityUpdateCancel.Cancel();
			}

			_IdentityUpdateTask = null;
			_IdentityUpdateCancel = null;
		}

		public override void Dispose()
		{
			base.Dispose();
			if(_IdentityUpdateCancel != null) {
				_IdentityUpdateCancel.Cancel();
				_IdentityUpdateTask = null;
				_IdentityUpdateCancel = null;
			}

			var d = _LoadingDialogSource;
			if(d != null) {
				d.TrySetResult(false);
			}
		}
		#endregion



		/// <summary>
		/// Half the shorter screen side; for example, 800x480 gives 240px. The English culture
		/// keeps a decimal point rather than a comma in the CSS value.
		/// </summary>
		public string ContainerSize
		{
				get
				{
						var width = (PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height) ?
								PlatformUtils.ScreenRect.Height * 0.5 : PlatformUtils.ScreenRect.Width * 0.5;

						var intReturn = width;

						return string.Format(AppSupport.EnglishCulture, "{0}px", intReturn);
				}
		}

		/// <summary>
		/// A quarter of the shorter side, giving 120px for 800x480.
		/// </summary>
		public string ContainerOffset
		{
				get
				{
						var halfWidth = (PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height) ?
								(PlatformUtils.ScreenRect.Height * 0.5) / 2 : (PlatformUtils.ScreenRect.Width * 0.5) / 2;

						var ofset = halfWidth;

						return string.Format(AppSupport.EnglishCulture, "{0}px", ofset);
				}
		}

		/// <summary>
		/// In landscape, 5% of the height on every platform (24px for 800x480). In portrait, 20% of
		/// the width on iOS and 25% elsewhere, so 480x800 gives 96px or 120px.
		/// </summary>
		public string BottomOffset
		{
				get
				{
						if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS)
						{
								var halfWidth = (PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height) ?
										(PlatformUtils.ScreenRect.Height * 0.1) / 2 : (PlatformUtils.ScreenRect.Width * 0.4) / 2;

								var ofset = halfWidth;

								return string.Format(AppSupport.EnglishCulture, "{0}px", ofset);
						}

						var otherHalfWidth = (PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height) ?
								(PlatformUtils.ScreenRect.Height * 0.1) / 2 : (PlatformUtils.ScreenRect.Width * 0.5) / 2;

						var otherOfset = otherHalfWidth;

						return string.Format(AppSupport.EnglishCulture, "{0}px", otherOfset);
				}
		}

		/// <summary>
		/// Takes a block of 45% of the shorter side from the screen height minus a fixed 280 (iOS)
		/// or 303 pixels, then halves the rest. For a 480x800 portrait screen off iOS, this gives
		/// (800-303-216)/2 = 140.5px.
		/// </summary>
		public string TopOffset
		{
				get
				{
						var screenHeight = PlatformUtils.ScreenRect.Height;
						var halfTopHeight = (PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height) ?
								(PlatformUtils.ScreenRect.Height * 0.45f) : (PlatformUtils.ScreenRect.Width * 0.45f);

						if (PlatformUtils.Platform == PlatformUtils.PlatformType.IOS)
						{
								var offset = ((screenHeight - 280) - halfTopHeight) / 2;

								return string.Format(AppSupport.EnglishCulture, "{0}px", offset); 
						}

						var otherOfset = ((screenHeight - 303) - halfTopHeight) / 2;

						return string.Format(AppSupport.EnglishCulture, "{0}px", otherOfset); 
				}
		}

		#region Localized Strings
		public string LocalizedLoggingIn
		{
			get
			{
				return Vernacular.Catalog.GetString("Please wait while we verify your account.");
			}
		}

		#endregion
	}
}
