/*
 * A value type that reads one integer Id from the JSON key Id.
 */
using Newtonsoft.Json;

namespace Lucy.Core.Common.Models
{
    public struct CrudResult
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
    }
}
