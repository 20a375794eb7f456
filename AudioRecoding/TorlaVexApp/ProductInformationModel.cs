/*
 * Holds one language's display name and description of a product.
 */
namespace TorlaVexApp
{
    public class ProductInformationModel
    {
        public string DisplayName { get; set; }

        public string Description { get; set; }
    }
}
