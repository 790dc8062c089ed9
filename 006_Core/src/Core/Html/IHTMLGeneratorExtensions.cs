/*
 * Dispatches a DdxMessage from the page to a method on the generator, found by reflection from the
 * message's Type name. The method must carry DdxBridgedAttribute, and its parameter count decides
 * how JsonData is decoded.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;

using Android.Media;
using Android.Webkit;
using TitaniumBridgeDecorationAttribute = Android.Webkit.JavascriptInterfaceAttribute;

namespace Core.Html
{
    [SuppressMessage ("Microsoft.Usage", "CA2242:TestForNaNCorrectly", Justification="I love NaN magic!")]
    public static class IHTMLGeneratorExtensions
    {
        private static string LoadPlatformDdx()
        {
			if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.IceCreamSandwich)
                return CommonUtils.ReadAsString(PlatformUtils.GetScreenResourceStream("Scaffolding/Droid_DDX2.js"));
            return CommonUtils.ReadAsString(PlatformUtils.GetScreenResourceStream("Scaffolding/Droid_DDX.js"));

        }

        /// <summary>
        /// Shared empty argument array for handlers without parameters, so no array is allocated
        /// per call.
        /// </summary>
        private static readonly object[] _DdxArgs0 = new object[0];

        public static void ReflectiveRoute(this IHtmlGenerator generator, DdxMessage message)
        {
            var l = generator.GetType();
            var m = l.GetMethod(message.Type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            if (m == null)
            {
                Logger.WriteLine("Missing event handler {0} on type {1}", message.Type, l);
                return;
            }
            // Methods without the attribute are refused, so the page can reach only methods marked
            // for it.
            if (m.GetCustomAttribute(typeof(DdxBridgedAttribute), true) == null)
            {
                Logger.WriteLine("Method needs tagging handler {0} on type {1}", message.Type, l);
                return;
            }
            var mp = m.GetParameters();

            // With one parameter, JsonData is the argument; for example, '{"x":1}' is deserialised
            // to that parameter's type. With two, JsonData is a DdxCallbackRequest: its Token is
            // passed first and its Arg is deserialised to the second parameter's type.
            switch (mp.Length)
            {
                case 0:
                    m.Invoke(generator, _DdxArgs0);
                    break;
                case 1:
                    var a0 = JsonUtils.DeserializeObject(message.JsonData, mp[0].ParameterType);
                    m.Invoke(generator, new object[] { a0 });
                    break;
                case 2:
                    var callback = JsonUtils.DeserializeObject<DdxCallbackRequest>(message.JsonData);
                    var a1 = JsonUtils.DeserializeObject(callback.Arg, mp[1].ParameterType);
                    m.Invoke(generator, new object[] { callback.Token, a1 });
                    break;
                // Handlers with three or more parameters are only logged, never invoked.
                default:
                    Logger.WriteLine("Too many args: Missing event handler {0} on type {1}", message.Type, l);
                    break;
            }
        }
    }
}
