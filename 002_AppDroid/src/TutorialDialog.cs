/*
 * Shows a borderless, undimmed dialog with an arrow, title and message that points at an on-screen
 * view, used for one-time tutorial hints. ShowOneTimeDialog is the entry point: it refuses while
 * another tutorial dialog is showing, resolves the text for the tag, and skips tags already
 * recorded as shown in preferences. It then either positions the dialog at once or waits for the
 * view's next global layout when the view has no size yet. ShowDialogForView stores the view's
 * window position and the texts in fields before Show(), and OnCreate, which runs on the first
 * Show, reads them to place the arrow and message. A static list of showing tags and a static map
 * of pending layout callbacks are shared by all instances.
 */
using System;
using System.Drawing;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Point = System.Drawing.Point;
using Color = Android.Graphics.Color;

namespace App.Droid
{
    public class TutorialDialog : Dialog
    {
        /// <summary>
        /// Name of the preferences store that holds a "showed:&lt;tag&gt;" boolean per
        /// OneTimeDialog value.
        /// </summary>
        const string PreferencesTutorial = "tutorial";

        #region Enumerations
        /// <summary>
        /// Tags that select both the default localized texts and the shown-once preference key;
        /// Others has empty default texts.
        /// </summary>
        public enum OneTimeDialog
        {
            AddNewContact,
            StartNewChat,
            StartNewChatFeedList,
            OpenAppDrawer,
            OpenSlidingMenu,
            Others,
        }

        /// <summary>
        /// The NoArrow variants use the same vertical placement as their arrow counterparts, but
        /// OnCreate leaves both arrows hidden for them.
        /// </summary>
        public enum DialogLocation
        {
            BelowView,
            BelowViewNoArrow,
            AboveView,
            AboveViewNoArrow,
        }
        #endregion

        #region Instance members
        Context _Context;

        TextView _MessageTitleTextView;
        TextView _MessageTextView;

        View _TriangleUpView;
        View _TriangleDownView;
        RelativeLayout _DialogContainerLayout;
        LinearLayout _MessageContainerLayout;

        string _DisplayText;
        string _DisplayTitle;

        Point _ReferenceViewPosition;
        Point _DialogPosition;

        public TutorialDialog(Context context)
            : base(context)
        {
            _Context = context;
            // The window feature must be requested before content is set, which happens later in
            // OnCreate.
            RequestWindowFeature((int) WindowFeatures.NoTitle);

            _ReferenceViewPosition = new Point();
            _DialogPosition = new Point();
            _ReferenceViewBounds = new RectF();
        }

        /// <summary>
        /// Estimated dialog height in pixels, used to lift the dialog above its view. It adds
        /// arrow, title line, two text lines and corner padding in dp, with the text parts scaled
        /// by font scale. At font scale 1.0 this is 24 + 22 + 40 + 24 = 110 dp before conversion.
        /// </summary>
        int _DefaultYOffsetForShowAboveView
        {
            get
            {
                return Core.PlatformUtils.ConvertDipToPix(24 // Arrow height
                        + (int) (22 * Core.PlatformUtils.FontScale) // Title height
                        + (int) (40d * Core.PlatformUtils.FontScale) // text's 2 lines lay out height roughly equals to 40sp
                        + 24 // 24dp, extra height for rounded corner
                );
            }
        }

        /// <summary>
        /// Screen width less 81 dp, capped at 320 dp. For example, if ConvertDipToPix tripled its
        /// input, a 1080 px screen would give 1080 - 243 = 837, which is below the 960 cap, so the
        /// result is 837.
        /// </summary>
        int _MaxMessageWidth
        {
            get
            {
                int width = ScreenWidth - Core.PlatformUtils.ConvertDipToPix(81);
                return width > Core.PlatformUtils.ConvertDipToPix(320) ? Core.PlatformUtils.ConvertDipToPix(320) : width;
            }
        }


