/*
 * Contract for pager fragments: page selection and applying activity settings.
 */
namespace Lucy.Droid.Common.Views
{
    public interface IPagerFragment
    {
        void PageSelected();
        void SetFragmentActivitySettings();
    }
}
