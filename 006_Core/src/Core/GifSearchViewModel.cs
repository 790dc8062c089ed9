/*
 * Drives a GIF search screen. Search URL-encodes the term, runs the GIF search, and passes the
 * results, or an empty list with a localized message, to the native binding. PostGIF sends a
 * picked GIF to the feed given at construction. Each Search cancels the previous cancellation
 * source before creating its own, so a search whose token was cancelled during the await drops its
 * results instead of overwriting newer ones. OnAttach creates a fresh source and OnDetach cancels
 * it, so results still pending at detach are discarded.
 */
using System;
using System.Collections.Generic;
using Core.CoreShared.ImageSearch;
using System.Threading;
using System.Net.Http;
using Xamarin;
using System.Web;
using Core.Model;
using Core.Html;
using Vernacular;

namespace Core
{
	public class GifSearchViewModel : ViewModel
	{
		/// <summary>
		/// Feed that PostGIF sends to, fixed for the life of the view model.
		/// </summary>
		private readonly long _FeedId;
		private CancellationTokenSource _CancellationTokenSearch;

		public interface INativeBinding : IContextProvider
		{
			void UpdateImages (List<PreparedGIF> images, string message);
		}

		public GifSearchViewModel (GifSearchViewModel.INativeBinding binding, long feedId)
		{
			Binding = binding;
			_FeedId = feedId;
		}

		public INativeBinding Binding { get; set; }

		async public void Search (string searchTerm)
		{
			// A whitespace-only term skips the network call and shows the "different term"
			// message. A null term would throw here, before the try block.
			if (searchTerm.Trim ().Length <= 0) {
				Binding.UpdateImages(new List<PreparedGIF>(), 
					Catalog.GetString("No results found.") + "\n" + 
					Catalog.GetString("Try searching for a different term."));
				return;
			}

			// Cancelling the older search makes its pending await return without touching the
			// binding once it resumes.
			if(_CancellationTokenSearch != null && !_CancellationTokenSearch.IsCancellationRequested) {
				_CancellationTokenSearch.Cancel();
			}
			_CancellationTokenSearch = new CancellationTokenSource();
			CancellationToken cancellationToken = _CancellationTokenSearch.Token;

			string searchTermEscaped = HttpUtility.UrlEncode (searchTerm);
			try {
				// SearchGif returns a function, which is then called with the encoded term.
				List<PreparedGIF> images = await ImageSearch.SearchGif()(searchTermEscaped);

				// The token belongs to this call, so it is only cancelled if a newer Search or
				// OnDetach ran while awaiting.
				if(cancellationToken.IsCancellationRequested) {
					return;
				}

				if(images == null || images.Count == 0) {
					Binding.UpdateImages(new List<PreparedGIF>(), 
						Catalog.GetString("No results found.") + "\n" + 
						Catalog.GetString("Try searching for a different term."));
				} else {
					Binding.UpdateImages(images, null);
				}

			} catch (Exception) {
				Binding.UpdateImages(new List<PreparedGIF>(), 
					Catalog.GetString("No results found.") + "\n" + 
					Catalog.GetString("Please check your internet connection and try again."));
				return;
			}
		}

		/// <summary>
		/// Sends the picked GIF to the chat: its bytes as an animated GIF, or, while they have not
		/// arrived yet, its address as text.
		/// </summary>
		public void PostGIF (string url, string referrerUrl, byte[] gif)
		{
			if (gif == null) {
				Sendable.SendTextToFeed (url, _FeedId, Binding).IgnoreExceptions (true);
				return;
			}
			Sendable<IAnimatedGifObj>.CreateAnimatedGif (gif).SendToFeedAsync (_FeedId).IgnoreExceptions (true);
		}

		protected override void OnAttach ()
		{
			base.OnAttach ();
			_CancellationTokenSearch = new CancellationTokenSource ();
		}

		protected override void OnDetach ()
		{
			// The source is not cleared here, so OnDetach relies on OnAttach or a Search having
			// created one.
			if(!_CancellationTokenSearch.IsCancellationRequested) {
				_CancellationTokenSearch.Cancel();
			}
		}
	}
}
