/*
 * Fills the whole control with a vertical gradient from StartColor at the top to EndColor at the
 * bottom, redrawn on each paint once the constructor hooks the handler.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.Views.Controls.SkiaControls
{
    public class GradientBackground : SkiaCustomControl
    {

        public GradientBackground()
        {
            PaintSurface += GradientBackground_PaintSurface;
        }

        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }

        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }

        private void GradientBackground_PaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            using (SKPaint paint = new SKPaint())
            {
                // Both points lie on the horizontal centre, so the color changes only with height;
                // a null position array spreads the two colors evenly.
                paint.Shader = SKShader.CreateLinearGradient(
                    new SKPoint(info.Width / 2f, 0),
                    new SKPoint(info.Width / 2f, info.Height),
                    new SKColor[] { StartColor.ToSKColor(), EndColor.ToSKColor() },
                    null,
                    SKShaderTileMode.Clamp);
                canvas.DrawRect(0, 0, info.Width, info.Height, paint);
            }
        }

        /// <summary>
        /// Defaults are read from Application.Current.Resources during type initialization, so the
        /// application and these keys must exist first. Neither property has a change callback, so
        /// a new color appears only on the next paint.
        /// </summary>
        public static BindableProperty StartColorProperty = BindableProperty.Create(
            "StartColor",
            typeof(Color),
            typeof(GradientBackground),
            (Color)Application.Current.Resources["BackgroundColor"]);

        public static BindableProperty EndColorProperty = BindableProperty.Create(
            "EndColor",
            typeof(Color),
            typeof(GradientBackground),
            (Color)Application.Current.Resources["GradientDark"]);
    }
}
