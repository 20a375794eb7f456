/*
 * Wraps the Windows Store APIs for one local user. It finds the first locally authenticated local
 * user, keeps a StoreContext for that user, builds a UserInfo from account properties and add-on
 * licenses, lists store or purchased add-ons as VipProduct values, and opens the purchase, rating
 * and account-settings pages. Every store call goes through InitStoreContext, which fills the
 * static currentUser and storeContext once. The purchase and rating dialogs also need
 * InitWindowHandleAsync to bind that context to the process's main window before any UI is shown.
 * All state is static and shared by every caller.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Services.Store;
using Windows.System;

namespace TorlaVex.Pay.Models
{
    public static class MicrosoftHelper
    {
        /// <summary>
        /// 当前微软账户
        /// </summary>
        static User currentUser;

        /// <summary>
        /// 当前商店上下文
        /// </summary>
        static StoreContext storeContext;

        /// <summary>
        /// 窗口句柄已初始化
        /// </summary>
        static bool windowHandleInitialized;

        /// <summary>
        /// 初始化商店上下文
        /// </summary>
        static async Task<bool> InitStoreContext()
        {
            // The context is cached after the first success, so currentUser and storeContext are
            // set only once. A failed lookup leaves storeContext null, and the next call tries
            // again.
            if (storeContext != null)
                return true;

            // 获取微软账户，按照用户类型和授权状态筛选，挑第一个有效账户
            currentUser = (await User.FindAllAsync()).ToArray().Where(user => user.Type == UserType.LocalUser
                && user.AuthenticationStatus == UserAuthenticationStatus.LocallyAuthenticated).FirstOrDefault();

            // If no user matches both filters there is no store context, and callers treat false
            // as the store being unavailable.
            if (currentUser == null)
                return false;

            storeContext = StoreContext.GetForUser(currentUser);
            return storeContext != null;
        }

        /// <summary>
        /// 初始化窗口句柄（可重复调用，初始化后不会重新初始化）
        /// </summary>
        static async Task<bool> InitWindowHandleAsync()
        {
            // The flag is set only after Initialize has run, so a failed store init is retried on
            // the next call.
            if (windowHandleInitialized)
                return true;

            bool success = await InitStoreContext();
            if (!success)
                return false;

            // Store dialogs in a desktop process need an owner window, and the current process's
            // main window handle is passed through the COM interface declared below. Dispose
            // releases only the Process object after the handle value has been read.
            var currentProcess = Process.GetCurrentProcess();
            (storeContext as IInitializeWithWindow).Initialize(currentProcess.MainWindowHandle);
            currentProcess.Dispose();
            windowHandleInitialized = true;
            return true;
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        public static async Task<UserInfo> GetUserInfoAsync()
        {
            bool success = await InitStoreContext();
            if (!success)
                return null;

            UserInfo userInfo = new UserInfo();
            // The AccountName property becomes the user ID, and the as-cast yields null if the
            // property is not a string.
            userInfo.UserID = await currentUser.GetPropertyAsync(KnownUserProperties.AccountName) as string;

            var fullName = await currentUser.GetPropertyAsync(KnownUserProperties.DisplayName) as string;
            if (string.IsNullOrWhiteSpace(fullName))
            {
                // 中文顺序：姓+名
                string formatStr = "{0} {1}";
                string firstName = await currentUser.GetPropertyAsync(KnownUserProperties.FirstName) as string;
                string lastName = await currentUser.GetPropertyAsync(KnownUserProperties.LastName) as string;
                // For example, first name "Ming" and last name "Li" give "Ming Li" with the
                // default format, or "LiMing" when the UI language is zh.
                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh")
                    formatStr = "{1}{0}";
                userInfo.DisplayName = string.Format(formatStr, firstName, lastName);
            }
            else
                userInfo.DisplayName = fullName;

            // Null license values are filtered out, and only the add-on license with the latest
            // expiration date is examined.
            var licenses = await storeContext.GetAppLicenseAsync();
            if (licenses.AddOnLicenses.Where(v => v.Value != null)
                .OrderByDescending(v => v.Value.ExpirationDate.DateTime)?.Count() > 0)
            {
                var license = licenses.AddOnLicenses.Where(v => v.Value != null)
                    .OrderByDescending(v => v.Value.ExpirationDate.DateTime).First().Value;
                var date = license.ExpirationDate.DateTime;
                // The expiry must be on or after tomorrow's midnight. If today is day D, an expiry
                // at D 23:59 is below D+1 00:00, so the user is not VIP.
                if (date >= DateTime.Now.Date.AddDays(1))
                {
                    userInfo.IsVip = true;
                    userInfo.VipExpiryDate = date.ToString("yyyy-MM-dd");
                    // The permanent flag comes from a second query of purchased products, where
                    // any product without a recurrence policy is typed Permanent.
                    userInfo.IsPermanentVip = (await GetVipProductsAsync(true)).Any(product => product.VipType == VipType.Permanent);
                }
                else
                {
                    userInfo.IsVip = false;
                    userInfo.VipExpiryDate = null;
                }
            }

            // When there are no add-on licenses, IsVip and VipExpiryDate keep their defaults, but
            // the login still reports success.
            userInfo.UpdateTime = DateTime.Now;
            userInfo.LoginStatus = LoginStatus.Success;
            return userInfo;
        }

        /// <summary>
        /// 获取VIP产品（queryPurchased=True时，返回用户已购VIP；false时，返回商店内VIP）
        /// </summary>
        public static async Task<List<VipProduct>> GetVipProductsAsync(bool queryPurchased)
        {
            // The method returns this empty list, not null, when no store context can be set up.
            List<VipProduct> vipProducts = new List<VipProduct>();

            bool success = await InitStoreContext();
            if (!success)
                return vipProducts;

            string[] kinds = { "Durable", "Consumable", "Subscription" };
            StoreProductQueryResult queryResult;
            if (queryPurchased)
                queryResult = await storeContext.GetUserCollectionAsync(kinds);
            else
                queryResult = await storeContext.GetAssociatedStoreProductsAsync(kinds);

            // Products are sorted in descending order by the first SKU's CustomDeveloperData as a
            // string, so "9" sorts ahead of "10".
            var storeProducts = queryResult.Products.OrderByDescending(v => v.Value.Skus[0]
                .CustomDeveloperData);  // 根据次序排列商店产品
            foreach (var storeProduct in storeProducts)
            {
                var product = storeProduct.Value;
                // A description of exactly "HIDDEN" leaves the product out of the list.
                if (product.Description == "HIDDEN")    // 跳过隐藏产品
                    continue;

                // The list price is read from the raw extended JSON at the first SKU availability,
                // its first Availabilities entry, then OrderManagementData.Price.ListPrice. The
                // current price starts equal to it.
                var obj = JsonObject.Parse(product.ExtendedJsonData);
                var pricingInfo = (obj["DisplaySkuAvailabilities"].GetArray()[0]
                    .GetObject()["Availabilities"].GetArray()[0]
                    .GetObject()["OrderManagementData"].GetObject()["Price"]
                    .GetObject());
                double originalPrice = pricingInfo["ListPrice"].GetNumber();
                double currentPrice = originalPrice;

                var sku = obj["DisplaySkuAvailabilities"].GetArray()[0].GetObject()["Sku"].GetObject();
                VipType vipType = VipType.None;
                // A RecurrencePolicy's Duration.UnitType string is matched to a VipType name, and
                // if parsing fails the out value is the enum's default. A product with no policy
                // is treated as permanent.
                if (sku["RecurrencePolicy"].ValueType != JsonValueType.Null)
                    _ = Enum.TryParse(sku["RecurrencePolicy"].GetObject()["Duration"]
                        .GetObject()["UnitType"].GetString(), out vipType);
                else
                    vipType = VipType.Permanent;

                // Permanent products are marked Recommended, and the currency symbol is mapped
                // from the store's currency code.
                VipProduct vipProduct = new VipProduct
                {
                    VipType = vipType,
                    CurrentPrice = currentPrice,
                    OriginalPrice = originalPrice,
                    ProductID = product.StoreId,
                    ProductTitle = product.Title,
                    CurrencyCode = product.Price.CurrencyCode,
                    CurrencySymbol = CurrencyCodeMapper.GetSymbol(product.Price.CurrencyCode),
                    Recommended = vipType == VipType.Permanent
                };
                vipProducts.Add(vipProduct);
            }
            return vipProducts;
        }

        /// <summary>
        /// 显示购买页面
        /// </summary>
        /// <returns>是否购买成功</returns>
        public static async Task<bool> ShowPayPageAsync()
        {
            // The purchase UI needs the window binding, not just the store context.
            bool success = await InitWindowHandleAsync();
            if (!success)
                return false;

            // The method buys whatever PayManager.SelectedVipProduct holds, so that product must
            // be set before this is called.
            var result = await storeContext.RequestPurchaseAsync(PayManager.SelectedVipProduct.ProductID);
            // Success needs a Succeeded status and no extended error, and only then is a new GUID
            // stored as the selected product's trade number.
            var ret = result.Status == StorePurchaseStatus.Succeeded && result.ExtendedError == null;
            if (ret)
                PayManager.SelectedVipProduct.TradeNo = Guid.NewGuid().ToString();
            return ret;
        }
        
        /// <summary>
        /// 显示评价页面
        /// </summary>
        public static async void ShowRatePage()
        {
            // As an async void method it gives callers no completion or result, and if
            // initialization fails it simply returns.
            bool success = await InitWindowHandleAsync();
            if (!success)
                return;

            await storeContext.RequestRateAndReviewAppAsync();
        }

        /// <summary>
        /// 显示账户页面
        /// </summary>
        public static void ShowAccountPage()
        {
            // Explorer is started with the ms-settings:yourinfo URI to open the Windows account
            // settings page, and the using block disposes only the Process object.
            using (Process process = new Process())
            {
                process.StartInfo.FileName = "explorer.exe";
                process.StartInfo.Arguments = @"ms-settings:yourinfo";
                process.Start();
            }
        }

        /// <summary>
        /// This COM interface gives the StoreContext an owner window handle, which
        /// InitWindowHandleAsync passes through a cast.
        /// </summary>
        [ComImport]
        [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IInitializeWithWindow
        {
            void Initialize(IntPtr hwnd);
        }
    }
}
