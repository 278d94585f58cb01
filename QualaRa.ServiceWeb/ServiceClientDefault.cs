using System;
using System.Threading.Tasks;
using Log.Common;
using QualaRa.Common.Json;
using QualaRa.Model.Config;
using QualaRa.Model.JsonBase;

namespace QualaRa.ServiceWeb
{
    /// <summary>
    /// The platform client of appsettings.json: fetches a token once with TokenParam and sends it
    /// with each call.
    /// </summary>
    public class ServiceClientDefault : AbstractServiceBase
    {
        private const string TokenPath = "api/token";
        private readonly AppSettingInfo _settingInfo;
        private string _token;

        public ServiceClientDefault(AppSettingInfo settingInfo, ILog log) : base(log)
        {
            _settingInfo = settingInfo;
        }

        protected override string ServiceUrl => _settingInfo.ServiceUrl;

        /// <summary>
        /// A refused token throws, so the call it was for fails; the next call asks again.
        /// </summary>
        protected override async Task<string> GetToken()
        {
            if (_token != null)
                return _token;
            var text = await PostJson(TokenPath, _settingInfo.TokenParam.JsonToString(), null);
            var response = text.JsonFromString<Json_ResponseResultString>();
            if (response?.Status != ResponseStatus.Success || string.IsNullOrEmpty(response.Result))
                throw new InvalidOperationException("获取token失败:" + response?.Message);
            return _token = response.Result;
        }
    }
}
