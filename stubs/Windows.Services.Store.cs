// Stand-in for the Microsoft Store API (billing), which cannot be had here. It answers unpaid:
// no licences and no products until a test adds them to the static collections, and every
// purchase ends NotPurchased.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.System;

namespace Windows.Services.Store
{
    public enum StorePurchaseStatus
    {
        Succeeded,
        AlreadyPurchased,
        NotPurchased,
        NetworkError,
        ServerError
    }

    public class StoreContext
    {
        public static readonly Dictionary<string, StoreLicense> AddOnLicenses = new Dictionary<string, StoreLicense>();

        public static readonly Dictionary<string, StoreProduct> AssociatedProducts = new Dictionary<string, StoreProduct>();

        public static readonly Dictionary<string, StoreProduct> UserCollection = new Dictionary<string, StoreProduct>();

        public static StoreContext GetForUser(User user)
        {
            // The user argument is ignored here, and each call gives a new context over the same
            // static collections; the Store API gives a context for that user.
            return new StoreContext();
        }

        public Task<StoreAppLicense> GetAppLicenseAsync()
        {
            return Task.FromResult(new StoreAppLicense { AddOnLicenses = new Dictionary<string, StoreLicense>(AddOnLicenses) });
        }

        public Task<StoreProductQueryResult> GetUserCollectionAsync(IEnumerable<string> productKinds)
        {
            return Task.FromResult(Query(UserCollection, productKinds));
        }

        public Task<StoreProductQueryResult> GetAssociatedStoreProductsAsync(IEnumerable<string> productKinds)
        {
            return Task.FromResult(Query(AssociatedProducts, productKinds));
        }

        public Task<StorePurchaseResult> RequestPurchaseAsync(string storeId)
        {
            return Task.FromResult(new StorePurchaseResult { Status = StorePurchaseStatus.NotPurchased });
        }

        public Task RequestRateAndReviewAppAsync()
        {
            // No prompt appears and nothing is reported back in this stub; the Store API shows a
            // rate-and-review dialog and returns its result.
            return Task.CompletedTask;
        }

        static StoreProductQueryResult Query(Dictionary<string, StoreProduct> products, IEnumerable<string> productKinds)
        {
            return new StoreProductQueryResult
            {
                Products = products.Where(p => productKinds.Contains(p.Value.ProductKind)).ToDictionary(p => p.Key, p => p.Value)
            };
        }
    }

    public sealed class StoreAppLicense
    {
        public IReadOnlyDictionary<string, StoreLicense> AddOnLicenses { get; set; }
    }

    public sealed class StoreLicense
    {
        public DateTimeOffset ExpirationDate { get; set; }
    }

    public sealed class StoreProductQueryResult
    {
        public IReadOnlyDictionary<string, StoreProduct> Products { get; set; }
    }

    public sealed class StoreProduct
    {
        public string StoreId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ProductKind { get; set; }
        public string ExtendedJsonData { get; set; }
        public StorePrice Price { get; set; }
        public IReadOnlyList<StoreSku> Skus { get; set; }
    }

    public sealed class StoreSku
    {
        public string CustomDeveloperData { get; set; }
    }

    public sealed class StorePrice
    {
        public string CurrencyCode { get; set; }
    }

    public sealed class StorePurchaseResult
    {
        public StorePurchaseStatus Status { get; set; }
        public Exception ExtendedError { get; set; }
    }
}
