/*
 * Wraps HttpClient with a fixed base address so Post can send JSON to relative paths and hand back
 * the response body.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TorlaVex.Tool.Web
{
    /// <summary>
    /// 以固定地址为基址的HttpClient
    /// </summary>
    public class SuperHttpClient : HttpClient
    {
        public SuperHttpClient(string baseAddress)
        {
            BaseAddress = new Uri(baseAddress);
        }

        /// <summary>
        /// 以JSON提交到相对地址，返回响应文本
        /// </summary>
        public async Task<string> Post(string path, string json)
        {
            // The body is returned whatever the status code, so an error response comes back as
            // its text; failures to reach the server throw instead.
            using (var response = await PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json")))
                return await response.Content.ReadAsStringAsync();
        }
    }
}
