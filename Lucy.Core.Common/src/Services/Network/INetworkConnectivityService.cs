/*
 * Reports through one property whether the network is reachable.
 */
namespace Lucy.Core.Common.Services.Network
{
    public interface INetworkConnectivityService
    {
        bool IsReachable { get; }
    }
}
