using UnityEngine;

namespace UI
{
    /// <summary>
    /// Holds at most one tooltip at a time, shared by every Add*Tooltip method and reparented to
    /// whatever object asks next.
    /// </summary>
    public class DialogHandlerBase : MonoBehaviour
    {
        private GameObject Tooltip;
        /// <summary>
        /// Each tooltip is placed this far along z from its anchor's z, so it sits at a different
        /// depth.
        /// </summary>
        private float tooltipAdjustZ = -100f;

        public DialogHandlerBase()
        {

        }

        public BuildDialogBase Owner { get; set; }

        #region property
        /// <summary>
        /// Only open and close sounds; OnDisable is virtual so subclasses can extend it.
        /// </summary>
        void OnEnable()
        {
            SFXTable.Play(SFX.WINDOW_OPEN_2);
        }

        protected virtual void OnDisable()
        {
            SFXTable.Play(SFX.WINDOW_CLOSE);
        }

        #endregion

        #region method
        public void SetActive(bool _state)
        {
            NGUITools.SetActive(Owner.gameObject, _state);
        }

        protected UISprite SetIcon(GameObject _button, string _spritename)
        {
            UISprite[] sprites = _button.GetComponentsInChildren<UISprite>();
            foreach (UISprite sp in sprites)
            {
                if (sp.name == "icon")
                {
                    sp.spriteName = _spritename;
                    sp.MarkAsChanged();
                    sp.MakePixelPerfect();
                    return sp;
                }
            }

            return null;
        }
        #endregion

        #region column
        protected _dialog_column AddColumn(GameObject _grid)
        {
            Vector3 pos = Owner.Column_Prefab.transform.localPosition;
            GameObject column = Owner.AddPrefab(_grid, Owner.Column_Prefab, "dialog_column");
            // New columns start far below the view, presumably repositioned by grid layout
            // afterwards.
            column.transform.localPosition = new Vector3(
                pos.x,
                -5000.0f,
                pos.z);
            column.transform.localScale = Vector3.one;

            _dialog_column dc = column.GetComponent<_dialog_column>();
            Owner.columns_.Add(dc);
            return dc;
        }
        #endregion

        #region tooltip
        public GameObject tooltip
        {
            get
            {
                return Tooltip;
            }
        }
        public void CloseTooltip()
        {
            if (null != Tooltip)
            {
                Destroy(Tooltip);
                Tooltip = null;
            }
        }

        public _tooltip_building_info AddBuildingTooltip(GameObject _go)
        {
            if (null != Tooltip && null == Tooltip.GetComponent<_tooltip_building_info>())
                CloseTooltip();

            if (null == Tooltip)
            {
                // The prefab is added under the given object, not under the owner, so the scale is
                // reset to one afterwards.
                Tooltip = Owner.AddPrefab(_go, Owner.Tooltip_Prefab, "tooltip_building_info");
                // tooltip is not a owner child
                //	Need set transform Vector3::one after prefab add at game object parent. 
                Tooltip.transform.localScale = Vector3.one;
            }
            else
            {
                // An existing tooltip of the same kind is moved instead of recreated.
                Tooltip.transform.parent = _go.transform;
            }

            _tooltip_building_info tooltip_building = Tooltip.GetComponent<_tooltip_building_info>();
            tooltip_building.transform.localPosition = new Vector3(
                0.0f,
                270.0f,
                _go.transform.localPosition.z + tooltipAdjustZ);

            // 	make sure active state
            NGUITools.SetActive(Tooltip.gameObject, true);

            // Right-click key to close all tooltips
            ControlCenter.RegisterTooltip(Tooltip.gameObject);

            return tooltip_building;
        }

        /// <summary>
        /// Only hides the tooltip, and only when it is currently attached to the given object; the
        /// object is kept for reuse.
        /// </summary>
        public bool RemoveTooltip(GameObject _go)
        {
            if (null != Tooltip && _go.transform == Tooltip.transform.parent)
            {
                NGUITools.SetActive(Tooltip, false);
                return true;
            }
            return false;
        }

        public _tooltip_hq_info AddProductTooltip(GameObject _go)
        {
            _tooltip_hq_info tooltip_product = null;

            // A tooltip of another kind is destroyed first so the right prefab is created.
            if (null != Tooltip)
            {
                tooltip_product = Tooltip.GetComponent<_tooltip_hq_info>();

                // 다른 툴팁이 있다면 현재 것을 닫아주고 새로 생성한다.
                if (null == tooltip_product)
                    CloseTooltip();
            }

            if (null == Tooltip)
            {
                Tooltip = Owner.AddPrefab(_go, Owner.Tooltip_hq_info_Prefab, "tooltip_hq_info");
                Tooltip.transform.localScale = Vector3.one;
            }
            else
            {
                Tooltip.transform.parent = _go.transform;
            }

            _tooltip_hq_info tooltip_hq = Tooltip.GetComponent<_tooltip_hq_info>();
            // Placement and activation happen only when the component exists, so the return value
            // may be null.
            if (null != tooltip_hq)
            {
                tooltip_hq.transform.localPosition = new Vector3(
                    0.0f,
                    90f,
                    _go.transform.localPosition.z + tooltipAdjustZ);
                NGUITools.SetActive(Tooltip.gameObject, true);

                // Right-click key to close all tooltips
                ControlCenter.RegisterTooltip(Tooltip.gameObject);
            }
            return tooltip_hq;
        }

