/*
 * Shows a help popup with a title, quick tip, documentation, range and increments texts, and a
 * done button that closes every open popup. Each text is a string bindable property whose change
 * callback copies the new value into a control declared in the XAML. Those controls only exist
 * after InitializeComponent, so both constructors call it before any property is set. Callbacks
 * fire only when a value differs from the current one, so assigning the default empty string
 * leaves the control's XAML text unchanged.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomHelpPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Defaults to the empty string and binds two-way; no validation callback is given, so any
        /// string, including null, is accepted and passed to OnQuickTipChanged.
        /// </summary>
        public static BindableProperty QuickTipProperty =
    BindableProperty.Create(
        "QuickTip",
        typeof(string),
        typeof(CustomHelpPopup),
        "",
        BindingMode.TwoWay,
        null,
        OnQuickTipChanged);

        public String QuickTip
        {
            get { return (String)GetValue(QuickTipProperty); }
            set { SetValue(QuickTipProperty, value); }
        }

        /// <summary>
        /// Runs after the value is stored. The cast yields null for any other bindable type, which
        /// is ignored, and a null newValue clears the label text.
        /// </summary>
        static void OnQuickTipChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var controller = bindable as CustomHelpPopup;
            if (controller != null)
            {
                controller.QuickTipLabel.Text = (string)newValue;
            }
        }

        public static BindableProperty DocumentationProperty =
    BindableProperty.Create(
        "Documentation",
        typeof(string),
        typeof(CustomHelpPopup),
        "",
        BindingMode.TwoWay,
        null,
        OnDocumentationChanged);

        public String Documentation
        {
            get { return (String)GetValue(DocumentationProperty); }
            set { SetValue(DocumentationProperty, value); }
        }

        static void OnDocumentationChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var controller = bindable as CustomHelpPopup;
            if (controller != null)
            {
                controller.DocumentationLabel.Text = (string)newValue;
            }
        }

        /// <summary>
        /// Range is plain display text; nothing here parses it or checks it against Increments.
        /// </summary>
        public static BindableProperty RangeProperty =
    BindableProperty.Create(
        "Range",
        typeof(string),
        typeof(CustomHelpPopup),
        "",
        BindingMode.TwoWay,
        null,
        OnRangeChanged);

        public String Range
        {
            get { return (String)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }

        static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var controller = bindable as CustomHelpPopup;
            if (controller != null)
            {
                controller.RangeLabel.Text = (string)newValue;
            }
        }

        public static BindableProperty IncrementsProperty =
    BindableProperty.Create(
        "Increments",
        typeof(string),
        typeof(CustomHelpPopup),
        "",
        BindingMode.TwoWay,
        null,
        OnIncrementsChanged);

        public String Increments
        {
            get { return (String)GetValue(IncrementsProperty); }
            set { SetValue(IncrementsProperty, value); }
        }

        static void OnIncrementsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var controller = bindable as CustomHelpPopup;
            if (controller != null)
            {
                controller.IncrementsLabel.Text = (string)newValue;
            }
        }


        public static BindableProperty HelpTitleProperty =
    BindableProperty.Create(
        "HelpTitle",
        typeof(string),
        typeof(CustomHelpPopup),
        "",
        BindingMode.TwoWay,
        null,
        OnHelpTitleChanged);

        /// <summary>
        /// Writes to the Title of the HelpTile control, not to a label, so the heading shown comes
        /// from that control's own rendering of Title.
        /// </summary>
        static void OnHelpTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var controller = bindable as CustomHelpPopup;
            if (controller != null)
            {
                controller.HelpTile.Title = (string)newValue;
            }
        }

        public String HelpTitle
        {
            get { return (String)GetValue(HelpTitleProperty); }
            set { SetValue(HelpTitleProperty, value); }
        }

        public static BindableProperty DoneTextProperty =
    BindableProperty.Create(
        "DoneText",
        typeof(string),
        typeof(CustomHelpPopup),
        "",
        BindingMode.TwoWay,
        null,
        OnDoneTextChanged);

        /// <summary>
        /// DoneText is not set by either constructor, so the button keeps its XAML text unless a
        /// caller or binding assigns a different value.
        /// </summary>
        static void OnDoneTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var controller = bindable as CustomHelpPopup;
            if (controller != null)
            {
                controller.DoneButton.Text = (string)newValue;
            }
        }

        public String DoneText
        {
            get { return (String)GetValue(DoneTextProperty); }
            set { SetValue(DoneTextProperty, value); }
        }

        /// <summary>
        /// Used when the popup is built from XAML or by a caller that sets the properties
        /// afterwards.
        /// </summary>
        public CustomHelpPopup()
        {

            InitializeComponent();

            DoneButton.Clicked += DoneButton_Clicked;

        }

        /// <summary>
        /// Assigns the texts in this order after InitializeComponent. For example, passing an empty
        /// string for range leaves RangeLabel with its XAML text, because the value equals the
        /// default.
        /// </summary>
        public CustomHelpPopup(
            string title,
            string quickTip,
            string documentation,
            string range,
            string increments)
        {
            InitializeComponent();

            DoneButton.Clicked += DoneButton_Clicked;

            HelpTitle = title;
            QuickTip = quickTip;
            Documentation = documentation;
            Range = range;
            Increments = increments;

        }

        async void DoneButton_Clicked(object sender, EventArgs e)
        {
            // Unsubscribes before awaiting so a second tap while the pop is still running cannot
            // start another PopAllAsync.
            DoneButton.Clicked -= DoneButton_Clicked;
            // Pops all popups on the navigation stack, including any opened beneath or above this
            // one.
            await PopupNavigation.Instance.PopAllAsync();
        }

    }
}
