/*
 * Models one history timeline entry, and reads and writes it with a custom converter that picks
 * the payload class from the type field. Wetness and diaper change entries carry a
 * TransmitterEventPayload, and notes carry a NotePayload. Both payloads implement IEventPayload.
 * The converter reads and writes the same four keys.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Lucy.Core.CI.Models.History
{
    /// <summary>
    /// With this converter attached, both reading and writing use the literal key names inside it;
    /// the JsonProperty names below must stay in step with them.
    /// </summary>
    [JsonConverter(typeof(HistoryEventConverter))]
    public class HistoryEvent
    {
        [JsonProperty("type")]
        public HistoryItemType Type { get; set; }

        [JsonProperty("createdDateTime")]
        public DateTime CreatedDateTime { get; set; }

        [JsonProperty("lastReceivedDateTime")]
        public DateTime LastReceivedDateTime { get; set; }

        [JsonProperty("objectItem")]
        public IEventPayload? Payload { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public enum HistoryItemType
        {
            [EnumMember(Value = "wetness")]
            Wetness,
            [EnumMember(Value = "diaperchange")]
            DiaperChange,
            [EnumMember(Value = "note")]
            Note
        }

        private class HistoryEventConverter : JsonConverter<HistoryEvent>
        {
            public override HistoryEvent ReadJson(JsonReader reader, Type objectType, HistoryEvent existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                // Loads the whole object first, so the type is known before objectItem is
                // converted. A missing type or date key makes the indexer return null, and the
                // ToObject call on it then throws.
                var jsonObject = JObject.Load(reader);

                var item = new HistoryEvent
                {
                    Type = jsonObject["type"].ToObject<HistoryItemType>(),
                    CreatedDateTime = jsonObject["createdDateTime"].ToObject<DateTime>(),
                    LastReceivedDateTime = jsonObject["lastReceivedDateTime"].ToObject<DateTime>()
                };

                var payload = jsonObject["objectItem"];

                // An unknown type string already fails in the enum conversion above. The default
                // case catches numeric values outside the three members, such as 5.
                switch (item.Type)
                {
                    // Wetness and DiaperChange share the transmitter payload shape.
                    case HistoryItemType.Wetness:
                    case HistoryItemType.DiaperChange:
                        item.Payload = payload.ToObject<TransmitterEventPayload>();
                        break;

                    case HistoryItemType.Note:
                        item.Payload = payload.ToObject<NotePayload>();
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return item;
            }

            public override void WriteJson(JsonWriter writer, HistoryEvent value, JsonSerializer serializer)
            {
                // A null Payload is written as an explicit JSON null under objectItem, not left
                // out.
                var jsonObject = new JObject
                {
                    { "type", JToken.FromObject(value.Type) },
                    { "createdDateTime", JToken.FromObject(value.CreatedDateTime) },
                    { "lastReceivedDateTime", JToken.FromObject(value.LastReceivedDateTime) },
                    { "objectItem", value.Payload == null ? JValue.CreateNull() : JToken.FromObject(value.Payload) }
                };
                jsonObject.WriteTo(writer);
            }
        }
    }
}
