/*
 * A full-screen overlay that dims everything except a spotlight rectangle and frames it with a
 * dashed white border. Below the spotlight it draws a guide arrow, an egg image and optional intro
 * text. Each OnDraw builds the dim layer in a temporary square bitmap, then decodes, scales and
 * draws the images straight onto the view canvas. SpotLightRect and IntroText are public and read
 * on every draw, so callers can change them and invalidate the view.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using System;

namespace App.Droid
{
    public class GuideView : View
    {
        /// <summary>
        /// Gap in pixels between the spotlight and its dashed frame, also used to space the arrow
        /// below it.
        /// </summary>
        private static int DASH_FRAME_OFFSET = 6;

        Paint DashPaint;
        Paint ErasePaint;
        Paint TextPaint;
        RectF DashRect;
        public RectF SpotLightRect;
        public string IntroText;
        Bitmap bmp;
        Canvas eraseCanvas;

        public GuideView(Context context, RectF spotLightRect) : base(context)
        {
            SpotLightRect = spotLightRect;

            DashPaint = new Paint();
            DashPaint.Color = Color.WhiteSmoke;
            DashPaint.StrokeJoin = Paint.Join.Round;
            DashPaint.StrokeCap = Paint.Cap.Round;
            DashPaint.StrokeWidth = 5.0f;
            DashPaint.SetStyle(Paint.Style.Stroke);
            DashPaint.SetPathEffect(new DashPathEffect(new float[] { 15f, 25f }, 0));
            DashPaint.AntiAlias = true;

            ErasePaint = new Paint();
            ErasePaint.Color = Color.White;
            // Multiply with a zero-alpha source sets the result alpha to zero, so drawing this
            // paint clears the spotlight area of the dim layer.
            ErasePaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Multiply));
            ErasePaint.Alpha = 0;
            ErasePaint.AntiAlias = true;

            TextPaint = new Paint();
            TextPaint.SetTypeface(Typeface.Create("Helvetica", TypefaceStyle.Normal));
            TextPaint.Color = Color.WhiteSmoke;
            TextPaint.TextSize = (float)Core.PlatformUtils.ConvertDipToPix(18);
            TextPaint.AntiAlias = true;
            TextPaint.TextAlign = Paint.Align.Center;

            DashRect = new RectF(SpotLightRect.Left - DASH_FRAME_OFFSET,
                SpotLightRect.Top - DASH_FRAME_OFFSET,
                SpotLightRect.Right + DASH_FRAME_OFFSET,
                SpotLightRect.Bottom + DASH_FRAME_OFFSET);
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The layer is a square with the canvas's larger side, so it covers the view in either
            // orientation.
            int w = Math.Max(canvas.Width, canvas.Height);

            bmp = Bitmap.CreateBitmap(w, w, Bitmap.Config.Argb8888);
            eraseCanvas = new Canvas(bmp);

            DashRect.Left = SpotLightRect.Left - DASH_FRAME_OFFSET;
            DashRect.Top = SpotLightRect.Top - DASH_FRAME_OFFSET;
            DashRect.Right = SpotLightRect.Right + DASH_FRAME_OFFSET;
            DashRect.Bottom = SpotLightRect.Bottom + DASH_FRAME_OFFSET;

            // Order matters: dim with alpha 150, clear the spotlight, then draw the dashed frame
            // so it stays visible on top.
            eraseCanvas.DrawARGB(150, 0, 0, 0);
            eraseCanvas.DrawRect(SpotLightRect, ErasePaint);
            eraseCanvas.DrawRect(DashRect, DashPaint);
            eraseCanvas.SetBitmap(null);
            eraseCanvas.Dispose();
            canvas.DrawBitmap(bmp, 0, 0, null);
            bmp.Recycle();
            bmp.Dispose();

            bmp = BitmapFactory.DecodeResource(Resources, Resource.Drawable.ic_guide_arrow);
            int imgWidth = bmp.Width;
            // Arrow height is capped at a third of the space left below the frame after one text
            // line; a canvas of 1000, a frame bottom of 400 and text of 50 give at most 183.
            int imgHeight = Math.Min(bmp.Height, (canvas.Height - (int)DashRect.Bottom - (int)TextPaint.TextSize) / 3);
            if (imgHeight > 0)
            {
                Bitmap scaledBmp = Bitmap.CreateScaledBitmap(bmp, imgWidth, imgHeight, false);
                // The arrow's left edge starts at the spotlight's horizontal center.
                canvas.DrawBitmap(scaledBmp, SpotLightRect.Left + SpotLightRect.Width() / 2, SpotLightRect.Bottom + 2 * DASH_FRAME_OFFSET, null);
                scaledBmp.Recycle();
                scaledBmp.Dispose();
            }

            Paint paint = new Paint(PaintFlags.FilterBitmap);
            var stream = Core.PlatformUtils.GetAssetStream("Shared/GIFSearch/egg.png");
            bmp = BitmapFactory.DecodeStream(stream);
            int eggHeight = Math.Min(bmp.Height, (canvas.Height - (int)DashRect.Bottom - (int)TextPaint.TextSize) / 3);
            // The egg width keeps the image's aspect ratio at the capped height.
            int eggWidth = (int)(bmp.Width * ((float)eggHeight / (float)bmp.Height));
            if (eggWidth > 0 && eggHeight > 0)
            {
                Bitmap scaledBmp = Bitmap.CreateScaledBitmap(bmp, eggWidth, eggHeight, false);
                canvas.DrawBitmap(scaledBmp, SpotLightRect.Left + SpotLightRect.Width() / 2, SpotLightRect.Bottom + imgHeight + 120, paint);
                scaledBmp.Recycle();
                scaledBmp.Dispose();
            }

            if (IntroText != null)
                canvas.DrawText(IntroText, canvas.Width / 2, SpotLightRect.Bottom + imgHeight + 80, TextPaint);
        }
    }
}
