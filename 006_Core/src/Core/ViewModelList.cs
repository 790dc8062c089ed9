using System;
using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// A view model holding the list a screen binds (the app's ViewModelListAdapter and
	/// ViewModelRecyclerAdapter read Items); setting Items raises OnUpdate on the UI thread so
	/// the screen redraws.
	/// </summary>
	public class ViewModelList<TModel> : ViewModel
	{
		List<TModel> _Items;

		public event EventHandler OnUpdate;

		public ViewModelList(List<TModel> items = null)
		{
			_Items = items ?? new List<TModel>();
		}

		public List<TModel> Items
		{
			get { return _Items; }
			set {
				_Items = value ?? new List<TModel>();
				Dispatcher.Invoke(() => {
					var handler = OnUpdate;
					if (handler != null)
						handler(this, EventArgs.Empty);
				});
			}
		}

		/// <summary>
		/// Appends the item: a new list with it at the end takes the place of Items (the screen
		/// is told as for any new list).
		/// </summary>
		public void Add(TModel item)
		{
			var items = new List<TModel>(_Items);
			items.Add(item);
			Items = items;
		}
	}
}
