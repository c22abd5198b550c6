using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class InventoryHandler : BuildDialogHandlerBase
    {
        private InventoryList items_;

        public InventoryHandler()
        {
        }

        public override int categoryCount
        {
            // Six tabs only when the PvP map editor is enabled; otherwise the blueprint tab (index
            // 5) is never built, so every loop bounded by this count stops at 5.
            get
            {
                return ContentsConfig.enablePVPMapEditor ? 6 : 5;
            }
        }

        protected override string GetCategoryText(int _idx)
        {
            string str = string.Empty;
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
            // One icon per tab, in tab order; the array always has six entries so it covers the
            // largest categoryCount.
            string[] strArray = new string[6]
            {
                "supply-2",
                ("us" != Mode.nationality ? "category_unit_ger" : "category_unit"),
                "icon_inven",
                "repair-kit",
                "shovel",
                "blueprint_tank"
            };
            for (int index1 = 0; index1 < this.categoryCount; ++index1)
            {
                _InventoryCategory inventoryCategory = this.Owner.Category_Buttons[index1].AddComponent<_InventoryCategory>();
                inventoryCategory.SetOwner(this);
                inventoryCategory.mIndex = index1;
                UISprite sprite = this.SetIcon(this.Owner.Category_Buttons[index1], strArray[index1]);
                if (sprite != null)
                {
                    // Tool, misc and obstacle icons are fixed at 48 units and the blueprint icon
                    // at 60; the unit and item icons keep the size SetIcon gave them.
                    switch (index1)
                    {
                        case 0:
                        case 3:
                        case 4:
                            Util.ResizeFixedSizeSprite(sprite, Vector3.one * 48f);
                            continue;
                        default:
                            if (index1 == 5)
                            {
                                Util.ResizeFixedSizeSprite(sprite, Vector3.one * 60f);
                                continue;
                            }
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Tab rules: 0 usable resource items, 1 units, 2 usable inventory items that are not
        /// resources, 3 other items except obstacles, 4 obstacles, 5 autoparts, blueprint and
        /// training-part items. Items whose item_type is missing from the meta table appear in no
        /// item tab.
        /// </summary>
        protected override System.Collections.IEnumerable GetProduct(int _idx)
        {
            List<JsonGameItem> itemList = new List<JsonGameItem>();
            foreach (JsonGameItem jsonGameItem1 in Mode.Player.inventoryItems.Values)
            {
                if ("GameItem" == jsonGameItem1.kind)
                {
                    bool flag1 = Util.IsUsableResourceItem(jsonGameItem1);
                    bool flag2 = Util.IsUsableInventoryItem(jsonGameItem1);
                    JsonGameItemType gameItemType;
                    if (_idx == 0 && flag1 || _idx == 2 && !flag1 && flag2)
                    {
                        itemList.Add(jsonGameItem1);
                    }
                    else if (!flag1 && !flag2 && Mode.meta.gameItemTypes.TryGetValue(jsonGameItem1.item_type, out gameItemType))
                    {
                        // Autoparts, blueprint and training-part items go only to tab 5, never to
                        // the misc or obstacle tabs.
                        if (!(gameItemType.category == "autoparts") && !(gameItemType.category == "blueprint") && !(gameItemType.category == "training-part"))
                        {
                            if (_idx == 3 && gameItemType.category != "obstacle" || _idx == 4 && gameItemType.category == "obstacle")
                                itemList.Add(jsonGameItem1);
                        }
                        else if (_idx == 5)
                            itemList.Add(jsonGameItem1);
                    }
                }
                else if (_idx == 1 && "Unit" == jsonGameItem1.kind)
                    itemList.Add(jsonGameItem1);
            }
            // Only tabs 3 to 5 are sorted; the other tabs keep the dictionary's enumeration order.
            if (_idx == 3 || _idx == 4 || _idx == 5)
                itemList.Sort(new System.Comparison<JsonGameItem>(this.SortItem));
            foreach (JsonGameItem jsonGameItem in itemList)
            {
                // The list is filled in full before the first yield, so the sort applies to
                // everything returned.
                yield return jsonGameItem;
            }
        }

        private void OnEnable()
        {
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_main");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_info");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_replay_cost");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "scout_basecamp");
        }

        /// <summary>
        /// Sorts by category and then by type id. The lookup uses the item's id, not its item_type;
        /// when either id is missing from the meta table, both items are compared by their own id
        /// instead.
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
                    // Throws if item_type is not in the meta table; GetProduct only yields items
                    // whose type resolved or that passed the usable checks.
                    JsonGameItemType jsonGameItemType = Mode.meta.gameItemTypes[jsonGameItem.item_type];
                    _dialog_column _dialog_column1 = this.AddColumn(this.Owner.Products_Grid);
                    InventoryList.ResetInventoryItem(_dialog_column1, jsonGameItem, jsonGameItemType);
                    _TooltipInvenItem tooltipInvenItem = _dialog_column1.Product.Button.AddComponent<_TooltipInvenItem>();
                    tooltipInvenItem.gameItemType = jsonGameItemType;
                    tooltipInvenItem.SetOwner(this);
                    _UseItem useItem = _dialog_column1.Normal.Button.AddComponent<_UseItem>();
                    useItem.mJsonGameItem = jsonGameItem;
                    useItem.SetOwner(this);
                    useItem.column = _dialog_column1;
                    break;
                case 1:
                    // The unit index is taken from the text after the first '-' in the item id, so
                    // an id with a non-numeric second part or with no '-' throws here.
                    int num = int.Parse(jsonGameItem.id.Split('-')[1]);
                    JsonUnit abUnit = Mode.abs_me.units[num];
                    JsonUnitType jsonUnitType = Mode.meta.unitTypes[abUnit.unit_type];
                    _dialog_column _dialog_column2 = this.AddColumn(this.Owner.Products_Grid);
                    this.items_.ResetInventoryUnit(_dialog_column2, abUnit, jsonUnitType);
                    _TooltipInvenUnit tooltipInvenUnit = _dialog_column2.Product.Button.AddComponent<_TooltipInvenUnit>();
                    tooltipInvenUnit.jsonUnit = abUnit;
                    tooltipInvenUnit.SetOwner(this);
                    _PlaceInvenUnit placeInvenUnit = _dialog_column2.Normal.Button.AddComponent<_PlaceInvenUnit>();
                    placeInvenUnit.jsonUnit = abUnit;
                    placeInvenUnit.jsonGameItem = jsonGameItem;
                    placeInvenUnit.SetOwner(this);
                    placeInvenUnit.column = _dialog_column2;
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
                // The blueprint tab shows a buy button only when the server config enables it; an
                // empty button text is passed when it does not.
                string _goto_button_text = !Util_ServerValue.IsEnableConfig("show_goto_buy_blueprint_inventory", false) ? string.Empty : "text_inventory_item_goto_buy";
                this.Owner.ShowEmptyPanel(_empty_text, _goto_button_text);
            }
        }

        private void OnEmptyItemBuy()
        {
            if (DebugHelper.enableLog)
                Debug.Log("OnEmptyItemBuy:" + categoryIndex);
            this.StartCoroutine(this.PopupShopDialog(this.categoryIndex));
        }

        private System.Collections.IEnumerator PopupShopDialog(int index)
        {
            // An index above categoryCount falls back to the first shop tab. The blueprint tab has
            // no shop tab of its own and opens shop tab 2.
            int startCategoryIndex = index <= this.categoryCount ? index : 0;
            if (startCategoryIndex == 5)
                startCategoryIndex = 2;
            Util.PopupShopDialog(startCategoryIndex);
            // Waits one frame before destroying this dialog, so the shop popup is opened first.
            yield return null;
            Object.Destroy(Owner.gameObject);
        }

        private void Update()
        {
        }

        /// <summary>
        /// Returns false only when an item column's count reached zero, which tells RefreshAll to
        /// remove it. Unit columns always return true, and a failed cast or reset is logged and the
        /// column is kept.
        /// </summary>
        public bool RefreshColumn(_dialog_column _col)
        {
            if (this.isItemCategory)
            {
                try
                {
                    JsonGameItem c1 = (JsonGameItem)_col.ownerData;
                    JsonGameItemType c2 = (JsonGameItemType)_col.ownerData2;
                    InventoryList.ResetInventoryItem(_col, c1, c2);
                    if (c1.count == 0)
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
                    JsonUnit c1 = (JsonUnit)_col.ownerData;
                    JsonUnitType c2 = (JsonUnitType)_col.ownerData2;
                    this.items_.ResetInventoryUnit(_col, c1, c2);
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
                // True for every tab except units (1).
                if (this.categoryIndex != 0 && this.categoryIndex != 2 && this.categoryIndex != 3)
                    return this.categoryIndex == 4 || this.categoryIndex == 5;
                return true;
            }
        }

        /// <summary>
        /// Rebuilds the open tab against current data. Columns whose item no longer exists are set
        /// to a count of zero and removed, and items not already shown get new columns. The grid is
        /// repositioned only when something was added or removed.
        /// </summary>
        public void RefreshAll()
        {
            List<_dialog_column> objList = new List<_dialog_column>();
            List<string> stringList1 = new List<string>();
            foreach (_dialog_column c in this.Owner.columns_)
            {
                if (c != null)
                {
                    if (this.isItemCategory)
                    {
                        JsonGameItem jsonGameItem1 = (JsonGameItem)c.ownerData;
                        JsonGameItem jsonGameItem2;
                        // The lookup uses abs_me.items, while GetProduct reads
                        // Player.inventoryItems; ids found here are recorded so they are not added
                        // a second time below.
                        if (Mode.abs_me.items.TryGetValue(jsonGameItem1.id, out jsonGameItem2))
                            stringList1.Add(jsonGameItem2.id);
                        else
                            jsonGameItem1.count = 0;
                    }
                    if (!this.RefreshColumn(c))
                        objList.Add(c);
                }
            }
            bool flag = false;
            if (objList.Count > 0)
            {
                foreach (_dialog_column column in objList)
                    Object.Destroy(column.gameObject);
                flag = true;
            }
            if (this.isItemCategory)
            {
                foreach (JsonGameItem jsonGameItem in this.GetProduct(this.categoryIndex))
                {
                    // Contains is a linear search, so this pass is quadratic in the number of
                    // items.
                    if (!stringList1.Contains(jsonGameItem.id))
                    {
                        this.AddColumn(this.categoryIndex, jsonGameItem);
                        flag = true;
                    }
                }
            }
            if (!flag)
                return;
            this.RepositionLater();
        }
    }
}
