/*
 * Exposes a request's outcome as a success flag plus an Error exception.
 */
using System;

namespace Braritra.Shared.Rest.Models
{
    public interface IResponseData
    {
        Exception Error { get; }

        bool IsSuccessful { get; }
    }
}
