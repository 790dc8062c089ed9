/*
 * Base for meme caption renderers. It turns a canvas view's size into an unscaled drawing area and
 * keeps upper-cased top and bottom captions. It picks a font size by shrinking until a
 * subclass-supplied width measurement fits. Subclasses provide the measurement, the layout and the
 * drawing, and SetMemeText reruns LayoutMemeText on every text change.
 */
using System;

namespace Core.Editor
{
    public abstract class AbstractMemeRenderer<TCanvas> : IDisposable
    {
        protected readonly float CanvasWidth;
        protected readonly float CanvasHeight;

        protected int MaxTextWidth { get; private set; }
        protected string TopText { get; private set; }
        protected string BottomText { get; private set; }

        protected AbstractMemeRenderer(CanvasBaseView canvas, float scale = 1)
        {
            // The view size is divided by scale and truncated to whole units. For example, a
            // 1080-wide view at scale 2 gives 540, and MaxTextWidth then becomes 513.
            CanvasWidth = (int)(canvas.Width / scale);
            CanvasHeight = (int)(canvas.Height / scale);
            MaxTextWidth = (int)(CanvasWidth * 0.95f);
        }

        public void SetMemeText(string top, string bottom)
        {
            // A null argument keeps the previous caption, so one line can change alone. Layout
            // still runs even when both arguments are null.
            if (top != null) {
                TopText = top.ToUpper();
            }
            if (bottom != null) {
                BottomText = bottom.ToUpper();
            }

            LayoutMemeText();
        }
        protected float ComputeSizeForText(string text)
        {
            // Defines a minimum size percentage
            const float minSizePercent = 0.65f;
			const float step = 0.017f;
            float fontSize = 0f;
            // Each pass subtracts the step before measuring, so the first size tried is 1.3 × 0.1
            // × CanvasWidth (130 on a 1000-wide canvas). After 40 passes the percentage is about
            // 0.637, which ends the loop, and the clamp below raises it to 0.65.
            float sizePercent = 1.3169999f;
            int textWidth;
            do
            {
				sizePercent -= step;
                fontSize = sizePercent * 0.1f * CanvasWidth;
                textWidth = CalculateWidthFromTextWithSize(text, fontSize);
            } while (textWidth >= MaxTextWidth && sizePercent > minSizePercent);

            // Ensure that the resulting size is not smaller than the minimal size percentage
            if (sizePercent < minSizePercent)
            {
                sizePercent = minSizePercent;
                fontSize = sizePercent * 0.1f * CanvasWidth;
            }

            return fontSize;
        }
        protected abstract int CalculateWidthFromTextWithSize(string testString, float fontSize);
        protected abstract void LayoutMemeText();
        public abstract void RenderMemeText(TCanvas canvas);

        public void Dispose()
        {
        }
    }
}
