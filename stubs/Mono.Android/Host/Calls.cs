// Stands in for the Android host: the calls other parties make into the app, played from the input.
//   script BRIDGE.METHOD [ARG...]  the script of the web page shown calls METHOD of the bridge the
//                                  app gave the web view as BRIDGE (AddJavascriptInterface; a
//                                  [JavascriptInterface] method, by its exported name)
//   bind PACKAGE ACTION            another app, PACKAGE, binds the app's service that takes ACTION
//   call METHOD [ARG...]           that app calls METHOD (its Java name) of the interface the
//                                  service's binder implements, as that app: in its transaction
//                                  Binder.CallingUid is its uid, whose name PackageManager answers
//   query URI                      that app (else this one) queries the provider of URI: its rows,
//                                  a line each (a blob in hex)
// An argument is a word (in quotes when it holds spaces): text, a number, true or false, a uri, or
// a list of them separated by commas. An Intent is one as share sends it (its ClipData too), of a
// file path or text; a Messenger (any word) has a handler that prints each message sent to it; a
// Bundle, or another object (an Rdl), holds the key=value pairs of its fields, separated by &.
// Each call runs on a thread of its own, as a page's bridge or a binder call does, while the main
// loop runs on; what it answers is printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Java.Interop;

namespace Android.Host
{
    public sealed partial class Runner
    {
        // The other app's binding: its package, its uid, and the binder its connection got.
        sealed class OtherApp : Java.Lang.Object, IServiceConnection
        {
            public string Package;
            public int Uid;
            public IBinder Binder;
            public Action<string> Print;

            public void OnServiceConnected(ComponentName name, IBinder service)
            {
                Binder = service;
                Print("-- " + Package + " bound " + name.ClassName);
            }

            public void OnServiceDisconnected(ComponentName name) => Binder = null;
        }

        OtherApp _OtherApp;

        void Script(string rest)
        {
            var words = Words(rest);
            var name = words.FirstOrDefault() ?? "";
            var dot = name.IndexOf('.');
            var page = Top == null ? null : Walk(Top.Window.DecorView).OfType<WebView>().FirstOrDefault();
            Java.Lang.Object bridge = null;
            if (dot < 0 || page == null || !page.JavascriptInterfaces.TryGetValue(name.Substring(0, dot), out bridge))
            {
                _Output.WriteLine("-- no page shown has " + name);
                return;
            }
            var method = bridge.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null
                && (m.GetCustomAttribute<ExportAttribute>()?.Name ?? m.Name) == name.Substring(dot + 1));
            Invoke(bridge, method, name, words.Skip(1).ToList(), 0);
        }

        void BindAs(string rest)
        {
            var words = Words(rest);
            if (words.Count != 2)
            {
                _Output.WriteLine("-- bind PACKAGE ACTION");
                return;
            }
            var uid = PackageManager.OtherApps.FirstOrDefault(kv => kv.Value == words[0]).Key;
            if (uid == 0)
                PackageManager.OtherApps[uid = Process.FirstApplicationUid + 1 + PackageManager.OtherApps.Count] = words[0];
            _OtherApp = new OtherApp { Package = words[0], Uid = uid, Print = _Output.WriteLine };
            BindService(new HostRequest { Kind = HostRequestKind.BindService, Intent = new Intent(words[1]), Sender = App, Connection = _OtherApp });
        }

        void Call(string rest)
        {
            var words = Words(rest);
            var name = words.FirstOrDefault();
            var method = _OtherApp?.Binder?.GetType().GetInterfaces().SelectMany(i => i.GetMethods())
                .FirstOrDefault(m => (m.GetCustomAttribute<RegisterAttribute>()?.Name ?? m.Name) == name && m.GetParameters().Length == words.Count - 1);
            Invoke(_OtherApp?.Binder, method, name, words.Skip(1).ToList(), _OtherApp?.Uid ?? 0);
        }

