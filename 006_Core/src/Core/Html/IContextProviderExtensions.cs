/*
 * Turns an IContextProvider, which must in fact be an Activity or a Fragment, into the Android
 * objects that other helpers need. GetContext finds the hosting Activity and the other methods
 * build on it, except that a Fragment starts activities itself.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Concurrent;
using Android.App;
using Android.Content;

namespace Core.Html
{
    public static class IContextProviderExtensions
    {
        public static Activity GetContext<T>(this T nativeBinding)
            where T : IContextProvider
        {
            object o = nativeBinding;
            if (o is Activity)
                return (Activity)o;
            if (o is Fragment)
                return ((Fragment)o).Activity;
            // Any other implementer fails here, so the media picker and geolocator helpers fail
            // with it.
            throw new InvalidProgramException("Not a valid ContextProvider!");
        }

        public static void StartActivityForResult<T>(this T nativeBinding, Intent intent, int requestCode)
            where T : IContextProvider
        {
            object o = nativeBinding;
            // A Fragment starts the activity itself, so the result is delivered to the Fragment.
            if (o is Fragment)
            {
                ((Fragment)o).StartActivityForResult(intent, requestCode);
                return;
            }
            GetContext(nativeBinding).StartActivityForResult(intent, requestCode);
        }

        public static global::Xamarin.Media.MediaPicker GetMediaPicker<T>(this T nativeBinding)
            where T : IContextProvider
        {
            return new global::Xamarin.Media.MediaPicker(GetContext(nativeBinding));
        }

        public static global::Xamarin.Geolocation.Geolocator GetGeolocator<T>(this T nativeBinding)
            where T : IContextProvider
        {
            return new global::Xamarin.Geolocation.Geolocator(GetContext(nativeBinding));
        }
    }
}
