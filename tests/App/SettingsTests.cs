/*
 * Checks settings screens after SignedIn.Ensure: the sidebar's settings entry, the email and phone
 * entries of account management, and the hidden-contacts list. Each test waits for a view,
 * fragment or text to appear, acts on it, and asserts on the collected texts. The account
 * management test runs the same steps for each of its two entries and returns to the accounts
 * screen between them.
 */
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
                // View?.Parent is non-null only once the fragment's view exists and is attached.
                // The test waits for that before reading its texts.
                host.RunUntil(() => home.FragmentManager.Fragments.OfType<SettingsFragment>().Any(f => f.View?.Parent != null));
                var settings = home.FragmentManager.Fragments.OfType<SettingsFragment>().Single();
                var texts = AppHost.Texts(settings.View);
                Assert.Contains("My profile", texts);
                Assert.Contains("Log out", texts);
            }
        }

        [Fact]
        public void AccountManagementsEmailAndPhoneOpenTheFormsThatLinkThem()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                var accounts = host.Start(typeof(AccountManagementActivity));
                host.RunUntil(() => accounts.FindViewById(Resource.Id.linearLayout_addidentities) != null);
                var add = accounts.FindViewById<Android.Widget.LinearLayout>(Resource.Id.linearLayout_addidentities);
                // Each tuple holds the entry's label, the prompt its form must show and the other
                // form's prompt, which must not appear.
                foreach (var (type, form, other) in new[] { ("Email", "Enter your email", "Enter your phone number"), ("Phone number", "Enter your phone number", "Enter your email") })
                {
                    // The entry clicked is the first child of the add-identities layout whose
                    // texts include the label. First throws if no child has it.
                    Enumerable.Range(0, add.ChildCount).Select(add.GetChildAt).First(v => AppHost.Texts(v).Contains(type)).PerformClick();
                    host.RunUntil(() => host.Top is SignupActivity && AppHost.Texts(host.Top.Window.DecorView).Contains(form));
                    Assert.DoesNotContain(other, AppHost.Texts(host.Top.Window.DecorView));
                    // The form is closed, and the test waits for the accounts screen to be back on
                    // top, so the next click hits the list and not the form.
                    host.Top.Finish();
                    host.RunUntil(() => host.Top == accounts);
                }
            }
        }

        [Fact]
        public void TheHiddenContactsListsAHiddenContactWithoutItsEmptyText()
        {
            using (var host = new AppHost())
            {
                SignedIn.Ensure(host);
                // Hal is stored with a custom name and the ExplicitHide display type, which is
                // what places the contact on the hidden list.
                host.Wait(global::Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
                    global::Core.App.ContactProcessor.AddOrUpdateIdentity(storage, commit, "email:hidden-hal@example.com", "Hal", hasCustomName: true, display: global::Core.AppModel.DisplayIdentityType.ExplicitHide)));

                var hidden = host.Start(typeof(UnpinContactsActivity));
                host.RunUntil(() => AppHost.Texts(hidden.Window.DecorView).Contains("Hal"));
                // Once Hal is listed, the list's empty-state text must not be shown.
                Assert.DoesNotContain("You haven't hidden anyone.", AppHost.Texts(hidden.Window.DecorView));
            }
        }
    }
}
