using System.Collections.Generic;
using Android.Content;
using Android.Widget;

namespace App.Droid
{
	/// <summary>
	/// The adapter of a spinner that offers a list of strings, one item view a string (the
	/// platform's spinner item unless a layout is given).
	/// </summary>
	public static class StringArraySpinnerAdapter
	{
		public static ArrayAdapter<string> Create(Context context, IList<string> items)
		{
			return Create(context, Android.Resource.Layout.SimpleSpinnerItem, items);
		}

		public static ArrayAdapter<string> Create(Context context, int layout, IList<string> items)
		{
			return new ArrayAdapter<string>(context, layout, items);
		}
	}
}
