using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using App.Droid;
using Core.App;
using Core.AppModel;
using Gartevia;
using Xunit;
using Notification = Android.App.Notification;

namespace Tests.App
{
    [Collection("App")]
    public class GamesTests
    {
        [Fact]
        public void AGamePlayedFromItsScreenTakesTheScoreItsPageReportsToTheLeaderboard()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var game = new ElvoraDroidAppItemFactory().SuperElvoraApp();
                var details = host.Start(typeof(GameDetailsActivity), new Intent(host.Context, typeof(GameDetailsActivity)).PutExtra("ItemId", game.AppItem.ItemId));
                host.RunUntil(() => details.FindViewById(Resource.Id.play_button) != null);

                details.FindViewById(Resource.Id.play_button).PerformClick();
                host.RunUntil(() => host.Top is SuperOmletGameActivity);
                var gameId = host.Top.Intent.GetLongExtra("zaldaria.intent.extra.GAME_ID", 0);
                host.Input("script AndroidFunction.ExitWithScore 120");

                host.RunUntil(() => host.Top is GameLeaderboardActivity);
                var board = host.Top.FragmentManager.Fragments.OfType<GameLeaderboardFragment>().Single();
                Assert.Equal(120, board.Arguments.GetLong(GameLeaderboardFragment.ArgGameScore));
                // The score names the game its launch named.
                Assert.Equal(gameId, host.Top.Intent.GetLongExtra("zaldaria.intent.extra.GAME_ID", 0));
            }
        }

        // The game's screen is a single instance: opened again for another game, it shows that
        // game.
        [Fact]
        public void TheGameScreenOpenedAgainForAnotherGameShowsThatGame()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var factory = new ElvoraDroidAppItemFactory();
                var first = factory.SuperElvoraApp();
                var other = factory.FlyTrapApp();
                var details = host.Start(typeof(GameDetailsActivity), new Intent(host.Context, typeof(GameDetailsActivity)).PutExtra("ItemId", first.AppItem.ItemId));
                host.RunUntil(() => details.FindViewById(Resource.Id.play_button) != null);

                host.Start(typeof(GameDetailsActivity), new Intent(host.Context, typeof(GameDetailsActivity)).PutExtra("ItemId", other.AppItem.ItemId));
                host.RunUntil(() => details.FragmentManager.Fragments.OfType<GameDetailsFragment>().Count() == 1 && details.FindViewById(Resource.Id.play_button) != null);

                Assert.Same(details, host.Top);
                Assert.Equal(other.Name, details.Title);
                var fragment = details.FragmentManager.Fragments.OfType<GameDetailsFragment>().Single();
                Assert.Equal(other.AppItem.ItemId, fragment.Arguments.GetByteArray("ItemId"));
            }
        }

        // A player's profile is asked of the service; the report tapped before it came asks
        // nothing, and the screen stays.
        [Fact]
        public void APlayerReportedBeforeTheirProfileCameKeepsTheScreen()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var profile = host.Start(typeof(GamerProfileActivity), new Intent(host.Context, typeof(GamerProfileActivity))
                    .PutExtra(GamerProfileActivity.ExtraGamerId, "unknown-player-account"));

                host.Input("menu Report");
                Assert.Same(profile, host.Top);
                Assert.False(host.DialogShowing);
            }
        }

        // The games list asks the service for the apps changed since the cursor stored in the
        // settings (read by a query that names its key in double quotes); each answer with apps
        // updates the list, which asks again.
        [Fact]
        public void TheGamesListsAppsUpdateAsksFromTheCursorStoredInTheSettings()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                // The sign-in's own update of the items stores the cursor; the test moves it on.
                global::Core.Model.Setting setting = null;
                host.RunUntil(() => (setting = global::Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<global::Core.Model.Setting>("LastModifiedApp"))) != null);
                var cursor = global::Core.CommonUtils.CurrentTimeMillis();
                setting.Value = System.Text.Encoding.UTF8.GetBytes(cursor.ToString());
                global::Core.App.Shared.Storage.Locked(sc => sc.UpdateObject(setting));

                Assert.Equal(cursor, host.Wait(global::Core.OmletItemUtils.GetLastModifiedItem(LDItemId.ITEM_TYPE_APP)));
            }
        }

        // The tour's last step: its OK button lies in the tour's layout, whose touch handler takes
        // every touch; the button, the innermost view under the finger, has the tap first.
        [Fact]
        public void TheGamesToursOkButtonClosesTheTourThoughItsLayoutTakesTouches()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                // As joining the beta opens the games: the list and its tour.
                global::Core.GamesUtil.OptInToGamesBeta();
                var home = host.Start(typeof(HomeActivityPhone), new Intent(host.Context, typeof(HomeActivityPhone))
                    .PutExtra("ShowGames", true).PutExtra("KEY_SHOULD_SHOW_GAME_TUTORIAL", true));
                host.RunUntil(() => AppHost.Texts(home.Window.DecorView).Any(t => t.StartsWith("Hi, I am Omlet Robot!")) && !host.DialogShowing);
                host.Input("tap CHALLENGE");
                host.RunUntil(() => host.Top is NearbyGameChallengeActivity);
                host.Input("back");
                host.RunUntil(() => host.Top == home && AppHost.Texts(home.Window.DecorView).Contains("Bye~"));

                host.Input("tap OK");
                var texts = AppHost.Texts(home.Window.DecorView);
                Assert.DoesNotContain("Bye~", texts);
                Assert.Contains("Super Omlet", texts);
            }
        }

        // A challenge completed while away: the game profile opens on its history tab, once the
        // tabs are bound to their pager.
        [Fact]
        public void TheGameProfileOpensOnTheHistoryTabAfterAChallengeCompleted()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                global::Core.GamesUtil.SetUnreadCompletedChallenges(true);
                var profile = host.Start(typeof(MyGamerProfileActivity));
                Android.Support.V4.View.ViewPager pager = null;
                host.RunUntil(() => (pager = profile.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.ProfilePager)) != null && pager.Adapter != null);
                host.Input("wait 0.1");

                Assert.Equal(1, pager.CurrentItem);
                Assert.False(global::Core.GamesUtil.IsUnreadCompletedChallenges);
            }
        }

        [Fact]
        public void AChallengeReceivedIsNotifiedAndItsNotificationOpensIt()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                // The challenger's profile, as the games' look-up keeps it once the service answered.
                var profiles = (Lucene.Net.Util.Cache.SimpleLruCache<string, LDContactProfile>)typeof(global::Core.GamesUtil).GetField("_CachedProfiles", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                profiles.Put("challenger-account", new LDContactProfile { Name = "Challenger" });
                var posted = new List<Notification>();
                System.Action<Java.Lang.Object> show = w => { if (w is Notification n) lock (posted) posted.Add(n); };
                AndroidHost.Shown += show;

                // A new challenge, stored and raised as the challenge processor does.
                var challenge = new global::Core.Model.GameChallenge
                {
                    EncodedChallengeId = "{\"a\":\"challenger-account\",\"i\":\"AQ==\"}",
                    EncodedGameId = new ElvoraDroidAppItemFactory().SuperElvoraApp().AppItem.ItemId,
                    State = global::Core.Model.MatchState.Pending,
                    Winner = global::Core.Model.MatchWinner.None,
                    SenderId = "challenger-account",
                    ReceiverId = SignedIn.Account,
                    IsReceiver = true,
                };
                global::Core.App.Shared.Storage.Locked(sc => sc.InsertObject(challenge));
                AppPipelineProvider.Instance.EventCoordinator.NotifyChallengeUpdated(challenge);
                host.RunUntil(() => { lock (posted) return posted.Any(n => n.Extras.GetString(Notification.ExtraTitle) == "Challenge Received!"); });
                AndroidHost.Shown -= show;

                host.Input("tap Challenge Received!");
                Assert.IsType<ChallengeReceivedActivity>(host.Top);
            }
        }
    }
}
