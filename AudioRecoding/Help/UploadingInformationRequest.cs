/*
 * Sends behaviour records to a fixed endpoint in the background. UploadInformation wraps the
 * caller's values in a BehaviorRecord, serializes it, and hands the JSON to
 * UploadInformationAsync, which wraps it in a signed UploadingInformation, posts it, and decides
 * success from the reply body through IsResultOK.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using TorlaVex.Pay;

using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace AudioRecoding.Help
{
    public class UploadingInformationRequest
    {
        /// <summary>
        /// 行为数据上传URL
        /// </summary>
        const string UploadingURL = "https://api.example/appOther/api/spleeter/audioseparation/uploadData";

        /// <summary>
        /// 上传行为数据
        /// </summary>
        public static void UploadInformation(string OperationalStyle, string textdata = "null", string originalur = "null", string changeurl = "null", string originafileName = "null",string auditStatus="")
        {
            try
            {
                // Task.Run returns at once and its task is not awaited, so this catch only sees
                // failures in starting it; errors inside the upload stay with the discarded task.
                Task.Run(async () =>
                {
                    // Defaults are the literal text "null", so omitted arguments arrive as that
                    // word rather than as JSON null; OperatingTime uses the local culture's date
                    // format.
                    var info = JsonConvert.SerializeObject(new BehaviorRecord()
                    {
                        UserId = PayManager.CurrentUser.UserID,
                        OperatingTime = DateTime.Now.ToString(),
                        InternalNetwork = "",
                        PublicNetwork = "",
                        DeviceIdentifier = "",
                        TextContent = textdata,
                        SubsequentActions = OperationalStyle,
                        AuditStatus= auditStatus
                    });
                    return await UploadInformationAsync(info, originalur, changeurl,originafileName);
                });
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// 上传行为数据
        /// </summary>
        /// <param name="textdata"></param>
        /// <returns></returns>
        private static Task<bool> UploadInformationAsync(string textdata, string originalurl, string changeurl,string originafileName)
        {
            return Task.Run(async () =>
            {
                // The constructor can block waiting for a token; running inside Task.Run keeps
                // that wait off the caller's thread.
                UploadingInformation uploading = new UploadingInformation(textdata, originalurl, changeurl, originafileName);
                JsonSerializerSettings setting = new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore
                };
                // Null fields are left out of the JSON instead of being sent as null.
                string content = JsonConvert.SerializeObject(uploading, setting);
                using (HttpClient client = new HttpClient())
                {
                    // StringContent sends the JSON as text/plain in UTF-8; the HTTP status code is
                    // not checked, only the body decides the result.
                    var response = await client.PostAsync(UploadingURL, new StringContent(content));
                    var responseString = await response.Content.ReadAsStringAsync();
                    if (IsResultOK(responseString))
                    {
                        return true;
                    }
                }
                return false;
            });
        }
        /// <summary>
        /// 是否访问成功
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static bool IsResultOK(string result)
        {
            if (string.IsNullOrWhiteSpace(result))
            {
                return false;
            }
            JObject jsonObj = JObject.Parse(result);
            // A non-empty reply counts as success unless its "succ" field is false.
            // {"code":0} passes, {"succ":false} fails, and non-JSON text makes Parse throw.
            return jsonObj["succ"] == null || Convert.ToBoolean(jsonObj["succ"]);
        }

    }
}
