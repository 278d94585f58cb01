/*
 * One HttpClient with a ten-minute timeout is shared by these GET calls and by
 * UpdateExtensions.DownloadFile for package downloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace QualaRa.Update.Common
{
    public static class WebRequestHelper
    {
        internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };

        /// <summary>
        /// GETs the URL with the parameters added to its query; throws on a failed request.
        /// </summary>
        public static async Task<string> QueryStrGetWebService(string url, IDictionary<string, string> parameters)
        {
            if (parameters != null && parameters.Count > 0)
                url += (url.Contains('?') ? "&" : "?") + string.Join("&", parameters.Select(m => Uri.EscapeDataString(m.Key) + "=" + Uri.EscapeDataString(m.Value)));
            using var response = await Client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }
    }
}
