/*
 * Names the push platform; Newtonsoft's StringEnumConverter writes each member as its EnumMember
 * string, "apns" or "fcm".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Braritra.Shared.Notifications
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum NotificationPlatform
    {
        [EnumMember(Value = "apns")]
        Apns,

        [EnumMember(Value = "fcm")]
        Fcm
    }
}
