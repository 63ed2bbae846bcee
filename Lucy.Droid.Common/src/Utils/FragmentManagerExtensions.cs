/*
 * Finds fragments by back stack position, assuming each entry's name is the tag its fragment was
 * added with.
 */
using AndroidX.Fragment.App;

namespace Lucy.Droid.Common.Utils
{
    public static class FragmentManagerExtensions
    {
        public static Fragment GetFragmentByIndex(this FragmentManager fragmentManager, int index)
        {
            var backStackEntry = fragmentManager.GetBackStackEntryAt(index);
            var fragmentTag = backStackEntry.Name;
            return fragmentManager.FindFragmentByTag(fragmentTag);
        }

        public static void RemoveFragment(this FragmentManager fragmentManager, Fragment fragment)
        {
            var fragmentTransaction = fragmentManager.BeginTransaction();
            fragmentTransaction.Remove(fragment);
            fragmentTransaction.CommitNow();
            // Pops the top entry, which matches the removed fragment only when callers pass the
            // topmost one, as ActivityHelper does.
            fragmentManager.PopBackStack();
        }
    }
}
