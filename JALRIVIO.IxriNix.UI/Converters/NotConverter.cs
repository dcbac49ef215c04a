/*
 * Negates a bool for one-way bindings; ConvertBack always throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace JALRIVIO.IxriNix.UI.Converters
{
  /// <summary>
  /// Returns the opposite (ie. not) of a bool
  /// </summary>
  public class NotConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The cast throws for null or any non-bool value.
      var orig = (bool)value;
      return !orig;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  
  }
}
