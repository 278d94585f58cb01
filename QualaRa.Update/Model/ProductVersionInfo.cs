using Newtonsoft.Json;

namespace QualaRa.Update.Model
{
    /// <summary>
    /// versionInfo.json beside the updater: the installed version and the downloaded package
    /// waiting in the cache.
    /// </summary>
    public class ProductVersionInfo
    {
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "cacheVersion")]
        public string CacheVersion { get; set; }

        [JsonProperty(PropertyName = "cacheUpdateFileId")]
        public string CacheUpdateFileId { get; set; }
    }
}