        /// <summary>
        /// Relies on ShowDialogForView having already set the location, reference view, position
        /// and texts, since they are read here during the first Show().
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.dialog_showview);

            // Window appearance
            Window.SetBackgroundDrawableResource (global::Android.Resource.Color.Transparent);
            Window.Attributes.DimAmount = 0.0f; // We don't want to dim background
            Window.Attributes.WindowAnimations = Resource.Style.TutorialDialogAnimation;

            // A full-width window lets the left margins set in PositionArrow and PositionMessage
            // line up with the view's window X.
            Window.Attributes.Width = ViewGroup.LayoutParams.MatchParent;

            // disable touch event outside dialog
            SetCanceledOnTouchOutside(false);


            // granular controls
            _MessageTitleTextView = FindViewById<TextView>(Resource.Id.tutorial_message_title);
            _MessageTextView = FindViewById<TextView>(Resource.Id.tutorial_message);
            _TriangleUpView = FindViewById<View>(Resource.Id.tutorial_triangle_up_layout);
            _TriangleDownView = FindViewById<View>(Resource.Id.tutorial_triangle_down_layout);
            _MessageContainerLayout = FindViewById<LinearLayout>(Resource.Id.tutorial_message_container_layout);

            _DialogContainerLayout = FindViewById<RelativeLayout>(Resource.Id.dialog_showview_container_layout);

            // Both arrows start hidden; only BelowView shows the up arrow and only AboveView the
            // down arrow.
            _TriangleDownView.Visibility = ViewStates.Gone;
            _TriangleUpView.Visibility = ViewStates.Gone;
            if (_DialogLocation == DialogLocation.BelowView)
                _TriangleUpView.Visibility = ViewStates.Visible;
            else if (_DialogLocation == DialogLocation.AboveView)
                _TriangleDownView.Visibility = ViewStates.Visible;
    
            // Tapping anywhere in the container dismisses, and Dismiss also clears this dialog's
            // tag from the showing list.
            _DialogContainerLayout.Click += delegate {
                Dismiss();
            };


            _MessageTitleTextView.SetMaxWidth(_MaxMessageWidth);
            _MessageTextView.SetMaxWidth(_MaxMessageWidth);

            // Layout
            PositionArrow();
            // Must follow PositionArrow, since it reads the ArrowPositionX set there.
            PositionMessage();

