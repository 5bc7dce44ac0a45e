/*
 * Draws a ring of dots with SkiaSharp and spins the whole view while IsRotating is true. Setting
 * IsRotating to true starts a loop of full 360° turns. The loop checks the flag after each turn,
 * so setting it to false stops the spinning once the current turn ends. Dot size and ring radius
 * are scaled by DPToPixel.
 */
using System;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using System.IO;

namespace GARRIVAN.Sensor.Views.Controls.SkiaControls
{
    public class ActivityIndicator : SkiaCustomControl
    {
        /// <summary>
        /// This is the distance, in DP, from the view's centre to each dot's centre.
        /// </summary>
        private const float centerOffsetMod = 25;
        private const int numberOfBalls = 6;
        private const float ballRadius = 6.0f;
        /// <summary>
        /// This is the time in milliseconds for one full turn, passed to RotateTo.
        /// </summary>
        private const uint animationSpeed = 1250;

        #region Bindable Properties
        public static readonly BindableProperty IsRotatingProperty =
            BindableProperty.Create(nameof(IsRotating), typeof(bool), typeof(ActivityIndicator), default(bool), defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsRotatingPropertyChanged);

        public bool IsRotating
        {
            get { return (bool)GetValue(IsRotatingProperty); }
            set { SetValue(IsRotatingProperty, value); }
        }

        static void IsRotatingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ActivityIndicator)bindable;
            // Only a change to true acts here; a change to false is picked up by the while loop in
            // StartAnimation.
            if (bindable != null && control.IsRotating)
            {
                control.StartAnimation();
            }
        }
        #endregion

        Color ballColor;
        private bool isAnimating;
        SKPaint paint;

        public ActivityIndicator()
        {
            ballColor = (Color)Application.Current.Resources["HighlightColor"];
            isAnimating = false;
            paint = new SKPaint()
            {
                Style = SKPaintStyle.Fill,
                Color = ballColor.ToSKColor(),
                StrokeWidth = DPToPixel(1),
                IsAntialias = true
            };
        }
        public override void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();
            SKSize canvasSize = CanvasSize;

            var x = canvasSize.Width / 2;
            var y = canvasSize.Height / 2;

            // With six dots, the angle steps by 60°.
            double ang = 360.0 / numberOfBalls;
            double newAng = 0;
            // The loop runs seven times. The last pass lands on 360°, the same spot as the first,
            // so six dots show.
            for (int i = 0; i <= numberOfBalls; i++)
            {
                if (i != 0)
                {
                    newAng += ang;
                }
                var radians = (newAng) * Math.PI / 180;
                // For example, on a 100×100 canvas at one pixel per DP, the 60° dot sits at x = 50
                // + 0.5 × 25 = 62.5 and y ≈ 50 + 0.866 × 25 ≈ 71.7.
                float ballX = (float)(x + Math.Cos(radians) * DPToPixel(centerOffsetMod));
                float ballY = (float)(y + Math.Sin(radians) * DPToPixel(centerOffsetMod));
                canvas.DrawCircle(ballX, ballY, DPToPixel(ballRadius), paint);
            }
        }

        async void StartAnimation()
        {
            // This guard stops a second loop from starting if IsRotating is set to true again
            // while a turn is running.
            if (isAnimating)
            {
                return;
            }
            isAnimating = true;
            while (IsRotating)
            {
                // Rotation is reset to 0 each time so that RotateTo(360) makes a full turn again
                // instead of staying at 360.
                Rotation = 0;
                await this.RotateTo(360, animationSpeed);
            }
            isAnimating = false;
        }

    }
}
