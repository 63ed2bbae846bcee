/*
 * Supplies a view pager with a sliding list of diagram pages, each a fresh InsightPageView
 * fragment bound to its own DiagramPage view model taken from InsightsViewModel. FragmentsInfo
 * holds the page order: Reset seeds it with the previous and current pages, and MovedToPrevious
 * and MovedToNext add a page at the front or back as the user reaches an end. Each change is
 * followed by NotifyDataSetChanged. GetItem, GetTag and GetPageTitleFormatted all index into that
 * list by position, so every position shifts when a page is inserted at the front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;
using Lucy.Core.CI.ViewModels.Insights;
using MvvmCross.Droid.Support.V4;
using MvvmCross.ViewModels;
using Java.Lang;
using Lucy.Droid.CI.Views.Insights;
using MvvmCross;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Lucy.Droid.CI.AndroidAdapters
{
    public class InsightsPagerAdapter : MvxCachingFragmentPagerAdapter
    {
        /// <summary>
        /// Pairs the pager's fragment description with the exact view model instance, so GetItem
        /// can hand that same instance to the new fragment.
        /// </summary>
        public class MvxContextedPagerInfo
        {
            public MvxContextedPagerInfo(MvxViewPagerFragmentInfo mvxViewPagerFragmentInfo, MvxViewModel viewModel)
            {
                MvxViewPagerFragmentInfo = mvxViewPagerFragmentInfo;
                ViewModel = viewModel;
            }

            public MvxViewPagerFragmentInfo MvxViewPagerFragmentInfo { get; }
            public MvxViewModel ViewModel { get; }
        }

        private static readonly Type FragmentType = typeof(InsightPageView);
        private readonly Type _activityType;
        private readonly Context _context;
        private readonly InsightsViewModel _viewModel;

        public InsightsPagerAdapter(InsightsViewModel viewModel, Context context, FragmentManager fragmentManager) : base(fragmentManager)
        {
            _context = context;
            FragmentsInfo = new List<MvxContextedPagerInfo>();
            // The type of the current top activity is captured once here and later passed to
            // IsFragmentCacheable in GetItem.
            _activityType = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.GetType();
            _viewModel = viewModel;
        }

        /// <summary>
        /// Used when the runtime wraps an existing Java object; it sets up only the page list and
        /// the activity type.
        /// </summary>
        protected InsightsPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
            FragmentsInfo = new List<MvxContextedPagerInfo>();
            _activityType = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.GetType();
        }

        public override int Count => FragmentsInfo.Count;
        public List<MvxContextedPagerInfo> FragmentsInfo { get; }

        public void CleanFragments()
        {
            FragmentsInfo.Clear();
            NotifyDataSetChanged();
        }

        public override Fragment GetItem(int position, Fragment.SavedState fragmentSavedState = null)
        {
            var mvxContextedPagerInfo = FragmentsInfo.ElementAt(position);
            var fragment = Fragment.Instantiate(_context,
                MvxFragmentExtensions.FragmentJavaName(mvxContextedPagerInfo.MvxViewPagerFragmentInfo.FragmentType));

            if (fragment is not IMvxFragmentView view)
            {
                return fragment;
            }

            // A cacheable fragment that is being restored from saved state is returned as is,
            // without a view model or arguments.
            if (view.GetType().IsFragmentCacheable(_activityType) && fragmentSavedState is not null)
            {
                return fragment;
            }

            view.ViewModel = mvxContextedPagerInfo.ViewModel;
            fragment.Arguments = GetArguments(mvxContextedPagerInfo.MvxViewPagerFragmentInfo);

            return fragment;
        }

        /// <summary>
        /// Returning PositionNone makes the pager treat every current fragment as gone, so after
        /// NotifyDataSetChanged all pages are rebuilt from FragmentsInfo.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionNone;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            var mvxContextedPagerInfo = FragmentsInfo.ElementAt(position);
            return new Java.Lang.String(mvxContextedPagerInfo.MvxViewPagerFragmentInfo.Title);
        }

        public int MovedToNext(int index)
        {
            // A page is appended only when every existing page is a DiagramPage starting more than
            // seven days before NextStartDate. A page of another type yields null, fails the
            // comparison and blocks the append. Example: NextStartDate on the 15th gives a cutoff
            // of the 8th, so pages starting on the 1st qualify.
            if (FragmentsInfo?.Count > 0 && _viewModel != null &&
                FragmentsInfo.All(i =>
                    (i.ViewModel as DiagramPage)?.StartDate < _viewModel.NextStartDate.AddDays(-7)))
            {
                FragmentsInfo.Add(CreateNewPage(_viewModel.GetNextPage()));
                NotifyDataSetChanged();
                index += 1;
            }
            else if (index == 0 && _viewModel.CanMoveNext)
            {
                index += 1;
            }
            return index;
        }

        public int MovedToPrevious(int index)
        {
            // Prepending shifts every page right by one, so the returned index is raised to keep
            // the same page selected.
            if (index == 0 && _viewModel.CanMovePrevious)
            {
                FragmentsInfo.Insert(0, CreateNewPage(_viewModel.GetPreviousPage()));
                NotifyDataSetChanged();
                index += 1;
            }

            return index;
        }

        public void Reset()
        {
            // Appends the current page and then puts the previous page at index 0, so an empty
            // list becomes [previous, current].
            FragmentsInfo.Add(CreateNewPage(_viewModel.CurrentPage));
            NotifyDataSetChanged();
            FragmentsInfo.Insert(0, CreateNewPage(_viewModel.GetPreviousPage()));
            NotifyDataSetChanged();
        }

        protected override string GetTag(int position)
        {
            var info = FragmentsInfo.ElementAt(position);
            return info.MvxViewPagerFragmentInfo.Tag;
        }

        private static MvxContextedPagerInfo CreateNewPage(DiagramPage vm)
        {
            var request = new MvxViewModelInstanceRequest(vm);
            // The tag combines the fragment type and the start date, so pages with different start
            // dates get different tags. The title is left empty.
            var tag = $"{FragmentType}_{vm.StartDate}";
            return new MvxContextedPagerInfo(
                new MvxViewPagerFragmentInfo(string.Empty, tag, FragmentType, request),
                vm);
        }

        /// <summary>
        /// Packs the page's view model request into the fragment's arguments Bundle, serialized to
        /// JSON by the registered navigation serializer.
        /// </summary>
        private static Bundle GetArguments(MvxViewPagerFragmentInfo fragmentInfo)
        {
            var json = Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>().Serializer
                .SerializeObject(fragmentInfo.Request);

            var arguments = new Bundle();
            arguments.PutString("__mvxViewModelRequest", json);
            return arguments;
        }
    }
}
