// Stand-in for Android.App.AlertDialog and its Builder: a dialog with a title, a message or a
// view, a list of items and up to three buttons. A button (GetButton) calls its handler and
// dismisses the dialog when clicked, unless the app has given the button a click of its own;
// ClickItem plays a click on a list item.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class AlertDialog : Dialog
    {
        readonly Dictionary<int, Button> _Buttons = new Dictionary<int, Button>();
        readonly Dictionary<int, string> _ButtonTexts = new Dictionary<int, string>();
        readonly Dictionary<int, EventHandler<DialogClickEventArgs>> _Handlers = new Dictionary<int, EventHandler<DialogClickEventArgs>>();
        EventHandler<DialogClickEventArgs> _ItemHandler;
        IDialogInterfaceOnClickListener _ItemListener;

        protected AlertDialog(Context context) : base(context) { }

        protected AlertDialog(Context context, int theme) : base(context, theme) { }

        protected AlertDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Java.Lang.ICharSequence Message { get; private set; }

        public View View { get; private set; }

        public int IconId { get; private set; }

        // The list the dialog shows (items or an adapter) and the one checked, if any.
        public IList<string> Items { get; private set; }

        public IListAdapter ListAdapter { get; private set; }

        public int CheckedItem { get; private set; } = -1;

        public void SetMessage(string message) => Message = message == null ? null : new Java.Lang.String(message);

        public void SetMessage(Java.Lang.ICharSequence message) => Message = message;

        public void SetView(View view) => View = view;

        // The view set is in the dialog's window, as on Android, so its views are found too.
        public override View FindViewById(int id) => View?.FindViewById(id) ?? base.FindViewById(id);

        public void SetIcon(int iconId) => IconId = iconId;

        public Android.Graphics.Drawables.Drawable Icon { get; private set; }

        public void SetIcon(Android.Graphics.Drawables.Drawable icon) => Icon = icon;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            _ButtonTexts[whichButton] = text;
            _Handlers[whichButton] = handler;
        }

        public Button GetButton(int whichButton)
        {
            if (!_ButtonTexts.ContainsKey(whichButton))
                return null;
            if (!_Buttons.TryGetValue(whichButton, out var b))
            {
                b = new Button(Context) { Text = _ButtonTexts[whichButton] };
                b.SetOnClickListener(new ButtonClick(() =>
                {
                    _Handlers.TryGetValue(whichButton, out var h);
                    h?.Invoke(this, new DialogClickEventArgs(whichButton));
                    Dismiss();
                }));
                _Buttons[whichButton] = b;
            }
            return b;
        }

        sealed class ButtonClick : Java.Lang.Object, View.IOnClickListener
        {
            readonly Action _Click;

            public ButtonClick(Action click) { _Click = click; }

            public void OnClick(View v) => _Click();
        }

        public void ClickItem(int which)
        {
            _ItemHandler?.Invoke(this, new DialogClickEventArgs(which));
            _ItemListener?.OnClick(this, which);
            if (CheckedItem < 0)
                Dismiss();
            else
                CheckedItem = which;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context _Context;
            readonly int _Theme;
            readonly List<Action<AlertDialog>> _Steps = new List<Action<AlertDialog>>();

            public Builder(Context context) { _Context = context; }

            public Builder(Context context, int theme) { _Context = context; _Theme = theme; }

            public Context Context => _Context;

            Builder Step(Action<AlertDialog> step)
            {
                _Steps.Add(step);
                return this;
            }

            string Text(int resId) => _Context?.GetString(resId);

            public Builder SetTitle(string title) => Step(d => d.SetTitle(title));
            public Builder SetTitle(int titleId) => SetTitle(Text(titleId));
            public Builder SetTitle(Java.Lang.ICharSequence title) => Step(d => d.SetTitle(title));
            public Builder SetMessage(string message) => Step(d => d.SetMessage(message));
            public Builder SetMessage(int messageId) => SetMessage(Text(messageId));
            public Builder SetMessage(Java.Lang.ICharSequence message) => Step(d => d.SetMessage(message));
            public Builder SetIcon(int iconId) => Step(d => d.SetIcon(iconId));
            public Builder SetIcon(Android.Graphics.Drawables.Drawable icon) => Step(d => d.SetIcon(icon));
            public Builder SetView(View view) => Step(d => d.SetView(view));
            public Builder SetView(int layoutResId) => Step(d => d.SetView(LayoutInflater.From(_Context).Inflate(layoutResId, null)));
            public Builder SetCustomTitle(View customTitleView) => this;
            public Builder SetCancelable(bool cancelable) => Step(d => d.SetCancelable(cancelable));

            Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler) =>
                Step(d => d.SetButton((int)which, text, handler));

            static EventHandler<DialogClickEventArgs> From(IDialogInterfaceOnClickListener l) =>
                l == null ? null : (EventHandler<DialogClickEventArgs>)((s, e) => l.OnClick((IDialogInterface)s, e.Which));

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler);
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Text(textId), handler);
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton(text, From(listener));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Text(textId), handler);
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton(text, From(listener));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, text, handler);
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(Text(textId), handler);

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => Step(d =>
            {
                d.Items = items;
                d._ItemHandler = handler;
            });

            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) =>
                SetItems(_Context?.Resources.GetStringArray(itemsId), handler);

            public Builder SetItems(Java.Lang.ICharSequence[] items, EventHandler<DialogClickEventArgs> handler) =>
                SetItems(Java.Lang.CharSequence.ArrayToStringArray(items), handler);

            public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) => Step(d =>
            {
                d.ListAdapter = adapter;
                d._ItemHandler = handler;
            });

            public Builder SetSingleChoiceItems(IListAdapter adapter, int checkedItem, IDialogInterfaceOnClickListener listener) => Step(d =>
            {
                d.ListAdapter = adapter;
                d.CheckedItem = checkedItem;
                d._ItemListener = listener;
            });

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) => Step(d =>
            {
                d.Items = items;
                d.CheckedItem = checkedItem;
                d._ItemHandler = handler;
            });

            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => Step(d => d.SetOnCancelListener(listener));
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => Step(d => d.SetOnDismissListener(listener));

            public AlertDialog Create()
            {
                var d = new AlertDialog(_Context, _Theme);
                foreach (var step in _Steps)
                    step(d);
                return d;
            }

            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }
}
