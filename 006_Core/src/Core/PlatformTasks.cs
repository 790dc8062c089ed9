/*
 * Static entry points for platform UI tasks such as email and SMS composition, dialogs, keyboard
 * control and toasts. Each call wraps the given context provider in a new PlatformBinding and
 * forwards its arguments, so no state is kept between calls; a few calls first fill in localized
 * default text. StringProgressForUI instead creates a Progress<string> on the main thread through
 * DispatchAdapter.
 */
using System;
using System.Threading.Tasks;
using Core.Html;
using System.Net.Http;
using Android.OS;

namespace Core
{
	public static partial class PlatformTasks
	{
		public static Task<bool> ComposeEmail(Core.Html.IContextProvider context, string purpose, string recipient, string subject = null, string body = null)
		{
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			return binding.ComposeEmail(purpose, recipient, subject, body);
		}

		public static Task<bool> ComposeSms(Core.Html.IContextProvider context, string phoneNumber, string body)
		{
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			return binding.ComposeSms(phoneNumber, body);
		}

		public static Task AlertDialog(Core.Html.IContextProvider context, string title, string message, string titleIconPath = null)
		{
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			return binding.AlertDialog(title, message, titleIconPath);
		}

		public static Task ShowNoNetworkDialog(Core.Html.IContextProvider context, string title, string message, string titleIconPath = "Shared/Dialog/chat_not_available.png")
		{
			// Only a null title or message gets the localized default text; an empty string is
			// shown as given.
			if (title == null) title = Vernacular.Catalog.GetString("Network Unavailable", "https://translations.example/translation/2014_June_V1/GIFSearchHtmlProvider_131_1.jpg");
			if (message == null) message = Vernacular.Catalog.GetString("Please check your internet connection and try again.", "https://translations.example/translation/2014_June_V1/GIFSearchHtmlProvider_131_2.jpg");
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			return binding.AlertDialog(title, message, titleIconPath);
		}

		public static void PromptNoLocation(Core.Html.IContextProvider context)
		{
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			binding.PromptNoLocation();
		}

		public static Task<string> StringEntry(Core.Html.IContextProvider context, string title, string defaultValue = null, bool strict = false, TextInputType inputType = TextInputType.Text)
		{
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			return binding.StringEntry(title, defaultValue, strict, inputType);
		}

		public static void HideKeyboard(Core.Html.IContextProvider context)
		{
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			binding.HideKeyboard();
		}

		public static void ShowKeyboard(Core.Html.IContextProvider context, object view)
		{
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			binding.ShowKeyboard(view);
		}
			
		public static Task<bool> ConfirmationDialog (Core.Html.IContextProvider context, string title, string message, string cancelTitle = "Cancel", string confirmTitle = "OK", bool systemCancellable = false, string titleIconPath = null)
		{
			// A label equal to the English default is swapped for its translation, whether it came
			// from the default or was passed explicitly; any other label is used as given.
			if (cancelTitle == "Cancel") cancelTitle = Vernacular.Catalog.GetString("Cancel", null);
			if (confirmTitle == "OK") confirmTitle = Vernacular.Catalog.GetString("OK", null);

			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			return binding.ConfirmationDialog(title, message, cancelTitle, confirmTitle, systemCancellable, titleIconPath);
		}

		/// <summary>
		/// destructiveIndex names an option to set apart where the platform marks one; Android lists
		/// every option alike.
		/// </summary>
		public static Task<int> OptionsSelection(Core.Html.IContextProvider context, string title, string[] options, string titleIconPath = null, string[] optionIconPaths = null, int? destructiveIndex = null)
		{
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			// titleIconPath and optionIconPaths are forwarded; destructiveIndex is not.
			return binding.OptionsSelection(title, options, titleIconPath, optionIconPaths);
		}

		public static TaskCompletionSource<bool> ProgressDialog(Core.Html.IContextProvider context, string title, string message, bool cancellable = false, Progress<string> progress = null)
		{
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			return binding.ProgressDialog(title, message, cancellable, progress, false);
		}

		public static void Toast(Core.Html.IContextProvider context, string text, bool longToast = false)
		{
			var binding = new PlatformBinding<Core.Html.IContextProvider>(context);
			binding.Toast(text, longToast);
		}

		public static Task<Progress<string>> StringProgressForUI()
		{
			var tcs = new TaskCompletionSource<Progress<string>>();
			// Progress<T> captures the synchronization context current at construction, so
			// building it on the main thread routes its reports through that thread's context when
			// one is installed. From the main thread the result is set inline; otherwise the task
			// completes once the posted action runs.
			new DispatchAdapter().Invoke(() => {
				tcs.SetResult(new Progress<string>());
			});

			// The continuation hands on the same Progress instance once tcs completes.
			return tcs.Task.ContinueWith(t => t.Result);
		}
	}
}
