using Android.Widget;

namespace App.Droid
{
	public static class ListViewExtensions
	{
		/// <summary>
		/// Binds the rows on screen again, each into the view it already shows, through the list's
		/// adapter (header rows included, as the list counts them).
		/// </summary>
		public static void RefreshVisibleRows(this ListView listView)
		{
			var adapter = listView.Adapter;
			if (adapter == null)
				return;
			var first = listView.FirstVisiblePosition;
			for (var i = 0; i < listView.ChildCount && first + i < adapter.Count; i++)
				adapter.GetView(first + i, listView.GetChildAt(i), listView);
		}
	}
}
