/*
 * Wraps a weakly held native object that supplies an Android Activity, and exposes user-facing
 * actions on it: email and SMS composers, the soft keyboard, toasts, and dialogs that return
 * Tasks. UI work goes through Dispatch, which reads the binding again inside the queued callback
 * and drops the action if the binding is gone, has no Activity, or reports a destroyed Activity.
 * Each dialog method creates a retained DialogFragment subclass that owns its own
 * TaskCompletionSource. Button, list or cancel callbacks complete that source, and a synchronous
 * continuation copies the outcome into a second completion returned to the caller. Fragments are
 * shown on the Activity's FragmentManager under the tag "dialog".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Widget;
using System.IO;
using Android.Graphics;
using Android.App;
using Android.Net;
using Android.Content;
using Android.Util;
using Android.OS;
using Android.Views;
using Core.Html;
using Android.Graphics.Drawables;
using Android.Content.Res;

namespace Core
{
    /// <summary>
    /// We have to store references to the binding objects (WebView and ViewController) whose
    /// JavaScript interfaces we implement here. But we definitely don't want them to be pinned
    /// in memory! On the other hand, we DO want to be able to get the WebView or ViewController
    /// back. The solution is to store it in a Schrödinbox.
    /// </summary>
    public partial class PlatformBinding<TNativeBinding>
        where TNativeBinding : IContextProvider
    {
        /// <summary>
        /// Unbind clears this reference, and so does collection of the binding. After that,
        /// NativeBinding yields default and Dispatch refuses every action.
        /// </summary>
        private readonly SafeWeakReference _NativeBinding;
        
        public PlatformBinding(TNativeBinding binding)
        {
            _NativeBinding = new SafeWeakReference(binding);
        }

        /// <summary>
        /// The result can turn into default(TNativeBinding) between two reads. Callers that need a
        /// stable value should read it once and keep the local.
        /// </summary>
        public TNativeBinding NativeBinding {
            get {
                var target = _NativeBinding.Target;
                return target == null ? default(TNativeBinding) : (TNativeBinding)target;
            }
        }
       
        /// <summary>
        /// Actions that are already queued also stop, because the lambda in Dispatch reads
        /// NativeBinding again before running the action.
        /// </summary>
        public void Unbind()
        {
            _NativeBinding.Clear();
        }
            
        /// <summary>
        /// The binding is checked twice. The first check avoids queueing work for a binding that is
        /// already gone. The second check, inside the callback, covers a binding that was collected
        /// or unbound while the work waited.
        /// </summary>
        public void Dispatch(Action<TNativeBinding> action)
        {
            if (NativeBinding == null) {
                Logger.WriteLine("Native binding of type {0} not accessible", typeof(TNativeBinding));
                return;
            }
            new DispatchAdapter().Invoke(() => {
                var target = NativeBinding;
                if (target == null) {
                    Logger.WriteLine("Failed dispatch: native binding of type {0} not accessible", typeof(TNativeBinding));
                    return;
                }
                Activity context = target.GetContext();
                if (context == null) {
                    Logger.WriteLine("Declining to dispatch to binding with null activity for {0}", typeof(TNativeBinding));
                    return;
                }
                // Activities that implement IManagedLifecycle are refused once IsDestroyed is
                // true. Activities that don't implement it cannot be checked, so they still
                // receive the action, with a logged warning.
                if (context is IManagedLifecycle && ((IManagedLifecycle)context).IsDestroyed) {
                    Logger.WriteLine("Declining to dispatch to destroyed activity {0}", typeof(TNativeBinding));
                    return;
                }
                if (!(context is IManagedLifecycle)) {
                    Logger.WriteLine("warning: dispatching to non-destroyable activity {0}", typeof(TNativeBinding));
                }
                // The action gets the same instance that passed the checks above, not a fresh read
                // of the weak reference.
                action(target);
            });
        }

        /// <summary>
        /// The intent is built on the calling thread. Only StartActivity runs inside Dispatch,
        /// where the Activity has just been checked. The returned task becomes true right after
        /// StartActivity returns.
        /// </summary>
        public Task<bool> ComposeEmail(string purpose, string recipient, string subject, string body)
        {
            var completion = new TaskCompletionSource<bool>();

            // FromParts places the recipient as the scheme-specific part of a mailto URI. The
            // builder then rebuilds the URI with a lowercased scheme before it becomes the intent
            // data.
            var uri = Android.Net.Uri.FromParts("mailto", recipient, null);
            
            var al = uri.BuildUpon();
            al.Scheme(uri.Scheme.ToLower());
            var uri2 = al.Build();
            
            //create the intent
            var emailIntent = new Intent(Intent.ActionSendto, uri2);

            //setting parameters.
            emailIntent.PutExtra(Intent.ExtraSubject, subject);        
            // The recipient is carried twice: in the mailto URI and in the ExtraEmail extra, next
            // to the subject and body extras.
            emailIntent.PutExtra(Intent.ExtraText, body);
            emailIntent.PutExtra(Intent.ExtraEmail, recipient);

            // The completion is set inside the dispatched action, so callers awaiting it resume
            // only after the composer activity has been started.
            Dispatch((b) => {
                b.GetContext().StartActivity(emailIntent);
                completion.SetResult(true);
            });
            return completion.Task;
        }

        public Task<bool> ComposeSms(string phoneNumber, string body)
        {
            var completion = new TaskCompletionSource<bool>();

            // The number is placed directly after the scheme with no encoding. For example, 12345
            // gives smsto:12345, and the "sms_body" extra carries the prefilled text.
            var uri = Android.Net.Uri.Parse(String.Format("smsto:{0}", phoneNumber));
            var intent = new Intent(Intent.ActionSendto, uri);
            intent.PutExtra("sms_body", body);

            Dispatch((b) => {
                b.GetContext().StartActivity(intent);
                completion.SetResult(true);
            });
            return completion.Task;
        }

        /// <summary>
        /// The window token comes from the Activity's content root view rather than the focused
        /// view. This lets the call hide the keyboard whichever child currently has focus.
        /// </summary>
        public void HideKeyboard()
        {
            Dispatch(b => {
                var context = b.GetContext();
                if (context == null) { Logger.WriteLine("ERROR: Can't close keyboard from outside an Activity"); return; }
                var view = context.FindViewById(global::Android.Resource.Id.Content);
                if (view == null) { Logger.WriteLine("ERROR: Can't close keyboard without a view"); return; }
                // HideSoftInputFromWindow is given 0, meaning no extra hide flags.
                var imm = (Android.Views.InputMethods.InputMethodManager) context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(view.WindowToken, 0);
            });
        }

        /// <summary>
        /// v must be an Android View. The cast happens inside the dispatched action, so a wrong
        /// type throws there and not in the caller. The content-view lookup only guards the call;
        /// the keyboard is requested for v itself.
        /// </summary>
        public void ShowKeyboard(object v)
        {
            Dispatch(b => {
                var context = b.GetContext();
                if (context == null) { Logger.WriteLine("ERROR: Can't open keyboard from outside an Activity"); return; }
                var view = context.FindViewById(global::Android.Resource.Id.Content);
                if (view == null) { Logger.WriteLine("ERROR: Can't open keyboard without a view"); return; }
                var imm = (Android.Views.InputMethods.InputMethodManager) context.GetSystemService(Context.InputMethodService);
                imm.ShowSoftInput((Android.Views.View) v, Android.Views.InputMethods.ShowFlags.Implicit);
            });
        }

        /// <summary>
        /// A two-button yes/no dialog. Its Task yields true for the positive button and false for
        /// the negative one. Dismissal without a click either cancels or yields false, depending on
        /// Cancelable.
        /// </summary>
        private class PromptForConfirmationDialogFragment : StateLossDialogFragment
        {
            private readonly TaskCompletionSource<bool> _TaskCompletion;
            private string _Title, _Message, _PositiveButtonTitle, _NegativeButtonTitle;
            private View _CustomView;
            private string _TitleIconPath;

            public PromptForConfirmationDialogFragment(string title, string message, string negativeButtonTitle, string positiveButtonTitle, 
                bool systemCancellable, View customView, string titleIconPath = null)
            {
                // RetainInstance keeps this fragment object, and with it the pending
                // TaskCompletionSource, alive across Activity recreation. Awaiting callers are
                // therefore not orphaned when the Activity is rebuilt.
                RetainInstance = true;
                _TaskCompletion = new TaskCompletionSource<bool>();
                Task = _TaskCompletion.Task;

                _Title = title;
                _Message = message;
                _PositiveButtonTitle = positiveButtonTitle;
                _NegativeButtonTitle = negativeButtonTitle;
                Cancelable = systemCancellable;
                _CustomView  = customView;
                _TitleIconPath = titleIconPath;
            }

            public Task<bool> Task { get; private set; }

            void OkClicked(object sender, DialogClickEventArgs e)
            {
                // TrySetResult is used because clicks, HideDialog and OnCancel may each try to
                // finish the Task; only the first one to do so takes effect.
                _TaskCompletion.TrySetResult(true);
            }

            void CancelClicked(object sender, DialogClickEventArgs e)
            {
                _TaskCompletion.TrySetResult(false);
            }

            public override void OnDestroyView()
            {
                // For cancelable dialogs, HideDialog is handed to DispatchExtensions.Hop instead
                // of being called inline during view teardown.
                if (Cancelable) {
                    DispatchExtensions.Hop(new DispatchAdapter(), HideDialog);
                }
                // Clearing the dismiss message stops the dialog's own teardown from dismissing the
                // retained fragment when its view is destroyed.
                if (Dialog != null && RetainInstance)
                    Dialog.SetDismissMessage(null);
                base.OnDestroyView();
            }

            public override void HideDialog()
            {
                base.HideDialog();
                // This branch applies when the dialog is hidden before any button completed the
                // Task. A cancelable dialog cancels the Task. A non-cancelable one reports false,
                // the same as pressing the negative button.
                if (!Task.IsCompleted) {
                    if (Cancelable) {
                        _TaskCompletion.TrySetCanceled();
                    } else {
                        _TaskCompletion.TrySetResult(false);
                    }
                }
            }

            /// <summary>
            /// A back press or other system cancel marks the Task canceled. If a button already set
            /// a result, this call changes nothing.
            /// </summary>
            public override void OnCancel(IDialogInterface dialog)
            {
                base.OnCancel(dialog);
                _TaskCompletion.TrySetCanceled();
            }

            public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                var builder = new Android.App.AlertDialog.Builder(Activity)
                .SetTitle(_Title)
                .SetMessage(_Message)
                .SetPositiveButton(_PositiveButtonTitle, OkClicked)
                .SetNegativeButton(_NegativeButtonTitle, CancelClicked);
                // The title icon is decoded from the app's assets on every dialog creation, and
                // its bitmap density is fixed before it is wrapped in a drawable.
                if (_TitleIconPath != null) {
                    AssetManager assets = Activity.Assets;
                    Stream stream = assets.Open(_TitleIconPath); 
                    Bitmap icon = BitmapFactory.DecodeStream(stream);
                    icon.Density = 480;
                    BitmapDrawable d = new BitmapDrawable(Activity.Resources, icon); 
                    builder.SetIcon(d);
                }
                if (_CustomView != null) {
                    // An Android view can have only one parent. A custom view still attached from
                    // an earlier dialog instance must be removed first, or adding it to the new
                    // dialog would throw.
                    if(_CustomView.Parent != null)
                        ((ViewGroup)_CustomView.Parent).RemoveView(_CustomView);
                    builder.SetView(_CustomView);
                }
                return builder.Create();
            }
        }

        /// <summary>
        /// A list picker whose Task yields the zero-based index of the tapped option, or is
        /// canceled on dismissal.
        /// </summary>
        private class OptionsSelectionDialogFragment : StateLossDialogFragment
        {
            private readonly TaskCompletionSource<int> _TaskCompletion;
            private string _Title;
            private string[] _Options;
            private string _TitleIconPath;
            private string[] _OptionIconPaths;

            /// <summary>
            /// Draws one asset icon to the left of each option's text and pads each icon to a
            /// shared width, so every text starts at the same x position.
            /// </summary>
            private class ArrayAdapterWithIcon : ArrayAdapter<string>
            {
                private List<BitmapDrawable> _OptionIcons;
                private int _Icon_with_padding_width_px;

                /// <summary>
                /// All icons are decoded up front. optionIconPaths must have at least as many
                /// entries as options, because GetView indexes the icon list by row position.
                /// </summary>
                public ArrayAdapterWithIcon(Context context, string[] options, string[] optionIconPaths) : base(context, Android.Resource.Layout.SelectDialogItem, options) { 
                    _OptionIcons = new List<BitmapDrawable>();
                    var maxWidth = 0;
                    foreach (var optionIconPath in optionIconPaths) {
                        AssetManager assets = Context.Assets;
                        Stream stream = assets.Open(optionIconPath); 
                        Bitmap icon = BitmapFactory.DecodeStream(stream);
                        icon.Density = 480;
                        BitmapDrawable d = new BitmapDrawable(Context.Resources, icon); 
                        _OptionIcons.Add(d);
                        if (d.IntrinsicWidth > maxWidth) maxWidth = d.IntrinsicWidth;
                    }
                    // The shared width is the widest icon plus 12dp converted to pixels. For
                    // example, a widest icon of 96px on a display with density 3.0 gives 96 + 36 =
                    // 132px.
                    _Icon_with_padding_width_px = maxWidth + (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 12, Context.Resources.DisplayMetrics);
                }
                public override View GetView(int position, View convertView, ViewGroup parent)
                {
                    View view = base.GetView(position, convertView, parent);
                    TextView textView = (TextView) view.FindViewById(Android.Resource.Id.Text1);
                    var drawable = _OptionIcons[position]; 
                    textView.SetCompoundDrawablesWithIntrinsicBounds(drawable, null, null, null);
                    // Each row's padding fills the gap to the shared width. With a width of 132px,
                    // a 60px icon gets 72px of padding and a 96px icon gets 36px.
                    textView.CompoundDrawablePadding = _Icon_with_padding_width_px - drawable.IntrinsicWidth;
                    return view;
                }
            }

            public OptionsSelectionDialogFragment(string title, string[] options, 
                string titleIconPath = null, string[] optionIconPaths = null)
            {
                RetainInstance = true;
                _Title = title;
                _Options = options;
                _TaskCompletion = new TaskCompletionSource<int>();
                Task = _TaskCompletion.Task;
                _TitleIconPath = titleIconPath;
                _OptionIconPaths = optionIconPaths;
            }

            public Task<int> Task { get; private set; }

            void ListClicked(object sender, DialogClickEventArgs e)
            {
                // Which is the tapped row's zero-based position, both for plain items and for the
                // icon adapter.
                _TaskCompletion.TrySetResult(e.Which);
            }

            public override void OnDestroyView()
            {
                if (Dialog != null && RetainInstance)
                    Dialog.SetDismissMessage(null);
                base.OnDestroyView();
            }

            public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                var builder = new Android.App.AlertDialog.Builder(Activity)
                    .SetTitle(_Title);
                
                // The icon adapter is used only when icon paths are supplied; otherwise the
                // options appear as plain text items.
                if (_OptionIconPaths != null) {
                    ArrayAdapter adapter = new ArrayAdapterWithIcon(Activity, _Options, _OptionIconPaths);
                    builder.SetAdapter(adapter, ListClicked);
                } else {
                    builder.SetItems(_Options, ListClicked);
                }
                
                if (_TitleIconPath != null) {
                    AssetManager assets = Activity.Assets;
                    Stream stream = assets.Open(_TitleIconPath); 
                    Bitmap icon = BitmapFactory.DecodeStream(stream);
                    icon.Density = 480;
                    BitmapDrawable d = new BitmapDrawable(Activity.Resources, icon); 
                    builder.SetIcon(d);
                }   
                return builder.Create();
            }

            /// <summary>
            /// Dismissal without a selection marks the Task canceled; TrySetCanceled does nothing
            /// if a row was already chosen.
            /// </summary>
            public override void OnCancel(IDialogInterface dialog)
            {
                _TaskCompletion.TrySetCanceled();
                base.OnCancel(dialog);
            }
        }

        private class PhotoPickerDialogFragment : StateLossDialogFragment
        {
            /// <summary>
            /// The values name the chosen source. ListClicked maps row positions to them, so their
            /// order need not match the rows.
            /// </summary>
            public enum Source
            {
                FromGallery,
                FromCamera
            }

            private readonly TaskCompletionSource<Source> _TaskCompletion;
            private string _Title;
            /// <summary>
            /// Option text is localized when the fragment is built. Row 0 is Camera and row 1 is
            /// Photo Library, and ListClicked depends on that order.
            /// </summary>
            private readonly string[] _Options = {
                Vernacular.Catalog.GetString("Camera"),
                Vernacular.Catalog.GetString("Photo Library") };

            public PhotoPickerDialogFragment(string title)
            {
                RetainInstance = true;
                _Title = title;
                _TaskCompletion = new TaskCompletionSource<Source>();
                Task = _TaskCompletion.Task;
            }

            public Task<Source> Task { get; private set; }

            void ListClicked(object sender, DialogClickEventArgs e)
            {
                // Row 0 maps to FromCamera, and any other row maps to FromGallery.
                if (e.Which == 0)
                    _TaskCompletion.SetResult(Source.FromCamera);
                else
                    _TaskCompletion.SetResult(Source.FromGallery);
            }

            public override void OnDestroyView()
            {
                if (Dialog != null && RetainInstance)
                    Dialog.SetDismissMessage(null);
                base.OnDestroyView();
            }

            public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                var builder = new Android.App.AlertDialog.Builder(Activity)
                    .SetTitle(_Title);
                builder.SetItems(_Options, ListClicked);
                return builder.Create();
            }

            public override void OnCancel(IDialogInterface dialog)
            {
                _TaskCompletion.TrySetCanceled();
                base.OnCancel(dialog);
            }
        }

        /// <summary>
        /// A single-line text prompt. Its Task yields the entered text on OK or the editor's Done
        /// action, and is canceled on Cancel, back press or an outside touch.
        /// </summary>
        private class PromptForStringDialogFragment : StateLossDialogFragment, TextView.IOnEditorActionListener
        {
            private EditText _TextView;
            private readonly string _Title, _DefaultValue;
            /// <summary>
            /// Weak, so the dialog does not keep the caller's binding alive. HideKeyboard acts only
            /// while this target still exists.
            /// </summary>
            private readonly WeakReference _Context;
            private readonly TaskCompletionSource<string> _TaskCompletion;
            private readonly TextInputType _InputType;
            private readonly bool _Strict;

            public Task<string> Task { get; private set; }

            public PromptForStringDialogFragment(IContextProvider context, string title, string defaultValue, bool strict, TextInputType inputType) : base()
            {
                _Context = new WeakReference(context);
                RetainInstance = true;
                _TaskCompletion = new TaskCompletionSource<string>();
                Task = _TaskCompletion.Task;
                _Title = title;
                _DefaultValue = defaultValue;
                _Strict = strict;
                _InputType = inputType;
            }

            /// <summary>
            /// The keyboard is hidden before the Task completes. If the fragment has no Activity or
            /// no input method manager, the method returns and the Task is left as it was.
            /// </summary>
            void OkClicked(object sender, DialogClickEventArgs e)
            {
                var activity = this.Activity;
                if (activity == null)
                    return;
                var imm = (Android.Views.InputMethods.InputMethodManager) Activity.GetSystemService(Context.InputMethodService);
                if (imm == null) return;
                imm.HideSoftInputFromWindow(_TextView.WindowToken, 0);
                _TaskCompletion.TrySetResult(_TextView.Text);
            }

            public bool OnEditorAction(TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
            {
                // Done, or Unspecified (what a single-line field with no explicit IME action
                // typically sends), submits like OK. The dialog is then hidden here, since no
                // dialog button dismissed it.
                if (actionId == Android.Views.InputMethods.ImeAction.Done || actionId == Android.Views.InputMethods.ImeAction.Unspecified)
                {
                    OkClicked(null, null);
                    HideDialog();
                    return true;
                }
                return false;
            }

            void CancelClicked(object sender, DialogClickEventArgs e)
            {
                var imm = (Android.Views.InputMethods.InputMethodManager) Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(_TextView.WindowToken, 0);
                _TaskCompletion.TrySetCanceled();
            }

            public override void OnCancel(IDialogInterface dialog)
            {
                var imm = (Android.Views.InputMethods.InputMethodManager) Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(_TextView.WindowToken, 0);
                _TaskCompletion.TrySetCanceled();
                base.OnCancel(dialog);
            }

            /// <summary>
            /// Uses whatever view currently has focus in the Activity rather than the text field.
            /// The keyboard is hidden even if focus has moved.
            /// </summary>
            private void HideKeyboard()
            {
                var context = _Context.Target as IContextProvider;
                if (context != null) {
                    var view = Activity.CurrentFocus;
                    if (view != null) {
                        var imm = (Android.Views.InputMethods.InputMethodManager) Activity.GetSystemService(Context.InputMethodService);
                        imm.HideSoftInputFromWindow(view.WindowToken, 0);
                    }
                }
            }

            /// <summary>
            /// Hiding here keeps the keyboard from staying on screen after the fragment stops, for
            /// example when the app goes to the background.
            /// </summary>
            public override void OnStop()
            {
                HideKeyboard();
                base.OnStop();
            }

            public override void OnDestroyView()
            {
                // Detaching the listener keeps the editor from calling back into this fragment
                // after its view is gone. The retained fragment outlives that view.
                _TextView.SetOnEditorActionListener(null);
                if (Dialog != null && RetainInstance) {
                    // For a retained dialog, the soft input mode is switched to hidden and the
                    // dismiss message is cleared, so teardown neither leaves the keyboard up nor
                    // dismisses the fragment.
                    Dialog.Window.SetSoftInputMode(Android.Views.SoftInput.StateHidden);
                    Dialog.SetDismissMessage(null);
                }
                base.OnDestroyView();
            }

            public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                _TextView = new EditText(Activity);
                _TextView.SetOnEditorActionListener(this);
                _TextView.SetSingleLine(true);
                _TextView.SetMaxLines(1);
                _TextView.Text = _DefaultValue;

                // Numeric input takes precedence. A strict prompt only applies the
                // visible-password variation when the input type is not numeric.
                if (_InputType == TextInputType.Numeric) {
                    _TextView.SetRawInputType(Android.Text.InputTypes.ClassNumber);
                } else if (_Strict) {
                    _TextView.InputType = Android.Text.InputTypes.TextVariationVisiblePassword;
                }

                var builder = new Android.App.AlertDialog.Builder(Activity)
                    .SetTitle(_Title)
                    .SetView(_TextView)
                    .SetPositiveButton(Vernacular.Catalog.GetString("OK", "OK/Cancel"), OkClicked)
                    .SetNegativeButton(Vernacular.Catalog.GetString("Cancel", "OK/Cancel"), CancelClicked);

                var dialog = builder.Create();
                // An outside touch cancels the dialog, which reaches OnCancel and cancels the
                // Task.
                dialog.SetCanceledOnTouchOutside(true);
                // StateVisible asks for the keyboard to appear as soon as the dialog window is
                // shown.
                dialog.Window.SetSoftInputMode(Android.Views.SoftInput.StateVisible);
                // and preselect what's already in the box
                if (_TextView.Text != null)
                    _TextView.SetSelection(0, _TextView.Text.Length);

                return dialog;
            }
        }

        /// <summary>
        /// An indeterminate progress spinner tied to a completion owned by the caller. Completing
        /// the caller's completion hides the spinner, and hiding it from the UI cancels a
        /// completion that is still pending.
        /// </summary>
        private class ProgressDialogFragment : StateLossDialogFragment
        {
            private readonly string _Title;
            private readonly string _Message;
            /// <summary>
            /// Held weakly so the fragment does not keep the caller's completion alive. Once it is
            /// collected, every completion check below is skipped.
            /// </summary>
            private readonly SafeWeakReference _Completion;

            public ProgressDialogFragment(string title, string message, TaskCompletionSource<bool> completion, bool cancelable, bool stillShowWhenPause = false)
            {
                RetainInstance = true;
                Cancelable = cancelable;
                _Title = title;
                _Message = message;
                _Completion = new SafeWeakReference(completion);
                this.stillShowWhenPause = stillShowWhenPause;
            }

            /// <summary>
            /// Showing is skipped when the work has already finished, for example when it completed
            /// before the dispatched show ran.
            /// </summary>
            public override void Show(FragmentManager manager, string tag)
            {
                var completion = _Completion.Target as TaskCompletionSource<bool>;
                if ((completion != null) && (completion.Task.IsCompleted))
                    return;
                base.Show(manager, tag);
            }

            /// <summary>
            /// Cancels a still-pending completion, so the caller learns the dialog went away. When
            /// completing the task itself caused the hide, the task is already finished and nothing
            /// changes.
            /// </summary>
            public override void HideDialog()
            {
                base.HideDialog();
                var completion = _Completion.Target as TaskCompletionSource<bool>;
                if ((completion != null) && (!completion.Task.IsCompleted))
                    completion.TrySetCanceled();
            }

            public override void OnDestroyView()
            {
                if (Dialog != null && RetainInstance)
                    Dialog.SetDismissMessage(null);
                base.OnDestroyView();
            }

            public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                var builder = new Android.App.ProgressDialog(Activity);
                builder.SetTitle(_Title);
                builder.SetMessage(_Message);
                // Only the back button can cancel, and only when Cancelable is true; touches
                // outside the dialog are ignored.
                builder.SetCanceledOnTouchOutside(false);
                builder.Indeterminate = true;
                return builder;
            }

            public override void OnCancel(IDialogInterface dialog)
            {
                var completion = _Completion.Target as TaskCompletionSource<bool>;
                if ((completion != null) && (!completion.Task.IsCompleted))
                    completion.TrySetCanceled();
            }

            /// <summary>
            /// Updates are applied only while a dialog exists. A message sent before the dialog is
            /// created, or after it is gone, is dropped.
            /// </summary>
            public void SetMessage(string message)
            {
                if (Dialog != null) {
                    Android.App.ProgressDialog progressDialog = (Android.App.ProgressDialog) Dialog;
                    progressDialog.SetMessage(message);
                }
            }
        }

        /// <summary>
        /// A caller who passes exactly "CancelTitle" or "OKTitle" gets the localized default; any
        /// other value, including null, is used as given.
        /// </summary>
        public Task<bool> ConfirmationDialog(
            string title, string message, 
            string cancelTitle = "CancelTitle" /* relatively poisonous but must compare to evoke default behavior */, 
            string confirmTitle = "OKTitle" /* same but slightly more benign, potentially */, 
            bool systemCancellable = false,
            string titleIconPath = null)
        {
            if (cancelTitle == "CancelTitle") // default parameters incredibly poisonous inside enclosed closures
                cancelTitle = Vernacular.Catalog.GetString("Cancel");
            if (confirmTitle == "OKTitle")
                confirmTitle = Vernacular.Catalog.GetString("OK");

            // The fragment is built inside Dispatch, so the caller receives this outer completion
            // instead. The continuation copies the fragment's outcome into it: canceled stays
            // canceled, and otherwise the bool result is copied.
            var completion = new TaskCompletionSource<bool>();
            Dispatch(b => {
                var fragment = new PromptForConfirmationDialogFragment(
                    title, message, cancelTitle, confirmTitle, systemCancellable, null, titleIconPath);
                ExceptionSupport.DieOnException(
                    fragment.Task.ContinueWith(t => {
                        if (t.IsCanceled)
                            completion.TrySetCanceled();
                        else
                            completion.TrySetResult(t.Result);
                    }, TaskContinuationOptions.ExecuteSynchronously));
                fragment.Show(b.GetContext().FragmentManager, "dialog");
            });
            return completion.Task;
        }

        /// <summary>
        /// Passes a null cancel title together with the OK sentinel, so only the localized OK title
        /// is filled in. The returned Task is the confirmation Task seen as a plain Task.
        /// </summary>
        public Task AlertDialog(string title, string message, string titleIconPath = null)
        {
            return ConfirmationDialog(title, message, cancelTitle: null, confirmTitle: "OKTitle", titleIconPath: titleIconPath);
        }

        /// <summary>
        /// The binding is passed to the fragment as its context provider, which the fragment uses
        /// to decide whether to hide the keyboard on stop.
        /// </summary>
        public Task<string> StringEntry(string title, string defaultValue = null, bool strict = false, TextInputType inputType = TextInputType.Text)
        {
            var completion = new TaskCompletionSource<string>();
            Dispatch(b => {
                var fragment = new PromptForStringDialogFragment(b, title, defaultValue, strict, inputType);
                ExceptionSupport.DieOnException(
                    fragment.Task.ContinueWith(t => {
                        if (t.IsCanceled)
                            completion.TrySetCanceled();
                        else
                            completion.TrySetResult(t.Result);
                    }, TaskContinuationOptions.ExecuteSynchronously));
                fragment.Show(b.GetContext().FragmentManager, "dialog");
            });
            return completion.Task;
        }

        /// <summary>
        /// longEdge is used only for the square crop. When square is false, the gallery bytes are
        /// returned exactly as the picker delivered them.
        /// </summary>
        public Task<byte[]> PhotoSelection(int longEdge = 640, bool square = true, string title = "PhotoPickerTitle")
        {
            if (title == "PhotoPickerTitle")
                title = Vernacular.Catalog.GetString("Choose a picture");
            var completion = new TaskCompletionSource<byte[]>();
            Dispatch(binding => {
                var picker = new PhotoPickerDialogFragment(Vernacular.Catalog.GetString(title));
                ExceptionSupport.DieOnException(
                    picker.Task.ContinueWith(t =>
                    {
                        if (t.IsCanceled) {
                        } else {
                            // The Camera choice completes the returned Task as canceled. The
                            // gallery choice starts the asynchronous gallery picker, and the
                            // completion is set later from its callback.
                            switch (t.Result) {
                                case PhotoPickerDialogFragment.Source.FromCamera:
                                    completion.SetCanceled();
                                    break;
                                case PhotoPickerDialogFragment.Source.FromGallery:
                                    Camera.GetImageBytesFromGalleryAsync(bytes => {
                                        // Inside the gallery callback, null bytes mean nothing was
                                        // picked and cancel the Task. Any exception from cropping
                                        // is stored on the Task instead of escaping the callback.
                                        try {
                                            if (bytes == null)
                                                completion.SetCanceled();
                                            else {
                                                byte[] imageBytes = bytes;
                                                if (square) {
                                                    imageBytes = Camera.CenterCropToSquareImage(bytes, longEdge);
                                                }
                                                completion.SetResult(imageBytes);
                                            }
                                        } catch (Exception e) {
                                            completion.SetException(e);
                                        }
                                    });
                                    break;
                                }
                        }
                    }, TaskContinuationOptions.ExecuteSynchronously));
                picker.Show(binding.GetContext().FragmentManager, "dialog");
            });
            return completion.Task;
        }

        /// <summary>
        /// The returned Task yields the zero-based index of the chosen option. Pass optionIconPaths
        /// only when every option has a matching icon.
        /// </summary>
        public Task<int> OptionsSelection(string title, string[] options, 
            string titleIconPath = null, string[] optionIconPaths = null)
        {
            var completion = new TaskCompletionSource<int>();
            Dispatch(binding => {
                var picker = new OptionsSelectionDialogFragment(title, options, titleIconPath, optionIconPaths);
                ExceptionSupport.DieOnException(
                    picker.Task.ContinueWith(t => {
                        if (t.IsCanceled) {
                        } else {
                            completion.SetResult(t.Result);
                        }
                    }, TaskContinuationOptions.ExecuteSynchronously));
                picker.Show(binding.GetContext().FragmentManager, "dialog");
            });
            return completion.Task;
        }

        /// <summary>
        /// Uses the application context and calls DispatchAdapter directly, without Dispatch's
        /// checks. A toast is shown even when the binding or its Activity is gone.
        /// </summary>
        public void Toast(string message, bool longToast = false)
        {
            var length = longToast ? ToastLength.Long : ToastLength.Short;
            new DispatchAdapter().Invoke(() => {
                var context = Android.App.Application.Context;
                Android.Widget.Toast.MakeText(context, message, length).Show();
            });
        }

        /// <summary>
        /// Shows a confirmation dialog with a localized "Enable" button. Only a positive answer
        /// opens the system location settings.
        /// </summary>
        public void PromptNoLocation()
        {
            ExceptionSupport.DieOnException(
                ConfirmationDialog(
                    Vernacular.Catalog.GetString("Location services disabled"), 
                    Vernacular.Catalog.GetString(
                        "Omlet needs access to your location. Please turn on Location Services."),
                    Vernacular.Catalog.GetString("Cancel"), 
                    Vernacular.Catalog.GetString("Enable")
                )
                .ContinueWith(
                    t => {
                        // Reading Result is only reached when the task was not canceled. A false
                        // answer does nothing.
                        if (!t.IsCanceled && t.Result) {
                            // The settings intent is started through Dispatch, so it runs only if
                            // the Activity is still usable at that moment.
                            Intent settingsIntent = new Intent(global::Android.Provider.Settings.ActionLocationSourceSettings);
                            Dispatch(b => b.GetContext().StartActivity(settingsIntent));
                        }
                    }
                )
            );

        }

        /// <summary>
        /// Returns the completion itself, not its Task. Completing it with a result, cancellation
        /// or exception hides the dialog. If the user hides the dialog first, the completion is
        /// canceled.
        /// </summary>
        public TaskCompletionSource<bool> ProgressDialog(string title, string message, bool cancelable = false, 
            Progress<string> progress = null, bool stillShowWhenPause = false)
        {
            var completion = new TaskCompletionSource<bool>();
            Dispatch(b => {
                var context = b.GetContext();
                // If the caller completed the work before this dispatched code ran, no dialog is
                // created at all.
                if (!completion.Task.IsCompleted) {
                    var dialog = new ProgressDialogFragment(title, message, completion, cancelable, stillShowWhenPause);
                    dialog.Show(context.FragmentManager, "dialog");
                    // Without ExecuteSynchronously, this continuation may run on another thread,
                    // so hiding is sent back through DispatchAdapter.
                    ExceptionSupport.DieOnException(completion.Task.ContinueWith(t => {
                        new DispatchAdapter().Invoke(dialog.HideDialog);
                    }));
                    // Progress reports replace the dialog's message text. Reports that arrive
                    // before the dialog exists are dropped by SetMessage.
                    if (progress != null) {
                        progress.ProgressChanged += (sender, e) => {
                            dialog.SetMessage(e);
                        };
                    }
                }
            });
            return completion;
        }
    }
}
