/*
 * Holds one offer's configured data: conditions, products, ad and UI data, locale, country and
 * step override values. The constructor starts both arrays empty rather than null and all four
 * overrides at zero, so a freshly built instance has no null arrays.
 */
using Offers;

public class OfferData
{
    public Offers.AdData ad_data;

    public string category;
    public ConditionItem[] conditions;
    public string country;
    public float curr_step_override;
    public float curr_step_virtual_override;
    public string locale;
    public float prev_step_override;
    public float prev_step_virtual_override;
    public PredefinedProduct[] products;
    public int time;
    public Offers.OfferUIData ui_data;

    public OfferData()
    {
        products = new PredefinedProduct[0];
        conditions = new ConditionItem[0];

        locale = null;
        country = null;

        prev_step_override = 0;
        curr_step_override = 0;

        prev_step_virtual_override = 0;
        curr_step_virtual_override = 0;
    }
}
