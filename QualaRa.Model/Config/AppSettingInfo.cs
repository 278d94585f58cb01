/*
 * Binds the app's JSON configuration to typed objects through Newtonsoft.Json, where each
 * JsonProperty attribute maps a camelCase JSON key to a PascalCase property, and the tokenParam
 * object nests a TokenParam holding three string fields.
 */
using Newtonsoft.Json;

namespace QualaRa.Model.Config
{
    /// <summary>
    /// config 配置实体类
    /// </summary>
    public class AppSettingInfo
    {
        /// <summary>
        /// 获取token
        /// </summary>
        [JsonProperty(PropertyName = "serviceUrl")]
        public string ServiceUrl { get; set; }

        /// <summary> token 参数
        /// 
        /// </summary>
        [JsonProperty(PropertyName = "tokenParam")]
        public TokenParam TokenParam { get; set; }

        /// <summary>
        /// 自动升级名称
        /// </summary>
        [JsonProperty(PropertyName = "updateName")]
        public string UpdateName { get; set; }
    }
    
    /// <summary>
    /// token 参数类
    /// </summary>
    public class TokenParam
    {
        /// <summary>
        /// Keys are matched by the JsonProperty names; a key missing from the JSON leaves its
        /// property null.
        /// </summary>
        [JsonProperty(PropertyName = "accessKeyId")]
        public string AccessKeyId { get; set; }

        [JsonProperty(PropertyName = "accessKeySecret")]
        public string AccessKeySecret { get; set; }

        [JsonProperty(PropertyName = "bizSign")]
        public string BizSign { get; set; }
    }
}
