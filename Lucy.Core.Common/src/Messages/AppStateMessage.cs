/*
 * MvvmCross messenger message carrying an AppState value from its sender to subscribers, set once.
 */
using Braritra.Shared.AppState;
using MvvmCross.Plugin.Messenger;

namespace Lucy.Core.Common.Messages
{
    public class AppStateMessage : MvxMessage
    {
        public AppStateMessage(object sender, AppState appState)
            : base(sender)
        {
            AppState = appState;
        }

        public AppState AppState { get; }
    }
}
