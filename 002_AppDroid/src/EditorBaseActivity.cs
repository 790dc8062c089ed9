using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Editor;
using Core;
using Core.Editor;
using RectangleF = System.Drawing.RectangleF;

namespace App.Droid
{
    /// <summary>
    /// Base of the picture editor's tools (stickers, text, meme, drawing). EditorHubActivity
    /// starts a tool with the canvas as JSON under EditorHubActivity.ExtraCanvasJson; the tool
    /// shows it in its editing mode above a toolbar of its buttons, with undo and redo, and
    /// SendEdits (Done) hands the edited canvas back the same way. Back leaves it unchanged.
    /// </summary>
    public abstract class EditorBaseActivity : BaseSherlockActivity, IEditorApp
    {
        public static readonly int ToolbarButtonSize = PlatformUtils.ConvertDipToPix(48);

        /// <summary>
        /// Stretchable space put between toolbar buttons, so the buttons spread over the
        /// toolbar's width.
        /// </summary>
        public class ButtonSpacerView : View
        {
            public ButtonSpacerView(Context context)
                : base(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(0, 1, 1f);
            }
        }

        readonly CanvasBaseView.EditMode _EditMode;
        protected EditorCanvasView _EditorCanvasView;
        LinearLayout _Toolbar;
        View _UndoButton;
        View _RedoButton;
        bool _HistoryEnabled = true;

        protected EditorBaseActivity(CanvasBaseView.EditMode editMode)
        {
            _EditMode = editMode;
        }

        /// <summary>Whether the undo and redo buttons are offered.</summary>
        protected bool HistoryEnabled
        {
            get { return _HistoryEnabled; }
            set
            {
                _HistoryEnabled = value;
                UpdateHistoryButtons();
            }
        }

        public ICanvas EditorCanvas
        {
            get { return _EditorCanvasView; }
        }

        public RectangleF CanvasViewport
        {
            get { return _EditorCanvasView.Viewport; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.EditorFrame);

            // A tool that is created again gets back the canvas it had, else the hub's.
            string json = null;
            if (savedInstanceState != null)
            {
                json = savedInstanceState.GetString(EditorHubActivity.ExtraCanvasJson);
            }
            json = json ?? Intent.GetStringExtra(EditorHubActivity.ExtraCanvasJson);

            _EditorCanvasView = new EditorCanvasView(this, CanvasData.LoadData(json));
            _EditorCanvasView.SetEditingMode(_EditMode);
            _EditorCanvasView.CanvasBase.UpdateDelegate += OnCanvasUpdated;
            var container = FindViewById<FrameLayout>(Resource.Id.editorCanvasContainer);
            container.AddView(_EditorCanvasView, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

            _Toolbar = FindViewById<LinearLayout>(Resource.Id.editorApps);
            _Toolbar.AddView(new ButtonSpacerView(this));

            _UndoButton = FindViewById(Resource.Id.undo);
            _UndoButton.Click += UndoClicked;
            _RedoButton = FindViewById(Resource.Id.redo);
            _RedoButton.Click += RedoClicked;
            UpdateHistoryButtons();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_EditorCanvasView != null)
            {
                _EditorCanvasView.CanvasBase.UpdateDelegate -= OnCanvasUpdated;
                _UndoButton.Click -= UndoClicked;
                _RedoButton.Click -= RedoClicked;
                _EditorCanvasView.Dispose();
                _EditorCanvasView = null;
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(EditorHubActivity.ExtraCanvasJson, _EditorCanvasView.CanvasData().SerializeData());
        }

        protected void AddToolBarButton(View button)
        {
            button.LayoutParameters = new LinearLayout.LayoutParams(ToolbarButtonSize, ToolbarButtonSize);
            _Toolbar.AddView(button);
            _Toolbar.AddView(new ButtonSpacerView(this));
        }

        /// <summary>
        /// Called on every change of the canvas (and by a tool with null arguments to set its
        /// buttons up): keeps undo and redo in step with the history.
        /// </summary>
        protected virtual void OnCanvasUpdated(object o, CanvasBaseView.CanvasUpdateEventArgs e)
        {
            UpdateHistoryButtons();
        }

        void UpdateHistoryButtons()
        {
            if (_UndoButton == null)
            {
                return;
            }
            var visibility = _HistoryEnabled ? ViewStates.Visible : ViewStates.Gone;
            _UndoButton.Visibility = visibility;
            _RedoButton.Visibility = visibility;
            _UndoButton.Enabled = this.CanUndo();
            _RedoButton.Enabled = this.CanRedo();
        }

        void UndoClicked(object sender, EventArgs e)
        {
            this.Undo();
        }

        void RedoClicked(object sender, EventArgs e)
        {
            this.Redo();
        }

        /// <summary>Hands the edited canvas back to the hub and closes the tool.</summary>
        protected void SendEdits()
        {
            var result = new Intent();
            result.PutExtra(EditorHubActivity.ExtraCanvasJson, _EditorCanvasView.CanvasData().SerializeData());
            SetResult(Result.Ok, result);
            Finish();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.editor, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;
                case Resource.Id.menu_done:
                    SendEdits();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            SetResult(Result.Canceled);
            base.OnBackPressed();
        }

        public override void Finish()
        {
            base.Finish();
            // Going between the hub and its tools is not animated, as in the hub.
            OverridePendingTransition(0, 0);
        }
    }
}
