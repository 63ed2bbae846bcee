/*
 * Value converter that hides a view with Gone for null or empty text and shows it for any other
 * string, whitespace included.
 */
using Android.Views;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Lucy.Droid.Common.Converters
{
    public class TextToVisibilityConverter : MvxValueConverter<string, ViewStates>
    {
        protected override ViewStates Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
