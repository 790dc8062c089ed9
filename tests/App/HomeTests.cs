using System.Linq;
using Android.Content;
using App.Droid;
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

                host.Start(typeof(OmletLaunchActivity), new Intent(Intent.ActionMain).SetClass(host.Context, typeof(OmletLaunchActivity)));
                host.RunUntil(() => host.Top is HomeActivityPhone && AppHost.Texts(host.Top.Window.DecorView).Contains("Climbing club"));
            }
        }
    }
}
