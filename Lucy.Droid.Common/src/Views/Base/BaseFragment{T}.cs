/*
 * Exposes the MvvmCross view model typed as T by casting the base property; a view model of
 * another type makes the getter throw.
 */
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Lucy.Droid.Common.Views.Base
{
    public class BaseFragment<T> : BaseFragment, IMvxFragmentView<T> where T : class, IMvxViewModel
    {
        public new T ViewModel
        {
            get => (T)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
