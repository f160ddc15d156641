using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace BasicApp.UI.Converters
{
    // True while the bound list is empty or not there yet.
    public class LengthToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            !(value is IEnumerable items && items.GetEnumerator().MoveNext());

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
