/*
 * The JsonProperty names fix the stored keys as "id", "name" and "shutDownTime", so renaming a
 * property keeps saved tasks readable.
 */
using System;
using Newtonsoft.Json;

namespace QualaRa.Model
{
    /// <summary>
    /// 关机任务，存于 TaskInfo.json
    /// </summary>
    public class TaskInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "shutDownTime")]
        public DateTime ShutDownTime { get; set; }
    }
}
