using System.Globalization;

namespace CYVANO.JobApp.Native.ValueConverters;

/// <summary>
/// Turns a count into that many equal star columns, e.g. 3 into "*,*,*".
/// </summary>
public class ColumnDefinitionConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var columns = new ColumnDefinitionCollection();
        for (var i = 0; i < (value as int? ?? 0); i++)
        {
            columns.Add(new ColumnDefinition(GridLength.Star));
        }

        return columns;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
