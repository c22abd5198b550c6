/*
 * Base for dialogs that list the products of a chosen category in a grid. Start hides the dialog,
 * lets the subclass prepare its categories and loads the starting category. The dialog becomes
 * visible at the first grid reposition after a load begins. UpdateProducts clears the grid, runs
 * the subclass preparation step, then adds one column per product from GetProduct, spreading the
 * work over frames so a newer load can cancel an older one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UI
{
    public abstract class BuildDialogHandlerBase : DialogHandlerBase
    {
        /// <summary>
        /// 처음 열릴 때 보여줄 카테고리 인덱스
        /// </summary>
        public static int startCategoryIndex;
        public static bool startCategoryGiven;
        public bool startCategoryGivenLocal;

        protected int categoryIndex = -1;
        protected string mDialogTagName;

        /// <summary>
        /// Set when a load starts; the next RepositionGrid shows the dialog and clears the flag.
        /// </summary>
        bool atFirstUpdate;
        public bool enableAddProduct = false;
        /// <summary>
        /// Each load increments this counter; a coroutine that finds a different value after a
        /// yield knows a newer load has started and stops.
        /// </summary>
        int updateVersion;

        protected abstract string GetCategoryText(int _idx);
        protected abstract IEnumerable GetProduct(int _idx);
        protected abstract void AddColumn(int _idx, object _pt);
        protected abstract void PrepareCategory();

        public virtual int categoryCount
        {
            get
            {
                return 0;
            }
        }

        public virtual void ShowEmptyPanel()
        {

        }

        protected virtual void BeginUpdateProducts(int _idx)
        {
        }

        // Use this for initialization
        void Start()
        {
            UIHelper.ShowByLayer(gameObject, false);

            var tag = GetComponent<ObjectTag>();
            if (tag != null)
            {
                mDialogTagName = tag.tagName;
            }
            Owner.SetCategoryButtonCount(categoryCount);

            PrepareCategory();
            
            // startCategoryIndex is static and set before opening; out-of-range values are
            // clamped, e.g. 7 with 4 categories opens category 3.
            var index = Mathf.Clamp(startCategoryIndex, 0, categoryCount - 1);
            StartCoroutine_Auto(UpdateProducts(index));
        }

        public void RepositionLater()
        {
            StartCoroutine(CO_RepositionGrid());
        }

        private System.Collections.IEnumerator CO_RepositionGrid()
        {
            yield return null;

            RepositionGrid();
        }

        void RepositionGrid()
        {
            RepositionGrid(true); 
        }

        void RepositionGrid(bool hardReposition)
        {
            // A hard reposition scrolls back to the start: the drag panel moves to the origin, its
            // spring is disabled so it does not animate away, and the clip's x offset is reset to
            // 0.
            if (hardReposition)
            {
                Owner.Products_Grid.transform.parent.localPosition = Vector3.zero;
                var spring = Owner.Products_Grid.transform.parent.GetComponent<SpringPanel>();
                if (spring != null)
                {
                    spring.enabled = false;
                }
                var panel = Owner.Products_Grid.transform.parent.GetComponent<UIPanel>();
                if (panel != null)
                {
                    var clip = panel.clipRange;
                    panel.clipRange = new Vector4(0, clip.y, clip.z, clip.w);
                }
            }

            Owner.grid_.Reposition();
            

            if (atFirstUpdate)
            {
                UIHelper.ShowByLayer(gameObject, true);
                atFirstUpdate = false;
            }

            if ("barrack" == mDialogTagName || "tactic" == mDialogTagName)
            {
                return;
            }
            
        }

        public virtual IEnumerator CO_PrepareProductItems()
        {
            yield break;
        }

        public IEnumerator UpdateProducts(int _idx)
        {
            Owner.Init();
            // Reselecting the shown category does nothing, though Owner.Init still runs;
            // categoryIndex starts at -1, so the first load always goes ahead.
            if (categoryIndex == _idx)
            {
                yield break;
            }

            Owner.HideEmptyPanel();

            categoryIndex = _idx;
            var version = ++updateVersion;
            BeginUpdateProducts(_idx);

            var categoryText = GetCategoryText(_idx);

            Owner.CategoryName_Label.text = LangConf.GetText(categoryText);
            Owner.SelectCategoryButton(_idx);

            enableAddProduct = false;
            yield return null;
            // Checked after every yield: if another UpdateProducts has started meanwhile, this one
            // stops without touching the grid.
            if (version != updateVersion)
            {
                yield break;
            }

            atFirstUpdate = true;
            if (Owner.gridItemCount > 0)
            {
                ClearProducts();
                RepositionGrid();
                yield return null;
            }
            if (version != updateVersion)
            {
                yield break;
            }

            enableAddProduct = true;
            // The first six products are added in one frame; after that the grid is repositioned
            // and a frame yielded every third product, so with 15 products the 9th, 12th and 15th
            // each trigger a yield.
            var startAddCount = 6;

            int index = 0;
            yield return StartCoroutine(CO_PrepareProductItems());
            if (version != updateVersion)
            {
                yield break;
            }
            foreach (var pt in GetProduct(_idx))
            {
                AddColumn(_idx, pt);
                if (startAddCount > 0)
                {
                    startAddCount--;
                    continue;
                }
                else
                {
                    ++index;
                    if (index % 3 == 0)
                    {
                        RepositionGrid(false);
                        yield return null;
                    }
                    // enableAddProduct turning false also stops the fill partway.
                    if (!enableAddProduct || version != updateVersion)
                    {
                        yield break;
                    }
                }
            }
            // The subclass's empty panel is shown only when the finished grid has no items.
            if (Owner.gridItemCount == 0)
            {
                ShowEmptyPanel();
            }
            RepositionGrid(false);
        }


        public void ClearProducts()
        {
            Transform grid = Owner.Products_Grid.transform;
            for (int i = 0; i < grid.childCount; ++i)
            {
                var child = grid.GetChild(i);
                UIHelper.SetActive(child.gameObject, false);
                // childCount stays the same during this loop because Destroy is deferred to the
                // end of the frame. DetachChildren then empties the grid at once, so a reposition
                // does not lay out objects that are about to be destroyed.
                UnityEngine.Object.Destroy(child.gameObject);
            }
            grid.DetachChildren();
        }
    }
}
