using Android.Widget;
using System;
using Core;
using Android.Database;
using System.Collections.Generic;
using System.Linq;
using Android.Views;

namespace App.Droid
{
    /// <summary>
    /// Base adapter for view model list
    /// </summary>
    /// <typeparam name="TModel">Model that is the data of the list in view model</typeparam>
    public abstract class ViewModelListAdapter<TModel> : BaseAdapter
    {
        #region Private Variables

        /// <summary>
        /// Observers are kept in a set, so adding the same one twice has no effect. Access is
        /// locked because OnUpdate iterates it.
        /// </summary>
        private readonly HashSet<DataSetObserver> _Observers = new HashSet<DataSetObserver>();
        protected readonly ViewModelList<TModel> ViewModel;

        #endregion

        #region Public Properties

        #region Header View

        /// <summary>
        /// Gets/sets header view count. This is the amount of views that are
        /// in the list before the items.
        /// </summary>
        public int HeaderViewCount { get; set;}

        /// <summary>
        /// Translate list position to items position by removing 
        /// the header view count from the list position.
        /// If you use count from the view model, use this to get
        /// the actual position in the container.
        /// </summary>
        /// <param name="listPosition">List positiona</param>
        /// <returns>Items position</returns>
        public int TranslatePosition(int listPosition)
        {
            // Positions inside the header range give negative results, so callers must check for
            // this before indexing Items.
            return listPosition - HeaderViewCount;
        }

        #endregion

        public virtual List<TModel> Items
        {
            get
            {
                return ViewModel.Items;
            }
        }

        #endregion

        #region Public Operations

        protected ViewModelListAdapter(ViewModelList<TModel> model)
        {
            ViewModel = model;
        }

        public override bool AreAllItemsEnabled()
        {
            return true;
        }

        public override bool IsEnabled(int position)
        {
            return true;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns no Java object; subclasses read Items through TranslatePosition instead.
            return null;
        }

        public override long GetItemId(int position)
        {
            // Ids are just positions, which matches HasStableIds being false.
            return position;
        }

        public override int GetItemViewType(int position)
        {
            return 0;
        }

        public override int ViewTypeCount
        {
            get
            {
                return 1;
            }
        }

        #endregion

        public override void RegisterDataSetObserver(DataSetObserver observer)
        {
            lock (_Observers)
            {
                if (_Observers.Count == 0)
                    ViewModel.OnUpdate += OnUpdate;
                _Observers.Add(observer);
            }
        }

        public override void UnregisterDataSetObserver(DataSetObserver observer)
        {
            lock (_Observers)
            {
                if (_Observers.Remove(observer) && _Observers.Count == 0)
                    ViewModel.OnUpdate -= OnUpdate;
            }
        }

        #region Private Operations

        /// <summary>
        /// Notifies every stored observer of a data change while holding the lock.
        /// </summary>
        void OnUpdate(object sender, EventArgs e)
        {
            lock (_Observers)
            {
                foreach (var observer in _Observers)
                {
                    observer.OnChanged();
                }
            }
        }

        #endregion


        public override int Count
        {
            get
            {
                // Header views are not counted here. A list that shows headers has to add
                // HeaderViewCount itself.
                return Items.Count;
            }
        }

        /// <summary>
        /// Gets view for the given position
        /// </summary>
        /// <param name="position">Position</param>
        /// <param name="convertView">Convert view, null if new item</param>
        /// <param name="parent">Parent</param>
        public abstract override View GetView(int position, View convertView, ViewGroup parent);

        public override bool HasStableIds
        {
            get
            {
                return false;
            }
        }

        public override bool IsEmpty
        {
            get
            {
                return Items.Count == 0;
            }
        }
    }
}
