/*
 * HTML screen that lists badges. When shown, it builds HTML fragments for each badge type on a
 * background task, waits for page layout, and passes the markup to the page's Replace function.
 * Selections from the page come back through the DDX-bridged methods, and MyBadgeSelected is
 * forwarded to the native binding.
 */
using System;
using Core.Html;
using System.Runtime.Serialization;
using System.Text;

namespace Core.Screens 
{
    public class BadgesHtmlProvider : SimpleHtmlProvider<BadgesHtmlProvider.INativeBinding>
    {
        public interface INativeBinding : IContextProvider
        {
            void MyBadgeSelected(BadgeManager.BadgeType badgeType);
        }

        public BadgesHtmlProvider(INativeBinding binding) : base("Badges")
        {
            Binding = new PlatformBinding<INativeBinding>(binding);
        }

        #region SimpleHtmlProvider
        public override PlatformBinding<INativeBinding> Binding { get; set; }


        public override void WillShow()
        {
            // Load runs on a separate task so template work stays off the calling thread, and that
            // task is passed to DieOnException.
            ExceptionSupport.DieOnException (OSMTask.Factory.StartNew(() => Load()));
        }
        public override void WillHide()
        {
        }
        #endregion

        #region DDX
        #pragma warning disable 169
        [DdxBridged]
        protected void Load(int hasApp = 0)
        {
            StringBuilder unlockedBadgesBuilder = new StringBuilder();
            StringBuilder lockedBadgesBuilder = new StringBuilder();
            StringBuilder myBadgesBuilder = new StringBuilder();

            Badges badges = new Badges();
            // Types 0 to 15 are cast directly from the loop index, so this count must match the
            // badge types BadgeManager can return.
            for (int i = 0; i < 16; i++)
            {
                Badge badge = BadgeManager.BadgeForType((BadgeManager.BadgeType)i);
                // Badge type 11 is skipped whenever IsChina is true.
                if (PlatformUtils.IsChina && badge.Type == 11)
                {
                    continue;
                }

                // Acquired badges go into the my-badges markup and also the second part of the
                // full list. All other badges make up the first part, so in the combined string
                // they come before acquired ones.
                if (badge.Acquired == "acquired")
                {
                    _MyBadgeTemplate.Value.ApplyAndWriteTo(myBadgesBuilder, badge);
                    _BadgeTemplate.Value.ApplyAndWriteTo(lockedBadgesBuilder, badge);
                }
                else
                {
                    _BadgeTemplate.Value.ApplyAndWriteTo (unlockedBadgesBuilder, badge);
                }
            }

            badges.badges = unlockedBadgesBuilder.ToString() + lockedBadgesBuilder.ToString();
            badges.myBadges = myBadgesBuilder.ToString();

            // The markup may be ready before the page is. Continuing from LayoutTask delays the
            // Replace call until layout has finished.
            ExceptionSupport.DieOnException (LayoutTask.ContinueWith((t) => {
                ToUi.Invoke(this, "Replace", badges);
            }));

        }

        public string LocalizedNoBadges
        {
            get
            {
                return Vernacular.Catalog.GetString("You haven't unlocked any yet!",
                                                "You haven't received any accomplishment badages yet.");
            }
        }

        public string LocalizedMyBadges
        {
            get
            {
                return Vernacular.Catalog.GetString("My badges", "https://assets.example/translation/2014_June_V1/BadgesHtmlProvider_99.jpg");
            }
        }

        /// <summary>
        /// Each template loads from resources once, on first use, and all instances share it.
        /// Lazy's default mode runs the factory only once even if threads race.
        /// </summary>
        private static readonly Lazy<TextTemplate> _MyBadgeTemplate = new Lazy<TextTemplate>(() =>
                                                                                                TextTemplate.FromResource(
                "Badges/MyBadge.html", false));

        private static readonly Lazy<TextTemplate> _BadgeTemplate = new Lazy<TextTemplate>(() =>
                                                                                                        TextTemplate.
                                                                                                            FromResource(
                                                                                                                "Badges/Badge.html"
                                                                                                                , false));

        /// <summary>
        /// Payload for Replace, serialised under the field names myBadges and badges.
        /// </summary>
        [DataContract]
        public class Badges
        {
            [DataMember]
            public string myBadges;
            [DataMember]
            public string badges;
        }

        [DdxBridged]
        protected void BadgeSelected (BadgeManager.BadgeType badgeType)
        {

        }

        /// <summary>
        /// The page calls this, and the badge type is passed to the native binding through
        /// Dispatch.
        /// </summary>
        [DdxBridged]
        protected void MyBadgeSelected(BadgeManager.BadgeType badgeType)
        {
            Binding.Dispatch (binding => {
                binding.MyBadgeSelected(badgeType);
            });
        }
        #endregion 
    }
}
