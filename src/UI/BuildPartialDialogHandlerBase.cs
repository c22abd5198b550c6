/*
 * Base for dialogs whose horizontally scrolled product list keeps at most totalColumnCount (21)
 * column objects and recycles them as the user scrolls. A load copies all products of a category
 * into mProducts, creates columns for a window of up to 21 consecutive products and records each
 * one in mColumns by product index. ShiftColumns runs every frame and after drags and spring
 * animations. It checks how far the outer columns are from the screen and moves two columns from
 * one end to the other, rebinding them to new products through ResetColumn. updateVersion and
 * enableAddProduct cancel loads that a newer load has overtaken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public abstract class BuildPartialDialogHandlerBase : DialogHandlerBase
    {
        private const int paritalCount = 7;
        
        /// <summary>
        /// Number of columns moved from one end of the window to the other per shift.
        /// </summary>
        private const int shiftCount = 2;
        
        /// <summary>
        /// Maps each product index to the column object showing it; its keys mark which slice of
        /// mProducts currently has columns.
        /// </summary>
        private Dictionary<int, GameObject> mColumns = new Dictionary<int, GameObject>();

        /// <summary>
        /// 보여질 아이템의 최대 수
        /// </summary>
        protected const int totalColumnCount = 21;
        
        /// <summary>
        /// 프로덕트들을 담아둔 배열
        /// </summary>
        private object[] mProducts;

        /// <summary>
        /// 처음 열릴 때 보여줄 카테고리 인덱스
        /// </summary>
        public static int startCategoryIndex;

        /// <summary>
        /// 처음 열릴 때 보여줄 컬럼 인덱스
        /// </summary>
        public static int startColumnIndex;

        protected int categoryIndex = -1;
        /// <summary>
        /// Category whose products are in mProducts, or -1 while cleared; ShiftColumns acts only
        /// when this equals categoryIndex.
        /// </summary>
        private int productColumnIndex = -1;
        
        protected string mDialogTagName;

        bool atFirstUpdate;
        public bool enableAddProduct = false;
        /// <summary>
        /// Each load increments this counter and stops itself after a yield if the value has
        /// changed, which lets a newer load cancel an older one.
        /// </summary>
        int updateVersion;

        protected abstract string GetCategoryText(int _idx);
        protected abstract IEnumerable GetProduct(int _idx);
        protected abstract GameObject AddColumn(int _idx, object _pt);
        // 애니메이션 이슈를 해결하기 위해 뷰 UI만 수정할 수 있는 방법 추가
        protected abstract void ResetColumn(int _idx, object _pt, GameObject column);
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
        
        protected int currentStartColumnIndex
        {
            get
            {
                // Returns the product index of the column nearest the left screen edge among those
                // with a positive screen x; columns at x 40 and 300 give the one at 40. It falls
                // back to 0 when no column qualifies or an exception occurs.
                int startIndex = 0;
                try
                {
                    var cam = WarcloudApp.UICam.mainObject.camera;
                    int minX = Screen.width;
                    foreach (var kv in mColumns)
                    {
                        int idx = kv.Key;
                        GameObject obj = kv.Value;
                        Vector3 wpos = obj.transform.position;
                        Vector3 pos = cam.WorldToScreenPoint(wpos);
                        if (pos.x > 0 && pos.x < minX)
                        {
                            minX = (int)pos.x;
                            startIndex = idx;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // Exceptions are swallowed here and logged only when debug logging is on.
                    if (DebugHelper.enableLog)
                    {
                        Debug.LogWarning(e);
                    }
                }
                return startIndex;
            }
        }

        protected virtual void Start()
        {
            UIHelper.ShowByLayer(this.gameObject, false);

            // The end of a drag triggers a shift check in addition to the per-frame loop started
            // below.
            Owner.dragPanel.onDragFinished = OnDragFinished;
                        
            var tag = GetComponent<ObjectTag>();
            if (tag != null)
            {
                mDialogTagName = tag.tagName;
            }
            Owner.SetCategoryButtonCount(categoryCount);

            PrepareCategory();
            StartCoroutine_Auto(UpdateProducts(startCategoryIndex, startColumnIndex));
            // The static start category is reset to 0 after use, so the next opening starts at the
            // first category unless it is set again; startColumnIndex is not reset.
            if (startCategoryIndex != 0)
            {
                startCategoryIndex = 0;
            }
            
            // Calls ShiftColumns once per frame for as long as this component's coroutines run.
            StartCoroutine(CO_UpdateShiftColumns());
        }

        public void RepositionLater()
        {
            StartCoroutine(CO_RepositionGrid());
        }

        private IEnumerator CO_RepositionGrid()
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
            if (hardReposition)
            {
                // This hard reset scrolls to the start: the panel moves to the origin, the spring
                // stops and the clip x offset becomes 0.
                var dragPanelObject = Owner.Products_Grid.transform.parent;
                dragPanelObject.localPosition = Vector3.zero;
                var spring = dragPanelObject.GetComponent<SpringPanel>();
                if (spring != null)
                {
                    spring.enabled = false;
                }
                var panel = dragPanelObject.GetComponent<UIPanel>();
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
        }

        public virtual IEnumerator CO_PrepareProductItems() 
        {
            yield break;
        }

        private IEnumerator CO_UpdateProducts(int _category, int _startIndex)
        {
            Owner.HideEmptyPanel();
            Owner.HideFacebookLoginPanel();
            Owner.HideRegisterFriendPanel();

            categoryIndex = _category;
            var version = ++updateVersion;
            BeginUpdateProducts(_category);

            var categoryText = GetCategoryText(_category);

            Owner.CategoryName_Label.text = LangConf.GetText(categoryText);
            Owner.SelectCategoryButton(_category);

            enableAddProduct = false;
            yield return null;
            if (version != updateVersion)
            {
                yield break;
            }

            atFirstUpdate = true;
            if (Owner.gridItemCount > 0)
            {
                // clear
                mProducts = null;
                // The product array and productColumnIndex are cleared first so that ShiftColumns
                // does nothing while the list is rebuilt.
                mColumns.Clear();
                productColumnIndex = -1;

                ClearProducts();
                RepositionGrid();

                // The drag panel's x is also zeroed in case an earlier start offset moved it.
                UIPanel dragPanel = Owner.dragPanelObject.GetComponent<UIPanel>();
                if ( null != dragPanel )
                {
                    Vector3 panelPos = dragPanel.transform.localPosition;
                    panelPos.x = 0;
                    dragPanel.transform.localPosition = panelPos;
                }

                yield return null;
            }
            if (version != updateVersion)
            {
                yield break;
            }
            
            enableAddProduct = true;
            yield return StartCoroutine(CO_PrepareProductItems());
            if (version != updateVersion)
            {
                yield break;
            }


            List<object> objs = new List<object>();
            foreach (var pt in GetProduct(_category))
            {
                objs.Add(pt);
            }

            mProducts = objs.ToArray();
            mColumns.Clear();
            productColumnIndex = _category;

            // The window starts at _startIndex but no later than the last full window, and
            // indexGap is how far _startIndex lies past that point. With 30 products and
            // _startIndex 25, endPartIndex is 9, columns 9 to 29 are created and indexGap is 16.
            // With 10 products, endPartIndex is -1, so index and indexGap are both 0.
            int endPartIndex = mProducts.Length - totalColumnCount;
            int startAddCount = totalColumnCount;
            int index = Mathf.Clamp(_startIndex, 0, Mathf.Max(0, endPartIndex));
            int indexGap = (endPartIndex <= 0 || _startIndex <= endPartIndex)
                ? 0 : _startIndex - endPartIndex;

            if (DebugHelper.enableLog)
            {
                Debug.Log("UpdateProduct(" + _category + ") columnIndex=" + index
                    + ", maxColumn=" + mProducts.Length);
            }
            int count = 0;
            // Creates at most 21 columns, one per consecutive product from the window start.
            while(count < startAddCount && index < mProducts.Length)
            {
                var pt = mProducts[index];

                if (!enableAddProduct)
                {
                    // 취소 되었으면 도중에 중지한다.
                    yield break;
                }

                GameObject column = AddColumn(_category, pt);
                // Dictionary.Add throws on a repeated key; each index is added once here because
                // index only increases.
                mColumns.Add(index, column);

                ++index;
                ++count;
            }

            if ( Owner.gridItemCount == 0)
            {
                ShowEmptyPanel();
            }

            RepositionGrid(false);

            // 만약 숨겨진 앞 쪽의 컬럼들이 있다면 기준을 맞춰준다.
            if (indexGap > 0)
            {
                // Moves the panel left by indexGap cells and its clip right by the same amount, so
                // the content scrolls while the visible area stays put; in the 30-product example
                // the view then starts at product 25 instead of 9.
                UIPanel dragPanel = Owner.dragPanelObject.GetComponent<UIPanel>();
                if (null != dragPanel)
                {
                    float gapPixel = indexGap * Owner.grid_.cellWidth;
                    Vector3 panelPos = dragPanel.transform.localPosition;
                    panelPos.x = panelPos.x - gapPixel;

                    Vector4 clip = dragPanel.clipRange;
                    clip.x = clip.x + gapPixel;
                    dragPanel.clipRange = clip;

                    dragPanel.transform.localPosition = panelPos;
                }
            }
        }
        
        /// <summary>
        /// Reloads the current category from column 0, bypassing the same-category check in
        /// UpdateProducts.
        /// </summary>
        public IEnumerator CO_RefreshProducts()
        {
            Owner.Init();
            yield return StartCoroutine(CO_UpdateProducts(categoryIndex, 0));
        }

        public IEnumerator UpdateProducts(int _category, int _startIndex = 0)
        {
            Owner.Init();
            // Returns when the category is already shown; categoryIndex starts at -1, so the first
            // load proceeds.
            if (categoryIndex == _category)
            {
                yield break;
            }
            
            yield return StartCoroutine(CO_UpdateProducts(_category, _startIndex));
        }
        
        public void ClearProducts()
        {
            Transform grid = Owner.Products_Grid.transform;
            for (int i = 0; i < grid.childCount; ++i)
            {
                var child = grid.GetChild(i);
                UIHelper.SetActive(child.gameObject, false);
                UnityEngine.Object.Destroy(child.gameObject);
            }
            grid.DetachChildren();
        }

        private void OnDragFinished()
        {
            ShiftColumns();
        }

        private IEnumerator CO_UpdateShiftColumns()
        {
            while (true)
            {
                yield return null;
                ShiftColumns();
            }
        }

        private void ShiftColumns()
        {
            // Acts only once products are loaded for the current category and there are more than
            // 21 of them, since otherwise every product already has a column.
            if (productColumnIndex < 0 || categoryIndex != productColumnIndex)
            {
                return;
            }
            if (null == mProducts || mProducts.Length <= totalColumnCount)
            {
                return;
            }

            // Finds the lowest and highest product indices that currently have columns.
            int minIndex = -1;
            int maxIndex = -1;
            foreach (var kv in mColumns)
            {
                int idx = kv.Key;
                minIndex = minIndex < 0 ? idx : Mathf.Min(minIndex, idx);
                maxIndex = maxIndex < 0 ? idx : Mathf.Max(maxIndex, idx);
            }

            var cam = WarcloudApp.UICam.mainObject.camera;
            GameObject minColumn = null;
            GameObject maxColumn = null;
            mColumns.TryGetValue(minIndex, out minColumn);
            mColumns.TryGetValue(maxIndex, out maxColumn);
            if (null != minColumn && null != maxColumn)
            {
                Vector3 wpos1 = minColumn.transform.position;
                Vector3 pos1 = cam.WorldToScreenPoint(wpos1);

                Vector3 wpos2 = maxColumn.transform.position;
                Vector3 pos2 = cam.WorldToScreenPoint(wpos2);

                // The margin scales with Util.GetDPISize; when that returns 3.66 the margin is 150
                // px.
                float paintPx = 150f * (Util.GetDPISize() / 3.66f);
                // Take a 1080 px wide screen and a 150 px margin. If the leftmost column is right
                // of -930 px, the two highest-index columns become products min-1 and min-2,
                // placed to its left. Otherwise, if the rightmost column is left of 2010 px, the
                // two lowest become max+1 and max+2, placed to its right. Only one direction moves
                // per call.
                if ( pos1.x > -(Screen.width-paintPx) )
                {
                    ShiftColumns(maxIndex, minIndex - 1, shiftCount, false, minColumn);
                }
                else if ( pos2.x < (Screen.width*2-paintPx) )
                {
                    ShiftColumns(minIndex, maxIndex + 1, shiftCount, true, maxColumn);
                }
            }
        }
        
        /// <summary>
        /// 컬럼들 변경하기
        /// </summary>
        /// <param name="current">현재 인덱스</param>
        /// <param name="target">변경될 인덱스</param>
        /// <param name="count">변경할 컬럼의 수</param>
        /// <param name="addRight">맨 오른쪽에 추가할지 여부</param>
        /// <param name="basisObject">위치 기준 오브젝트</param>
        private void ShiftColumns(int current, int target, int count, bool addRight, GameObject basisObject)
        {
            var basePos = basisObject.transform.localPosition;
            var cellWidth = Owner.grid_.cellWidth;
            float pixelShift = 0;
            // Both indices step down when moving left and up when moving right: with current 30
            // and target 9, product 30's column becomes 9, then 29's becomes 8.
            int basisFlag = addRight ? 1 : -1;

            int index = 0;
            for (int i = 0; i < count; ++i)
            {
                int cur = current + index;
                int tar = target + index;
                index += basisFlag;
                // Pairs with an index outside mProducts are skipped but still counted, so at
                // either end of the list fewer than two columns, or none, move.
                if (cur < 0 || cur >= mProducts.Length
                    || tar < 0 || tar >= mProducts.Length)
                {
                    continue;
                }

                GameObject column;
                if (mColumns.TryGetValue(cur, out column))
                {
                    mColumns.Remove(cur);
                    
                    if (addRight)
                    {
                        // Each moved column is placed one cell further from the basis column,
                        // keeping the row contiguous.
                        basePos.x += cellWidth;
                        pixelShift += cellWidth;
                    }
                    else
                    {
                        basePos.x -= cellWidth;
                        pixelShift -= cellWidth;
                    }

                    column.transform.localPosition = basePos;
                    // ResetColumn rebinds the existing object to the new product instead of
                    // creating one, and the column is then stored under its target index.
                    ResetColumn(categoryIndex, mProducts[tar], column);
                    
                    mColumns.Add(tar, column);
                }
            }

            // The spring's finish callback runs another check, so shifting continues once a scroll
            // animation settles.
            SpringPanel springPanel = Owner.dragPanel.GetComponent<SpringPanel>();
            if (null != springPanel)
            {
                springPanel.onFinished = OnSpringFinished;
            }
        }

        private void OnSpringFinished()
        {
            ShiftColumns();
        }   
    }
}
