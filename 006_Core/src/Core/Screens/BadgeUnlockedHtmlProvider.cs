/*
 * Supplies the strings and sizes for the "BadgeUnlocked" HTML screen showing one earned badge, and
 * forwards its dismiss action to a native binding. Title, description and image URL come straight
 * from the Badge passed in. The container is sized from the shorter screen side.
 */
using System;
using System.Text;
using System.Linq;

using Core;
using Core.Model;
using Core.Html;

namespace Core.Screens
{
	public class BadgeUnlockedHtmlProvider : SimpleHtmlProvider<BadgeUnlockedHtmlProvider.INativeBinding>
	{
		private Badge _Badge;

		public BadgeUnlockedHtmlProvider(INativeBinding binding, Badge badge)
			: base("BadgeUnlocked", null)
		{
			Binding = new PlatformBinding<INativeBinding>(binding);
			_Badge = badge;
		}

		public override PlatformBinding<INativeBinding> Binding { get; set; }

		public string LocalizedCongratulations
		{
			get
			{
				return Vernacular.Catalog.GetString("Congratulations!!", null);
			}
		}

		public string LocalizedOkay
		{
			get
			{
				return Vernacular.Catalog.GetString("OK", "https://l10n-shots.example/translation/2014_June_V1/BadgeUnlockedHtmlProvider_43.jpg");
			}
		}

		public string BadgeTitle
		{
			get
			{
				return _Badge.Title;
			}
		}

		public string BadgeDescription
		{
			get
			{
				return _Badge.Description;
			}
		}

		public string BadgeUrl
		{
			get
			{
				return _Badge.Url;
			}
		}

		public string ContainerSize
		{
			get
			{
				// Uses the shorter screen side and formats with AppSupport.EnglishCulture instead
				// of the current culture. A 320×568 screen gives "320px" here and "160px" for the
				// offset.
				float size = Math.Min(PlatformUtils.ScreenRect.Width, PlatformUtils.ScreenRect.Height);
				return string.Format(AppSupport.EnglishCulture, "{0}px", size);
			}
		}

		public string ContainerOffset
		{
			get
			{
				float size = Math.Min(PlatformUtils.ScreenRect.Width, PlatformUtils.ScreenRect.Height) / 2;
				return string.Format(AppSupport.EnglishCulture, "{0}px", size);
			}
		}

		public override void WillShow()
		{
		}

		public override void WillHide()
		{
		}

		/// <summary>
		/// Marked DdxBridged; hands the dismissal to the native binding's Dismiss through
		/// Binding.Dispatch.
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
