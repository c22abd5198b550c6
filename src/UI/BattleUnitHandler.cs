/*
 * Runs the battle deploy menu. It builds the category buttons, fills a grid of columns with the
 * player's units, obstacle items or tactical energy items for the chosen tab, and places units and
 * obstacles on the battlefield when a column is used. UpdateProducts is the central refresh, and
 * CreateUnit, CreateObstacle, RestoreUnit and RefreshList restart it so the list matches what is
 * on the field. Deploy limits come from three checks: CheckCombatCost gates each column,
 * CheckCapacity compares summed leadership with the maximum, and CheckCost totals fuel and supply.
 * Static counters remember the last totals shown so labels animate only on change, and Start
 * resets them for each new screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UT;

namespace UI
{

//--------------------------------------------------------------
// 배치할 유닛 메뉴 컨트롤
//--------------------------------------------------------------
public class BattleUnitHandler : DialogHandlerBase
{



    /// <summary>
    /// Counter for dummy unit ids in the battle editor. GetUnitItems post-decrements it for every
    /// unit type it converts, so each call hands out fresh negative ids. It is static and is not
    /// reset here, so the value keeps falling for as long as the process runs.
    /// </summary>
    public static int baseEditorUnitID = -11233;



    /// <summary>
    /// Index of the tab currently shown, set by UpdateProducts; -1 means no tab has been loaded
    /// yet. Values 0 to 2 are unit tabs, 3 is obstacles or energy depending on categoryCount, and 4
    /// is energy.
    /// </summary>
    public int curCategory = -1;



    /// <summary>
    /// Result of CheckCapacity, which returns NotInit, NotFull or Full. CreateUnit hides the list
    /// on Full.
    /// </summary>
    public enum DeployStatus
    {
        NotInit = 0,
        NotFull,
        Full,
        Overflow
    }


    /// <summary>
    /// Read by isShowEnergyTab to decide whether the energy tab exists. While it or its combat type
    /// is null, the tab is not shown.
    /// </summary>
    public CombatIssue mCombatIssue;


    /// <summary>
    /// Number of columns added by the latest UpdateProducts pass. Zero shows the empty panel, and
    /// CreateUnit reads the count to decide whether to hide the list or go back to tab 0.
    /// </summary>
    int deployableItemCount = 0;


    // product refresh execute count
    int updating = 0;

    /// <summary>
    /// Raised by a newer UpdateProducts call while an older pass is still running. The older pass
    /// sees it inside its unit loop, decrements updating and quits; the newer pass then clears the
    /// flag and proceeds.
    /// </summary>
    bool stopUpdating = false;

    Dictionary<int, JsonUnit> mBattleEntry;


    /// <summary>
    /// Last leadership, fuel and supply totals shown. CheckCapacity and CheckCost compare fresh
    /// totals with these and play the popup animation only when a value changed. Being static, they
    /// are shared by all instances, which is why Start zeroes them.
    /// </summary>
    static int mLeadership = 0;
    static int mReqFuel    = 0;
    static int mReqSupp    = 0;

    /// <summary>
    /// Last obstacle and mine counts shown by UpdateDefenseMapCapacity, used the same way so those
    /// labels animate only when a count changes.
    /// </summary>
    static int mCurObstacleCount = 0;
    static int mCurMineCount = 0;



    // 전술 에너지 탭 표시 여부
    bool isShowEnergyTab
    {
        // The server config switch is checked first. With it on, the tab appears only for
        // invasion, total war or defense combats, and never while the combat issue or its type is
        // missing.
        get
        {
            if (!Util_ServerValue.IsEnableConfig("enable_use_energy_when_deploy", true))
            {
                return false;
            }

            if (mCombatIssue != null && mCombatIssue.JCombatType != null)
            {
                return mCombatIssue.JCombatType.isInvasion || mCombatIssue.JCombatType.isTotalWar || mCombatIssue.JCombatType.isDefense;
            }

            return false;
        }
    }


    // 카테고리 버튼 수
    public int categoryCount
    {
        // The three unit tabs always exist. An obstacle tab is added when any editor flag or the
        // obstacle or mine detector switch is on, and an energy tab when isShowEnergyTab holds.
        // Example: the battle editor with an invasion combat gives 3 + 1 + 1 = 5 tabs, ordered
        // infantry, artillery, tank, obstacle, energy.
        get
        {
            if (DebugConfig.isBattleEditor || ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor || ContentsConfig.enableDeployCombatObstacle || ContentsConfig.enableMineDetector)
            {
                if (isShowEnergyTab)
                {
                    return 5;
                }

                return 4;
            }

            if (isShowEnergyTab)
            {
                return 4;
            }

            return 3;
        }
    }


    //--------------------------------------------------------------
    void Start()
    {
        // The static totals would otherwise carry over from a previous battle screen, so they are
        // cleared before any check compares against them.
        mLeadership = 0;
        mReqFuel    = 0;
        mReqSupp    = 0;
        mCurObstacleCount = 0;
        mCurMineCount = 0;

        // The owner dialog is told how many category buttons to show before the loop below wires
        // them up.
        Owner.SetCategoryButtonCount(categoryCount);



        string[] cat =  new string[categoryCount];
        
        cat[0] = "category_infantry";
        cat[1] = "category_artillery";
        cat[2] = "category_tank";
        
        // With four tabs, the fourth is energy when the energy tab is shown and the obstacle
        // shovel otherwise. With five, obstacles sit at index 3 and energy at 4. UpdateProducts
        // maps indices to content with the same rules.
        if (categoryCount == 4)
        {
            if (isShowEnergyTab)
            {
                cat[3] = "energy-1";
            }
            else
            {
                cat[3] = "shovel";
            }
        }
        else if (categoryCount == 5)
        {
           cat[3] = "shovel";
           cat[4] = "energy-1";            
        }



        // 카테고리 버튼
        for (int i = 0;i < categoryCount;i++)
        {
            // Each button gets a _BattleUnitCategory script bound to this handler and told its tab
            // index.
            _BattleUnitCategory ctrl = ClickHandler<BattleUnitHandler>.AttachScript<_BattleUnitCategory>(Owner.Category_Buttons[i], this);
            ctrl.mIndex = i;
            SetIcon(Owner.Category_Buttons[i], cat[i]);

            // For the obstacle and energy tabs the icon is set a second time, to get the sprite
            // back and resize it to a fixed 48. The unit tabs keep their icons' own size.
            if (i == 3 || i == 4)
            { 
                UISprite icon = SetIcon(Owner.Category_Buttons[i], cat[i]);

                if (icon != null)
                {
                    Util.ResizeFixedSizeSprite(icon, Vector3.one * 48f);
                }
            }
        }



        // close button not used
        NGUITools.SetActive(Owner.Close_Button, false);


        // 전투 유닛 배경
        Owner.Background_Sprite.SetActive(false);

        // toogle right button
        Owner.ShowRightSideBar(false);

        // The category menu is moved left from its prefab position, by 35 when the energy tab
        // exists and by 80 otherwise.
        Vector3 posCatMenu = Owner.Category_Menu.transform.localPosition;
        if (isShowEnergyTab)
        {
            posCatMenu.x -= 35f;
        }
        else
        {
            posCatMenu.x -= 80f;
        }

        Owner.Category_Menu.transform.localPosition = posCatMenu;

        Owner.HideEmptyPanel();


        // The three editor modes take CO_InitEditor and every other mode takes CO_InitDeploy. Only
        // the battle editor and the deploy path create the UnitDragScene here; for the pvp and
        // corps map editors CO_InitEditor does nothing.
        if (DebugConfig.isBattleEditor || ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor)
        {
            StartCoroutine(CO_InitEditor());
        }
        else
        {
            StartCoroutine(CO_InitDeploy());
        }
    }


    IEnumerator CO_InitEditor()
    {
        // Only the battle editor waits here, one frame at a time, until BFArea1_ exists, so that
        // UpdateLattice and the drag scene setup run only once that area is present.
        if(DebugConfig.isBattleEditor)
        {
            WarcloudBattlefield battleField = WarcloudApp.BF.CoreScript;
            while(battleField.BFArea1_ == null) 
            {
                yield return null;
            }

            battleField.UpdateLattice();


            Helper.View.Combat.GetOrCreate<UnitDragScene>(WarcloudApp.Cam.groupObject);
        }
    }

    IEnumerator CO_InitDeploy()
    {
        // Defers the drag scene lookup or creation to the next frame, after the other Start
        // methods of this frame have run.
        yield return null;

        Helper.View.Combat.GetOrCreate<UnitDragScene>(WarcloudApp.Cam.groupObject);
    }

    //--------------------------------------------------------------
    void Update()
    {
    }

    protected override void OnDisable()
    {
        // Hides the center help line, which UpdateProducts and CreateUnit may have shown, when
        // this menu is disabled.
        UI.TooltipHelper.CenterHelp.Hide();
    }

    //--------------------------------------------------------------
    public static int SortMyUnit(JsonUnit a, JsonUnit b)
    {
        // Comparison for List.Sort. It orders units by descending leadership, then descending
        // build cost, then descending level, then unit type id compared in reverse with
        // string.CompareTo. Both unit types must exist in Mode.meta.unitTypes, or the indexer
        // throws.
        JsonUnitType ua = Mode.meta.unitTypes[a.unit_type];
        JsonUnitType ub = Mode.meta.unitTypes[b.unit_type];


        // 정렬 기준 : 지휘력 높은 순, 제작비용 높은 순, 레벨 높은 순
        int sa = ua.leadership;
        int sb = ub.leadership;
        int r;

        if (sa != sb)
        {
            r = sb.CompareTo(sa);

            return r;
        }


        // 추가 정렬 기준 : 제작 비용순 (제작비용 높은 순)

        int costA = ua.build_cost.coin + (ua.build_cost.cash * 2000);
        int costB = ub.build_cost.coin + (ub.build_cost.cash * 2000);

        // Cash counts as 2000 coin. Example: coin 500 with cash 1 costs 2500 and coin 3000 with
        // cash 0 costs 3000, so the second unit sorts first. With equal costs the higher level
        // wins, and only then does the id decide.
        if (costA == costB)
        {
            int la = a.level;
            int lb = b.level;
            if (la != lb)
            {
                r = lb.CompareTo(la);

                return r;
            }

            string sida = ua.id;
            string sidb = ub.id;
            r = sidb.CompareTo(sida);

            return r;
        }

        r = costB.CompareTo(costA);

        return r;
    }





    // 전투 유닛 편집기의 자유 편집모드인 경우 
    // 지휘력 낮은 순으로 정렬 : 소형부터 디플로이 하는 것을 기본 정책으로 한다.
    public static int SortEditUnit(JsonUnit a, JsonUnit b)
    {
        // Sorts ascending by leadership, then by the unit type's build_cost.level. Units equal on
        // both compare as 0, and since List.Sort is not stable their relative order afterwards is
        // not fixed.
        JsonUnitType ua = Mode.meta.unitTypes[a.unit_type];
        JsonUnitType ub = Mode.meta.unitTypes[b.unit_type];

        if(ua.leadership < ub.leadership)
        {
            return -1;                    
        }
        else if(ua.leadership > ub.leadership)
        {
            return 1;
        }
        else if (ua.leadership == ub.leadership)
        {
            int lvA = ua.build_cost.level;
            int lvB = ub.build_cost.level;

            if(lvA < lvB)
            {
                return -1;
            }
            else if(lvA > lvB)
            {
                return 1;
            }
        }

        return 0;
    }

    // 유닛 배치 메뉴 유닛 소스
    //--------------------------------------------------------------
    IEnumerable GetUnitItems()
    {
        // A lazy iterator: nothing runs until UpdateProducts enumerates it, and the lists are
        // rebuilt on each enumeration. In the battle editor every US unit type and then every
        // German unit type becomes a dummy JsonUnit. Each group is sorted on its own, so all US
        // entries come before the German ones, and each nickname is replaced with the type name.
        if (DebugConfig.isBattleEditor)
        {
            List<JsonUnit> ulist = new List<JsonUnit>();

            foreach (JsonUnitType jut in Mode.meta.unitTypes.Values)
            {
                if (TypeUtil.isUS(jut.nationality))
                {
                    // 转换
                    JsonUnit ju;
                    // Each dummy takes the current counter value, which then drops by one, e.g.
                    // -11233, then -11234.
                    MapEditorUtil.CreateDummyJsonUnit(baseEditorUnitID--, jut, out ju);

                    // 替换名称
                    ju.nickname = jut.name;

                    ulist.Add(ju);
                }
            }

            ulist.Sort(SortEditUnit);

            foreach (JsonUnit ju in ulist)
            {
                yield return ju;
            }

            ulist.Clear();

            foreach (JsonUnitType jut in Mode.meta.unitTypes.Values)
            {
                if (TypeUtil.isGermany(jut.nationality))
                {
                    // 转换
                    JsonUnit ju;
                    MapEditorUtil.CreateDummyJsonUnit(baseEditorUnitID--, jut, out ju);

                    // 替换名称
                    ju.nickname = jut.name;

                    ulist.Add(ju);
                }
            }

            ulist.Sort(SortEditUnit);

            foreach (JsonUnit ju in ulist)
            {
                yield return ju;
            }
        }
        else
        {
            List<JsonUnit> ulist = new List<JsonUnit>();

            // Outside the battle editor, the player's own units are listed in SortMyUnit order,
            // minus inventory units. Filtering by tab and field state happens later, in
            // UpdateProducts.
            foreach (JsonUnit ju in Mode.abs_me.units.Values)
            {
                if (Util.IsInventoryUnit(ju))
                {
                    // 무기고 부대는 출격 부대 목록에 추가하지 않는다.
                    continue;
                }

                ulist.Add(ju);
            }

            ulist.Sort(SortMyUnit);

            foreach (JsonUnit ju in ulist)
            {
                yield return ju;
            }
        }
    }



    /// <summary>
    /// Ranks items for SortObstacle, higher first: dynamite 90000, remove-hiding 11000,
    /// mine-detector 10000, a mine its damage, and any other combat obstacle 1000 plus its hp.
    /// Example: a barrier with hp 500 ranks 1500 and a mine with damage 300 ranks 300, so the
    /// barrier sorts ahead. An unknown item type, or an item with no combat obstacle entry, returns
    /// -1.
    /// </summary>
    static int GetObstacleItemValue(string item_type)
    {
        JsonGameItemType jgit;
        if (Mode.meta.gameItemTypes.TryGetValue(item_type, out jgit))
        {
            if (jgit.category == "remove-hiding")
            {
                return 11000;
            }
            else if (jgit.category == "mine-detector")
            {
                return 10000;
            }
            else if (jgit.category == "dynamite")
            {
                return 90000;
            }
            else
            {
                JsonCombatObstacleType jcot;
                if (Mode.meta.combatObstacleTypes.TryGetValue(item_type, out jcot))
                {
                    if (jcot.category == "mine")
                    {
                        return jcot.damage;
                    }
                    else
                    {
                        return 1000 + jcot.hp;
                    }
                }
            }
        }

        return -1;
    }



    /// <summary>
    /// Rank decides only when both ranks are 0 or more and differ. Ties and any unranked item fall
    /// back to comparing item ids with String.Compare, ascending.
    /// </summary>
    public static int SortObstacle(JsonGameItem a, JsonGameItem b)
    {
        int va = GetObstacleItemValue(a.item_type);
        int vb = GetObstacleItemValue(b.item_type);

        if (va >= 0 && vb >= 0)
        {
            if (va > vb)
            {
                return -1;
            }
            else if (va < vb)
            {
                return 1;
            }
        }

        return String.Compare(a.id, b.id);
    }



    // 유닛 배치 메뉴 아이템 소스
    //--------------------------------------------------------------
    IEnumerable GetObstacleItems()
    {
        // Builds the obstacle tab from the player's items in several filter steps, then sorts the
        // result with SortObstacle. The capacity component is fetched once and is read only for
        // the dynamite rule.
        bool isSecretWeapon = ContentsConfig.secretWeaponMode;
        var comp_capa = WarcloudApp.BF.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();

        List<JsonGameItem> obstacles = new List<JsonGameItem>();

        foreach (JsonGameItem gi in Mode.abs_me.items.Values)
        {
            JsonGameItemType itemType;
            if (Mode.meta.gameItemTypes.TryGetValue(gi.item_type, out itemType))
            {
                // First step: obstacle items always pass. Mine detectors, dynamite and
                // remove-hiding items pass only outside the pvp map editor.
                if (itemType.category == "obstacle" ||
                    (!ContentsConfig.pvpMapEditor && (itemType.category == "mine-detector" ||
                        itemType.category == "dynamite" || itemType.category == "remove-hiding")))
                {
                    // In plain combat (none of the map editor, ladder, corps or secret weapon
                    // modes), an item whose combat obstacle type has a category other than
                    // obstacle is dropped. Items with no combat obstacle entry go on.
                    if ((!ContentsConfig.pvpMapEditor && !ContentsConfig.ladderCombatMode && !ContentsConfig.corpsCombatMode && !ContentsConfig.corpsMapEditor && !isSecretWeapon))
                    {
                        // 일반 전투에서는 장벽 카테고리의 구조물만 표시된다.
                        string combatObstacleType = itemType.id;
                        JsonCombatObstacleType obsType;
                        if (Mode.meta.combatObstacleTypes.TryGetValue(combatObstacleType, out obsType))
                        {
                            if (obsType.category != "obstacle")
                            {
                                continue;
                            }
                        }
                    }

                    // Ladder, corps and secret weapon modes drop mine detectors, dynamite and any
                    // item whose id ends in mine. Every other mode drops remove-hiding instead.
                    if (ContentsConfig.ladderCombatMode ||
                        ContentsConfig.corpsCombatMode ||
                        ContentsConfig.corpsMapEditor ||
                        isSecretWeapon)
                    {
                        // PVP에서는 탐지기, 지뢰, 폭파가 표시되지 않는다.
                        if (itemType.category == "mine-detector" || itemType.id.EndsWith("mine") || itemType.category == "dynamite")
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // ladder 이외의 다른 공성전 관련 컨텐츠는 은폐해제도 배치되지 않는다.
                        if (itemType.category == "remove-hiding")
                        {
                            continue;
                        }
                    }

                    // Last step. With obstacle deployment enabled in ladder or corps combat, or in
                    // the map editors or secret weapon mode, everything left is kept. Otherwise
                    // only mine detectors (with enableMineDetector) and dynamite (with
                    // enableDynamite) survive, and dynamite is dropped when the combat type is
                    // known and is not an invasion.
                    if ((ContentsConfig.enableDeployCombatObstacle && ContentsConfig.ladderCombatMode) ||
                        (ContentsConfig.enableDeployCombatObstacle && ContentsConfig.corpsCombatMode) ||
                        ContentsConfig.pvpMapEditor ||
                        ContentsConfig.corpsMapEditor ||
                        isSecretWeapon)
                    {
                        // 남은 모든 것이 표시됨
                    }
                    else
                    {
                        if (ContentsConfig.enableMineDetector && itemType.category == "mine-detector")
                        {
                            // 지뢰 탐지기도 배치 가능하다.
                        }
                        else if (ContentsConfig.enableDynamite && itemType.category == "dynamite")
                        {
                            // 폭파물은 인베이젼만 배치 가능하다.
                            if (comp_capa != null && comp_capa.mCombatIssue != null && comp_capa.mCombatIssue.JCombatType != null)
                            {
                                if (!comp_capa.mCombatIssue.JCombatType.isInvasion)
                                {
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }

                    obstacles.Add(gi);
                }
            }
        }

        obstacles.Sort(SortObstacle);

        foreach (JsonGameItem gi in obstacles)
        {
            yield return gi;
        }
    }




    //--------------------------------------------------------------
    public IEnumerator UpdateProducts(int _idx)
    {
        // Rebuilds the grid for tab _idx over several frames. In the battle editor, selecting the
        // tab already shown returns at once without touching the grid.
        if (DebugConfig.isBattleEditor)
        {
            if (curCategory == _idx)
            {
                yield break;
            }
        }

        // Only one pass may fill the grid at a time. A new call raises stopUpdating every frame
        // until the running pass has decremented updating, then clears the flag and claims the
        // slot by incrementing updating. Every exit of a pass that gets past this point must
        // decrement it again.
        if (updating > 0)
        {
            // 이미 실행중인 경우 끝낼때까지 대기 한다.
            while (updating > 0)
            {
                stopUpdating = true;
                yield return null;
            }

            stopUpdating = false;
        }

        updating++;

        // curCategory changes before the grid is cleared, so ShowEmptyPanel and RefreshAll already
        // see the new tab.
        curCategory = _idx;


        if (DebugHelper.enableLog)
        {
            Debug.Log("--- UpdateProducts() Start");
        }
        //---------------


        ClearProducts();

        // 한 프레임 쉬어준다
        yield return null;


        // Unity destroys the cleared columns only at the end of the frame, so the one-frame wait
        // above lets them go before new columns are added.
        deployableItemCount = 0;

        //---------------
        //카테고리 선택에 따라 컬럼 채우기
        string categoryText = string.Empty;

        bool isEnergyTab = false;

        // Maps the tab index to a label. Tabs 0 to 2 are the unit tabs; 3 is energy only when
        // there are exactly four tabs and the energy tab is shown, otherwise obstacles; 4 is
        // always energy. Any other index logs an error and leaves the label key empty.
        if (_idx == 0)
        {
            categoryText = "text_category_infantry";
        }
        else if (_idx == 1)
        {
            categoryText = "text_category_artillery";
        }
        else if (_idx == 2)
        {
            categoryText = "text_category_tank";
        }
        else if (_idx == 3)
        {
            if (categoryCount == 4)
            {
                if (isShowEnergyTab)
                {
                    isEnergyTab = true;
                    categoryText = "text_category_tactic_energy";
                }
                else
                {
                    categoryText = "text_category_obstacle";
                }
            }
            else
            {
                categoryText = "text_category_obstacle";
            }
        }
        else if (_idx == 4)
        {
            isEnergyTab = true;
            categoryText = "text_category_tactic_energy";
        }
        else
        {
            if (DebugHelper.enableLog)
            {
                Debug.Log("Error : Catalog Not Exist !!");
            }
        }

        Owner.CategoryName_Label.text = LangConf.GetText(categoryText);

        Owner.SelectCategoryButton(_idx);


        // The energy tab lists every owned item whose type category is energy. Each gets an
        // inventory-style column, a tooltip, and a use script that keeps a reference to its
        // column.
        if (isEnergyTab)
        {
            // 전술 에너지 타입
            foreach (JsonGameItem gi in Mode.abs_me.items.Values)
            {
                JsonGameItemType gt;
                if (Mode.meta.gameItemTypes.TryGetValue(gi.item_type, out gt))
                {
                    if (gt.category == "energy")
                    {
                        _dialog_column column = AddColumn(Owner.Products_Grid);

                        InventoryList.ResetInventoryItem(column, gi, gt);

                        var button_info = column.Product.Button;

                        _TooltipInvenItemForBattleUnit info = button_info.AddComponent<_TooltipInvenItemForBattleUnit>();
                        info.gameItemType = gt;
                        info.SetOwner(this);

                        var use = column.Normal.Button.AddComponent<_UseItemForBattleUnit>();

                        use.mJsonGameItem = gi;
                        use.SetOwner(this);
                        use.column = column;

                        deployableItemCount++;
                    }
                }
            }
        }
        else if (_idx == 3)
        {
            // On tab 3, the battle editor offers every combat obstacle type from meta, while other
            // modes offer the filtered, sorted items from GetObstacleItems.
            if (DebugConfig.isBattleEditor)
            {
                foreach (JsonCombatObstacleType jot in Mode.meta.combatObstacleTypes.Values)
                {
                    _dialog_column column = AddColumn(Owner.Products_Grid);
                    column.Sync();
                    column.SetNormalButton();

                    column.InitBattleObstacle(jot);

                    _SelectBattleObstacleForEditor ctrl = ClickHandler<BattleUnitHandler>.AttachScript<_SelectBattleObstacleForEditor>(column.Normal.Button, this);
                    ctrl.column = column;
                    ctrl.mObstacle = jot;

                    // 리스트에 1개 이상의 유닛이 들어간 것
                    deployableItemCount++;
                }
            }
            else
            {
                // 전투 배치 유닛 장벽 채우기
                foreach (JsonGameItem gi in GetObstacleItems())
                {
                    JsonGameItemType itemType;
                    if (Mode.meta.gameItemTypes.TryGetValue(gi.item_type, out itemType))
                    {
                        _dialog_column column = AddColumn(Owner.Products_Grid);
                        column.Sync();
                        column.SetNormalButton();

                        column.InitBattleObstacle(gi);

                        //_TooltipBattleObstacle 자식에 스크립트 추가
                        var ctrl = ClickTooltipHandler<BattleUnitHandler>.AttachScript<_TooltipBattleObstacle>(column.Product.Button, this);
                        ctrl.mObstacleItem = gi;

                        // The click script depends on the item category. Mine detectors, dynamite
                        // and remove-hiding each get their own script, everything else gets the
                        // generic obstacle select script, and every script is given the column and
                        // the item.
                        if (itemType.category == "mine-detector")
                        {
                            var ctrl2 = ClickHandler<BattleUnitHandler>.AttachScript<_SelectMineDetector>(column.Normal.Button, this);
                            ctrl2.column = column;
                            ctrl2.mObstacleItem = gi;
                        }
                        else if (itemType.category == "dynamite")
                        {
                            var ctrl2 = ClickHandler<BattleUnitHandler>.AttachScript<_SelectDynamite>(column.Normal.Button, this);
                            ctrl2.column = column;
                            ctrl2.mObstacleItem = gi;
                        }
                        else if (itemType.category == "remove-hiding")
                        {
                            var ctrl2 = ClickHandler<BattleUnitHandler>.AttachScript<_RemoveHiding>(column.Normal.Button, this);
                            ctrl2.column = column;
                            ctrl2.mItem = gi;
                        }
                        else
                        {
                            var ctrl2 = ClickHandler<BattleUnitHandler>.AttachScript<_SelectBattleObstacle>(column.Normal.Button, this);
                            ctrl2.column = column;
                            ctrl2.mObstacleItem = gi;
                        }

                        // 리스트에 1개 이상의 유닛이 들어간 것
                        deployableItemCount++;
                    }
                }
            }
        }
        else
        {
            // 전투시 표시할 아군 유닛들
            foreach (JsonUnit ju in GetUnitItems())
            {
                // A newer UpdateProducts call is waiting. This pass gives up its slot and stops,
                // leaving the columns it has added so far for the newer pass to clear.
                if (stopUpdating)
                {
                    updating--;
                    yield break;
                }

                // The battle editor shows every unit. Elsewhere a unit is skipped when its combat
                // field is set without a leading ! (except in the pvp map editor), when
                // Helper.Etc.IsNull holds for its x, or when IsEntry finds it already on the
                // field.
                if(DebugConfig.isBattleEditor)
                {
                    // 편집기에서는 모든 유닛을 표시한다.
                }
                else
                {
                    // 부대유효성체크
                    if (ju.combat != null)
                    {
                        if(!ju.combat.StartsWith("!"))
                        {
                            if(!ContentsConfig.pvpMapEditor)
                            {
                                // 이미 출격중인 유닛
                                continue;
                            }
                        }
                    }

                    if (Helper.Etc.IsNull(ju.x))
                    {
                        continue;
                    }

                    if (IsEntry(ju))
                    {
                        continue;
                    }
                }

                JsonUnitType jut = Mode.meta.unitTypes[ju.unit_type];

                // Keeps only units whose type category matches the tab: infantry, artillery or
                // armor. Any other index skips every unit, leaving the grid empty.
                switch (_idx)
                {
                    case 0:
                        if ("infantry" != jut.category)
                        {
                            continue;
                        }
                        break;
                    case 1:
                        if ("artillery" != jut.category)
                        {
                            continue;
                        }
                        break;
                    case 2:
                        if ("armor" != jut.category)
                        {
                            continue;
                        }
                        break;
                    default:
                        //다른 카틔로게로 가야 한다.
                        continue;
                }


                _dialog_column column = AddColumn(Owner.Products_Grid);
                column.Sync();

                // Passing false skips the refresh of the tooltip and select scripts, because they
                // are attached only after this call.
                SetColumn(column, ju, false);

                //_TooltipBattleUnit 자식에 스크립트 추가
                var ctrl = ClickTooltipHandler<BattleUnitHandler>.AttachScript<_TooltipBattleUnit>(column.Product.Button, this);
                ctrl.mUnit = ju;

                var ctrl2 = ClickHandler<BattleUnitHandler>.AttachScript<_SelectBattleUnit>(column.Normal.Button, this);
                ctrl2.column    = column;
                ctrl2.mUnit     = ju;

                // 튜토리얼에서 사용
                ObjectTag.Tagging(column.gameObject, ObjectType.ListItem, TagName.ListItemTypeName("battle", ju.id.ToString()));


                // 리스트에 1개 이상의 유닛이 들어간 것
                deployableItemCount++;
            }

        }

        // 유닛이 하나도 없음... (이미 배치 or 수송수단 제한)
        if (deployableItemCount == 0)
        {
            // An empty list shows an obstacle or unit message, chosen by curCategory.
            ShowEmptyPanel();
        }
        else
        {
            Owner.HideEmptyPanel();
        }


        // Waits a frame so the new columns are in place before the grid position is reset and the
        // grid is repositioned.
        yield return null;

        Owner.ResetGridPosition();

        // 슬라이드 뷰 능력치 표시
        Owner.grid_.Reposition();


        if (DebugHelper.enableLog)
        {
            Debug.Log("--- UpdateProducts() End");
        }


        // After the list is built, a center help line tells why further deploys may be blocked.
        // Leadership at or above the maximum takes priority. Otherwise, outside total war, fuel
        // and then supply are checked, each only when both the required total and the player's
        // stock are positive. Example: required fuel 120 against a stock of 100 gives
        // DeployFuelMax.
        bool isTotalWar = false;
        _B_Capacity_unit_PC_Anchor cap = WarcloudApp.BF.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();
        if (null != cap && cap.mCombatIssue != null && cap.mCombatIssue.JCombatType != null)
        {
            isTotalWar = cap.mCombatIssue.JCombatType.isTotalWar;
        }

        string localKey = string.Empty;

        // 부대수 초과 경우
        if (cap != null && cap.totalLeadership >= cap.maxLeadership)
        {
            localKey = "DeployLeadershipMax";
        }


        if (cap != null && !isTotalWar && string.IsNullOrEmpty(localKey))
        {
            // 연료 초과 경우
            if (cap.totalFuel > 0 && Mode.abs_me.force.fuel > 0 && cap.totalFuel >= Mode.abs_me.force.fuel)
            {
                localKey = "DeployFuelMax";
            }
            // 보급 초과 경우 
            else if (cap.totalSupply > 0 && Mode.abs_me.force.supply > 0 && cap.totalSupply >= Mode.abs_me.force.supply)
            {
                localKey = "DeploySupplyMax";
            }
        }



        // 제한 도움말 표시
        if (string.IsNullOrEmpty(localKey))
        {
            TooltipHelper.CenterHelp.Hide();
        }
        else
        {
            // In the battle editor a limit message is neither shown nor hidden here, so any
            // earlier message stays as it was.
            if (!DebugConfig.isBattleEditor)
            {
                TooltipHelper.CenterHelp.Show(localKey);
            }
        }


        // Releases the slot so a waiting call can start.
        updating--;
    }



    //--------------------------------------------------------------
    void SetColumn(_dialog_column comp, JsonUnit ju)
    {
        // Short form used by RefreshUnit and RefreshAll on existing columns, whose attached
        // scripts must be pointed at the new unit data.
        SetColumn(comp, ju, true);
    }



    //--------------------------------------------------------------
    void SetColumn(_dialog_column comp, JsonUnit ju, bool checkScriptRefresh)
    {
        // A column is disabled when a total war combat is marked not deployable, or when
        // CheckCombatCost finds that adding this unit would go over leadership, fuel or supply.
        // Disabled columns get the disabled button; enabled ones get the normal button, plus a
        // twinkle panel in the battle tutorial.
        bool isDisabled = false;

        var cap = WarcloudApp.BF.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();
        if (cap != null && cap.mCombatIssue != null && cap.mCombatIssue.JCombatType != null)
        {
            var jsonCombat = cap.mCombatIssue.JCombatType;

            if (jsonCombat.isTotalWar)
            {
                isDisabled = !jsonCombat.isDeployable;
            }
        }


        //유효성체크
        if (!CheckCombatCost(ju))
        {
            if (!isDisabled)
            {
                isDisabled = true;
            }
        }


        if (isDisabled)
        {
            comp.SetDisableButton();
        }
        else
        {
            comp.SetNormalButton();

            //튜토리얼에서 사용
            if (ContentsConfig.battleTutorial)
            {
                Util.AddTwinklePanel(comp.Normal.Button.gameObject);
            }
        }


        // InitBattleUnit runs after the button state is set, in both states.
        comp.InitBattleUnit(ju);


        // 스크립트 내용을 갱신할 필요가 있는 경우 한번 더 체크 처리
        if (checkScriptRefresh)
        {
            // The existing tooltip and select scripts keep their own unit reference, so both are
            // pointed at the JsonUnit the column now shows.
            var tooltip = comp.Product.Button.GetComponent<_TooltipBattleUnit>();
            if (tooltip != null)
            {
                tooltip.mUnit = ju;
            }

            var select = comp.Normal.Button.GetComponent<_SelectBattleUnit>();
            if (select != null)
            {
                select.mUnit = ju;
            }
        }
    }



    /// <summary>
    /// Toggles the list of units on the battlefield.
    /// </summary>
    void OnNameClick()
    {
        // 전장유닛을 보여주는 버튼 처리
        Helper.View.Combat.ToggleBattleUnitList();
    }


    /// <summary>
    /// Reopens the battlefield unit list only when the dialog has been slid out of view.
    /// </summary>
    public void CheckSlideUp()
    {
        // 현재 dialog 이 숨겨졌다면
        if (Owner.IsDialogSlideHide())
        {
            Helper.View.Combat.ActivateBattleUnitList(true);
        }
    }


    public void ShowEmptyPanel()
    {
        // Tab 3 uses the obstacle empty text; every other tab, including energy at 4, uses the
        // unit empty text.
        string labelKey = (curCategory != 3) ? "text_battle_unit_item_empty" : "text_battle_obstacle_item_empty";

        Owner.ShowEmptyPanel(labelKey, string.Empty);
    }


    //--------------------------------------------------------------
    public void ClearProducts()
    {
        // Unity defers Destroy to the end of the frame, so childCount stays the same during this
        // loop and every child is visited. The children remain in the grid until then.
        for (int i = 0; i < Owner.Products_Grid.transform.childCount; ++i)
        {
            Transform child = Owner.Products_Grid.transform.GetChild(i);
            UnityEngine.GameObject.Destroy(child.gameObject);
        }
    }


    public void RefreshColumn(_dialog_column comp)
    {
        // Only columns carrying both owner data values are refreshed. The explicit casts throw
        // InvalidCastException if the column holds other types, so this suits item columns only.
        if (comp != null && comp.ownerData != null && comp.ownerData2 != null)
        {
            var gameItem = (JsonGameItem)comp.ownerData;
            var gameItemType = (JsonGameItemType)comp.ownerData2;

            InventoryList.ResetInventoryItem(comp, gameItem, gameItemType);
        }
    }


    ////배치 후 캘리브레이션
    public void DuplicateUnitForBattleEditor(FieldUnit fu)
    {
        // Returns without action for a field slot that holds no battle unit. Otherwise, every
        // listed column whose select script's unit has the same type id as the placed unit gets
        // the field unit through DeployDuplicateUnitForBattleEditor.
        if (fu == null || fu.bunit == null)
        {
            return;
        }

        // 전투 메뉴의 유닛 중에서 스크립트 중에 FieldUnit 배치한 유닛 업데이트 
        string unit_type = fu.bunit.Type.id_;
        for (int i = 0; i < Owner.columns_.Count; i++)
        {
            var comp = Owner.columns_[i];
            if (comp != null)
            {
                var comp_BattleUnit = comp.GetComponentInChildren<_SelectBattleUnit>();
                if (comp_BattleUnit != null && comp_BattleUnit.mUnit.unit_type == unit_type)
                {
                    comp_BattleUnit.DeployDuplicateUnitForBattleEditor(fu);
                }
            }
        }
    }


    //--------------------------------------------------------------
    public FieldUnit CreateUnit(JsonUnit _ju, FieldUnit _targetFU, bool _moveCam = true)
    {
        // Places _ju on the battlefield and updates the menu. With _targetFU null the unit came
        // from the menu: a free bunker border or empty border is searched, the camera moves, a
        // drop effect plays and the list is refreshed. With a target, the unit goes on that slot.
        // Returns the chosen slot, which can be null, or already occupied when nothing was placed.
        FieldUnit borderFU = null;
        WarcloudBattlefield bf = WarcloudApp.BF.CoreScript;


        // Create dummy battle unit
        UnitType unitType = UnitTypes.Instance.LDict.Get(_ju.unit_type);
        // The battle unit is built fresh from the JSON data on each call.
        Unit unit = new Unit(new LinkIS(_ju.id, _ju.key), unitType);
        unit.Update(_ju);
        BattleUnit bunit = new BattleUnit(unit, "cat-myunit");


        bool isMyUnit = true;

        // In the battle editor either side can be filled. A unit of the player's nationality
        // counts as the player's own and gets the nickname player; any other gets an empty
        // nickname, and isMyUnit false is passed to the border searches below.
        if (DebugConfig.isBattleEditor)
        {
            isMyUnit = (unitType.nationality_ == Mode.abs_me.force.nationality);

            JsonCombatUnit jc = new JsonCombatUnit();
            jc.level = _ju.level;

            if (isMyUnit)
            {
                jc.nickname = "player";
            }
            else
            {
                jc.nickname = string.Empty;
            }

            jc.unit_type = _ju.unit_type;
            jc.target_weight = _ju.target_weight;

            bunit.GetUnit().jcvalue_ = jc;
        }


        UnitDragScene unitScene = Helper.View.Combat.GetOrCreate<UnitDragScene>(WarcloudApp.Cam.groupObject);

        // canRemove is true only for menu placements. It is passed to SetUnitToBorder and gates
        // the edit complete button and the list refresh below.
        var canRemove = _targetFU == null;


        // Find empty space
        borderFU = _targetFU != null ? _targetFU : bf.GetEmptyBunkerBorder(bunit, isMyUnit);

        // Bunker borders are preferred; when none is free, any empty border that fits the unit
        // size is taken.
        if(borderFU == null)
        {
            borderFU = bf.GetEmptyBorder(bunit.Type.size_, isMyUnit);
        }

        // The unit is handed to the drag scene only around SetUnitToBorder and cleared right
        // after, so the scene holds no unit afterwards. A slot that already has a battle unit is
        // left untouched.
        if (borderFU != null && borderFU.bunit == null)
        {
            // Set battle unit and update 
            unitScene.SetBattleUnit(bunit);
            unitScene.SetUnitToBorder(borderFU, canRemove);
            unitScene.SetBattleUnit(null);


            if (_targetFU == null)
            {
                // Move camera
                if (_moveCam)
                {
                    MoveCamera m = MoveCamera.Begin(borderFU.latticeObject);

                    var dialogBattleUnit = ObjectTag.Find(ObjectType.Dialog, "battleUnit");
                    if (dialogBattleUnit != null && dialogBattleUnit.gameObject.active)
                    {
                        // While the deploy dialog is open, the camera move uses screen ratios 0.35
                        // and 0.55.
                        m.screenRatioX = 0.35f;
                        m.screenRatioY = 0.55f;
                    }
                }


                GameObject unitObject = borderFU.unitObject;
                BattleUnitControl unitCtrl = unitObject.GetComponent<BattleUnitControl>();
                if (unitCtrl != null)
                {
                    // 착탄히는 상황을 연출합니다.
                    unitCtrl.ShowDropVisual();
                }




                // Calibrate Lattice for deploy
                WarcloudApp.BF.CoreScript.UpdateLatticeForDeploy(bunit);
            }


            if (canRemove)
            {
                if(ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor)
                {
                    Helper.View.Combat.EnablePVPEditCompleteButton();
                }
            }
        }

        // 중앙 도움말 숨김
        UI.TooltipHelper.CenterHelp.Hide();


        // 캐퍼시티 체크
        DeployStatus canDeploy = CheckCapacity();


        // 최대 부대수에 이르면 배치 UI 는 숨겨진다.
        // 부대수가 1개가 남고, deployableItemCount이 1이면 숨김 처리
        bool isFull = (canDeploy == DeployStatus.Full);

        // The list is hidden when leadership is exactly full, or when the last pass had a single
        // column on the infantry tab. The start button then twinkles, through Util.Twinkle in the
        // tutorial and as a panel without its arrow otherwise. Example: 20 of 20 leadership gives
        // Full and hides the list.
        if (isFull || (deployableItemCount == 1 && curCategory == 0))
        {
            Helper.View.Combat.ActivateBattleUnitList(false);

            // twinkle the start button
            if (ContentsConfig.battleTutorial)
            {
                Util.Twinkle(ObjectType.Button, "combatStart");
            }
            else
            {
                ObjectTag tag = ObjectTag.Find(ObjectType.Button, "combatStart");
                GameObject oTweenGo = Util.AddTwinklePanel(tag.gameObject);

                if (oTweenGo != null)
                {
                    _twinkle_panel script = oTweenGo.GetComponent<_twinkle_panel>();
                    script.showArrow = false;
                }
            }

            StartCoroutine(UpdateProducts(curCategory));
        }
        else if (canRemove)
        {
            // For menu placements that do not fill the force: if the last pass had a single
            // column, the list goes back to tab 0; otherwise the current tab is rebuilt, and
            // IsEntry drops the placed unit from it.
            if (deployableItemCount == 1)
            {
                // 리스트에 유닛이 1개만 남았다면 첫 카테고리로 이동합니다.
                StartCoroutine(UpdateProducts(0));
            }
            else
            {
                // 리스트를 다시 갱신합니다. (신규 배치한 유닛이 리스트에 있는 경우는 리스트에서 사라집니다)
                StartCoroutine(UpdateProducts(curCategory));
            }
        }

        // A hit point ratio under one half shows a warning outside the battle editor. Example: hp
        // 40 of hp_max 100 gives 0.4 and shows DeployLowHP. hp_max 0 skips the check, so there is
        // no division by zero.
        if (_ju.hp_max > 0)
        {
            float rate = _ju.hp / (float)_ju.hp_max;
            if (rate < 0.5f && !DebugConfig.isBattleEditor)
            {
                TooltipHelper.CenterHelp.Show("DeployLowHP");
            }
        }

        // 연료, 보급 비용 표시
        CheckCost();


        

        // Outside the battle editor, the attack range panel is shown after each placement.
        if (!DebugConfig.isBattleEditor)
        {
            // 최초 배치시 사정거리 표시
            UT.CombatViewHelper.ShowAttackRangePanel(true);
        }
        

        return borderFU;
    }



    //--------------------------------------------------------------
    public void CreateObstacle(JsonGameItem gi, FieldUnit targetFU)
    {

        // Places one piece of an owned obstacle item. The combat obstacle type is looked up by the
        // item type's id.
        JsonGameItemType gt;
        if (Mode.meta.gameItemTypes.TryGetValue(gi.item_type, out gt))
        {

            string combatObstacleType = gt.id;

            WarcloudBattlefield battleField = WarcloudApp.BF.CoreScript;

            bool isMine = gt.isMine;

            // In the map editors and secret weapon mode, mines count against the enemy obstacle
            // limit and other obstacles against the player's, with the new item adding its size
            // count. Example: 8 already counted plus an item of size count 2 gives 10, above a
            // limit of 9, so nothing is placed.
            if (ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor || ContentsConfig.secretWeaponMode)
            {

                JsonCombatObstacleType itemType;
                if (Mode.meta.combatObstacleTypes.TryGetValue(combatObstacleType, out itemType))
                {
                    int MaxObstacle = (isMine == false) ? Util_ServerValue.PVP.MaxMyObstacleCount : Util_ServerValue.PVP.MaxEnemyObstacleCount;
                    int AllDeployedObjCount = battleField.GetAllDeployedObstacleCount(true, !isMine);
                    int itemSizeCount = itemType.GetSizeCount();

                    if(AllDeployedObjCount + itemSizeCount > MaxObstacle)
                    {
                        // 더이상 구조물은 배치 불가능 입니다.
                        return;
                    }
                }
            }

            // 배치된 장벽 갯수
            bool excludeMine = ((DebugConfig.isBattleEditor || ContentsConfig.pvpMapEditor) == false);
            // An item can be placed only as many times as its count. excludeMine is true except in
            // the battle editor and the pvp map editor. Example: count 3 with 3 of the type
            // already on the field returns without placing.
            int deployedCount = battleField.GetDeployedObstacleCount(combatObstacleType, excludeMine);
            if (deployedCount >= gi.count)
            {
                return;
            }





            JsonCombatObstacleType jot;
            if (Mode.meta.combatObstacleTypes.TryGetValue(combatObstacleType, out jot))
            {
                CreateObstacle(jot.id, jot.hp, targetFU);
            }


            // The capacity labels and both menu costs are updated even when no combat obstacle
            // type matched and nothing was placed.
            UpdateDefenseMapCapacity();
            UpdateDefenseMapCost();
            UpdateLadderCombatCost();
        }
    }

    public void UpdateDefenseMapCapacity()
    {
        // Needs the capacity component with a combat type; without them it returns without
        // touching any label.
        _B_Capacity_unit_PC_Anchor capacity = WarcloudApp.BF.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();
        if (null == capacity || capacity.mCombatIssue == null || capacity.mCombatIssue.JCombatType == null)
        {
            return;
        }

        WarcloudBattlefield battleField = WarcloudApp.BF.CoreScript;

        int count  = battleField.GetAllDeployedObstacleCount(true, true);               // PVP 방어기지, 나의 장벽 갯수
        int limit  = Util_ServerValue.PVP.MaxMyObstacleCount;                            // pvp 맥스 수

        int count2 = battleField.GetAllDeployedObstacleCount(true, false);              // PVP 방어기지, 적의 지재 갯수
        int limit2 = Util_ServerValue.PVP.MaxEnemyObstacleCount;                      // pvp 맥스 수

        int Cost = battleField.GetObstacleDeployCost(true, true);
        int Cost2 = battleField.GetObstacleDeployCost(true, false);

        capacity.SetObstacle(count, limit);
        capacity.SetMine(count2, limit2);

        // 캐퍼시티 장벽을 표시 업데이트 할때만 팝업 애니매이션을 출력한다.
        if (mCurObstacleCount != count)
        {
            mCurObstacleCount = count;
            UIHelper.PopupScale(capacity.obstacleLabel.gameObject, 0.3f, 2f);
        }

        if (mCurMineCount != count2)
        {
            mCurMineCount = count2;
            UIHelper.PopupScale(capacity.Defense.Label_Mine.gameObject, 0.3f, 2f);
        }

        // When either limit is reached while the obstacle tab is shown, RefreshAll redraws each
        // column so its count matches the inventory.
        if (curCategory == 3 && (count >= limit || count2 >= limit2))
        {
            //표시되지 않아야 할 전투 장벽이 표시됨 - refresh
            RefreshAll();
        }
    }

    public void UpdateDefenseMapCost()
    {
        // Delegates to the menu component's defense cost display.
        _B_MenuNew_Anchor menu = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
        menu.UpdateDefenseCost();
    }


    public void UpdateLadderCombatCost()
    {
        _B_MenuNew_Anchor menu = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
        menu.UpdateLadderCost();
    }


    //--------------------------------------------------------------
    public void CreateObstacleForEditor(JsonCombatObstacleType _obs)
    {
        // Editor path: places an obstacle of the given type, with the type's own hp, on the first
        // fitting empty border, with no item count check.
        CreateObstacle(_obs.id, _obs.hp, null);
    }


    //--------------------------------------------------------------
    public void CreateObstacle(string obstacle_type, int hp, FieldUnit targetFU)
    {

        // Find empty space

        WarcloudBattlefield battleField = WarcloudApp.BF.CoreScript;

        bool deployableLand = true;

        JsonCombatObstacleType jcot;
        if (Mode.meta.combatObstacleTypes.TryGetValue(obstacle_type, out jcot) == false)
            return;

        // Mines pass false as the land flag to GetEmptyBorder, and other obstacle types pass true.
        // An unknown type returns before any search.
        if (jcot.category == "mine")
        {
            deployableLand = false;
        }

        var canRemove = targetFU == null;

        FieldUnit borderFU = targetFU != null ? targetFU : battleField.GetEmptyBorder(jcot.GetSize(), deployableLand);

        if (borderFU != null)
        {
            // The slot must be empty, or must accept this obstacle type alongside what it holds.
            if (borderFU.isEmpty || borderFU.CanDeployWith(jcot.id))
            {
                Vector3 sizeNormal = (Vector3)jcot.GetSize();

                // Field coordinates become tile coordinates for the area's direction, and y moves
                // by one less than the obstacle height. Example: height 2 at tile y 10 stores y 9;
                // height 1 keeps the tile y.
                int x = battleField.fieldMgr.ToTileX(borderFU.x, borderFU.area_.direction);
                int y = battleField.fieldMgr.ToTileY(borderFU.y, borderFU.area_.direction) - ((int)sizeNormal.y - 1);




                JsonCombatObstacleInstance jcoi = new JsonCombatObstacleInstance();
                jcoi.obstacle_type = obstacle_type;
                jcoi.x = x;
                jcoi.y = y;
                jcoi.hp = hp;

                // The new obstacle takes the next id after the highest one present.
                battleField.fieldMgr.LoadObstacle(battleField.GetMaxObstacleID() + 1, jcoi, false);


                UnitDragScene unitScene = Helper.View.Combat.GetOrCreate<UnitDragScene>(WarcloudApp.Cam.groupObject);
                unitScene.SetBattleUnit(null);
                // The drag scene's unit is cleared first, so it holds no battle unit during
                // SetUnitToBorder.
                unitScene.SetUnitToBorder(borderFU);

                GameObject unit = borderFU.unitObject;

                if (unit != null)
                {
                    // The drop effect plays only for placements made from the menu, not for a
                    // given target slot.
                    if (canRemove)
                    {
                        BattleObstacleControl unitCtrl = unit.GetComponent<BattleObstacleControl>();
                        if (unitCtrl != null)
                        {
                            // 착탄히는 상황을 연출합니다.
                            unitCtrl.ShowDropVisual(true);
                        }
                    }
                }


                if (canRemove)
                {
                    if(ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor)
                    {
                        Helper.View.Combat.EnablePVPEditCompleteButton();
                    }
                }


                MoveCamera m = MoveCamera.Begin(borderFU.latticeObject);

                ObjectTag dialogBattleUnit = ObjectTag.Find(ObjectType.Dialog, "battleUnit");
                if (dialogBattleUnit != null && dialogBattleUnit.gameObject.active)
                {
                    m.screenRatioX = 0.35f;
                    m.screenRatioY = 0.55f;
                }
                //--------------------
                bool isMyObs = borderFU.isLeftArea;
                // The lattice is recalculated only for obstacles on the left area, using the
                // obstacle's width and height.
                if (isMyObs)
                {
                    battleField.UpdateLattice(isMyObs, (int)sizeNormal.x, (int)sizeNormal.y, borderFU.bunit, borderFU.obstacle_);
                }
                //--------------------

                borderFU.isEditable = true;
            }
        }
    }


    public void RestoreUnit()
    {
        // Recomputes capacity, cost and both menu costs, then rebuilds the current tab. The pvp
        // and corps map editors also re-enable the edit complete button.
        if(ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor)
        {
            Helper.View.Combat.EnablePVPEditCompleteButton();
        }


        CheckCapacity();
        CheckCost();

        UpdateDefenseMapCapacity();
        UpdateDefenseMapCost();
        UpdateLadderCombatCost();

        StartCoroutine(UpdateProducts(curCategory));
    }


    public bool IsEntry(JsonUnit _ju)
    {
        // MyFieldUnits is keyed by the unit key as a string, so the key is converted by
        // concatenation before the lookup. A null map means no unit counts as entered.
        var units = WarcloudApp.BF.CoreScript.MyFieldUnits;

        if (units != null && units.ContainsKey("" + _ju.key))
        {
            return true;
        }
        return false;
    }


    public DeployStatus CheckCapacity()
    {
        try
        {
            _B_Capacity_unit_PC_Anchor capacity = WarcloudApp.BF.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();
            // A missing capacity component, combat type or label means the screen is not set up,
            // so NotInit is returned.
            if (null == capacity || capacity.mCombatIssue == null || capacity.mCombatIssue.JCombatType == null)
            {
                return DeployStatus.NotInit;
            }

            if (null == capacity.mCapacityLabel)
            {
                return DeployStatus.NotInit;
            }


            if(WarcloudApp.BF == null || WarcloudApp.BF.UI == null || WarcloudApp.BF.UI.Capacity == null)
            {
                // 전투 중간에 나가버리는 경우
                return DeployStatus.NotFull;
            }

            // UpdateLeadership runs in every mode that gets past the setup checks, including the
            // battle editor, which returns NotFull right after.
            capacity.UpdateLeadership();

            // UT:DeployFleetCommander에서 CheckCapacity()를 호출시 DebugConfig.isBattleEditor==true에서
            // WarcloudApp.BF.CoreScript.LoadBattle(mCombatIssue, mBattleEntry) 에 아무런 체크가 없기 때문에 아래부분에서 String.Format("{0:N0}"이 오류가 남. 방어코드 추가.
            if (DebugConfig.isBattleEditor)
            {
                return DeployStatus.NotFull;
            }

            DefenseHelper.updateTotalWarUI(capacity.mCombatIssue.JCombatType, true);

            // 배치된 유닛의 지휘력 합계
            int curLeadership = 0;

            // Sums the leadership of every slot holding a battle unit; the label pops only when
            // the sum changed since the last call. Full requires the sum to equal the maximum
            // exactly. Example: 18 of 20 gives NotFull.
            foreach (FieldUnit fu in WarcloudApp.BF.CoreScript.MyFieldUnits.Values)
            {
                if (fu.bunit != null)
                {
                    curLeadership += fu.bunit.Type.jvalue_.leadership;
                }
            }

            if (mLeadership != curLeadership)
            {
                mLeadership = curLeadership;

                UIHelper.PopupScale(capacity.mCapacityLabel.gameObject, 0.3f, 2f);
            }
            //----

            if (curLeadership == capacity.maxLeadership)
            {
                // 숨기는 처리는 값 반영 후 처리 해준다. (전투 유닛 정보 중에 값 요청하여 반영이 되지 않기 때문에 여기서 처리한다)
                return DeployStatus.Full;
            }
        }
        catch (Exception e)
        {

            // Any exception is logged when logging is on, and the method falls through to NotFull.
            if (DebugHelper.enableLog)
            {
                Debug.LogWarning(e);
            }
        }

        return DeployStatus.NotFull;
    }


    // 연료, 보급 비용 체크
    public bool CheckCost()
    {
        // Returns false when the required fuel or supply exceeds the player's stock, outside total
        // war and the battle editor. The map editors return true without touching labels. Required
        // totals are the base values plus the CombatHelper totals.
        if (ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor)
        {
            return true;
        }

        try
        {
            _B_Capacity_unit_PC_Anchor capacity = WarcloudApp.BF.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();
            if (null != capacity)
            {
                bool isTotalWar = false;
                if (capacity.mCombatIssue != null && capacity.mCombatIssue.JCombatType != null)
                {
                    isTotalWar = capacity.mCombatIssue.JCombatType.isTotalWar;
                }

                int fuel = capacity.baseFuel + CombatHelper.CalculateTotalFuel();
                int supply = capacity.baseSupply + CombatHelper.CalculateTotalSupply();

                capacity.SetTotalFuel(fuel, !isTotalWar);
                capacity.SetTotalSupply(supply, !isTotalWar);

                if (DebugConfig.isBattleEditor)
                {
                }
                else
                {
                    if (!isTotalWar)
                    {
                        if (Mode.abs_me.force.fuel < fuel)
                        {
                            return false;
                        }

                        if (Mode.abs_me.force.supply < supply)
                        {
                            return false;
                        }
                    }
                }

                // These popups run only when both checks passed, because a false return leaves the
                // method before them.
                if (mReqFuel != fuel)
                {
                    mReqFuel = fuel;
                    UIHelper.PopupScale(capacity.mRequireFuel.gameObject, 0.3f, 2f);
                }

                if (mReqSupp != supply)
                {
                    mReqSupp = supply;
                    UIHelper.PopupScale(capacity.mRequireMunition.gameObject, 0.3f, 2f);
                }
            }
        }
        catch (Exception e)
        {
            if (DebugHelper.enableLog)
            {
                Debug.LogWarning(e);
            }
        }

        return true;
    }




    //--------------------------------------------------------------
    public bool CheckCombatCost(JsonUnit _ju)
    {
        // Tests whether adding _ju to what is already deployed stays within limits; the battle
        // editor always allows it. Leadership is capped at the combat's max_unit plus the server's
        // extra combat leadership.
        if (DebugConfig.isBattleEditor)
        {
            return true;
        }


        var cap = WarcloudApp.BF.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();
        JsonCombatType jsonCombat = cap.mCombatIssue.JCombatType;


        // 배치된 유닛 지원 합계
        int fuel = 0;
        int supply = 0;
        int leadership = 0;


        foreach (FieldUnit fu in WarcloudApp.BF.CoreScript.MyFieldUnits.Values)
        {
            if (fu.bunit != null)
            {
                fuel += fu.bunit.Type.jvalue_.combat_cost.fuel;
                supply += fu.bunit.Type.jvalue_.combat_cost.supply;
                leadership += fu.bunit.Type.jvalue_.leadership;
            }
        }


        // 선택한 유닛 지원 합계
        JsonUnitType jut = Mode.meta.unitTypes[_ju.unit_type];
        // The candidate's own costs are added on top of the deployed totals. Example: a stock of
        // 100 fuel with 60 already on the field and a candidate needing 50 gives 110, so the unit
        // is refused unless resources are skipped below.
        fuel += jut.combat_cost.fuel;
        supply += jut.combat_cost.supply;
        leadership += jut.leadership;



        // 지휘력이 없으면 부대 생성할 수 없는 경우
        if (!DebugConfig.isBattleEditor)
        {
            // Example: max_unit 20 with 2 extra allows 22; units on the field worth 18 plus a
            // candidate of 5 give 23, so the unit is refused.
            if (jsonCombat.max_unit + Util_ServerValue.Combat.GetExtraCombatLeadership() < leadership)
            {
                return false;
            }
        }



        // 에디터 모드에서는 자원 체크하지 않는다
        if (DebugConfig.isBattleEditor || ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor || jsonCombat.isTotalWar)
        {
        }
        else
        {
            // 연료
            if (Mode.abs_me.force.fuel < fuel)
            {
                return false;
            }

            // 보급품
            if (Mode.abs_me.force.supply < supply)
            {
                return false;
            }
        }

        
        
        return true;
    }




    //--------------------------------------------------------------
    public void RefreshUnit(JsonUnit ju)
    {
        // Only unit tabs are searched. The first column whose unit has the same id is redrawn with
        // the new data, and the loop stops.
        foreach (_dialog_column column in Owner.columns_)
        {
            if (column != null)
            {
                if (curCategory < 3 && column.ownerData != null && column.ownerData is JsonUnit)
                {
                    JsonUnit _ju = (JsonUnit)(column.ownerData);

                    if (_ju.id == ju.id)
                    {
                        SetColumn(column, ju);
                        break;
                    }
                }
            }
        }
    }

    // 배치 장벽 갱신
    public void RefreshAll()
    {
        // On unit tabs, every unit column goes through SetColumn again, which re-evaluates the
        // cost check after a deploy. On the obstacle tab, each column's item is looked up again by
        // id in the player's items.
        foreach (_dialog_column column in Owner.columns_)
        {
            if (column != null)
            {
                if (curCategory < 3)
                {
                    JsonUnit ju = column.ownerData as JsonUnit;

                    if (ju != null)
                    {
                        SetColumn(column, ju);
                    }
                }
                else if (curCategory == 3 && column.ownerData != null)
                {
                    // When the item is no longer among the player's items, its count is set to 0
                    // on the old object so the column shows none left.
                    JsonGameItem oldGi = column.ownerData as JsonGameItem;
                    if (oldGi != null)
                    {
                        JsonGameItem newGi;
                        if (Mode.abs_me.items.TryGetValue(oldGi.id, out newGi))
                        {
                            column.InitBattleObstacle(newGi);
                        }
                        else
                        {
                            // 장벽을 찾지 못하는 경우 갯수를 0으로 표시한다.
                            oldGi.count = 0;
                            column.InitBattleObstacle(oldGi);
                        }
                    }
                }
            }
        }
    }


    //--------------------------------------------------------------
    public bool DeployUnit(JsonDefenseUnit jdu)
    {
        // Places a unit from a defense layout entry at its stored x, y. Returns false when a field
        // unit already has this id, the id is not among the player's units, it is an inventory
        // unit, the field manager refuses, the combat forbids the type, the cost check fails, or
        // hp is zero or less. Otherwise CreateUnit is called and true is returned.
        WarcloudBattlefield bf = WarcloudApp.BF.CoreScript;
        foreach (FieldUnit fu in WarcloudApp.BF.CoreScript.MyFieldUnits.Values)
        {
            if (fu.bunit != null)
            {
                if (fu.bunit.GetUnit().jvalue_.id == jdu.id)
                {
                    return false;
                }
            }
        }

        // Try find unit
        JsonUnit ju = null;
        // The loop does not stop at a match, so with duplicate ids the last one found is used.
        foreach (JsonUnit _ju in Mode.abs_me.units.Values)
        {
            if (_ju.id == jdu.id)
                ju = _ju;
        }

        if (ju == null)
        {
            return false;
        }

        if (Util.IsInventoryUnit(ju))
        {
            return false;
        }

        if (bf.fieldMgr.CanDeploy(jdu, ju) == false)
        {
            return false;
        }


        // 사용할 수 없는 유닛 타입 체크
        var cap = WarcloudApp.BF.UI.Capacity.GetComponent<_B_Capacity_unit_PC_Anchor>();

        JsonCombatType jsonCombat = null;

        if (null != cap && cap.mCombatIssue != null && cap.mCombatIssue.JCombatType != null)
        {
            jsonCombat = cap.mCombatIssue.JCombatType;
        }

        if (jsonCombat != null && ju != null)
        {
            // A unit type this combat does not allow is refused.
            bool isNotUsableUnitType = CombatHelper.IsUnusableUnitType(ju.unit_type, jsonCombat);

            if (isNotUsableUnitType)
            {
                return false;
            }
        }

        if (CheckCombatCost(ju) && ju.hp > 0)
        {
            CreateUnit(ju, bf.Field1_[jdu.x, jdu.y], true);
            
            return true;
        }

        return false;
    }

    public void RefreshList()
    {
        StartCoroutine(UpdateProducts(curCategory));
    }


    //--------------------------------------------------------------
    public void RepositionLater()
    {
        // Waits one frame before repositioning, so columns added in this frame are in place first.
        StartCoroutine(CO_RepositionGrid());
    }

    IEnumerator CO_RepositionGrid()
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
            // A hard reposition scrolls the list back to its start. The scroll panel's local
            // position is zeroed, its SpringPanel is disabled so it does not move the panel again,
            // and the clip x offset is set to 0 while y, width and height are kept.
            Owner.Products_Grid.transform.parent.localPosition = Vector3.zero;
            SpringPanel spring = Owner.Products_Grid.transform.parent.GetComponent<SpringPanel>();

            if (spring != null)
            {
                spring.enabled = false;
            }

            UIPanel uip = Owner.Products_Grid.transform.parent.GetComponent<UIPanel>();
            if (uip != null)
            {
                Vector4 range = uip.clipRange;
                uip.clipRange = new Vector4(0, range.y, range.z, range.w);
            }
        }


        Owner.grid_.Reposition();
    }
}
}
