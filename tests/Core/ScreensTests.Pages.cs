/*
 * Builds the badges page from its templates, checks that the localized heading and the instance
 * token are in the base HTML, then sends the page's Load and PostLayout messages and waits up to
 * ten seconds for the Replace command that carries the badge list, which must hold the FirstTime
 * badge's title and description.
 */
using System.Text;
using System.Threading.Tasks;
using Core;
using Core.Html;
using Core.Screens;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// A screen's page, made from the templates shipped in the core's assets.
    /// </summary>
    public partial class ScreensTests
    {
        /// <summary>
        /// A binding that ignores badge selections; the provider needs one to be constructed, and
        /// this test never selects a badge.
        /// </summary>
        class BadgesScreen : BadgesHtmlProvider.INativeBinding
        {
            public void MyBadgeSelected(BadgeManager.BadgeType badgeType) { }
        }

        [Fact]
        public async Task TheBadgesPageIsMadeFromItsTemplatesAndFilledWithTheBadges()
        {
            var screen = new BadgesHtmlProvider(new BadgesScreen());
            var page = new StringBuilder();
            screen.CopyBaseHtmlTo(page);
            Assert.Contains("<h2>" + screen.LocalizedMyBadges + "</h2>", page.ToString());
            Assert.Contains("data-instance=\"" + screen.InstanceToken + "\"", page.ToString());

            // The page asks for its badges and reports its layout; the list comes back in one Replace.
            var replaced = new TaskCompletionSource<BadgesHtmlProvider.Badges>();
            // ToUi is set before any message is sent, so a Replace sent while Load or PostLayout
            // is handled reaches the completion source.
            screen.ToUi = (provider, command, args) => {
                if (command == "Replace")
                    replaced.TrySetResult((BadgesHtmlProvider.Badges)args);
            };
            screen.FromUi(new DdxMessage(screen) { Type = "Load", JsonData = "0" });
            screen.FromUi(new DdxMessage(screen) { Type = "PostLayout" });
            // WhenAny returns whichever task ends first, so a Replace that never comes fails here
            // after ten seconds instead of hanging the test.
            Assert.Same(replaced.Task, await Task.WhenAny(replaced.Task, Task.Delay(10000)));
            var first = BadgeManager.BadgeForType(BadgeManager.BadgeType.FirstTime);
            Assert.Contains("<b>" + first.Title + "</b> " + first.Description, (await replaced.Task).badges);
        }
    }
}
