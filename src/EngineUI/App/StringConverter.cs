/*
 * Turns a bound value into text for XAML bindings, using a non-empty string parameter as a format
 * pattern. A null value or a bad pattern yields an empty string, and ConvertBack is not supported.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace Obrotro.EngineUI.App;

internal class StringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        try
        {
            if (parameter is string parameterString && parameterString != String.Empty)
            {
                return String.Format(parameterString, value.ToString());
            }
            
            return value.ToString()!;
        }
        catch (Exception)
        {
            return String.Empty;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
