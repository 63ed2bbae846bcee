/*
 * Navigation to troubleshooting screens; a step is addressed by a list of integers, which
 * GetStepForPath resolves to a step and NavigateToStepByPath opens.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lucy.Core.Common.Models;

namespace Lucy.Core.Common.Services
{
    public interface ITroubleshootNavigationService
    {
        Task NavigateToStepByPath(List<int> path);

        TroubleshootStep GetStepForPath(List<int> path);

        Task NavigateToTroubleshoot();

        Task NavigateToConnectionErrorsTroubleshoot();

        Task NavigateToChangeIndicatorTroubleshoot();
    }
}
