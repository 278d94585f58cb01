/*
 * Carries a device's reported online state and its timestamp, read from JSON.
 */
using Newtonsoft.Json;
using System;

namespace QualaRa.Model
{
    /// <summary>
    /// 设备上下报状态
    /// </summary>
    public class DeviceStatusInfo
    {
        /// <summary>
        /// Lower-case JSON key, unlike productKey in DeviceInfo.
        /// </summary>
        [JsonProperty(PropertyName = "productkey")]
        public string Productkey { get; set; }

        [JsonProperty(PropertyName = "deviceName")]
        public string DeviceName { get; set; }

        [JsonProperty(PropertyName = "onlineState")]
        public string OnlineState { get; set; }

        /// <summary>
        /// A missing time key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "time")]
        public DateTime Time { get; set; }
    }
}