        /// <summary>
        /// Like the building tooltip, an existing tooltip of another kind is closed first.
        /// </summary>
        public _tooltip_vip_info AddVIPTooltip(GameObject _go)
        {
            if (null != Tooltip && null == Tooltip.GetComponent<_tooltip_vip_info>())
                CloseTooltip();

            if (null == Tooltip)
            {
                Tooltip = Owner.AddPrefab(_go, Owner.Tooltip_vip_info_prefab, "tooltip_vip_info");
                // tooltip is not a owner child
                //	Need set transform Vector3::one after prefab add at game object parent. 
                Tooltip.transform.localScale = Vector3.one;
            }
            else
            {
                Tooltip.transform.parent = _go.transform;
            }

            _tooltip_vip_info tooltip_vip = Tooltip.GetComponent<_tooltip_vip_info>();
            tooltip_vip.transform.localPosition = new Vector3(
                0.0f,
                90,
                _go.transform.localPosition.z + tooltipAdjustZ);

            // 	make sure active state
            NGUITools.SetActive(Tooltip.gameObject, true);

            // Right-click key to close all tooltips
            ControlCenter.RegisterTooltip(Tooltip.gameObject);

            return tooltip_vip;
        }

        public _tooltip_unit_info AddUnitTooltip(GameObject _go)
        {
            _tooltip_unit_info tooltip_unit = null;

            if (null != Tooltip)
            {
                tooltip_unit = Tooltip.GetComponent<_tooltip_unit_info>();

                // 다른 툴팁이 있다면 현재 것을 닫아주고 새로 생성한다.
                if (null == tooltip_unit)
                    CloseTooltip();
            }

            if (null == Tooltip)
            {
                Tooltip = Owner.AddPrefab(_go, Owner.Tooltip_unit_info_Prefab, "tooltip_unit_info");
                // tooltip is not a owner child
                //	Need set transform Vector3::one after prefab add at game object parent. 
                Tooltip.transform.localScale = Vector3.one;
            }
            else
            {
                Tooltip.transform.parent = _go.transform;
            }

            // After the replacement check above, the tooltip is guaranteed to be the unit kind
            // when the prefab has that component.
            tooltip_unit = Tooltip.GetComponent<_tooltip_unit_info>();
            tooltip_unit.transform.localPosition = new Vector3(
                0.0f,
                85,
                _go.transform.localPosition.z + tooltipAdjustZ);

            // 	make sure active state
            NGUITools.SetActive(Tooltip.gameObject, true);

            // Right-click key to close all tooltips
            ControlCenter.RegisterTooltip(Tooltip.gameObject);

            return tooltip_unit;
        }

        public _tooltip_weapon_info AddWeaponTooltip(GameObject _go)
        {
            if (null != Tooltip && null == Tooltip.GetComponent<_tooltip_weapon_info>())
                CloseTooltip();

            if (null == Tooltip)
            {
                Tooltip = Owner.AddPrefab(_go, Owner.Tooltip_weapon_info_Prefab, "tooltip_weapon_info");
                // tooltip is not a owner child
                //	Need set transform Vector3::one after prefab add at game object parent. 
                Tooltip.transform.localScale = Vector3.one;
            }
            else
            {
                Tooltip.transform.parent = _go.transform;
            }

            _tooltip_weapon_info tooltip_weapon = Tooltip.GetComponent<_tooltip_weapon_info>();
            tooltip_weapon.transform.localPosition = new Vector3(
                0.0f,
                130,
                _go.transform.localPosition.z + tooltipAdjustZ);

            // 	make sure active state
            NGUITools.SetActive(Tooltip.gameObject, true);

            // Right-click key to close all tooltips
            ControlCenter.RegisterTooltip(Tooltip.gameObject);

            return tooltip_weapon;
        }

        public _tooltip_tactic_info AddTacticTooltip(GameObject _go)
        {
            if (null != Tooltip && null == Tooltip.GetComponent<_tooltip_tactic_info>())
                CloseTooltip();

            if (null == Tooltip)
            {
                // Object name keeps the leading underscore, unlike the other tooltips.
                Tooltip = Owner.AddPrefab(_go, Owner.Tooltip_tactic_info_Prefab, "_tooltip_tactic_info");
                // tooltip is not a owner child
                //	Need set transform Vector3::one after prefab add at game object parent. 
                Tooltip.transform.localScale = Vector3.one;
            }
            else
            {
                Tooltip.transform.parent = _go.transform;
            }

            _tooltip_tactic_info tooltip_tactic = Tooltip.GetComponent<_tooltip_tactic_info>();
            tooltip_tactic.transform.localPosition = new Vector3(
                0.0f,
                85,
                _go.transform.localPosition.z + tooltipAdjustZ);

            // 	make sure active state
            NGUITools.SetActive(Tooltip.gameObject, true);

            // Right-click key to close all tooltips
            ControlCenter.RegisterTooltip(Tooltip.gameObject);

            return tooltip_tactic;
        }
        #endregion
    }   // class DialogHandlerBase
}   //namespace UI
