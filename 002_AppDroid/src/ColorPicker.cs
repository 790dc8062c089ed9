/*
 * Shows a modal grid of fixed color swatches and returns the chosen one as a Vec4 through a Task.
 * ChooseColor shows a dialog fragment that owns a TaskCompletionSource, and the fragment builds a
 * ColorPickerDialog sharing that same source. A grid click completes the task with the adapter's
 * color and dismisses the dialog, while cancelling sets the task canceled. The adapter parses a
 * hard-coded table into Colors once, then both draws the swatches and maps a clicked position back
 * to its color.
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
using Core.Editor;
using Core.Html;

namespace App.Droid
{
    public static class ColorPicker
    {
        /// <summary>
        /// Returns at once; the task finishes only when the user picks a swatch or cancels the
        /// dialog.
        /// </summary>
        public static Task<Vec4> ChooseColor(IContextProvider context)
        {
            ColorPickerDialogFragment dialog = new ColorPickerDialogFragment();
            dialog.Show(context.GetContext().FragmentManager, "dialog");
            return dialog.Task;
        }

        class ColorPickerDialogFragment : StateLossDialogFragment
        {
            /// <summary>
            /// Shared with the dialog so either side can finish the same task; the Try calls mean
            /// the first outcome wins and later ones are ignored.
            /// </summary>
            readonly TaskCompletionSource<Vec4> _TaskCompletionSource = new TaskCompletionSource<Vec4>();

            public Task<Vec4> Task
            {
                get
                {
                    return _TaskCompletionSource.Task;
                }
            }

            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                return new ColorPickerDialog(Activity, _TaskCompletionSource);
            }

            public override void OnCancel(IDialogInterface dialog)
            {
                base.OnCancel(dialog);
                // Has no effect if a color was already set by ColorSelected.
                _TaskCompletionSource.TrySetCanceled();
            }
        }

        class ColorPickerDialog : Dialog
        {
            readonly TaskCompletionSource<Vec4> _TaskCompletionSource;
            /// <summary>
            /// Kept as a field so ColorSelected can reach the adapter that produced the clicked
            /// cell.
            /// </summary>
            GridView _GridViewColors;

            public ColorPickerDialog(Context context, TaskCompletionSource<Vec4> tcs) : base(context)
            {
                SetTitle(Vernacular.Catalog.GetString("Choose Color", "https://translations.example/translation/2014_June_V1/ColorPicker_59.jpg"));
                _TaskCompletionSource = tcs;
            }

            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.color_picker);

                _GridViewColors = FindViewById<GridView>(Resource.Id.ColorGridViewColors);
                // The adapter is set here, before OnStart attaches the click handler that reads
                // it.
                _GridViewColors.Adapter = new ColorPickerAdapter(Context);
            }

            void ColorSelected(object sender, AdapterView.ItemClickEventArgs e)
            {
                // e.Position indexes the same _ColorList that GetView used to paint the cell, so
                // the clicked swatch maps to its own color.
                Vec4 v = ((ColorPickerAdapter)_GridViewColors.Adapter).GetColor(e.Position);
                _TaskCompletionSource.TrySetResult(v);
                Dismiss();
            }

            protected override void OnStart()
            {
                base.OnStart();
                // Attached on each start and detached on each stop, so only one handler is
                // subscribed at a time; without the removal a restarted dialog would run
                // ColorSelected once per subscription.
                _GridViewColors.ItemClick += ColorSelected;
            }

            protected override void OnStop()
            {
                base.OnStop();
                _GridViewColors.ItemClick -= ColorSelected;
            }




        }


        public class ColorPickerAdapter : BaseAdapter
        {
            readonly Context _Context;
            /// <summary>
            /// Read from an integer resource and used as both width and height, giving square
            /// cells.
            /// </summary>
            readonly int _ColorGridColumnWidth;
            readonly List<Color> _ColorList = new List<Color>();

            public ColorPickerAdapter(Context context)
            {
                _Context = context;
                _ColorGridColumnWidth = context.Resources.GetInteger(Resource.Integer.colorGridColumnWidth);

                // Eight rows of six hex strings give 48 swatches, flattened row by row, so
                // position 6 is the first entry of the second row; the strings carry no '#', which
                // is added when parsing.
                string[][] colors = new string[][]
                    {
                        new string[] { "CD5C5C", "F08080", "FF0000", "DC143C", "B22222", "8B0000" },
                        new string[] { "FF7F50", "FF6347", "FF4500", "FFA500", "FFD700", "FFFF00" },
                        new string[] { "FFC0CB", "FF69B4", "F2C960", "FF00FF", "D02090", "800080" },
                        new string[] { "2E8B57", "228B22", "008000", "006400", "6B8E23", "808000" },
                        new string[] { "00BFFF", "6495ED", "4169E1", "0000FF", "00008B", "191970" },
                        new string[] { "DAA520", "B8860B", "D2691E", "8B4513", "A52A2A", "800000" },
                        new string[] { "FFFFFF", "FFFAFA", "DCDCDC", "D3D3D3", "C0C0C0", "A9A9A9" },
                        new string[] { "808080", "696969", "778899", "708090", "2F4F4F", "000000" },
                    };

                _ColorList = new List<Color>();
                for (int i = 0; i < colors.Length; i++)
                {
                    for (int j = 0; j < colors[i].Length; j++)
                    {
                        _ColorList.Add(Color.ParseColor("#" + colors[i][j]));
                    }
                }
            }

            public Vec4 GetColor(int position)
            {
                // A position outside 0 to 47 throws from the list indexer.
                Color c = _ColorList[position];
                // Channels are copied as 0-255 values in this order: red to W, green to X, blue to
                // Y, alpha to Z; "FF0000" parses with full alpha and gives W=255, X=0, Y=0, Z=255.
                Vec4 v = new Vec4()
                    {
                        W = c.R,
                        X = c.G,
                        Y = c.B,
                        Z = c.A
                    };
                return v;
            }

            // Create a new ImageView for each item referenced by the Adapter
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                ImageView imageView;
                // A recycled cell already has its layout parameters, so only newly created views
                // get them.
                if (convertView == null)
                {
                    imageView = new ImageView(_Context);
                    imageView.LayoutParameters = new AbsListView.LayoutParams(_ColorGridColumnWidth, _ColorGridColumnWidth);
                }
                else
                {
                    imageView = (ImageView)convertView;
                }

                imageView.SetBackgroundColor(_ColorList[position]);
                imageView.Id = position;

                return imageView;
            }

            public override int Count
            {
                get
                {
                    return _ColorList.Count;
                }
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return null;
            }

            public override long GetItemId(int position)
            {
                return 0;
            }

        }
    }
}
