/*
 * Holds a history note: which template it came from and its free text.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Lucy.Core.CI.Models.History
{
    public class NotePayload : IEventPayload
    {
        [JsonProperty("templateNote")]
        public NoteKind Kind { get; set; }

        /// <summary>
        /// Has no JsonProperty, so Json.NET uses the name Text, which it matches case-insensitively
        /// when reading.
        /// </summary>
        public string Text { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public enum NoteKind
        {
            [EnumMember(Value = "skin_irritation")]
            SkinIrritation,
            [EnumMember(Value = "feces")]
            Feces,
            [EnumMember(Value = "leakage")]
            Leakage,
            /// <summary>
            /// The JSON value "text" maps to Custom, a note without a template.
            /// </summary>
            [EnumMember(Value = "text")]
            Custom
        }
    }
}
