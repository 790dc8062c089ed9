/*
 * HTML screen for a single badge. The page named BadgeDetails reads the badge's title,
 * description, image address and sizing strings from this provider, and the page's Dismiss call is
 * forwarded to the native side. Showing and hiding need no extra work.
 */
using Core.Html;

namespace Core.Screens
{
    public class BadgeDetailsHtmlProvider : SimpleHtmlProvider<BadgeDetailsHtmlProvider.INativeBinding>
    {
        public interface INativeBinding : IContextProvider
        {
            void Dismiss();
        }

        /// <summary>
        /// Set once in the constructor and read directly by the badge getters, so a null badge
        /// makes them throw.
        /// </summary>
        private Badge _Badge;

        public BadgeDetailsHtmlProvider(INativeBinding binding, Badge badge) : base("BadgeDetails")
        {
            // Wraps the native binding so native calls go through PlatformBinding.Dispatch.
            Binding = new PlatformBinding<INativeBinding>(binding);
            _Badge = badge;
        }

        #region SimpleHtmlProvider
        public override PlatformBinding<INativeBinding> Binding { get; set; }
        #endregion

        #region DDX and Localization

        public string LocalizedCongratulations
        {
            get
            {
                // The second argument is a note for translators, not displayed text.
                return Vernacular.Catalog.GetString("Congratulations!!", "https://assets.example/translation/2014_June_V1/BadgeDetailsHtmlProvider_38.jpg");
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
                // Uses the shorter screen side, formatted with the English culture so any fraction
                // uses a dot. For example, a 1920×1080 screen gives "1080px".
                float size;
                if( PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height) {
                    size = PlatformUtils.ScreenRect.Height;
                } else {
                    size = PlatformUtils.ScreenRect.Width;
                }

                return string.Format(AppSupport.EnglishCulture, "{0}px", size);
            }
        }

        public string ContainerOffset
        {
            get 
            {
                float size;
                if( PlatformUtils.ScreenRect.Width > PlatformUtils.ScreenRect.Height) {
                    size = PlatformUtils.ScreenRect.Height;
                } else {
                    size = PlatformUtils.ScreenRect.Width;
                }
                // Half of the shorter side, so a 1920×1080 screen gives "540px".
                size /= 2f;

                return string.Format(AppSupport.EnglishCulture, "{0}px", size);
            }
        }

        public override void WillShow()
        {
        }

        public override void WillHide()
        {
        }

        #region DDX
        #pragma warning disable 169
        /// <summary>
        /// The page calls this, and the dismissal itself runs through the binding's Dispatch.
        /// </summary>
        [DdxBridged]
        protected void Dismiss()
        {
            Binding.Dispatch(binding => {
                binding.Dismiss();
            });
        }
        #endregion 
        #endregion
    }
}
