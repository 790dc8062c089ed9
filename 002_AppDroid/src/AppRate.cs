/*
 * Decides when to show a rate-the-app dialog. It keeps three values in AppPreferences: the last
 * prompt time, a use count and an opt-out flag. Each value is cached in a static field after its
 * first load, and all of that shared state is guarded by lock(typeof(AppRate)). IncrementUses adds
 * one use per call. TryPromptReview shows the dialog only when the flag allows it, enough days
 * have passed since LastPromptedTime, and enough uses have built up. Prompting blocks a second
 * dialog until the current one is dismissed.
 */
using Android.Content;
using Android.App;
using Android.Net;
using Android.Content.PM;
using Core;

namespace App.Droid
{
    public static class AppRate
    {
        #region Constants

        static long DAYS_UNTIL_PROMPT = 3; //user needs to have installed the app for 3 days, before seeing the rate prompt
        static long USES_UNTIL_PROMPT = 30; //user needs to use the app 30 times (sessions) before prompting
        /// <summary>
        /// 24 h × 60 min × 60 s × 1000 ms = 86,400,000, which matches the millisecond values
        /// returned by JavaMilliTime.Now.
        /// </summary>
        static long MS_IN_DAY = 86400000; //amount of milliseconds in a day

        #endregion

        #region Private Variables

        /// <summary>
        /// True from the moment a caller claims the dialog until its DismissEvent fires.
        /// </summary>
        static bool Prompting;
        /// <summary>
        /// Zero means not loaded yet. Zero is also the default read back when nothing has been
        /// stored.
        /// </summary>
        static long _LastPromptedTime;
        static long _CurrentUses;
        /// <summary>
        /// Null until the stored flag has been read once.
        /// </summary>
        static bool? _ShouldPromptReview;

        /// <summary>
        /// The first read with nothing stored saves the current time. The three-day wait therefore
        /// counts from the first call of this getter, not from any earlier event. Later reads
        /// return the cached value.
        /// </summary>
        static long LastPromptedTime
        {
            get
            {
                lock (typeof(AppRate))
                {
                    if (_LastPromptedTime != 0)
                        return _LastPromptedTime;

                    var prefs = AppPreferences.Load();
                    var lastPromptTime = prefs.Get<long>("LastPromptedTime", 0);

                    //only fetch the time the first time
                    if (lastPromptTime == 0)
                    {
                        lastPromptTime = JavaMilliTime.Now;
                        prefs.Edit().Set<long>("LastPromptedTime", lastPromptTime).Save();
                    }

                    _LastPromptedTime = lastPromptTime;
                    return lastPromptTime;
                }
            }
            // Writes the value through to preferences and the cache together, so a later read
            // never reloads a stale value.
            set
            {
                lock (typeof(AppRate))
                {
                    var prefs = AppPreferences.Load();
                    prefs.Edit().Set<long>("LastPromptedTime", value).Save();

                    _LastPromptedTime = value;
                }
            }
        }

        #endregion

        #region Public Operations

        /// <summary>
        /// Loads the stored count on first use, adds one, and saves on every call. For example, a
        /// stored 29 becomes 30, which is returned and meets USES_UNTIL_PROMPT.
        /// </summary>
        public static long IncrementUses()
        {
            lock (typeof(AppRate))
            {
                var prefs = AppPreferences.Load();

                // A zero cache is treated as "not loaded". A stored count of 0 simply loads as 0
                // again before the increment.
                if (_CurrentUses == 0)
                {
                    _CurrentUses = prefs.Get<long>("CurrentUseCount", 0);
                }

                _CurrentUses++;
                prefs.Edit().Set<long>("CurrentUseCount", _CurrentUses).Save();
                return _CurrentUses;
            }
        }

        #endregion


        #region Private Operations

        /// <summary>
        /// Same lazy load as IncrementUses, but it never changes the count.
        /// </summary>
        static long CurrentUses
        {
            get
            {
                lock (typeof(AppRate))
                {
                    if(_CurrentUses == 0)
                    {
                        var prefs = AppPreferences.Load();
                        _CurrentUses = prefs.Get<long>("CurrentUseCount", 0);
                    }
                    return _CurrentUses;
                }
            }
        }

