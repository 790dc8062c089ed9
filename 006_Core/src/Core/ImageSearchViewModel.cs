/*
 * Drives an image search screen. Search URL-encodes the term, reads the stored ImageClientVersion
 * preference, starts ImageSearch.Search, and attaches a continuation. That continuation reports
 * the results, an empty list, or a localized error message to the native binding. A per-search
 * cancellation source is shared with OnAttach and OnDetach. Each new search cancels the previous
 * token so that a late continuation returns without touching the binding, and detaching cancels
 * the source and clears it. The Localized properties supply translated labels for the screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.CoreShared.ImageSearch;
using System.Web;
using Xamarin;
using System.Threading;
using Core.Html;
using Vernacular;

namespace Core
{
	public class ImageSearchViewModel : ViewModel
	{
		/// <summary>
		/// Set from the constructor. Search takes its own transparent argument and passes that to
		/// the search instead of this field.
		/// </summary>
		public bool _isEnableTransparentSearch;
		private CancellationTokenSource _CancellationTokenSearch;

		public interface INativeBinding : IContextProvider
		{
			void ChooseImage(Uri uri);
			void UpdateImages(List<PreparedImage> images, string message);
		}

		public ImageSearchViewModel (INativeBinding binding, bool transparent)
		{
			_isEnableTransparentSearch = transparent;
			Binding = binding;
		}

		public INativeBinding Binding { get; set; }

		[DdxBridged]
		public void Search (string searchTerm, bool transparent)
		{

			// Whitespace-only input shows the "different term" message without searching. A null
			// term would throw here.
			if (searchTerm.Trim ().Length <= 0) {
				Binding.UpdateImages (new List<PreparedImage> (),
					Catalog.GetString ("No results found.") + "\n" +
					Catalog.GetString ("Try searching for a different term."));
				return;
			}

			// Cancelling the previous source stops its continuation from later replacing these
			// results.
			if (_CancellationTokenSearch != null && !_CancellationTokenSearch.IsCancellationRequested) {
				_CancellationTokenSearch.Cancel ();
			}
			_CancellationTokenSearch = new CancellationTokenSource ();
			CancellationToken cancellationToken = _CancellationTokenSearch.Token;

			string searchTermEscaped = System.Web.HttpUtility.UrlEncode(searchTerm);
			// Falls back to 0 when the preference has never been stored.
			long version = AppPreferences.Load ().Get ("ImageClientVersion", 0L);
			Task<List<PreparedImage>> task = ImageSearch.Search(version, searchTermEscaped, transparent);

			if (cancellationToken.IsCancellationRequested)
				return;

			// The continuation runs whether the task succeeded or faulted, and the captured token
			// ties it to this particular search.
			ExceptionSupport.IgnoreExceptions (task.ContinueWith ((Task<List<PreparedImage>> t) => {

				if (cancellationToken.IsCancellationRequested)
					return;

				// Exception is checked before Result because reading Result on a faulted task
				// rethrows the error.
				if (t.Exception != null) {
					Binding.UpdateImages (new List<PreparedImage> (), 
						Catalog.GetString ("No results found.") + "\n" + 
						Catalog.GetString ("Please check your internet connection and try again."));
				} else if (t.Result == null) {
					Binding.UpdateImages (new List<PreparedImage> (), 
						Catalog.GetString ("No results found.") + "\n" + 
						Catalog.GetString ("Try searching for a different term."));
				} else {
					Binding.UpdateImages (t.Result, null);
				}
			}), true);
		}

		protected override void OnAttach ()
		{
			base.OnAttach ();
			_CancellationTokenSearch = new CancellationTokenSource ();
		}

		protected override void OnDetach ()
		{
			if (!_CancellationTokenSearch.IsCancellationRequested) {
				_CancellationTokenSearch.Cancel ();
			}
			// Setting the source to null makes the next Search skip the cancel step and simply
			// create a new one.
			_CancellationTokenSearch = null;
		}

		public string LocalizedSearchForImages {
			get {
				return Catalog.GetString ("Search for images...");
			}
		}

		public string LocalizedUseImage {
			get {
				return Catalog.GetString ("Use image");
			}
		}

		public string LocalizedConfirm {
			get {
				return Catalog.GetString ("Confirm");
			}
		}

		public string LocalizedCancel {
			get {
				return Catalog.GetString ("Cancel");
			}
		}
	}
}
