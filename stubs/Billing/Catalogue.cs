// Stands in for the Windows stores' product catalogue. A plain stand-in helper for the Prime31
// stand-ins: the products of a loaded testing license, else the store's own prices (Prices).
using System.Collections.Generic;
using System.Xml.Linq;

namespace Billing
{
    internal class Catalogue
    {
        private readonly Dictionary<string, string> listed;

        private Catalogue(Dictionary<string, string> listed)
        {
            this.listed = listed;
        }

        public static Catalogue Store()
        {
            return new Catalogue(null);
        }

        /// <summary>
        /// Reads a testing license: ProductListings with ProductListing elements holding ProductId
        /// and FormattedPrice.
        /// </summary>
        public static Catalogue FromTestingLicense(string xml)
        {
            var listed = new Dictionary<string, string>();
            foreach (var product in XDocument.Parse(xml).Root.Elements("ProductListing"))
            {
                listed[(string)product.Element("ProductId")] = (string)product.Element("FormattedPrice");
            }
            return new Catalogue(listed);
        }

        public bool TryGetPrice(string sku, out string price)
        {
            if (listed != null)
            {
                return listed.TryGetValue(sku, out price);
            }
            price = Prices.Of(sku);
            return true;
        }
    }
}
