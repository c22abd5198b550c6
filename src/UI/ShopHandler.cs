/*
 * Runs the shop dialog on top of BuildDialogHandlerBase. PrepareCategory picks five product
 * categories by the player's nationality and gives each tab button a _ShopCategory and an icon.
 * BeginUpdateProducts loads the chosen tab's category into the single shared products_ list, and
 * GetProduct then yields only the purchasable entries from it. AddColumn builds one row per
 * product, adds a tooltip chosen by tab and product category, and puts a _BuyProduct on the cash
 * or normal button. The obstacle tab exists only when ContentsConfig.enableSellObstacle is set.
 * While the dialog is enabled the top menu shows its extended cash panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace UI
{
    public class ShopHandler : BuildDialogHandlerBase
    {
        /// <summary>
        /// One list serves every tab: BeginUpdateProducts resets it and GetProduct reads it, so
        /// GetProduct always reflects the tab that was reset most recently.
        /// </summary>
        private ProductList products_;
        /// <summary>
        /// Set in PrepareCategory. pcI_ serves tab 0, pcU_ tab 1 and pcW_ tab 2. Tab 3 uses pcO_
        /// when obstacles are sold and pcV_ otherwise; tab 4 uses pcV_.
        /// </summary>
        private ProductCategory pcI_, pcU_, pcW_, pcO_, pcV_;
        public int reserveBuyLeadership;

        /// <summary>
        /// With the obstacle flag on there are 4 tabs (tool, unit, etc, obstacle); with it off
        /// there are 3.
        /// </summary>
        override public int categoryCount { get { return ContentsConfig.enableSellObstacle ? 4 : 3; } }
        protected override string GetCategoryText(int _idx)
        {
            // Any index outside 0..3, or index 3 with the obstacle flag off, returns the empty
            // string.
            string uiText = string.Empty;
            switch (_idx)
            {
                case 0:
                    uiText = "text_category_tool";
                    break;
                case 1:
                    uiText = "text_category_unit";
                    break;
                case 2:
                    uiText = "text_category_etc";
                    break;
                case 3:
                    if (ContentsConfig.enableSellObstacle) uiText = "text_category_obstacle";
                    break;
            }
            return uiText;
        }

        protected override void PrepareCategory()
        {
            // Only the exact value "us" picks the us-prefixed ids. Any other value, null included,
            // falls through to the ger-prefixed ids.
            if ("us" == Mode.nationality)
            {
                pcI_ = ProductCategories.Instance.GetById("us-headquarter-item");
                pcU_ = ProductCategories.Instance.GetById("us-headquarter-unit");
                pcW_ = ProductCategories.Instance.GetById("us-headquarter-etc");
                pcO_ = ProductCategories.Instance.GetById("us-headquarter-obstacle");
                pcV_ = ProductCategories.Instance.GetById("us-headquarter-vip");
            }
            else
            {
                pcI_ = ProductCategories.Instance.GetById("ger-headquarter-item");
                pcU_ = ProductCategories.Instance.GetById("ger-headquarter-unit");
                pcW_ = ProductCategories.Instance.GetById("ger-headquarter-etc");
                pcO_ = ProductCategories.Instance.GetById("ger-headquarter-obstacle");
                pcV_ = ProductCategories.Instance.GetById("ger-headquarter-vip");
            }
            string[] icons = null;
            // Icons are read by tab index, so this order must match the tab order used by
            // GetCategoryText and BeginUpdateProducts.
            if (ContentsConfig.enableSellObstacle) icons = new string[] { "category_request_tool", "category_request_unit", "category_shop_etc", "category_shop_obstacle", "vip_ss" };
            else icons = new string[] { "category_request_tool", "category_request_unit", "category_shop_etc", "vip_ss" };
            products_ = new ProductList();
            for (int ix = 0; ix < categoryCount; ++ix)
            {
                // Each tab button gets a _ShopCategory holding this handler and its tab index.
                _ShopCategory sc = Owner.Category_Buttons[ix].AddComponent<_ShopCategory>();
                sc.SetOwner(this);
                sc.mIndex = ix;
                SetIcon(Owner.Category_Buttons[ix], icons[ix]);
            }
        }

        /// <summary>
        /// _idx is ignored. The entries come from whatever products_ currently holds, and those
        /// with canPurchase false are skipped each time the sequence is enumerated.
        /// </summary>
        protected override IEnumerable GetProduct(int _idx)
        {
            foreach (ProductType pt in products_.List)
            {
                if (pt.jvalue_.canPurchase)
                    yield return pt;
            }
        }

        void Update()
        {
        }

        void OnEnable()
        {
            _main_top_Anchor top_anchor = Util.GetTopMenu();
            if (top_anchor != null)
                top_anchor.ShowExtendedCashPanel(true);

            // Dialogs tagged corps_main, corps_info and scout_basecamp are destroyed when the shop
            // opens.
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_main");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_info");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "scout_basecamp");
        }

        override protected void OnDisable()
        {
            // The base cleanup runs first, then the extended cash panel is hidden again.
            base.OnDisable();

            _main_top_Anchor top_anchor = Util.GetTopMenu();
            if (top_anchor != null)
                top_anchor.ShowExtendedCashPanel(false);
        }

        override protected void BeginUpdateProducts(int _idx)
        {
            // Maps the tab to a category. Index 3 depends on the obstacle flag. An unknown index
            // only logs, and only when logging is on; products_ keeps its previous contents.
            if (_idx == 0)
                products_.ResetList(pcI_);
            else if (_idx == 1)
                products_.ResetList(pcU_);
            else if (_idx == 2)
                products_.ResetList(pcW_);
            else if (_idx == 3)
            {
                if (ContentsConfig.enableSellObstacle)
                    products_.ResetList(pcO_);
                else
                    products_.ResetList(pcV_);
            }
            else if (_idx == 4)
                products_.ResetList(pcV_);
            else if (DebugHelper.enableLog)
                Debug.Log("Error : Catalog Not Exist !!");
        }

        override protected void AddColumn(int _idx, object _pt)
        {
            ProductType pt = (ProductType)_pt;
            _dialog_column dc = AddColumn(Owner.Products_Grid);
            ProductList.ResetShopProduct(dc, pt, false);
            // A "mystery-box" product gets the product tooltip on any tab. Because that branch is
            // tested before index 1, a mystery box on the unit tab gets _TooltipShopProduct, not
            // _TooltipShopUnit.
            bool bMysteryBox = pt.jvalue_.category == "mystery-box";
            if (_idx == 0)
            {
                _TooltipShopProduct tt = dc.Product.Button.AddComponent<_TooltipShopProduct>();
                tt.productType = Mode.meta.productTypes[pt.id_];
                tt.SetOwner(this);
            }
            else if (_idx == 2 || bMysteryBox)
            {
                _TooltipShopProduct tt = dc.Product.Button.AddComponent<_TooltipShopProduct>();
                tt.productType = Mode.meta.productTypes[pt.id_];
                tt.SetOwner(this);
            }
            //유닛정보 툴팁 event
            else if (_idx == 1)
            {
                _TooltipShopUnit tt = dc.Product.Button.AddComponent<_TooltipShopUnit>();
                tt.productType = Mode.meta.productTypes[pt.id_];
                tt.SetOwner(this);
            }
            else if (_idx == 3)
            {
                if (ContentsConfig.enableSellObstacle)
                {
                    _TooltipShopObstacle tt = dc.Product.Button.AddComponent<_TooltipShopObstacle>();
                    tt.productType = Mode.meta.productTypes[pt.id_];
                    tt.SetOwner(this);
                }
                else
                {
                    _TooltipShopVIP tt = dc.Product.Button.AddComponent<_TooltipShopVIP>();
                    tt.productType = Mode.meta.productTypes[pt.id_];
                    tt.SetOwner(this);
                }
            }
            else if (_idx == 4)
            {
                _TooltipShopVIP tt = dc.Product.Button.AddComponent<_TooltipShopVIP>();
                tt.productType = Mode.meta.productTypes[pt.id_];
                tt.SetOwner(this);
            }
            // Cash items are bought through the cash button and all other items through the normal
            // button.
            GameObject target = pt.isCashItem ? dc.Cash.Button : dc.Normal.Button;
            _BuyProduct bs = target.AddComponent<_BuyProduct>();
            bs.productType = pt;
            bs.column = dc;
            bs.SetOwner(this);

            // The row is tagged with the dialog tag name plus the product id so it can be looked
            // up later.
            ObjectTag.Tagging(dc.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, pt.id_));
        }

        public void RefreshAll()
        {
            // Redraws every existing row from the ProductType stored in its ownerData. Destroyed
            // or null entries are skipped.
            foreach (_dialog_column dc in Owner.columns_)
            {
                if (dc != null) ProductList.ResetShopProduct(dc, (ProductType)dc.ownerData, true);
            }
        }

        override public IEnumerator CO_PrepareProductItems()
        {
            // After the sales info check starts, this coroutine yields one frame at a time until
            // ShopHelper stops reporting that it is waiting.
            ShopHelper.CheckSalesInfo();
            while (ShopHelper.IsWaitingForSalesInfo())
            {
                yield return null;
            }
        }
    }
}
