/*
 * Builds the product dialog for an ammo-producing building on top of BuildDialogHandlerBase.
 * PrepareCategory attaches a _BombingItemCategory to each of three category buttons, and a click
 * on one runs the handler's UpdateProducts coroutine. GetProduct supplies the building's build
 * types sorted by required building level. AddColumn fills one _dialog_column per type, putting a
 * tooltip handler on its product button and a _BuildBombingItem on its normal button.
 * _BuildBombingItem checks the cost, starts production through the building's BuildingControl
 * (sometimes behind an exchange-purchase prompt) and then closes the dialog.
 */
namespace UI
{

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class _BombingItemCategory : ClickHandler<BuildBombingItemHandler>
{
    public int mIndex;

    protected override IEnumerator OnClickTarget()
    {
        // Waits one frame, then runs the product update for mIndex as a coroutine on this button's
        // component, so Unity stops it if the button object is deactivated or destroyed.
        yield return null;
        StartCoroutine(Owner.UpdateProducts(mIndex));
    }

}

public class _TooltipBombingItem : ClickTooltipHandler<BuildBombingItemHandler>
{
    public BuildType buildType;
    public Building building_;

    protected override IEnumerator OnClickTarget()
    {

        // The tooltip comes back from the handler as a _tooltip_hq_info; when no buildType was
        // assigned, it is shown without an ammo type.
        _tooltip_hq_info comp = Owner.AddProductTooltip(gameObject);
        if (buildType != null)
        {
            comp.UpdateAmmoType(buildType.AmmoType);
        }
        yield return null;
    }
}

public class _BuildBombingItem : ClickHandler<BuildBombingItemHandler>
{
    public _dialog_column column;
    public BuildType buildType;

    protected override IEnumerator OnClickTarget()
    {
        yield return null;
        Produce();
    }

    public void Produce()
    {
        bool buildCheck = ExchangePurchase.CheckReq(buildType.AmmoType.build_cost);
        // Only the combination of an inactive button and a failed ExchangePurchase.CheckReq falls
        // back to the column tooltip; an inactive button whose cost passes that check still goes
        // on to the build path.
        if (!column.buttonActive && !buildCheck)
        {
            column.ClickTooltip();
            return;
        }

        // In the map editor, a level 1 dummy unit is created from the unit type's data, and
        // nothing is produced.
        if (DebugConfig.isMapEditor)
        {
            int level = 1;
            JsonUnit ju;

            GameObject unit = MapEditorUtil.CreateDummyUnit(level, buildType.UnitType.jvalue_, out ju);

            return;
        }

        // Build types of any other kind_ do nothing on click.
        if ("AmmoType" == buildType.kind_)
        {
            // A cost that fails ExchangePurchase.CheckReq stops here without a prompt.
            if (!buildCheck)
            {
                return;
            }

            BuildingControl bc = (Util.GetBuildingControl(Owner.Owner.building.gameObject));
            // When Util.CheckReq fails, the production request waits for the confirm callback of
            // the exchange-purchase prompt and carries the amount from CalCash; when it passes,
            // production is requested at once with 0 for that amount.
            if (!Util.CheckReq(buildType.AmmoType.build_cost))
            {
                int ex_cash = ExchangePurchase.CalCash(buildType.AmmoType.build_cost);
                ExchangePurchase.Show(buildType.AmmoType.build_cost,
                                        delegate()
                                        {
                                            bc.Request_StartProduction(buildType, ex_cash);
                                        }, 
                                        null);
            }
            else
            {
                bc.Request_StartProduction(buildType, 0);
            }
            // The dialog closes right after the request is sent or the prompt is opened, without
            // waiting for the prompt's answer.
            Owner.Owner.CloseDialog();
        }
    }
}


public class BuildBombingItemHandler : BuildDialogHandlerBase
{
    public override int categoryCount
    {
        get
        {
            return 3;
        }
    }

    protected override string GetCategoryText(int _idx)
    {
        string txt = string.Empty;
        switch (_idx)
        {
            case 0:
                txt = "text_category_infantry";
                break;
            case 1:
                txt = "text_category_artillery";
                break;
            case 2:
                txt = "text_category_tank";
                break;
        }
        return txt;
    }

    protected override void PrepareCategory()
    {
        // Ammo lists always open on the first category.
        startCategoryIndex = 0;
        // Any nationality other than "us" uses the _ger icon set.
        bool isUs = "us" == Mode.nationality;
        string[] iconNames = { isUs ? "category_infantry" : "category_infantry_ger",
                                isUs ? "category_artillery" : "category_artillery_ger",
                                isUs ? "category_tank" : "category_tank_ger"
                             };

        // Category_Buttons must hold at least categoryCount entries; each call adds another
        // component, so this runs once per dialog.
        for (int i = 0; i < categoryCount; i++)
        {
            _BombingItemCategory _cat = Owner.Category_Buttons[i].AddComponent<_BombingItemCategory>();
            _cat.SetOwner(this);
            _cat.mIndex = i;
            SetIcon(Owner.Category_Buttons[i], iconNames[i]);
        }
    }

    void Update()
    {
    }

    protected override IEnumerable GetProduct(int _idx)
    {
        // Whatever _idx is, every build type of the building is copied and sorted by
        // req_building_level_ ascending, so levels 3, 1, 2 come out 1, 2, 3. List.Sort is not
        // stable, so equal levels can come in any order; as an iterator, the copy and sort happen
        // on the first MoveNext.
        List<BuildType> blist = new List<BuildType>();

        {
            foreach (BuildType bt in Owner.building.Type.BuildTypes)
            {
                blist.Add(bt);
            }
        }

        blist.Sort((BuildType bt1, BuildType bt2) =>
        {
            int x = bt1.req_building_level_;
            int y = bt2.req_building_level_;

            return x.CompareTo(y);
        });

        foreach (BuildType bt in blist)
        {
            yield return bt;
        }
    }

    protected override void AddColumn(int _idx, object _pt)
    {

        // True while the building produces an item or has construction time left; RefreshAll
        // computes the same flag.
        bool activeProgress = ((Owner.building.jvalue_.current_item != null)
                                || (Owner.building.jvalue_.construct_remain_time != null));
        BuildType bt = (BuildType)_pt;

        _dialog_column dc = AddColumn(Owner.Products_Grid);

        // The last argument is false for a new column and true when RefreshAll resets existing
        // ones.
        BuildItemTypes.ResetAmmoItem(dc, bt, Owner.building, activeProgress, false);

        _TooltipBombingItem _ti = dc.Product.Button.AddComponent<_TooltipBombingItem>();
        _ti.buildType = bt;
        _ti.building_ = Owner.building;
        _ti.SetOwner(this);

        _BuildBombingItem _bi = dc.Normal.Button.AddComponent<_BuildBombingItem>();
        _bi.column = dc;
        _bi.buildType = bt;
        _bi.SetOwner(this);

        // Tags the column as a list item whose name is built from mDialogTagName and the build
        // type id.
        ObjectTag.Tagging(dc.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, bt.id_));
    }

    private void RefreshAll()
    {
        bool activeProgress = ((Owner.building.jvalue_.current_item != null)
                                || (Owner.building.jvalue_.construct_remain_time != null));

        Owner.RefreshInProgressPanel();

        foreach (_dialog_column dc in Owner.columns_)
        {
            if (dc != null)
            {
                // Null entries in columns_ are skipped; the cast requires every other column's
                // ownerData to be a BuildType, or it throws InvalidCastException.
                BuildItemTypes.ResetAmmoItem(dc, (BuildType)(dc.ownerData), Owner.building, activeProgress, true);
            }
        }
    }
}
}
