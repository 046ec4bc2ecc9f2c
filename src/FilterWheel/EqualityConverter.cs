/*
 * Compares a bound value with the converter parameter by their string forms, and on the way back
 * writes the parameter into the source only when the target turns true.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Filter
{
    public class EqualityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // When both sides are null, both strings are null and match, so the result is true.
            return value?.ToString() == parameter?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing leaves the source unchanged, so a target turning false never
            // clears the value.
            if (value is bool isChecked && isChecked)
                return parameter?.ToString();
            else
                return Binding.DoNothing;

        }
    }
}
