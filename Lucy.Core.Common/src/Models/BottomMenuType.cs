/*
 * Four menu choices, valued 0 to 3 in declaration order.
 */
namespace Lucy.Core.Common.Models
{
    public enum BottomMenuType
    {
        Home,
        History,
        Notebook,
        Menu
    }
}
