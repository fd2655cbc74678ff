/*
 * Defines the JSON model of the remote configuration catalogue and the converters that read its
 * string-encoded fields. Each RemoteConfigurationData links one resource key to a list of
 * Application entries, and each entry names a device, an XML id and an optional kind. The three
 * converters share one pattern: a JSON null reads and writes as null, known strings map to fixed
 * values, and anything else throws, so one bad entry fails the whole deserialization. Writing
 * mirrors reading, so written values read back the same.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MELTAZA.LANLEBEX.Cockpit.Core.Extensions;
using MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model;

namespace MELTAZA.LANLEBEX.Cockpit.Localization.RemoteConfiguration
{
    /// <summary>
    /// One device and id combination to which a catalogue entry's key applies; lookups match
    /// entries by Device and XmlId, and in one overload also by Type.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// The id arrives as a JSON string, so "42" becomes 42, and it is written back as a string.
        /// </summary>
        [JsonProperty("xmlId")]
        [JsonConverter(typeof(ParseIntConverter))]
        public int XmlId { get; set; }

        [JsonProperty("device")]
        [JsonConverter(typeof(DeviceConverter))]
        public UneDeviceType Device { get; set; }

        /// <summary>
        /// A missing or null type leaves this null, and a null value is omitted when writing; such
        /// entries match only lookups that ignore the type.
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(RemoteConfigurationTypeEnumConverter))]
        public RemoteConfigurationTypeEnum? Type { get; set; }
    }


    /// <summary>
    /// Translates device names in the JSON to UneDeviceType values by exact, case-sensitive string
    /// match.
    /// </summary>
    internal class DeviceConverter : JsonConverter
    {
        /// <summary>
        /// Accepting the nullable type as well lets the same converter serve nullable device
        /// properties.
        /// </summary>
        public override bool CanConvert(Type t) => t == typeof(UneDeviceType) || t == typeof(UneDeviceType?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields null without reading a string.
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            switch (value)
            {
                case "CBrace":
                    return UneDeviceType.CBrace;
                case "CLeg":
                    return UneDeviceType.CLeg;
                case "Genium":
                    return UneDeviceType.Genium;
                case "GeniumX3":
                    return UneDeviceType.GeniumX3;
                case "GeniumX4":
                    return UneDeviceType.GeniumX4;
                case "Kenevo":
                    return UneDeviceType.Kenevo;
                case "Meridium":
                    return UneDeviceType.Meridium;
            }
            // Any other name, including a different casing such as "genium", throws.
            throw new Exception("Cannot unmarshal type Device");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            // Only the seven listed members are written; any other UneDeviceType value reaches the
            // throw below.
            var value = (UneDeviceType)untypedValue;
            switch (value)
            {
                case UneDeviceType.CBrace:
                    serializer.Serialize(writer, "CBrace");
                    return;
                case UneDeviceType.CLeg:
                    serializer.Serialize(writer, "CLeg");
                    return;
                case UneDeviceType.Genium:
                    serializer.Serialize(writer, "Genium");
                    return;
                case UneDeviceType.GeniumX3:
                    serializer.Serialize(writer, "GeniumX3");
                    return;
                case UneDeviceType.GeniumX4:
                    serializer.Serialize(writer, "GeniumX4");
                    return;
                case UneDeviceType.Kenevo:
                    serializer.Serialize(writer, "Kenevo");
                    return;
                case UneDeviceType.Meridium:
                    serializer.Serialize(writer, "Meridium");
                    return;
            }
            throw new Exception("Cannot marshal type Device");
        }

        /// <summary>
        /// Shared instance; the JsonConverter attributes above create their own instances.
        /// </summary>
        public static readonly DeviceConverter Singleton = new DeviceConverter();
    }

    /// <summary>
    /// Reads integers stored as JSON strings and writes integers back as strings.
    /// </summary>
    internal class ParseIntConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(int) || t == typeof(int?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            // int.TryParse uses the current culture's integer rules; text that is empty,
            // non-numeric or outside int's range, such as "3000000000", fails and throws below.
            if (int.TryParse(value, out var l))
            {
                return l;
            }
            throw new Exception("Cannot unmarshal type int");
        }



        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            var value = (int)untypedValue;
            // Writing as a string, so 7 becomes "7", keeps the output readable by ReadJson.
            serializer.Serialize(writer, value.ToString());
        }

        public static readonly ParseIntConverter Instance = new ParseIntConverter();
    }

    /// <summary>
    /// One catalogue entry: KeyName is the resource key holding the translated text, and
    /// Applications lists where that text is used.
    /// </summary>
    public class RemoteConfigurationData
    {
        [JsonProperty("key_name")] public string KeyName { get; set; }

        [JsonProperty("applications")] public System.Collections.Generic.List<Application> Applications { get; set; }
    }

    /// <summary>
    /// Maps the snake_case type strings to RemoteConfigurationTypeEnum members, such as
    /// "slider_max" to Value_slider_max, by exact match.
    /// </summary>
    internal class RemoteConfigurationTypeEnumConverter : JsonConverter
    {
        public override bool CanConvert(Type t) =>
            t == typeof(RemoteConfigurationTypeEnum) || t == typeof(RemoteConfigurationTypeEnum?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            var value = serializer.Deserialize<string>(reader);
            switch (value)
            {
                case "preset_name":
                    return RemoteConfigurationTypeEnum.Value_preset_name;
                case "slider_name":
                    return RemoteConfigurationTypeEnum.Value_slider_name;
                case "slider_max":
                    return RemoteConfigurationTypeEnum.Value_slider_max;
                case "slider_min":
                    return RemoteConfigurationTypeEnum.Value_slider_min;
            }
            // Unknown type strings throw even though Type is nullable, so only an absent or null
            // type leaves it unset.
            throw new Exception("Cannot unmarshal type RemoteConfigurationTypeEnum");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            // Members other than the four listed reach the throw below.
            var value = (RemoteConfigurationTypeEnum)untypedValue;
            switch (value)
            {
                case RemoteConfigurationTypeEnum.Value_preset_name:
                    serializer.Serialize(writer, "preset_name");
                    return;
                case RemoteConfigurationTypeEnum.Value_slider_name:
                    serializer.Serialize(writer, "slider_name");
                    return;
                case RemoteConfigurationTypeEnum.Value_slider_max:
                    serializer.Serialize(writer, "slider_max");
                    return;
                case RemoteConfigurationTypeEnum.Value_slider_min:
                    serializer.Serialize(writer, "slider_min");
                    return;
            }
            throw new Exception("Cannot marshal type TypeEnum");
        }

        public static readonly RemoteConfigurationTypeEnumConverter Singleton = new RemoteConfigurationTypeEnumConverter();
    }
}
