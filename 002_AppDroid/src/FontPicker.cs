/*
 * Shows a single-choice list of bundled font files, each row drawing sample text in its own font,
 * and returns the chosen asset path through a Task. ChooseFont shows the fragment, whose
 * constructor fills a FontAdapter with the fixed path list. OnCreateDialog hands that adapter to
 * an AlertDialog with the fragment as click listener, and OnClick resolves the task with the path
 * at the tapped index, while cancelling sets the task canceled.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid;
using Core;
using Core.Html;

namespace App.Droid
{
    public static class FontPicker
    {
        public static Task<string> ChooseFont(IContextProvider context)
        {
            FontPickerDialogFragment dialog = new FontPickerDialogFragment();
            dialog.Show(context.GetContext().FragmentManager, "dialog");
            return dialog.Task;
        }

        class FontPickerDialogFragment : StateLossDialogFragment, IDialogInterfaceOnClickListener
        {
            readonly FontAdapter Adapter;
            /// <summary>
            /// Paths relative to the app's assets, passed unchanged to Typeface.CreateFromAsset.
            /// </summary>
            readonly string[] _Fonts = new string[]
                {
                    "Shared/Fonts/Roboto-Light.ttf",
                    "Shared/Fonts/AlexBrush-Regular-OTF.otf",
                    "Shared/Fonts/impact.ttf",
                    "Shared/Fonts/comic_zine_ot.otf",
                    "Shared/Fonts/commando.ttf",
                    "Shared/Fonts/Pacifico.ttf",
                    "Shared/Fonts/rabiohead.ttf",
                    "Shared/Fonts/BPdots.otf",
                    "Shared/Fonts/Plain_Black.ttf",
                    "Shared/Fonts/Hill_House.otf",
                    "Shared/Fonts/Quicksand-Light.otf",
                    "Shared/Fonts/DISTGRG_.ttf"
                };

            readonly TaskCompletionSource<string> _TaskCompletionSource = new TaskCompletionSource<string>();

            public FontPickerDialogFragment()
            {
                Adapter = new FontAdapter();
                // Filled in _Fonts order, so a row index chosen in the dialog maps to the same
                // entry of this array.
                Adapter.FontPaths = new List<string>();
                foreach (string f in _Fonts)
                {
                    Adapter.FontPaths.Add(f);
                }
            }

            public Task<string> Task
            {
                get
                {
                    return _TaskCompletionSource.Task;
                }
            }

            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(Activity)
                    .SetSingleChoiceItems(Adapter, 0, this);
                return builder.Create();
            }

            public void OnClick(IDialogInterface dialog, int which)
            {
                // which is the tapped row position, the same index GetView used to load that row's
                // font.
                _TaskCompletionSource.TrySetResult(Adapter.FontPaths[which]);
                // Tapping a single-choice item leaves the dialog open, so it is closed here after
                // the result is set.
                Dismiss();
            }

            public override void OnCancel(IDialogInterface dialog)
            {
                base.OnCancel(dialog);
                // Has no effect if OnClick already set a result.
                _TaskCompletionSource.TrySetCanceled();
            }

        }

        class FontAdapter : BaseAdapter
        {
            /// <summary>
            /// Must be assigned before the list asks for Count or rows, since both read it
            /// directly.
            /// </summary>
            public List<string> FontPaths;

            const string _StumpText = "Abc";

            public override int Count
            {
                get
                {
                    return FontPaths.Count;
                }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                // Every row shows this same sample text, so only the typeface tells rows apart.
                return _StumpText;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var context = parent.Context;
                var view = convertView;
                if (view == null)
                {
                    var infl = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
                    // Inflated against the parent for its layout parameters but not attached,
                    // because the list adds the returned view itself.
                    view = infl.Inflate(Resource.Layout.font_picker_item, parent, false);
                }

                TextView textView = view.FindViewById<TextView>(Resource.Id.FontPickerItemTextView);
                // The typeface is created from the asset on every call, including for recycled
                // rows.
                Typeface tf = Typeface.CreateFromAsset(context.Assets, FontPaths[position]);
                textView.Typeface = tf;
                textView.Text = _StumpText;
                return view;
            }
        }
    }
}
