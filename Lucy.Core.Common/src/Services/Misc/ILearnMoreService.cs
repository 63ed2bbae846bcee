/*
 * One awaitable call that presents the learn-more content.
 */
using System.Threading.Tasks;

namespace Lucy.Core.Common.Services.Misc
{
    public interface ILearnMoreService
    {
        Task ShowLearnMore();
    }
}
