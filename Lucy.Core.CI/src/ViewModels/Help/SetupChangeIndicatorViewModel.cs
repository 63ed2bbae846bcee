/*
 * Help screen for setting up the change indicator, listing eight topics that each open a help
 * video. The localized texts are taken once in the constructor and serve both as the screen's
 * HelpDetail and as the item titles. PrepareItems pairs each item key with a title and a
 * navigation action built by NavigateToVideo, and gives the first and last items a placement.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Lucy.Core.Common.Services.Localization.Localization;
using Lucy.Core.Common.ViewModels.Base;
using Lucy.Core.Common.ViewModels.Help;
using MvvmCross.ViewModels;

namespace Lucy.Core.CI.ViewModels.Help
{
    /// <summary>
    /// Help content about Setup Change Indicator process.
    /// </summary>
    public class SetupChangeIndicatorViewModel : HelpDetailViewModel
    {
        readonly SetupChangeIndicator _localization;

        /// <inheritdoc />
        public SetupChangeIndicatorViewModel()
        {
            _localization = LocalizationService.Localized.SetupChangeIndicator;
        }

        /// <inheritdoc />
        public override HelpDetail Localization => _localization;

        /// <inheritdoc />
        protected override IList<HelpItem> PrepareItems()
        {
            // Only the usage item passes a description to its video. Items other than the first
            // and last use HelpItem's default placement.
            return new List<HelpItem>
                   {
                       new HelpItem("in_box_item", _localization.FullInstruction, NavigateToVideo(VideoType.Full, _localization.FullInstruction), ItemPlacement.First),
                       new HelpItem("gateway_item", _localization.SetupGateway, NavigateToVideo(VideoType.SetupGateway, _localization.SetupGateway)),
                       new HelpItem("assemble_item", _localization.AssembleChangeIndicator, NavigateToVideo(VideoType.AssembleIndicator, _localization.AssembleChangeIndicator)),
                       new HelpItem("attach_item", _localization.AttachChangeIndicator, NavigateToVideo(VideoType.AttachIndicator, _localization.AttachChangeIndicator)),
                       new HelpItem("use_item", _localization.UseOfChangeIndicator, NavigateToVideo(VideoType.UsingIndicator, _localization.UseOfChangeIndicator, _localization.UseOfChangeIndicatorDescription)),
                       new HelpItem("cleaning_item", _localization.CleaningChangeIndicator, NavigateToVideo(VideoType.CleanIndicator, _localization.CleaningChangeIndicator)),
                       new HelpItem("replace_strip_item", _localization.StripReplacement, NavigateToVideo(VideoType.ReplaceStrip, _localization.StripReplacement)),
                       new HelpItem("battery_item", _localization.BatteryReplacement, NavigateToVideo(VideoType.InsertBattery, _localization.BatteryReplacement), ItemPlacement.Last)
                   };
        }

        /// <summary>
        /// Returns a deferred action: the HelpVideoViewModel is created and navigated to only when
        /// the action runs, with a fresh instance each time. Building the list therefore navigates
        /// nowhere.
        /// </summary>
        Func<Task> NavigateToVideo(VideoType video, string title, string description = null) =>
            () => NavigationService.Navigate(new HelpVideoViewModel(video, title, description));
    }
}
