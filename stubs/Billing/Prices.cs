// Stands in for the stores' price lists. A plain stand-in helper for the billing stand-ins: a
// product's price comes from the project's own table (PaymentManager), else it is derived from the
// product id's number the way that table runs (tier N costs $(N-1).99).
using System.Globalization;
using System.Text.RegularExpressions;

namespace Billing
{
    internal static class Prices
    {
        private const string UnknownProduct = "Unknown product";

        public static string Of(string sku)
        {
            var payments = PaymentManager.Instance;
            if (payments != null)
            {
                var price = payments.GetProductPriceById_Usd(sku);
                if (price != UnknownProduct)
                {
                    return price.StartsWith("$") ? price : "$" + price;
                }
            }
            var number = Regex.Match(sku, @"\d+$");
            var tier = number.Success ? int.Parse(number.Value, CultureInfo.InvariantCulture) : 1;
            return string.Format(CultureInfo.InvariantCulture, "${0}.99", tier - 1);
        }
    }
}