        static bool ShouldPromptReview
        {
            get
            {
                lock (typeof(AppRate))
                {
                    if (_ShouldPromptReview != null)
                        return _ShouldPromptReview.Value;

                    var prefs = AppPreferences.Load();
                    // Defaults to true, so prompting stays on until the user presses Rate or No.
                    _ShouldPromptReview = prefs.Get<bool>("ShouldPromptReview", true);

                    return _ShouldPromptReview.Value;
                }
            }
            set
            {
                lock (typeof(AppRate))
                {
                    _ShouldPromptReview = value;
                    var prefs = AppPreferences.Load();
                    prefs.Edit().Set<bool>("ShouldPromptReview", value).Save();
                }
            }
        }

        /// <summary>
        /// Returns early in this order: opted out, too little time, too few uses. For example, a
        /// last prompt at time T checked at T plus two days gives 172,800,000 ms, which is less
        /// than 259,200,000, so nothing is shown.
        /// </summary>
        public static void TryPromptReview(Context context)
        {
            if (ShouldPromptReview == false)
                return;

            var lastPrompt = LastPromptedTime;
            var now = JavaMilliTime.Now;

            if (now - lastPrompt < DAYS_UNTIL_PROMPT * MS_IN_DAY)
                return;

            var uses = CurrentUses;

            Core.Logger.WriteLine("uses: " + uses);

            if (uses >= USES_UNTIL_PROMPT)
            {

                // The test and the set happen under one lock, so of two concurrent callers only
                // one goes on to build a dialog.
                lock (typeof(AppRate))
                {
                    if (Prompting)
                        return;

                    Prompting = true;
                }

                var title = Vernacular.Catalog.GetString("Rate Omlet");
                var message = Vernacular.Catalog.GetString("If you enjoy using Omlet, would you mind taking a moment to rate it? It won’t take more than a minute. Thanks for your support!");
                var rateStr = Vernacular.Catalog.GetString("Rate It Now");
                var laterStr = Vernacular.Catalog.GetString("Remind Me Later");
                var noStr = Vernacular.Catalog.GetString("No, Thanks");

                var builder = new AlertDialog.Builder(context);
                builder.SetTitle(title);
                builder.SetMessage(message);

                // Opens the store listing for this package. NewTask lets StartActivity work when
                // the context is not an Activity. ActivityNotFoundException is thrown when nothing
                // handles the market URI. It is only logged, and the opt-out is still saved.
                builder.SetPositiveButton(rateStr, (sender, eventArgs) =>
                    {
                        var uri = Uri.Parse("market://details?id=" + context.PackageName);
                        var i = new Intent(Intent.ActionView, uri);
                        i.AddFlags(ActivityFlags.NewTask);
                        try
                        {
                            context.StartActivity(i);
                        }
                        catch(ActivityNotFoundException ex)
                        {
                            Core.Logger.WriteLine(ex);
                        }
                        ShouldPromptReview = false;
                        Core.GA.TrackEvent(GA.Category.Review, GA.Action.ReviewTriggered);
                    });

                // Permanently stops future prompts.
                builder.SetNegativeButton(noStr, (sender, eventArgs) =>
                    {
                        ShouldPromptReview = false;
                        Core.GA.TrackEvent(GA.Category.Review, GA.Action.ReviewCancelled);
                    });

                // Moves LastPromptedTime to now, so the next prompt waits another three days. The
                // use count is kept, so only the day check gates it.
                builder.SetNeutralButton(laterStr, (sender, eventArgs) =>
                    {
                        LastPromptedTime = JavaMilliTime.Now;
                        Core.GA.TrackEvent(GA.Category.Review, GA.Action.ReviewLater);
                    });

                var dlg = builder.Create();
                // Clearing Prompting here rather than in each button handler also covers the
                // dialog being closed without any button.
                dlg.DismissEvent += delegate
                {
                    ClearPromptState();
                };
                dlg.Show();
            }
        }

        static void ClearPromptState()
        {
            lock (typeof(AppRate))
            {
                Prompting = false;
            }
        }

        #endregion
    }
}
