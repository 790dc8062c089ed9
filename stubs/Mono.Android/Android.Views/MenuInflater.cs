// Stand-in for Android.Views.MenuInflater: fills a menu with the items of a menu file
// (res/menu/<name>.xml, found as LayoutInflater finds layouts): each <item> with its id, title and
// whether it shows as an action in the action bar (showAsAction always or ifRoom).
using Android.Content;

namespace Android.Views
{
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context)
        {
        }

        public virtual void Inflate(int menuRes, IMenu menu)
        {
            var document = AppResourceFiles.Load("menu", AppResourceFiles.NameOf("Menu", menuRes));
            if (document == null || !(menu is Menu target))
                return;
            foreach (var item in document.Descendants())
            {
                if (item.Name.LocalName != "item")
                    continue;
                string id = null, title = null, show = "";
                foreach (var a in item.Attributes())
                {
                    if (a.Name.LocalName == "id") id = a.Value;
                    else if (a.Name.LocalName == "title") title = a.Value;
                    else if (a.Name.LocalName == "showAsAction") show = a.Value;
                }
                target.Add(AppResourceFiles.ResolveId(id), AppResourceFiles.ResolveText(title)).ShownAsAction = show.Contains("always") || show.Contains("ifRoom");
            }
        }
    }
}
