using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace MELTAZA.LANLEBEX.Cockpit.Api.DeviceDataModels
{
    /// <summary>
    /// Cloud record of one device's status. The typed fields are taken from the generic Counter,
    /// Timer and OperationData dictionaries, so both forms describe the same upload.
    /// </summary>
    public class DeviceDataModel
    {

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// The user Id related to the data from the device.
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; }

        /// <summary>
        /// The id of the device itself (serial number)
        /// </summary>
        [JsonProperty(PropertyName = "deviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// Date when the data has been uploaded to the cloud.
        /// </summary>
        [JsonProperty(PropertyName = "uploadDate")]
        public DateTime UploadDate { get; set; }

        /// <summary>
        /// Date when the data has been created.
        /// </summary>
        [JsonProperty(PropertyName = "creationDate")]
        public DateTime CreationDate { get; set; }

        //Data points which are taken from the generic data below
        [JsonProperty(PropertyName = "firstTimeOperation")]
        public DateTime FirstTimeOperation { get; set; }

        [JsonProperty(PropertyName = "previousServiceDate")]
        public DateTime PreviousServiceDate { get; set; }

        [JsonProperty(PropertyName = "nextServiceDate")]
        public DateTime NextServiceDate { get; set; }

        [JsonProperty(PropertyName = "serviceDue")]
        public Boolean ServiceDue { get; set; }

        [JsonProperty(PropertyName = "batteryPercentage")]
        public int BatteryPercentage { get; set; }

        [JsonProperty(PropertyName = "currentModeIndex")]
        public int CurrentModeIndex { get; set; }

        [JsonProperty(PropertyName = "currentModeName")]
        public string CurrentModeName { get; set; }

        [JsonProperty(PropertyName = "currentModeIcon")]
        public int CurrentModeIcon { get; set; }

        [JsonProperty(PropertyName = "macAddress")]
        public string MacAddress { get; set; }

        [JsonProperty(PropertyName = "customName")]
        public string CustomName { get; set; }

        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }

        [JsonProperty(PropertyName = "firmwareVersion")]
        public string FirmwareVersion { get; set; }

        [JsonProperty(PropertyName = "rulesetVersion")]
        public string RulesetVersion { get; set; }

        [JsonProperty(PropertyName = "serialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty(PropertyName = "errorCode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// Dictionary containing all data points for counter.
        /// Key: Code of counter
        /// Value: current value
        /// </summary>
        [JsonProperty(PropertyName = "counter")]
        public Dictionary<string, uint> Counter { get; set; }

        /// <summary>
        /// Dictionary containing all data points for timer.
        /// Key: Code of timer
        /// Value: current value
        /// </summary>
        [JsonProperty(PropertyName = "timer")]
        public Dictionary<string, uint> Timer { get; set; }

        /// <summary>
        /// Dictionary containing all data points for operation data.
        /// Key: Code of operation data
        /// Value: current value
        /// </summary>
        [JsonProperty(PropertyName = "operationData")]
        public Dictionary<string, long> OperationData { get; set; }

        /// <summary>
        /// List containing the settings for the sliders.
        /// </summary>
        [JsonProperty(PropertyName = "slider")]
        public List<DeviceSliderModel> Slider { get; set; }

        /// <summary>
        /// All data that is part of the extended data concatenated within a JSON object
        /// </summary>
        [JsonProperty(PropertyName = "extendedData")]
        public ExtendedDeviceData ExtendedData;

        /// <summary>
        /// Short identifying text for logs: the record id, when it was created and the serial
        /// number.
        /// </summary>
        public override string ToString()
        {
            return $"{Id}, {CreationDate}, {SerialNumber}";
        }

    }

    /// <summary>
    /// One slider setting as reported by the device. The short property names Hig, Stp, Act and Adj
    /// are kept as they stand, because they are the names the serializer matches.
    /// </summary>
    public class DeviceSliderModel
    {
        public DeviceSliderModel() { }

        public int Index { get; set; }
        public bool Modifiable { get; set; }
        public string Code { get; set; }
        public int Type { get; set; }
        public int Low { get; set; }
        public int Hig { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public int Stp { get; set; }
        public int Act { get; set; }
        public int Adj { get; set; }
        public int Default { get; set; }
    }

    /// <summary>
    /// Raw extended diagnostics. The remote and slider sections stay as untyped JObject, and the
    /// byte arrays are written as base64 strings by Newtonsoft.Json.
    /// </summary>
    public class ExtendedDeviceData
    {
        [JsonProperty(PropertyName = "remoteHash")]
        public string RemoteHash { get; set; }

        [JsonProperty(PropertyName = "remote1")]
        public JObject Remote1 { get; set; }

        [JsonProperty(PropertyName = "remote2")]
        public JObject Remote2 { get; set; }

        [JsonProperty(PropertyName = "sliders")]
        public JObject Sliders { get; set; }

        [JsonProperty(PropertyName = "ramOperationData")]
        public byte[] RamOperationData { get; set; }

        [JsonProperty(PropertyName = "nonVolatileOperationData")]
        public byte[] NonVolatileOperationData { get; set; }

        [JsonProperty(PropertyName = "staticOperationData")]
        public byte[] StaticOperationData { get; set; }

        [JsonProperty(PropertyName = "eventLog")]
        public byte[] EventLog { get; set; }

        [JsonProperty(PropertyName = "sensorSignalsAndSetpoints")]
        public byte[] SensorSignalsAndSetpoints { get; set; }

        [JsonProperty(PropertyName = "exceptionList")]
        public byte[] ExceptionList { get; set; }

        [JsonProperty(PropertyName = "systemState")]
        public byte[] SystemState { get; set; }
    }
}
