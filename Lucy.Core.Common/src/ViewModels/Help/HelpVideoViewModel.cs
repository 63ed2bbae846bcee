/*
 * Holds a help video's title, description and type, and gives the view the address to play based
 * on the type. VideoUrl is worked out on each read.
 */
using System;

using Lucy.Core.Common.ViewModels.Base;

using MvvmCross.Commands;

namespace Lucy.Core.Common.ViewModels.Help
{
    public class HelpVideoViewModel : BaseViewModel
    {
        public HelpVideoViewModel(VideoType videoType, string title, string description)
        {
            VideoType = videoType;
            Title = title;
            Description = description;

            BackCommand = new MvxAsyncCommand(() => NavigationService.Close(this));
        }

        public VideoType VideoType { get; }
        public string VideoUrl
        {
            get
            {
                // Only Full depends on the current language: its file name comes from the
                // localized indicator-video text and goes through FormatUrl. Every other type
                // returns a fixed address from VideoUrls.
                switch (VideoType)
                {
                    case VideoType.Full:
                        return VideoUrls.FormatUrl(LocalizationService.Localized.IndicatorVideo.VideoFileName);
                    case VideoType.SetupGateway:
                        return VideoUrls.SetupGateway;
                    case VideoType.InsertBattery:
                        return VideoUrls.InsertBattery;
                    case VideoType.AssembleIndicator:
                        return VideoUrls.AssembleIndicator;
                    case VideoType.AttachIndicator:
                        return VideoUrls.AttachIndicator;
                    case VideoType.CleanIndicator:
                        return VideoUrls.CleanIndicator;
                    case VideoType.ReplaceStrip:
                        return VideoUrls.ReplaceStrip;
                    case VideoType.UsingIndicator:
                        return VideoUrls.UsingIndicator;
                    default:
                        // A VideoType value without a case throws when VideoUrl is read, not when
                        // the view model is built.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        public MvxAsyncCommand BackCommand { get; }
        public string Title { get; }
        public string Description { get; }
    }
}
