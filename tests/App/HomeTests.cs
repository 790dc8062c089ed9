/*
 * Drives the home screen (HomeActivityPhone) after SignedIn.Ensure. The tests reach it through the
 * launcher activity or start it directly, with stored chats or favourites set up beforehand.
 * Results are checked on the screen's texts and fragments, or on the stored Feed. Where a tap
 * depends on start-up having finished, the tests first wait for Core.MigrationUtils.MigrationTask
 * to complete.
 */
using System.Linq;
using Android.Content;
using App.Droid;
using Core.Model;
using Xunit;

namespace Tests.App
{
    [Collection("App")]
    public class HomeTests
    {
        [Fact]
        public void ASignedInUserReachesTheHomeScreenAndItsChatListShowsAStoredChat()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                SignedIn.StoreChat(host, "Climbing club");

                // The test starts the launcher entry with ActionMain and then expects
                // HomeActivityPhone on top. This shows that a signed-in user is sent on to the
                // home screen, whose list shows the stored chat's name.
                host.Start(typeof(OmletLaunchActivity), new Intent(Intent.ActionMain).SetClass(host.Context, typeof(OmletLaunchActivity)));
                host.RunUntil(() => host.Top is HomeActivityPhone && AppHost.Texts(host.Top.Window.DecorView).Contains("Climbing club"));
            }
        }

        [Fact]
        public void AFavouriteContactIsListedInTheFavouritesPanelAndItsEmptyTextsAreGone()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var fay = SignedIn.StoreFriend(host, "favourite-fay", "Fay");
                // Fay is marked as a favourite before the home screen starts, so the panel loads
                // with the favourite already stored.
                host.Wait(global::Core.ActionUtility.SetFavoriteIdentity(fay, true));

                var home = host.Start(typeof(HomeActivityPhone), new Intent(host.Context, typeof(HomeActivityPhone)));
                host.RunUntil(() => home.FragmentManager.Fragments.OfType<FavoritesFragment>().Any(f => f.View != null));
                host.Input("menu Settings");
                // Single throws if no FavoritesFragment exists or if there is more than one, so
                // the panel checked is exactly one view.
                var panel = home.FragmentManager.Fragments.OfType<FavoritesFragment>().Single().View;
                host.RunUntil(() => AppHost.Texts(panel).Contains("Fay"));
                // Once Fay is listed, the panel's empty-state text must be gone.
                Assert.DoesNotContain("No favorites yet", AppHost.Texts(panel));
            }
        }

        [Fact]
        public void TheChatListsNotificationsBellInTheActionBarOpensTheNotifications()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);

                var home = host.Start(typeof(HomeActivityPhone), new Intent(host.Context, typeof(HomeActivityPhone)));
                // Tapping the bell needs the chat list fragment to be resumed and the migration to
                // be finished.
                host.RunUntil(() => home.FragmentManager.Fragments.OfType<FeedListFragment>().Any(f => f.IsResumed) && global::Core.MigrationUtils.MigrationTask.IsCompleted);
                host.Input("wait 1");
                host.Input("tap feed_notification");
                host.RunUntil(() => host.Top is NotificationsActivity);
            }
        }

        [Fact]
        public void ALongPressOnAChatOffersItsOptionsAndFavoriteMarksIt()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var chat = SignedIn.StoreChat(host, "Pressed chat");

                var home = host.Start(typeof(HomeActivityPhone), new Intent(host.Context, typeof(HomeActivityPhone)));
                host.RunUntil(() => AppHost.Texts(home.Window.DecorView).Contains("Pressed chat") && global::Core.MigrationUtils.MigrationTask.IsCompleted);
                // The start-up's "Just a moment..." over the first screen closes once the migration is done.
                host.Input("wait 1");
                host.Input("long Pressed chat");
                host.Input("tap Favorite");
                // The Feed is read again under the storage lock until its Favorite flag becomes
                // true, because the tap stores the change asynchronously.
                host.RunUntil(() => global::Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<global::Core.Model.Feed>(chat.Id)).Favorite);
            }
        }
    }
}
