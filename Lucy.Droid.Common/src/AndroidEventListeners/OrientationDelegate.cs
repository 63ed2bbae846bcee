/*
 * Turns raw sensor angles from the Android orientation listener into one of four screen
 * orientations. It calls the supplied callback only when that orientation changes.
 * OnOrientationChanged drops unknown readings and converts the angle with ConvertOrientation. It
 * then compares the result with the last reported value and stores the new value before invoking
 * the callback.
 */
using Android.Content;
using Android.Content.PM;
using Android.Views;
using System;

namespace Lucy.Droid.Common.AndroidEventListeners
{
    public class OrientationDelegate : OrientationEventListener
    {
        private readonly Action<ScreenOrientation> _orientationChangedAction;
        /// <summary>
        /// Starts as Unspecified, which ConvertOrientation never returns for a known angle, so the
        /// first valid reading always triggers the callback.
        /// </summary>
        private ScreenOrientation _lastScreenOrientation = ScreenOrientation.Unspecified;

        public OrientationDelegate(Context context, Action<ScreenOrientation> onOrientationChanged) : base(context)
        {
            _orientationChangedAction = onOrientationChanged;
        }

        public override void OnOrientationChanged(int orientation)
        {
            if (orientation == OrientationUnknown)
            {
                return;
            }

            var newOrientation = ConvertOrientation(orientation);

            if (newOrientation == _lastScreenOrientation)
            {
                return;
            }

            _lastScreenOrientation = newOrientation;
            _orientationChangedAction(newOrientation);
        }

        private static ScreenOrientation ConvertOrientation(int orientation)
        {
            if (orientation == OrientationUnknown)
            {
                return ScreenOrientation.Unspecified;
            }

            // Each band spans 45 degrees either side of its centre, and adjacent bands share their
            // edges, so the earlier check wins: 135 gives ReverseLandscape and 225 gives
            // ReversePortrait. Angles 0 to 44 and 316 to 359 fall through to Portrait.
            var delta = 45;

            if (orientation >= 90 - delta && orientation <= 90 + delta)
            {
                return ScreenOrientation.ReverseLandscape;
            }

            if (orientation >= 180 - delta && orientation <= 180 + delta)
            {
                return ScreenOrientation.ReversePortrait;
            }

            if (orientation >= 270 - delta && orientation <= 270 + delta)
            {
                return ScreenOrientation.Landscape;
            }

            return ScreenOrientation.Portrait;
        }
    }
}
