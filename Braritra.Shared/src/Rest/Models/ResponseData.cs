/*
 * Carries the outcome of a service call: an optional value, where it came from, and success
 * meaning no exception was recorded.
 */
using System;
using Newtonsoft.Json;

namespace Braritra.Shared.Rest.Models
{
    public class ResponseData<TValue> : ResponseData
    {
        public TValue Value { get; set; }

        public DataSource Source { get; set; }
    }

    public class ResponseData : IResponseData
    {
        public Exception Error { get; set; }

        public bool IsSuccessful => Error == null;
    }
}
