/*
 * Holds one row of the account menu: its type, its shown title and the command a tap runs. Id is
 * the type's name, for example "SignOut".
 */
using Lucy.Core.Common.ViewModels.Base;
using MvvmCross.Commands;

namespace Lucy.Core.ViewModels.Menu.MyAccount
{
    public class MyAccountItem
    {
        public string Id => ItemType.ToString();
        public string Title { get; }
        public MyAccountItemType ItemType { get; }
        public MvxAsyncCommand ItemTapCommand { get; }

        public MyAccountItem(MyAccountItemType itemType, string title, MvxAsyncCommand itemTapCommand)
        {
            ItemType = itemType;
            Title = title;
            ItemTapCommand = itemTapCommand;
        }
    }
}