            _MessageTextView.Text = _DisplayText;
            _MessageTitleTextView.Text = _DisplayTitle;
        }

        /// <summary>
        /// Returning true consumes the key; all other keys get the default handling.
        /// </summary>
        public override bool OnKeyDown(Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            // Disable sliding menu event to avoid some bugs
            if (keyCode == Keycode.Menu)
                return true;
                
            return base.OnKeyDown (keyCode, e);
        }

        public override void Dismiss()
        {
            // Removing the tag lets ShowOneTimeDialog show another dialog, since it refuses while
            // the list holds any tag.
            _ShowingDialogs.Remove(_OneTimeDialogTag);

            base.Dismiss();
        }

        /// <summary>
        /// Pins the window to the top-left and sets only its Y, shifted up by the decor view
        /// height; horizontal placement comes from the full-width window and the layout margins.
        /// </summary>
        public void ShowAtPosition(Point point)
        {
            WindowManagerLayoutParams layoutParam = Window.Attributes;
            layoutParam.Gravity = GravityFlags.Left | GravityFlags.Top;

            layoutParam.Y = point.Y - Window.DecorView.Height;

            Show();
        }
            
        void ShowBelowView()
        {
            _DialogPosition.X = _ReferenceViewPosition.X;
            // The dialog's top starts at the reference view's bottom edge.
            _DialogPosition.Y = _ReferenceViewPosition.Y + _ReferenceView.Height;

            ShowAtPosition(_DialogPosition);
        }

        void ShowAboveView()
        {
            _DialogPosition.X = _ReferenceViewPosition.X;
            // Moved up by the estimated dialog height so the dialog ends near the view's top.
            _DialogPosition.Y = _ReferenceViewPosition.Y - _DefaultYOffsetForShowAboveView;
            ShowAtPosition (_DialogPosition);
        }

        /// <summary>
        /// Holds one pending global-layout handler per view, shared across instances. TryAdd
        /// refuses a second handler for the same view until the first has run and removed itself.
        /// </summary>
        private static readonly ConcurrentDictionary<View, EventHandler> _RegisteredCallbacks = new ConcurrentDictionary<View, EventHandler>();

        View _ReferenceView;
        RectF _ReferenceViewBounds;

        OneTimeDialog _OneTimeDialogTag;
        DialogLocation _DialogLocation;

        /// <summary>
        /// Tags of dialogs between ShowDialogForView and Dismiss, shared by all instances.
        /// </summary>
        private static List<OneTimeDialog> _ShowingDialogs = new List<OneTimeDialog>();
        public void ShowDialogForView(DialogLocation location, View view, string title, string message,
            OneTimeDialog dialogTag = OneTimeDialog.Others, int offsetX = 0, int offsetY = 0)
        {
            _OneTimeDialogTag = dialogTag;
            // Added before Show so ShowOneTimeDialog sees it at once; Dismiss removes it.
            _ShowingDialogs.Add(_OneTimeDialogTag);

            _DialogLocation = location;
            _ReferenceView = view;
            _DisplayTitle = title;
            _DisplayText = message;

            int[] loc = new int[2];

            // Location in window contains the position of the window, these position
            // values are returned, and needed to show the tutorial in different windows.
            _ReferenceView.GetLocationInWindow(loc);
            _ReferenceViewPosition.X = loc[0] + offsetX;
            _ReferenceViewPosition.Y = loc[1] - GetStatusBarHeight(_ReferenceView) + offsetY;

            _ReferenceViewBounds = new RectF(_ReferenceViewPosition.X, 
                _ReferenceViewPosition.Y, _ReferenceViewPosition.X + _ReferenceView.Width,
                    _ReferenceViewPosition.Y + _ReferenceView.Height);

            // Arrow and no-arrow variants share the same placement path.
            if (location == DialogLocation.BelowView || location == DialogLocation.BelowViewNoArrow)
                ShowBelowView();
            else if (location == DialogLocation.AboveView || location == DialogLocation.AboveViewNoArrow)
                ShowAboveView();
        }

        void PositionDialog()
        {
            _DialogContainerLayout.SetY(_DialogPosition.Y);
        }
        #endregion

        #region Layout

        int ArrowPositionX;

        void PositionArrow()
        {            
            RelativeLayout.LayoutParams upLp = (RelativeLayout.LayoutParams) _TriangleUpView.LayoutParameters;
            RelativeLayout.LayoutParams downLp = (RelativeLayout.LayoutParams) _TriangleDownView.LayoutParameters;

            // Position arrow at middle of view
            int arrowPosition = _ReferenceViewPosition.X + (_ReferenceView.Width - upLp.Width)/2;

            // Stored for PositionMessage. For example, a view at X 100 that is 200 wide, with an
            // arrow 40 wide, gives 100 + (200 - 40) / 2 = 180.
            ArrowPositionX = arrowPosition;

            upLp.LeftMargin = arrowPosition;
            downLp.LeftMargin = arrowPosition;
        }

        void PositionMessage()
        {
            RelativeLayout.LayoutParams lp = (RelativeLayout.LayoutParams) _MessageContainerLayout.LayoutParameters;

            // Places the message by the arrow's X in three bands. Past 60% of screen width it
            // aligns right with a 4 dp margin; between 40% and 60% it is centred. Below 40% it is
            // indented to the view's X, but by at least 4 dp. On a 1000 px screen, an arrow at 700
            // aligns right and one at 500 centres.
            if (ArrowPositionX > ScreenWidth * 0.6)
            {
                lp.AddRule(LayoutRules.AlignParentRight);
                lp.RightMargin = Core.PlatformUtils.ConvertDipToPix(4);
            }
            else if (ArrowPositionX <= ScreenWidth * 0.6 && ArrowPositionX >= ScreenWidth * 0.4)
                lp.AddRule(LayoutRules.CenterHorizontal);
            else
                // Align message to arrow if arrow is near to left
                lp.LeftMargin = _ReferenceViewPosition.X < Core.PlatformUtils.ConvertDipToPix(4)
                    ? Core.PlatformUtils.ConvertDipToPix(4) : _ReferenceViewPosition.X;
        }

        int ScreenWidth
        {
            get
            {
                return Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels;
            }
        }

        /// <summary>
        /// The top of the visible display frame, which is subtracted from window coordinates to get
        /// the view's position below the status bar area.
        /// </summary>
        int GetStatusBarHeight(View view)
        {
            Rect rect = new Rect();
            view.GetWindowVisibleDisplayFrame(rect);
            return rect.Top;
        }
        #endregion


        #region Some utility functions
        /// <summary>
        /// Static so LocalizedTitle and LocalizedMessage can read it; ShowOneTimeDialog sets it
        /// just before using them.
        /// </summary>
        static OneTimeDialog _CurrentOneTimeDialog;

        static string LocalizedTitle
        {
            get
            {
                switch (_CurrentOneTimeDialog)
                {
                    case OneTimeDialog.AddNewContact:
                        return Vernacular.Catalog.GetString("Add more friends");
                    case OneTimeDialog.OpenAppDrawer:
                        return Vernacular.Catalog.GetString("Creative tools");
                    case OneTimeDialog.OpenSlidingMenu:
                        return Vernacular.Catalog.GetString("More features");
                    case OneTimeDialog.StartNewChat:
                        return Vernacular.Catalog.GetString("Tap OK to start chat");
                    case OneTimeDialog.StartNewChatFeedList:
                        return Vernacular.Catalog.GetString("Start chatting");

                    default:
                        return string.Empty;
                }
            }
        }

        static string LocalizedMessage
        {
            get
            {
                switch (_CurrentOneTimeDialog)
                {
                    case OneTimeDialog.AddNewContact:
                        return Vernacular.Catalog.GetString("Chatting with friends is easy. Add them here. They can start chatting without installing Elvora.");
                    case OneTimeDialog.OpenAppDrawer:
                        return Vernacular.Catalog.GetString("Tap + to send pictures, animated GIFs, personalized stickers, and use many other creative tools!");
                    case OneTimeDialog.OpenSlidingMenu:
                        return Vernacular.Catalog.GetString("Click here to find contacts, nearby chats, and other great features.");
                    case OneTimeDialog.StartNewChat:
                        return Vernacular.Catalog.GetString("Select friends in Contacts or add new friends, then tap OK to start a chat with them.");
                    case OneTimeDialog.StartNewChatFeedList:
                        return Vernacular.Catalog.GetString("Tap to start a new chat!");

                    default:
                        return string.Empty;
                }  
            }
        }

        /// <summary>
        /// Writes the same flag for every enum value, including Others: true suppresses all
        /// one-time dialogs and false lets them show again.
        /// </summary>
        public static void SetAllOneTimeDialogShowedPreferences(bool showed = true)
        {
            var prefs = Core.AppPreferences.Load(PreferencesTutorial);

            foreach (OneTimeDialog dialogTag in Enum.GetValues(typeof(OneTimeDialog)))
            {
                string dialogTagPref = string.Format("showed:{0}", dialogTag);

                prefs.Edit ().Set (dialogTagPref, showed).Save ();
            }
        }

        public static TutorialDialog ShowOneTimeDialog(View forView,
                OneTimeDialog dialogTag, DialogLocation dialogLocation = DialogLocation.BelowView,
                int offsetX = 0, int offsetY = 0, bool debug = false,
                string title = null, string message = null)
        {
            // Any showing tutorial blocks a new one, whatever its tag.
            if (_ShowingDialogs.Contains(dialogTag) || _ShowingDialogs.Count > 0)
                return null;
            
            if (forView == null)
            {
                Core.Logger.WriteLine("Tried to show dialog on a null view! {0}", System.Environment.StackTrace);
                Core.GA.TrackEvent (Core.GA.Category.GUI, Core.GA.Action.OneTimeDialog_Null,
                    dialogTag.ToString ());
                return null;
            }

            // Store data into static variable for static methods such as LocalizedTitle to work
            _CurrentOneTimeDialog = dialogTag;
            // An explicit title or message wins over the per-tag default; Others yields empty
            // defaults.
            string displayTitle = title ?? LocalizedTitle;
            string displayMessage = message ?? LocalizedMessage;

            string dialogTagPref = string.Format("showed:{0}", dialogTag);
            var prefs = Core.AppPreferences.Load(PreferencesTutorial);
            // debug skips both this check and the later writes, so the same dialog can be shown
            // repeatedly.
            if (!debug && prefs.Get(dialogTagPref, false))
                return null;


            TutorialDialog dialog = new TutorialDialog(forView.Context);
            // A view with no size has not been laid out yet, so its window position would be
            // wrong; the else branch waits for the next layout pass.
            if (forView.Width > 0 && forView.Height > 0)
            {
                dialog.ShowDialogForView(dialogLocation, forView, title ?? LocalizedTitle, message ?? LocalizedMessage,
                    dialogTag, offsetX, offsetY);
                
                // The shown flag is saved only after ShowDialogForView has run, here or in the
                // layout handler.
                if (!debug)
                    prefs.Edit ().Set (dialogTagPref, true).Save ();
            }
            else
            {
                EventHandler globalLayoutHandler = (SenderInfo, e) => 
                 {
                    EventHandler handler;
                    // The Handle check skips a view whose native peer is gone. TryRemove makes the
                    // handler act once and then detach itself.
                    if (forView.Handle != IntPtr.Zero && _RegisteredCallbacks.TryRemove(forView, out handler))
                    {
                        forView.ViewTreeObserver.GlobalLayout -= handler;
                        dialog.ShowDialogForView(dialogLocation, forView, displayTitle, displayMessage,
                                dialogTag, offsetX, offsetY);
                        
                        if (!debug)
                            prefs.Edit ().Set (dialogTagPref, true).Save ();
                    }
                };

                // If a handler is already pending for this view, this one is not attached; the
                // dialog is still returned, but nothing here will show it.
                if (_RegisteredCallbacks.TryAdd(forView, globalLayoutHandler))
                    forView.ViewTreeObserver.GlobalLayout += globalLayoutHandler;
            }

            // In the deferred case the dialog is returned before it is shown.
            return dialog;
        }
        #endregion

        #region Background
        /// <summary>
        /// A colour fill with a rounded rectangle cleared out of it. The rectangle is inset 4 units
        /// per side with 8-unit corner radii, leaving a see-through hole over the highlight area.
        /// </summary>
        private class DialogBackgroundDrawable : ColorDrawable
        {
            RectF _HighlightRect;

            public DialogBackgroundDrawable(Color color, RectF highlightRect)
                : base(color)
            {
                _HighlightRect = highlightRect;
            }

            public override void Draw(Canvas canvas)
            {
                base.Draw(canvas);

                Paint transPaint = new Paint();
                transPaint.SetARGB(0, 0, 0, 0);
                // Clear mode erases the pixels under the shape instead of painting over them.
                transPaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));

                _HighlightRect.Left += 4;
                _HighlightRect.Top += 4;
                _HighlightRect.Right -= 4;
                _HighlightRect.Bottom -= 4;

                canvas.DrawRoundRect(_HighlightRect, 8, 8, transPaint);
            }
        }
        #endregion
    }
}
