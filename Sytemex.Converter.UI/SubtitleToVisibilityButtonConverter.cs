/*
 * A one-way WPF converter that shows or hides a button depending on whether the bound file holds
 * subtitles. The converter parameter picks which of the two buttons is asked about, so one
 * converter serves both.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Sytemex.Converter.UI.Model;

namespace Sytemex.Converter.UI
{
    [ValueConversion(typeof(FileForConvert), typeof(Visibility))]
    class SubtitleToVisibilityButtonConverter : IValueConverter
    {
        public Object Convert(Object value, Type type, Object parameter, System.Globalization.CultureInfo culture)
        {
            FileForConvert fileConvert = (FileForConvert)value;
            // The parameter must be a boxed bool and the value a FileForConvert; a string
            // parameter or another value type makes these casts throw.
            bool isSubtitleButton = (bool)parameter;
            if ((isSubtitleButton && fileConvert.IsContentSubtitle)
                || (!isSubtitleButton && !fileConvert.IsContentSubtitle))
                return Visibility.Visible;
            else return Visibility.Hidden;
        }
        /// <summary>
        /// Only one-way bindings are supported; writing a value back throws.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
