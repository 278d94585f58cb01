using Newtonsoft.Json;

namespace QualaRa.Model
{
    /// <summary>
    /// 关机参数类
    /// </summary>
    public class ShutDownInfo
    {
        /// <summary>
        /// 取消关机 CountDownTime = 0
        /// </summary>
        [JsonProperty(PropertyName = "subTime")]
        public long? CountDownTime { get; set; }
    }
}
