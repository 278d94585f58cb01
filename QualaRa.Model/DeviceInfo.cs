/*
 * Holds a bound device's identity fields, read from camelCase JSON keys by Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace QualaRa.Model
{
    /// <summary>
    /// 绑定设备信息
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Matching uses these JSON names, not the C# property names.
        /// </summary>
        [JsonProperty(PropertyName = "productKey")]
        public string ProductKey { get; set; }

        [JsonProperty(PropertyName = "deviceName")]
        public string DeviceName { get; set; }

        [JsonProperty(PropertyName = "deviceSecret")]
        public string DeviceSecret { get; set; }

        [JsonProperty(PropertyName = "iotId")]
        public string IotId { get; set; }
    }
}
