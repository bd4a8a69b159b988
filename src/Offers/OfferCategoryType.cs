namespace Offers
{
    /// <summary>
    /// Values of OfferItem.CategoryType, which is an int; they match OfferCategoriesMap.
    /// </summary>
    public static class OfferCategoryType
    {
        public const int Monetization = 0;

        public const int Advertisement = 1;
    }
}
