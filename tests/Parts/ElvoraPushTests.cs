/*
 * Sends four intents through OnStartCommand on a test subclass and checks which callback each one
 * reached. Each override logs a tagged string into a blocking queue, so the test waits for each
 * entry instead of assuming it was delivered when OnStartCommand returned.
 */
using System.Collections.Concurrent;
using Android.Content;
using Xunit;
using Zaldaria.Elvora;

namespace Tests.Parts
{
    /// <summary>
    /// 004_ZaldariaElvora: the push service sorts what the device's messaging hands it to the
    /// app's four callbacks.
    /// </summary>
    public class ElvoraPushTests
    {
        class Handler : WrappedADMHandler
        {
            /// <summary>
            /// Entries appear in the order the callbacks ran.
            /// </summary>
            public readonly BlockingCollection<string> Calls = new BlockingCollection<string>();

            protected override void OnMessage(Intent p0) { Calls.Add("message:" + p0.GetStringExtra("msg")); }
            protected override void OnRegistered(string p0) { Calls.Add("registered:" + p0); }
            protected override void OnRegistrationError(string p0) { Calls.Add("error:" + p0); }
            protected override void OnUnregistered(string p0) { Calls.Add("unregistered:" + p0); }
        }

        [Fact]
        public void EachIntentReachesItsCallback()
        {
            const string registration = "com.amazon.device.messaging.intent.REGISTRATION";
            var handler = new Handler();
            // Each call passes flags 0 and its own start id.
            handler.OnStartCommand(new Intent("com.amazon.device.messaging.intent.RECEIVE").PutExtra("msg", "{}"), 0, 1);
            // The three REGISTRATION intents differ only in their extra, so that extra alone must
            // pick registered, error or unregistered.
            handler.OnStartCommand(new Intent(registration).PutExtra("registration_id", "r1"), 0, 2);
            handler.OnStartCommand(new Intent(registration).PutExtra("error", "SERVICE_NOT_AVAILABLE"), 0, 3);
            handler.OnStartCommand(new Intent(registration).PutExtra("unregistered", "r1"), 0, 4);

            var calls = new string[4];
            for (var i = 0; i < calls.Length; i++)
                Assert.True(handler.Calls.TryTake(out calls[i], 10000));
            // The arrays are compared in order, so callbacks must fire in the order the intents
            // were sent.
            Assert.Equal(new[] { "message:{}", "registered:r1", "error:SERVICE_NOT_AVAILABLE", "unregistered:r1" }, calls);
        }
    }
}
