using System.Linq;
using Android.Content;
using App.Droid;
using Xunit;

namespace Tests.App
{
    [Collection("App")]
    public class SettingsTests
    {
        [Fact]
        public void TheSidebarsSettingsOpenTheSettingsScreen()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var home = host.Start(typeof(HomeActivityPhone), new Intent(host.Context, typeof(HomeActivityPhone)));
                host.RunUntil(() => home.FindViewById(Resource.Id.sidebar_settings_layout) != null);

                home.FindViewById(Resource.Id.sidebar_settings_layout).PerformClick();
                host.RunUntil(() => home.FragmentManager.Fragments.OfType<SettingsFragment>().Any(f => f.View?.Parent != null));
                var settings = home.FragmentManager.Fragments.OfType<SettingsFragment>().Single();
                var texts = AppHost.Texts(settings.View);
                Assert.Contains("My profile", texts);
                Assert.Contains("Log out", texts);
            }
        }
    }
}
