/*
 * Makes a span of text clickable so that a tap runs a bound MvvmCross command; a null command is
 * refused at construction.
 */
using System;
using Android.Text.Style;
using Android.Views;
using MvvmCross.Commands;

namespace Lucy.Droid.Common.Utils
{
    public class CommandSpan : ClickableSpan
    {
        private readonly IMvxCommand _command;

        public CommandSpan(IMvxCommand command)
        {
            _command = command ?? throw new ArgumentNullException("command");
        }

        public override void OnClick(View widget)
        {
            _command.Execute();
        }
    }
}
