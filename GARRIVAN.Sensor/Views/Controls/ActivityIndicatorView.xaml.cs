/*
 * A content view that shows itself and spins its inner activity indicator only while the bindable
 * IsActive flag is true, so setting that one flag from code or a one-way binding turns the whole
 * overlay on or off.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActivityIndicatorView : ContentView
	{
		#region IsActiveProperty

		public static BindableProperty IsActiveProperty = BindableProperty.Create(
			"IsActive", typeof(bool),
			typeof(ActivityIndicatorView), false, BindingMode.OneWay, null, OnActiveChanged, null, null);

		public bool IsActive
		{
			get => (bool)GetValue(IsActiveProperty);
			set => SetValue(IsActiveProperty, value);
		}

		/// <summary>
		/// Runs only when the value actually changes, not for the default false; the one bool sets
		/// the view's visibility, the spinner's visibility and its spinning together.
		/// </summary>
		private static void OnActiveChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var view = bindable as ActivityIndicatorView;
			if (view != null)
			{
				view.IsVisible = (bool)newValue;
				view.TheActivityIndicator.IsVisible = (bool)newValue;
				view.TheActivityIndicator.IsRunning = (bool)newValue;
			}
		}

		#endregion

		private bool isAnimating;

		public ActivityIndicatorView()
		{
			InitializeComponent();
		}
	}
}
