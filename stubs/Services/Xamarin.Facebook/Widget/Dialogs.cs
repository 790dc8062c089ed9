// Stand-in for the Facebook SDK's share and request dialogs (Xamarin.Facebook.Widget
// FacebookDialog and WebDialog). The Messenger dialog needs the Facebook app, which is not
// installed here, so it cannot be presented; the web dialog, once shown, is closed as if by
// the person, and reports that it was cancelled.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Facebook.Widget
{
    public class FacebookDialog : Java.Lang.Object
    {
        FacebookDialog()
        {
        }

        // Would hand the message to the Facebook app; with none installed, nothing is sent.
        public void Present()
        {
        }

        public class MessageDialogBuilder : Java.Lang.Object
        {
            readonly Activity _Activity;
            string _Link;
            string _Name;
            string _Picture;
            string _Description;

            public MessageDialogBuilder(Activity activity)
            {
                if (activity == null)
                    throw new ArgumentNullException("activity");
                _Activity = activity;
            }

            // Whether the Facebook app that shows this dialog is installed: it is not.
            public bool CanPresent()
            {
                return false;
            }

            public MessageDialogBuilder SetLink(string link)
            {
                _Link = link;
                return this;
            }

            public MessageDialogBuilder SetName(string name)
            {
                _Name = name;
                return this;
            }

            public MessageDialogBuilder SetPicture(string picture)
            {
                _Picture = picture;
                return this;
            }

            public MessageDialogBuilder SetDescription(string description)
            {
                _Description = description;
                return this;
            }

            public FacebookDialog Build()
            {
                return new FacebookDialog();
            }
        }
    }

    public class WebDialog : Dialog
    {
        public class CompleteEventArgs : EventArgs
        {
            public CompleteEventArgs(Bundle values, FacebookException error)
            {
                Values = values;
                Error = error;
            }

            public Bundle Values { get; private set; }

            public FacebookException Error { get; private set; }
        }

        readonly string _Action;
        readonly Bundle _Parameters;

        WebDialog(Context context, string action, Bundle parameters)
            : base(context)
        {
            _Action = action;
            _Parameters = parameters;
        }

        public event EventHandler<CompleteEventArgs> Complete;

        public override void Show()
        {
            base.Show();
            Dismiss();
            var complete = Complete;
            if (complete != null)
                complete(this, new CompleteEventArgs(null, new FacebookOperationCanceledException("User canceled dialog")));
        }

        public class RequestsDialogBuilder : Java.Lang.Object
        {
            readonly Context _Context;
            readonly Bundle _Parameters;

            public RequestsDialogBuilder(Context context, Session session, Bundle parameters)
            {
                if (context == null)
                    throw new ArgumentNullException("context");
                _Context = context;
                _Parameters = parameters;
            }

            public WebDialog Build()
            {
                return new WebDialog(_Context, "apprequests", _Parameters);
            }
        }
    }
}
