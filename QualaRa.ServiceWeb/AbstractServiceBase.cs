using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Log.Common;
using QualaRa.Common.Json;
using QualaRa.Model.JsonBase;

namespace QualaRa.ServiceWeb
{
    /// <summary>
    /// Posts JSON to the platform's web service. A failed call gives a response whose Status is
    /// Fail instead of an exception.
    /// </summary>
    public abstract class AbstractServiceBase
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        protected readonly ILog _log;

        protected AbstractServiceBase(ILog log)
        {
            _log = log;
        }

        /// <summary>
        /// Base URL that every path is relative to.
        /// </summary>
        protected abstract string ServiceUrl { get; }

        /// <summary>
        /// The token sent with every call; null sends none.
        /// </summary>
        protected abstract Task<string> GetToken();

        /// <summary>
        /// Posts the table as JSON to ServiceUrl + path; the response text passes through callBack
        /// before it is read as T.
        /// </summary>
        public async Task<T> QueryStrPostWebService<T>(string path, Hashtable table, Func<string, string> callBack) where T : Json_ResponseBase, new()
        {
            try
            {
                var text = await PostJson(path, table.JsonToString(), await GetToken());
                return callBack(text).JsonFromString<T>() ?? new T();
            }
            catch (Exception e)
            {
                _log.Error($"请求{path}失败", e);
                return new T();
            }
        }

        /// <summary>
        /// Throws on a network failure or a status code that is not a success.
        /// </summary>
        protected async Task<string> PostJson(string path, string json, string token)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(ServiceUrl), path))
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
            if (token != null)
                request.Headers.Add("token", token);
            using var response = await Client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
