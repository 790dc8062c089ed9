/*
 * Base for view models that form a tree, whose children registered through RegisterViewModel
 * follow the parent through attach, detach, destroy and dispose. Attach attaches children before
 * the parent's OnAttach. Detach cancels the token and runs OnDetach before detaching children.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Core
{
	public abstract class ViewModel : IDisposable, IAttachable
	{
		public bool IsAttached { get; private set; }

		private CancellationTokenSource _AttachmentCancellationTokenSource = new CancellationTokenSource();
		protected CancellationToken AttachmentCancellationToken {
			get { return _AttachmentCancellationTokenSource.Token; }
		}

		private DispatchAdapter _Dispatcher;
		protected DispatchAdapter Dispatcher
		{
			get { return _Dispatcher ?? (_Dispatcher = new DispatchAdapter()); }
		}

		private readonly List<ViewModel> _ViewModels = new List<ViewModel> ();

		protected ViewModel()
		{
		}

		public void Attach ()
		{
			// A source cancelled by Detach cannot be reset, so each reattach gets a new one; code
			// holding the old token still sees it cancelled.
			if (_AttachmentCancellationTokenSource == null || _AttachmentCancellationTokenSource.IsCancellationRequested) {
				_AttachmentCancellationTokenSource = new CancellationTokenSource ();
			}

			foreach (var vm in _ViewModels) {
				vm.Attach ();
			}
			IsAttached = true;
			OnAttach ();
		}

		public void Detach()
		{
			_AttachmentCancellationTokenSource.Cancel ();

			OnDetach ();
			foreach (var vm in _ViewModels) {
				vm.Detach ();
			}
			IsAttached = false;
		}

		public void Destroy()
		{
			OnDestroy ();
			foreach (var vm in _ViewModels) {
				// Each child's own Destroy runs, so grandchildren are reached too.
				vm.Destroy ();
			}
		}

		protected virtual void OnAttach ()
		{
		}

		protected virtual void OnDetach ()
		{
		}

		protected virtual void OnDestroy ()
		{
		}

		protected void RegisterViewModel(ViewModel vm)
		{
			_ViewModels.Add (vm);
			// A child added to an already attached parent is attached at once, so it does not miss
			// the parent's Attach.
			if (IsAttached) {
				vm.Attach ();
			}
		}

		public void Dispose()
		{
			foreach (var vm in _ViewModels)
				vm.Dispose();
	
			_ViewModels.Clear();
		}
	}
}
