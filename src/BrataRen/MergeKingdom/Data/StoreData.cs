using System.Collections.Generic;
using Prime31;

namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// The kind of a store item; the hard and soft currency are the gem and coin packs.
    /// </summary>
    public enum StoreItemType
    {
        GemPack,
        CoinPack,
        CURRENCY_HARD = GemPack,
        CURRENCY_SOFT = CoinPack
    }

    /// <summary>
    /// An item of the in-app store (data/store_items): a pack bought with real money (isIAP) or
    /// with gems; a coin pack's amount is a percentage of the soft currency capacity.
    /// </summary>
    public class StoreItemData
    {
        public string id;
        public StoreItemType type;
        public bool isIAP;
        public bool isNonConsumable;
        public bool showInShop;
        public bool isLimited;
        public int limitedPurchaseAmount;
        public float price;
        public string priceText;
        public int amount;
        public string iconPath;
        public string title;
        public string dealText;
        public string amountIcon;
        public string priceIcon;
        public GooglePurchase purchaseData;

        /// <summary>
        /// Takes the store's price text.
        /// </summary>
        public void PopulateFromStore(GoogleSkuInfo skuInfo)
        {
            priceText = skuInfo.price;
        }
    }

    public class StoreItemDataRoot
    {
        public List<StoreItemData> root;
    }

    public enum CurrencyType
    {
        GOLD,
        GEM
    }

    public enum ShopItemCategory
    {
        TIMED_ITEM,
        ITEM,
        BUILDING,
        HERO,
        CHEST
    }

    /// <summary>
    /// An item of the in-game shop (data/shop_items), named by the object it spawns. Each purchase
    /// raises its price by priceIncrease; from unlockLevel on it waits to be unlocked in the shop.
    /// </summary>
    public class ShopItemDataVO
    {
        public string id;
        public string objectToSpawn;
        public ShopItemCategory shopCategory;
        public CurrencyType currencyType;
        public double price;
        public double priceIncrease;
        public int unlockLevel;
        public string unlockEffect;
        public string spawnFXOnItem;
        public string onUnlockAudioAction;
        public string onBuyAudioAction;
    }

    public class ShopItemDataRoot
    {
        public List<ShopItemDataVO> root;
    }

    /// <summary>
    /// A slot of the timed shop: the shop item it offers and how many are left.
    /// </summary>
    public class TimedShopSlotData
    {
        public string shopItemId;
        public int remaining;
    }
}
