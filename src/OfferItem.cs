/*
 * Wraps one offer's identifiers, category and product list around its OfferData and exposes parts
 * of that data through read-only properties. UIData and ConfirmPopup return null when Data, its
 * ui_data or confirmPopup is missing, with HasConfirmPopup doing the check. AdData reads
 * Data.ad_data directly, so it requires Data to be set.
 */
using System.Collections.Generic;
using Offers;

public class OfferItem
{
    public OfferItem()
    {
        Products = new List<ProductInfo>();
    }

    public Offers.AdData AdData
    {
        get
        {
            return Data.ad_data;
        }
    }

    public string Category { get; set; }

    public int CategoryType { get; set; }

    public Offers.OfferUIData ConfirmPopup
    {
        get
        {
            if (HasConfirmPopup)
            {
                return UIData.confirmPopup;
            }
            return null;
        }
    }

    public OfferData Data { get; set; }

    public bool HasConfirmPopup
    {
        get
        {
            return UIData != null && UIData.confirmPopup != null;
        }
    }

    public string Id { get; set; }

    public List<ProductInfo> Products { get; set; }

    public string Sequence { get; set; }

    public Offers.OfferUIData UIData
    {
        get
        {
            if (Data != null)
            {
                return Data.ui_data;
            }
            return null;
        }
    }
}
