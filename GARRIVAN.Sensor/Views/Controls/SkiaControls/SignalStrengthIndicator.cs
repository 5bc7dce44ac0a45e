/*
 * Draws a five-bar signal meter whose bars rise in equal steps from left to right and light up
 * according to SignalStrength on a percentage scale. CalculateRectangles caches the drawing area
 * in _enclosingRect, which the paint handler then splits into bars and gaps. Unlit bars are drawn
 * translucent, or, with Outline, passed to FillAndStroke with zero alpha. Every bar takes
 * AlertColor once the strength falls to AlertThreshold or below.
 */
using System;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace GARRIVAN.Sensor.Views.Controls.SkiaControls
{
    public class SignalStrengthIndicator : SkiaCustomControl
    {
        private const float LowLevel = 15.0f;
        private const int BarCount = 5;
        /// <summary>
        /// Fraction of the enclosing width given to the four gaps combined, before rounding and the
        /// minimum gap are applied.
        /// </summary>
        private const float GapPercent = 0.25f;
        public static readonly BindableProperty SignalStrengthProperty = BindableProperty.Create(
            propertyName: "SignalStrength",
            returnType: typeof(float),
            declaringType: typeof(SignalStrengthIndicator),
            defaultValue: 0f,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: SignalStrengthChanged,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            propertyName: "Color",
            returnType: typeof(Color),
            declaringType: typeof(SignalStrengthIndicator),
            defaultValue: Color.Black,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: null,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);
        public static readonly BindableProperty AlertColorProperty = BindableProperty.Create(
            propertyName: "AlertColor",
            returnType: typeof(Color),
            declaringType: typeof(SignalStrengthIndicator),
            defaultValue: Color.Red,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: null,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);
        /// <summary>
        /// Compared with SignalStrength using &lt;=, so with both defaults at 0 the bars start in
        /// AlertColor.
        /// </summary>
        public static readonly BindableProperty AlertThresholdProperty = BindableProperty.Create(
            propertyName: "AlertThreshold",
            returnType: typeof(int),
            declaringType: typeof(SignalStrengthIndicator),
            defaultValue: 0,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: null,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);
        public static readonly BindableProperty OutlineProperty = BindableProperty.Create(
            propertyName: "Outline",
            returnType: typeof(bool),
            declaringType: typeof(SignalStrengthIndicator),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: null,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);

        public SignalStrengthIndicator() { }

        public float SignalStrength
        {
            get { return (float)GetValue(SignalStrengthProperty); }
            set { SetValue(SignalStrengthProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public Color AlertColor
        {
            get { return (Color)GetValue(AlertColorProperty); }
            set { SetValue(AlertColorProperty, value); }
        }

        public int AlertThreshold
        {
            get { return (int)GetValue(AlertThresholdProperty); }
            set { SetValue(AlertThresholdProperty, value); }
        }

        public bool Outline
        {
            get { return (bool)GetValue(OutlineProperty); }
            set { SetValue(OutlineProperty, value); }
        }

        /// <summary>
        /// Only SignalStrength has this callback. Changes to the colors, the threshold or Outline
        /// take effect at the next paint that has another cause.
        /// </summary>
        private static void SignalStrengthChanged(BindableObject obj, object oldValue, object newValue)
        {
            var indicator = obj as SignalStrengthIndicator;
            indicator?.InvalidateSurface();
        }

        protected override void CalculateRectangles()
        {
            _enclosingRect = EnclosingRect();
        }

        /// <summary>
        /// Bars are laid side by side from the left edge and all share the bottom edge. The height
        /// is the given percentage of the enclosing height, so 40 gives a bar 0.4 times as tall.
        /// </summary>
        private SKRect GetBarRect(SKRect enclosingRect, float barWidth, int index, float percentage, float spacing)
        {
            float left = enclosingRect.Left + index * (barWidth + spacing);
            return new SKRect
            {
                Left = left,
                Right = left + barWidth,
                Top = enclosingRect.Bottom - (enclosingRect.Height * (percentage / 100f)),
                Bottom = enclosingRect.Bottom
            };
        }

        private void DrawBar(SKCanvas canvas, SKRect barRect, SKColor barColor)
        {
            using SKPaint barPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = barColor,
                StrokeWidth = DPToPixel(1.0f)
            };
            canvas.DrawRect(barRect, barPaint);
        }

        public override void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            PrepCanvas(args.Info, canvas);
            // With a 100-unit-wide area, 100 * 0.25 / 4 = 6.25 rounds to a gap of 6, and the four
            // gaps take 24. That leaves floor((100 - 24) / 5) = 15 per bar, with 1 unit unused on
            // the right because the floored remainder is not redistributed.
            float gap = Math.Max((float)Math.Round(_enclosingRect.Width * GapPercent / (BarCount - 1)), PixelToDP(1.0f));
            float spaceTakenByGaps = gap * (BarCount - 1);
            float barWidth = (float)Math.Floor((_enclosingRect.Width - spaceTakenByGaps) / BarCount);
            // Integer division gives 20, so the bar heights are 20, 40, 60, 80 and 100 percent.
            float increment = 100 / BarCount;
            SKColor barColor = GetColor();
            for (int index = 0; index < BarCount; index++)
            {
                SKRect barRect = GetBarRect(_enclosingRect, barWidth, index, increment * (index + 1), gap);
                // A bar lights when the strength exceeds its lower step, index * 20. A strength of
                // 45 lights bars 0 to 2 and leaves bars 3 and 4 unlit, while a strength of 0
                // lights none.
                bool barIsBelowCurrentLevel = SignalStrength > index * increment;
                if (Outline)
                {
                    // Lit bars pass alpha 255 and unlit ones pass 0, with the same color given for
                    // both color arguments.
                    FillAndStroke(canvas, barRect, barColor, barColor, (byte)(barIsBelowCurrentLevel ? 255 : 0));
                }
                else
                {
                    // Unlit bars keep the same color at alpha 127 instead of being left out, so
                    // all five steps stay visible.
                    DrawBar(canvas, barRect, (barIsBelowCurrentLevel ? barColor: new SKColor(barColor.Red, barColor.Green, barColor.Blue, 127)));
                }
            }
        }

        private SKColor GetColor()
        {
            // AlertThreshold is an int compared with the float strength, so a threshold of 20
            // switches to AlertColor at 20.0 but not at 20.5.
            return SignalStrength <= AlertThreshold ? AlertColor.ToSKColor() : Color.ToSKColor();
        }
    }
}
