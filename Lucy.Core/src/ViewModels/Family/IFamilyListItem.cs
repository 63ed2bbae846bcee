/*
 * Declares a family list item whose only exposed member is a read-only title.
 */
namespace Lucy.Core.ViewModels.Family
{
    public interface IFamilyListItem
    {
        string Title { get; }
    }
}
