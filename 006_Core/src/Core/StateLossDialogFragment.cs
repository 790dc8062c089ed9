using Android.App;

namespace Core
{
	/// <summary>
	/// A dialog fragment that is shown and taken down allowing state loss, so a dialog dispatched
	/// after its activity saved its state neither throws nor lingers. HideDialog takes it down;
	/// unless stillShowWhenPause is set, it also goes when its activity pauses. PlatformBinding's
	/// dialogs and the app's pickers (ColorPicker, FontPicker, EditorHubActivity) derive from it.
	/// </summary>
	public class StateLossDialogFragment : DialogFragment
	{
		protected bool stillShowWhenPause;

		public override void Show(FragmentManager manager, string tag)
		{
			manager.BeginTransaction().Add(this, tag).CommitAllowingStateLoss();
		}

		public virtual void HideDialog()
		{
			if (FragmentManager != null)
				DismissAllowingStateLoss();
		}

		public override void OnPause()
		{
			base.OnPause();
			if (!stillShowWhenPause)
				HideDialog();
		}
	}
}
