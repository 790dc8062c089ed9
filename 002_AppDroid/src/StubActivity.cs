/*
 * Abstract base for activities that show StubHtmlProvider in a registered BenchWebView and finish
 * when the provider calls Cancel.
 */
using Core;
using Core.AppModel;
using Core.Html;
using Core.Screens;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace App.Droid
{
    public abstract class StubActivity : BaseHtmlProviderActivity, Core.Screens.StubHtmlProvider.INativeBinding
    {
        protected StubActivity()
            : base()
        {
        }

        private StubHtmlProvider _Provider;

        #region implemented abstract members of BaseHtmlProviderActivity

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            _Provider = new StubHtmlProvider (this);

            BenchWebView main_view = new BenchWebView (this)
            {
                Screen = _Provider,
            };

            RegisterWebView(main_view);
            SetContentView (main_view);
        }

        /// <summary>
        /// Explicit implementation, so this Title is reachable only through the binding interface.
        /// It returns the activity's own Title.
        /// </summary>
        string StubHtmlProvider.INativeBinding.Title { get { return base.Title; } }

        #endregion

        public void Cancel()
        {
            Finish();
        }
    }
}
