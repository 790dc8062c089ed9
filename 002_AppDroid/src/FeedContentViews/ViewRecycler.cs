/*
 * Pools detached views by a type string in three separate pools: plain views with an optional
 * numeric tag, recyclable views, and feed post views. Each Get removes and returns the most
 * recently recycled entry of that type, or null when none is pooled. The generic pool first looks
 * for an entry whose tag equals the requested one.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Core;

namespace App.Droid.FeedContentViews
{
	public class ViewRecycler
	{
		public class TaggedView {
			public Android.Views.View View;
			public long? Tag;
		}

		private readonly Dictionary<string, List<TaggedView>> _Generic =
			new Dictionary<string, List<TaggedView>>();
		
		private readonly Dictionary<string, List<IRecyclable>> _Recyclable= 
			new Dictionary<string, List<IRecyclable>>();

		private readonly Dictionary<string, List<IFeedPostView>> _Posts = 
			new Dictionary<string, List<IFeedPostView>>();

		public ViewRecycler()
		{

		}

		/// <summary>
		/// Scans from newest to oldest and takes the first entry whose tag equals the one asked
		/// for; untagged entries never match. With no tag, or no match, the newest entry is
		/// returned whatever its tag. For example, pool [A:3, B:7, C:none] returns A for tag 3 and
		/// C for tag 9.
		/// </summary>
		public View GetGenericViewForType(string type, long? tag = null)
		{
			List<TaggedView> views;
			if (_Generic.TryGetValue(type, out views) && views.Count > 0)
			{
				if (tag != null)
				{
					for (var i = views.Count - 1; i >= 0; i--)
					{
						var tagged = views [i];
						if (tagged.Tag != null) {
							var t = tagged.Tag;
							if (t == tag) {
								var use = views [i];
								views.RemoveAt (i);
								return use.View;
							}
						}
					}
				}
				var use2 = views [views.Count - 1];
				views.RemoveAt (views.Count - 1);
				return use2.View;
			}
			return null;
		}

		/// <summary>
		/// Entries are not deduplicated, so recycling the same view twice pools it twice.
		/// </summary>
		public void RecycleGenericViewWithType(string type, View v, long? tag = null)
		{
			if (!_Generic.ContainsKey(type))
			{
				_Generic.Add(type, new List<TaggedView>());
			}
			_Generic[type].Add(new TaggedView() { View = v, Tag = tag });
		}

		public IRecyclable GetCustomViewForType(string type)
		{
			List<IRecyclable> views;
			if (_Recyclable.TryGetValue(type, out views) && views.Count > 0)
			{
				var v = views[views.Count - 1];
				views.RemoveAt(views.Count - 1);
				return v;
			}
			return null;
		}

		/// <summary>
		/// OnRecycle runs before the view enters the pool, so a later Get returns an already-reset
		/// view.
		/// </summary>
		public void RecycleCustomViewWithType(string type, IRecyclable v)
		{
			v.OnRecycle();
			if (!_Recyclable.ContainsKey(type))
			{
				_Recyclable.Add(type, new List<IRecyclable>());
			}
			_Recyclable[type].Add(v);
		}

		public IFeedPostView GetPostViewForType(string type)
		{
			List<IFeedPostView> views;
			if (_Posts.TryGetValue(type, out views) && views.Count > 0)
			{
				var v = views[views.Count - 1];
				views.RemoveAt(views.Count - 1);
				return v;
			}
			return null;
		}

		/// <summary>
		/// Post views are pooled as they are; no hook is called on them here.
		/// </summary>
		public void RecyclePostViewWithType(string type, IFeedPostView v)
		{
			if (!_Posts.ContainsKey(type))
			{
				_Posts.Add(type, new List<IFeedPostView>());
			}
			_Posts[type].Add(v);
		}
	}
}