        // Calls the method with the arguments, as the app with that uid (0: this app).
        void Invoke(object target, MethodInfo method, string name, List<string> args, int uid)
        {
            if (method == null || method.GetParameters().Length != args.Count)
            {
                _Output.WriteLine("-- nothing to call " + name + " with " + args.Count + " arguments");
                return;
            }
            RunAs(uid, name, () => method.Invoke(target, method.GetParameters().Select((p, i) => Arg(args[i], p.ParameterType)).ToArray()),
                answer => answer is Array list ? ": " + string.Join(",", list.Cast<object>()) : answer != null ? ": " + answer : "");
        }

        // The bound app (else this one) queries the provider of the URI; each row is printed, a line each.
        void Query(string uri)
        {
            RunAs(_OtherApp?.Uid ?? 0, "query", () => App.ContentResolver.Query(Android.Net.Uri.Parse(uri), null, null, null, null), answer =>
            {
                if (!(answer is ICursor cursor))
                    return ": no cursor";
                var rows = new List<string>();
                while (cursor.MoveToNext())
                    rows.Add(string.Join(" | ", Enumerable.Range(0, cursor.ColumnCount).Select(i => cursor.GetColumnName(i) + "="
                        + ((cursor as AbstractCursor)?.RawValue(i) is byte[] blob ? Convert.ToHexString(blob) : cursor.GetString(i)))));
                cursor.Close();
                return ": " + rows.Count + " rows" + string.Concat(rows.Select(r => System.Environment.NewLine + "   " + r));
            });
        }

        // Runs the call on a thread of its own as the app with that uid (0: this app), the main loop
        // running on, then prints its name and what it answered (as told) or threw.
        void RunAs(int uid, string name, Func<object> call, Func<object, string> told)
        {
            object answer = null;
            Exception error = null;
            var thread = new Thread(() =>
            {
                if (uid != 0)
                    Android.OS.Binder.RestoreCallingIdentity((long)uid << 32);
                try
                {
                    answer = call();
                }
                catch (Exception e)
                {
                    error = (e as TargetInvocationException)?.InnerException ?? e;
                }
            }) { IsBackground = true, Name = uid == 0 ? "JavaBridge" : "Binder" };
            thread.Start();
            while (!thread.Join(0))
                Step();
            _Output.WriteLine("-- " + name + (error != null ? " threw " + error.Message : told(answer)));
        }

        static List<string> Words(string rest) =>
            Regex.Matches(rest, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();

        object Arg(string word, Type type)
        {
            if (type == typeof(string))
                return word;
            if (type == typeof(Android.Net.Uri))
                return Android.Net.Uri.Parse(word);
            if (type == typeof(Intent))
            {
                var intent = Sent(word);
                intent.MigrateExtraStreamToClipData();
                return intent;
            }
            if (type == typeof(Messenger))
                return new Messenger(new Handler(m => _Output.WriteLine("-- message: what=" + m.What + " arg1=" + m.Arg1 + (m.Obj == null ? "" : " obj=" + m.Obj)
                    + string.Concat(m.Data.KeySet().Select(k => " " + k + "=" + m.Data.Get(k))))));
            var pairs = word.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)).Where(p => p.Length == 2);
            if (type == typeof(Bundle))
            {
                var bundle = new Bundle();
                foreach (var p in pairs)
                    bundle.PutString(p[0], p[1]);
                return bundle;
            }
            if (type.GetConstructor(new[] { typeof(string) }) is ConstructorInfo parse && !type.IsPrimitive)
                return parse.Invoke(new object[] { word });
            if (typeof(Java.Lang.Object).IsAssignableFrom(type))
            {
                var fields = Activator.CreateInstance(type);
                foreach (var p in pairs)
                {
                    var field = type.GetProperties().FirstOrDefault(f => f.CanWrite && ((f.GetCustomAttribute<RegisterAttribute>()?.Name ?? f.Name) == p[0]));
                    field?.SetValue(fields, Arg(p[1], field.PropertyType));
                }
                return fields;
            }
            if (!type.IsArray)
                return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
            var items = word.Split(',', StringSplitOptions.RemoveEmptyEntries);
            var list = Array.CreateInstance(type.GetElementType(), items.Length);
            for (var i = 0; i < items.Length; i++)
                list.SetValue(Arg(items[i], type.GetElementType()), i);
            return list;
        }
    }
}
