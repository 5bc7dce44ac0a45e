using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.Converters
{
    public class InverseBoolConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool flag && flag);
    }

    /// <summary>
    /// True when the list is missing or has no items.
    /// </summary>
    public class EmptyListConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is IEnumerable list && list.GetEnumerator().MoveNext());
    }

    public class NotEmptyListConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is IEnumerable list && list.GetEnumerator().MoveNext();
    }

    public class NotNullObjectConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value != null;
    }

    public class NullObjectConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value == null;
    }

    /// <summary>
    /// A checkbox glyph of the Material Icons font, checked or blank.
    /// </summary>
    public class BoolToCheckboxImageConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool flag && flag ? "\uE834" : "\uE835";
    }

    /// <summary>
    /// A list row's icon: the delete glyph while the list is being edited, else the right arrow
    /// (Delete and RightArrow in Styling/Icons.xaml).
    /// </summary>
    public class CellDeletingConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool flag && flag ? "\uE872" : "\uE409";
    }

    /// <summary>
    /// A list row's icon: the check glyph (Check in Styling/Icons.xaml) on the row (the
    /// parameter) whose item is the selected one.
    /// </summary>
    public class CellSelectingConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value != null && parameter is BindableObject row && Equals(row.BindingContext, value) ? "\uE5CA" : string.Empty;
    }

    /// <summary>
    /// The AutomationId of a list row: the item's name followed by the row's kind (the parameter).
    /// </summary>
    public class ListItemToAutomationIdConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => $"{value}{parameter}";
    }
}
