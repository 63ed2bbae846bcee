/*
 * Declares the transmitter calls for status, connecting by identifier, testing the connection and
 * disconnecting; RestTransmitterService implements them over HTTP.
 */
using System;
using System.Threading.Tasks;
using Braritra.Shared.Rest.Models;
using Lucy.Core.Common.Models;

namespace Lucy.Core.CI.Services.LucyApi
{
    public interface ITransmitterService : IDisposable
    {
        Task<ResponseData<StatusResult>> GetStatusAsync();
        Task<ResponseData> ConnectTransmitterAsync(string identifier);
        Task<ResponseData<bool>> TestConnectionAsync();
        Task<ResponseData> DisconnectTransmitterAsync();
    }
}
