/*
 * Value converter from a boolean to Android visibility: true gives Visible and false gives Gone,
 * unless the binding parameter is boolean true, which inverts this.
 */
using MvvmCross.Converters;
using System;
using System.Globalization;
using Android.Views;

namespace Lucy.Droid.Common.Converters
{
    public class VisibilityGoneValueConverter : MvxValueConverter<bool, ViewStates>
    {
        protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            var invert = (parameter is bool inverse) && inverse;

            // Uses XOR, so value true with invert true gives false and the view is Gone.
            return (value ^ invert) == false ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
