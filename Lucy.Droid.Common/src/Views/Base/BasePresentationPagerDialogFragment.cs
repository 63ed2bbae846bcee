/*
 * Base for a dialog that shows one pager page per view model in ViewModel.PresentedViewModels,
 * with tabs and previous and next buttons. Subclasses assign the view fields, map each view model
 * to a fragment type, call SetupViewPager and update their views in
 * ChangeViewsAttributesByPosition. Button and scroll handlers are attached in OnResume and
 * detached in OnPause, so they are live only while the dialog is resumed and are not attached
 * twice.
 */
using System;
using System.Collections.Generic;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Lucy.Core.Common.ViewModels.Base;
using System.Linq;
using Android.Runtime;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.ViewModels;
using static AndroidX.ViewPager.Widget.ViewPager;

namespace Lucy.Droid.Common.Views.Base
{
    public abstract class BasePresentationPagerDialogFragment<T> : BaseDialogFragment<T>
        where T : BasePagerViewModel
    {
        protected View _close;
        protected View _next;
        protected ViewPager _pager;
        protected View _prev;
        protected TabLayout _tabLayout;

        /// <summary>
        /// Rebuilt on each read. View models with no fragment type are skipped, so three presented
        /// view models with one unmapped give two pages. Each page wraps the existing view model
        /// instance and uses the fragment type's name as its tag.
        /// </summary>
        protected List<MvxViewPagerFragmentInfo> Fragments =>
            ViewModel.PresentedViewModels
                .Select(vm =>
                {
                    var fragType = GetFragmentType(vm);
                    var request = new MvxViewModelInstanceRequest(vm);
                    return fragType == null
                        ? null
                        : new MvxViewPagerFragmentInfo(string.Empty, fragType.ToString(), fragType, request);
                })
                .Where(result => result != null)
                .ToList();

        public override void OnPause()
        {
            base.OnPause();
            if (_next != null)
            {
                _next.Click -= NextClickEvent;
            }

            if (_prev != null)
            {
                _prev.Click -= PrevClickEvent;
            }

            if (_pager != null)
            {
                _pager.PageScrollStateChanged -= ViewPagerScrollStateHandler;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            if (_next != null)
            {
                _next.Click += NextClickEvent;
            }

            if (_prev != null)
            {
                _prev.Click += PrevClickEvent;
            }

            if (_pager != null)
            {
                _pager.PageScrollStateChanged += ViewPagerScrollStateHandler;
            }
        }

        protected abstract void ChangeViewsAttributesByPosition();

        protected abstract Type GetFragmentType(MvxViewModel stepVm);

        protected virtual void SetupViewPager()
        {
            if (_pager != null)
            {
                _pager.Adapter = new MvxCachingFragmentStatePagerAdapter(Activity, ChildFragmentManager, Fragments);
            }
            // _tabLayout is used even when _pager is null, so it must already be assigned.
            _tabLayout.SetupWithViewPager(_pager);
        }

        private void NextClickEvent(object sender, EventArgs e)
        {
            if (_pager == null)
            {
                return;
            }

            // Runs before CurrentItem changes, so it sees the position being left.
            ChangeViewsAttributesByPosition();
            // On the last page, next finishes instead. With three pages, item 2 runs DoneCommand
            // with 0, while item 1 moves to item 2.
            if (_pager.CurrentItem == _pager.Adapter.Count - 1)
            {
                ViewModel.DoneCommand.Execute(0);
            }
            else
            {
                _pager.CurrentItem++;
            }
        }

        private void PrevClickEvent(object sender, EventArgs e)
        {
            if (_pager == null)
            {
                return;
            }

            ChangeViewsAttributesByPosition();
            // On the first page, previous only refreshes the views.
            if (_pager.CurrentItem == 0)
            {
                return;
            }

            _pager.CurrentItem--;
        }

        /// <summary>
        /// Fires on each scroll state change, so swipes also refresh the views.
        /// </summary>
        private void ViewPagerScrollStateHandler(object sender, ViewPager.PageScrollStateChangedEventArgs e)
        {
            ChangeViewsAttributesByPosition();
        }
    }
}
