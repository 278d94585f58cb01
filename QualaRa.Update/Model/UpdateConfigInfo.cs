using Newtonsoft.Json;

namespace QualaRa.Update.Model
{
    /// <summary>
    /// updateConfig.json beside the updater.
    /// </summary>
    public class UpdateConfigInfo
    {
        /// <summary>
        /// Base URL of the update server, ending in "/".
        /// </summary>
        [JsonProperty(PropertyName = "updateUrl")]
        public string UpdateUrl { get; set; }

        /// <summary>
        /// The main program's exe, closed before an install and started after it.
        /// </summary>
        [JsonProperty(PropertyName = "mainProgramName")]
        public string MainProgramName { get; set; }
    }
}
