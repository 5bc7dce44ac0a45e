/*
 * Lays out a sortable column header whose bindable properties push their values straight into the
 * XAML-named children CategoryLabel and ArrowIcon. Each change callback casts the bindable to
 * SortLabel, does nothing if the cast fails, and then copies the new value into one child
 * property. Selected and SelectedAscending act on the same arrow independently: one sets its
 * visibility, the other sets its rotation.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SortLabel : ContentView
    {
        public SortLabel()
        {
            // This builds CategoryLabel and ArrowIcon from the XAML, and every change callback
            // below writes to them.
            InitializeComponent();
        }

        // BINDABLE PROPERTIES
        public static BindableProperty LabelColorProperty =
           BindableProperty.Create(
               propertyName: "LabelColorProperty",
               returnType: typeof(Color),
               declaringType: typeof(SortLabel),
               defaultValue: Color.Default,
               propertyChanged: OnLabelColorChanged);
        public Color LabelColor
        {
            get => (Color)GetValue(LabelColorProperty);
            set => SetValue(LabelColorProperty, value);
        }
        static void OnLabelColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as SortLabel;
            // The null check skips the update when the bindable is not a SortLabel.
            if (view != null)
            {
                view.CategoryLabel.TextColor = (Color)newValue;
            }
        }


        public static BindableProperty LabelTextProperty =
           BindableProperty.Create(
               propertyName: "LabelTextProperty",
               returnType: typeof(String),
               declaringType: typeof(SortLabel),
               defaultValue: "",
               propertyChanged: OnLabelTextChanged);
        public String LabelText
        {
            get => (String)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }
        static void OnLabelTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as SortLabel;
            if (view != null)
            {
                // A null text is passed to the label as it is.
                view.CategoryLabel.Text = (String)newValue;
            }
        }


        public static BindableProperty SelectedProperty =
           BindableProperty.Create(
               propertyName: "SelectedProperty",
               returnType: typeof(Boolean),
               declaringType: typeof(SortLabel),
               defaultValue: false,
               propertyChanged: OnSelectedChanged);
        public Boolean Selected
        {
            get => (Boolean)GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }
        /// <summary>
        /// Only the arrow's visibility changes here, so its rotation is kept while it is hidden.
        /// For example, Selected=true with SelectedAscending=true shows the arrow turned 180
        /// degrees.
        /// </summary>
        static void OnSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as SortLabel;
            if (view != null)
            {
                view.ArrowIcon.IsVisible = (Boolean)newValue;
            }
        }


        public static BindableProperty SelectedAscendingProperty =
           BindableProperty.Create(
               propertyName: "SelectedAscendingProperty",
               returnType: typeof(Boolean),
               declaringType: typeof(SortLabel),
               defaultValue: false,
               propertyChanged: OnSelectedAscendingChanged);
        public Boolean SelectedAscending
        {
            get => (Boolean)GetValue(SelectedAscendingProperty);
            set => SetValue(SelectedAscendingProperty, value);
        }
        static void OnSelectedAscendingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as SortLabel;
            if (view != null)
            {
                // Ascending turns the DownArrow glyph half a turn; descending shows it unrotated.
                if((Boolean)newValue == true)
                    view.ArrowIcon.Rotation = 180;
                else
                    view.ArrowIcon.Rotation = 0;
            }
        }


        /// <summary>
        /// Unlike the other properties, this one has no default value and no change callback, so
        /// setting it updates no child view.
        /// </summary>
        public static BindableProperty SortCommandProperty =
           BindableProperty.Create(
               propertyName: "SortCommand",
               returnType: typeof(ICommand),
               declaringType: typeof(SortLabel));
        public ICommand SortCommand
        {
            get => (ICommand)GetValue(SortCommandProperty);
            set => SetValue(SortCommandProperty, value);
        }
    }
}
