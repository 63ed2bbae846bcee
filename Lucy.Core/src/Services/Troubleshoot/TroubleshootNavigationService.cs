/*
 * Builds a fixed tree of troubleshooting steps with localized titles and bodies when the service
 * is constructed, then turns paths of child indices into steps and navigates to the troubleshoot
 * view model with such a path. A path is read from the root downward, one child index per level,
 * and a null path stands for the root itself. The shortcut navigation methods pick steps by
 * hard-coded indices into that tree, so they depend on the child order written in
 * CreateStepsHierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;
using Lucy.Core.Common.Services;
using MvvmCross.Navigation;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.ViewModels.Help.Troubleshoot;

namespace Lucy.Core.Services.Troubleshoot
{
    public class TroubleshootNavigationService : ITroubleshootNavigationService
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly Common.Services.Localization.Localization.Troubleshoot _localization;
        private TroubleshootStep _rootStep;

        public TroubleshootNavigationService(IMvxNavigationService navigationService, ILocalizationService localizationService)
        {
            _navigationService = navigationService;
            _localization = localizationService.Localized.Troubleshoot;
            // The tree is built here so that _rootStep is set before any other member can read it.
            CreateStepsHierarchy();
        }

        public Task NavigateToStepByPath(List<int> path)
        {
            // The path list itself is the navigation parameter; passing null opens the root step.
            return _navigationService.Navigate<TroubleshootViewModel, List<int>>(path);
        }

        /// <summary>
        /// Resolves a path by walking the tree from the root, one child index per level.
        /// </summary>
        public TroubleshootStep GetStepForPath(List<int> path)
        {

            if (path == null)
            {
                return _rootStep;
            }

            // Example: path [0, 1] goes root → Steps[0] ("connection_errors") → Steps[1]
            // ("change_indicator"). An empty list returns the root, as null does, and an index
            // past a step's children throws.
            return path.Aggregate(_rootStep,
                (current, index) => current.Steps[index]);
        }

        public Task NavigateToTroubleshoot()
        {
            return NavigateToStepByPath(null);
        }

        /// <summary>
        /// Index 0 of the root's children is the "connection_errors" section; reordering the tree
        /// below changes which step this opens.
        /// </summary>
        public Task NavigateToConnectionErrorsTroubleshoot()
        {
            return NavigateToStepByPath(_rootStep.Steps[0].Path);
        }

        /// <summary>
        /// This opens "change_indicator" inside "connection_errors", not the top-level
        /// "change_indicator_falls_off" at root index 1.
        /// </summary>
        public Task NavigateToChangeIndicatorTroubleshoot()
        {
            return NavigateToStepByPath(_rootStep.Steps[0].Steps[1].Path);
        }

        /// <summary>
        /// The root's children, by index, are: 0 connection_errors, 1 change_indicator_falls_off, 2
        /// status_indications, 3 cleaning, 4 clinical_reactions, 5 faeces, 6 transmitter, 7
        /// gateway. Section steps receive a steps array, while leaf steps receive a title and a
        /// body.
        /// </summary>
        private void CreateStepsHierarchy()
        {
            _rootStep = new TroubleshootStep("troubleshoot", _localization.Title, steps: new[] {
                new TroubleshootStep("connection_errors", _localization.ConnectionErrorSection,
                    steps: new[]
                    {
                        new TroubleshootStep("gateway", _localization.GatewayTitle, _localization.GatewayBody),
                        new TroubleshootStep("change_indicator", _localization.ChangeIndicatorTitle,
                            _localization.ChangeIndicatorBody),
                        new TroubleshootStep("system_range", _localization.SystemRangeTitle,
                            _localization.SystemRangeBody),
                        new TroubleshootStep("network_failure", _localization.NetworkFailureTitle,
                            _localization.NetworkFailureBody)
                    }),
                new TroubleshootStep("change_indicator_falls_off", _localization.ChangeIndicatorFallsOffTitle,
                    _localization.ChangeIndicatorFallsOffBody),

                new TroubleshootStep("status_indications", _localization.StatusIndicationsSection,
                    steps: new[]
                    {
                        new TroubleshootStep("dont_understand_notifications", _localization.DontUnderstandTitle,
                            _localization.DontUnderstandBody),
                        new TroubleshootStep("system_notifies_too_late", _localization.SystemNotifiesTooLateTitle,
                            _localization.SystemNotifiesTooLateBody),
                        new TroubleshootStep("system_notifies_too_early", _localization.SystemNotifiesTooEarlyTitle,
                            _localization.SystemNotifiesTooEarlyBody),
                        new TroubleshootStep("no_notifications", _localization.NoNotificationsTitle,
                            _localization.NoNotificationsBody)
                    }),

                new TroubleshootStep("cleaning", _localization.CleaningSection,
                    steps: new[]
                    {
                        new TroubleshootStep("how_often", _localization.HowOftenTitle, _localization.HowOftenBody),
                        new TroubleshootStep("how_to_clean", _localization.HowToCleanTitle,
                            _localization.HowToCleanBody)
                    }),

                new TroubleshootStep("clinical_reactions", _localization.ClinicalReactionsSection,
                    steps: new[]
                    {
                        new TroubleshootStep("skin_turned_red", _localization.SkinTurnedRedTitle,
                            _localization.SkinTurnedRedBody)
                    }),

                new TroubleshootStep("faeces", _localization.FaecesSection,
                    steps: new[]
                    {
                        new TroubleshootStep("filled_with_faeces", _localization.FilledWithFaecesTitle,
                            _localization.FilledWithFaecesBody)
                    }),

                new TroubleshootStep("transmitter", _localization.TransmitterSection,
                    steps: new[]
                    {
                        new TroubleshootStep("no_transmitter_blinking", _localization.NoBlinkingTitle,
                            _localization.NoBlinkingBody)
                    }),

                new TroubleshootStep("gateway", _localization.GatewaySection,
                    steps: new[]
                    {
                        new TroubleshootStep("no_gateway_blinking", _localization.NoGatewayBlinkingTitle,
                            _localization.NoGatewayBlinkingBody)
                    })
            });

            // SetPaths runs only after the whole tree exists; the Path values read by the shortcut
            // methods come from this call.
            _rootStep.SetPaths();
        }
    }
}
