/*
 * A ScriptableObject asset that pairs each store SKU with an objectId and carries a productsHost
 * string, reached through a lazily loaded static Instance. The first read of Instance loads the
 * asset named by ASSET_NAME from a Resources folder and caches it in the static field, and later
 * reads return the cached object. The field initializers only supply defaults: when Unity loads
 * the asset, its serialized values replace them, so edits saved in the asset take precedence over
 * the values written here.
 */
using System;
using UnityEngine;

public class FacebookPurchaseSettings : ScriptableObject
{
    /// <summary>
    /// Serializable so that Unity stores the products array inside the asset and shows it in the
    /// Inspector; a custom class without this attribute is not saved.
    /// </summary>
    [Serializable]
    public class ProductData
    {
        /// <summary>
        /// Store-side identifier paired with sku; it is kept as a string and never parsed in this
        /// class.
        /// </summary>
        public string objectId;
        /// <summary>
        /// Product key in the same form PaymentManager uses for its price table and PurchaseManager
        /// uses as default ids, for example dozer_coins_1 or regular_tier_12.
        /// </summary>
        public string sku;
    }

    /// <summary>
    /// Name passed to Resources.Load; the asset must sit under a Resources folder with exactly this
    /// name, or Instance returns null.
    /// </summary>
    private const string ASSET_NAME = "FacebookPurchaseSettings";
    /// <summary>
    /// Cache for Instance; it stays null until a load succeeds.
    /// </summary>
    private static FacebookPurchaseSettings instance;
    /// <summary>
    /// Default table of 59 entries: 4 dozer_coins, 3 fruit_time, 26 regular_tier and 26
    /// special_tier SKUs, with each tier group numbered 1 to 26 in order. No lookup is provided
    /// here, so any caller that searches by sku must scan the array, and a duplicated sku would
    /// simply appear twice.
    /// </summary>
    public ProductData[] products = new ProductData[]
    {new ProductData
     {
        sku = "dozer_coins_1",
        objectId = "895149340572365"
     }, new ProductData
    {
        sku = "dozer_coins_2",
        objectId = "1041812672518233"
    }, new ProductData
    {
        sku = "dozer_coins_3",
        objectId = "885461281538642"
    }, new ProductData
    {
        sku = "dozer_coins_4",
        objectId = "967887676618100"
    }, new ProductData
    {
        sku = "fruit_time_1",
        objectId = "876848975755256"
    }, new ProductData
    {
        sku = "fruit_time_2",
        objectId = "854788311265193"
    }, new ProductData
    {
        sku = "fruit_time_3",
        objectId = "902841283132228"
    }, new ProductData
    {
        sku = "regular_tier_1",
        objectId = "683811421721062"
    }, new ProductData
    {
        sku = "regular_tier_2",
        objectId = "1002595143115055"
    }, new ProductData
    {
        sku = "regular_tier_3",
        objectId = "740493912729117"
    }, new ProductData
    {
        sku = "regular_tier_4",
        objectId = "771571506302131"
    }, new ProductData
    {
        sku = "regular_tier_5",
        objectId = "753865184740010"
    }, new ProductData
    {
        sku = "regular_tier_6",
        objectId = "729696680475389"
    }, new ProductData
    {
        sku = "regular_tier_7",
        objectId = "410229109101765"
    }, new ProductData
    {
        sku = "regular_tier_8",
        objectId = "875758005850057"
    }, new ProductData
    {
        sku = "regular_tier_9",
        objectId = "808845665897749"
    }, new ProductData
    {
        sku = "regular_tier_10",
        objectId = "982159901805698"
    }, new ProductData
    {
        sku = "regular_tier_11",
        objectId = "832143670168292"
    }, new ProductData
    {
        sku = "regular_tier_12",
        objectId = "847789225290324"
    }, new ProductData
    {
        sku = "regular_tier_13",
        objectId = "925390624201204"
    }, new ProductData
    {
        sku = "regular_tier_14",
        objectId = "1199052753454281"
    }, new ProductData
    {
        sku = "regular_tier_15",
        objectId = "1073371932680595"
    }, new ProductData
    {
        sku = "regular_tier_16",
        objectId = "819236154862063"
    }, new ProductData
    {
        sku = "regular_tier_17",
        objectId = "918057104955145"
    }, new ProductData
    {
        sku = "regular_tier_18",
        objectId = "749245898534289"
    }, new ProductData
    {
        sku = "regular_tier_19",
        objectId = "1126159654078658"
    }, new ProductData
    {
        sku = "regular_tier_20",
        objectId = "892298424156842"
    }, new ProductData
    {
        sku = "regular_tier_21",
        objectId = "985259574859776"
    }, new ProductData
    {
        sku = "regular_tier_22",
        objectId = "983104288413372"
    }, new ProductData
    {
        sku = "regular_tier_23",
        objectId = "1004812219574343"
    }, new ProductData
    {
        sku = "regular_tier_24",
        objectId = "924183834320450"
    }, new ProductData
    {
        sku = "regular_tier_25",
        objectId = "1045314828813417"
    }, new ProductData
    {
        sku = "regular_tier_26",
        objectId = "868752943161228"
    }, new ProductData
    {
        sku = "special_tier_1",
        objectId = "969970686393365"
    }, new ProductData
    {
        sku = "special_tier_2",
        objectId = "1041412829232388"
    }, new ProductData
    {
        sku = "special_tier_3",
        objectId = "896261397139850"
    }, new ProductData
    {
        sku = "special_tier_4",
        objectId = "881173251967009"
    }, new ProductData
    {
        sku = "special_tier_5",
        objectId = "850814228345961"
    }, new ProductData
    {
        sku = "special_tier_6",
        objectId = "745268015596335"
    }, new ProductData
    {
        sku = "special_tier_7",
        objectId = "902141133199359"
    }, new ProductData
    {
        sku = "special_tier_8",
        objectId = "1066534143358901"
    }, new ProductData
    {
        sku = "special_tier_9",
        objectId = "1046782122007214"
    }, new ProductData
    {
        sku = "special_tier_10",
        objectId = "830660450381161"
    }, new ProductData
    {
        sku = "special_tier_11",
        objectId = "876011872453010"
    }, new ProductData
    {
        sku = "special_tier_12",
        objectId = "937425199636554"
    }, new ProductData
    {
        sku = "special_tier_13",
        objectId = "1100098080015335"
    }, new ProductData
    {
        sku = "special_tier_14",
        objectId = "737695243020414"
    }, new ProductData
    {
        sku = "special_tier_15",
        objectId = "763401423781759"
    }, new ProductData
    {
        sku = "special_tier_16",
        objectId = "1058292507514363"
    }, new ProductData
    {
        sku = "special_tier_17",
        objectId = "1131055790257197"
    }, new ProductData
    {
        sku = "special_tier_18",
        objectId = "942846975774750"
    }, new ProductData
    {
        sku = "special_tier_19",
        objectId = "875777902457482"
    }, new ProductData
    {
        sku = "special_tier_20",
        objectId = "984082794947553"
    }, new ProductData
    {
        sku = "special_tier_21",
        objectId = "1032985920054420"
    }, new ProductData
    {
        sku = "special_tier_22",
        objectId = "1050816834936087"
    }, new ProductData
    {
        sku = "special_tier_23",
        objectId = "882314698510375"
    }, new ProductData
    {
        sku = "special_tier_24",
        objectId = "892563727501237"
    }, new ProductData
    {
        sku = "special_tier_25",
        objectId = "962206050487868"
    }, new ProductData
    {
        sku = "special_tier_26",
        objectId = "858720470848265"
    }};

    /// <summary>
    /// Serialized like products, so the value stored in the asset replaces this default.
    /// </summary>
    public string productsHost = "https://storage.googleapis.com/web_pharaohs_magic/";

    /// <summary>
    /// Lazy accessor: nothing is loaded until first use, and a failed load is retried on every
    /// later read because the cache stays null.
    /// </summary>
    public static FacebookPurchaseSettings Instance
    {
        get
        {
            // Unity's overloaded equality also treats a destroyed asset as null, which triggers a
            // fresh load.
            if (instance == null)
            {
                // Resources.Load returns null when no asset has this name, and the explicit cast
                // then yields null; an asset of a different type under the same name makes the
                // cast throw InvalidCastException.
                instance = (FacebookPurchaseSettings) Resources.Load(ASSET_NAME);
            }

            return instance;
        }
    }
}
