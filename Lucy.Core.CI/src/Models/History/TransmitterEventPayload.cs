/*
 * Holds the transmitter reading behind a history entry and whether a wet-diaper reminder was sent.
 */
using Newtonsoft.Json;

namespace Lucy.Core.CI.Models.History
{
    public class TransmitterEventPayload : IEventPayload
    {
        [JsonProperty("eventType")]
        public TransmitterEventType EventType { get; set; }

        [JsonProperty("reminderForWetDiaperSent")]
        public bool ReminderForWetDiaperSent { get; set; }

        /// <summary>
        /// Has no StringEnumConverter, so Json.NET writes its values as numbers by default.
        /// </summary>
        public enum TransmitterEventType
        {
            Dry,
            LightlyWet,
            Wet,
            DiaperChange
        }
    }
}
