/*
 * Tests the notifications view model. Two stored like notices are listed newest first, and tapping
 * one marks it read, lowers the app's unseen count and hands it to the screen. The view model
 * loads its list on another thread, so the test polls until items appear. The tapped notice is
 * reported through Android's main looper, which the test pumps on a thread of its own, and
 * NotificationsScreen turns that report into a task the test can await.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Core;
using Core.App;
using Core.Model;
using Xunit;

namespace Tests.Core
{
    public partial class ViewModelTests
    {
        class NotificationsScreen : NotificationsViewModel.INotificationsHandler
        {
            /// <summary>
            /// TrySetResult keeps only the first notice reported; any later report is ignored.
            /// </summary>
            public readonly TaskCompletionSource<Notification> Opened = new TaskCompletionSource<Notification>();

            public void NotificationSelected(Notification notification) { Opened.TrySetResult(notification); }
        }

        [Fact]
        public async Task NotificationsAreListedNewestFirstAndATappedOneIsReadAndOpened()
        {
            await AppSupport.StartupApplicationTask;
            // Two notices as the like processor keeps them, both unread.
            var older = new Notification { Key = "Like-tests-1", Type = NotificationType.Like, UpdatedTime = 1000, DisplayPureText = "Ann likes your text", TotalCount = 1, UnreadCount = 1, Unseen = true };
            // An UpdatedTime of 2000 against 1000 puts this notice first in the list.
            var newer = new Notification { Key = "Like-tests-2", Type = NotificationType.Like, UpdatedTime = 2000, DisplayPureText = "Bob likes your picture", TotalCount = 1, UnreadCount = 1, Unseen = true };
            // Both notices are inserted in one action through the message processor.
            await Processor.ProcessActionAsync((storage, commit) => { storage.InsertObject(older); storage.InsertObject(newer); });
            // The unseen total is read after the inserts, so the last assertion checks a drop of
            // exactly one from this value.
            var unseen = Shared.Storage.Locked(sc => sc.App.TotalUnseenNotification);

            var viewModel = new NotificationsViewModel();
            viewModel.Attach();
            // One deadline bounds the wait for the list, and the pumping thread below runs until
            // ten seconds past it.
            var deadline = DateTime.UtcNow.AddSeconds(10);
            // The list is read off the caller's thread.
            while ((viewModel.Notifications.Items == null || viewModel.Notifications.Items.Count == 0) && DateTime.UtcNow < deadline)
                Thread.Sleep(20);
            // Only notices with this test's key prefix are compared, since the store may hold
            // others.
            Assert.Equal(new[] { "Bob likes your picture", "Ann likes your text" },
                viewModel.Notifications.Items.Where(n => n.Key.StartsWith("Like-tests-")).Select(n => n.NotificationPureText));

            var screen = new NotificationsScreen();
            // The tap names the stored notice by its Id, which the screen must get back.
            viewModel.NotificationTapped(screen, older.Id);
            // The screen is told on the app's UI thread: here the test plays the host that runs it.
            var ui = new Thread(() =>
            {
                // RunOne handles at most one queued item, waiting up to 50 ms. Its exceptions are
                // caught so the loop keeps pumping until the screen has been told or the extended
                // deadline passes.
                while (!screen.Opened.Task.IsCompleted && DateTime.UtcNow < deadline.AddSeconds(10))
                    try { Looper.MainLooper.RunOne(TimeSpan.FromMilliseconds(50)); } catch (Exception) { }
            }) { IsBackground = true };
            // It is a background thread, so it cannot keep the test process alive.
            ui.Start();
            var opened = await screen.Opened.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(older.Id, opened.Id);
            // The cache is cleared so the notice is read fresh from storage, showing the tap was
            // written there.
            var stored = Shared.Storage.Locked(sc => { sc.ClearCache(); return sc.GetObjectById<Notification>(older.Id); });
            Assert.Equal(0, stored.UnreadCount);
            Assert.False(stored.Unseen);
            Assert.Equal(unseen - 1, Shared.Storage.Locked(sc => sc.App.TotalUnseenNotification));
        }
    }
}
