/*
 * A popup alert page with a title, a message, and confirm and cancel buttons. Each bindable
 * property has a change callback that copies its value straight into the matching named XAML
 * control. Clicking either button first detaches both click handlers, then closes every open
 * popup, then awaits the callback for that button, if one was set. Hiding the confirm button
 * stretches the cancel button across both grid columns.
 */
using GARRIVAN.Sensor.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARRIVAN.Sensor.Views.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomAlert : PopupPage
	{
		#region MessageLabel

		public static BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(CustomAlert), "", BindingMode.OneWay, null, OnMessageChanged);
		private static void OnMessageChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// The cast returns null if the property is attached to some other bindable type, so
			// the callback does nothing in that case.
			var view = bindable as CustomAlert;
			if (view == null)
				return;

			view.MessageLabel.Text = (string)newValue;
		}
		public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }

		#endregion

		#region AlertTile

		public static BindableProperty AlertTitleProperty = BindableProperty.Create(nameof(AlertTitle), typeof(string), typeof(CustomAlert), "", BindingMode.OneWay, null, OnAlertTitleChanged);
		private static void OnAlertTitleChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var view = bindable as CustomAlert;
			if (view == null)
				return;

			// The title is written to AlertTile.Title, not to a label.
			view.AlertTile.Title = (string)newValue;
		}
		public string AlertTitle { get => (string)GetValue(AlertTitleProperty); set => SetValue(AlertTitleProperty, value); }
		#endregion

		#region CancelButton

		public static BindableProperty CancelTextProperty = BindableProperty.Create(nameof(CancelText), typeof(string), typeof(CustomAlert), "", BindingMode.OneWay, null, OnCancelTextChanged);
		private static void OnCancelTextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var view = bindable as CustomAlert;
			if (view == null)
				return;

			view.CancelButton.Text = (string)newValue;
		}
		public string CancelText { get => (string)GetValue(CancelTextProperty); set => SetValue(CancelTextProperty, value); }

		#endregion

		#region ConfirmButton

		public static BindableProperty ConfirmTextProperty = BindableProperty.Create(nameof(ConfirmText), typeof(string), typeof(CustomAlert), "", BindingMode.OneWay, null, OnConfirmTextChanged);
		private static void OnConfirmTextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var view = bindable as CustomAlert;
			if (view == null)
				return;

			view.ConfirmButton.Text = (string)newValue;
		}
		public string ConfirmText { get => (string)GetValue(ConfirmTextProperty); set => SetValue(ConfirmTextProperty, value); }

		#endregion

		#region ConfirmButtonHidden

		public static BindableProperty ConfirmButtonHiddenProperty = BindableProperty.Create(nameof(ConfirmButtonHidden), typeof(bool), typeof(CustomAlert), null, BindingMode.OneWay, null, OnConfirmButtonHiddenChanged);
		private static void OnConfirmButtonHiddenChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var view = bindable as CustomAlert;
			if (view == null)
				return;

			// For example, true hides confirm and gives cancel both columns with 30 margins on
			// each side. False shows confirm, keeps cancel in one column and sets its right margin
			// to 0.
			view.ConfirmButton.IsVisible = !(bool)newValue;
			if (view.ConfirmButton.IsVisible)
			{
				view.CancelButton.Margin = new Thickness(30, 20, 0, 20);
				Grid.SetColumnSpan(view.CancelButton, 1);
			}
			else
			{
				view.CancelButton.Margin = new Thickness(30, 20, 30, 20);
				Grid.SetColumnSpan(view.CancelButton, 2);
			}
		}
		public bool ConfirmButtonHidden { get => (bool)GetValue(ConfirmButtonHiddenProperty); set => SetValue(ConfirmButtonHiddenProperty, value); }

		#endregion

		#region Callback

		/// <summary>
		/// Both callbacks are awaited only after the popups have closed. A null callback means the
		/// button just closes the popup.
		/// </summary>
		public Func<Task> ConfirmCallback { get; set; }

		public Func<Task> CancelCallback { get; set; }

		#endregion

		/// <summary>
		/// This constructor only wires up the buttons. Texts and callbacks must be set afterwards
		/// through the properties.
		/// </summary>
		public CustomAlert()
		{
			InitializeComponent();

			ConfirmButton.Clicked += ConfirmButton_Clicked;
			CancelButton.Clicked += CancelButton_Clicked;
		}

		public CustomAlert(string title, string message, string confirmText, string cancelText, Func<Task> confirmCallback, Func<Task> cancelCallback)
		{
			InitializeComponent();

			ConfirmButton.Clicked += ConfirmButton_Clicked;
			CancelButton.Clicked += CancelButton_Clicked;

			AlertTitle = title;
			Message = message;
			ConfirmText = confirmText;
			CancelText = cancelText;
			ConfirmCallback = confirmCallback;
			CancelCallback = cancelCallback;
			// Hiding follows the confirm callback rather than the confirm text. Passing a null
			// confirmCallback shows a single cancel button, even if confirmText is given.
			ConfirmButtonHidden = confirmCallback == null;
		}

		/// <summary>
		/// Detaching both handlers first means that tapping either button again during the awaited
		/// pop runs no second callback.
		/// </summary>
		private async void CancelButton_Clicked(object sender, EventArgs e)
		{
			ConfirmButton.Clicked -= ConfirmButton_Clicked;
			CancelButton.Clicked -= CancelButton_Clicked;

			// PopAllAsync closes every popup on the stack, not only this alert, before the
			// callback runs.
			await PopupNavigation.Instance.PopAllAsync(true);

			if (CancelCallback != null)
				await CancelCallback();
		}

		private async void ConfirmButton_Clicked(object sender, EventArgs e)
		{
			ConfirmButton.Clicked -= ConfirmButton_Clicked;
			CancelButton.Clicked -= CancelButton_Clicked;

			await PopupNavigation.Instance.PopAllAsync(true);

			if (ConfirmCallback != null)
				await ConfirmCallback();
		}

		/// <summary>
		/// Detaching the handlers here means neither callback runs when the back button is used.
		/// Returning false leaves the press to the default handling.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			ConfirmButton.Clicked -= ConfirmButton_Clicked;
			CancelButton.Clicked -= CancelButton_Clicked;

			return false;
		}

		/// <summary>
		/// A tap on the background also detaches both handlers, so no callback runs for it.
		/// </summary>
		protected override bool OnBackgroundClicked()
		{
			ConfirmButton.Clicked -= ConfirmButton_Clicked;
			CancelButton.Clicked -= CancelButton_Clicked;

			return true;
		}
	}
}
