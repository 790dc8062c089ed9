using System.Linq;
using Android.Content;
using App.Droid;
using Xunit;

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
                host.Input("script AndroidFunction.ExitWithScore 120");

                host.RunUntil(() => host.Top is GameLeaderboardActivity);
                var board = host.Top.FragmentManager.Fragments.OfType<GameLeaderboardFragment>().Single();
                Assert.Equal(120, board.Arguments.GetLong(GameLeaderboardFragment.ArgGameScore));
            }
        }
    }
}
