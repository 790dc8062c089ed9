// Stand-in for Android.Views.LayoutInflater: builds the views a layout file describes. The file is
// res/layout/<name>.xml, <name> being what the app's Resource.Layout calls the id (see
// AppResourceFiles); each element becomes a view of its type (a widget by its short name, any other
// view by its full name), made with its (Context, IAttributeSet) constructor, so it takes its id,
// text and visibility from the element. A layout with no file yet inflates to an empty FrameLayout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly string[] _ShortNamePrefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        static readonly Dictionary<string, Type> _Types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        protected LayoutInflater(Context context)
        {
            Context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public virtual Context Context { get; }

        public virtual View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            return InflateLayout(AppResourceFiles.NameOf("Layout", resource), root, attachToRoot);
        }

        View InflateLayout(string name, ViewGroup root, bool attachToRoot)
        {
            var document = AppResourceFiles.Load("layout", name);
            View view;
            if (document == null)
            {
                // Android throws Resources.NotFoundException for a layout it does not have.
                view = new FrameLayout(Context);
            }
            else if (document.Root.Name.LocalName == "merge")
            {
                // Here a merge gives null without a root and adds its children even when
                // attachToRoot is false, while Android throws InflateException in both cases.
                if (root == null)
                    return null;
                AddChildren(document.Root, root);
                return root;
            }
            else
            {
                view = CreateView(document.Root, root);
            }
            if (root == null)
                return view;
            if (attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View CreateView(XElement element, ViewGroup parent)
        {
            var attrs = new XmlAttributeSet(element);
            View view;
            if (element.Name.LocalName == "include")
            {
                var layout = (string)element.Attribute("layout");
                var name = layout != null && layout.StartsWith("@layout/", StringComparison.Ordinal) ? layout.Substring(8) : null;
                view = InflateLayout(name, null, false);
                var id = AppResourceFiles.ResolveId(attrs.Value("id"));
                if (id != 0)
                    view.Id = id;
            }
            else
            {
                // An element whose type is not found becomes a FrameLayout when it has children
                // and a plain View otherwise, where Android throws InflateException.
                view = Instantiate(ViewType(element), attrs) ?? (element.HasElements ? new FrameLayout(Context, attrs) : new View(Context, attrs));
                if (view is ViewGroup group)
                    AddChildren(element, group);
                view.FinishInflate();
            }
            if (parent != null)
                view.LayoutParameters = parent.GenerateLayoutParams(attrs);
            return view;
        }

        void AddChildren(XElement element, ViewGroup parent)
        {
            foreach (var child in element.Elements())
            {
                // These elements are dropped here, while Android acts on them: requestFocus gives
                // the parent focus and tag sets a keyed tag on the parent.
                if (child.Name.LocalName == "requestFocus" || child.Name.LocalName == "tag")
                    continue;
                parent.AddView(CreateView(child, parent));
            }
        }

        View Instantiate(Type type, IAttributeSet attrs)
        {
            if (type == null || !typeof(View).IsAssignableFrom(type) || type.IsAbstract)
                return null;
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (withAttrs != null)
                return (View)withAttrs.Invoke(new object[] { Context, attrs });
            // Android needs the (Context, IAttributeSet) constructor and throws without it; here a
            // (Context) constructor is used instead and the attributes are applied after
            // construction.
            var plain = type.GetConstructor(new[] { typeof(Context) });
            if (plain == null)
                return null;
            var view = (View)plain.Invoke(new object[] { Context });
            view.ApplyAttributes(attrs);
            return view;
        }

        // A widget's short name ("TextView"), a view's full name ("App.Droid.BannerView", any case),
        // or <view class="...">; <fragment> holds its place with a FrameLayout.
        static Type ViewType(XElement element)
        {
            var name = element.Name.LocalName;
            if (name == "view")
                name = (string)element.Attribute("class") ?? name;
            if (name == "fragment")
                return typeof(FrameLayout);
            lock (_Types)
            {
                Type type;
                if (_Types.TryGetValue(name, out type))
                    return type;
                var candidates = name.Contains('.') ? new[] { name } : _ShortNamePrefixes.Select(p => p + name).ToArray();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                        continue;
                    type = AppResourceFiles.LoadableTypes(assembly).FirstOrDefault(t => candidates.Contains(t.FullName, StringComparer.OrdinalIgnoreCase));
                    if (type != null)
                        break;
                }
                _Types[name] = type;
                return type;
            }
        }

        // The attributes of one element of a layout file, by their local names ("id", "text"...).
        sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly List<XAttribute> _Attributes;

            public XmlAttributeSet(XElement element)
            {
                _Attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
            }

            public int AttributeCount => _Attributes.Count;

            public string GetAttributeName(int index) => _Attributes[index].Name.LocalName;

            public string GetAttributeValue(int index) => _Attributes[index].Value;

            public string Value(string name) => _Attributes.FirstOrDefault(a => a.Name.LocalName == name)?.Value;
        }
    }
}
