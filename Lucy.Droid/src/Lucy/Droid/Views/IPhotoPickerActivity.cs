/*
 * Contract for an activity that raises PhotoSelected when a photo is chosen.
 */
using System;

namespace Lucy.Droid.Views
{
    public interface IPhotoPickerActivity
    {
        event EventHandler<PhotoSelectedEventArgs> PhotoSelected;
    }
}
