using System.Linq;
using Android.Content;
using Android.Support.V7.Widget;
using App.Droid;
using Xunit;

namespace Tests.App
{
    // The sidebar's Badges and the profile's Omlet ID row, tapped as a user taps them through the
    // runner's input, and the sticker picker.
    [Collection("App")]
    public class PeopleTests
    {
        [Fact]
        public void TheSidebarsBadgesShowTheBadgesScreen()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var home = host.Start(typeof(HomeActivityPhone), new Intent(host.Context, typeof(HomeActivityPhone)));
                host.RunUntil(() => home.FindViewById(Resource.Id.sidebar_badges_layout) != null);

                host.Input("tap Badges");
                host.RunUntil(() => home.FragmentManager.Fragments.OfType<BadgesFragment>().Any(f => f.View?.Parent != null));
            }
        }

        [Fact]
        public void TheProfilesOmletIdRowAsksForTheIdToPick()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var profile = host.Start(typeof(PersonalProfileActivity));
                host.RunUntil(() => profile.FindViewById(Resource.Id.PersonalProfile_OmletId_Section) != null);

                host.Input("tap Tap to set your Omlet ID");
                host.RunUntil(() => host.Top is AddOmletIdActivity);
            }
        }

        [Fact]
        public void TheStickerPickerListsItsCategories()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var picker = host.Start(typeof(StickerPickerActivity));

                // The recent and the custom stickers at least, each an icon in the row.
                host.RunUntil(() => (picker.FindViewById(Resource.Id.sticker_categories_scroller) as RecyclerView)?.ChildCount >= 2);
            }
        }
    }
}
