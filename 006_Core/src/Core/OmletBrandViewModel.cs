/*
 * Builds the brand introduction panels shown on a sign-in screen and downloads their remote images
 * into app-private storage. The constructor fills two lists once: Items returns one when the
 * current region is TW and the other for every other region. The pre-installed flag decides the
 * logo and which panels are included, and the region decides a suffix on remote image URLs.
 * downloaditemsTask runs downloaditems on a background task, which walks Items and asks each Panel
 * to fetch its image. A Panel downloads to a temporary file, moves it into place, and raises
 * OnComplete through a DispatchAdapter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Net;
using System.IO;

namespace Core
{
    

	public class OmletBrandViewModel
    {
		bool _IsBriveria;

		/// <summary>
		/// Panels for regions other than TW, then for TW. The same Panel instances appear in both
		/// lists.
		/// </summary>
		List<Panel> panel_others= new List<Panel>();
		List<Panel> panel_tw = new List<Panel>();

		public OmletBrandViewModel(bool IsBriveriaPreInstalled=false)
        {
			_IsBriveria = IsBriveriaPreInstalled;


			// The region is read once here for URL suffixes, but Items reads it again on every
			// call. A region change after construction therefore switches lists while the URLs
			// keep the old suffix.
			var CurrentLocale = PlatformUtils.CurrentRegion.TwoLetterISORegionName;

			// Suffix for localized remote images. Region CN gives brand_fg_like_cn.jpg, TW gives
			// brand_fg_like_tw.jpg, and any other region gives brand_fg_like.jpg.
			string localizedatexture = string.Empty;
			if (CurrentLocale == "CN") {
				localizedatexture = "_cn";
			} else if (CurrentLocale == "TW") {
				localizedatexture = "_tw";
			}

			string logo_pic = _IsBriveria ? "logo_briveria.png" : "logo_omlet.png";
			var  _panel1 = new Panel{
				Type = Panel.PanelType.Logo,
				Title=Vernacular.Catalog.GetString("Staying in touch and making new friends with Omlet. It is easy, fun, and secure!"),
                IsAsset = true ,
				NeedShadow = false,
				URL = "Shared/Brand/"+logo_pic,
				BG = "Shared/Brand/brand_panel_bg_logo.jpg"

			};
			panel_others.Add (_panel1);
            panel_tw.Add(_panel1);

			var _panel2 = new Panel{
				Type = Panel.PanelType.Gallery,
				Title = Vernacular.Catalog.GetString("BRIVERIA social gallery"),
				Text = Vernacular.Catalog.GetString("Like this photo? Let's give it many \"likes\"!"),
				IsAsset = true ,
				NeedShadow = true,
				URL = "Shared/Brand/brand_fg_gallery.jpg",
				BG = "Shared/Brand/brand_panel_bg_gallery.jpg"
			};

			// The gallery panel is shown only with the pre-installed flag, in both lists.
			if (_IsBriveria)
			{
				panel_others.Add(_panel2);
                panel_tw.Add(_panel2);
			}

			var _panel3 = new Panel{
				Type = Panel.PanelType.Like,
				Title=Vernacular.Catalog.GetString("Share how much you like"),
                IsAsset = false ,
                NeedShadow = true,
				URL = string.Format("http://cdn.example/panel/brand_fg_like{0}.jpg",localizedatexture),
				BG = "Shared/Brand/brand_panel_bg_like.jpg"
			};
			panel_others.Add (_panel3);
            panel_tw.Add(_panel3);

			var  _panel4 = new Panel{
				Type = Panel.PanelType.Sticker,
				Title=Vernacular.Catalog.GetString("Share how you feel"),
                IsAsset = false ,
                NeedShadow = true,
				URL = string.Format("http://cdn.example/panel/brand_fg_sticker{0}.jpg",localizedatexture),
				BG = "Shared/Brand/brand_panel_bg_sticker.jpg"
			};
			panel_others.Add (_panel4);
			// With the flag, TW gets Logo, Gallery, Like, Ptt. Without it, TW gets Logo, Like,
			// Sticker, Gif, Ptt, while other regions get Logo, Like, Sticker, Gif, plus Gallery
			// when flagged.
			if(!_IsBriveria)
				panel_tw.Add(_panel4);

			var _panel5 = new Panel{
				Type = Panel.PanelType.Gif,
				Title=Vernacular.Catalog.GetString("Share an animated feeling"),
                IsAsset = false ,
                NeedShadow = true,
				URL = string.Format("http://cdn.example/panel/brand_fg_gif{0}.jpg",localizedatexture),
				BG = "Shared/Brand/brand_panel_bg_gif.jpg"
			};
			panel_others.Add (_panel5);
			if(!_IsBriveria)
				panel_tw.Add(_panel5);

			var _panel6 = new Panel{
				Type = Panel.PanelType.Ptt,
				Title=Vernacular.Catalog.GetString("Share a PTT hot topic"),
                IsAsset = false ,
                NeedShadow = true,
				URL = "http://cdn.example/panel/brand_fg_ptt.jpg",
				BG = "Shared/Brand/brand_panel_bg_ptt.jpg"
			};
            // The PTT panel is added only to the TW list.
            panel_tw.Add(_panel6);

		}



		public List<Panel> Items
        {
			get{
				var CurrentLocale = PlatformUtils.CurrentRegion.TwoLetterISORegionName;
				if (CurrentLocale == "TW")
					return panel_tw;
				else
					return panel_others;
			}

        }

        public void downloaditemsTask(CancellationToken token)
        {
            // The task is not kept or awaited. Because the token is passed to StartNew, an
            // already-cancelled token stops the work from starting.
            var task = Task.Factory.StartNew(() => this.downloaditems(token), token);
        }

		public void downloaditems(CancellationToken token)
        {
            // Items is evaluated when the download runs, so the region at that moment picks the
            // list. Panels download one after another, with cancellation checked between them.
            foreach (var item in Items)
            {
                if (token.IsCancellationRequested)
                    return;

                item.downloaditem(token);
            }
        }

		public string LocalizedStartOmlet {
			get{
				return Vernacular.Catalog.GetString ("Sign in to Omlet");
			}
		}

		public string LocalizedGalvoRio {
			get {
				return Vernacular.Catalog.GetString ("Login with Galvorio ID");
			}
		}


		public string LocalizedSignUpOtherAccount {
			get {
				return Vernacular.Catalog.GetString ("Sign up with other account");
			}
		}

        public string LocalizedOmletForGalvorio{ get {
                return Vernacular.Catalog.GetString("Omlet for Galvorio");
            }
        }

		public class Panel
		{
			public enum PanelType
			{
				Logo,
				Gallery,
				Like,
				Sticker,
				Gif,
				Ptt
			}
			public PanelType Type;
			public string Title;
			public string Text;
			public bool NeedShadow;
            private int error_count;


			public delegate void DownloadFileCompleted (object sender, EventArgs e);
			public event DownloadFileCompleted OnComplete;

            public bool IsAsset { get; set; }

			public string URL { get; set; }
			public string BG { get; set; }
			public Panel()
			{
                this.error_count = 0;
			}
			private string folder = Path.Combine(PlatformUtils.AppDataDirectoryPrivate, "data");
            /// <summary>
            /// Text after the last '/'. For example, .../brand_fg_gif_tw.jpg gives
            /// brand_fg_gif_tw.jpg. With no '/', LastIndexOf is -1 and the whole URL is returned.
            /// </summary>
            private string filename
            {
                get
                {
                    if (!string.IsNullOrWhiteSpace(URL))
                        return URL.Substring( URL.LastIndexOf("/")+1,URL.Length-URL.LastIndexOf("/")-1 );
                    else
                        return string.Empty;
                }
            }

            /// <summary>
            /// The temporary file lives in the same folder as the final one.
            /// </summary>
            private string TmpLocalPath { get { return folder + "/tmp_" + filename; } }

            public string LocalPath { get { return folder + "/" + filename; } }

            /// <summary>
            /// A panel counts as downloaded as soon as its final file exists; its content is not
            /// checked.
            /// </summary>
            public bool IsDownloaded { get { return File.Exists(LocalPath); } }

            public void downloaditem(CancellationToken token)
            {
                // Asset panels point at bundled files and are never fetched.
                if (IsAsset)
                   return;

                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
                
                if (!string.IsNullOrWhiteSpace(URL) && !IsDownloaded)
                {
                    try
                    {
						if (token.IsCancellationRequested)
                        {
                            // Cancellation and failure both reset the FirstDownlaodPanel
                            // preference to an empty string.
                            AppPreferences.Load().Edit().Set("FirstDownlaodPanel", string.Empty).Save();
                            return;
                        }

						using (WebClient client = new WebClient ())
						{
							client.DownloadFile(new Uri(URL), TmpLocalPath);
						}
						if (token.IsCancellationRequested)
						{
							AppPreferences.Load().Edit().Set("FirstDownlaodPanel", string.Empty).Save();
							return;
						}
						// Moving the file only after a complete download keeps IsDownloaded false
						// until the file is whole.
						File.Move(TmpLocalPath, LocalPath);
                       // Handlers are invoked through a DispatchAdapter rather than directly on
                       // this background thread. With no subscribers, nothing is called.
                       var dispatcher = new DispatchAdapter();
                        dispatcher.Invoke(
                            () => this.OnComplete?.Invoke(this, null)
                        );
                    }
                    catch (Exception ex)
                    {
						Console.WriteLine (ex.Message);
                        // The partial temporary file is removed so the next attempt starts fresh.
                        if (File.Exists(TmpLocalPath))
                            File.Delete(TmpLocalPath);

                        AppPreferences.Load().Edit().Set("FirstDownlaodPanel", string.Empty).Save();

                        if (token.IsCancellationRequested)
                            return;

                        // error_count persists on the Panel. Failures 1 and 2 retry and failure 3
                        // stops, giving three attempts in total. A later downloaditem call on the
                        // same panel still makes one attempt but no longer retries.
                        this.error_count++;
                        if (this.error_count <= 2)
                            this.downloaditem(token);

                    }
                }
            }
		}

    }
}
