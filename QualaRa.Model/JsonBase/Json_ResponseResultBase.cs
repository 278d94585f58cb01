/*
 * Adds a typed result payload, read from the JSON result key, to Json_ResponseBase.
 */
using Newtonsoft.Json;

namespace QualaRa.Model.JsonBase
{
    public class Json_ResponseResultBase<T>: Json_ResponseBase where T : class
    {
        [JsonProperty(PropertyName = "result")]
        public T Result
        {
            get;
            set;
        }
    }
}
