/*
 * Runs image searches for a native view and reports either results or a localized message through
 * INativeBinding. Each Search call cancels the previous call's token source and creates a new one,
 * so a superseded search drops its result when it finishes. OnAttach creates a source and OnDetach
 * cancels the current one, so searches that finish after detach are discarded. A blank term, a
 * failure and an empty result all produce an empty list with a message, while a success passes the
 * list with a null message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Core.Html;
using Xamarin;
using Core.CoreShared.ImageSearch;
using Vernacular;

namespace Core
{
	public class ImojiSearchViewModel : ViewModel
	{
		/// <summary>
		/// Implemented by the native UI; UpdateImages gets a null message only when there are
		/// results.
		/// </summary>
		public interface INativeBinding : IContextProvider {
			void ChooseImage (Uri uri);
			void UpdateImages (List<PreparedImage> images, string message);
		}

		/// <summary>
		/// Source of the most recent search, replaced on each Search call and cancelled by the next
		/// Search or by OnDetach.
		/// </summary>
		CancellationTokenSource _CancellationTokenSearch;

		public ImojiSearchViewModel (ImojiSearchViewModel.INativeBinding binding)
		{
			Binding = binding;
		}

		public ImojiSearchViewModel.INativeBinding Binding { get; set; }

		/// <summary>
		/// Callers can't await this; its outcome arrives only through Binding.UpdateImages.
		/// </summary>
		public async void Search (string searchTerm)
		{
			// A whitespace-only term such as "  " is reported as no results without starting a
			// search.
			if (searchTerm.Trim ().Length <= 0) {
				Binding.UpdateImages (new List<PreparedImage> (), Catalog.GetString ("No results found.") + "\n" + Catalog.GetString ("Try searching for a different term."));
				return;
			}

			if (_CancellationTokenSearch != null && !_CancellationTokenSearch.IsCancellationRequested) {
				_CancellationTokenSearch.Cancel ();
			}

			_CancellationTokenSearch = new CancellationTokenSource ();		
			// A local copy keeps this call's checks tied to its own source after a later Search
			// replaces the field.
			var cancellationTokenSearch = _CancellationTokenSearch.Token;
			List<PreparedImage> images;
            // For example, "cat face" becomes "cat+face".
            string querystring = System.Web.HttpUtility.UrlEncode(searchTerm);
			try {
                var search = ImageSearch.SearchImoji();
                if (cancellationTokenSearch.IsCancellationRequested) {
					return;
				}
				images = await search(querystring);
			} catch (Exception) {
				Binding.UpdateImages (new List<PreparedImage> (), Catalog.GetString ("No results found.") + "\n" + Catalog.GetString ("Please check your internet connection and try again."));
				return;
			}

			// Checked again after the await because a newer search or a detach may have happened
			// in the meantime.
			if (cancellationTokenSearch.IsCancellationRequested) {
				return;
			}

			// A null list and an empty list get the same message.
			if (images == null || images.Count == 0) {
				Binding.UpdateImages (new List<PreparedImage> (), Catalog.GetString ("No results found.") + "\n" + Catalog.GetString ("Try searching for a different term."));
			} else {
				Binding.UpdateImages (images, null);
			}
		}

		protected override void OnAttach()
		{
			base.OnAttach();

			_CancellationTokenSearch = new CancellationTokenSource();
		}

		protected override void OnDetach()
		{
			if (!_CancellationTokenSearch.IsCancellationRequested)
			{
				_CancellationTokenSearch.Cancel();
			}        
		}

		public string LocalizedSearchForImages
		{
			get { return Catalog.GetString ("Search for imojis..."); }
		}

		public string LocalizedUseImage
		{
			get { return Catalog.GetString ("Use imoji"); }
		}
		
		public string LocalizedCancel
		{
			get { return Catalog.GetString ("Cancel"); }
		}

		public string LocalizedConfirm
		{
			get { return Catalog.GetString ("Confirm"); }
		}
	}
}
