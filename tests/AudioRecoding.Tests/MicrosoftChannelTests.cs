/*
 * Tests MicrosoftHelper and PayManager against the static User and StoreContext collections, which
 * each test fills itself. The constructor clears MicrosoftHelper's cached static user and store
 * context by reflection and empties those collections, so each test sees only what it adds.
 * Dispose removes the registry value saved under the Microsoft channel. AddSignedInUser and
 * Product build the fixtures: a guest plus an authenticated user, and store products whose
 * extended JSON carries a recurrence policy and a list price. The cases cover no signed-in user,
 * add-on licence expiry, product parsing and order, and saving the store user at sign-in.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Win32;
using TorlaVex.App;
using TorlaVex.Pay;
using TorlaVex.Pay.Models;
using Windows.Services.Store;
using Windows.System;
using Xunit;

namespace AudioRecoding.Tests
{
    /// <summary>
    /// MicrosoftHelper and PayManager on the Store stand-in, which has no user until a test adds one.
    /// </summary>
    public class MicrosoftChannelTests : IDisposable
    {
        public MicrosoftChannelTests()
        {
            // MicrosoftHelper keeps the first user and store context it finds for the process.
            foreach (var name in new[] { "currentUser", "storeContext" })
                typeof(MicrosoftHelper).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            User.Users.Clear();
            StoreContext.AddOnLicenses.Clear();
            StoreContext.AssociatedProducts.Clear();
            StoreContext.UserCollection.Clear();
        }

        public void Dispose()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\TorlaVex\UserInfo", true))
                key?.DeleteValue("Microsoft", false);
        }

        static void AddSignedInUser()
        {
            var user = new User { Type = UserType.LocalUser, AuthenticationStatus = UserAuthenticationStatus.LocallyAuthenticated };
            user.Properties[KnownUserProperties.AccountName] = "someone@example.com";
            user.Properties[KnownUserProperties.DisplayName] = "Some One";
            // The guest comes first, so the test expects the helper to pick the authenticated user
            // rather than the first entry.
            User.Users.Add(new User { Type = UserType.LocalGuest, AuthenticationStatus = UserAuthenticationStatus.LocallyAuthenticated });
            User.Users.Add(user);
        }

        /// <summary>
        /// recurrencePolicy is spliced into the JSON as written, so callers pass the literal null
        /// or a JSON object. Every product gets a 12.5 list price and one SKU whose
        /// CustomDeveloperData is its id.
        /// </summary>
        static StoreProduct Product(string id, string description, string recurrencePolicy, string kind = "Durable")
        {
            return new StoreProduct
            {
                StoreId = id,
                Title = id + " title",
                Description = description,
                ProductKind = kind,
                Price = new StorePrice { CurrencyCode = "USD" },
                Skus = new[] { new StoreSku { CustomDeveloperData = id } },
                ExtendedJsonData = "{\"DisplaySkuAvailabilities\":[{\"Sku\":{\"RecurrencePolicy\":" + recurrencePolicy + "},"
                    + "\"Availabilities\":[{\"OrderManagementData\":{\"Price\":{\"ListPrice\":12.5}}}]}]}"
            };
        }

        [Fact]
        public async Task NoSignedInUserGivesNothing()
        {
            // An unauthenticated user counts as nobody signed in, so the three calls give null, an
            // empty list and false.
            User.Users.Add(new User { Type = UserType.LocalUser, AuthenticationStatus = UserAuthenticationStatus.Unauthenticated });

            Assert.Null(await MicrosoftHelper.GetUserInfoAsync());
            Assert.Empty(await MicrosoftHelper.GetVipProductsAsync(false));
            Assert.False(await MicrosoftHelper.ShowPayPageAsync());
        }

        [Fact]
        public async Task AddOnLicenceMakesVipOnlyUntilTheDayBeforeItEnds()
        {
            AddSignedInUser();
            // An owned product with no recurrence policy is what the test expects to mark the user
            // as a permanent VIP.
            StoreContext.UserCollection["p"] = Product("p", "", "null");
            var tomorrow = DateTime.Now.Date.AddDays(1);
            // The licence that ended three days ago is expected to be ignored; tomorrow's supplies
            // the expiry, formatted yyyy-MM-dd.
            StoreContext.AddOnLicenses["old"] = new StoreLicense { ExpirationDate = DateTime.Now.AddDays(-3) };
            StoreContext.AddOnLicenses["new"] = new StoreLicense { ExpirationDate = tomorrow };

            var vip = await MicrosoftHelper.GetUserInfoAsync();
            Assert.Equal("someone@example.com", vip.UserID);
            Assert.Equal("Some One", vip.DisplayName);
            Assert.True(vip.IsVip);
            Assert.True(vip.IsPermanentVip);
            Assert.Equal(tomorrow.ToString("yyyy-MM-dd"), vip.VipExpiryDate);
            Assert.Equal(LoginStatus.Success, vip.LoginStatus);

            // An expiry at 23:59 today falls on today's date, so the licence no longer counts: VIP
            // needs an expiry date later than today.
            StoreContext.AddOnLicenses["new"] = new StoreLicense { ExpirationDate = tomorrow.AddMinutes(-1) };
            var expired = await MicrosoftHelper.GetUserInfoAsync();
            Assert.False(expired.IsVip);
            Assert.Null(expired.VipExpiryDate);
        }

        [Fact]
        public async Task StoreProductsAreReadFromTheirJson()
        {
            AddSignedInUser();
            // A description of HIDDEN is expected to keep the product out of the list.
            StoreContext.AssociatedProducts["hidden"] = Product("hidden", "HIDDEN", "null");
            StoreContext.AssociatedProducts["a-forever"] = Product("a-forever", "", "null");
            StoreContext.AssociatedProducts["b-month"] = Product("b-month", "", "{\"Duration\":{\"UnitType\":\"Month\"}}", "Subscription");

            var products = await MicrosoftHelper.GetVipProductsAsync(false);

            // The monthly subscription comes before the permanent one even though its id sorts
            // later, and only the permanent product is Recommended.
            Assert.Equal(new[] { "b-month", "a-forever" }, products.Select(p => p.ProductID));
            Assert.Equal(VipType.Month, products[0].VipType);
            Assert.False(products[0].Recommended);
            Assert.Equal(VipType.Permanent, products[1].VipType);
            Assert.True(products[1].Recommended);
            // 12.5 is the ListPrice read from the extended JSON, since StorePrice carries only the
            // currency; USD is expected to map to the symbol $.
            Assert.Equal(12.5, products[1].CurrentPrice);
            Assert.Equal("a-forever title", products[1].ProductTitle);
            Assert.Equal("$", products[1].CurrencySymbol);
        }

        [Fact]
        public async Task SignInOnTheMicrosoftChannelSavesTheStoreUser()
        {
            AddSignedInUser();
            // On this channel ShowUserInfoAsync is expected to take the store user, give it an
            // access token and save it through LocalCacheHelper with LoginWay Microsoft.
            AppHelper.CurrentChannel = ReleaseChannel.Microsoft;

            await PayManager.ShowUserInfoAsync();

            Assert.Equal("someone@example.com", PayManager.CurrentUser.UserID);
            Assert.NotNull(PayManager.CurrentUser.AccessToken);
            var saved = LocalCacheHelper.ReadUserInfo();
            Assert.Equal("someone@example.com", saved.UserID);
            Assert.Equal(PayManager.CurrentUser.AccessToken, saved.AccessToken);
            Assert.Equal(ReleaseChannel.Microsoft, saved.LoginWay);
        }
    }
}
