using System.Globalization;

namespace CYVANO.JobApp.Native.ValueConverters;

/// <summary>
/// True for a string with at least one non-white-space character.
/// </summary>
public class StringHasValueConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        !string.IsNullOrWhiteSpace(value as string);

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
