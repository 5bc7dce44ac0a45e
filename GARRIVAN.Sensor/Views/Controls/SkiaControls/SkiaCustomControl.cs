/*
 * Base class for SkiaSharp canvas controls. It routes the paint event to a virtual handler and
 * offers conversion between DP and pixels plus a centred rectangle that keeps _aspectRatio. The
 * default paint recomputes _enclosingRect, clears the canvas and outlines the rectangle in light
 * grey. DPToPixel and PixelToDP divide by the view's Width, so they give sensible results only
 * once the view has a non-zero size.
 */
using Xamarin.Forms;


using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace GARRIVAN.Sensor.Views.Controls.SkiaControls
{
    public class SkiaCustomControl : SKCanvasView
    {
        protected SKSize _previousCanvasSize;
        /// <summary>
        /// This is width divided by height for the rectangle that EnclosingRect builds. The default
        /// of 1 gives a square.
        /// </summary>
        protected float _aspectRatio;
        protected SKRect _enclosingRect;

        public SkiaCustomControl() : base()
        {
            // The virtual method is subscribed, so a subclass override receives the paint event.
            PaintSurface += OnCanvasViewPaintSurface;
            _previousCanvasSize = new SKSize(0, 0);
            _aspectRatio = 1.0f;
        }

        protected virtual void CalculateRectangles()
        {

            _enclosingRect = EnclosingRect();
        }


        /// <summary>
        /// This scales by canvas pixels per view unit. For example, a 300 px canvas on a view 100
        /// wide makes DPToPixel(2) return 6.
        /// </summary>
        protected float DPToPixel(float val)
        {
            return val * CanvasSize.Width / (float)Width;
        }

        protected float PixelToDP(float val)
        {
            return val * (float)Width / CanvasSize.Width;
        }

        /// <summary>
        /// Calculates a largest possible inscribe square in the view 
        /// </summary>
        protected SKRect EnclosingRect()
        {
            float height;
            // The height is limited so that the width (height × ratio) fits. For example, with
            // ratio 1, a 300×200 canvas gives 200 and a 200×300 canvas also gives 200.
            if (CanvasSize.Height * _aspectRatio > CanvasSize.Width)
            {
                height = CanvasSize.Width / _aspectRatio;
            }
            else
            {
                height = CanvasSize.Height;
            }

            // Taking off 2 DP leaves a 1 DP margin on each side, so the 1 DP outline stroke stays
            // inside the canvas.
            height -= DPToPixel(2);

            return EnclosingRect(height);
        }

        protected SKRect EnclosingRect(float height)
        {
            SKPoint center = new SKPoint(CanvasSize.Width / 2, CanvasSize.Height / 2);

            float width = height * _aspectRatio;

            return new SKRect()
            {
                Left = center.X - width * 0.5f,
                Right = center.X + width * 0.5f,
                Top = center.Y - height * 0.5f,
                Bottom = center.Y + height * 0.5f
            };
        }

        protected void PrepCanvas(SKImageInfo info, SKCanvas canvas)
        {
            // The rectangles are recomputed on every paint, so a resized canvas is picked up.
            CalculateRectangles();
            canvas.Clear();
        }

        protected void FillAndStroke(SKCanvas canvas, SKRect rect, SKColor fillColor, SKColor strokeColor, byte fillOpacity = 255)
        {
            using (SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = fillColor.WithAlpha(fillOpacity)
            })
                canvas.DrawRect(rect, paint);

            // draw the outline
            using (SKPaint strokePaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = DPToPixel(1),
                Color = strokeColor
            })
                canvas.DrawRect(rect, strokePaint);
        }

        public virtual void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;
            PrepCanvas(info, canvas);

            // The using declaration disposes the paint when the method returns.
            using var _bkgrndPaint = new SKPaint()
            {
                Style = SKPaintStyle.Stroke,
                Color = SKColors.LightGray,
                StrokeWidth = DPToPixel(1)
            };

            canvas.DrawRect(_enclosingRect, _bkgrndPaint);
        }
    }
}
