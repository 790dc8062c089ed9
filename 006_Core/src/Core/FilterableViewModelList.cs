/*
 * Filters and sorts a view model's item list away from the calling thread, with subclasses
 * supplying the source sets, the match test and an optional sort order. Setting FilterText or
 * calling InvalidateData starts ApplyFilter, which cancels any run in progress and runs DoFilter
 * on a worker thread with a fresh token. DoFilter picks a base set, keeps the items FilterItem
 * accepts, and sorts them with GetComparer's result when a filter was applied. Only the newest run
 * that wasn't cancelled assigns Items and records the filter it applied.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Core;
using Core.App;
using Core.Model;
using Core.Util;

namespace Core
{
    public abstract class FilterableViewModelList<TModel> : ViewModelList<TModel>
    {
        /// <summary>
        /// Filters shorter than this count as no filter, which shows InitialVisibleItems unsorted.
        /// </summary>
        protected int MinFilterLength = 1;

        // Once the filter length gets past this value, the initial filter won't be re-applied
        protected int ApplySubfilterAfterLength = 2;

        /// <summary>
        /// Guards the cancellation source, Items and _AppliedFilter between the caller and the
        /// worker runs.
        /// </summary>
        readonly object SyncLock = new object();

        string _FilterText;
        /// <summary>
        /// Filter text of the last completed run, or null when that run had no filter; DoFilter
        /// uses it to decide whether Items can be refined.
        /// </summary>
        string _AppliedFilter;

        CancellationTokenSource _FilterCancellationSource = new CancellationTokenSource();

        public FilterableViewModelList( List<TModel> items = null)
            : base(items)
        {
        }

        /// <summary>
        /// Set the filter text via this list.
        /// </summary>
        public string FilterText
        {
            set {
                _FilterText = value;
                ApplyFilter();
            }
        }

        protected virtual void InvalidateData()
        {
            ApplyFilter();
        }

        protected abstract bool FilterItem(string filter, TModel item);
        protected virtual Comparer<TModel> GetComparer(string filter)
        {
            return null;
        }

        protected async void ApplyFilter()
        {
            string filter = this._FilterText;
            bool appliedFilter = false;

            CancellationToken token;
            lock (SyncLock)
            {
                // Cancelling the old source makes an earlier run stop at its next token check, or
                // fail the check before it assigns its result.
                this._FilterCancellationSource.Cancel();
                this._FilterCancellationSource = new CancellationTokenSource();
                token = this._FilterCancellationSource.Token;
            }

            try
            {
                var result = await Task.Run(() => DoFilter(filter, token, ref appliedFilter), token);
                lock (SyncLock)
                {
                    // Checked under the lock so that a run superseded while it was filtering
                    // cannot overwrite newer results.
                    token.ThrowIfCancellationRequested();
                    this.Items = result;
                    this._AppliedFilter = appliedFilter ? filter : null;
                }
            }
            catch (OperationCanceledException)
            {
                // Do nothing
            }
            catch (Exception e)
            {
                Core.Logger.WriteLine("FATAL FAILURE PROCESSING FILTER: {0}", e);
            }
        }

        private List<TModel> DoFilter(string filter, CancellationToken token, ref bool appliedFilter)
        {
            token.ThrowIfCancellationRequested();

            // Use the appropriate base set of contacts
            IEnumerable<TModel> items;
            lock (SyncLock)
            {
                // Items are refined when the new filter contains the applied one and is longer
                // than ApplySubfilterAfterLength. After "ann", typing "anna" filters Items, but
                // after "a", typing "an" (length 2) searches AllItems again.
                if (filter != null && filter.Length >= MinFilterLength && _AppliedFilter != null && filter.Contains(_AppliedFilter) && filter.Length > ApplySubfilterAfterLength)
                {
                    items = this.Items;
                }
                else if (filter != null && filter.Length >= MinFilterLength)
                {
                    items = this.AllItems;
                }
                else
                {
                    items = this.InitialVisibleItems;
                }
            }

            token.ThrowIfCancellationRequested();

            // Apply the filter
            List<TModel> results;
            if (filter != null && filter.Length >= MinFilterLength)
            {
                results = new List<TModel>();
                foreach (TModel contact in items)
                {
                    token.ThrowIfCancellationRequested();
                    if (this.FilterItem(filter, contact))
                    {
                        results.Add(contact);
                    }
                }
                appliedFilter = true;
            }
            else
            {
                results = new List<TModel>();
                foreach (TModel contact in items)
                {
                    results.Add(contact);
                }
            }

            // Sort results
            if (appliedFilter)
            {
                var comparer = this.GetComparer(filter);
                if (comparer != null)
                {
                    results.Sort(comparer);
                }
            }

            return results;
        }

        public abstract IEnumerable<TModel> AllItems { get; }
        public abstract IEnumerable<TModel> InitialVisibleItems { get; }
    }

}
