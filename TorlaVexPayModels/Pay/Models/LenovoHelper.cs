/*
 * Connects the app to a vendor account and payment service in two layers. A native SDK, loaded
 * through P/Invoke, handles initialization, login status and the login dialog, while signed JSON
 * posts over HTTP create, query and refund trades. InitSDK must succeed before any SDK call; it
 * runs lazily and records its result in sdkInited. The token read from the SDK is cached in
 * lastToken until Logout clears it. Every HTTP request starts from CreateRequestBaseInfo, is
 * signed with the app's auth key by CreateSignedData, and is posted through CreateHttpClient,
 * which adds token and realm headers only for user-bound calls.
 */
using Microsoft.Win32;
using TorlaVex.App;
using TorlaVex.Tool.Helpers;
using TorlaVex.Tool.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.OpenSsl;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace TorlaVex.Pay.Models
{
    public static class LenovoHelper
    {
        private const string SdkFileName = "LYSDK2.dll";

        #region 公参

        private const string DomainUrl = "https://cloud-rest.lenovomm.com/";
        public const string RealmUrl = "pcapp.lenovomm.com";

        #endregion 公参

        #region 接口地址

        private const string CreateTradeUrl = "cloud-intermodal-core/api/v1/pay/trade";

        private const string QueryTradeUrl = "cloud-intermodal-core/api/v1/pay/query/trade";

        private const string RequestRefundUrl = "cloud-intermodal-core/api/v1/pay/refund";

        private const string GetLenovoIDUrl = "cloud-intermodal-core/api/v1/oauth/token";

        private const string PayCallbackUrl = "https://pay.app-vendor.example/appPay/api/lenovo/order/payCallback";

        private const string RefundCallbackUrl = "https://pay.app-vendor.example/appPay/api/lenovo/order/refundCallback";

        #endregion 接口地址

        #region 联想SDK调用

        #region DllImportAttribute

        [DllImport(SdkFileName, EntryPoint = "LYSDK_LidInit")]
        private static extern int LYSDK_LidInit([In] StringBuilder appInfo, [In] LYSDK_LOGIN_CALLBACK login_listener, [In] LYSDK_LOGOUT_CALLBACK logout_listener);

        [DllImport(SdkFileName, EntryPoint = "LYSDK_LidClose")]
        private static extern int LYSDK_LidClose();

        [DllImport(SdkFileName, EntryPoint = "LYSDK_LidGetLoginStatus")]
        private static extern int LYSDK_LidGetLoginStatus([Out] StringBuilder loginInfo, [In] int bufLen);

        [DllImport(SdkFileName, EntryPoint = "LYSDK_LidLogin")]
        private static extern int LYSDK_LidLogin([In] IntPtr hwndParent = default);

        [DllImport(SdkFileName, EntryPoint = "LYSDK_LidLogout")]
        private static extern int LYSDK_LidLogout();

        #endregion DllImportAttribute

        #region 委托

        private delegate void LYSDK_LOGIN_CALLBACK([Out] StringBuilder loginInfo);

        private delegate void LYSDK_LOGOUT_CALLBACK([Out] int errorInfo);

        #endregion 委托

        /// <summary>
        /// 最近一次成功获取的令牌缓存
        /// </summary>
        private static string lastToken = null;

        /// <summary>
        /// SDK是否已经初始化
        /// </summary>
        private static bool sdkInited = false;

        /// <summary>
        /// 登录回调
        /// </summary>
        private static LYSDK_LOGIN_CALLBACK LoginCallBack;

        /// <summary>
        /// 登出回调
        /// </summary>
        private static LYSDK_LOGOUT_CALLBACK LogoutCallBack;

        private static readonly Random random = new Random();

        static LenovoHelper()
        {
            // The SDK is closed on application exit only if initialization succeeded. Registering
            // the handler needs Application.Current to exist when this class is first touched.
            Application.Current.Exit += (sender, e) => { if(sdkInited) LYSDK_LidClose(); };
        }

        /// <summary>
        /// 初始化SDK
        /// </summary>
        /// <returns></returns>
        private static bool InitSDK()
        {
            // A failed init leaves sdkInited false, so every later call retries LYSDK_LidInit
            // instead of staying disabled.
            if (!sdkInited)
            {
                // Missing configuration throws rather than returning false, so callers such as
                // TryLogin and Logout propagate the exception.
                if (AppHelper.CurrentApp.LenovoMchID == 0)
                    throw new Exception("数据库缺少数据：应用的联想商户ID");
                if (AppHelper.CurrentApp.LenovoAppID == 0)
                    throw new Exception("数据库缺少数据：应用的联想应用ID");
                if (AppHelper.CurrentApp.LenovoAuthKey == null)
                    throw new Exception("数据库缺少数据：应用的联想校验密钥");

                var json = JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    ["mchId"] = AppHelper.CurrentApp.LenovoMchID.ToString(),
                    ["appid"] = AppHelper.CurrentApp.LenovoAppID.ToString(),
                    ["key"] = AppHelper.CurrentApp.LenovoAuthKey
                });

                var initInfo = new StringBuilder(json);
                // The delegates are kept in static fields so the garbage collector cannot reclaim
                // them while the native SDK still holds their function pointers.
                LoginCallBack = (StringBuilder info) => Console.Write("Lenovo SDK Login Info:" + info?.ToString());
                LogoutCallBack = (int code) => Console.Write("Lenovo SDK Logout Code:" + code.ToString());
                var ret = LYSDK_LidInit(initInfo, LoginCallBack, LogoutCallBack);
                // Only return code 0 counts as success. Code 7005 also shows the user a message
                // box, and any other nonzero code fails silently.
                sdkInited = ret == 0;
                if (ret == 7005)
                    MessageBox.Show("联想后台认证失败，请检查系统时间和网络连接是否正常");
            }
            return sdkInited;
        }

        /// <summary>
        /// 通过联想SDK尝试获取令牌
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static bool TryGetToken(out string token)
        {
            // Once a token is cached, the SDK is not asked again until Logout resets lastToken.
            if (lastToken == null && InitSDK())
            {
                StringBuilder lenovoUserInfo = new StringBuilder(1024);
                // The SDK writes its login status JSON into this 1024-character buffer; an empty
                // result means no status and leaves the token null.
                LYSDK_LidGetLoginStatus(lenovoUserInfo, lenovoUserInfo.Capacity);
                if (!string.IsNullOrEmpty(lenovoUserInfo.ToString()))
                {
                    // The status is read as loginInfo.loginstatus and loginInfo.token; the token
                    // is cached only when loginstatus is true.
                    var info = JObject.Parse(lenovoUserInfo.ToString())["loginInfo"];
                    if ((bool)info["loginstatus"])
                        lastToken = (string)info["token"];
                }
            }
            // The out value is the cached token, so a previously cached token is returned even if
            // the SDK state has changed since.
            token = lastToken;
            return token != null;
        }

        /// <summary>
        /// 用户登录（弹窗）
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> TryLogin()
        {
            if (InitSDK())
            {
                // The login dialog is shown, parented to the main window, only when no token can
                // be obtained.
                if (!TryGetToken(out _))
                    LYSDK_LidLogin(WindowHelper.GetHandle(Application.Current.MainWindow));
                // Success depends on the server lookup, which rereads the token and fetches the
                // user's ID.
                return await TryGetUserInfoAsync();
            }
            return false;
        }

        /// <summary>
        /// 登出账号
        /// </summary>
        public static void Logout()
        {
            // The cache is cleared before the SDK call, so even a failed init leaves this class
            // logged out.
            lastToken = null;
            if (InitSDK())
                LYSDK_LidLogout();
        }

        #endregion 联想SDK调用

        #region 数据交互
        /// <summary>
        /// 创建基础的httpClient
        /// </summary>
        /// <param name="withHead"></param>
        /// <returns></returns>
        private static SuperHttpClient CreateHttpClient(bool withHead, string token)
        {
            var client = new SuperHttpClient(DomainUrl);

            //验证头
            if (withHead)
            {
                // Only the user-bound calls pass withHead true; trade query and refund are sent
                // without token or realm.
                client.DefaultRequestHeaders.Add("token", token);
                client.DefaultRequestHeaders.Add("realm", RealmUrl);
            }

            return client;
        }

        /// <summary>
        /// 创建请求传输的基础数据
        /// </summary>
        private static SortedDictionary<string, object> CreateRequestBaseInfo()
        {
            var key = AppHelper.CurrentApp;
            // The sorted dictionary keeps parameters ordered by key, and that order reaches both
            // the signer and the serialized JSON.
            return new SortedDictionary<string, object>
            {
                ["mchId"] = key.LenovoMchID,
                ["appId"] = key.LenovoAppID,
                ["nonce"] = Guid.NewGuid().ToString("N"),
                ["timestamp"] = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds().ToString(),
                ["version"] = "1.0",
                ["signType"] = "RSA2"
            };
        }

        /// <summary>
        /// 创建签名并将参数转换为json字符串
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        private static string CreateSignedData(SortedDictionary<string, object> dic)
        {
            // The signature covers every field added before this call, including caller-specific
            // ones and any changed version.
            var sign = RSAKeyHelper.CreateSign(dic, AppHelper.CurrentApp.LenovoAuthKey);
            // The sign entry is added only after signing, so it is not part of the signed data.
            // Calling this twice on one dictionary would throw on the duplicate key.
            dic.Add("sign", sign);
            return JsonConvert.SerializeObject(dic);
        }

        /// <summary>
        /// 从联想获取最新的LenovoID并保存、更新
        /// </summary>
        private static async Task<bool> TryGetUserInfoAsync()
        {
            if (TryGetToken(out var token))
            {
                var dic = CreateRequestBaseInfo();
                // Changed before signing, so the signature covers version 2.0 for this endpoint
                // only.
                dic["version"] = "2.0";

                var info = CreateSignedData(dic);
                using (var client = CreateHttpClient(true, token))
                {
                    // Any message other than "success" (case-insensitive) returns false and leaves
                    // CurrentUser.UserID unchanged.
                    var resp = await client.Post(GetLenovoIDUrl, info);
                    var json = JObject.Parse(resp);
                    if ("success".Equals((string)json["message"], StringComparison.OrdinalIgnoreCase))
                    {
                        PayManager.CurrentUser.UserID = (string)json["data"]["lenovoId"];
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 通过联想接口创建交易，返回收银台连接
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        [Obsolete("直接使用联想的创单接口，记录不会写入自家数据库")]
        public static async Task<string> GetTradeInfoAsync(VipProduct product)
        {
            if (TryGetToken(out var token))
            {
                var dic = CreateRequestBaseInfo();
                // The escaped product title plus the channel suffix serves as both the goods name
                // and the goods description.
                var body = Uri.EscapeDataString(product.ProductTitle) + RequestInfoCreator.GetChannelSuffix();

                // The merchant order number is a 17-digit local timestamp plus a random 1000–9998,
                // giving 21 characters.
                dic.Add("mchNo", DateTime.Now.ToString("yyyyMMddHHmmssfff") + random.Next(1000, 9999));
                // The amount is sent in hundredths of CurrentPrice, truncated by the int cast; for
                // example, a price of 12.5 becomes 1250.
                dic.Add("payAmount", (int)(product.CurrentPrice * 100));
                dic.Add("goodsName", body);
                dic.Add("goodsDes", body);
                dic.Add("goodsCode", product.VipType.ToString());
                dic.Add("productCode", "COLLECT_CODE");
                dic.Add("payNotify", PayCallbackUrl);

                var info = CreateSignedData(dic);
                using (var client = CreateHttpClient(true, token))
                {
                    var response = await client.Post(CreateTradeUrl, info);
                    var json = JObject.Parse(response);
                    if ("success".Equals((string)json["message"], StringComparison.OrdinalIgnoreCase))
                    {
                        // The trade number is stored on the product for later
                        // QueryTradeStatusAsync or RequestRefundAsync calls; the returned URL is
                        // the checkout page.
                        product.TradeNo = (string)json["data"]["tradeNo"];
                        return (string)json["data"]["tradeUrl"];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 查询交易状态，tradeNo可从创建交易时返回
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public static async Task<bool> QueryTradeStatusAsync(string tradeNo)
        {
            var dic = CreateRequestBaseInfo();

            // The trade number is sent as a number, so a non-numeric tradeNo throws from
            // Convert.ToInt64 before any request is made.
            dic.Add("tradeNo", Convert.ToInt64(tradeNo));

            var info = CreateSignedData(dic);
            using (var client = CreateHttpClient(false, null))
            {
                var response = await client.Post(QueryTradeUrl, info);
                var json = JObject.Parse(response);
                // Returns true only when the response reports success and payStatus equals 1; any
                // other status means not paid.
                if ("success".Equals((string)json["message"], StringComparison.OrdinalIgnoreCase))
                    return (byte)json["payStatus"] == 1;
            }
            return false;
        }

        /// <summary>
        /// 接口申请退款操作
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public static async Task<bool> RequestRefundAsync(string tradeNo, int price)
        {
            var dic = CreateRequestBaseInfo();

            dic.Add("tradeNo", Convert.ToInt64(tradeNo));
            // The refund amount is sent unchanged, with none of the hundredths conversion that
            // GetTradeInfoAsync applies to payAmount.
            dic.Add("refundAmount", price);
            dic.Add("refundNotify", RefundCallbackUrl);

            var info = CreateSignedData(dic);
            using (var client = CreateHttpClient(false, null))
            {
                var response = await client.Post(RequestRefundUrl, info);
                var json = JObject.Parse(response);
                if ("success".Equals((string)json["message"], StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        #endregion 数据交互
    }
}
