using App.Droid.ContactSyncAdapter;
using Core;
using Xunit;

namespace Tests.App
{
    [Collection("App")]
    public class ContactSyncTests
    {
        [Fact]
        public void TheContactsAccountSignUpTurnsOnIsSyncedByTheContactSyncAdapter()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var before = CommonUtils.CurrentTimeMillis();

                AuthenticationService.EnableAccountSync(host.Context);

                host.RunUntil(() => AppPreferences.Load("contactsync").Get("lastSyncTime", -1L) >= before);
            }
        }

        [Fact]
        public void TheSystemsPeriodicSyncRunsTheContactSyncAdapterOfTheAccountSetToSyncAutomatically()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                AuthenticationService.EnableAccountSync(host.Context);
                host.RunUntil(() => AppPreferences.Load("contactsync").Get("lastSyncTime", -1L) > 0);
                var before = CommonUtils.CurrentTimeMillis();

                host.Input("sync");

                host.RunUntil(() => AppPreferences.Load("contactsync").Get("lastSyncTime", -1L) >= before);
            }
        }
    }
}
