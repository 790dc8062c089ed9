/*
 * Each test builds a fresh host, ensures sign-in, seeds whatever state it needs through storage or
 * helpers, and starts a screen. It waits with RunUntil until the screen's views are loaded and no
 * dialog shows, then drives it with runner input lines such as tap, type, enter, menu and open.
 * Checks look at views, fragments or stored rows. Two tests show a screen again by starting
 * another activity over it, finishing that one, and waiting until the first is back on top. The
 * address-book test sets an environment variable for its file and clears it in finally.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using App.Droid;
using Core.AppModel;
using Gartevia;
using Xunit;

namespace Tests.App
{
    // The sidebar's Badges and the profile's Omlet ID row, tapped as a user taps them through the
    // runner's input, an add-me link opened, the sticker picker and the custom pack creator, the
    // address book's friends searched, a friend's ID typed in the new chat's member field.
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
                // The tap below finds Badges by its text, so the sidebar must be laid out first.
                host.RunUntil(() => home.FindViewById(Resource.Id.sidebar_badges_layout) != null);

                host.Input("tap Badges");
                // A fragment counts as shown only when its view has a parent; a BadgesFragment
                // that is added but has no attached view does not satisfy the wait.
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
                // Top is the activity currently in front; this row opens a separate activity
                // rather than a dialog.
                host.RunUntil(() => host.Top is AddOmletIdActivity);
            }
        }

        [Fact]
        public void AnAddMeLinkOnAnySubdomainOfTheFriendLinkHostOpensTheAddFriendPrompt()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                // The prompt finishes at once when no service knows the link's account.
                PromptAddFriendActivity prompt = null;
                // ?? keeps the first PromptAddFriendActivity seen raising a request, so later
                // requests from other senders cannot overwrite it.
                Action<HostRequest> requested = r => prompt = prompt ?? r.Sender as PromptAddFriendActivity;
                // Requested is a static event, so the handler is removed again right after the
                // input and does not outlive this test.
                AndroidHost.Requested += requested;

                host.Input("open https://www.friendlink.example/addMe?t=token&a=someone");

                AndroidHost.Requested -= requested;
                // Either outcome is accepted: the prompt may still be in front, or it may already
                // have closed by the time Input returns and was only caught by the handler.
                Assert.True(host.Top is PromptAddFriendActivity || prompt != null);
            }
        }

        // An add-me link the service refuses: the error shows, and its screen closes once it is
        // dismissed.
        [Fact]
        public void AnAddMeLinkTheServiceRefusesShowsTheErrorAndCloses()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                host.Input("open omlet://addMe?t=token&a=someone");

                // Both conditions must hold together: the launch screen is in front and it is
                // showing the error dialog.
                host.RunUntil(() => host.Top is OmletLaunchActivity && host.DialogShowing);
                host.Input("tap OK");
                // Tapping OK dismisses the dialog; the test passes once the launch screen is no
                // longer in front.
                host.RunUntil(() => !(host.Top is OmletLaunchActivity));
            }
        }

        // The say-hi list shown after sign-up: friends ticked keep their rows and their checkboxes.
        [Fact]
        public void FriendsTickedInTheSayHiListKeepTheirRowsWithTheirCheckboxes()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                foreach (var name in new[] { "Hana Hi", "Ivo Hi" })
                {
                    // Spaces become hyphens for the account name, e.g. "Hana Hi" is stored under
                    // the account "Hana-Hi" with the display name "Hana Hi".
                    var friend = SignedIn.StoreFriend(host, name.Replace(' ', '-'), name);
                    host.Wait(global::Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
                    {
                        // The say-hi list is built from these friends, so each is marked as having
                        // the app and as being in the address book, then written back with
                        // UpdateObject inside the same action.
                        friend.HasAppDate = global::Core.JavaMilliTime.Now;
                        friend.InAddressBook = true;
                        storage.UpdateObject(friend);
                    }));
                }
                var screen = host.Start(typeof(SayHiActivity));
                // Waiting for the second friend's name shows that the list has loaded before any
                // tap.
                host.RunUntil(() => AppHost.Texts(screen.Window.DecorView).Contains("Ivo Hi"));

                host.Input("tap Hana Hi");
                host.Input("tap Ivo Hi");
                var list = screen.FindViewById<Android.Widget.ListView>(Resource.Id.sayhi_contacts);
                // Only the row views that currently exist are checked; a row without a checkbox
                // gives null, and the count below skips it.
                var ticked = Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i).FindViewById<Android.Widget.CheckBox>(Resource.Id.checkbox));
                Assert.Equal(2, ticked.Count(c => c != null && c.Checked));
            }
        }

        [Fact]
        public void TwoStickersTickedInTheCustomPackCreatorMakeAPackOfThem()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                // Two custom stickers, stored as a made one is (the sticker maker's drawing can't be done here).
                foreach (var id in new[] { "5743", "5744" })
                    global::Core.StickerUtils.AddStickerToLocalPack(global::Core.StickerUtils.ItemKeyCustomStickers,
                        new LDSticker { Id = id, Name = "Custom Sticker", ThumbnailBlobLinkString = "hosted://stickers#" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(id)) });
                // The intent's extras start the screen in create mode from the tray, as a user
                // reaching the custom pack creator would.
                var creator = host.Start(typeof(StickerPackContentActivity), new Intent(host.Context, typeof(StickerPackContentActivity))
                    .PutExtra(StickerPackContentActivity.CurrentSelectionMode, StickerPackContentActivity.CreateMode).PutExtra("CreatePackFromTray", "CreatePackFromTray"));

                var grid = creator.FindViewById<Android.Widget.GridView>(Resource.Id.CustomStickerGridView);
                // The dialog the screen shows first, a wait, is over before the grid takes taps.
                host.RunUntil(() => Enumerable.Range(0, grid.ChildCount).Count(i => grid.GetChildAt(i).Visibility == Android.Views.ViewStates.Visible) >= 2
                    && !host.DialogShowing);
                // Each tap line names the grid by its id and a cell position after the colon.
                host.Input("tap CustomStickerGridView:1");
                host.Input("tap CustomStickerGridView:2");
                // The Create menu item asks for the pack's name, which the next lines type and
                // confirm.
                host.Input("menu Create");
                // The name is asked in a dialog whose field is empty.
                host.Input("type \"\" Ticked pair");
                host.Input("tap OK");

                // The screen finishes once the pack is saved, so the stored rows are read only
                // after that.
                host.RunUntil(() => creator.IsFinishing);
                var packs = global::Core.App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Table<global::Core.Model.StickerItem>().ToList());
                // The new pack is picked out by its name under the "n" key of its stored JSON;
                // Single also fails if two packs got that name.
                var pack = packs.Single(p => p.Json.Contains("\"n\":\"Ticked pair\""));
                // Both ticked stickers are named "Custom Sticker", so the pack's JSON holds that
                // name pair exactly twice when both made it in.
                Assert.Equal(2, Regex.Matches(pack.Json, "\"n\":\"Custom Sticker\"").Count);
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
                // One custom sticker, with no thumbnail link, is enough to give the grid a cell.
                global::Core.StickerUtils.AddStickerToLocalPack(global::Core.StickerUtils.ItemKeyCustomStickers, new Gartevia.LDSticker { Id = "custom-sticker", Name = "Custom Sticker" });

                // As the sticker options' Create Custom Pack starts it; each cell's picture goes in its icon.
                var creator = host.Start(typeof(StickerPackContentActivity), new Intent(host.Context, typeof(StickerPackContentActivity))
                    .PutExtra("StickerPackSelectionMode", "CustomPackCreateMode").PutExtra("CreatePackFromTray", "CreatePackFromTray"));
                var grid = creator.FindViewById<Android.Widget.GridView>(Resource.Id.CustomStickerGridView);
                // The cells are made after the screen starts, so this waits for the first one.
                host.RunUntil(() => grid.ChildCount > 0);
                // The cell's picture is expected in the Icon of its CheckableFrameLayout; a null
                // there means the cell was built without it.
                Assert.NotNull(grid.GetChildAt(0).FindViewById<CheckableFrameLayout>(Resource.Id.AddIconContainer).Icon);
            }
        }

        [Fact]
        public void AddressBookFriendsShowsNoMatchesFoundOnlyWhenTheSearchMatchesNobody()
        {
            // The address book is a temporary file holding one name and email line, and
            // APP_CONTACTS points the host at it.
            var book = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(book, "Gil Book,gil.book@example.com\n");
            Environment.SetEnvironmentVariable("APP_CONTACTS", book);
            try
            {
                using (var host = new AppHost())
                {
                    SignedIn.Ensure(host);
                    // The import runs on a thread-pool task, and Wait blocks until the contacts
                    // are in storage, before the screen starts.
                    host.Wait(System.Threading.Tasks.Task.Run(() => global::Core.ContactManager.Instance.ImportContacts(true)));
                    var invite = host.Start(typeof(AddressBookInviteActivity));
                    // The wait the screen shows while it loads is over before its search takes text.
                    host.RunUntil(() => AppHost.Texts(invite.Window.DecorView).Contains("Gil Book") && !host.DialogShowing);
                    // The empty-result text must be absent before searching, so its appearance
                    // below can only come from the search.
                    Assert.DoesNotContain("No matches found.", AppHost.Texts(invite.Window.DecorView));

                    // "zzz" matches neither the name nor the email of the one contact.
                    host.Input("type addressbook_search zzz");
                    host.RunUntil(() => AppHost.Texts(invite.Window.DecorView).Contains("No matches found."));
                }
            }
            finally
            {
                // Clearing the variable in finally keeps later tests in this process from
                // importing this file, even when an assertion above fails.
                Environment.SetEnvironmentVariable("APP_CONTACTS", null);
            }
        }

        [Fact]
        public void AFriendsProfileShownAgainListsTheirNumberOnceAndNoEmptyOmletId()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var pat = SignedIn.StoreFriend(host, "profile-pat", "Pat", global::Core.RawIdentity.Create("+12065550163", global::Core.RawIdentity.IdentityType.PhoneNumber));
                // ActionView with the identity URI and its MIME type is what the profile reads;
                // SetClass makes the host start that activity directly.
                var profile = host.Start(typeof(UserProfileActivity), new Intent(Intent.ActionView)
                    .SetDataAndType(Android.Net.Uri.Parse("content://zaldaria.osm/identities/" + pat.Id), "vnd.zaldaria/identity").SetClass(host.Context, typeof(UserProfileActivity)));
                host.RunUntil(() => AppHost.Texts(profile.Window.DecorView).Contains("+12065550163"));

                // Shown again (another screen over it, then back): its rows are made anew.
                host.Start(typeof(BlockedContactsActivity)).Finish();
                host.RunUntil(() => host.Top == profile);
                var texts = AppHost.Texts(profile.Window.DecorView);
                // Assert.Single fails if the rebuilt rows add the number a second time.
                Assert.Single(texts, t => t == "+12065550163");
                // The friend has only an account and a phone identity, so no ID row should show,
                // not even an empty one.
                Assert.DoesNotContain(texts, t => t.StartsWith("Omlet ID"));
            }
        }

        [Fact]
        public void AFriendsIdTypedInTheNewChatsMemberFieldIsChosenByTheDoneKey()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                SignedIn.StoreFriend(host, "member-mel", "Mel", global::Core.RawIdentity.Create("mel_member", global::Core.RawIdentity.IdentityType.OmletId));
                // No one-time tip over the field.
                TutorialDialog.SetAllOneTimeDialogShowedPreferences();
                var screen = host.Start(typeof(AddFeedMemberActivity));
                // The field shows once the contacts are loaded.
                host.RunUntil(() => AppHost.Texts(screen.Window.DecorView).Contains("Search...") && !host.DialogShowing);

                // The friend's ID is typed whole into the search field, and the enter line below
                // sends the done key.
                host.Input("type search_box mel_member");
                host.Input("enter search_box");

                // The ID's identity is chosen: a chip, and its row ticked.
                var mel = global::Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<global::Core.Model.Identity>("omlet:mel_member"));
                // One chip in the container means exactly one identity was chosen by the done key.
                Assert.Equal(1, screen.FindViewById<Android.Views.ViewGroup>(Resource.Id.add_feed_members_container).ChildCount);
                // The adapter is reached through the contacts fragment, found by its tag
                // "contacts", and must report the typed ID's identity as selected.
                Assert.True(((ContactsViewPagerFragment)screen.FragmentManager.FindFragmentByTag("contacts")).ContactsFragment.ContactsAdapter.IsIdSelected(mel.Id));
            }
        }

        // A chat's "new chat with its members": the members come chosen, and stay so when the
        // screen is shown again (another screen over it, then back).
        [Fact]
        public void ANewChatsMembersGivenByItsCallerStayChosenWhenItsScreenIsShownAgain()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var nia = SignedIn.StoreFriend(host, "member-nia", "Nia");
                TutorialDialog.SetAllOneTimeDialogShowedPreferences();
                // ExtraDefaultIdentityIds carries the ids of the members to choose in advance,
                // here only the one friend.
                var screen = host.Start(typeof(AddFeedMemberActivity), new Intent(host.Context, typeof(AddFeedMemberActivity))
                    .PutExtra(AddFeedMemberActivity.ExtraDefaultIdentityIds, new long[] { nia.Id }));
                var chips = screen.FindViewById<Android.Views.ViewGroup>(Resource.Id.add_feed_members_container);
                // ContactsFragment and its adapter may not exist yet while the screen loads, so
                // the null checks plus == true turn a missing one into false instead of throwing.
                Func<bool> chosen = () => ((ContactsViewPagerFragment)screen.FragmentManager.FindFragmentByTag("contacts")).ContactsFragment?.ContactsAdapter?.IsIdSelected(nia.Id) == true;
                host.RunUntil(() => chips.ChildCount == 1 && chosen());

                // Showing another screen over this one and finishing it brings this screen back,
                // as a user returning to it would.
                host.Start(typeof(BlockedContactsActivity)).Finish();
                host.RunUntil(() => host.Top == screen);

                // After the screen is shown again there must still be one chip, not a second one
                // added when it came back.
                Assert.Equal(1, chips.ChildCount);
                Assert.True(chosen());
            }
        }
    }
}
