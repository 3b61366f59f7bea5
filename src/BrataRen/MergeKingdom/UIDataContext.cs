/*
 * Holds the values the UI shows in one shared static instance, keyed by dotted paths. Every setter
 * goes through SetValue, which stores the value and, unless told not to, calls the delegate chain
 * registered for that exact key. Lists are stored flat: each item's fields go under
 * "prefix.i.field", and a comma-joined string of the item paths goes under a separate key. The
 * shop methods need an order: LoadAllShopItemsOfItemType writes the items and their paths first,
 * then UpdateItemStatesForShopCategory or ForceSetAllShopItemStates writes each item's state under
 * those same paths.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BrataRen.Framework.Services;
using BrataRen.MergeKingdom.Data;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// The values the UI shows, by key (such as "game.ui.chat.items"). Controllers set them; data
    /// bindings follow a key and hear of each change.
    /// </summary>
    public class UIDataContext
    {
        /// <summary>
        /// Every static helper below writes to this one instance, not to any other UIDataContext.
        /// </summary>
        public static UIDataContext instance = new UIDataContext();

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        /// <summary>
        /// One multicast delegate per key. Listeners fire only for their exact key, not for keys
        /// nested under it, so a listener on "game.ui.shop" hears nothing when "game.ui.shop.tab"
        /// changes.
        /// </summary>
        private readonly Dictionary<string, Action<object>> listeners = new Dictionary<string, Action<object>>();

        /// <summary>
        /// Stores the value; with notify, the key's listeners hear of it.
        /// </summary>
        public void SetValue(string key, object value, bool notify = true)
        {
            // The value is stored before the listeners run, so a listener that calls GetValue on
            // the same key already sees the new value. With notify false the value still changes,
            // but silently.
            values[key] = value;
            Action<object> listener;
            // A key whose listeners were all removed keeps an entry holding a null delegate, which
            // is why null is checked here.
            if (notify && listeners.TryGetValue(key, out listener) && listener != null)
            {
                listener(value);
            }
        }

        /// <summary>
        /// The value under the key, or T's default when there is none.
        /// </summary>
        public T GetValue<T>(string key)
        {
            object value;
            // A stored value of another type also gives the default, because a boxed value is not
            // converted: an int stored under a key and read as GetValue<double> gives 0.0. A
            // stored null also gives the default.
            return values.TryGetValue(key, out value) && value is T ? (T)value : default(T);
        }

        public void AddListener(string key, Action<object> listener)
        {
            Action<object> current;
            listeners.TryGetValue(key, out current);
            // Adding to a missing or null delegate yields just the new listener, so the first
            // listener needs no special case. Adding the same listener twice makes it run twice
            // per change.
            listeners[key] = current + listener;
        }

        public void RemoveListener(string key, Action<object> listener)
        {
            Action<object> current;
            if (listeners.TryGetValue(key, out current))
            {
                // Delegate subtraction removes the last added copy of this listener. If the
                // listener is not in the chain, the chain is unchanged.
                listeners[key] = current - listener;
            }
        }

        /// <summary>
        /// Writes each item's public fields under "contextPath.i.field" and returns the item paths
        /// as a comma-separated list, the form a ListComponentBinding follows.
        /// </summary>
        public static string LoadObjectListIntoContext(List<object> items, string contextPath)
        {
            List<string> paths = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                string path = contextPath + "." + i;
                // GetFields with no binding flags returns all public fields, static ones included,
                // so those are written too; properties are not. Each item must be non-null, since
                // GetType is called on it.
                foreach (FieldInfo field in items[i].GetType().GetFields())
                {
                    instance.SetValue(path + "." + field.Name, field.GetValue(items[i]));
                }
                paths.Add(path);
            }
            // Two items under "a.b" give "a.b.0,a.b.1", and an empty list gives an empty string.
            return string.Join(",", paths);
        }

        public static string BuildCommaSeparatedList(string contextPrefix, int count)
        {
            List<string> paths = new List<string>();
            for (int i = 0; i < count; i++)
            {
                // Only builds the paths and writes nothing. Prefix "game.ui.shop.items_list" with
                // count 2 gives "game.ui.shop.items_list.0,game.ui.shop.items_list.1", and a count
                // of 0 or less gives an empty string.
                paths.Add(contextPrefix + "." + i);
            }
            return string.Join(",", paths);
        }

        /// <summary>
        /// Pairs each value with the key argument of the same position. Each pair is one SetValue
        /// and one listener call, and the keys are passed in, so the same item layout can be
        /// written under any path.
        /// </summary>
        public static void SetCurrencyItem(string idKey, string imagePathKey, string titleKey, string priceKey, string amountKey, string dealTextKey, string amountIconKey, string enableAmountIconKey, string priceIconKey, string enablePriceIconKey, string enableDealKey, string isLimitedKey, string limitAmountKey, string id, string imagePath, string title, string priceText, int amount, string dealText, string amountIcon, bool enableAmountIcon, string priceIcon, bool enablePriceIcon, bool enableDeal, bool isLimited, int limitedPurchaseAmount)
        {
            instance.SetValue(idKey, id);
            instance.SetValue(imagePathKey, imagePath);
            instance.SetValue(titleKey, title);
            instance.SetValue(priceKey, priceText);
            instance.SetValue(amountKey, amount);
            instance.SetValue(dealTextKey, dealText);
            instance.SetValue(amountIconKey, amountIcon);
            instance.SetValue(enableAmountIconKey, enableAmountIcon);
            instance.SetValue(priceIconKey, priceIcon);
            instance.SetValue(enablePriceIconKey, enablePriceIcon);
            instance.SetValue(enableDealKey, enableDeal);
            instance.SetValue(isLimitedKey, isLimited);
            instance.SetValue(limitAmountKey, limitedPurchaseAmount);
        }

        /// <summary>
        /// Stored as a double, so a reader must use GetValue&lt;double&gt;; GetValue&lt;int&gt;
        /// would give 0.
        /// </summary>
        public static void SetAvailableSoftCurr(double amount)
        {
            instance.SetValue("game.ui.shop.available_sc", amount);
        }

        /// <summary>
        /// The root under which each listed shop item's fields live, with one numbered child per
        /// item.
        /// </summary>
        private const string SHOP_ITEMS = "game.ui.shop.items_list";

        public static void SetCurrShopTabState(ShopItemCategory category)
        {
            instance.SetValue("game.ui.shop.tab", category.ToString());
        }

        /// <summary>
        /// Lists the tab's items (the timed tab: the item of each timed shop slot, with its slot
        /// number) under "game.ui.shop.items_list.i" and their paths under "game.ui.shop.items".
        /// </summary>
        public static List<ShopItemDataVO> LoadAllShopItemsOfItemType(ShopItemCategory category, List<ShopItemDataVO> items)
        {
            DataProvider data = ServiceLocator.Instance.GetService<DataProvider>();
            // The caller's list is cleared and refilled, and the same list object is returned.
            items.Clear();
            // Holds one timed slot number per item. For any other tab it stays empty, so every
            // item gets slotNum -1 below.
            List<int> slots = new List<int>();
            if (category == ShopItemCategory.TIMED_ITEM)
            {
                List<TimedShopSlotData> timed = data.GetTimedShopSlotData();
                for (int slot = 0; slot < timed.Count; slot++)
                {
                    // Item i of the timed tab is the shop item of slot i, so the list index equals
                    // the slot number. UpdateItemStatesForShopCategory relies on this when it asks
                    // for the remaining count of index i.
                    items.Add(data.GetShopItemById(timed[slot].shopItemId));
                    slots.Add(slot);
                }
            }
            else
            {
                // The order follows the "shop_items" data root, filtered to the tab's category.
                items.AddRange(data.GetData<ShopItemDataRoot>("shop_items").root.FindAll(i => i.shopCategory == category));
            }
            for (int i = 0; i < items.Count; i++)
            {
                ObjectDataVO objectData = data.GetObject(items[i].objectToSpawn);
                string path = SHOP_ITEMS + "." + i;
                instance.SetValue(path + ".id", items[i].id);
                instance.SetValue(path + ".objectToSpawn", items[i].objectToSpawn);
                instance.SetValue(path + ".slotNum", i < slots.Count ? slots[i] : -1);
                instance.SetValue(path + ".displayName", objectData.displayName);
                instance.SetValue(path + ".imagePath", objectData.imagePath);
                instance.SetValue(path + ".price", data.GetPurchaseCostOfObjectId(items[i].id));
                instance.SetValue(path + ".currency", items[i].currencyType.ToString());
            }
            // Written after every item field, so a listener on this key sees complete item
            // entries. Entries left over from an earlier, longer list stay stored, but they are no
            // longer listed.
            instance.SetValue("game.ui.shop.items", BuildCommaSeparatedList(SHOP_ITEMS, items.Count));
            return items;
        }

        /// <summary>
        /// Each listed item's state: "soldOut" (a timed slot with none left), "locked" (below its
        /// unlock level), "waitingForUnlock" (reached, not unlocked yet), "cantAfford" or
        /// "available".
        /// </summary>
        public static List<ShopItemDataVO> UpdateItemStatesForShopCategory(ShopItemCategory category, List<ShopItemDataVO> items)
        {
            DataProvider data = ServiceLocator.Instance.GetService<DataProvider>();
            for (int i = 0; i < items.Count; i++)
            {
                ShopItemDataVO item = items[i];
                // The checks run in this order, and the first match wins. First comes "soldOut".
                // Next is "locked", when the player level is below unlockLevel. Then
                // "waitingForUnlock", when unlockLevel is above 0 and the object is not unlocked.
                // Last is "cantAfford": GOLD items are compared with soft currency, any other
                // currency goes through HasHC. A player at level 5 with an item of unlockLevel 3
                // that is not yet unlocked gets "waitingForUnlock" even when they cannot afford
                // it.
                string state = "available";
                double cost = data.GetPurchaseCostOfObjectId(item.id);
                // The index i is used as the slot number, which matches only when items is the
                // timed list built by LoadAllShopItemsOfItemType.
                if (category == ShopItemCategory.TIMED_ITEM && data.GetNumTimedObjectRemaining(i) <= 0)
                {
                    state = "soldOut";
                }
                else if (data.GetPlayerLevel() < item.unlockLevel)
                {
                    state = "locked";
                }
                else if (item.unlockLevel > 0 && !data.HasUnlockedItemInShop(item.objectToSpawn))
                {
                    state = "waitingForUnlock";
                }
                else if (item.currencyType == CurrencyType.GOLD ? data.GetSoftCurrency() < cost : !data.HasHC(cost))
                {
                    state = "cantAfford";
                }
                // Written under the same numbered path as LoadAllShopItemsOfItemType, so items
                // must be that list in that order.
                instance.SetValue(SHOP_ITEMS + "." + i + ".itemState", state);
            }
            return items;
        }

        public static void ForceSetAllShopItemStates(ShopItemCategory category, string state)
        {
            // Works from the comma-joined path list written by LoadAllShopItemsOfItemType, so
            // exactly the listed items change. An unset or empty list writes nothing.
            string listed = instance.GetValue<string>("game.ui.shop.items");
            foreach (string path in string.IsNullOrEmpty(listed) ? new string[0] : listed.Split(','))
            {
                instance.SetValue(path + ".itemState", state);
            }
        }

        public static void SetCastlePowerState(bool show)
        {
            instance.SetValue("game.ui.castle_power.show", show);
        }

        public static void SetPlayerExperience(int experience)
        {
            instance.SetValue("game.ui.castle_power.experience", experience);
        }

        public static void SetLevelUpPopup(string level)
        {
            instance.SetValue("game.ui.levelup.level", level);
        }

        public static void SetDiscroveredItem(string imagePath, string displayName)
        {
            instance.SetValue("game.ui.discovered.image", imagePath);
            instance.SetValue("game.ui.discovered.name", displayName);
        }

        public static void SetSelectionPopupItemState(bool state)
        {
            instance.SetValue("game.ui.selectionPopup.item", state);
        }

        public static void SetSelectionPopupState(bool state)
        {
            instance.SetValue("game.ui.selectionPopup.open", state);
        }

        public static void SetSelectedPopupConfirmation(bool state)
        {
            instance.SetValue("game.ui.selectionPopup.confirmation", state);
        }

        /// <summary>
        /// objectData must not be null. Each of the four keys is set separately, so its listener
        /// runs once per key.
        /// </summary>
        public static void SetSelectedPopupInfo(ObjectDataVO objectData)
        {
            instance.SetValue("game.ui.selectionPopup.name", objectData.displayName);
            instance.SetValue("game.ui.selectionPopup.image", objectData.imagePath);
            instance.SetValue("game.ui.selectionPopup.level", objectData.level);
            instance.SetValue("game.ui.selectionPopup.gold", objectData.goldValue);
        }

        public static void SetShopAvailable(bool available, double startCoinAmount)
        {
            instance.SetValue("game.ui.shop.available", available);
            instance.SetValue("game.ui.shop.start_coins", startCoinAmount);
        }

        public static void SetSelectedChainElement(string objectId)
        {
            instance.SetValue("game.ui.journal.element", objectId);
        }

        public static void SetSelectedDiscoveryChain(DiscoveryChain chain)
        {
            instance.SetValue("game.ui.journal.chain", chain.id);
            // Joins the chain's element ids into one comma-separated string, the same list form
            // used for item paths, but here holding object ids.
            instance.SetValue("game.ui.journal.chain.elements", string.Join(",", chain.elementsId));
        }

        public static void SetOpponentFindOpponentPanelData(string displayName, int trophiesReward, int trophiesLoss, int kingdomLevel, string keepImagePath)
        {
            // These keys start with "ui.popup" rather than "game.ui", so bindings must follow them
            // under that root.
            instance.SetValue("ui.popup.attack.opponent.name", displayName);
            instance.SetValue("ui.popup.attack.opponent.trophies_reward", trophiesReward);
            instance.SetValue("ui.popup.attack.opponent.trophies_loss", trophiesLoss);
            instance.SetValue("ui.popup.attack.opponent.level", kingdomLevel);
            instance.SetValue("ui.popup.attack.opponent.keep", keepImagePath);
        }
    }
}
