/*
 * Supplies localized texts and layout sizes for the "FeedListFirst" HTML screen. Its texts cover
 * starting a chat, seeing likes and viewing favorites, with Next, Skip and Okay labels. Dismissal
 * is forwarded to a native binding. Sizes come from the shorter screen side less a fixed 30px
 * margin.
 */
using System;
using System.Text;
using System.Linq;

using Core;
using Core.Model;
using Core.Html;

namespace Core.Screens
{
	public class FeedListFirstHtmlProvider : SimpleHtmlProvider<FeedListFirstHtmlProvider.INativeBinding>
	{
		/// <summary>
		/// Public preference names for other code; nothing in this class reads or writes them.
		/// </summary>
		public const string FeedListFirstPreference = "feedListFirstPreference";

		public const string FeedListFirstShowSidePreference = "feedListFirstShowSidePreference";

		public FeedListFirstHtmlProvider(INativeBinding binding)
			: base("FeedListFirst", null)
		{
			Binding = new PlatformBinding<INativeBinding>(binding);
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		public string ContainerSize
		{
			get
			{
				// Shorter screen side minus 30px on each side: a 320×568 screen gives 320 − 60 =
				// "260px".
				float size = Math.Min(PlatformUtils.ScreenRect.Width, PlatformUtils.ScreenRect.Height) - 2 * 30f;
				return string.Format(AppSupport.EnglishCulture, "{0}px", size);
			}
		}

		public string ContainerOffset
		{
			get
			{
				// Half of the container size: on the same screen, 320 / 2 − 30 = "130px".
				float size = Math.Min(PlatformUtils.ScreenRect.Width, PlatformUtils.ScreenRect.Height) / 2 - 30f;
				return string.Format(AppSupport.EnglishCulture, "{0}px", size);
			}
		}

		public string LocalizedStartChat
		{
			get
			{
				return Vernacular.Catalog.GetString("Start a new chat.", "https://l10n-shots.example/translation/2014_June_V1/FeedListFirstHtmlProvider_53.jpg");
			}
		}

		public string LocalizedNotifications
		{
			get
			{
				return Vernacular.Catalog.GetString("See who liked your messages.", "https://l10n-shots.example/translation/2014_June_V1/FeedListFirstHtmlProvider_59.jpg");
			}
		}

		public string LocalizedFavorites
		{
			get
			{
				return Vernacular.Catalog.GetString("View your favorite chats.", "https://l10n-shots.example/translation/2014_June_V1/FeedListFirstHtmlProvider_65.jpg");
			}
		}

		public string LocalizedNext
		{
			get
			{
				return Vernacular.Catalog.GetString("Next", null);
			}
		}

		public string LocalizedSkip
		{
			get
			{
				return Vernacular.Catalog.GetString("Skip", null);
			}
		}

		public string LocalizedOkay
		{
			get
			{
				return Vernacular.Catalog.GetString("Okay", null);
			}
		}

		public override void WillShow()
		{
		}

		public override void WillHide()
		{
		}

		/// <summary>
		/// Dispatches to the native binding's Dismiss; WillShow and WillHide do nothing, so no
		/// screen state is cleared here.
		/// </summary>
		[DdxBridged]
		protected void Dismiss()
		{
			Binding.Dispatch(binding =>
			{
				binding.Dismiss();
			});
		}

		public interface INativeBinding : IContextProvider
		{
			void Dismiss();
		}
	}
}
