/*
 * Backs an HTML image-search screen. The page calls the bridged Search, CheckURLValidity and
 * PostImage methods, and the provider answers through ToUi.Invoke and native dialogs on Binding.
 * Search picks a backend from the stored ImageClientVersion preference: 0 scrapes the Google image
 * results page, and any other value posts to the _BingSearchApi endpoint. The cloud path rewrites
 * that preference from each response, so one cloud call can switch later searches. Both paths turn
 * hits into PreparedImage records and return null rather than an empty list. PostImage downloads a
 * chosen image to a temp file and hands its file URI to the native ChooseImage.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Core.Html;
using System.Collections.Generic;
using System.Net.Http;
using HtmlAgilityPack;
using System.Threading;
using Vernacular;
using System.Runtime.Serialization;
using System.Web;
using Core.Protocol;
using Core.Messaging;
using System.Linq;

namespace Core.Screens
{
	public class ImageWebSearchHtmlProvider : SimpleHtmlProvider<ImageWebSearchHtmlProvider.INativeBinding>
	{
		public interface INativeBinding : IContextProvider
		{
			void ChooseImage(Uri uri);
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		private readonly long _FeedId;

		private string _BingSearchApi = "/a/api/0/imagesearch";


		/// <summary>
		/// {0} receives the query, which is already URL-encoded; the remaining parameters are
		/// fixed.
		/// </summary>
		private string _GoogleQueryURL = "https://www.google.com/search?q={0}&es_sm=119&source=lnms&tbm=isch&sa=X&ei=MjC_U-2SCM--oQTQ4YBg&ved=0CAgQ_AUoAQ";
		/// <summary>
		/// The plain query with tbs=ic:trans appended, used when SearchArgs.Transparent is set.
		/// </summary>
		private string _GoogleTransparentQueryURL = "https://www.google.com/search?q={0}&es_sm=119&source=lnms&tbm=isch&sa=X&ei=MjC_U-2SCM--oQTQ4YBg&ved=0CAgQ_AUoAQ&tbm=isch&tbs=ic:trans";

		/// <summary>
		/// Set only by the constructor. It drives the TransparentSearchAvailable and
		/// TransparentCheckBox template values, not the search itself, which reads
		/// SearchArgs.Transparent.
		/// </summary>
		public bool _isEnableTransparentSearch;
		public ImageWebSearchHtmlProvider(INativeBinding binding, bool transparent) : base("ImageWebSearch", null)
		{
			_isEnableTransparentSearch = transparent;
			Binding = new PlatformBinding<INativeBinding>(binding);
			
		}

		public string ContactPrincipal { get; private set; }


		public override void WillShow()
		{
		}

		public override void WillHide()
		{
		}

		/// <summary>
		/// Runs the search as a task and reports only through its continuation; nothing is returned
		/// to the page, and exceptions thrown in the continuation are dropped by IgnoreExceptions.
		/// </summary>
		[DdxBridged]
		public void Search(SearchArgs args)
		{
		
			var searchTerm = args.Query;
			var transparent = args.Transparent;
		
			Binding.HideKeyboard();
			// Encoded once here. The Google path formats it into the URL, and the cloud path sends
			// it unchanged as the request Query, so that backend also receives the encoded form.
			var encodedSearch = HttpUtility.UrlEncode(searchTerm);

			// The default 0 selects Google. CloudImageSearch stores the server's
			// ClientSearchVersion under this key, so a nonzero value returned once keeps later
			// searches on the cloud path.
			var versionV1 = AppPreferences.Load().Get("ImageClientVersion", 0L);
			Task<List<PreparedImage>> getSearchResults;

			if (versionV1 == 0)
			{	
				Console.WriteLine("Version 0: Google Image Search");
				getSearchResults = GoogleImageSearch(encodedSearch, transparent);
			}
			else
			{
				Console.WriteLine("Cloud Image Search");
				getSearchResults = CloudImageSearch(encodedSearch);
			}

			getSearchResults.ContinueWith(t =>
			                              {
				// A faulted task shows the network alert; a null result means the chosen search
				// produced no images.
				if (t.Exception != null)
				{
					Console.WriteLine("Image search fail: {0}", t.Exception);
					Binding.AlertDialog(Catalog.GetString("Network Unavailable"), Catalog.GetString("Please check your internet connection and try again."));
				}
				else if (t.Result == null)
				{
					Binding.AlertDialog(Catalog.GetString("No Images"), Catalog.GetString("Please try a different search."));
				}
				else
				{
					Binding.Dispatch(binding => ToUi.Invoke(this, "ApplyResults", t.Result));
				}

				// The hint follows every search, whatever its outcome. It appears as a dialog
				// until that dialog's task first completes, and as a toast after that.
				var image_search_prefs = AppPreferences.Load("image_search_prefs");
				var firstTimeUse = image_search_prefs.Get("isComfirmDialog", true);
				if (firstTimeUse)
				{
					Binding.AlertDialog(Tips, LocalizedTapToSelect).ContinueWith(okTask => 
					{
						image_search_prefs.Edit().Set<bool>("isComfirmDialog", false).Save();
					}).IgnoreExceptions(true);
				}
				else
				{
					Binding.Toast(LocalizedTapToSelect);
				}
			}).IgnoreExceptions(true);
		}

		/// <summary>
		/// Fetches and scrapes the results page on a pool thread, blocking on the HTTP calls with
		/// .Result inside the task.
		/// </summary>
		private Task<List<PreparedImage>> GoogleImageSearch(string searchTerm, bool transparent)
		{
			var query = string.Empty;
			if(transparent)
			{
				query = string.Format(_GoogleTransparentQueryURL, searchTerm);
			}
			else
			{
				query = string.Format(_GoogleQueryURL, searchTerm);
			}

			var getSearchResults = Task<List<PreparedImage>>.Factory.StartNew(() =>
			   {
				var doc = new HtmlDocument();
				using (var request = new HttpRequestMessage(HttpMethod.Get, query))
				{
					// The scraping below depends on the markup served for this request, which is
					// made with a fixed mobile browser User-Agent.
					request.Headers.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Linux; Android 4.4; BRARIBEX One Build/KRT16S.H5) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/31.0.1650.59 Mobile Safari/537.36");
					using (var request1 = StallableHttp.Client.SendAsync(request).Result)
					{
						request1.ThrowMeaningful();
						doc.Load(request1.Content.ReadAsStreamAsync().Result);
					}
				}

				var node = doc.DocumentNode;
				// Each result is a div with class rg_di. If none match, SelectNodes returns null
				// and the foreach throws inside the try, which sends control to the cloud
				// fallback.
				var imageNodesList = node.SelectNodes("//div[@class='rg_di']");
				var retValues = new List<PreparedImage>();

				try
				{
					foreach (var imageNode in imageNodesList)
					{
						// Entries without a link, an href or an imgurl parameter are skipped
						// rather than treated as a failure.
						var linkNode = imageNode.SelectSingleNode("./a");
						if (linkNode == null)
						{
							continue;
						}
						var linkAttribute = linkNode.Attributes["href"];
						if (linkAttribute == null)
						{
							continue;
						}
						// The href is HTML-decoded so that &amp; separators become &. The
						// full-size URL is the imgurl parameter, matched with or without a leading
						// '?' because a first key such as in ?imgurl=a.jpg&w=1 may keep it.
						var link = new Uri(System.Web.HttpUtility.HtmlDecode(linkAttribute.Value));
						var params_ = CommonUtils.ParseQueryString(link.Query);
						var imageUrl = params_.Where(x => x.Key == "?imgurl" || x.Key == "imgurl")
							.Select(x => x.Value).FirstOrDefault();
						if (imageUrl == null)
						{
							continue;
						}



						// Thumbnail URL and size come from the JSON text of the sibling rg_meta
						// div, mapped by ImageSearchResult; its ou value is then overwritten with
						// the imgurl value.
						var imageMetaNode = imageNode.SelectSingleNode("./div[@class='rg_meta']");
						var image = JsonUtils.DeserializeObject<ImageSearchResult>(imageMetaNode.InnerHtml);
						image.FullsizeUrl = imageUrl;
						if (image.FullsizeUrl == null || image.ThumbnailUrl == null)
						{
							// A missing URL throws, discarding every entry collected so far in
							// favour of the cloud results.
							throw new Exception("No images urls - Probably Google changed the html ");
						}
						retValues.Add(new PreparedImage(image.ThumbnailWidth, image.ThumbnailHeight, image.ThumbnailUrl, image.FullsizeUrl));
					}
				}
				catch (Exception ex)
				{
					Logger.WriteLine("Error: HTML from Google Image Search result has changed ");

					Logger.WriteLine("Fetching Bing now: FIX ME! ");
					// Any failure while parsing replaces the whole list with the cloud results,
					// blocking on that task; if that task faults, this task faults too.
					retValues = CloudImageSearch(searchTerm).Result;
				}


				// An empty list becomes null, so Search shows the No Images alert.
				return retValues.Count > 0 ? retValues : null;
			}, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);

			return getSearchResults;
		}


		/// <summary>
		/// Posts the query through the shared messaging pipeline to the relative _BingSearchApi
		/// path and maps each hit, reusing the hit's own size as the thumbnail size.
		/// </summary>
		private async Task<List<PreparedImage>> CloudImageSearch(string searchTerm)
		{
			var req = new YJImageSearchRequest(){Query = searchTerm};

			var resp = await global::Core.Messaging.Pipeline.SharedInstance.Client.PostAsync<YJImageSearchResponse>(_BingSearchApi, req);

			var retValues = new List<PreparedImage>();

			foreach (var image in resp.Hits)
			{
				retValues.Add(new PreparedImage(image.Width, image.Height, image.ThumbnailUrl, image.FullsizeUrl));
			}

			// Stores the server-reported ClientSearchVersion when it differs, which is how
			// Search's backend choice changes; a response reporting 0 switches later searches back
			// to Google.
			var currentVersion = AppPreferences.Load().Get("ImageClientVersion", 0L);
			if (currentVersion != resp.ClientSearchVersion)
			{
				AppPreferences.Load().Edit().Set("ImageClientVersion", resp.ClientSearchVersion).Save();
			}

			return retValues.Count == 0 ? null : retValues;
		}

		/// <summary>
		/// Maps the short JSON keys of a result's rg_meta block; only these four keys are read.
		/// </summary>
		[DataContract]
		public class ImageSearchResult
		{

			[DataMember(Name = "ou")]
			public string FullsizeUrl;

			[DataMember(Name = "tu")]
			public string ThumbnailUrl;

			[DataMember(Name = "tw")]
			public int ThumbnailWidth;

			[DataMember(Name = "th")]
			public int ThumbnailHeight;
		}

		/// <summary>
		/// Payload handed to the page's ApplyResults: StaticURL holds the thumbnail and URL the
		/// full-size image.
		/// </summary>
		[DataContract]
		class PreparedImage
		{
			public PreparedImage(int width, int height, string staticURL, string url)
			{
				ThumbWidth = width;
				ThumbHeight = height;
				StaticURL = staticURL;
				URL = url;
			}

			[DataMember]
			public int ThumbWidth;

			[DataMember]
			public int ThumbHeight;

			[DataMember]
			public string StaticURL;

			[DataMember]
			public string URL;
		}

		/// <summary>
		/// Sent by the page to CheckURLValidity: Src is the full-size URL, StaticUrl its thumbnail
		/// fallback, and ImgId is echoed back through InsertImage.
		/// </summary>
		[DataContract]
		public class URLValidArgs
		{
			[DataMember]
			public string Src;

			[DataMember]
			public string ImgId;

			[DataMember]
			public string StaticUrl;
		}

		[DataContract]
		public class SearchArgs
		{
			[DataMember]
			public string Query;

			[DataMember]
			public bool Transparent;
		}

		[DataContract]
		public class ImageList
		{
			[DataMember(Name = "data")]
			public List<ImageEntry> Data;
		}

		[DataContract]
		public class ImageEntry
		{
			[DataMember(Name = "images")]
			public Images Images;
		}

		[DataContract]
		public class Images
		{
			[DataMember(Name = "fixed_height")]
			public ImageData Fullsize;

			[DataMember(Name = "fixed_height_still")]
			public ImageData Thumb;
		}

		[DataContract]
		public class ImageData
		{
			[DataMember(Name = "url")]
			public string Url;

			[DataMember(Name = "width")]
			public int Width;

			[DataMember(Name = "height")]
			public int Height;
		}

		/// <summary>
		/// Probes Src with a HEAD request limited to 15 seconds, then tells the page which URL to
		/// insert. A timeout or network error throws out of the method, so InsertImage is not
		/// called.
		/// </summary>
		[DdxBridged]
		public async Task CheckURLValidity(URLValidArgs args)
		{
			var src = args.Src;
			var imageElemId = args.ImgId;
			var thumbUrl = args.StaticUrl;
			// Packs the element id and thumbnail into one "ImgId=...,StaticUrl=..." string for the
			// page.
			var imgElemPairs = string.Format(@"ImgId={0},StaticUrl={1}", imageElemId, thumbUrl);
			var error = string.Empty;
			var cType = string.Empty;

			using (var request = new HttpRequestMessage(HttpMethod.Head, src))
			{
				using (var cts = new CancellationTokenSource(15 * 1000))
				{
					using (var response = await StallableHttp.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
					{
						// An Error header, if present, is logged below and also forwarded to the
						// page.
						error = response.Headers.GetValue("Error", string.Empty);
						cType = response.Content.Headers.GetValue("Content-Type", string.Empty);
					}
				}
			}

			if (error.IsNotBlank())
			{
				Logger.Info("ERROR: {0}", error);
			}

			// A missing Content-Type leaves cType empty, which counts as invalid. For example, a
			// text/html answer with StaticUrl set inserts StaticUrl instead of Src.
			if (!isValidImageContentType(cType) && thumbUrl.IsNotBlank())
			{
				src = thumbUrl;
			}

			await ToUi.Invoke(this, "InsertImage", error, imgElemPairs, src, thumbUrl);
		}

		public string LocalizedSorryImageNotExists
		{
			get
			{
				return Catalog.GetString("Sorry, that image no longer exists.");
			}
		}

		public string LocalizedImageWebSearch
		{
			get
			{
				return "Image Search";
			}
		}

		public string LocalizedSearchImages
		{
			get
			{
				return Catalog.GetString("Search for images.....");
			}
		}

		public string LocalizedSearchTransparent
		{
			get
			{
				return Catalog.GetString("Search transparent images. Better for Stickers!");
			}
		}


		public string LocalizedTapToSelect
		{
			get
			{
				return Catalog.GetString("Tap to select after searching");
			}
		}

		public string LocalizedSend
		{
			get
			{
				return Catalog.GetString("Send");
			}
		}

		public string LocalizedNoResults
		{
			get
			{
				return Catalog.GetString("No Results :(");
			}
		}

		public string Tips
		{
			get
			{
				return Catalog.GetString("Tips");
			}
		}

		public string TransparentSearch
		{
			get
			{
				return Catalog.GetString("Transparent Images");
			}
		}

		/// <summary>
		/// CSS display value for the transparent-search option: inline-block when enabled, none
		/// otherwise.
		/// </summary>
		public string TransparentSearchAvailable
		{
			get
			{
				if (_isEnableTransparentSearch)
				{
					return "inline-block;";
				}

				else
				{
					return "none;";
				}		
			}
		}

		public bool isEnableTransparentSearch
		{
			get
			{
				return _isEnableTransparentSearch;
			}
		}

		/// <summary>
		/// Attribute text that pre-checks the transparent option in the template when enabled;
		/// empty otherwise.
		/// </summary>
		public string TransparentCheckBox
		{
			get
			{
				if (_isEnableTransparentSearch)
				{
					return "checked";
				}
				else 
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Exact, case-sensitive comparison against three types; any extra text in the value fails
		/// the match.
		/// </summary>
		public static bool isValidImageContentType(string cType)
		{
			return (cType == "image/jpeg" || cType == "image/png" || cType == "image/gif");
		}

		/// <summary>
		/// Asks the user to confirm, copies the whole image into a new temp file, then dispatches
		/// its file URI to the native ChooseImage. It returns silently if the native binding is
		/// gone, the user declines or the download is cancelled; a malformed url or any other error
		/// propagates.
		/// </summary>
		[DdxBridged]
		public async Task PostImage(string url)
		{
			
			var binding = Binding.NativeBinding;
			if(binding == null) {
				return;
			}
			try{
				var uri = new Uri(url);

				var okTask = await Binding.ConfirmationDialog(Catalog.GetString("Use image"), Catalog.GetString("Use this image?"));
				if (!okTask)
				{
					return;
				} 
				// GetTempFileName creates an empty file, which FileMode.Create then truncates and
				// overwrites.
				var path = Path.GetTempFileName();
				using(var stream = await StallableHttp.Client.GetStreamAsync (uri.ToString ()))
				{
					using(var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
					{
						stream.CopyTo (fileStream);
					}
				}
				var filePath = new Uri(string.Format("file://{0}", path));
				Binding.Dispatch(x => x.ChooseImage(filePath));
			}catch(OperationCanceledException oce) {
				return;
			}
		}
	}
}
