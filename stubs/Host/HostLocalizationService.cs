// Part of the console host that plays the phone for the Lucy core: the texts in the culture of this machine.
using Braritra.Shared.Logging;
using Lucy.Core.Common.Services.Localization;

namespace Lucy.Host
{
    public class HostLocalizationService : LocalizationService
    {
        public HostLocalizationService(ILogService logService)
            : base(logService)
        {
        }
    }
}
