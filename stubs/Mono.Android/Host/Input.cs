// Stands in for the Android host: a user's input, one command a line, each played once the app is
// idle (the screen is printed after each), and what the app shows outside its screens' views
// (dialogs, toasts and notifications, printed when shown).
//   tap KEY          a click on what shows KEY: a shown text or a view's id name (Resource.Id), or
//                    KEY:N, the Nth shown child of what KEY names (an icon in a row or a list). A
//                    dialog over the screen takes it (its buttons, items and views); else the
//                    screen (its action bar's action views too), a row of a list getting its
//                    item click; else a notification (its content intent, or the action KEY
//                    names, with or without its brackets).
//                    KEY may be "ID in TEXT": the view of that id nearest around what shows
//                    TEXT (the like button in a message's row, say).
//   long KEY         a long press on it (a view that takes the touch itself is held two seconds)
//   type KEY TEXT    TEXT typed into the text field KEY (a KEY with spaces goes in quotes)
//   enter [KEY]      the keyboard's action key (Done) in the text field KEY, else the focused one
//   menu [KEY]       the options menu: listed, or its item KEY chosen (home: the action bar's up)
//   back             the back key
//   wait SECONDS     the app runs on that long (to receive messages, say)
//   pick PATH        the other app asked for a result answers with the file (Result.Ok and the
//                    file's uri, as clip data too where several were asked for; a camera asked for
//                    a picture writes it where the app said)
//   share TEXT|PATH  another app sends the text, or the file, to the app (ACTION_SEND)
//   script, bind, call, query  a web page's script, or another app, calls into the app (see Calls.cs)
//   sync             the system's periodic sync runs now (see Services.cs)
//   open URI         another app opens the link (ACTION_VIEW), as a browser or a phone's camera
//                    reading a QR code does
// Any input brings the user back from another app that was started; one that was asked for a
// result and not answered by pick answers Canceled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace Android.Host
{
    public sealed partial class Runner
    {
        const string Commands = "tap KEY, long KEY, type KEY TEXT, enter [KEY], menu [KEY], back, wait SECONDS, pick PATH, share TEXT|PATH, script BRIDGE.METHOD [ARG...], bind PACKAGE ACTION, call METHOD [ARG...], query URI, sync, open URI";

        readonly List<Dialog> _Dialogs = new List<Dialog>();

        // What each dialog showed when last printed.
        readonly Dictionary<Dialog, string> _Printed = new Dictionary<Dialog, string>();

        void Shown(Java.Lang.Object what)
        {
            switch (what)
            {
                case Dialog d:
                    lock (_Dialogs)
                    {
                        _Dialogs.Remove(d);
                        _Dialogs.Add(d);
                        _Printed.Remove(d);
                    }
                    PrintDialog(d);
                    break;
                case Toast t:
                    _Output.WriteLine("-- Toast: " + t.Text);
                    break;
                case Notification n:
                    var actions = (n.Actions ?? new Notification.Action[0]).Select(a => "[" + a.Title + "]").ToList();
                    Print("-- Notification:", actions.Count == 0 ? NotificationTexts(n) : NotificationTexts(n).Append(string.Join(" ", actions)).ToList());
                    break;
            }
        }

        // The dialogs showing over the top screen, the last shown last.
        List<Dialog> Dialogs()
        {
            lock (_Dialogs)
            {
                foreach (var gone in _Dialogs.Where(d => !d.IsShowing).ToList())
                {
                    _Dialogs.Remove(gone);
                    _Printed.Remove(gone);
                }
                return _Dialogs.Where(d => !((d.OwnerActivity ?? d.Context) is Activity a) || a == Top).ToList();
            }
        }

        // Whether a dialog shows over the top screen.
        public bool DialogShowing => Dialogs().Count > 0;

        // Prints the dialog; one printed showing the same is named by its first line.
        void PrintDialog(Dialog d)
        {
            var texts = DialogTexts(d);
            lock (_Dialogs)
            {
                if (_Printed.TryGetValue(d, out var was) && was == string.Join("\n", texts))
                    texts = texts.Take(1).Append("(as above)").ToList();
                else
                    _Printed[d] = string.Join("\n", texts);
            }
            Print("-- Dialog:", texts);
        }

        static List<string> DialogTexts(Dialog d)
        {
            var lines = new List<string>();
            var alert = d as AlertDialog;
            foreach (var s in new[] { d.TitleFormatted?.ToString(), alert?.Message?.ToString() })
                if (!string.IsNullOrEmpty(s))
                    lines.Add(s);
            Texts(alert?.View, lines);
            Texts(d.Window.DecorView, lines);
            if (alert != null)
            {
                lines.AddRange(Items(alert));
                var buttons = Buttons(alert).Select(b => "[" + b.Text + "]").ToList();
                if (buttons.Count > 0)
                    lines.Add(string.Join(" ", buttons));
            }
            return lines;
        }

        static List<string> Items(AlertDialog d)
        {
            if (d.Items != null)
                return d.Items.ToList();
            var rows = new List<string>();
            for (var i = 0; i < (d.ListAdapter?.Count ?? 0); i++)
            {
                var texts = new List<string>();
                Texts(d.ListAdapter.GetView(i, null, null), texts);
                rows.Add(string.Join(" ", texts));
            }
            return rows;
        }

        static IEnumerable<Button> Buttons(AlertDialog d) =>
            new[] { DialogButtonType.Positive, DialogButtonType.Neutral, DialogButtonType.Negative }.Select(w => d.GetButton((int)w)).Where(b => !string.IsNullOrEmpty(b?.Text));

        // A notification's texts, collapsed (as the phone's list shows it) and else expanded too.
        static List<string> NotificationTexts(Notification n, bool expanded = true) =>
            new[] { Notification.ExtraTitle, Notification.ExtraText }.Concat(expanded ? new[] { Notification.ExtraTitleBig, Notification.ExtraBigText } : new string[0])
                .Select(k => n.Extras?.GetString(k)).Append(n.TickerText?.ToString())
                .Where(s => !string.IsNullOrEmpty(s)).Distinct().ToList();

        public void Input(string line)
        {
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (_Away.Count > 0 && command != "pick")
            {
                ComeBack(Result.Canceled, null);
                if (command == "back")
                    return;
            }
            switch (command)
            {
                case "tap":
                case "long":
                    Tap(rest.Trim('"'), command == "long");
                    break;
                case "type":
                    var (key, text) = Split(rest);
                    if (Find(key) is TextView field)
                    {
                        field.RequestFocus();
                        field.Text = text;
                    }
                    else
                        _Output.WriteLine("-- nothing to type into shows " + key);
                    break;
                case "enter":
                    if ((rest.Length == 0 ? Top?.CurrentFocus : Find(rest.Trim('"'))) is TextView editor)
                        editor.OnEditorAction(ImeAction.Done);
                    else
                        _Output.WriteLine("-- no text field " + rest);
                    break;
                case "menu":
                    Menu(rest.Trim('"'));
                    break;
                case "back":
                    var dialog = Dialogs().LastOrDefault();
                    if (dialog != null)
                        dialog.OnBackPressed();
                    else if (Top != null)
                        AndroidHost.BackPressed(Top);
                    break;
                case "wait":
                    var clock = Stopwatch.StartNew();
                    var seconds = double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 1;
                    while (Stack.Count > 0 && clock.Elapsed.TotalSeconds < seconds)
                        Step();
                    break;
                case "pick":
                    Pick(rest.Trim('"'));
                    break;
                case "share":
                    Share(rest);
                    break;
                case "script":
                    Script(rest);
                    break;
                case "bind":
                    BindAs(rest);
                    break;
                case "call":
                    Call(rest);
                    break;
                case "query":
                    Query(rest.Trim('"'));
                    break;
                case "sync":
                    SyncAutomatic();
                    break;
                case "open":
                    StartActivity(new HostRequest { Kind = HostRequestKind.StartActivity, Intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(rest.Trim('"'))).AddFlags(ActivityFlags.NewTask), Sender = App });
                    break;
                default:
                    _Output.WriteLine("-- commands: " + Commands);
                    break;
            }
        }

        static (string, string) Split(string rest)
        {
            var end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : -1;
            if (end > 0)
                return (rest.Substring(1, end - 1), rest.Substring(end + 1).TrimStart());
            var space = rest.IndexOf(' ');
            return space < 0 ? (rest, "") : (rest.Substring(0, space), rest.Substring(space + 1));
        }

        // The view that shows KEY in the dialog over the screen, else on the screen or in its action bar.
        View Find(string key)
        {
            var dialog = Dialogs().LastOrDefault();
            if (dialog != null)
                return Find((dialog as AlertDialog)?.View, key) ?? Find(dialog.Window.DecorView, key);
            return Top == null ? null : Find(Top.Window.DecorView, key) ?? ActionViews(Top).Select(v => Find(v, key)).FirstOrDefault(v => v != null);
        }

        // A view whose id has the name KEY, else one that shows KEY (its text or hint), else one whose text holds it.
        // KEY:N is the Nth shown child (from 1) of what KEY names: a picture with no text, in a list or a row.
        // ID in TEXT: the view of that id nearest around the one that shows TEXT (in its row of a list, say).
        View Find(View root, string key)
        {
            var colon = key.LastIndexOf(':');
            if (colon > 0 && int.TryParse(key.Substring(colon + 1), out var n) && Find(root, key.Substring(0, colon)) is ViewGroup parent)
                return Enumerable.Range(0, parent.ChildCount).Select(parent.GetChildAt).Where(c => c.Visibility == ViewStates.Visible).ElementAtOrDefault(n - 1);
            var split = key.IndexOf(" in ", StringComparison.Ordinal);
            if (split > 0 && App.Resources.GetIdentifier(key.Substring(0, split), "id", null) != 0)
            {
                var near = Find(root, key.Substring(split + 4).Trim('"'));
                for (var around = near?.Parent as View; around != null; around = around.Parent as View)
                    if (Find(around, key.Substring(0, split)) is View inside)
                        return inside;
                return null;
            }
            var id = App.Resources.GetIdentifier(key, "id", null);
            var views = Walk(root).ToList();
            return views.FirstOrDefault(v => id != 0 && v.Id == id)
                ?? views.FirstOrDefault(v => v is TextView t && (Same(t.Text, key) || Same(t.Hint, key)))
                ?? views.FirstOrDefault(v => v is TextView t && t.Text.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        static IEnumerable<View> Walk(View v)
        {
            if (v == null || v.Visibility != ViewStates.Visible)
                yield break;
            yield return v;
            if (v is ViewGroup g)
                for (var i = 0; i < g.ChildCount; i++)
                    foreach (var x in Walk(g.GetChildAt(i)))
                        yield return x;
        }

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        void Tap(string key, bool longPress)
        {
            if (Dialogs().LastOrDefault() is AlertDialog alert)
            {
                var button = Buttons(alert).FirstOrDefault(b => Same(b.Text, key));
                var item = Items(alert).FindIndex(x => Same(x, key));
                if (button != null)
                {
                    button.PerformClick();
                    return;
                }
                if (item >= 0)
                {
                    alert.ClickItem(item);
                    return;
                }
            }
            var view = Find(key);
            if (view != null)
            {
                Click(view, longPress);
                return;
            }
            var posted = NotificationManagerCompat.Instance.Posted;
            KeyValuePair<int, Notification> shown;
            Notification.Action action;
            lock (posted)
            {
                action = posted.Values.SelectMany(n => n.Actions ?? new Notification.Action[0]).LastOrDefault(a => string.Equals(a.Title, key.Trim('[', ']'), StringComparison.OrdinalIgnoreCase));
                shown = posted.FirstOrDefault(kv => NotificationTexts(kv.Value, false).Any(t => t.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0));
            }
            if (action != null)
            {
                action.ActionIntent?.Send();
                return;
            }
            if (shown.Value == null)
            {
                _Output.WriteLine("-- nothing shows " + key);
                return;
            }
            if ((shown.Value.Flags & NotificationFlags.AutoCancel) != 0)
                NotificationManagerCompat.Instance.Cancel(shown.Key);
            shown.Value.ContentIntent?.Send();
        }

        // The touch goes to the view, else to the nearest one around it that takes it (as a
        // finger's down and up, first); a row of a list gets its item click.
        void Click(View view, bool longPress)
        {
            if (Press(view, longPress))
                return;
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (v.Parent is AdapterView list)
                {
                    var position = list.IndexOfChild(v);
                    if (list is AbsSpinner)
                        list.SetSelection(position);
                    else if (longPress)
                        list.PerformItemLongClick(v, position, list.GetItemIdAtPosition(position));
                    else
                        list.PerformItemClick(v, position, list.GetItemIdAtPosition(position));
                    return;
                }
                if ((longPress ? v.PerformLongClick() : v.PerformClick()) || v.Clickable || v is CompoundButton)
                    return;
            }
        }

        // The finger comes down on the middle of the view, then lifts: the groups it lies in, from
        // the window in, see it first (OnInterceptTouchEvent), then the views under it, the
        // innermost first, each through its touch listener, then its own OnTouchEvent (a clickable
        // view takes it). One that takes the touch sees the lift too, at once for a tap, after two
        // seconds for a long press (its long click first, when its OnTouchEvent took it; a long
        // click taken, there is no click), and the press is its alone (true).
        bool Press(View view, bool longPress)
        {
            var path = new List<(View, float, float)>();
            float x = view.Width / 2f, y = view.Height / 2f;
            for (var v = view; v != null; )
            {
                path.Add((v, x, y));
                View inner = null;
                if (v is ViewGroup g)
                    for (var i = g.ChildCount - 1; i >= 0 && inner == null; i--)
                    {
                        var c = g.GetChildAt(i);
                        if (c.Visibility == ViewStates.Visible && x >= c.Left && x < c.Right && y >= c.Top && y < c.Bottom)
                        {
                            inner = c;
                            x -= c.Left - g.ScrollX;
                            y -= c.Top - g.ScrollY;
                        }
                    }
                v = inner;
            }
            (x, y) = (view.Width / 2f, view.Height / 2f);
            for (var v = view; v.Parent is ViewGroup around; v = around)
            {
                x += v.Left - around.ScrollX;
                y += v.Top - around.ScrollY;
                path.Insert(0, (around, x, y));
            }
            var taker = -1;
            var itself = false;
            foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
            {
                var clock = Stopwatch.StartNew();
                while (action == MotionEventActions.Up && longPress && taker >= 0 && clock.Elapsed.TotalSeconds < 2)
                    Step();
                foreach (var (v, vx, vy) in path)
                    (v as ViewGroup)?.OnInterceptTouchEvent(MotionEvent.Obtain(0, 0, action, vx, vy, 0));
                if (action == MotionEventActions.Down)
                    for (var k = path.Count - 1; k >= 0 && taker < 0; k--)
                    {
                        var down = MotionEvent.Obtain(0, 0, action, path[k].Item2, path[k].Item3, 0);
                        if (path[k].Item1.TouchListened(down) || (itself = path[k].Item1.OnTouchEvent(down)))
                            taker = k;
                    }
                if (action == MotionEventActions.Up && taker >= 0)
                {
                    var (v, up) = (path[taker].Item1, MotionEvent.Obtain(0, 0, action, path[taker].Item2, path[taker].Item3, 0));
                    if (!itself)
                        v.TouchListened(up);
                    else if (!longPress || !v.PerformLongClick())
                        v.OnTouchEvent(up);
                }
            }
            return taker >= 0;
        }

        void Menu(string key)
        {
            var top = Top;
            if (top == null)
                return;
            var menu = top.OptionsMenu;
            top.OnPrepareOptionsMenu(menu);
            var items = Enumerable.Range(0, menu.Size()).Select(menu.GetItem).OfType<Android.Views.MenuItem>().Where(i => i.Visible).ToList();
            if (key.Length == 0)
            {
                _Output.WriteLine("-- Menu: " + string.Join(" | ", items.Select(i => i.Title)));
                return;
            }
            var id = App.Resources.GetIdentifier(key, "id", null);
            var item = items.FirstOrDefault(i => Same(i.Title, key) || (id != 0 && i.ItemId == id))
                ?? (key == "home" ? new Android.Views.MenuItem(Android.Resource.Id.Home, key) : null);
            if (item == null)
                _Output.WriteLine("-- no menu item " + key);
            else
                top.OnMenuItemSelected(0, item);
        }

        void Pick(string path)
        {
            var asked = _Away.LastOrDefault(r => r.Kind == HostRequestKind.StartActivityForResult);
            if (asked == null || !File.Exists(path))
            {
                _Output.WriteLine(asked == null ? "-- no other app was asked for a file" : "-- no file " + path);
                return;
            }
            var uri = Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(path)));
            Intent data = null;
            if (asked.Intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) is Android.Net.Uri output)
                File.Copy(path, output.Path, true);
            else
            {
                data = new Intent().SetData(uri);
                // A gallery asked for several pictures gives the one picked as clip data too.
                var wanted = asked.Intent.GetParcelableExtra("android.intent.extra.INTENT") as Intent ?? asked.Intent;
                if (wanted.GetBooleanExtra(Intent.ExtraAllowMultiple, false))
                    data.ClipData = new ClipData(null, new[] { Mime(path) }, new ClipData.Item(uri));
            }
            ComeBack(Result.Ok, data);
        }

        void Share(string what) =>
            StartActivity(new HostRequest { Kind = HostRequestKind.StartActivity, Intent = Sent(what).AddFlags(ActivityFlags.NewTask), Sender = App });

        // What another app sends: the file, or the text (ACTION_SEND).
        static Intent Sent(string what)
        {
            var intent = new Intent(Intent.ActionSend);
            if (File.Exists(what))
                return intent.SetType(Mime(what)).PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(what))));
            return intent.SetType("text/plain").PutExtra(Intent.ExtraText, what);
        }

        static string Mime(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".txt": return "text/plain";
                default: return "application/octet-stream";
            }
        }
    }
}
