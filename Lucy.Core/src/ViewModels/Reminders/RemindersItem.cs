/*
 * Represents one reminder toggle: the bound IsOn value, the last stored state, and callbacks that
 * persist a change and check whether switching on is allowed. UpdateStoredState sets both values
 * together, while OnUpdateState flips IsOn locally before running the update callback.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Lucy.Core.ViewModels.Reminders
{
    public class RemindersItem : MvxNotifyPropertyChanged
    {
        readonly Func<Task> _updateState;
        readonly Func<bool> _canChangeState;
        bool _isOn;
        bool _storedState;

        public RemindersItem(ReminderType type, string title, Func<Task> updateState, Func<bool> canChangeState)
        {
            Title = title;
            Type = type;
            _updateState = updateState;
            _canChangeState = canChangeState;
        }

        #region Bindings

        public string Id => Type.ToString();

        public string Title { get; }

        public ReminderType Type { get; }

        public bool IsOn
        {
            get => _isOn;
            set => SetProperty(ref _isOn, value);
        }

        public bool StoredState
        {
            get => _storedState;
            private set => SetProperty(ref _storedState, value);
        }

        #endregion

        #region Methods

        public void UpdateStoredState(bool state)
        {
            StoredState = state;
            IsOn = state;
        }

        internal Task OnUpdateState()
        {
            // Switching off always succeeds. Switching on uses the check's result, or true when no
            // check was given, so a false check leaves IsOn false.
            IsOn = IsOn ? false : _canChangeState?.Invoke() ?? true;
            return _updateState();
        }

        #endregion
    }
}
