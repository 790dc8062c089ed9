/*
 * Supplies direct-share targets to the system chooser by reading recent feeds from the app's
 * content provider and turning each row into a chooser target whose extras carry that feed's row
 * id.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Net;
using Android.Service.Chooser;
using Android.Graphics.Drawables;
using System.Collections.Generic;
using Android.Views;
using Android.Database;
using Core.Model;

namespace App.Droid
{
    [global::Android.Runtime.Register("zaldaria.omlet.DirectShareService")]
    [global::Android.App.Service(Label="@string/app_name", Permission="android.permission.BIND_CHOOSER_TARGET_SERVICE")]
    [global::Android.App.IntentFilter(new string[]{ "android.service.chooser.ChooserTargetService" })]
    public class DirectShareService : ChooserTargetService
    {
        public DirectShareService()
        {
        }

        public override System.Collections.Generic.IList<ChooserTarget> OnGetChooserTargets(ComponentName targetActivityName, IntentFilter matchedFilter)
        {
            var directoryUri = OSMContentProvider.UriForDirectory(OSMContentProvider.Provided.Feeds);
            var projection = new [] { 
                "id",
                "identifier",
                "name",
                "thumbnailHash"
            };

            // Only rows whose kind column is null are read, and the LIMIT clause rides on the sort
            // order, so at most ten rows come back, newest renderableTime first; the column
            // indexes below follow the projection order.
            var cursor = ContentResolver.Query (directoryUri, projection, "kind is null", null, "renderableTime DESC LIMIT 10");
            // Every target gets this same score, so this service ranks none of them above another.
            float rating = 0.5f;
            var targets = new List<ChooserTarget>();
            try
            {
                while (cursor.MoveToNext())
                {
                    long feedId = cursor.GetLong(0);
                    string id = cursor.GetString(1);
                    string name = cursor.GetString(2);
                    // A stored thumbnail hash is turned into a blob URI from the provider for the
                    // icon; when it is null, a default image file derived from the feed identifier
                    // is used instead.
                    byte[] bytes = cursor.GetBlob(3);
                    Icon icon;
                    if (bytes != null)
                        icon = Icon.CreateWithContentUri(OSMContentProvider.UriForBlob(bytes));
                    else
                    {
                        var fname = Core.FeedUtils.DefaultFeedImage(id);
                        icon = Icon.CreateWithFilePath(fname);
                    }

                    var extras = new Bundle();
                    extras.PutLong("directFeedId", feedId);

                    targets.Add(new ChooserTarget(name, icon, rating, targetActivityName, extras));
                }
            }
            finally
            {
                // Closing in finally frees the cursor even if reading a row throws.
                cursor.Close();
            }
            return targets;
        }
    }
}
