/*
 * Static helpers for the base-camp map and its UI: checking whether a building can be placed,
 * tinting the placement floor tiles, snapping positions to the map lattice, formatting numbers and
 * times, showing loading, message and notification UI, moving cameras onto objects, and sending
 * RPC requests. For placement, CanBuildingSettle makes the yes/no decision.
 * AdjustBuildingFloorTile picks a refinery, ground or plain variant, and each variant writes
 * sprite ids into the shared FloorTiles array under FloorTile. Notifications and scroll notices
 * are added to pending lists when their panels are unavailable. Every RPC_Send variant calls
 * AddRequestItems, which runs CheckRequestError and then either queues the item in RPCRequestItems
 * or sends it at once through the lazily found RPC client.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using System.Diagnostics;
using Debug = UnityEngine.Debug;


using static Helper.View;

public partial class Util {

    /// <summary>
    /// Snaps pos to the lattice, then searches square rings of growing radius around that tile. It
    /// returns the pixel position of the first tile where IsEmptyPos accepts buildingSize, keeping
    /// the input z. If maxCheckStep is zero or less, or no ring has room, pos comes back unchanged.
    /// </summary>
    public static Vector3 GetBasecampNearEmptyPos(MapHelper mapHelper, Vector3 pos, int buildingSize, int maxCheckStep)
    {
        Vector3 tilePos = GetBuildingTilePos(pos);

        Vector3 lattice = GetLattice(mapHelper, tilePos);
        Vector3 latticeTilePos = mapHelper.GetTilePos(lattice);

        for (int step = 0; step < maxCheckStep; step++)
        {
            // Each ring starts at its lower-left corner; for step 2 around tile (10,10) the walk
            // begins at (8,8).
            int xx = (int)latticeTilePos.x - step;
            int yy = (int)latticeTilePos.y - step;

            // Each row of checkStep is an x,y delta for one side of the ring, and i is the number
            // of rows, so ring n tests i times 2n tiles.
            for (int i = checkStep.GetLength(0), j = 0; j < i; j++)
            {
                int s = Mathf.Max(1, step * 2);
                // On step 0 the side length is one, so the centre tile itself is tested once.
                for (int k = 0; k < s; k++)
                {
                    if (mapHelper.IsEmptyPos(xx, yy, buildingSize))
                    {
                        Vector3 p = mapHelper.GetPixelPos(new Vector3(xx, yy, 0));
                        p.z = pos.z;
                        return p;
                    }
                    // The move comes after the test, so the last tile reached on one side becomes
                    // the first tile tested on the next side.
                    xx += checkStep[j, 0];
                    yy += checkStep[j, 1];
                }

                // Ring 0 is the centre tile alone, so the remaining directions are skipped.
                if (step == 0) break;
            }
        }

        return pos;
    }
    
    /// <summary>
    /// The refinery case is handled first and does not use tile statuses. Outside the map editor, a
    /// refinery being added, or moved at level 0 while refinery moving is enabled, is valid only on
    /// an open map position that matches an oil building's stored x,y. Ground buildings need every
    /// footprint tile non-negative and equal to the others. All other buildings need every tile at
    /// status 0.
    /// </summary>
    public static bool CanBuildingSettle(Building _building, Vector3 _pos, int buildingSize)
    {
        // The helper comes from the building's json value, so ground and non-ground buildings can
        // be checked against different maps.
        MapHelper helper = GetMapHelper(_building.jvalue_);

        //정유공장이고 기존 이동에서 레벨 0일때 또는 추가에서만 이렇게 처리
        if (_building.Type.category_ == "refinery" &&
            ( ( ContentsConfig.enable_move_refinery == false) ||
              (ContentsConfig.enable_move_refinery && _building.jvalue_.level == 0)))
        {
            if (DebugConfig.isMapEditor == false)
            {
                var oilList = GetOilPosList();
                var pos = GetBuildingTilePos(_pos);
                var jposM = helper.GetTilePos ( pos );
                var jposO = GetJsonBuildingPos(jposM, buildingSize);

                // The open-map test uses the raw tile position, while the oil match uses the
                // position converted by GetJsonBuildingPos for the building size.
                if ((IsOpenMapPos((int)jposM.x, (int)jposM.y)) == false)
                    return false;
                // Zero means the position matches an oil site, which follows the same 0-means-free
                // convention used for tile status.
                int oilExist = (oilList.Contains(jposO)) ? 0 : 1;

                if (oilExist != 0)
                    return false;
                return true;
            }
        }

        if (IsGround(_building.jvalue_))
        {
            Vector3 pos = GetBuildingTilePos(_pos);
            Vector3 lattice = GetLattice(helper, pos);
            TilePosition [] tps = helper.GetPosStatus(lattice, buildingSize);
            
            int s = tps[0].status;
            // Starts at 0 so that a negative tile 0 is caught even when the building has a single
            // tile; tile 0 always matches the reference status.
            for (int i = 0; i < buildingSize * buildingSize; i++)
            {
                // For example, statuses {2,2,2,2} pass, {2,2,0,2} fails on the mismatch, and any
                // -1 fails at once.
                if (tps[i].status < 0)
                {
                    return false;
                }

                if (s != tps[i].status)
                {
                    return false;
                }
            }
        }
        else
        {
            Vector3 pos = GetBuildingTilePos(_pos);
            Vector3 lattice = GetLattice(helper, pos);
            TilePosition [] tps = helper.GetPosStatus(lattice, buildingSize);

            // GetPosStatus is indexed up to buildingSize squared minus one, so it must return at
            // least that many entries.
            for (int i = 0; i < buildingSize * buildingSize; i++)
            {
                if (tps[i].status != 0)
                {
                    return false;
                }
            }
        }

        return true;
    }

    //조정 바닥 텍스쳐
    public static void AdjustBuildingFloorTile(Building _building, Vector3 _pos, int latticeSize)
    {
        // This refinery condition repeats the one in CanBuildingSettle; the tint and the placement
        // decision agree only while both stay the same.
        if (_building.Type.category_ == "refinery" &&
            ( ( ContentsConfig.enable_move_refinery == false) ||
              (ContentsConfig.enable_move_refinery && _building.jvalue_.level == 0)))
        {
            if (DebugConfig.isMapEditor == false)
            {
                AdjustOilRefineryFloorTile(_pos, latticeSize);
                return;
            }
        }


        if (IsGround(_building.jvalue_))
            AdjustGroundFloorTile(_building, _pos, latticeSize);
        else
            AdjustBuildingFloorTile(_pos, latticeSize);
    }

    /// <summary>
    /// Tints every tile the same way from the whole-footprint result of CanBuildingSettle.
    /// AdjustBuildingFloorTile instead tints each tile on its own status.
    /// </summary>
    public static void AdjustGroundFloorTile(Building _building, Vector3 _pos, int latticeSize) {
        
        // The floor overlay is placed at a fixed z of -800 rather than one derived from the
        // building.
        FloorTile.transform.position = new Vector3(_pos.x, _pos.y, -800);
        bool isSettle = CanBuildingSettle(_building, _pos, latticeSize);

        for (int i = 0; i < latticeSize * latticeSize; i++) {
            
            if (isSettle)
                FloorTiles[i].GetComponent<tk2dSprite>().spriteId = validTexture;
            else
                FloorTiles[i].GetComponent<tk2dSprite>().spriteId = invalidTexture;
        }
    }

    /// <summary>
    /// Uses the global building helper and the unsnapped tile position, and tints each tile
    /// separately so blocked tiles show individually. FloorTiles must hold at least latticeSize
    /// squared entries.
    /// </summary>
    public static void AdjustBuildingFloorTile(Vector3 _pos, int latticeSize) 
    {
        MapHelper helper = WarcloudApp.mapBuildingHelper;

        FloorTile.transform.position = new Vector3(_pos.x, _pos.y, -800);

        Vector3 pos = _pos;
        pos = GetBuildingTilePos ( pos );

        TilePosition [] tps = helper.GetPosStatus ( pos, latticeSize );

        for (int i = 0; i < latticeSize * latticeSize; i++) {
            if (tps[i].status != 0) {
                FloorTiles[i].GetComponent<tk2dSprite>().spriteId = invalidTexture;
            }
            else {
                FloorTiles[i].GetComponent<tk2dSprite>().spriteId = validTexture;
            }
        }
    }

    //정유공장 빼고 다른 유적지를 리스트로 만듬
    public static List<Vector2> GetOilPosList()
    {
        // Collects the x,y of every player building whose category is "oil".
        var res = new List<Vector2>();
        foreach (Building _b in Mode.Player.Buildings.LDict.ValueCollection)
        {
            if (_b.Type.category_ == "oil")
            {
                // The value passes through a Vector3 but is stored as a Vector2, so only x and y
                // take part in later Contains checks.
                Vector3 v3 = new Vector2(_b.jvalue_.x, _b.jvalue_.y);
                res.Add(v3);
                continue;
            }
        }
        return res;
    }

    /// <summary>
    /// Builds a status array in which every tile carries the same value: 0 when the site matches an
    /// oil position and is open, otherwise 1. The floor tiles are then tinted uniformly from it.
    /// </summary>
    public static void AdjustOilRefineryFloorTile(Vector3 _pos, int latticeSize)
    {
        FloorTile.transform.position = new Vector3(_pos.x, _pos.y, -800);

        var oilList = GetOilPosList();

        Vector3 pos = _pos;
        pos = GetBuildingTilePos(pos);
        
        
        int size = latticeSize;
        TilePosition[] tps = new TilePosition[size * size];

        int index = 0;
        
        var jpos = WarcloudApp.mapBuildingHelper.GetTilePos(pos);
        int oilExist = 0;
        var jposOrg = GetJsonBuildingPos( jpos, size);

        if (oilList.Contains ( jposOrg) == true )
            oilExist = 0;
        else//없다.
            oilExist = 1;
        
        // A closed map position overrides a matching oil site.
        if (IsOpenMapPos((int)jpos.x, (int)jpos.y) == false)
            oilExist = 1;

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                // Coordinates step down from jpos with x varying fastest, so index equals y times
                // size plus x. Only the status is read afterwards.
                int xx = (int)jpos.x - x;
                int yy = (int)jpos.y - y;
                tps[index++] = new TilePosition(xx, yy, oilExist);
            }
        }

        for (int i = 0; i < latticeSize * latticeSize; i++)
        {
            if (tps[i].status != 0)
            {
                FloorTiles[i].GetComponent<tk2dSprite>().spriteId = invalidTexture;
            }
            else
            {
                FloorTiles[i].GetComponent<tk2dSprite>().spriteId = validTexture;
            }
        }
    }
    
    /// <summary>
    /// Places the overlay one unit behind pos in z and reads statuses from the base-camp camp map
    /// instead of a MapHelper.
    /// </summary>
    public static void AdjustUnitFloorTile(Vector3 _pos, int latticeSize)
    {
        FloorTile.transform.position = new Vector3(_pos.x, _pos.y, _pos.z + 1);

        Vector3 pos = _pos;
        pos = GetBuildingTilePos ( pos );
        TilePosition [] tps = WarcloudApp.BC.camp.GetPosStatus ( pos, latticeSize );

        for (int i = 0; i < latticeSize * latticeSize; i++) {
            if (tps[i].status != 0) {
                FloorTiles[i].GetComponent<tk2dSprite>().spriteId = invalidTexture;
            }
            else {
                FloorTiles[i].GetComponent<tk2dSprite>().spriteId = validTexture;
            }
        }
    }

    // Scaling, Scale을 곱한 최종 사이즈
    public static Vector3 GetSpriteSize(tk2dSprite spr) {
        // For example, a local scale of 2, bounds of 50 and a sprite scale of 0.5 give a size of
        // 50 on that axis.
        Vector3 sz = spr.transform.localScale;
        Vector3 boundsSz = spr.GetCurrentSpriteDef().boundsData[1];
        Vector3 scl = spr.scale;

        Vector3 szRes = new Vector3(sz.x * boundsSz.x * scl.x, sz.y * boundsSz.y * scl.y, sz.z * boundsSz.z * scl.z);
        return szRes;
    }

    /// <summary>
    /// Camp ground and cemetery buildings always face "L". Buildings under construction face "R",
    /// and all others use their stored direction.
    /// </summary>
    public static string GetDefaultDirection(Building _b, bool isConstruct)
    {
        if (IsCampGround(_b.jvalue_) || IsCemetery(_b.jvalue_))
            return "L";
        return isConstruct ? "R" : _b.jvalue_.direction;
    }

    /// <summary>
    /// The object is looked up by name only while the cached field is null, and it is hidden after
    /// the lookup.
    /// </summary>
    public static void InitSelectTile()
    {
        if (SelectTile == null)
        {
            SelectTile = GameObject.Find("SelectTile");
        }
        SetActiveRecursively(SelectTile, false);
    }

    public static void ShowSelectTile()
    {
        if (SelectTile != null)
        {
            SetActiveRecursively(SelectTile, true);
        }
    }

    public static void HideSelectTile()
    {
        if (SelectTile != null)
        {
            SetActiveRecursively(SelectTile, false);
        }
    }

    /// <summary>
    /// Adds a margin of 10 per tile. For _tilesize 2 the margin is 20, so the scale is
    /// TileWidth*2+20 by TileHeight*2+10, y drops by 5 before adjustY is added, and z sits one unit
    /// behind the object.
    /// </summary>
    public static void AdjustSelectTile(GameObject _go, int _tilesize, float adjustY) {
        if (SelectTile != null) {

            ShowSelectTile();

            SelectTile.layer = LayerMask.NameToLayer("object");
            Vector3 pos = _go.transform.position;
            Vector3 scl = _go.transform.localScale;

            float gab = 10.0f * _tilesize;
            scl.x = WarcloudApp.TileWidth * _tilesize + gab;
            scl.y = WarcloudApp.TileHeight * _tilesize + (gab * 0.5f);

            pos.y = pos.y - (gab * 0.25f);
            pos.y += adjustY;
            pos.z = _go.transform.position.z + 1;

            SelectTile.transform.position = pos;
            SelectTile.transform.localScale = scl;
        }
    }

    //플레이타임업적 Count전송
    public static void SendPlayTimeCount()
    {
        if (HasPlayTimeAchievement() == false)
            return;

        // The play count is sent as a string with empty success and error handlers.
        var req = new AccumulatePlaytime("" + _Main.GetGamePlayCount());
        
        Util.RPC_Send(req, new RPCHandlers((_Req, _Client) =>
        {
            /// success
        }, (_Req, _Client) =>
        {
            /// error
        }));
        // The timer resets right after the request is queued, without waiting for the server's
        // reply.
        _Main.ResetGamePlayTimer(false);
    }

    /// <summary>
    /// Snaps a tile to the last tile of its gridSize block. With gridSize 3, tiles 6, 7 and 8 all
    /// map to 8, since (int)(7/3)*3+3-1 is 8. The result is converted back to pixels with z set to
    /// 0.
    /// </summary>
    public static Vector3 GetLattice(MapHelper mapHelper, Vector3 _pos)
    {
        Vector3 pos =  mapHelper.GetTilePos(_pos);
        int size = mapHelper.gridSize;

        if (size != 1)
        {
            pos.x = (int)(pos.x / size) * size + size - 1;
            pos.y = (int)(pos.y / size) * size + size - 1;
        }

        Vector3 lpos = mapHelper.GetPixelPos(pos);
        return new Vector3(lpos.x, lpos.y, 0);
    }

    /// <summary>
    /// Snaps the object to the lattice of the global building map and keeps its z; the
    /// BuildingControl overload uses the building's own helper instead.
    /// </summary>
    public static void LatticeAdjust(GameObject _go, Vector3 _pos)
    {
        Vector3 lpos = GetLattice ( WarcloudApp.mapBuildingHelper, _pos);
        lpos = GetBuildingBottomPos(lpos);

        _go.transform.position = new Vector3(lpos.x, lpos.y, _go.transform.position.z);
    }

    public static void LatticeAdjust(BuildingControl _bc, Vector3 _pos)
    {
        MapHelper helper = GetMapHelper(_bc.building_.jvalue_);
        GameObject _go = _bc.gameObject;

        Vector3 lpos = GetLattice(helper, _pos);
        lpos = GetBuildingBottomPos(lpos);

        _go.transform.position = new Vector3(lpos.x, lpos.y, _go.transform.position.z);
    }

    /// <summary>
    /// Active combats take precedence. It returns an issue for the first combat that can continue,
    /// otherwise for the first invasion in "progress", otherwise null.
    /// </summary>
    public static UT.CombatIssue CheckCombatsUnderway()
    {
        foreach (var jcombat in Mode.abs_me.combats.Values) {
            if (UT.CombatHelper.CanContinue(jcombat)) {
                var issue = new UT.CombatIssue();
                issue.Reset(jcombat);
                return issue;
            }
        }

        foreach (var jiv in Mode.abs_me.invasions.Values) {
            if (jiv.status == "progress") {
                var issue = new UT.CombatIssue();
                issue.ResetInvasion(jiv, true);
                return issue;
            }
        }

        return null;
    }

    /// <summary>
    /// Counts units placed on the map; units in inventory are skipped. When includeInCombat is
    /// false, units whose combat field is set are also skipped.
    /// </summary>
    public static int GetUnitCount(bool includeInCombat)
    {
        if (Mode.me.units.Count == 0) {
            return 0;
        }

        int count = 0;

        foreach (JsonUnit ju in Mode.me.units.Values) {
            if (IsInventoryUnit(ju) == false) {
                if ((includeInCombat == true) ||
                    (includeInCombat == false && String.IsNullOrEmpty(ju.combat) == true)) {
                    ++count;
                }
            }
        }

        return count;
    }

    public static int GetUnitSize(JsonUnit _ju)
    {
        JsonUnitType _jut = null;
        if (Mode.meta.unitTypes.TryGetValue(_ju.unit_type, out _jut))
        {
            return GetUnitSize(_jut);
        }

        // An unknown unit type counts as size 1.
        return 1;
    }

    public static int GetUnitSize(JsonUnitType _jut)
    {
        // Reads the first character of size as a digit, so '2' yields 2.
        return _jut.size[0] - '0';
    }

    public static bool IsInventoryUnit(JsonUnit _ju)
    {
        // A unit missing either coordinate counts as being in inventory.
        return _ju.x == null || _ju.y == null;
    }

    public static bool IsEnableAddLeadership(JsonUnitType _jut)
    {
        // The limit is inclusive: 5 added to 95 passes against a maximum of 100.
        return (_jut.leadership + Mode.abs_me.force.leadership) <= Mode.abs_me.force.leadership_max;
    }

    /// <summary>
    /// The input is read as milliseconds since the UTC epoch, so 1000 gives one second past
    /// midnight 1970; the _Seconds variant takes seconds.
    /// </summary>
    public static DateTime FromUnixTime(long unixTime)
    {
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return epoch.AddMilliseconds(unixTime);
    }

    public static DateTime FromUnixTime_Seconds(long unixTime)
    {
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return epoch.AddSeconds(unixTime);
    }

    // 만단위까지 해서 대략적인 숫자로 표기.
    public static string GetBigHPString(int hp, int min_man)
    {
        int value = hp;
        string ret = String.Empty;

        if (value >= 100000000)
        {
            int uk = value / 100000000;
            value -= uk * 100000000;

            ret += String.Format(LangConf.GetText("number_uk"), uk);
        }

        if (value >= 10000)
        {
            int man = value / 10000;
            value -= man * 10000;

            if (String.IsNullOrEmpty(ret) == false)
                ret += " ";
            ret += String.Format(LangConf.GetText("number_man"), man);
        }

        if (hp <= min_man)
            ret += " " + LangConf.GetText("number_less");

        return ret;
    }

    // 일차시분초
    public static string GetProgressTimeString(float timeSec)
    {
        return GetTimeString(timeSec, true);
    }

    public static string GetTimeString(float timeSec)
    {
        return GetTimeString(timeSec, false);
    }

    public static string GetTimeString(float timeSec, bool simpleProgress) {
        // Adding 0.99 before truncating rounds most fractions up: 59.2 becomes 60 while 59.0 stays
        // 59.
        int s = (int)(timeSec + 0.99f);
        return GetTimeStringFromIntSec(s, simpleProgress);
    }

    /// <summary>
    /// Days and hours are shown when non-zero, minutes only when there are no days, and seconds
    /// only when there are no days or hours and either minutes are zero or seconds are non-zero. So
    /// 3725 gives 1h 2m, 90061 gives 1d 1h, 120 gives 2m and 0 gives 0s. Keyword indices 0 to 3 are
    /// day, hour, minute and second.
    /// </summary>
    public static string GetTimeStringFromIntSec(int timeSec, bool simpleProgress = false) {
        int value = timeSec;

        int day = value / (3600 * 24);
        value -= day * 3600 * 24;

        int hour = value / 3600;
        value -= hour * 3600;

        int min = value / 60;
        value -= min * 60;

        string ret = string.Empty;
        var Keyword = (simpleProgress) ? ProgressTimeKeyword : DetailTimeKeyword;

        if (day > 0) {
            ret += day.ToString() + LangConf.GetText(Keyword[0]) + " ";
        }

        if (hour > 0) {
            ret += hour.ToString() + LangConf.GetText(Keyword[1]) + " ";
        }

        if (day == 0) {
            if (min > 0) {
                ret += min.ToString() + LangConf.GetText(Keyword[2]) + " ";
            }

            if (hour == 0) {
                if (min == 0 || value != 0) {
                    ret += value.ToString() + LangConf.GetText(Keyword[3]);
                }
            }
        }

        // Trim removes the trailing space left by the last unit added.
        return ret.Trim();
    }
    
    public static void ShowLoadingWait(bool show, string text)
    {
        ShowLoadingWait(show, text, false);
    }

    /// <summary>
    /// The text is shown as given, while ShowLoadingText looks its argument up through LangConf.
    /// </summary>
    public static void ShowLoadingWait (bool show, string text, bool forSplash)
         
    {
        NGUITools.SetActive ( WarcloudApp.Common.LoadingWait,           show);

        var matchedScript = WarcloudApp.Common.LoadingWait.GetComponent < _modal_loading_wait > ();
        if ( matchedScript != null)
        {
            matchedScript.Label_Txt.text = (text);
            matchedScript.SetForSplash ( forSplash);
        }
    }

    public static void ShowLoadingText(string langText)
    {
        ShowLoadingText(langText, false);
    }

    /// <summary>
    /// Updates the text only when the loading panel is already active; a hidden panel stays hidden.
    /// </summary>
    public static void ShowLoadingText(string langText, bool forSplash)
    {
        if (WarcloudApp.Common.LoadingWait != null && WarcloudApp.Common.LoadingWait.activeInHierarchy)
        {
            NGUITools.SetActive(WarcloudApp.Common.LoadingWait, true);
            var matchedScript = WarcloudApp.Common.LoadingWait.GetComponent<_modal_loading_wait>();
            if (matchedScript != null)
            {
                matchedScript.SetText(LangConf.GetText(langText));
                matchedScript.SetForSplash(forSplash);
            }
        }
    }

    public static void ShowLoadingWait(bool show)
    {
        ShowLoadingWait(show, string.Empty, false);
    }

    public static void ShowErrorMessage(string errText) {
        // Each call adds a new child message object; earlier ones are not removed here.
        GameObject goDebugMessage = NGUITools.AddChild(WarcloudApp.UICam.mainObject, WarcloudApp.Common.DebugMessagePrefab);
        if (goDebugMessage != null) {
            goDebugMessage.name = "DebugMessage";

            UILabel label = goDebugMessage.GetComponentInChildren<UILabel>();
            if (label != null) {
                label.text = errText;
            }
        }
    }
    /// <summary>
    /// Shows a message dialog with no yes handler and the given box scale.
    /// </summary>
    public static void ShowMessageBoxInScaled(string text, float scale) {
        var argument = new SimpleConfirmDialog.Argument();
        argument.mObjectName = "MessageDialog";
        argument.mYesHandler = null;
        argument.mComment = text;
        argument.boxScale = scale;

        SimpleConfirmDialog.Show(argument);
    }

    public static void ShowMessageBox(string text)
    {
        var argument = new SimpleConfirmDialog.Argument();
        argument.mObjectName = "MessageDialog";
        argument.mYesHandler = null;
        argument.mComment = text;

        SimpleConfirmDialog.Show(argument);
    }
    public static void ShowMessageBox(string text, float time)
    {
        var argument = new SimpleConfirmDialog.Argument();
        //이름이 왜? Instant냐면, 이벤트 방해하지 않는 overdlay위치에 있어야 상시 사용하는 기능으로서 유용하기때문
        argument.mObjectName = "MessageDialogInstant";
        argument.mYesHandler = null;
        argument.mComment = text;

        // The time is passed on to SimpleConfirmDialog.Show.
        SimpleConfirmDialog.Show(argument, time);
    }

    /// <summary>
    /// When the scroll-notice panel or its component is missing, the message is kept in
    /// pendingScrollNotice instead.
    /// </summary>
    public static void AddScrollNotice(string msg) {
        bool actionDone = false;
        if (CanShowScrollNotice() == true) {
            var com = WarcloudApp.BC.UI.ScrollNotice.GetComponent<notice_scrolling_panel>();
            if (com != null) {
                com.AddNotice(msg);

                actionDone = true;
            }
        }

        if (actionDone == false) {
            pendingScrollNotice.Add(msg);
        }
    }

    public static void AddNotification(string title, string desc)
    {
        AddNotification(title, desc, false);
    }

    /// <summary>
    /// Requires a dialog tagged "notification" and a non-null Notification object on the base-camp
    /// UI.
    /// </summary>
    public static bool CanShowNotification() {
        if ( ObjectTag.HasTagType ( ObjectType.Dialog, "notification") == false )
            return false;

        if (WarcloudApp.BC != null 
            && WarcloudApp.BC.UI != null 
            && WarcloudApp.BC.UI.Notification != null)
                return true;

        return false;
    }

    public static bool CanShowScrollNotice() {
        if (ObjectTag.HasTagType(ObjectType.Dialog, "scroll_notice") == false)
            return false;

        if (WarcloudApp.BC != null
            && WarcloudApp.BC.UI != null
            && WarcloudApp.BC.UI.ScrollNotice != null)
            return true;

        return false;
    }

    /// <summary>
    /// Same fallback as AddScrollNotice; the pending entry also keeps needConfirm.
    /// </summary>
    public static void AddNotification(string title, string desc, bool needConfirm)
    {
        bool actionDone = false;
        if (CanShowNotification() == true)
        {
			var com = WarcloudApp.BC.UI.Notification.GetComponent<_notification_panel>();
            if (com != null)
            {
                com.Add( title, desc, needConfirm);
                actionDone = true;
            }
        }

        if (actionDone == false)
        {
            pendingNotifications.Add(new PendingNotification(title, desc, needConfirm));
        }
    }

    public static void DeselectAll ( GameObject _go ) {
        if ( WarcloudApp.TilePanel != null )
            WarcloudApp.TilePanel.BroadcastMessage ( "OnDeselectAll", _go, SendMessageOptions.DontRequireReceiver );
    }

    /// <summary>
    /// Returns the object's screen position as a fraction of the screen, so x 540 on a 1080-wide
    /// screen gives 0.5. If an exception is thrown, the result is Vector3.zero.
    /// </summary>
    public static Vector3 GetObjectScreenRatio(GameObject _go)
    {
        Vector3 ratio = Vector3.zero;

        try
        {
            Vector3 pos = WarcloudApp.Cam.mainCamera.WorldToScreenPoint(_go.transform.position);
            float xRatio = pos.x / Screen.width;
            float yRatio = pos.y / Screen.height;

            ratio = new Vector3(xRatio, yRatio, 0f);
        }
        catch (Exception ex)
        {
            if (DebugHelper.enableLog)
            {
                Debug.LogWarning(ex);
            }
        }
        return ratio;
    }

    public static void FocusBattleUnit(GameObject targetObject)
    {
        FocusBattleUnit(targetObject, null, false);
    }

    public static void FocusBattleUnit(GameObject targetObject, MoveCamera _mc, bool myUnit)
    {
        FocusBattleUnit(targetObject, _mc, myUnit, -1f);
    }

    /// <summary>
    /// Nothing moves while a unit is being dragged. When the battle camera is zoomed out,
    /// full-screen sized, or zoom-locked, the given MoveCamera is destroyed. Otherwise a target
    /// inside the focus rect leaves the camera still, and a target outside it gets a clamped screen
    /// ratio on a new or given MoveCamera.
    /// </summary>
    public static void FocusBattleUnit(GameObject targetObject, MoveCamera _mc, bool myUnit, float forceFocusRatioY)
    {
        try
        {
            if (MouseControl_Battle.isDraggingUnit)
            {
                return;
            }

            if (IsBattleCameraZoomOut() || IsEnoughBattleFullscreenSize() || ContentsConfig.battleZoomLock)
            {
                GameObject.Destroy(_mc);
                return;
            }

            Vector3 screenPoint = GetObjectScreenRatio(targetObject);

            bool instant = (_mc != null);

            // FocusRect is used when no MoveCamera is passed; otherwise the command rect for our
            // side or the enemy's is used.
            Rect focusRect = (!instant) ? FocusRect : (!myUnit ? EnemyCommandFocusRect : MyCommandFocusRect);
            if (focusRect.Contains(screenPoint))
            {
                if (_mc != null)
                {
                    _mc.SetDontNeedToMove(true);
                }
            }
            else
            {
                float ratioX = screenPoint.x;
                float ratioY = screenPoint.y;
                // 화면에 벗어난 부분이 없도록 한다.
                ratioX = PMath.Between(focusRect.xMin, ratioX, focusRect.xMax);
                // For example, with a rect spanning 0.2 to 0.8, a ratio of 0.95 becomes 0.8.
                ratioY = PMath.Between(focusRect.yMin, ratioY, focusRect.yMax);
                // The default of -1 leaves the clamped y as is; any value from 0 up replaces it.
                if (forceFocusRatioY >= 0)
                {
                    ratioY = forceFocusRatioY;
                }
                MoveCamera mc = (_mc == null) ? MoveCamera.Begin(targetObject) : _mc;
                mc.screenRatioX = ratioX;
                mc.screenRatioY = ratioY;
            }
        }
        catch (Exception ex)
        {
            if (DebugHelper.enableLog)
            {
                Debug.LogWarning(ex);
            }
        }
    }

    public static void FocusBasecampObject(GameObject go)
    {
        FocusBasecampObject(go, false);
    }

    /// <summary>
    /// Moves the camera so the object lands at half the screen width and 30 percent of its height.
    /// </summary>
    public static void FocusBasecampObject(GameObject go, bool instantly)
    {
        Camera cam = WarcloudApp.BC.Cameras.groupObject.camera;

        Vector3 centerScreenPosInWorld = cam.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.3f, 0f));
        Vector3 objectPos = go.transform.position;
        Vector3 cameraPos = cam.transform.position;
        Vector3 targetCameraPos = cameraPos + (objectPos - centerScreenPosInWorld);

        // The world position is set only to read the matching localPosition, then restored, so the
        // move can be applied instantly or eased by SpringPanel with strength 13 in local space.
        cam.transform.position = targetCameraPos;
        Vector3 curCameraLocalPos = cam.transform.localPosition;
        cam.transform.position = cameraPos;

        if (instantly)
        {
            cam.transform.localPosition = curCameraLocalPos;
        }
        else
        {
            SpringPanel.Begin(cam.gameObject, curCameraLocalPos, 13f);
        }
    }

    public static GameObject GetHeadquarter()
    {
        // Any nationality other than "us" is treated as "ger".
        string nation = Mode.me.force.nationality == "us" ? "us" : "ger";
        string tag = nation + "-headquarter";

        List<ObjectTag> headquarter_list = ObjectTag.GetTagTypeList(ObjectType.Building, tag);
        // Returns the first tagged headquarter, or null when the list is empty.
        foreach (ObjectTag tagInfo in headquarter_list)
        {
            return tagInfo.gameObject;
        }

        return null;
    }

    public static BuildingControl GetBuildingControl(GameObject go) {
        BuildingControl _bc = null;
        // An inactive object is activated before the lookup, so the call changes its state as a
        // side effect.
        if (go != null) {
            if (go.activeInHierarchy == false) {
                UIHelper.SetActive(go, true);
            }
            _bc = go.GetComponent<BuildingControl>();
        }
        return _bc;
    }

    public static UnitControl GetUnitControl(GameObject go)
    {
        UnitControl _uc = null;
        if (go != null)
        {
            if (go.activeInHierarchy == false)
            {
                UIHelper.SetActive(go, true);
            }
            // Unlike GetBuildingControl, this also searches child objects.
            _uc = go.GetComponentInChildren<UnitControl>();
        }
        return _uc;
    }

    public static void Vibrate()
    {
        if (PConf.Ins.Value.game_vibrate == true)
        {
            Handheld.Vibrate();
            if (DebugHelper.enableLog)
            {
                Debug.Log("[Vibrate]!");
            }
        }
    }

    public static RPCClient RPC
    {
        get
        {
            // The lookup runs again on each access until an object named "RPCClient" is found;
            // after that the component is cached.
            if (null == rpc_)
            {
                var v = GameObject.Find("RPCClient");
                if (null != v)
                {
                    rpc_ = v.GetComponent<RPCClient>();
                }
                else
                {
                    rpc_ = null;
                }
            }

            return rpc_;
        }
    }

    public static void RPC_Send(RPCRequest req)
    {
        AddRequestItems(req);
    }

    /// <summary>
    /// Queues the request with both handlers; RPC_Send_Direct instead sends at once and uses
    /// DirectErrorHandler.
    /// </summary>
    public static void RPC_Send(RPCRequest req, RPCHandlers handlers)
    {
        AddRequestItems(req, new RPCClient.OKHandler(handlers.OKHandler), new RPCClient.ErrorHandler(handlers.ErrorHandler));
    }

    public static void RPC_Send_NoErrorHandler(RPCRequest req, RPCHandlers handlers)
    {
        AddRequestItems(req, new RPCClient.OKHandler(handlers.OKHandler), null);
    }

    public static void RPC_Send_Direct(RPCRequest req, RPCHandlers handlers)
    {
        AddRequestItems(req, new RPCClient.OKHandler(handlers.OKHandler), new RPCClient.ErrorHandler(handlers.DirectErrorHandler), false);
    }

    public static void PushActionHistory(string action)
    {
        if (!Util_ServerValue.IsEnabledActionHistory())
        {
            return;
        }

        // Keeps only the 20 most recent actions, and only while action history is enabled.
        ActionHistory.Enqueue(action);
        if (ActionHistory.Count > 20)
        {
            ActionHistory.Dequeue();
        }
    }

    /// <summary>
    /// When the newest RPC history entry and the new request both contain "/start-combat", it
    /// forces a dump that includes the recent actions, one per line, and logs them. The request is
    /// still sent either way.
    /// </summary>
    private static void CheckRequestError(RPCRequest req)
    {
        if (!Util_ServerValue.IsEnabledActionHistory())
        {
            return;
        }
        if (RPCClient.historyList.Count > 0)
        {
            var lasthistory = RPCClient.historyList[RPCClient.historyList.Count - 1];
            if (lasthistory != null && lasthistory.rpcName != null && req != null && req.uri != null)
            {
                if (lasthistory.rpcName.Contains("/start-combat") && req.uri.Contains("/start-combat"))
                {
                    DebugHelper.SetForceSendDump();
                    string actionsStr = "";
                    foreach (var action in ActionHistory)
                    {
                        actionsStr += action + "\n";
                    }
                    DebugHelper.AppendDump(actionsStr);
                    Debug.LogWarning(actionsStr);
                }
            }
        }
    }

    public static void AddRequestItems(RPCRequest req)
    {
        CheckRequestError(req);
        RPCRequestItems.Add(new RPCRequestItem(req, null, null));
    }

    public static void AddRequestItems(RPCRequest req, RPCClient.OKHandler _ok, RPCClient.ErrorHandler _error)
    {
        AddRequestItems(req, _ok, _error, true);
    }

    /// <summary>
    /// With queueing true, the item joins RPCRequestItems. Otherwise it is sent immediately in a
    /// coroutine without queueing; when no RPC client exists, nothing is sent.
    /// </summary>
    public static void AddRequestItems(RPCRequest req, RPCClient.OKHandler _ok, RPCClient.ErrorHandler _error, bool queueing)
    {
        CheckRequestError(req);
        var reqItem = new RPCRequestItem(req, _ok, _error);
        if (queueing)
        {
            RPCRequestItems.Add(reqItem);
            return;
        }

        var rpc = RPC;
        if (rpc != null)
        {
            StartCoroutine(rpc.Send(reqItem.req, reqItem.okHandler, reqItem.errHandler, false));
        }
    }

    public static void ClearRPCRequests()
    {
        ClearRPCRequests(false);
    }

    /// <summary>
    /// The non-forced path keeps only items whose clearOnError is false. It then assigns a new list
    /// to the field, so any old reference to the list ends up empty.
    /// </summary>
    public static void ClearRPCRequests(bool forceClear)
    {
        if (forceClear)
        {
            RPCRequestItems.Clear();
        }
        else
        {
            List<RPCRequestItem> newItems = new List<RPCRequestItem>();
            foreach (RPCRequestItem rri in RPCRequestItems)
            {
                if (!rri.req.clearOnError)
                {
                    newItems.Add(rri);
                }
            }
            RPCRequestItems.Clear();
            RPCRequestItems = newItems;
        }
    }
}
