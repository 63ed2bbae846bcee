/*
 * Contract for an activity that raises ContactSelected when a contact is chosen.
 */
using System;
using Android.Content;

namespace Lucy.Droid.Views
{
    public interface IContactPickerActivity
    {
        event EventHandler<ContactSelectedEventArgs> ContactSelected;
    }
}
