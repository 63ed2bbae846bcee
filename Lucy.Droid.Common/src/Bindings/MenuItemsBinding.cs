/*
 * MvvmCross target binding that pushes each bound list of bottom menu entries into a LucyTabView.
 */
using System.Collections.Generic;
using Lucy.Core.Common.Models;
using Lucy.Droid.Common.Views.Custom;
using MvvmCross.Platforms.Android.Binding.Target;

namespace Lucy.Droid.Common.Bindings
{
    public class MenuItemsBinding : MvxAndroidTargetBinding<LucyTabView, IList<BottomMenu>>
    {
        public MenuItemsBinding(LucyTabView target) : base(target)
        {
        }

        protected override void SetValueImpl(LucyTabView target, IList<BottomMenu> value)
        {
            // The value is forwarded unchanged, null included.
            target.BindBottomMenuList(value);
        }
    }
}
