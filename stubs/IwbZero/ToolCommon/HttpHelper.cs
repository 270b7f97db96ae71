// Stand-in for the IwbZero framework's HttpHelper: posts to a service and returns the body.
using System;
using System.Net.Http;
using System.Text;
using IwbZero.ToolCommon.LogHelpers;

namespace IwbZero.ToolCommon
{
    public static class HttpHelper
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        /// <summary>Posts the data; a service that does not answer is logged and gives an empty string.</summary>
        public static string RequestPost(this string url, string data = "")
        {
            try
            {
                var content = new StringContent(data ?? "", Encoding.UTF8, "application/json");
                var response = Client.PostAsync(url, content).GetAwaiter().GetResult();
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(typeof(HttpHelper), $"POST {url} failed: {ex.Message}");
                return "";
            }
        }
    }
}
