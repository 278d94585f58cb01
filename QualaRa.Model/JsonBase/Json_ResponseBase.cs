using Newtonsoft.Json;

namespace QualaRa.Model.JsonBase
{
    /// <summary>
    /// Common part of every platform response; Status stays Fail when "status" is missing.
    /// </summary>
    public class Json_ResponseBase
    {
        [JsonProperty(PropertyName = "status")]
        public ResponseStatus Status { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
