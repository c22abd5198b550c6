/*
 * Click handlers for the unit production dialog, each reaching the dialog through its Owner.
 * Category buttons reload the product list for their index. Tooltip buttons show a unit's info
 * with a note on what still blocks it. Produce buttons check research, building level and costs
 * before asking the building to start production, then close the dialog.
 */
namespace UI
{

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class _UnitCategory : ClickHandler<BuildUnitHandler>
{
    public int mIndex;

    /// <summary>
    /// The yield waits one frame before starting the owner's reload coroutine for this category.
    /// </summary>
    protected override IEnumerator OnClickTarget()
    {
        yield return null;
        StartCoroutine(Owner.UpdateProducts(mIndex));
    }
}

public class _TooltipUnit : ClickTooltipHandler<BuildUnitHandler>
{
    public BuildType buildType;
    public Building building_;
    protected override IEnumerator OnClickTarget()
    {
        // The tooltip is added before the null check, so a button without a buildType still gets a
        // tooltip, only without UpdateInfoBuild.
        _tooltip_unit_info comp = Owner.AddUnitTooltip(gameObject);

        if (buildType != null)
        {
            JsonUnitType jut = buildType.UnitType.jvalue_;
            string extraComment = string.Empty;

            // A missing requirement, checked against this building's data and the unit's cost,
            // supplies the comment first; the research notice is considered only when no
            // requirement is missing.
            Util.ReqStruct req = Util.CheckReqStr(buildType, building_.jvalue_, jut.build_cost);
            if (req != null)
            {
                extraComment = Util.GetReqLevelTooltipComment(req);
            }

            if (string.IsNullOrEmpty(extraComment))
            {
                UnitType ut = UnitTypes.Instance.LDict.Get(jut.id);
                // Soviet Union units skip the research notice even while locked.
                if (!ut.unlocked && !TypeUtil.isSovietUnionUnit(jut.id))
                {
                    if (jut.category == "infantry") // 步兵類別，另一组提示
                    {
                        extraComment = LangConf.GetText("text_tooltip_column_require_research_infantry");
                    }
                    else
                    {
                        extraComment = LangConf.GetText("text_tooltip_column_require_research");
                    }
                }
            }
            comp.UpdateInfoBuild(buildType.UnitType.jvalue_, null, extraComment);
        }
        yield return null;
    }
}


public class _ProduceUnit : ClickHandler<BuildUnitHandler>
{
    public _dialog_column column;
    public BuildType buildType;

    protected override IEnumerator OnClickTarget()
    {
        yield return null;
        Produce();
    }

    /// <summary>
    /// Locked non-Soviet units or a building below the required level show the tooltip and never produce, even
    /// when the button is active.
    /// </summary>
    public void Produce()
    {
        // The research and building level checks run only for the "UnitType" kind; for other kinds
        // both stay false.
        bool underResearchReq = false;
        bool buildingReq = false;
        BuildingControl bc;

        if ("UnitType" == buildType.kind_)
        {
            underResearchReq = !buildType.UnitType.unlocked
                && !TypeUtil.isSovietUnionUnit(buildType.UnitType.jvalue_.id);
            bc = (Util.GetBuildingControl(Owner.Owner.building.gameObject));
            buildingReq = (bc.building_.jvalue_.level < buildType.req_building_level_);
        }

        bool buildCheck = ExchangePurchase.CheckReq(buildType.UnitType.BuildReqs);
        // The tooltip opens when the button is inactive and the requirements fail, or when
        // research or the building level blocks; an inactive button whose requirements pass goes
        // on.
        if ((!column.buttonActive && !buildCheck)
            || underResearchReq || buildingReq)
        {
            column.ClickTooltip();
            return;
        }

        // In the map editor a level 1 dummy unit is created and no production request is sent.
        if (DebugConfig.isMapEditor)
        {
            int level = 1;
            JsonUnit ju;

            GameObject unit = MapEditorUtil.CreateDummyUnit(level, buildType.UnitType.jvalue_, out ju);

            return;
        }

        if ("UnitType" == buildType.kind_)
        {
            if (!buildCheck)
            {
                return;
            }

            bc = (Util.GetBuildingControl(Owner.Owner.building.gameObject));
            // When resources are short, the exchange popup opens and production is requested only
            // from its confirm callback, with ex_cash as the cash for the shortfall; otherwise the
            // request carries 0.
            if (!Util.CheckReq(buildType.UnitType.BuildReqs))
            {
                int ex_cash = ExchangePurchase.CalCash(buildType.UnitType.BuildReqs);
                ExchangePurchase.Show(buildType.UnitType.BuildReqs,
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
            // The dialog closes right after the request or after the exchange popup opens, without
            // waiting for its answer.
            Owner.Owner.CloseDialog();
        }
    }
}

} // namespace UI
