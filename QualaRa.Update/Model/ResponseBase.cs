/*
 * Envelope for update-server JSON: an integer status, a result of reference type T and a message,
 * each read under the lowercase name given.
 */
using Newtonsoft.Json;

namespace QualaRa.Update.Model
{
    /// <summary>
    /// Update server response; Status 0 is success.
    /// </summary>
    public class ResponseBase<T> where T : class
    {
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        [JsonProperty(PropertyName = "result")]
        public T Result { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
