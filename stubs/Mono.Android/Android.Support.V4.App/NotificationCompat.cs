// Stand-in for the Android support library's Android.Support.V4.App.NotificationCompat: builds a
// notification. The builder keeps what it is given (title, text, style, actions, wearable
// extensions...) and Build makes the Android.App.Notification of it, with its title, text, the
// style's big title and text, and actions.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Java.Lang;

namespace Android.Support.V4.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            internal readonly List<Action> Actions = new List<Action>();
            int _SmallIcon;
            ICharSequence _Ticker;
            PendingIntent _ContentIntent;
            PendingIntent _DeleteIntent;
            bool _AutoCancel;

            /// <summary>
            /// The context is ignored here; the support library keeps it for building the
            /// notification.
            /// </summary>
            public Builder(Context context)
            {
            }

            internal string ContentTitle { get; private set; }
            internal string ContentText { get; private set; }
            internal Bitmap LargeIcon { get; private set; }
            internal Style Style { get; private set; }
            internal string Group { get; private set; }
            internal bool LocalOnly { get; private set; }
            internal long[] Vibrate { get; private set; }
            internal Android.Net.Uri Sound { get; private set; }
            internal WearableExtender Wearable { get; set; }

            public Builder SetSmallIcon(int icon) { _SmallIcon = icon; return this; }

            public Builder SetContentTitle(string title) { ContentTitle = title; return this; }

            public Builder SetContentText(string text) { ContentText = text; return this; }

            public Builder SetTicker(string tickerText) { _Ticker = tickerText == null ? null : new String(tickerText); return this; }

            public Builder SetLargeIcon(Bitmap icon) { LargeIcon = icon; return this; }

            public Builder SetContentIntent(PendingIntent intent) { _ContentIntent = intent; return this; }

            public Builder SetDeleteIntent(PendingIntent intent) { _DeleteIntent = intent; return this; }

            public Builder SetAutoCancel(bool autoCancel) { _AutoCancel = autoCancel; return this; }

            public Builder SetVibrate(long[] pattern) { Vibrate = pattern; return this; }

            public Builder SetSound(Android.Net.Uri sound) { Sound = sound; return this; }

            public Builder SetGroup(string groupKey) { Group = groupKey; return this; }

            public Builder SetLocalOnly(bool b) { LocalOnly = b; return this; }

            public Builder SetStyle(Style style) { Style = style; return this; }

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                Actions.Add(new Action(icon, title, intent));
                return this;
            }

            public Builder Extend(IExtender extender) => extender.Extend(this);

            /// <summary>
            /// The large icon, vibration, sound, group, local-only flag, wearable extender, remote
            /// inputs, big picture, summary text and inbox lines never reach the notification here;
            /// the support library writes all of them into it.
            /// </summary>
            public Notification Build()
            {
                var n = new Notification
                {
                    Actions = Actions.Select(a => new Notification.Action(a.Icon, a.Title, a.ActionIntent)).ToArray(),
                    When = JavaSystem.CurrentTimeMillis(),
                    Icon = _SmallIcon,
                    TickerText = _Ticker,
                    ContentIntent = _ContentIntent,
                    DeleteIntent = _DeleteIntent,
                    Flags = _AutoCancel ? NotificationFlags.AutoCancel : 0,
                };
                n.Extras.PutString(Notification.ExtraTitle, ContentTitle);
                n.Extras.PutString(Notification.ExtraText, ContentText);
                n.Extras.PutString(Notification.ExtraTitleBig, Style?.BigContentTitle);
                n.Extras.PutString(Notification.ExtraBigText, (Style as BigTextStyle)?.Text);
                return n;
            }
        }

        public interface IExtender : IJavaObject
        {
            Builder Extend(Builder builder);
        }

        public abstract class Style : Java.Lang.Object
        {
            internal string BigContentTitle { get; set; }
            internal string SummaryText { get; set; }
        }

        public class BigTextStyle : Style
        {
            internal string Text { get; private set; }

            public BigTextStyle BigText(string cs) { Text = cs; return this; }

            public BigTextStyle SetBigContentTitle(string title) { BigContentTitle = title; return this; }
        }

        public class BigPictureStyle : Style
        {
            internal Bitmap Picture { get; private set; }

            public BigPictureStyle BigPicture(Bitmap b) { Picture = b; return this; }

            public BigPictureStyle SetBigContentTitle(string title) { BigContentTitle = title; return this; }

            public BigPictureStyle SetSummaryText(string cs) { SummaryText = cs; return this; }
        }

        public class InboxStyle : Style
        {
            internal readonly List<ICharSequence> Lines = new List<ICharSequence>();

            public InboxStyle AddLine(ICharSequence cs) { Lines.Add(cs); return this; }

            public InboxStyle SetBigContentTitle(string title) { BigContentTitle = title; return this; }
        }

        public class Action : Java.Lang.Object
        {
            internal readonly List<RemoteInput> RemoteInputs = new List<RemoteInput>();

            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; }
            public string Title { get; }
            public PendingIntent ActionIntent { get; }

            public class Builder : Java.Lang.Object
            {
                readonly Action _Action;

                public Builder(int icon, string title, PendingIntent intent)
                {
                    _Action = new Action(icon, title, intent);
                }

                public Builder AddRemoteInput(RemoteInput remoteInput)
                {
                    _Action.RemoteInputs.Add(remoteInput);
                    return this;
                }

                /// <summary>
                /// Every call gives back the same action, so remote inputs added after Build still
                /// change it; the support library makes a new action on each call.
                /// </summary>
                public Action Build() => _Action;
            }
        }

        // What a wearable shows of the notification: more actions and pages, a background.
        public class WearableExtender : Java.Lang.Object, IExtender
        {
            internal readonly List<Action> Actions = new List<Action>();
            internal readonly List<Notification> Pages = new List<Notification>();
            internal Bitmap Background { get; private set; }
            internal int ContentAction { get; private set; } = -1;

            public WearableExtender AddAction(Action action) { Actions.Add(action); return this; }

            public WearableExtender AddPage(Notification page) { Pages.Add(page); return this; }

            public WearableExtender SetBackground(Bitmap background) { Background = background; return this; }

            public WearableExtender SetContentAction(int actionIndex) { ContentAction = actionIndex; return this; }

            /// <summary>
            /// Only a reference is kept on the builder; the support library writes the extender's
            /// actions, pages, background and content action into the builder's extras.
            /// </summary>
            public Builder Extend(Builder builder)
            {
                builder.Wearable = this;
                return builder;
            }
        }
    }
}
