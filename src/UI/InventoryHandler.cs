/*
 * Fills an inventory dialog with the player's items and units, split into five tabs, or six when
 * ContentsConfig.enablePVPMapEditor is set. PrepareCategory attaches a category component and an
 * icon to each tab button. GetProduct filters the player's inventory for one tab index, and
 * AddColumn turns each result into a grid column with a tooltip and a use or place component.
 * RefreshAll brings the shown columns in line with current data: it redraws them, destroys those
 * whose item count has fallen to zero and appends items not yet shown. The items_ field is created
 * in PrepareCategory and unit columns depend on it, so PrepareCategory must run before any unit
 * column is built or refreshed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class InventoryHandler : BuildDialogHandlerBase
    {
        /// <summary>
        /// Used only for ResetInventoryUnit on unit columns; item columns go through the static
        /// InventoryList.ResetInventoryItem instead.
        /// </summary>
        private InventoryList items_;

        public InventoryHandler()
        {
        }

        public override int categoryCount
        {
            get
            {
                // A count of 6 exposes tab index 5; with 5 the valid indices stop at 4.
                return ContentsConfig.enablePVPMapEditor ? 6 : 5;
            }
        }

        protected override string GetCategoryText(int _idx)
        {
            string str = string.Empty;
            // Maps a tab index to a localization key. Any index outside 0 to 5 returns an empty
            // string, and logs only when debug logging is on.
            if (_idx == 0)
                str = "text_category_tool";
            else if (_idx == 1)
                str = "text_category_unit";
            else if (_idx == 2)
                str = "text_category_item";
            else if (_idx == 3)
                str = "text_category_etc";
            else if (_idx == 4)
                str = "text_category_obstacle";
            else if (_idx == 5)
                str = "text_category_blueprint";
            else if (DebugHelper.enableLog)
                Debug.Log("Error : Catalog Not Exist !!");
            return str;
        }

        protected override void PrepareCategory()
        {
            this.items_ = new InventoryList();
            // Holds six icons indexed by tab, so the last one goes unused when categoryCount is 5.
            // For tab 1, any nationality other than "us" picks the ger icon.
            string[] iconNames = new string[6]
            {
                "supply-2",
                ("us" != Mode.nationality ? "category_unit_ger" : "category_unit"),
                "icon_inven",
                "repair-kit",
                "shovel",
                "blueprint_tank"
            };
            for (int i = 0; i < this.categoryCount; ++i)
            {
                // Requires Category_Buttons to hold at least categoryCount buttons.
                _InventoryCategory inventoryCategory = this.Owner.Category_Buttons[i].AddComponent<_InventoryCategory>();
                inventoryCategory.SetOwner(this);
                inventoryCategory.mIndex = i;
                UISprite sprite = this.SetIcon(this.Owner.Category_Buttons[i], iconNames[i]);
                if (sprite != null)
                {
                    // Only runs when SetIcon returned a sprite. Tabs 0, 3 and 4 are forced to 48
                    // square and tab 5 to 60, while tabs 1 and 2 keep the size SetIcon gave them.
                    switch (i)
                    {
                        case 0:
                        case 3:
                        case 4:
                            Util.ResizeFixedSizeSprite(sprite, Vector3.one * 48f);
                            continue;
                        default:
                            if (i == 5)
                            {
                                Util.ResizeFixedSizeSprite(sprite, Vector3.one * 60f);
                                continue;
                            }
                            continue;
                    }
                }
            }
        }

        protected override System.Collections.IEnumerable GetProduct(int _idx)
        {
            List<JsonGameItem> itemList = new List<JsonGameItem>();
            // Each entry lands in at most one tab. A usable resource goes to tab 0 only. A usable
            // inventory item that is not a resource goes to tab 2. Anything else is looked up by
            // item_type: autoparts, blueprint and training-part go to 5, obstacle to 4, and any
            // other category to 3. An item type missing from meta drops the item, and "Unit"
            // entries go to tab 1.
            foreach (JsonGameItem gameItem in Mode.Player.inventoryItems.Values)
            {
                if ("GameItem" == gameItem.kind)
                {
                    bool isUsableResource = Util.IsUsableResourceItem(gameItem);
                    bool isUsableInventory = Util.IsUsableInventoryItem(gameItem);
                    JsonGameItemType gameItemType;
                    if (_idx == 0 && isUsableResource || _idx == 2 && !isUsableResource && isUsableInventory)
                    {
                        itemList.Add(gameItem);
                    }
                    else if (!isUsableResource && !isUsableInventory && Mode.meta.gameItemTypes.TryGetValue(gameItem.item_type, out gameItemType))
                    {
                        if (!(gameItemType.category == "autoparts") && !(gameItemType.category == "blueprint") && !(gameItemType.category == "training-part"))
                        {
                            if (_idx == 3 && gameItemType.category != "obstacle" || _idx == 4 && gameItemType.category == "obstacle")
                                itemList.Add(gameItem);
                        }
                        else if (_idx == 5)
                            itemList.Add(gameItem);
                    }
                }
                else if (_idx == 1 && "Unit" == gameItem.kind)
                    itemList.Add(gameItem);
            }
            // Tabs 0 to 2 keep the dictionary's enumeration order.
            if (_idx == 3 || _idx == 4 || _idx == 5)
                itemList.Sort(new System.Comparison<JsonGameItem>(this.SortItem));
            foreach (JsonGameItem jsonGameItem in itemList)
            {
                // This is an iterator, so the filtering above runs when enumeration starts, not
                // when GetProduct is called.
                yield return jsonGameItem;
            }
        }

        private void OnEnable()
        {
            // Enabling this dialog removes these other tagged dialogs.
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_main");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_info");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_replay_cost");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "scout_basecamp");
        }

        /// <summary>
        /// The lookup is keyed by the entry's id, not its item_type. If either lookup fails, the
        /// two ids are compared as strings. Otherwise entries are ordered by category and then by
        /// type id, so two "obstacle" types fall in type id order.
        /// </summary>
        private int SortItem(JsonGameItem a, JsonGameItem b)
        {
            JsonGameItemType jsonGameItemType1;
            JsonGameItemType jsonGameItemType2;
            return !Mode.meta.gameItemTypes.TryGetValue(a.id, out jsonGameItemType1) || !Mode.meta.gameItemTypes.TryGetValue(b.id, out jsonGameItemType2) ? a.id.CompareTo(b.id) : (jsonGameItemType1.category != jsonGameItemType2.category ? jsonGameItemType1.category.CompareTo(jsonGameItemType2.category) : jsonGameItemType1.id.CompareTo(jsonGameItemType2.id));
        }

        protected override void AddColumn(int _idx, object _pt)
        {
            JsonGameItem jsonGameItem = (JsonGameItem)_pt;
            switch (_idx)
            {
                case 0:
                case 2:
                case 3:
                case 4:
                case 5:
                    // The indexer throws if item_type is not in meta. GetProduct checked the key
                    // with TryGetValue for tabs 3 to 5, but not for tabs 0 and 2.
                    JsonGameItemType jsonGameItemType = Mode.meta.gameItemTypes[jsonGameItem.item_type];
                    _dialog_column itemColumn = this.AddColumn(this.Owner.Products_Grid);
                    InventoryList.ResetInventoryItem(itemColumn, jsonGameItem, jsonGameItemType);
                    _TooltipInvenItem tooltipInvenItem = itemColumn.Product.Button.AddComponent<_TooltipInvenItem>();
                    tooltipInvenItem.gameItemType = jsonGameItemType;
                    tooltipInvenItem.SetOwner(this);
                    _UseItem useItem = itemColumn.Normal.Button.AddComponent<_UseItem>();
                    useItem.mJsonGameItem = jsonGameItem;
                    useItem.SetOwner(this);
                    useItem.column = itemColumn;
                    break;
                case 1:
                    // Unit ids must have a numeric second part after a dash, for example "unit-42"
                    // gives key 42. Without a dash Split yields one part and indexing throws; a
                    // non-numeric part makes int.Parse throw.
                    int unitId = int.Parse(jsonGameItem.id.Split('-')[1]);
                    JsonUnit abUnit = Mode.abs_me.units[unitId];
                    JsonUnitType jsonUnitType = Mode.meta.unitTypes[abUnit.unit_type];
                    _dialog_column unitColumn = this.AddColumn(this.Owner.Products_Grid);
                    this.items_.ResetInventoryUnit(unitColumn, abUnit, jsonUnitType);
                    _TooltipInvenUnit tooltipInvenUnit = unitColumn.Product.Button.AddComponent<_TooltipInvenUnit>();
                    tooltipInvenUnit.jsonUnit = abUnit;
                    tooltipInvenUnit.SetOwner(this);
                    _PlaceInvenUnit placeInvenUnit = unitColumn.Normal.Button.AddComponent<_PlaceInvenUnit>();
                    placeInvenUnit.jsonUnit = abUnit;
                    placeInvenUnit.jsonGameItem = jsonGameItem;
                    placeInvenUnit.SetOwner(this);
                    placeInvenUnit.column = unitColumn;
                    break;
            }
        }

        public override void ShowEmptyPanel()
        {
            if (this.categoryIndex != 5)
            {
                string _empty_text = "text_inventory_item_empty";
                string _goto_button_text = "text_inventory_item_goto_buy";
                this.Owner.ShowEmptyPanel(_empty_text, _goto_button_text);
            }
            else
            {
                string _empty_text = "text_inventory_item_empty";
                // For the blueprint tab, the goto-buy button text is only set when the server
                // config flag is on, which defaults to false. Otherwise the text is empty.
                string _goto_button_text = !Util_ServerValue.IsEnableConfig("show_goto_buy_blueprint_inventory", false) ? string.Empty : "text_inventory_item_goto_buy";
                this.Owner.ShowEmptyPanel(_empty_text, _goto_button_text);
            }
        }

        /// <summary>
        /// Opens the shop through a coroutine so the owner dialog can be destroyed a frame later.
        /// </summary>
        private void OnEmptyItemBuy()
        {
            if (DebugHelper.enableLog)
                Debug.Log("OnEmptyItemBuy:" + categoryIndex);
            this.StartCoroutine(this.PopupShopDialog(this.categoryIndex));
        }

        private System.Collections.IEnumerator PopupShopDialog(int index)
        {
            // An index above categoryCount falls back to shop tab 0, and tab 5 maps to shop tab 2.
            // Other values pass through, for example 3 stays 3.
            int startCategoryIndex = index <= this.categoryCount ? index : 0;
            if (startCategoryIndex == 5)
                startCategoryIndex = 2;
            Util.PopupShopDialog(startCategoryIndex);
            // Waits one frame after opening the shop, then destroys the whole owner dialog.
            yield return null;
            Object.Destroy(Owner.gameObject);
        }

        private void Update()
        {
        }

        public bool RefreshColumn(_dialog_column _col)
        {
            // Redraws a column from its stored ownerData and ownerData2. It returns false only
            // when an item's count is zero after the redraw, which tells RefreshAll to remove the
            // column. A failed cast or reset is swallowed, logged only in debug, and the column is
            // kept.
            if (this.isItemCategory)
            {
                try
                {
                    JsonGameItem item = (JsonGameItem)_col.ownerData;
                    JsonGameItemType itemType = (JsonGameItemType)_col.ownerData2;
                    InventoryList.ResetInventoryItem(_col, item, itemType);
                    if (item.count == 0)
                        return false;
                }
                catch (System.Exception ex)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(ex);
                }
            }
            else if (this.categoryIndex == 1)
            {
                try
                {
                    JsonUnit unit = (JsonUnit)_col.ownerData;
                    JsonUnitType unitType = (JsonUnitType)_col.ownerData2;
                    this.items_.ResetInventoryUnit(_col, unit, unitType);
                }
                catch (System.Exception ex)
                {
                    if (DebugHelper.enableLog)
                        Debug.LogWarning(ex);
                }
            }
            return true;
        }

        public bool isItemCategory
        {
            get
            {
                // True for every tab except 1, the unit tab.
                if (this.categoryIndex != 0 && this.categoryIndex != 2 && this.categoryIndex != 3)
                    return this.categoryIndex == 4 || this.categoryIndex == 5;
                return true;
            }
        }

        public void RefreshAll()
        {
            // emptiedColumns collects columns to destroy after the loop, so columns_ is not
            // altered while it is being enumerated. shownItemIds records which items already have
            // a column.
            List<_dialog_column> emptiedColumns = new List<_dialog_column>();
            List<string> shownItemIds = new List<string>();
            foreach (_dialog_column c in this.Owner.columns_)
            {
                if (c != null)
                {
                    if (this.isItemCategory)
                    {
                        JsonGameItem shownItem = (JsonGameItem)c.ownerData;
                        JsonGameItem currentItem;
                        // An item missing from abs_me.items gets its count set to 0, so
                        // RefreshColumn returns false and the column is removed. An item still
                        // present is recorded even when its count is zero, so it is not re-added
                        // below.
                        if (Mode.abs_me.items.TryGetValue(shownItem.id, out currentItem))
                            shownItemIds.Add(currentItem.id);
                        else
                            shownItem.count = 0;
                    }
                    if (!this.RefreshColumn(c))
                        emptiedColumns.Add(c);
                }
            }
            bool changed = false;
            if (emptiedColumns.Count > 0)
            {
                foreach (_dialog_column column in emptiedColumns)
                    Object.Destroy(column.gameObject);
                changed = true;
            }
            if (this.isItemCategory)
            {
                // Any item yielded for the current tab whose id was not recorded above gets a new
                // column.
                foreach (JsonGameItem jsonGameItem in this.GetProduct(this.categoryIndex))
                {
                    if (!shownItemIds.Contains(jsonGameItem.id))
                    {
                        this.AddColumn(this.categoryIndex, jsonGameItem);
                        changed = true;
                    }
                }
            }
            // Repositioning is skipped when no column was added or removed.
            if (!changed)
                return;
            this.RepositionLater();
        }
    }
}
