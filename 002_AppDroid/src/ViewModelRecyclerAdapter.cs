/*
 * Base RecyclerView adapter over a Core view model list that leaves view creation and binding to
 * subclasses. It subscribes to the view model's OnUpdate only while at least one data observer is
 * registered. On each update it tells every registered observer that the data changed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Core;
using Thread = System.Threading.Thread;

using HashSet = System.Collections.Generic.HashSet<string>;
using Dictionary = System.Collections.Generic.Dictionary<string, object>;
using List = System.Collections.Generic.List<string>;
using Android.Support.V7.Widget;

namespace App.Droid
{
    public abstract class ViewModelRecyclerAdapter<TModel> : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        protected readonly Core.ViewModelList<TModel> ViewModel;

        private readonly HashSet<RecyclerView.AdapterDataObserver> _Observers
            = new HashSet<RecyclerView.AdapterDataObserver>();

        protected ViewModelRecyclerAdapter(ViewModelList<TModel> model)
        {
            ViewModel = model;
        }

        public List<TModel> Items
        {
            get { return ViewModel.Items; }
        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        // The view model's updates are followed while anyone observes the adapter.
        public override void RegisterAdapterDataObserver(RecyclerView.AdapterDataObserver observer)
        {
            base.RegisterAdapterDataObserver(observer);
            lock (_Observers)
            {
                // The subscription happens only on the first observer, and the HashSet ignores a
                // repeated observer, so the handler is attached once.
                if (_Observers.Count == 0)
                    ViewModel.OnUpdate += OnUpdate;
                _Observers.Add(observer);
            }
        }

        public override void UnregisterAdapterDataObserver(RecyclerView.AdapterDataObserver observer)
        {
            base.UnregisterAdapterDataObserver(observer);
            lock (_Observers)
            {
                // Unsubscribing waits until the last known observer leaves, and removing an
                // unknown observer changes nothing.
                if (_Observers.Remove(observer) && _Observers.Count == 0)
                    ViewModel.OnUpdate -= OnUpdate;
            }
        }

        private void OnUpdate(object sender, EventArgs e)
        {
            lock (_Observers)
            {
                // Observers are notified under the same lock, so the set cannot change while it is
                // being walked.
                foreach (var observer in _Observers)
                {
                    observer.OnChanged();
                }
            }
        }
    }
}
