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

        [Fact]
        public void CreateCustomPackListsTheCustomStickersEachWithItsIcon()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                global::Core.StickerUtils.AddStickerToLocalPack(global::Core.StickerUtils.ItemKeyCustomStickers, new Gartevia.LDSticker { Id = "custom-sticker", Name = "Custom Sticker" });

                // As the sticker options' Create Custom Pack starts it; each cell's picture goes in its icon.
                var creator = host.Start(typeof(StickerPackContentActivity), new Intent(host.Context, typeof(StickerPackContentActivity))
                    .PutExtra("StickerPackSelectionMode", "CustomPackCreateMode").PutExtra("CreatePackFromTray", "CreatePackFromTray"));
                var grid = creator.FindViewById<Android.Widget.GridView>(Resource.Id.CustomStickerGridView);
                host.RunUntil(() => grid.ChildCount > 0);
                Assert.NotNull(grid.GetChildAt(0).FindViewById<CheckableFrameLayout>(Resource.Id.AddIconContainer).Icon);
            }
        }

        [Fact]
        public void AFriendsProfileShownAgainListsTheirNumberOnceAndNoEmptyOmletId()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                global::Core.Model.Identity pat = null;
                host.Wait(global::Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
                {
                    pat = global::Core.App.ContactProcessor.AddOrUpdateIdentity(storage, commit, global::Core.RawIdentity.Create("profile-pat", global::Core.RawIdentity.IdentityType.Gartevia), "Pat", account: "profile-pat");
                    global::Core.App.ContactProcessor.AddOrUpdateIdentity(storage, commit, global::Core.RawIdentity.Create("+12065550163", global::Core.RawIdentity.IdentityType.PhoneNumber), account: "profile-pat");
                }));
                var profile = host.Start(typeof(UserProfileActivity), new Intent(Intent.ActionView)
                    .SetDataAndType(Android.Net.Uri.Parse("content://zaldaria.osm/identities/" + pat.Id), "vnd.zaldaria/identity").SetClass(host.Context, typeof(UserProfileActivity)));
                host.RunUntil(() => AppHost.Texts(profile.Window.DecorView).Contains("+12065550163"));

                // Shown again (another screen over it, then back): its rows are made anew.
                host.Start(typeof(BlockedContactsActivity)).Finish();
                host.RunUntil(() => host.Top == profile);
                var texts = AppHost.Texts(profile.Window.DecorView);
                Assert.Single(texts, t => t == "+12065550163");
                Assert.DoesNotContain(texts, t => t.StartsWith("Omlet ID"));
            }
        }
    }
}
