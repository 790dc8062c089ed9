/*
 * Shows a preview of a single sticker pack item. PreLoad waits for LayoutTask, renders the shared
 * item template with the given parameters and sends the result to the page as LoadContent. The
 * page calls back to purchase or dismiss, and both requests are forwarded to the native binding; a
 * purchase is forwarded only when the item isn't already purchased. The size properties are
 * computed from the screen width and formatted with English culture, so the decimal separator is
 * always a dot.
 */
using System;
using Core.AppModel;
using Core.Html;
using System.Text;

namespace Core.Screens
{
    public class StickerPreviewHtmlProvider : SimpleHtmlProvider<StickerPreviewHtmlProvider.INativeBinding>
    {
        public StickerPreviewHtmlProvider (INativeBinding binding, StickerPackItemParameters previewParams) : base("StickerPreview")
        {
            Binding = new PlatformBinding<INativeBinding>(binding);
            _PreviewParams = previewParams;
        }

        public override PlatformBinding<INativeBinding> Binding { get; set; }

        public override void PreLoad()
        {
            base.PreLoad ();
            ExceptionSupport.IgnoreExceptions(
                LayoutTask.ContinueWith(t =>
                                        {
                var sb = new StringBuilder();

                _ItemTemplate.Value.ApplyAndWriteTo(sb, _PreviewParams);

                ToUi.Invoke(this, "LoadContent", sb.ToString ());
            }), true);
        }

        public override void WillShow()
        {
        }

        public override void WillHide()
        {
        }

        public string MiddleContentWidth
        {
            get
            {
                float width = PlatformUtils.ScreenRect.Size.Width - 165;
                return String.Format(AppSupport.EnglishCulture, "{0}", width);
            }
        }

        public string MasterImageHeight {
            get {
                float width = PlatformUtils.ScreenRect.Size.Width;
                // Keeps height at 777/583 of the screen width. For example, a width of 320 gives
                // about 426.45.
                float height = width / 583 * 777;
                return String.Format(AppSupport.EnglishCulture, "{0}", height);
            }
        }

        private StickerPackItemParameters _PreviewParams;

        private static readonly Lazy<TextTemplate> _ItemTemplate = new Lazy<TextTemplate>(()
            => TextTemplate.FromResource("StickerPreview/StickerPreviewItem.html"));

        [DdxBridged]
        public void PurchaseProduct(string productId)
        {
            // Purchase requests for an item already marked as purchased are dropped without
            // notice.
            if (!_PreviewParams.Purchased) {
                Binding.Dispatch(binding => binding.PurchaseProduct(productId));
            }
        }

        [DdxBridged]
        public void Dismiss()
        {
            Binding.Dispatch(binding => binding.Dismiss());
        }

        public interface INativeBinding : IContextProvider
        {
            void Dismiss();
            void PurchaseProduct(string productId);
        }
    }
}
