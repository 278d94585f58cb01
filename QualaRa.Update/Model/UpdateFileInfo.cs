using Newtonsoft.Json;

namespace QualaRa.Update.Model
{
    /// <summary>
    /// The newest release the update server offers.
    /// </summary>
    public class UpdateFileInfo
    {
        [JsonProperty(PropertyName = "newesProVersionCode")]
        public string NewesProVersionCode { get; set; }

        [JsonProperty(PropertyName = "attachmentId")]
        public string AttachmentId { get; set; }

        /// <summary>
        /// 1 when the release must be installed.
        /// </summary>
        [JsonProperty(PropertyName = "isMustUpdate")]
        public int IsMustUpdate { get; set; }
    }
}
