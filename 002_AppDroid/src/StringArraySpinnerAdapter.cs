using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace App.Droid
{
	/// <summary>
	/// A spinner's adapter over a list of strings, each shown in the given item layout (the
	/// platform's spinner item when none is given).
	/// </summary>
	public static class StringArraySpinnerAdapter
	{
		public static ArrayAdapter<string> Create(Context context, IList<string> items)
		{
			return Create(context, Android.Resource.Layout.SimpleSpinnerItem, items);
		}

		public static ArrayAdapter<string> Create(Context context, int itemLayout, IList<string> items)
		{
			return new ArrayAdapter<string>(context, itemLayout, items);
		}
	}
}
